/*
 * Panel base that replaces the normal open and close animations with a one-second camera
 * transition when the panel is reached from, or left for, "New Map Panel". isTransition is decided
 * at each open and close. It uses the static lastOpenPanel, which OnWillClosed records, together
 * with the manager's current and next panel ids. While New Map Panel is the current panel, the
 * flag keeps its old value.
 */
using System.Collections;
using System.Collections.Generic;
using ALLETOR.GuiManager;
using UnityEngine;

public class GummyGuiPanel : GuiAnimatorControlledByPanel
{
	protected static string lastOpenPanel = string.Empty;

	protected bool isTransition;

	protected bool shouldReceiveMessages = true;

	protected override void StartOpenedAnimation()
	{
		// Coming from New Map Panel forces a transition. Otherwise the old flag is kept while New
		// Map Panel is current, and it is cleared in all other cases.
		if (lastOpenPanel == "New Map Panel")
		{
			isTransition = true;
		}
		else if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID() != "New Map Panel")
		{
			isTransition = false;
		}
		if (isTransition)
		{
			StartCoroutine(OpenTransition());
		}
		else
		{
			base.StartOpenedAnimation();
		}
	}

	protected override void StartClosedAnimation()
	{
		if (GummyPanelManager.Instance.GetNextPanelId() == "New Map Panel")
		{
			isTransition = true;
		}
		else if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID() != "New Map Panel")
		{
			isTransition = false;
		}
		if (isTransition)
		{
			StartCoroutine(CloseTransition());
		}
		else
		{
			base.StartClosedAnimation();
		}
	}

	protected internal override void OnOpened(Dictionary<object, object> messages)
	{
		base.OnOpened(messages);
	}

	protected internal override void OnWillClosed(string id)
	{
		// Recorded before the base close runs, so the next panel's StartOpenedAnimation can see
		// which panel was open before it.
		lastOpenPanel = GummyPanelManager.Instance.GetCurrentlyOpenPanelID();
		base.OnWillClosed(id);
	}

	private IEnumerator OpenTransition()
	{
		// Jumps the open animation to its end (normalized time 1), so the panel is fully shown
		// while the camera transition plays.
		animator.Play(openAnimationState, 0, 1f);
		float transitionTime = 1f;
		CameraTransitioner.Instance.TransitionIn(transitionTime);
		yield return new WaitForSeconds(transitionTime);
		// Raised by hand after the one-second wait, because no base animation was started that
		// could raise it.
		onAnmationEnded.Invoke();
	}

	private IEnumerator CloseTransition()
	{
		float transitionTime = 1f;
		CameraTransitioner.Instance.TransitionOut(transitionTime);
		yield return new WaitForSeconds(transitionTime);
		onAnmationEnded.Invoke();
	}
}
