/*
 * Holds a player's saved profile: stats, currencies, equipped items, inventory, stage progress and
 * settings. It also holds the experience rule for levelling up, and it is marked Serializable so
 * UserManager's BinaryFormatter can save it whole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalData
{
    public string Name;
    public CharacterStat Stat;
    public int Lv;
    public long Exp;
    public ulong Money;
    public int Ruby;
    public int Gem;
    public Item Weapon;
    public Item Shield;
    public Item Potion;
    public Item Head;
    public Item Hand;
    public Item Armor;
    public Item Shoes;
    
    
    public List<Item> Inventory = new List<Item>();
    public string NowStageKey;
    public string DoneStageKey;
    public List<string> CouponUsed = new List<string>();
    public string DeviceID;
    public int BattlePoint;
    public bool tutorialed;
    public bool ShakeOff;
    public bool SoundOff;
    public bool Test;

    /// <summary>
    /// Levels up once when Exp reaches Lv*Lv+10 (Lv 3 needs 19). Exp then resets to 0, so any
    /// surplus is dropped, one Potential point is granted, and only one level is gained per call.
    /// </summary>
    public void LevelUpCheck()
    {
        var NextLvExp = (Lv * Lv)+ 10;
        if (NextLvExp <= Exp)
        {
            Exp = 0;
            Lv += 1;
            Stat.Potential += 1;
        }
    }

    public long TargetExp()
    {
        return (Lv * Lv)+ 10;
    }

}
