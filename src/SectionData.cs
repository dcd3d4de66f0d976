using UnityEngine;
using System.Collections.Generic;
using System;
using FullSerializer;
[Serializable]
[fsObject]
public class SectionData {

    /// <summary>
    /// The id is serialized, so a loaded save's sections match the database's by id.
    /// </summary>
    public SectionID id;
    public bool isOpened;
    public int starsRequiredToOpen;
    [fsIgnore] public Color eventHorizonColor = Color.blue;
    [fsIgnore] public Color eventHorizonClosingColor = Color.blue;
    //LevelData is stored in a dictionary for faster searches
   
    private Dictionary<string, LevelData> levelDataCollection;

    public List<LevelData> levelDataList = new List<LevelData>();

    /// <summary>
    /// Returns the level with the given id, or null; a duplicate id keeps its first entry.
    /// </summary>
    public LevelData GetLevelDataWithLevelID(string id)
    {
        if ( levelDataCollection == null)
        {
            levelDataCollection = new Dictionary<string, LevelData>();
            foreach (LevelData data in levelDataList)
            {
                if (!levelDataCollection.ContainsKey(data.id))
                {
                    levelDataCollection.Add(data.id, data);
                }
            }
        }

       

        return (levelDataCollection.ContainsKey(id)) ? levelDataCollection[id] : null;
    }

    public SectionData Copy() {
        var copy = (SectionData)this.MemberwiseClone();
        copy.levelDataList = new List<LevelData>();
        foreach (var levelData in levelDataList) {
            copy.levelDataList.Add(levelData.Copy());
        }
        copy.levelDataCollection = null;
        return copy;
    }

    public static SectionData MergeDatabaseAndSave(SectionData database, SectionData save)
    {
        var mergedResult = database.Copy();
        // Only isOpened is taken from the save; starsRequiredToOpen stays as it is in the
        // database.
        mergedResult.isOpened = save.isOpened;


        for (int i = 0; i < database.levelDataList.Count; i++) {
            LevelData saveLevelData = save.GetLevelDataWithLevelID(database.levelDataList[i].id);
            if (saveLevelData != null)
            {
                mergedResult.levelDataList[i] =LevelData.MergeDatabaseAndSave(database.levelDataList[i], saveLevelData);
            }
        }


        return mergedResult;
    }
}
