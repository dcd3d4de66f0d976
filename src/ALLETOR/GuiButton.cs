using UnityEngine;
using UnityEngine.UI;

namespace ALLETOR.GuiManager
{
	/// <summary>
	/// Sits on a UI button and switches whether it can be pressed.
	/// </summary>
	public class GuiButton : MonoBehaviour
	{
		private Button button;

		private void Awake()
		{
			button = GetComponent<Button>();
		}

		/// <summary>
		/// A button made at run time (cloned or newly shown) binds to its own Button and becomes
		/// pressable.
		/// </summary>
		public void InitDinamicCreated(bool interactive)
		{
			button = GetComponent<Button>();
			SetInteractivity(interactive);
		}

		public void SetInteractivity(bool interactive)
		{
			if (button == null)
			{
				button = GetComponent<Button>();
			}
			button.interactable = interactive;
		}
	}
}
