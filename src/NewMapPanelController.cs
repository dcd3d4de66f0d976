/*
 * Drives the level-select map: one section is shown at a time as a three-by-three grid of level
 * buttons, and arrows step through the saved section list. OnOpened refreshes the totals, opens
 * sections whose star requirement is met, picks the section to show, builds its buttons and
 * applies the saved play mode. Buttons are cloned from a sample once per section and cached in
 * alreadyInitializedLevelButtons, so later visits only reactivate and refresh them. A section
 * switch runs as a coroutine that shrinks the old grid, swaps the section and grows the new one,
 * while animatingButtons keeps the arrows disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SmartLocalization;
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewMapPanelController : TransitionGuiPanel
{
	/// <summary>
	/// Values are cast from ints in ChangeMapModeTo(int) and from the saved lastPlayedGameMode, so
	/// their order fixes the stored numbers, with Classic as 0.
	/// </summary>
	public enum MapMode
	{
		Classic,
		Hardcore,
		PvP
	}

	/// <summary>
	/// Inspector pairing of a section with its button colours, looked up by
	/// GetColorBlockWithSectionID.
	/// </summary>
	[Serializable]
	public class SectionAssociatedColorBlocks
	{
		public SectionID section;

		public ColorBlock cBlock;
	}

	/// <summary>
	/// Cache entry holding the nine buttons created for one section; entries are added once and
	/// never removed in this class.
	/// </summary>
	public class InitializedLevelButtons
	{
		public SectionID section;

		public List<LevelButton> levelButtons;
	}

	[Serializable]
	public class SpecialColorBlocks
	{
		[Header("HardCore Mode")]
		public ColorBlock hardCoreModeColorBlock;

		[Header("PvP Mode")]
		public ColorBlock pvpModeColorBlock;

		[Header("Inactive Button")]
		public ColorBlock inactiveColorBlock;
	}

	private static NewMapPanelController instance;

	public LevelButton sampleLevelButton;

	public GameObject levelButtonsPanel;

	public GuiButton leftArrow;

	public GuiButton rightArrow;

	public Text totalCandyText;

	public Text totalDiamondText;

	public MapDiamond diamond;

	public Text totalSurvivorsText;

	public Text totalStarsText;

	public Text sectionText;

	public Text moreStarsText;

	public GameObject unlockImage;

	public GameObject earlyAccessButton;

	public Material hardCoreMaterial;

	private GameObject menuBackground;

	/// <summary>
	/// Set when the closing animation starts; RefreshBG clears the hardcore material only while
	/// this is set, then resets it.
	/// </summary>
	private bool shouldClearBg;

	public SectionID currentlySelectedSection = SectionID.simple;

	public Animator sectionImageAnimator;

	/// <summary>
	/// Buttons of whichever grid the switch coroutine is currently shrinking or growing;
	/// OnWillClosed restores exactly these if the panel closes mid-switch.
	/// </summary>
	public List<LevelButton> buttonsBeingAnimed = new List<LevelButton>();

	public AnimationCurve buttonAnimationCurve;

	public AnimationCurve buttonAnimationCurve2;

	/// <summary>
	/// True while AnimateButtons runs; it makes RefreshArrows keep both arrows off and makes the
	/// section-change handlers cancel the running switch first.
	/// </summary>
	private bool animatingButtons;

	private Coroutine buttonAnimationCoroutine;

	public GameObject[] debugFunctions;

	private MapMode currentMode;

	public List<InitializedLevelButtons> alreadyInitializedLevelButtons = new List<InitializedLevelButtons>();

	public GameObject toBeContinued;

	/// <summary>
	/// Makes the star-achievement scan in CheckAllShiny run once per component instance instead of
	/// on every open.
	/// </summary>
	private bool checkedAllShiny;

	public SectionAssociatedColorBlocks[] sectionColorBlocks;

	public SpecialColorBlocks specialColorBlocks;

	/// <summary>
	/// Localization keys indexed by (int)SectionID in OnOpened, so the entry order must follow the
	/// enum values, with index 0 for none.
	/// </summary>
	private string[] sectionNames = new string[8] { "None", "Message.SectionSimple", "Message.SectionAntigrav", "Message.SectionJetpack", "Message.SectionMirror", "Message.SectionSpeed", "Message.SectionMixed", "Message.SectionMoving" };

	/// <summary>
	/// Resolved lazily by a scene search on first access; stays null when no such component exists
	/// in the scene.
	/// </summary>
	public static NewMapPanelController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = UnityEngine.Object.FindObjectOfType<NewMapPanelController>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Returns the first inspector entry matching the section; an unmatched section gets a grey
	/// ColorBlock whose other fields stay at their struct defaults.
	/// </summary>
	public ColorBlock GetColorBlockWithSectionID(SectionID sectionID)
	{
		for (int i = 0; i < sectionColorBlocks.Length; i++)
		{
			if (sectionColorBlocks[i].section == sectionID)
			{
				return sectionColorBlocks[i].cBlock;
			}
		}
		return new ColorBlock
		{
			normalColor = Color.grey,
			pressedColor = Color.grey,
			highlightedColor = Color.grey,
			disabledColor = Color.grey
		};
	}

	/// <summary>
	/// The subscriptions here are paired with removals in OnDisable, so repeated enabling adds no
	/// duplicate handlers; debug objects follow the global showDebug flag on each enable.
	/// </summary>
	private void OnEnable()
	{
		PluginManager.Instance.unlockedAllLevels += AllLevelsUnlockedIAP;
		onAnmationEnded += RefreshBG;
		for (int i = 0; i < debugFunctions.Length; i++)
		{
			debugFunctions[i].SetActive(PluginManager.showDebug);
		}
	}

	private void OnDisable()
	{
		PluginManager.Instance.unlockedAllLevels -= AllLevelsUnlockedIAP;
		onAnmationEnded -= RefreshBG;
	}

	/// <summary>
	/// Runs through the inherited onAnmationEnded event; it strips the hardcore material from the
	/// shared background only after StartClosedAnimation has set shouldClearBg, so opening
	/// animations leave it in place.
	/// </summary>
	private void RefreshBG()
	{
		if (menuBackground && shouldClearBg)
		{
			shouldClearBg = false;
			menuBackground.GetComponent<Image>().material = null;
		}
	}

	/// <summary>
	/// Every cached button of every section is hidden first; then, if the current section is open,
	/// its cached buttons are reactivated and refreshed, or nine new ones are cloned from the
	/// sample and cached. A locked section ends with no buttons visible. Arrows, title and lock
	/// panel are refreshed in every case.
	/// </summary>
	private void InitializeLevelButtons()
	{
		SectionData sectionData = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(currentlySelectedSection);
		// The sample stays inactive and serves only as the clone template.
		sampleLevelButton.gameObject.SetActive(value: false);
		foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
		{
			foreach (LevelButton levelButton in alreadyInitializedLevelButton.levelButtons)
			{
				levelButton.gameObject.SetActive(value: false);
			}
		}
		if (sectionData.isOpened)
		{
			List<LevelButton> list = null;
			foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
			{
				if (alreadyInitializedLevelButton.section == currentlySelectedSection)
				{
					list = alreadyInitializedLevelButton.levelButtons;
				}
			}
			// Reused buttons call Refresh to pick up progress made since they were built, while
			// new ones get Initialize instead.
			if (list != null)
			{
				foreach (LevelButton item in list)
				{
					item.gameObject.SetActive(value: true);
				}
				RefreshLevelButtons();
			}
			else
			{
				InitializedLevelButtons initializedLevelButtons = new InitializedLevelButtons();
				initializedLevelButtons.section = currentlySelectedSection;
				initializedLevelButtons.levelButtons = new List<LevelButton>();
				for (int j = 0; j < 9; j++)
				{
					// worldPositionStays false keeps the sample's local position, scale and
					// rotation relative to the grid panel.
					LevelButton newButton = UnityEngine.Object.Instantiate(sampleLevelButton, levelButtonsPanel.transform, worldPositionStays: false);
					newButton.name = currentlySelectedSection.ToString() + " - " + (j + 1) + ". Level Button";
					newButton.gameObject.SetActive(value: true);
					// Index j is zero-based and the object name uses j + 1, so the first button of
					// the simple section is named "simple - 1. Level Button".
					newButton.Initialize(j, currentlySelectedSection);
					newButton.GetComponent<GuiButton>().InitDinamicCreated(true);
					// Only non-classic modes are applied on creation; ChangeMapModeTo later
					// reaches these buttons through the cache.
					if (currentMode != MapMode.Classic)
					{
						newButton.ChangeButtonModeTo(currentMode);
					}
					initializedLevelButtons.levelButtons.Add(newButton);
				}
				alreadyInitializedLevelButtons.Add(initializedLevelButtons);
			}
		}
		RefreshArrows();
		RefreshSectionText();
		RefreshLocKPanel();
	}

	/// <summary>
	/// If a switch is still running, it is cancelled, and the grid of whichever section is current
	/// at that moment is shown at full size before the new switch starts from there.
	/// </summary>
	public void PreviousSection()
	{
		if (animatingButtons)
		{
			animatingButtons = false;
			StopCoroutine(buttonAnimationCoroutine);
			// Because animatingButtons was just cleared, the RefreshArrows call inside re-enables
			// the arrows; AnimateButtons disables them again as soon as it starts.
			InitializeLevelButtons();
			List<LevelButton> list = new List<LevelButton>();
			foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
			{
				if (alreadyInitializedLevelButton.section == currentlySelectedSection)
				{
					list = new List<LevelButton>(alreadyInitializedLevelButton.levelButtons);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				list[i].gameObject.SetActive(value: true);
				list[i].transform.localScale = Vector3.one;
			}
		}
		buttonAnimationCoroutine = StartCoroutine(AnimateButtons(nextSection: false));
		sectionImageAnimator.SetTrigger("Change");
	}

	/// <summary>
	/// Mirrors PreviousSection, but moves to the following section and fires the ChangeRight
	/// trigger.
	/// </summary>
	public void NextSection()
	{
		if (animatingButtons)
		{
			animatingButtons = false;
			StopCoroutine(buttonAnimationCoroutine);
			InitializeLevelButtons();
			List<LevelButton> list = new List<LevelButton>();
			foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
			{
				if (alreadyInitializedLevelButton.section == currentlySelectedSection)
				{
					list = new List<LevelButton>(alreadyInitializedLevelButton.levelButtons);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				list[i].gameObject.SetActive(value: true);
				list[i].transform.localScale = Vector3.one;
			}
		}
		buttonAnimationCoroutine = StartCoroutine(AnimateButtons(nextSection: true));
		sectionImageAnimator.SetTrigger("ChangeRight");
	}

	/// <summary>
	/// The switch has two phases: the current grid shrinks button by button in a random pattern,
	/// the section moves one step in the saved list, and the new grid grows in another random
	/// pattern. Only a section with a neighbour in the chosen direction should start this, because
	/// currentIndex ± 1 is used directly as a list index.
	/// </summary>
	private IEnumerator AnimateButtons(bool nextSection)
	{
		animatingButtons = true;
		leftArrow.SetInteractivity(interactive: false);
		rightArrow.SetInteractivity(interactive: false);
		List<LevelButton> buttons = new List<LevelButton>();
		foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
		{
			if (alreadyInitializedLevelButton.section == currentlySelectedSection)
			{
				buttons = new List<LevelButton>(alreadyInitializedLevelButton.levelButtons);
			}
		}
		buttonsBeingAnimed = buttons;
		// Position of the current section in sectionDataList, used below to step to the
		// neighbouring section.
		int currentIndex = SaveManager.Instance.GetMapData().sectionDataList.IndexOf(SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(currentlySelectedSection));
		// Each 3x3 pattern lists which original button fills each slot of the animation order; see
		// ShuffleButtonsBasedOnMatrix.
		List<int[,]> patterns = new List<int[,]>
		{
			new int[3, 3]
			{
				{
					0,
					1,
					2
				},
				{
					5,
					4,
					3
				},
				{
					6,
					7,
					8
				}
			},
			new int[3, 3]
			{
				{
					0,
					3,
					6
				},
				{
					1,
					4,
					7
				},
				{
					2,
					5,
					8
				}
			},
			new int[3, 3]
			{
				{
					3,
					4,
					5
				},
				{
					0,
					1,
					2
				},
				{
					6,
					7,
					8
				}
			},
			new int[3, 3]
			{
				{
					8,
					7,
					6
				},
				{
					5,
					4,
					3
				},
				{
					2,
					1,
					0
				}
			}
		};
		ShuffleButtonsBasedOnMatrix(ref buttons, patterns[UnityEngine.Random.Range(0, patterns.Count)]);
		// For a full grid, each button starts d seconds after the previous one, then a wait of L −
		// d lets the last one finish. With d = 0.05 and L = 0.3 the starts take 0.45 s and the
		// total wait is 0.7 s, which equals 8d + L, when the ninth button completes.
		if (buttons.Count == 9)
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				StartCoroutine(AnimateSingleButton(buttons[i], Vector3.zero, Vector3.one, closing: false, ConfigDatabase.Instance.mapPanelButtonAnimationLength));
				yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons);
			}
			yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelButtonAnimationLength - ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons);
		}
		else
		{
			yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons * 9f + ConfigDatabase.Instance.mapPanelButtonAnimationLength);
		}
		// Outgoing buttons are hidden and reset to full scale so a later visit to this section
		// does not start them shrunken.
		for (int j = 0; j < buttons.Count; j++)
		{
			buttons[j].gameObject.SetActive(value: false);
			buttons[j].transform.localScale = Vector3.one;
		}
		if (nextSection)
		{
			currentlySelectedSection = SaveManager.Instance.GetMapData().sectionDataList[currentIndex + 1].id;
		}
		else
		{
			currentlySelectedSection = SaveManager.Instance.GetMapData().sectionDataList[currentIndex - 1].id;
		}
		// Rebuilds the grid for the new section; the RefreshArrows call inside keeps the arrows
		// off because animatingButtons is still true.
		InitializeLevelButtons();
		List<LevelButton> buttonsToOpen = new List<LevelButton>();
		foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
		{
			if (alreadyInitializedLevelButton.section == currentlySelectedSection)
			{
				buttonsToOpen = new List<LevelButton>(alreadyInitializedLevelButton.levelButtons);
			}
		}
		buttonsBeingAnimed = buttonsToOpen;
		ShuffleButtonsBasedOnMatrix(ref buttonsToOpen, patterns[UnityEngine.Random.Range(0, patterns.Count)]);
		// New buttons are set to zero scale before being shown, so they do not flash at full size
		// before their grow starts.
		for (int k = 0; k < buttonsToOpen.Count; k++)
		{
			buttonsToOpen[k].transform.localScale = Vector3.zero;
			buttonsToOpen[k].gameObject.SetActive(value: true);
		}
		if (buttonsToOpen.Count == 9)
		{
			for (int i = 0; i < buttonsToOpen.Count; i++)
			{
				// Grows each button from zero to one; the closing flag makes this phase use
				// buttonAnimationCurve2.
				StartCoroutine(AnimateSingleButton(buttonsToOpen[i], Vector3.one, Vector3.zero, closing: true, ConfigDatabase.Instance.mapPanelButtonAnimationLength));
				yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons);
			}
			yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelButtonAnimationLength - ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons);
		}
		else
		{
			yield return new WaitForSeconds(ConfigDatabase.Instance.mapPanelDelayAnimationBetweenButtons * 9f + ConfigDatabase.Instance.mapPanelButtonAnimationLength);
		}
		// Clearing the flag first lets RefreshArrows enable the arrows that have a neighbour.
		animatingButtons = false;
		RefreshArrows();
	}

	/// <summary>
	/// Reorders the list in place: slot 3i + j takes the original button at pattern[i, j]. With the
	/// first pattern the order becomes 0, 1, 2, 5, 4, 3, 6, 7, 8, a snake through the rows. The
	/// indices reach 8, so a non-empty list is expected to hold nine buttons; an empty list is left
	/// unchanged.
	/// </summary>
	private void ShuffleButtonsBasedOnMatrix(ref List<LevelButton> buttons, int[,] pattern)
	{
		if (buttons.Count <= 0)
		{
			return;
		}
		// Reads come from this copy so that slots already overwritten do not feed later ones.
		List<LevelButton> list = new List<LevelButton>(buttons);
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				buttons[3 * i + j] = list[pattern[i, j]];
			}
		}
	}

	/// <summary>
	/// Scales from originalSize towards tarSize by the curve value at the elapsed fraction, and
	/// LerpUnclamped lets curve values outside 0–1 overshoot. The loop stops on the first frame
	/// after the timer passes the duration, so the final scale is the curve's value at that moment,
	/// not necessarily tarSize exactly.
	/// </summary>
	private IEnumerator AnimateSingleButton(LevelButton button, Vector3 tarSize, Vector3 originalSize, bool closing, float timeUntilDisappears = 0.3f)
	{
		float timer = 0f;
		while (timer <= timeUntilDisappears)
		{
			timer += Time.deltaTime;
			float t = ((!closing) ? buttonAnimationCurve.Evaluate(timer / timeUntilDisappears) : buttonAnimationCurve2.Evaluate(timer / timeUntilDisappears));
			button.transform.localScale = Vector3.LerpUnclamped(originalSize, tarSize, t);
			yield return null;
		}
	}

	/// <summary>
	/// Both arrows stay off while a switch runs. Otherwise left is on past the first section and
	/// right before the last; with five sections, index 0 enables only right and index 4 only left.
	/// </summary>
	public void RefreshArrows()
	{
		if (animatingButtons)
		{
			leftArrow.SetInteractivity(interactive: false);
			rightArrow.SetInteractivity(interactive: false);
			return;
		}
		int currentIndex = SaveManager.Instance.GetMapData().sectionDataList.IndexOf(SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(currentlySelectedSection));
		leftArrow.SetInteractivity(currentIndex > 0);
		rightArrow.SetInteractivity(currentIndex < SaveManager.Instance.GetMapData().sectionDataList.Count - 1);
	}

	/// <summary>
	/// The title key is "Ingame.MapPanel." plus the per-section suffix from
	/// GetSectionKeyWithSectionID.
	/// </summary>
	public void RefreshSectionText()
	{
		sectionText.text = LanguageManager.Instance.GetTextValue("Ingame.MapPanel." + GetSectionKeyWithSectionID(currentlySelectedSection));
	}

	/// <summary>
	/// Refreshes only the cached buttons of the current section, so that section's cache entry must
	/// already exist.
	/// </summary>
	public void RefreshLevelButtons()
	{
		List<LevelButton> list = null;
		foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
		{
			if (alreadyInitializedLevelButton.section == currentlySelectedSection)
			{
				list = alreadyInitializedLevelButton.levelButtons;
				break;
			}
		}
		foreach (LevelButton item in list)
		{
			item.Refresh();
		}
	}

	/// <summary>
	/// Picks one of three states: the to-be-continued placeholder for the continued section, no
	/// overlay for an open section, or the lock image with the early-access button for a locked
	/// one.
	/// </summary>
	public void RefreshLocKPanel()
	{
		SectionData sectionData = SaveManager.Instance.GetMapData().GetSectionDataWithSectionID(currentlySelectedSection);
		if (sectionData.id == SectionID.continued)
		{
			unlockImage.gameObject.SetActive(value: false);
			earlyAccessButton.gameObject.SetActive(value: false);
			toBeContinued.gameObject.SetActive(value: true);
			return;
		}
		toBeContinued.gameObject.SetActive(value: false);
		if (sectionData.isOpened)
		{
			unlockImage.gameObject.SetActive(value: false);
			earlyAccessButton.gameObject.SetActive(value: false);
			return;
		}
		unlockImage.gameObject.SetActive(value: true);
		earlyAccessButton.gameObject.SetActive(value: true);
		// Moving both objects to the last sibling draws them above the level buttons.
		unlockImage.GetComponent<RectTransform>().SetAsLastSibling();
		earlyAccessButton.GetComponent<RectTransform>().SetAsLastSibling();
		// Shows the stars still missing; a section needing 40 stars with 32 collected shows 8.
		moreStarsText.text = (sectionData.starsRequiredToOpen - SaveManager.Instance.GetPlayerData().totalStars).ToString();
	}

	/// <summary>
	/// Maps a section to the suffix of its title key; none and any unlisted id, such as continued,
	/// give an empty suffix.
	/// </summary>
	private string GetSectionKeyWithSectionID(SectionID id)
	{
		switch (id)
		{
		case SectionID.none:
			return string.Empty;
		case SectionID.simple:
			return "babysteps";
		case SectionID.antigravity:
			return "gravity101";
		case SectionID.jetpack:
			return "abovetheclouds";
		case SectionID.mirror:
			return "reflectiveruns";
		case SectionID.speed:
			return "withhaste";
		case SectionID.mixed:
			return "mixedmatters";
		case SectionID.moving:
			return "moving";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Returns early when the mode is unchanged. Hardcore puts hardCoreMaterial on the background
	/// image and any other mode clears it. Every cached button of every section, hidden or not, is
	/// switched, so revisited sections already match. menuBackground must have been found by
	/// OnOpened first.
	/// </summary>
	public void ChangeMapModeTo(MapMode mode)
	{
		if (mode == currentMode)
		{
			return;
		}
		if (mode == MapMode.Hardcore)
		{
			menuBackground.GetComponent<Image>().material = hardCoreMaterial;
		}
		else
		{
			menuBackground.GetComponent<Image>().material = null;
		}
		List<LevelButton> list = new List<LevelButton>();
		foreach (InitializedLevelButtons alreadyInitializedLevelButton in alreadyInitializedLevelButtons)
		{
			foreach (LevelButton levelButton in alreadyInitializedLevelButton.levelButtons)
			{
				list.Add(levelButton);
			}
		}
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ChangeButtonModeTo(mode);
		}
		currentMode = mode;
	}

	/// <summary>
	/// Int entry point for the saved mode and UI bindings; the value is cast directly to MapMode.
	/// </summary>
	public void ChangeMapModeTo(int mode)
	{
		ChangeMapModeTo((MapMode)mode);
	}

	/// <summary>
	/// Order matters here: totals are set first, star-eligible sections are opened, the shown
	/// section is chosen, and only then are buttons built, so that applying the saved mode
	/// afterwards also switches the new buttons.
	/// </summary>
	protected internal override void OnOpened(Dictionary<object, object> messages)
	{
		base.OnOpened(messages);
		// Looked up by name on each open; ChangeMapModeTo and RefreshBG work through this
		// reference.
		menuBackground = GameObject.Find("Background");
		// Reapplies the hardcore look when the panel reopens still in that mode, because
		// ChangeMapModeTo skips an unchanged mode.
		if (currentMode == MapMode.Hardcore)
		{
			menuBackground.GetComponent<Image>().material = hardCoreMaterial;
		}
		totalCandyText.text = SaveManager.Instance.GetPlayerData().totalCandies.ToString();
		totalStarsText.text = SaveManager.Instance.GetPlayerData().totalStars.ToString();
		totalSurvivorsText.text = SaveManager.Instance.GetPlayerData().totalCharactersRescued.ToString();
		totalDiamondText.text = SaveManager.Instance.GetPlayerData().totalDiamondPickedUp.ToString();
		if (SaveManager.Instance.GetPlayerData().totalDiamondPickedUp > 0)
		{
			diamond.Initialize(true, true);
		}
		bool sectionUnlocked = false;
		SectionID sectionID = SectionID.simple;
		// The simple section is never auto-opened here. Every other closed section whose
		// requirement is met opens and shows its own popup; when several open at once, sectionID
		// ends as the last one in list order.
		foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
		{
			if (sectionData.id != SectionID.simple && !sectionData.isOpened && SaveManager.Instance.GetPlayerData().totalStars >= sectionData.starsRequiredToOpen)
			{
				sectionData.isOpened = true;
				sectionUnlocked = true;
				sectionID = sectionData.id;
				GummyPanelManager.Instance.OpenMessagePopup("<size=190><color=#ffff00ff>" + LanguageManager.Instance.GetTextValue(MessageVariants.congratulationVariants[UnityEngine.Random.Range(0, MessageVariants.congratulationVariants.Length)]) + "</color></size>\n" + LanguageManager.Instance.GetTextValue("Message.SectionUnlocked") + "\n\"" + LanguageManager.Instance.GetTextValue(sectionNames[(int)sectionData.id]) + "\"", MessagePopupController.CharacterImageType.Positive, MessagePopupController.IconType.None, string.Empty);
				// An achievement is reported only if eAchievement has a member named exactly like
				// the section id.
				if (Enum.IsDefined(typeof(eAchievement), sectionData.id.ToString()))
				{
					AchievementManager.ReportAchievement((eAchievement)Enum.Parse(typeof(eAchievement), sectionData.id.ToString()));
				}
			}
		}
		string lastPlayedLevelID = SaveManager.Instance.GetPlayerData().lastPlayedLevelID;
		// The last played level decides the shown section; a level that maps to none falls back to
		// simple, and the stored level id is cleared.
		if (lastPlayedLevelID != string.Empty)
		{
			currentlySelectedSection = SaveManager.Instance.GetMapData().GetSectionIDWithLevelID(lastPlayedLevelID);
		}
		if (currentlySelectedSection.Equals(SectionID.none))
		{
			currentlySelectedSection = SectionID.simple;
			SaveManager.Instance.GetPlayerData().lastPlayedLevelID = string.Empty;
		}
		// A fresh unlock overrides that choice: the new section is shown, the mode resets to 0
		// (Classic) and the data is saved.
		if (sectionUnlocked)
		{
			SaveManager.Instance.GetPlayerData().lastPlayedGameMode = 0;
			currentlySelectedSection = sectionID;
			SaveManager.Instance.Save();
		}
		// The style at index 1 is granted once 35 or more diamonds are collected, saved, and
		// announced with a popup that offers customization.
		CharacterSyleData characterSyleData = SaveManager.Instance.GetGraphicsCollection().characterStyles[1];
		if (!characterSyleData.styleAcquired && SaveManager.Instance.GetPlayerData().totalDiamondPickedUp >= 35)
		{
			characterSyleData.styleAcquired = true;
			SaveManager.Instance.Save();
			GummyPanelManager.Instance.OpenMessagePopup(LanguageManager.Instance.GetTextValue("Message.EvilHeroesUnlocked"), MessagePopupController.CharacterImageType.Positive, new MessagePopupController.ButtonType[2]
			{
				MessagePopupController.ButtonType.MenuCustomization,
				MessagePopupController.ButtonType.Close
			}, MessagePopupController.IconType.None, string.Empty);
		}
		InitializeLevelButtons();
		ChangeMapModeTo(SaveManager.Instance.GetPlayerData().lastPlayedGameMode);
		// Interstitials are skipped after the remove-ads purchase and are otherwise shown when the
		// shared counter is a multiple of the rate; incrementing here makes the next check fail
		// unless the rate is 1.
		if (!SaveManager.Instance.GetPlayerData().removeAdsPurchased && PluginManager.interstitialCounter % PluginManager.interstitialRate == 0)
		{
			PluginManager.interstitialCounter++;
			StartCoroutine(ShowInterstitial());
		}
		// Hides a leftover tutorial hand clone once the tutorial is completed.
		if (base.transform.Find("tutorialHand(Clone)") != null && SaveManager.Instance.GetPlayerData().tutorialCompleted)
		{
			base.transform.Find("tutorialHand(Clone)").gameObject.SetActive(value: false);
		}
		if (!checkedAllShiny)
		{
			CheckAllShiny();
		}
	}

	/// <summary>
	/// The first pass reports allshiny when any single section's levels sum to 27 or more stars,
	/// resetting the sum for each section. The second pass sums the first 30 levels of the first
	/// four sections: levelCounter runs from 0 to 35, so sections 0 to 2 count fully plus three
	/// levels of section 3. A sum of 90 or more reports firstetap.
	/// </summary>
	private void CheckAllShiny()
	{
		int stars = 0;
		foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
		{
			foreach (LevelData levelData in sectionData.levelDataList)
			{
				stars += levelData.achievedStars;
			}
			if (stars >= 27)
			{
				AchievementManager.ReportAchievement(eAchievement.allshiny);
				break;
			}
			stars = 0;
		}
		stars = 0;
		MapData mapData = SaveManager.Instance.GetMapData();
		int levelCounter = 0;
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				if (levelCounter < 30)
				{
					stars += mapData.sectionDataList[i].levelDataList[j].achievedStars;
				}
				levelCounter++;
			}
		}
		if (stars >= 90)
		{
			PluginManager.social.ReportAchievement(eAchievement.firstetap, stars, true);
		}
		checkedAllShiny = true;
	}

	/// <summary>
	/// Waits a second after opening, then shows a video ad only if one is available, attaching the
	/// end handler just before showing it.
	/// </summary>
	private IEnumerator ShowInterstitial()
	{
		yield return new WaitForSeconds(1f);
		if (PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable())
		{
			PluginManager.ads.OnInterstitialEnded += OnInterstitialEnded;
			PluginManager.ads.ShowVideoAd();
		}
	}

	/// <summary>
	/// Detaches itself so each shown ad triggers it once, then asks the ad plugin to cache the next
	/// fullscreen ad.
	/// </summary>
	private void OnInterstitialEnded()
	{
		PluginManager.ads.OnInterstitialEnded -= OnInterstitialEnded;
		PluginManager.ads.CacheFullscreenAd();
	}

	public void StartLevel(string id)
	{
		LevelLoader.LoadLevel(id);
	}

	/// <summary>
	/// Flags the background for clearing; RefreshBG acts on the flag when the animation-ended event
	/// fires.
	/// </summary>
	protected override void StartClosedAnimation()
	{
		isTransition = true;
		shouldClearBg = true;
		base.StartClosedAnimation();
	}

	protected override void StartOpenedAnimation()
	{
		isTransition = true;
		base.StartOpenedAnimation();
	}

	/// <summary>
	/// A close during a switch would leave buttons half-scaled, so the buttons in
	/// buttonsBeingAnimed are restored to full size and shown before the base close runs.
	/// </summary>
	protected internal override void OnWillClosed(string id)
	{
		if (animatingButtons)
		{
			StopCoroutine(buttonAnimationCoroutine);
			for (int i = 0; i < buttonsBeingAnimed.Count; i++)
			{
				buttonsBeingAnimed[i].transform.localScale = Vector3.one;
				buttonsBeingAnimed[i].gameObject.SetActive(value: true);
			}
			animatingButtons = false;
		}
		base.OnWillClosed(id);
	}

	/// <summary>
	/// Recursively deletes everything under the persistent data path, then loads the mainMenu
	/// scene.
	/// </summary>
	public void ResetAllProgress()
	{
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, recursive: true);
		}
		SceneManager.LoadScene("mainMenu");
	}

	public void GiveCandyDebug()
	{
		// Adds to the number currently displayed as well as to the saved total, so the label and
		// the data change together.
		totalCandyText.text = (int.Parse(totalCandyText.text) + 9999).ToString();
		SaveManager.Instance.GetPlayerData().totalCandies += 9999;
		SaveManager.Instance.Save();
	}

	public void GiveDiamondDebug()
	{
		SaveManager.Instance.GetPlayerData().totalDiamondPickedUp++;
		SaveManager.Instance.Save();
		totalDiamondText.text = SaveManager.Instance.GetPlayerData().totalDiamondPickedUp.ToString();
	}

	/// <summary>
	/// Opens every section except continued, marks the tutorial as done, refreshes the views and
	/// saves.
	/// </summary>
	public void UnlockAllLevels()
	{
		foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
		{
			if (sectionData.id != SectionID.continued)
			{
				sectionData.isOpened = true;
			}
		}
		SaveManager.Instance.GetPlayerData().tutorialCompleted = true;
		RefreshLocKPanel();
		InitializeLevelButtons();
		SaveManager.Instance.Save();
	}

	/// <summary>
	/// Only refreshes the lock panel and the grid; it does not change any section data itself.
	/// </summary>
	public void AllLevelsUnlockedIAP()
	{
		RefreshLocKPanel();
		InitializeLevelButtons();
	}

	/// <summary>
	/// Sets every level to three stars and 99 released characters, recomputes both player totals
	/// from the levels, saves, and reloads the active scene so the map is rebuilt.
	/// </summary>
	public void AllLevelThreeStars()
	{
		foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
		{
			foreach (LevelData levelData in sectionData.levelDataList)
			{
				levelData.releasedCharacters = 99;
				levelData.achievedStars = 3;
			}
		}
		int totalStars = 0;
		int totalRescued = 0;
		foreach (SectionData sectionData in SaveManager.Instance.GetMapData().sectionDataList)
		{
			foreach (LevelData levelData in sectionData.levelDataList)
			{
				totalRescued += levelData.releasedCharacters;
				totalStars += levelData.achievedStars;
			}
		}
		SaveManager.Instance.GetPlayerData().totalCharactersRescued = totalRescued;
		SaveManager.Instance.GetPlayerData().totalStars = totalStars;
		SaveManager.Instance.Save();
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}
}
