/*
 * Holds one item's stat bonuses together with its identity, rank, stack size and price. Upgrade
 * rescales the bonuses in place. Clone gives an independent copy. The two info methods turn the
 * nonzero bonuses into display text. ItemStatApply adds the bonuses onto a BattleUnit. Every
 * method reads the same public fields, so a new stat has to be added to Clone, both info methods
 * and ItemStatApply by hand.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public string Name;
    public string Desc;
    public string Key;
    public string GraphicKey;
    public string ItemType;
    /// <summary>
    /// These are whole-number bonuses, and Upgrade rounds them to the nearest integer after
    /// scaling.
    /// </summary>
    public int AtkDamPlus;
    /// <summary>
    /// These are fractional bonuses. ItemEquipInfo shows every float here except DefRatePlus
    /// multiplied by 100 with a percent sign, so 0.5 displays as 50%.
    /// </summary>
    public float DefRatePlus;
    public int MaxHpPlus;
    public int MaxCpPlus;
    public float CriDamPlus;
    public float CriRatePlus;
    public float AtkSpeedPlus;
    public float DefDelayPlus;
    public float ArmRatePlus;
    public string Rank;
    public int UpgradeNum;
    public int Amount;
    public string UseEffect;
    public bool IsEquipped;
    public int Price;

    /// <summary>
    /// 업그레이드로 인한 추가 스탯 계산
    /// </summary>
    public void Upgrade(float bonus)
    {
        // Each call multiplies the current values, so upgrades compound. AtkDamPlus 10 with bonus
        // 1.1 becomes 11, and a second call gives 12.1, rounded to 12. A stat at 0 stays 0, and a
        // bonus below 1 shrinks every stat.
        this.AtkDamPlus = Mathf.RoundToInt((this.AtkDamPlus * bonus));
        // DefRatePlus is scaled with no rounding, unlike every other float here.
        this.DefRatePlus = (this.DefRatePlus * bonus);
        this.MaxHpPlus = Mathf.RoundToInt((this.MaxHpPlus * bonus));
        this.MaxCpPlus = Mathf.RoundToInt((this.MaxCpPlus * bonus));
        // The value is rounded to two decimals. CriDamPlus 0.07 with bonus 1.3 gives 0.091, then
        // 9.1 rounds to 9, then 0.09.
        this.CriDamPlus = (Mathf.Round(this.CriDamPlus * bonus * 100) / 100);
        this.CriRatePlus = (Mathf.Round(this.CriRatePlus * bonus * 100) / 100);
        this.AtkSpeedPlus = (Mathf.Round(this.AtkSpeedPlus * bonus * 100) / 100);
        this.DefDelayPlus = (Mathf.Round(this.DefDelayPlus * bonus * 100) / 100);
        this.ArmRatePlus = (Mathf.Round(this.ArmRatePlus * bonus * 100) / 100);
        // UpgradeNum counts calls to Upgrade, and nothing here caps it.
        this.UpgradeNum = this.UpgradeNum + 1;
    }

    /// <summary>
    /// 해당 아이템 복제
    /// </summary>
    public Item Clone()
    {
        //새로운 reference객체 create
        Item temp = new Item
        {
            Name = this.Name,
            Desc = this.Desc,
            Key = this.Key,
            GraphicKey = this.GraphicKey,
            ItemType = this.ItemType,
            AtkDamPlus = this.AtkDamPlus,
            DefRatePlus = this.DefRatePlus,
            MaxHpPlus = this.MaxHpPlus,
            MaxCpPlus = this.MaxCpPlus,
            CriDamPlus = this.CriDamPlus,
            CriRatePlus = this.CriRatePlus,
            AtkSpeedPlus = this.AtkSpeedPlus,
            DefDelayPlus = this.DefDelayPlus,
            ArmRatePlus = this.ArmRatePlus,
            Rank = this.Rank,
            UpgradeNum = this.UpgradeNum,
            Amount = this.Amount,
            UseEffect = this.UseEffect,
            Price = this.Price
        };
        // The copy holds its own values, so calling Upgrade on it leaves this item unchanged.
        // IsEquipped is the one field not carried over, so a clone starts with false.
        return temp;
    }

    /// <summary>
    /// 아이템 설명 통합제공
    /// </summary>
    public string ItemEquipInfo()
    {
        // The text always starts with a newline and the price line, then adds one line per nonzero
        // bonus in field order. An item with no bonuses yields only the price line.
        string temp = string.Empty;
        temp = temp + "\n가격 : " + this.Price;
        if (this.AtkDamPlus != 0)
        {
            temp = temp + "\n추가 공격력 : " + this.AtkDamPlus;
        }
        if (this.DefRatePlus != 0)
        {
            // DefRatePlus is printed as its raw value, without the ×100 used by the percentage
            // lines below.
            temp = temp + "\n방어 피해 감소율 : " + this.DefRatePlus;
        }
        if (this.MaxHpPlus != 0)
        {
            temp = temp + "\n추가 최대 체력 : " + this.MaxHpPlus;
        }
        if (this.MaxCpPlus != 0)
        {
            temp = temp + "\n추가 최대 마력 : " + this.MaxCpPlus;
        }
        if (this.CriDamPlus != 0)
        {
            // Fractions become percentages here, so 0.5 prints as 50%.
            temp = temp + "\n치명타 피해 증가량 : " + this.CriDamPlus * 100 + "%";
        }
        if (this.CriRatePlus != 0)
        {
            temp = temp + "\n치명타 발생 증가 : " + this.CriRatePlus * 100 + "%";
        }
        if (this.AtkSpeedPlus != 0)
        {
            temp = temp + "\n추가 공격속도 : " + this.AtkSpeedPlus * 100 + "%";
        }
        if (this.DefDelayPlus != 0)
        {
            temp = temp + "\n추가 방어속도 : " + this.DefDelayPlus * 100 + "%";
        }
        if (this.ArmRatePlus != 0)
        {
            temp = temp + "\n추가 피해감: " + this.ArmRatePlus * 100 + "%";
        }
        return temp;
    }
    /// <summary>
    /// 아이템 사람들이 원하는 형태로 반환
    /// </summary>
    public string ItemEquipInfo_Compare(Item itemComparing)
    {

        string temp = string.Empty;
        // This compares this item with itemComparing line by line, but only for bonuses this item
        // has, so a bonus that only itemComparing has is not listed. itemComparing must not be
        // null whenever any bonus of this item is nonzero.
        temp = temp + "\n가격 : " + this.Price;
        if (this.AtkDamPlus != 0)
        {
            // The bracket shows this item's value minus itemComparing's. 12 against 10 gives 10 −
            // 12 = −2, which is below 0, so it takes the green tag and prints 2. 8 against 10
            // prints −2 in red. An equal value prints 0 in red, since only a negative difference
            // picks green.
            if (itemComparing.AtkDamPlus - this.AtkDamPlus < 0)
            {
                temp = temp + "\n추가 공격력 : " + this.AtkDamPlus + "<color=#008000ff> (" + -(itemComparing.AtkDamPlus - this.AtkDamPlus) + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 공격력 : " + this.AtkDamPlus + "<color=#ff0000ff> (" + -(itemComparing.AtkDamPlus - this.AtkDamPlus) + ") </color>";
            }
        }
        if (this.DefRatePlus != 0)
        {
            // DefRatePlus gets a different label here than in ItemEquipInfo and is still printed
            // raw.
            if (itemComparing.DefRatePlus - this.DefRatePlus < 0)
            {
                temp = temp + "\n추가 방어력 : " + this.DefRatePlus + "<color=#008000ff> (" + -(itemComparing.DefRatePlus - this.DefRatePlus) + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 방어력 : " + this.DefRatePlus + "<color=#ff0000ff> (" + -(itemComparing.DefRatePlus - this.DefRatePlus) + ") </color>";
            }

        }
        if (this.MaxHpPlus != 0)
        {
            if (itemComparing.MaxHpPlus - this.MaxHpPlus < 0)
            {
                temp = temp + "\n추가 체력 : " + this.MaxHpPlus + "<color=#008000ff> (" + -(itemComparing.MaxHpPlus - this.MaxHpPlus) + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 체력 : " + this.MaxHpPlus + "<color=#ff0000ff> (" + -(itemComparing.MaxHpPlus - this.MaxHpPlus) + ") </color>";
            }
        }
        if (this.MaxCpPlus != 0)
        {
            if (itemComparing.MaxCpPlus - this.MaxCpPlus < 0)
            {
                temp = temp + "\n추가 마력 : " + this.MaxCpPlus + "<color=#008000ff> (" + -(itemComparing.MaxCpPlus - this.MaxCpPlus) + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 마력 : " + this.MaxCpPlus + "<color=#ff0000ff> (" + -(itemComparing.MaxCpPlus - this.MaxCpPlus) + ") </color>";
            }
        }
        if (this.CriDamPlus != 0)
        {
            if (itemComparing.CriDamPlus - this.CriDamPlus < 0)
            {
                // The main value carries a percent sign, but the bracketed difference, also ×100,
                // does not. 0.5 against 0.25 prints 50% then (25).
                temp = temp + "\n추가 치명타 피해 : " + this.CriDamPlus * 100 + "%<color=#008000ff> (" + -(itemComparing.CriDamPlus - this.CriDamPlus) * 100 + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 치명타 피해 : " + this.CriDamPlus * 100 + "%<color=#ff0000ff> (" + -(itemComparing.CriDamPlus - this.CriDamPlus) * 100 + ") </color>";
            }
        }
        if (this.CriRatePlus != 0)
        {
            if (itemComparing.CriRatePlus - this.CriRatePlus < 0)
            {
                temp = temp + "\n추가 치명타 발생 : " + this.CriRatePlus * 100 + "%<color=#008000ff> (" + -(itemComparing.CriRatePlus - this.CriRatePlus) * 100 + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 치명타 발생 : " + this.CriRatePlus * 100 + "%<color=#ff0000ff> (" + -(itemComparing.CriRatePlus - this.CriRatePlus) * 100 + ") </color>";
            }
        }
        if (this.AtkSpeedPlus != 0)
        {
            if (itemComparing.AtkSpeedPlus - this.AtkSpeedPlus < 0)
            {
                temp = temp + "\n추가 공격속도 : " + this.AtkSpeedPlus * 100 + "%<color=#008000ff> (" + -(itemComparing.AtkSpeedPlus - this.AtkSpeedPlus) * 100 + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 공격속도 : " + this.AtkSpeedPlus * 100 + "%<color=#ff0000ff> (" + -(itemComparing.AtkSpeedPlus - this.AtkSpeedPlus) * 100 + ") </color>";
            }
        }
        if (this.DefDelayPlus != 0)
        {
            if (itemComparing.DefDelayPlus - this.DefDelayPlus < 0)
            {
                temp = temp + "\n추가 방어속도 : " + this.DefDelayPlus * 100 + "%<color=#008000ff> (" + -(itemComparing.DefDelayPlus - this.DefDelayPlus) * 100 + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 방어속도 : " + this.DefDelayPlus * 100 + "%<color=#ff0000ff> (" + -(itemComparing.DefDelayPlus - this.DefDelayPlus) * 100 + ") </color>";
            }
        }
        if (this.ArmRatePlus != 0)
        {
            if (itemComparing.ArmRatePlus - this.ArmRatePlus < 0)
            {
                temp = temp + "\n추가 피해감소 : " + this.ArmRatePlus * 100 + "%<color=#008000ff> (" + -(itemComparing.ArmRatePlus - this.ArmRatePlus) * 100 + ") </color>";
            }
            else
            {
                temp = temp + "\n추가 피해감소 : " + this.ArmRatePlus * 100 + "%<color=#ff0000ff> (" + -(itemComparing.ArmRatePlus - this.ArmRatePlus) * 100 + ") </color>";
            }
        }
        return temp;
    }
    /// <summary>
    /// 유닛의 스탯에 아이템의 스탯을 적용시킴
    /// </summary>
    public BattleUnit ItemStatApply(BattleUnit unit)
    {
        // This adds every bonus onto the unit's current stats without checking IsEquipped or
        // anything applied before, so calling it twice for one item adds the bonuses twice.
        unit.AttackDamage += this.AtkDamPlus;
        unit.AttackSpeed += this.AtkSpeedPlus;
        unit.MaxHp += this.MaxHpPlus;
        unit.MaxCp += this.MaxCpPlus;
        unit.CriticalDamage += this.CriDamPlus;
        unit.CriticalRate += this.CriRatePlus;
        unit.DefenceRate += this.DefRatePlus;
        unit.ArmorRate += this.ArmRatePlus;
        unit.DefenceDleay += this.DefDelayPlus;
        return unit;
    }
}
