/*
 * Scene-wide singleton of gameplay tuning values: laser overheating, camera sizes, costs, candy
 * values and menu animation timing. Lookup tables for candy values and default colors are built
 * from the inspector lists on first use. They are kept for later calls. The splatter prefab is
 * loaded from Resources only when first requested.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ConfigDatabase : MonoBehaviour {

    private static ConfigDatabase instance;
	public static ConfigDatabase Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<ConfigDatabase>();
			}
			return instance;
		}
	}

    public AnimationCurve laserOverHeatingCurve;
    public float spikeDrawBackAmount = 0.75f;
    public float laserOverheatingTime = 2.0f;
    public Color laserOverheatingColor = Color.grey;

    GameObject splashObjectRef;
    /// <summary>
    /// The "splatter" prefab is cached after the first successful load. A failed load leaves the
    /// reference null, so the next access tries again.
    /// </summary>
    public GameObject splashObject {
        get {
            if (splashObjectRef == null) {
                splashObjectRef = Resources.Load<GameObject>("splatter");
            }
            return splashObjectRef;
        }
    }

    public int checkPointCost = 100;

    public float cameraKillDistance = 40;
    public float cameraDefaultSize = 13;
    public float cameraMinSize = 10;
    public float cameraMaxSize = 16;

    public BoostCosts[] boostCosts;

    public List<CandyConfig> candyConfigList;
    Dictionary<CandyType, int> candyConfig;

    public float GravityPickUpBlinkingPeriod = 0.3f;

    public int shareRewardCandyAmount = 15;

    public float mapPanelDelayAnimationBetweenButtons = 0.07f;
    public float mapPanelButtonAnimationLength = 0.3f;

    public int GetCandyValue (CandyType type) {
        // The candy table is built once from candyConfigList. A repeated candy type makes Add
        // throw, and a type missing from the list returns 0.
        if (candyConfig == null) {
            candyConfig = new Dictionary<CandyType, int>();

            foreach (CandyConfig config in candyConfigList) {
                candyConfig.Add(config.type, config.value);
            }
        }

        if (candyConfig.ContainsKey(type))
            return candyConfig[type];
        else
            return 0;
    }

    public int GetBoostCost (BoostTypes type) {
        // The first entry with a matching type wins; with no match the cost is 0.
        foreach (BoostCosts cost in boostCosts) {
            if (type == cost.type)
                return cost.cost;
        }
		return 0;
    }

    [Serializable]
    public class BoostCosts
    {
        public BoostTypes type;
        public int cost;
    }

    [Serializable]
    public class CandyConfig {
        public CandyType type;
        public int value;
    }

    public List<DefaultColor> defaultColorList;
    Dictionary<DefaultColorType, Color> defaultColors;


    [Serializable]
    public class DefaultColor {
        public DefaultColorType type;
        public Color color;
    }

    [Serializable]
    public enum DefaultColorType {
        gui_CaracterCustomization_CaregoryButton_Active,
        gui_CaracterCustomization_CaregoryButton_Passive,
    }

    public Color GetDefaultColor (DefaultColorType type) {
        // Unlike candy values, a color type missing from defaultColorList makes the indexer throw
        // KeyNotFoundException.
        if (defaultColors == null) {
            defaultColors = new Dictionary<DefaultColorType, Color>();

            foreach (DefaultColor defColor in defaultColorList) {
                defaultColors.Add(defColor.type, defColor.color);
            }
        }

        return defaultColors[type];
    }
}
