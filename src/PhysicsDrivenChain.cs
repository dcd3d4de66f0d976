/*
 * Each physics step pushes the chain's last rigidbody with the map's scroll velocity plus random
 * sideways jitter.
 */
using UnityEngine;

public class PhysicsDrivenChain : MonoBehaviour
{
	public Rigidbody2D lastPart;

	public float randomization = 5f;

	private void FixedUpdate()
	{
		lastPart.AddForce(ScrollableMapPanel.Instance.velocity + new Vector2(Random.Range(0f - randomization, randomization), 0f));
	}
}
