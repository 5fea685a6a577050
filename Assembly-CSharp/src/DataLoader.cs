/*
 * Loads every game data table from JSON text assets once, in Awake, and serves lookups over the
 * resulting in-memory lists. Each Load method reads Resources/JSONs/<table>, deserializes the text
 * as a top-level array with JsonFx and appends the entries to its list. The getters scan those
 * lists linearly: single-result getters return the first match or null, and list getters build a
 * new list of all matches. The lists are filled in Awake, and Unity does not order Awake across
 * objects, so other components should query them no earlier than Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using JsonFx.Json;

/// <summary>
/// Wrapper shapes for a JSON object that holds an array under a named key. The loaders below
/// deserialize bare arrays instead.
/// </summary>
[Serializable]
public class MonsterUnitRaw
{
    public MonsterUnit[] monsterUnits;
}

[Serializable]
public class ItemRaw
{
    public Item[] items;
}

[Serializable]
public class StageRaw
{
    public Stage[] stages;
}

[Serializable]
public class BuffRaw
{
    public Buff[] buffs;
}
[Serializable]
public class TextContentRaw
{
    public TextContent[] textContents;
}


public class UpgradeRaw
{
    public Upgrade[] upgrades;
}

public class DataLoader : MonoBehaviour {

    /// <summary>
    /// Only the loaders in Awake fill these lists, and they append without clearing. Getters return
    /// the stored instances, so changing a returned object changes it for every later lookup.
    /// </summary>
    public List<Buff> BuffDataList = new List<Buff>();
    public List<Item> ItemDataList = new List<Item>();
    public List<MonsterUnit> MonsterUnitDataList = new List<MonsterUnit>();
    public List<Stage> StageDataList = new List<Stage>();
    public List<TextContent> TextContentDataList = new List<TextContent>();
    public List<Upgrade> UpgradeDataList = new List<Upgrade>();
    public List<Rooting> RootingDataList = new List<Rooting>();
    public List<Dialogue> DialogueDataList = new List<Dialogue>();
    public List<CardContent> CardContentDataList = new List<CardContent>();


    /// <summary>
    /// Calls every loader once, and no loader depends on another. An exception in one loader stops
    /// the ones after it from running.
    /// </summary>
    void Awake()
    {
        LoadItemDataList();
        LoadStageDataList();
        LoadBuffDataList();
        LoadTextContentDataList();
        LoadUpgradeDataList();
        LoadMonsterDataList();
        LoadRootingDataList();
        LoadDialogueDataList();
        LoadCardContentDataList();

    }
    void LoadDialogueDataList()
    {
        // Resources.Load returns a TextAsset, whose ToString gives its text. A missing asset
        // yields null and this line throws, and the JSON root must be an array.
        string JsonString = Resources.Load("JSONs/DialogueDataList").ToString();
        Dialogue[] DialogueRaw = JsonReader.Deserialize<Dialogue[]>(JsonString);

        foreach (Dialogue Dialogue in DialogueRaw)
        {
            DialogueDataList.Add(Dialogue);
        }
    }

    void LoadRootingDataList()
    {
        string JsonString = Resources.Load("JSONs/RootingDataList").ToString();
        Rooting[] RootingRaw = JsonReader.Deserialize<Rooting[]>(JsonString);

        foreach (Rooting Rooting in RootingRaw)
        {
            RootingDataList.Add(Rooting);
        }
    }

    void LoadItemDataList()
    {
        string JsonString = Resources.Load("JSONs/ItemDataList").ToString();
        Item[] ItemRaw = JsonReader.Deserialize<Item[]>(JsonString);

        foreach (Item item in ItemRaw)
        {
            ItemDataList.Add(item);
        }
    }

    void LoadMonsterDataList()
    {
        string JsonString = Resources.Load("JSONs/MonsterUnitDataList").ToString();
        Debug.Log(JsonString);
        MonsterUnit[] monsterUnitRaw = JsonReader.Deserialize<MonsterUnit[]>(JsonString);

        foreach (MonsterUnit monsterUnit in monsterUnitRaw)
        {
            MonsterUnitDataList.Add(monsterUnit);
        }
    }

    void LoadStageDataList()
    {
        string JsonString = Resources.Load("JSONs/StageDataList").ToString();
        Stage[] stageRaw = JsonReader.Deserialize<Stage[]>(JsonString);
        foreach (Stage stage in stageRaw)
        {
            StageDataList.Add(stage);
        }
    }

    void LoadBuffDataList()
    {
        string JsonString = Resources.Load("JSONs/BuffDataList").ToString();
        Buff[] buffRaw = JsonReader.Deserialize<Buff[]>(JsonString);

        foreach (Buff buff in buffRaw)
        {
            BuffDataList.Add(buff);
        }
    }

    void LoadTextContentDataList()
    {
        string jsonString = Resources.Load("JSONs/TextContentDataList").ToString();
        TextContent[] contentsRaw = JsonReader.Deserialize<TextContent[]>(jsonString);
        foreach (TextContent content in contentsRaw)
        {
            TextContentDataList.Add(content);
        }
    }

    void LoadUpgradeDataList()
    {
        string JsonString = Resources.Load("JSONs/UpgradeDataList").ToString();
        Upgrade[] upgradeRaw = JsonReader.Deserialize<Upgrade[]>(JsonString);

        foreach (Upgrade upgrade in upgradeRaw)
        {
            UpgradeDataList.Add(upgrade);
        }
    }

    void LoadCardContentDataList()
    {
        string JsonString = Resources.Load("JSONs/CardContentDataList").ToString();
        CardContent[] CardContentRaw = JsonReader.Deserialize<CardContent[]>(JsonString);

        foreach (CardContent CardContent in CardContentRaw)
        {
            CardContentDataList.Add(CardContent);
        }
    }






    /// <summary>
    /// Returns the first monster whose Key equals the argument exactly (ordinal, case-sensitive),
    /// or null. With duplicate keys the earliest entry in the JSON wins.
    /// </summary>
    public MonsterUnit GetMonsterUnitData(string key)
    {
        foreach (MonsterUnit monsterUnit in MonsterUnitDataList)
        {
            if (monsterUnit.Key == key)
            {
                return monsterUnit;
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as GetMonsterUnitData, but it matches on AIKey.
    /// </summary>
    public MonsterUnit GetMonsterUnitDataByAU(string AIkey)
    {
        foreach (MonsterUnit monsterUnit in MonsterUnitDataList)
        {
            if (monsterUnit.AIKey == AIkey)
            {
                return monsterUnit;
            }
        }

        return null;
    }

    public Stage GetStageData(string key)
    {
        foreach (Stage stage in StageDataList)
        {
            if (stage.Key == key)
            {
                return stage;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the stored definition itself. Buff.Clone gives a copy that can change without
    /// affecting later lookups.
    /// </summary>
    public Buff GetBuffData(string key)
    {
        foreach (Buff buff in BuffDataList)
        {
            if (buff.Key == key)
            {
                return buff;
            }
        }

        return null;
    }

    public TextContent GetTextContentData(string key)
    {
        foreach (TextContent content in TextContentDataList)
        {
            if (content.Key == key)
            {
                return content;
            }
        }
        return null;
    }

    public Item GetItemData(string key)
    {
        foreach (Item item in ItemDataList)
        {
            if (item.Key == key)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the integer UpgradeNum rather than a string key, and returns null when no entry
    /// has that number.
    /// </summary>
    public Upgrade GetUpgradData(int upgradeNum)
    {
        foreach (Upgrade upgrade in UpgradeDataList)
        {
            if (upgrade.UpgradeNum == upgradeNum)
            {
                return upgrade;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects every entry for the monster, not just the first. The result is a new list on each
    /// call and is empty, never null, when nothing matches.
    /// </summary>
    public List<Rooting> GetRootingData(string MonsterKey)
    {
        List<Rooting> RootList = new List<Rooting>();
        foreach (Rooting ro in RootingDataList)
        {
            if (ro.MonsterKey ==MonsterKey)
            {
                RootList.Add(ro);
            }
        }
        return RootList;
    }
    /// <summary>
    /// Requires both MonsterKey and ActionKey to match, so a monster can have several lines per
    /// action. It also logs the match count.
    /// </summary>
    public List<Dialogue>GetDialogueData(string MonsterKey, string ActionName)
    {
        List<Dialogue> DialoList = new List<Dialogue>();
        foreach (Dialogue ro in DialogueDataList )
        {
            if (ro.MonsterKey == MonsterKey && ro.ActionKey == ActionName)
            {
                DialoList.Add(ro);
            }
        }
        Debug.Log("dialen"+ DialoList.Count);
        return DialoList;
    }

    /// <summary>
    /// Returns all card entries of the given rank in table order, or an empty list when the rank
    /// has none.
    /// </summary>
    public List<CardContent> GetCardData(string CardRank)
    {
        List<CardContent> DialoList = new List<CardContent>();
        foreach (CardContent ro in CardContentDataList)
        {
            if (ro.CardRank == CardRank)
            {
                DialoList.Add(ro);
            }
        }
        Debug.Log("dialen" + DialoList.Count);
        return DialoList;
    }


}
