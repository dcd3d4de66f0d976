/*
 * Tints a head, a body and the optional loading labels with one random color from the list. Then
 * it bobs the head image up and down around its starting Y, forever. Each leg lerps from the last
 * target to the next one. At speed 1, an upward leg takes half a second and a downward leg takes a
 * full second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeadBobber : MonoBehaviour
{
	public Image head;

	public Image body;

	public float headBobAmount = 5f;

	public float headBobSpeed = 1f;

	public float defaultHeadPositionY;

	public List<Color> colors = new List<Color>();

	public Text loadingText;

	public Text loadingText2;

	private void Start()
	{
		// colors must hold at least one entry. Random.Range with int arguments excludes the upper
		// bound, so every index it returns is valid.
		Color color = colors[Random.Range(0, colors.Count)];
		body.color = color;
		head.color = color;
		if (loadingText != null)
		{
			loadingText.color = color;
		}
		if (loadingText2 != null)
		{
			loadingText2.color = color;
		}
		// The starting Y becomes the center of the bob, overwriting any value set in the
		// inspector.
		defaultHeadPositionY = head.transform.localPosition.y;
		StartCoroutine(HeadBobbing());
	}

	private IEnumerator HeadBobbing()
	{
		bool headGoingUpwards = true;
		float currentHeadPositionY = head.transform.localPosition.y;
		// The first leg goes up from the current position to the default plus headBobAmount.
		float tarHeadPositionY = defaultHeadPositionY + headBobAmount;
		float timer = 0f;
		while (true)
		{
			// Upward legs advance the timer twice as fast. With speed 1 at 60 fps, going up takes
			// about 30 frames and going down about 60.
			timer = ((!headGoingUpwards) ? (timer + Time.deltaTime * headBobSpeed) : (timer + Time.deltaTime * headBobSpeed * 2f));
			// timer is the lerp factor. Vector3.Lerp clamps it at 1, so an overshoot on the last
			// frame lands exactly on the target.
			head.transform.localPosition = Vector3.Lerp(new Vector3(head.transform.localPosition.x, currentHeadPositionY, head.transform.localPosition.z), new Vector3(head.transform.localPosition.x, tarHeadPositionY, head.transform.localPosition.z), timer);
			if (timer >= 1f)
			{
				timer = 0f;
				// direction has the opposite sign of the move just finished, so the target alternates
				// above and below the default. With default 0 and amount 5: 0→5, 5→-5, -5→5.
				float direction = -Mathf.Sign(tarHeadPositionY - currentHeadPositionY);
				if (direction == 1f)
				{
					headGoingUpwards = true;
				}
				else
				{
					headGoingUpwards = false;
				}
				currentHeadPositionY = tarHeadPositionY;
				tarHeadPositionY = defaultHeadPositionY + headBobAmount * direction;
			}
			yield return null;
		}
	}
}
