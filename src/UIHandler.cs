/*
 * Drives the in-level HUD. Subscriptions to GameStateController events update the candy and
 * population counters, show the tap prompt once boosts are introduced, and fade or hide the level
 * text at game start. Start fills the level text from saved data: the level number and try count,
 * or the best endless distance in endless mode. While the prompt is active, Update pulses its
 * alpha between 0 and 1.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using SmartLocalization;

public class UIHandler : MonoBehaviour
{
    public Text tapToStart;
    /// <summary>
    /// The alpha the prompt fades toward; it starts at 0 and flips between 0 and 1.
    /// </summary>
    float tapToStartTargetAlpha;
    public Text actualPopulation, actualCandies, levelText;
    LevelData data;
    public Text endlessDebug;
    public GameObject headIcon, helmetIcon;
    public Image helmetImage;
    public Material material;

    bool gameStarted = false;


    void OnEnable()
    {
        GameStateController.Instance.OnIntroducedBoosts += IntroducedBoosts;
        GameStateController.Instance.OnCandyChange += UpdateCandyText;
        GameStateController.Instance.OnPopulationChange += UpdatePopulationText;
        GameStateController.Instance.OnGameStarting += GameStart;

        // If the object is enabled again after the game has started, the level text stays hidden
        // in level mode.
        if(gameStarted && !PluginManager.endlessModeOn)
            levelText.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Awake()
    {
        if(PluginManager.endlessModeOn)
        {
            headIcon.SetActive(false);
            helmetIcon.SetActive(true);
        }
        else
        {
            headIcon.SetActive(true);
            helmetIcon.SetActive(false);
        }

        // Shifts the level text right by up to 220 units as the aspect goes from 16:9 to 4:3;
        // aspect 1.5556 gives about 110, and aspects outside that range clamp to 0 or 220.
        float x = levelText.transform.localPosition.x + 220 * Mathf.InverseLerp(1.7777778f, 1.3333334f, Camera.main.aspect);
        levelText.transform.localPosition = new Vector3(x, levelText.transform.localPosition.y, levelText.transform.localPosition.z);
    }

    void Start()
    {
        try
        {
            string actLevelName = SceneManager.GetActiveScene().name;
            MapData mapData = SaveManager.Instance.GetMapData();
            SectionID section = mapData.GetSectionIDWithLevelID(actLevelName);

            data = SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name);

            // leaderboardID counts from zero, so +1 shows the level number; tries +1 shows the
            // current try, taken from hardcore tries in hardcore mode.
            levelText.text = !PluginManager.endlessModeOn ? string.Format(LanguageManager.Instance.GetTextValue("Text.Level"), (int)data.leaderboardID + 1) : LanguageManager.Instance.GetTextValue("Text.Endless");
            levelText.text += !PluginManager.endlessModeOn ? string.Format("\n" + LanguageManager.Instance.GetTextValue("Text.Try"), !PluginManager.hardCoreModeOn ? data.tries + 1 : data.hardcoreTries + 1) : ("\n" + LanguageManager.Instance.GetTextValue("Text.BestDistance") + ":\n" + SaveManager.Instance.GetPlayerData().endlessBestDistance);

            // Outside the simple section, the prompt stays hidden until IntroducedBoosts shows it.
            if (section != SectionID.simple && !SaveManager.Instance.GetPlayerData().introducedBoosts)
                tapToStart.gameObject.SetActive(false);

            actualPopulation.text = "0";
            UpdateCandyText(SaveManager.Instance.GetPlayerData().totalCandies);
        }
        catch
        {
            // Any failure in the level lookup leaves the remaining texts unset and only logs an
            // error.
            Debug.LogError("Nincs felvéve a pálya");
        }
    }

    void Update()
    {
        if(tapToStart.gameObject.activeSelf)
            FlashTapText();
    }

    void IntroducedBoosts()
    {
        tapToStart.gameObject.SetActive(true);
    }

    void FlashTapText()
    {
        tapToStart.color = Color.Lerp(tapToStart.color, new Color(tapToStart.color.r, tapToStart.color.g, tapToStart.color.b, tapToStartTargetAlpha), Time.deltaTime * 7);

        // The lerp at rate 7 approaches the target without reaching it, so the target flips once
        // the alpha is within 0.05 of it.
        if(Mathf.Abs(tapToStart.color.a - tapToStartTargetAlpha) < 0.05f)
            tapToStartTargetAlpha = 1 - tapToStartTargetAlpha;
    }

    void GameStart()
    {
        if(!PluginManager.endlessModeOn)
            levelText.CrossFadeAlpha(0, 0.5f, true);
        tapToStart.gameObject.SetActive(false);

        if(!PluginManager.showUI)
        {
            actualPopulation.transform.parent.gameObject.SetActive(false);
            actualCandies.transform.parent.gameObject.SetActive(false);
            levelText.gameObject.SetActive(false);
        }
        gameStarted = true;
    }

    void UpdateCandyText(float candies)
    {
        actualCandies.text = candies.ToString();
    }

    void UpdatePopulationText(float population)
    {
        actualPopulation.text = population.ToString();
    }

    public void ResetUIHandler()
    {
        tapToStart.gameObject.SetActive(true);
    }
}
