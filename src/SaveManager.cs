using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using FullSerializer;

/// <summary>
/// Holds the player's save merged with the level and character databases. The save is read on
/// first use from a file under Application.persistentDataPath and lives across scenes; a second
/// SaveManager destroys itself.
/// </summary>
public class SaveManager : MonoBehaviour {

    private static SaveManager instance;
    public static SaveManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<SaveManager>();
            }
            return instance;
        }
    }

    [Serializable]
    class SaveData {
        public PlayerData playerData = new PlayerData();
        public MapData mapData;
        public CharacterConfigDatabase.CharacterGraphicsCollection graphicsCollection;
        // What each character wears, by character index: item ids, "" for an empty slot
        public List<CharacterItemIds> characterItems = new List<CharacterItemIds>();
    }

    [Serializable]
    class CharacterItemIds {
        public string headwear = "";
        public string glass = "";
        public string accessory = "";
    }

    SaveData save;
    fsSerializer serializer = new fsSerializer();

    string SavePath {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Without a save file the game starts fresh and the databases stand in for the save. The
    /// databases decide what exists; the save gives the progress.
    /// </summary>
    void Load() {
        MapData databaseMap = LevelDataConfigDatabase.Instance.map;
        CharacterConfigDatabase.CharacterGraphicsCollection databaseCollection = CharacterConfigDatabase.Instance.characterGraphicsCollection;

        save = new SaveData { mapData = databaseMap, graphicsCollection = databaseCollection };
        if (File.Exists(SavePath)) {
            serializer.TryDeserialize(fsJsonParser.Parse(File.ReadAllText(SavePath)), ref save).AssertSuccessWithoutWarnings();
        }

        // The collection merge matches items by index, so items the database added after the
        // save are padded in from the database.
        PadFromDatabase(save.graphicsCollection.characterAccessories, databaseCollection.characterAccessories);
        PadFromDatabase(save.graphicsCollection.characterGlasses, databaseCollection.characterGlasses);
        PadFromDatabase(save.graphicsCollection.characterHeadwears, databaseCollection.characterHeadwears);
        PadFromDatabase(save.graphicsCollection.characterStyles, databaseCollection.characterStyles);

        save.mapData = MapData.MergeDatabaseAndSave(databaseMap, save.mapData);
        save.graphicsCollection = CharacterConfigDatabase.CharacterGraphicsCollection.MergeDataBaseAndSave(databaseCollection, save.graphicsCollection);
    }

    static void PadFromDatabase<T>(List<T> saved, List<T> database) {
        for (int i = saved.Count; i < database.Count; i++) {
            saved.Add(database[i]);
        }
    }

    SaveData GetSave() {
        if (save == null) {
            Load();
        }
        return save;
    }

    public PlayerData GetPlayerData() {
        return GetSave().playerData;
    }

    public MapData GetMapData() {
        return GetSave().mapData;
    }

    /// <summary>
    /// The live level of the map, so changes to it are saved; null for an id the map does not hold.
    /// </summary>
    public LevelData GetLevelData(string levelId) {
        return GetMapData().GetLevelDataWithLevelID(levelId);
    }

    public CharacterConfigDatabase.CharacterGraphicsCollection GetGraphicsCollection() {
        return GetSave().graphicsCollection;
    }

    /// <summary>
    /// The item with the id from the headwears, glasses or accessories, or null.
    /// </summary>
    public CharacterGraphicsData GetSavedCharacterGraphicsDataWithID(string id) {
        CharacterConfigDatabase.CharacterGraphicsCollection collection = GetGraphicsCollection();
        foreach (List<CharacterGraphicsData> items in new[] { collection.characterHeadwears, collection.characterGlasses, collection.characterAccessories }) {
            foreach (CharacterGraphicsData data in items) {
                if (data.id == id)
                    return data;
            }
        }
        return null;
    }

    /// <summary>
    /// The item the character wears in the category, from the saved collection; an empty item
    /// (id "") when it wears none.
    /// </summary>
    public CharacterGraphicsData GetCharacterGraphicsData(int charIndex, CharacterCustomizationPanelController.CategoryType cat) {
        List<CharacterItemIds> items = GetSave().characterItems;
        string id = "";
        if (charIndex < items.Count) {
            switch (cat) {
                case CharacterCustomizationPanelController.CategoryType.headwear:
                    id = items[charIndex].headwear;
                    break;
                case CharacterCustomizationPanelController.CategoryType.glass:
                    id = items[charIndex].glass;
                    break;
                case CharacterCustomizationPanelController.CategoryType.accessory:
                    id = items[charIndex].accessory;
                    break;
            }
        }
        CharacterGraphicsData data = id == "" ? null : GetSavedCharacterGraphicsDataWithID(id);
        return data ?? new CharacterGraphicsData();
    }

    /// <summary>
    /// Puts the item on the character in the category, or empties the slot for null. A bought item
    /// is marked bought in the saved collection too.
    /// </summary>
    public void SetCharacterItem(int charIndex, CharacterGraphicsData itemOrNull, CharacterCustomizationPanelController.CategoryType cat) {
        List<CharacterItemIds> items = GetSave().characterItems;
        while (items.Count <= charIndex) {
            items.Add(new CharacterItemIds());
        }
        string id = itemOrNull != null ? itemOrNull.id : "";
        switch (cat) {
            case CharacterCustomizationPanelController.CategoryType.headwear:
                items[charIndex].headwear = id;
                break;
            case CharacterCustomizationPanelController.CategoryType.glass:
                items[charIndex].glass = id;
                break;
            case CharacterCustomizationPanelController.CategoryType.accessory:
                items[charIndex].accessory = id;
                break;
        }
        if (itemOrNull != null && itemOrNull.itemBought) {
            GetSavedCharacterGraphicsDataWithID(itemOrNull.id).itemBought = true;
        }
    }

    public void Save() {
        fsData data;
        serializer.TrySerialize(GetSave(), out data).AssertSuccessWithoutWarnings();
        File.WriteAllText(SavePath, fsJsonPrinter.PrettyJson(data));
    }

    /// <summary>
    /// Syncs with the cloud save: a cloud copy with more stars than this save replaces it, then this
    /// save is uploaded. Answers true when cloud save is supported and the upload succeeded.
    /// </summary>
    public void Syncronize(Action<bool> onDone) {
        if (!PluginManager.cloudSave.IsCloudSaveSupported()) {
            onDone(false);
            return;
        }
        string cloudText = PluginManager.cloudSave.Download("save.json");
        if (cloudText != null) {
            SaveData cloud = null;
            serializer.TryDeserialize(fsJsonParser.Parse(cloudText), ref cloud).AssertSuccessWithoutWarnings();
            if (cloud.playerData.totalStars > GetPlayerData().totalStars) {
                // Read again on next use, merged with the databases as at start.
                File.WriteAllText(SavePath, cloudText);
                save = null;
            }
        }
        Save();
        onDone(PluginManager.cloudSave.Upload("save.json", File.ReadAllText(SavePath)));
    }
}
