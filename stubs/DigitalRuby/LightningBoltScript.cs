// Stand-in for the Lightning Bolt asset (DigitalRuby.LightningBolt.LightningBoltScript): a bolt drawn on
// its LineRenderer as a jagged line from StartPosition to EndPosition (local to the object), each
// generation halving the segments and moving their middles sideways by up to ChaosFactor of their length.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.LightningBolt {

    [RequireComponent(typeof(LineRenderer))]
    public class LightningBoltScript : MonoBehaviour {
        public float ChaosFactor = 0.15f;
        public int Generations = 6;
        public Vector3 StartPosition;
        public Vector3 EndPosition;
        /// <summary>Null until Start.</summary>
        public LineRenderer lineRenderer;

        void Start() {
            lineRenderer = GetComponent<LineRenderer>();
        }

        void Update() {
            var points = new List<Vector3> { transform.TransformPoint(StartPosition), transform.TransformPoint(EndPosition) };
            for (int g = 0; g < Generations; g++) {
                var next = new List<Vector3> { points[0] };
                for (int i = 1; i < points.Count; i++) {
                    Vector3 a = points[i - 1], b = points[i];
                    Vector3 side = new Vector3(a.y - b.y, b.x - a.x, 0);
                    next.Add((a + b) * 0.5f + side * Random.Range(-ChaosFactor, ChaosFactor));
                    next.Add(b);
                }
                points = next;
            }
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPositions(points.ToArray());
        }
    }
}
