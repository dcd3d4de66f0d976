using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLETOR.GuiManager
{
	/// <summary>
	/// A panel or popup that GuiPanelManager opens and closes by id. Opening and closing play the
	/// animator's states; onAnmationEnded tells the manager that the animation has finished.
	/// </summary>
	public class GuiAnimatorControlledByPanel : MonoBehaviour
	{
		public string id;
		public Animator animator;
		public string openAnimationState = "Open";
		public string closeAnimationState = "Close";
		public Action onAnmationEnded = delegate { };

		protected virtual void StartOpenedAnimation()
		{
			PlayAndRaiseEnded(openAnimationState);
		}

		protected virtual void StartClosedAnimation()
		{
			PlayAndRaiseEnded(closeAnimationState);
		}

		private void PlayAndRaiseEnded(string state)
		{
			if (animator != null)
			{
				animator.Play(state);
			}
			StartCoroutine(RaiseAnimationEnded());
		}

		private IEnumerator RaiseAnimationEnded()
		{
			// The animation is taken to last one frame.
			yield return null;
			onAnmationEnded();
		}

		protected internal virtual void OnOpened(Dictionary<object, object> messages)
		{
		}

		protected internal virtual void OnWillClosed(string id)
		{
		}

		/// <summary>
		/// Plays the close animation and deactivates the panel once it has ended.
		/// </summary>
		protected virtual IEnumerator CloseThis()
		{
			bool ended = false;
			Action onEnded = () => ended = true;
			onAnmationEnded += onEnded;
			StartClosedAnimation();
			while (!ended)
			{
				yield return null;
			}
			onAnmationEnded -= onEnded;
			gameObject.SetActive(false);
		}

		private Coroutine closing;

		internal void Open(Dictionary<object, object> messages)
		{
			// Opened again before its close has ended: the close stops and the panel stays.
			if (closing != null && gameObject.activeInHierarchy)
			{
				StopCoroutine(closing);
			}
			closing = null;
			gameObject.SetActive(true);
			OnOpened(messages);
			StartOpenedAnimation();
		}

		internal Coroutine Close()
		{
			closing = StartCoroutine(CloseThis());
			return closing;
		}
	}
}
