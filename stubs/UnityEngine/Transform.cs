// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the hierarchy and its
// local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Transform : Component, IEnumerable {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionRef;
        Quaternion localRotationRef = Quaternion.identity;
        Vector3 localScaleRef = Vector3.one;

        internal void CopyFrom(Transform t) {
            localPositionRef = t.localPositionRef;
            localRotationRef = t.localRotationRef;
            localScaleRef = t.localScaleRef;
            if (t is RectTransform src && this is RectTransform dst) dst.CopyRect(src);
        }

        public Vector3 localPosition { get { return localPositionRef; } set { localPositionRef = value; } }
        public Quaternion localRotation { get { return localRotationRef; } set { localRotationRef = value; } }
        public Vector3 localScale { get { return localScaleRef; } set { localScaleRef = value; } }
        public Vector3 localEulerAngles { get { return localRotationRef.eulerAngles; } set { localRotationRef = Quaternion.Euler(value); } }

        public Vector3 position {
            get { return parentRef == null ? localPositionRef : parentRef.TransformPoint(localPositionRef); }
            set { localPositionRef = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentRef == null ? localRotationRef : parentRef.rotation * localRotationRef; }
            set { localRotationRef = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale {
            get { return parentRef == null ? localScaleRef : Vector3.Scale(parentRef.lossyScale, localScaleRef); }
        }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromTo(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromTo(Vector3.right, value); } }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        /// <summary>
        /// Unlike Unity's setters for up and right, which turn in three dimensions, this stub only
        /// turns about the z axis by the difference of the two vectors' angles in the xy plane,
        /// dropping any earlier x and y rotation.
        /// </summary>
        static Quaternion FromTo(Vector3 from, Vector3 to) {
            float angle = Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x);
            return Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
        }

        public Vector3 TransformPoint(Vector3 p) {
            var local = localRotationRef * Vector3.Scale(localScaleRef, p) + localPositionRef;
            return parentRef == null ? local : parentRef.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            var inParent = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotationRef) * (inParent - localPositionRef);
            return new Vector3(Div(v.x, localScaleRef.x), Div(v.y, localScaleRef.y), Div(v.z, localScaleRef.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 translation) { position += translation; }
        public void Rotate(Vector3 eulers) { localRotationRef = localRotationRef * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parentRef == null ? 0 : parentRef.children.IndexOf(this); }
        public void SetSiblingIndex(int index) {
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Insert(Mathf.Clamp(index, 0, parentRef.children.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentRef) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == parentRef) return;
            var pos = position; var rot = rotation; var scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScaleRef = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Engine.HierarchyActiveChanged(gameObject, isActive);
        }

        public Transform Find(string n) {
            var parts = n.Split('/');
            var t = this;
            foreach (var part in parts) {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }
        /// <summary>
        /// Loops over a copy of the children, so a child moved away mid-loop is still visited,
        /// whereas Unity's enumerator goes by index and can skip one.
        /// </summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    public sealed class RectTransform : Transform {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal void CopyRect(RectTransform src) {
            anchorMin = src.anchorMin; anchorMax = src.anchorMax; pivot = src.pivot; sizeDelta = src.sizeDelta;
        }

        /// <summary>
        /// Anchors are ignored here: anchoredPosition is the local x and y and rect is sized by
        /// sizeDelta alone, which matches Unity only when anchorMin and anchorMax are one point at
        /// the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public Vector2 offsetMin {
            get { return anchoredPosition - new Vector2(pivot.x * sizeDelta.x, pivot.y * sizeDelta.y); }
            set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = value + new Vector2(pivot.x * sizeDelta.x, pivot.y * sizeDelta.y); }
        }
        public Vector2 offsetMax {
            get { return anchoredPosition + new Vector2((1 - pivot.x) * sizeDelta.x, (1 - pivot.y) * sizeDelta.y); }
            set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = min + new Vector2(pivot.x * sizeDelta.x, pivot.y * sizeDelta.y); }
        }
        public void GetWorldCorners(Vector3[] corners) {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
