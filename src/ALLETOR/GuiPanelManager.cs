using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALLETOR.GuiManager
{
	/// <summary>
	/// Opens one panel at a time among the panels and popups below it, keeps the panel history for
	/// Back, and keeps popups open on top of the panel.
	/// </summary>
	public class GuiPanelManager : MonoBehaviour
	{
		public GuiAnimatorControlledByPanel initiallyOpen;

		private Dictionary<string, GuiAnimatorControlledByPanel> panels;
		private List<string> history = new List<string>();
		private List<GuiAnimatorControlledByPanel> openPopups = new List<GuiAnimatorControlledByPanel>();
		private GuiAnimatorControlledByPanel currentPanel;
		private string nextPanelId;
		private Dictionary<object, object> nextPanelMessages;
		private bool closingPanel;

		protected virtual void Start()
		{
			if (initiallyOpen != null)
			{
				OpenPanel(initiallyOpen.id, null);
			}
		}

		private void Update()
		{
			CheckAndroidBackInput();
		}

		/// <summary>
		/// Back (Escape) closes the top popup, otherwise returns to the previous panel.
		/// </summary>
		protected virtual void CheckAndroidBackInput()
		{
			if (!Input.GetKeyDown(KeyCode.Escape))
			{
				return;
			}
			if (GetTopPopup() != null)
			{
				CloseTopPopup();
			}
			else if (GetPreviousPanelID() != null)
			{
				OpenPanel(GetPreviousPanelID(), null);
			}
		}

		private GuiAnimatorControlledByPanel GetPanel(string id)
		{
			if (panels == null)
			{
				panels = new Dictionary<string, GuiAnimatorControlledByPanel>();
				foreach (GuiAnimatorControlledByPanel panel in GetComponentsInChildren<GuiAnimatorControlledByPanel>(true))
				{
					panels[panel.id] = panel;
					// A panel left active in the scene has run its Awake at load; it stays hidden until opened.
					panel.gameObject.SetActive(false);
				}
			}
			GuiAnimatorControlledByPanel found;
			if (id == null || !panels.TryGetValue(id, out found))
			{
				Debug.LogError("No panel with id " + id);
				return null;
			}
			return found;
		}

		public void OpenPanel(string id, Dictionary<object, object> msg)
		{
			if (GetPanel(id) == null)
			{
				return;
			}
			AddPanelHistory(id);
			nextPanelId = id;
			nextPanelMessages = msg;
			if (closingPanel)
			{
				// The running close opens the latest request when it ends.
				return;
			}
			if (currentPanel == null)
			{
				OpenNextPanel();
				return;
			}
			closingPanel = true;
			currentPanel.OnWillClosed(id);
			StartCoroutine(CloseCurrentAndOpenNext());
		}

		private IEnumerator CloseCurrentAndOpenNext()
		{
			yield return currentPanel.Close();
			closingPanel = false;
			OpenNextPanel();
		}

		private void OpenNextPanel()
		{
			GuiAnimatorControlledByPanel opening = GetPanel(nextPanelId);
			currentPanel = opening;
			System.Action onEnded = null;
			onEnded = () =>
			{
				opening.onAnmationEnded -= onEnded;
				// A later request may already be under way; only this open's own end clears it.
				if (nextPanelId == opening.id && !closingPanel)
				{
					nextPanelId = null;
				}
			};
			opening.onAnmationEnded += onEnded;
			currentPanel.Open(nextPanelMessages);
		}

		/// <summary>
		/// Puts the panel on top of the history; a panel already in the history cuts it back to it.
		/// </summary>
		public void AddPanelHistory(string id)
		{
			int index = history.IndexOf(id);
			if (index >= 0)
			{
				history.RemoveRange(index + 1, history.Count - index - 1);
			}
			else
			{
				history.Add(id);
			}
		}

		public string GetCurrentlyOpenPanelID()
		{
			return currentPanel != null ? currentPanel.id : string.Empty;
		}

		public string GetPreviousPanelID()
		{
			return history.Count > 1 ? history[history.Count - 2] : null;
		}

		public string GetNextPanelId()
		{
			return nextPanelId;
		}

		public void OpenPopup(string id, Dictionary<object, object> msg = null)
		{
			GuiAnimatorControlledByPanel popup = GetPanel(id);
			if (popup == null)
			{
				return;
			}
			openPopups.Remove(popup);
			openPopups.Add(popup);
			popup.Open(msg);
		}

		public void ClosePopup(string id)
		{
			GuiAnimatorControlledByPanel popup = openPopups.Find(p => p.id == id);
			if (popup == null)
			{
				return;
			}
			openPopups.Remove(popup);
			popup.OnWillClosed(id);
			popup.Close();
		}

		public void CloseTopPopup()
		{
			if (openPopups.Count > 0)
			{
				ClosePopup(openPopups[openPopups.Count - 1].id);
			}
		}

		public string GetTopPopup()
		{
			return openPopups.Count > 0 ? openPopups[openPopups.Count - 1].id : null;
		}
	}
}
