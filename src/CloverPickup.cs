/*
 * Tracks one clover on the map. When the player touches it, the saved clover counters go up,
 * finding another clover is blocked until a deadline cloverTime seconds ahead, the counters are
 * logged to analytics and the clover is removed. If the game ends while the clover still exists,
 * GameEnding counts it as missed and logs the same four counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloverPickup : MonoBehaviour
{
    void Start() {
        // This subscription is paired with the removal in OnDestroy. A clover that was picked up,
        // and so destroyed, is therefore not counted as missed when the game ends.
        GameStateController.Instance.OnGameEnding += GameEnding;
    }

    /// <summary>
    /// The win flag is ignored, so the clover counts as missed whether the level was won or lost.
    /// </summary>
    void GameEnding(bool win) {
         
        SaveManager.Instance.GetPlayerData().totalmissedCloverOnMap++;
        SaveManager.Instance.GetPlayerData().missedCloverOnMap++;
        Dictionary<string, string> customDataDict1 = new Dictionary<string, string>();
        customDataDict1.Add("totalPickedUpClover", SaveManager.Instance.GetPlayerData().totalPickedUpClover.ToString());
        customDataDict1.Add("totalmissedCloverOnMap", SaveManager.Instance.GetPlayerData().totalmissedCloverOnMap.ToString());
        customDataDict1.Add("missedClover", SaveManager.Instance.GetPlayerData().missedClover.ToString());
        customDataDict1.Add("missedCloverOnMap", SaveManager.Instance.GetPlayerData().missedCloverOnMap.ToString());

        AnalyticsManager.LogEvent("CloverPickups", customDataDict1);

    }

    void OnDestroy() {
        GameStateController.Instance.OnGameEnding -= GameEnding;
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            SaveManager.Instance.GetPlayerData().canFindClover = false;
            // The deadline is stored as an absolute local time in the player's save, not as a
            // countdown.
            SaveManager.Instance.GetPlayerData().cloverTimer = System.DateTime.Now.AddSeconds(PluginManager.cloverTime);
            SaveManager.Instance.GetPlayerData().totalClover++;
            SaveManager.Instance.GetPlayerData().totalPickedUpClover++;
            Dictionary<string, string> customDataDict1 = new Dictionary<string, string>();
            customDataDict1.Add("totalPickedUpClover", SaveManager.Instance.GetPlayerData().totalPickedUpClover.ToString());
            customDataDict1.Add("totalmissedCloverOnMap", SaveManager.Instance.GetPlayerData().totalmissedCloverOnMap.ToString());
            customDataDict1.Add("missedClover", SaveManager.Instance.GetPlayerData().missedClover.ToString());
            customDataDict1.Add("missedCloverOnMap", SaveManager.Instance.GetPlayerData().missedCloverOnMap.ToString());
            AnalyticsManager.LogEvent("CloverPickups", customDataDict1);

            Destroy(gameObject);
        }
    }
    }
