/*
 * Handles a collected candy. Normal and big candies log an analytics event and save their index in
 * the current level's pickup list. Every candy adds its configured value to the player's coins and
 * to this level's count, and tells the game state the new coin total. The candy is then removed,
 * and its effects and pickup sound are spawned.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class Candy : MonoBehaviour {

    public CandyType type;
    public GameObject effect;
    public GameObject effect2;
    public AudioClip clip;

    public void PickUpCandy() {
        if (type == CandyType.Normal || type == CandyType.Big) {
            Dictionary<string, string> customDataDict1 = new Dictionary<string, string>();
            customDataDict1.Add("level", SceneManager.GetActiveScene().name);
            customDataDict1.Add("time", (Time.timeSinceLevelLoad - GameStateController.Instance.levelStartTime).ToString());
            customDataDict1.Add("candy", type == CandyType.Normal ? "normal" : "big");

            AnalyticsManager.LogEvent("SpecialCandyCollected", customDataDict1);
        }

        if (type == CandyType.Big) {
            // The saved id is the candy's index in the container list, so that list's order must
            // match between sessions. IndexOf gives -1 if this candy is not in the list.
            int id = CandyContainer.Instance.bigCandies.IndexOf(this);
            SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).bigCandiesPickedUpIDs.Add(id);
            AchievementManager.ReportAchievement(eAchievement.pickcandybig);

        }
        if (type == CandyType.Normal) {
            int id = CandyContainer.Instance.normalCandies.IndexOf(this);
            SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).normalCandiesPickedUpIDs.Add(id);
            AchievementManager.IncrementalAchievements(6);

        }

        CharacterHandler.Instance.Coins += ConfigDatabase.Instance.GetCandyValue(type);
        CharacterHandler.Instance.candiesCollectedThisLevel += ConfigDatabase.Instance.GetCandyValue(type);



        GameStateController.Instance.OnCandyChange(CharacterHandler.Instance.Coins);

        // Destroy takes effect at the end of the frame, so transform.position is still valid for
        // the effects spawned below.
        Destroy(gameObject);
        Instantiate(effect, transform.position, effect.transform.rotation);

        // Only non-normal candies get the floating value text. For example, a value of 5 shows "+
        // 5".
        if (type != CandyType.Normal) {
            GameObject instEffect = Instantiate(effect2, transform.position, Quaternion.identity);
            instEffect.GetComponentInChildren<Text>().text = "+ " + ConfigDatabase.Instance.GetCandyValue(type).ToString();
        }

        SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.GetCandyPickUpSound(type));
    }
}
