using UnityEngine;

namespace ALLETOR.GuiManager
{
	/// <summary>
	/// Marks the camera that renders the GUI.
	/// </summary>
	public class GuiCamera : MonoBehaviour
	{
		public static GuiCamera Instance;

		public Camera guiCamera;

		private void Awake()
		{
			Instance = this;
			if (guiCamera == null)
			{
				guiCamera = GetComponent<Camera>();
			}
		}
	}
}
