/*
 * Drives a reusable message popup whose visible parts are chosen each time it opens: a text box,
 * an optional icon with its own caption, one character image and any set of buttons. Awake turns
 * the inspector lists into enum-keyed lookups. OnEnable hides every listed element. OnOpened reads
 * five entries from the message dictionary, hands them to SetPanel, which switches on only the
 * requested pieces, and then plays a popup sound. SetPanel therefore relies on Awake having built
 * the lookups and on OnEnable having reset visibility. The remaining public methods leave the
 * popup, either for the customization panel or by quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class MessagePopupController : GummyGuiPopup {

	// Message
	public Text messageBox;
	/// <summary>
	/// Used in place of messageBox whenever an icon is shown; SetPanel hides both and then
	/// activates exactly one of the two.
	/// </summary>
	public Text messageBoxWithIcon;

	// Character Img
	public List<CharacterImage> characterImages;
	// Buttons
	public List<ButtonObject> buttonObjects;
	// Icons
	public List<IconObject> iconObjects;

	public enum ButtonType {

		Yes,
		Close,
		No,
		EarlyUnlock,
		BuyAnyway,
		Shop,
		Cloud,
		FreeCandy,
		Customization,
		CustomizationUnlock,
		Normal,
		HardCore,
		ShopMiddle,
        MenuCustomization,
        NoInShop,
        Exit
	}

	public enum CharacterImageType {
		Negative,
		Positive,
		Neutral,
        EatingCandy,
        Customization,
        Error,
        HardCore
    }

    public enum IconType
    {
        IconCandy,
        IconMagnet,
        IconTriple,
        IconHelmet,
        IconTwins,
        Clover,
        CustomizationIAP,
        None
    }

	[System.Serializable]
	public class CharacterImage {
		public CharacterImageType type;
		public GameObject characterObject;
	}

	[System.Serializable]
	public class ButtonObject {
		public ButtonType type;
		public Button button;
	}

    [System.Serializable]
    public class IconObject
    {
        public IconType type;
        public GameObject iconObject;
    }

	/// <summary>
	/// Filled once in Awake from the serialized lists. A type listed twice makes Dictionary.Add
	/// throw, and a type that is never listed makes the lookups in SetPanel throw
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<ButtonType, Button> buttons;
	private Dictionary<CharacterImageType, GameObject> characters;
    private Dictionary<IconType, GameObject> icons;

	/// <summary>
	/// Keys the caller must put in the dictionary passed to OnOpened. Each one is read with the
	/// indexer, so a missing key throws KeyNotFoundException.
	/// </summary>
	public const string MessageKeyEntry = "Message";
	public const string CharacterImageTypeEntry = "CharacterImageType";
	public const string ActiveButtonTypesEntry = "ActiveButtonTypes";
    public const string IconImageTypeEntry = "IconImageType";
    public const string IconTextTypeEntry = "IconText";

    /// <summary>
    /// Unboxes the loosely typed dictionary values. The character and icon entries must hold boxed
    /// values of those enums, and the buttons entry must hold a ButtonType array. Message and
    /// iconText go through ToString, so a null in either throws.
    /// </summary>
    public void SetPanel(object message, object charImgType, object activeButtonTypes, object iconType, object iconText ) {
        SetPanel(message.ToString(), (CharacterImageType)charImgType, (ButtonType[])activeButtonTypes, (IconType)iconType, iconText.ToString());
	}

    /// <summary>
    /// Beyond the two message boxes it resets, this only turns elements on, so anything left active
    /// by an earlier call stays visible unless OnEnable ran in between. Example: IconType.None
    /// shows messageBox alone. IconType.Clover with "x 1" shows messageBoxWithIcon and the clover
    /// icon, and puts "x 1" in the first Text found on that icon or its children.
    /// </summary>
    public void SetPanel(string message, CharacterImageType characterImageType, ButtonType[] activeButtonTypes, IconType iconType, string iconText)
    {
        messageBox.gameObject.SetActive(false);
        messageBoxWithIcon.gameObject.SetActive(false);
        if (iconType == IconType.None)
        {
            messageBox.text = message;
            messageBox.gameObject.SetActive(true);
        }
        else
        {
            messageBoxWithIcon.text = message;
            messageBoxWithIcon.gameObject.SetActive(true);
            icons[iconType].SetActive(true);
            icons[iconType].GetComponentInChildren<Text>().text = iconText;
        }
        
        characters[characterImageType].SetActive(true);
		foreach (ButtonType buttonType in activeButtonTypes) {
			buttons[buttonType].gameObject.SetActive(true);
            // Each shown button is re-initialised through its GuiButton component with true, so
            // that component must be present on the button's object.
            buttons[buttonType].gameObject.GetComponent<ALLETOR.GuiManager.GuiButton>().InitDinamicCreated(true);
		}
	}

    /// <summary>
    /// The panel is filled first. The sound is then picked from the same character entry: Positive
    /// plays the positive popup sound, and every other type plays the general one.
    /// </summary>
    protected internal override void OnOpened(Dictionary<object, object> messages = null)
    {
        base.OnOpened(messages);
	    SetPanel(messages[MessagePopupController.MessageKeyEntry],
				 messages[MessagePopupController.CharacterImageTypeEntry],
				 messages[MessagePopupController.ActiveButtonTypesEntry],
                 messages[MessagePopupController.IconImageTypeEntry],
                 messages[MessagePopupController.IconTextTypeEntry]);

        if((CharacterImageType)messages[MessagePopupController.CharacterImageTypeEntry] == CharacterImageType.Positive)
        {
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.positivePopUpSound);
        }
        else
        {
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.generalPopUpSound);
        }
	}

    /// <summary>
    /// Builds the lookups before any OnOpened call can use them.
    /// </summary>
    void Awake()
    {
        buttons = new Dictionary<ButtonType,Button>();
		characters = new Dictionary<CharacterImageType, GameObject>();
        icons = new Dictionary<IconType, GameObject>();

		foreach (CharacterImage characterImage in characterImages) {
			characters.Add(characterImage.type, characterImage.characterObject);
		}
		foreach (ButtonObject buttonObject in buttonObjects) {
			buttons.Add(buttonObject.type, buttonObject.button);
		}
        foreach (IconObject iconObject in iconObjects)
        {
            icons.Add(iconObject.type, iconObject.iconObject);
        }
    }

    /// <summary>
    /// Hides every character image, button and icon each time the popup is enabled, so the next
    /// SetPanel call starts from a blank state.
    /// </summary>
    void OnEnable()
    {
        foreach (CharacterImage characterImage in characterImages)
        {
            characterImage.characterObject.SetActive(false);
        }
        foreach (ButtonObject buttonObject in buttonObjects)
        {
            buttonObject.button.gameObject.SetActive(false);
        }
        foreach (IconObject iconObject in iconObjects)
        {
            iconObject.iconObject.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Queues scene data for the next scene, naming the customization panel to open and carrying a
	/// ShouldReturnToMap flag, then loads mainMenu.
	/// </summary>
	public void OpenCustomizationScreen() {
		Hashtable sceneData = new Hashtable();
		Hashtable message = new Hashtable();
		sceneData.Add("OpenPanel", "Character Customization Panel");
		message.Add("ShouldReturnToMap", "True");
		sceneData.Add("OpenPanelMessage", message);
		ALLETOR.Messenger.Messenger.Instance.SendMessageToNextScene(sceneData);
		LevelLoader.LoadLevel("mainMenu");

	}

    /// <summary>
    /// Opens the customization panel in the current scene, with no scene change, after setting
    /// PluginManager.showEvilHeroes.
    /// </summary>
    public void OpenCustomizationScreenWithoutAnyModifications()
    {
        PluginManager.showEvilHeroes = true;
        GummyPanelManager.Instance.OpenPanel("Character Customization Panel", null);
    }

	/// <summary>
	/// Application.Quit has no effect in the Unity editor.
	/// </summary>
	public void ExitGame() {
		Application.Quit();
	}
}
