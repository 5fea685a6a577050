/*
 * Holds one fighter's combat numbers as plain public fields. It offers a member-wise copy and a
 * builder that derives the numbers from a CharacterStat.
 */
using System;

// 싸우는 개체는 모두 유닛이라고 칭한다.
[Serializable]
public class BattleUnit
{
    public string Name;
    public string Key;
    public int NowHp;
    public int MaxHp;
    public int NowCp;
    public int MaxCp;
    public int AttackDamage;
    public float DefenceRate;
    public float ArmorRate;
    public float CriticalDamage;
    public float CriticalRate;
    public float AttackSpeed;
    public float DefenceDleay;

    /// <summary>
    /// Copies every field into a new instance. All fields are numbers or strings, so later changes
    /// to either unit never show in the other.
    /// </summary>
    public BattleUnit Clone()
    {
        BattleUnit result = new BattleUnit();

        result.Name = Name;
        result.Key = Key;

        result.NowHp = NowHp;
        result.MaxHp = MaxHp;

        result.NowCp = NowCp;
        result.MaxCp = MaxCp;

        result.AttackDamage = AttackDamage;
        result.DefenceRate = DefenceRate;
        result.ArmorRate = ArmorRate;
        result.CriticalDamage = CriticalDamage;
        result.CriticalRate = CriticalRate;
        result.AttackSpeed = AttackSpeed;
        result.DefenceDleay = DefenceDleay;

        return result;
    }
    /// <summary>
    /// Builds a fresh unit from the stat formulas and ignores this instance's values. NowHp starts
    /// equal to MaxHp, while Name, Key, NowCp and MaxCp keep their defaults (null and 0).
    /// </summary>
    public BattleUnit ApplyStat(CharacterStat stat)
    {
        var result = new BattleUnit
        {
            NowHp = stat.GetMaxHp(),
            MaxHp = stat.GetMaxHp(),
            AttackDamage = stat.GetAtkDam(),
            DefenceRate = stat.GetDefenceRate(),
            ArmorRate = stat.GetArmorate(),
            CriticalDamage = stat.GetCriDam(),
            CriticalRate = stat.GetCriRate(),
            AttackSpeed = stat.GetAtkSpeed(),
            DefenceDleay = stat.GetDefSpeed(),

        };
        return result;
    }
}
