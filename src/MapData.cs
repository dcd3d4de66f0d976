/*
 * Holds the map's sections and finds sections and levels by id. The lookups go through two
 * dictionaries built from sectionDataList on first use. GetLevelDataWithLevelID goes from level id
 * to section id, then to the section, then to the level. MergeDatabaseAndSave deep-copies the
 * database map and replaces each section that the save also has, matched by id, with a merged
 * section. Sections found only in the save are dropped.
 */
using System;
using System.Collections.Generic;
using FullSerializer;

[Serializable]
[fsObject]
public class MapData {
    public List<SectionData> sectionDataList = new List<SectionData>();
    private Dictionary<string, SectionID> levelPlacements;
    private Dictionary<SectionID, SectionData> sectionDataCollection;

    public SectionID GetSectionIDWithLevelID(string id)
    {
        // The cache is built once. Later edits to sectionDataList are not seen, which is why Copy
        // resets both caches to null.
        if (levelPlacements == null)
        {
            levelPlacements = new Dictionary<string, SectionID>();
            foreach (var sectionData in sectionDataList)
            {
                foreach (LevelData levelData in sectionData.levelDataList)
                {
                    // If a level id appears in several sections, the first section wins.
                    if (!levelPlacements.ContainsKey(levelData.id))
                    {
                        levelPlacements.Add(levelData.id, sectionData.id);
                    }
                }
            }
        }


        // An unknown level id gives SectionID.none.
        return (levelPlacements.ContainsKey(id)) ? levelPlacements[id] : SectionID.none;
    }

    public SectionData GetSectionDataWithSectionID(SectionID id)
    {
        if (sectionDataCollection == null)
        {
            sectionDataCollection = new Dictionary<SectionID, SectionData>();
            foreach (SectionData sectionData in sectionDataList)
            {
                // Dictionary.Add throws if two sections share an id.
                sectionDataCollection.Add(sectionData.id, sectionData);
            }
        }


        return (sectionDataCollection.ContainsKey(id)) ? sectionDataCollection[id] : null;
    }


    public LevelData GetLevelDataWithLevelID(string id)
    {
        SectionID sectionID = GetSectionIDWithLevelID(id);
        SectionData sectionData = GetSectionDataWithSectionID(sectionID);


        if (sectionData == null)
        {
            return null; 
        }
        return sectionData.GetLevelDataWithLevelID(id);

    }

    public MapData Copy()
    {
        var copy = (MapData)this.MemberwiseClone();
        
        // Sections are copied one by one so that merging into the copy never changes the
        // database's sections.
        copy.sectionDataList = new List<SectionData>();
        foreach (var sectionData in sectionDataList) {
            copy.sectionDataList.Add(sectionData.Copy());
        }
        copy.levelPlacements = null;
        copy.sectionDataCollection = null;
        return copy;
    }

    public static MapData MergeDatabaseAndSave(MapData database, MapData save)
    {
        var mergedResult = database.Copy();

        // Index i lines up with the merged list because Copy keeps the database's section order.
        for (int i = 0; i < database.sectionDataList.Count; i++) {
            SectionData saveSectionData = save.GetSectionDataWithSectionID(database.sectionDataList[i].id);
            if (saveSectionData != null)
            {
                mergedResult.sectionDataList[i] = SectionData.MergeDatabaseAndSave(database.sectionDataList[i], saveSectionData);
            }

        }
    

        return mergedResult;
    }
}
