/*
 * MonsterUnit is a serializable monster record that extends BattleUnit with AI and graphic keys,
 * attack and defence preferences, idle-time bounds, size, and experience and gold rewards, and
 * CloneM copies these values into a fresh instance.
 */
using UnityEngine;
/// <summary>
/// 유니티클래스에 있어 반드시 sealized해줌.
/// </summary>
[System.Serializable]
public class MonsterUnit : BattleUnit {
    public string AIKey;
    public string GraphicKey;
    public float AttackPreferency;
    public float DefencePreferency;
    public float MaxIdleTime;
    public float MinIdleTime;
    public float Size;
    public int Exp;
    public int Gold;

    /// <summary>
    /// 몬스터유닛 데이터 복제
    /// </summary>
    public MonsterUnit CloneM()
    {
        // CloneM copies each value through an object initializer, so any BattleUnit field not
        // listed here keeps its default in the copy. NowHp and NowCp are copied as well, so
        // cloning a damaged monster gives a clone with the same damage.
        MonsterUnit Temp = new MonsterUnit
        {
            Name=this.Name,
            Key=this.Key,
            MaxHp=this.MaxHp,
            NowHp=this.NowHp,
            AIKey=this.AIKey,
            NowCp=this.NowCp,
            GraphicKey=this.GraphicKey,
            MaxCp=this.MaxCp,
            AttackDamage=this.AttackDamage,
            DefenceRate=this.DefenceRate,
            ArmorRate=this.ArmorRate,
            CriticalDamage=this.CriticalDamage,
            CriticalRate=this.CriticalRate,
            AttackSpeed=this.AttackSpeed,
            DefenceDleay=this.DefenceDleay,
            AttackPreferency=this.AttackPreferency,
            DefencePreferency=this.DefencePreferency,
            MaxIdleTime=this.MaxIdleTime,
            MinIdleTime=this.MinIdleTime,
            Size=this.Size,
            Exp=this.Exp,
            Gold=this.Gold
        };
        return Temp;
    }

}
