/*
 * Shows the player's weapon and shield upgrade state in the lobby, rolls upgrade attempts, and
 * builds the combined character stat summary. Every method reads the player record through the
 * UserManager on the same GameObject. Static tables and sprites come from the DataLoader and
 * ImageLoader on the object named "Loader", so both must exist before any call. Upgrade attempts
 * change the gem count and the item but refresh no labels, so SetUpgradeView has to run again to
 * show the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

public class Lobby_UpgradeSystem : MonoBehaviour
{
    /// <summary>
    /// Slot roots whose children named "Rank", "Upgrade" and "Img" are looked up by name in
    /// SetUpgradeView, so renaming those children breaks it.
    /// </summary>
    public GameObject WeaponSlot;
    public GameObject ShieldSlot;
    /// <summary>
    /// W_Specific and S_Specific receive the preview text from UpgradeInfo; W_Gem and S_Gem show
    /// owned gems over the cost of the next upgrade.
    /// </summary>
    public Text W_Specific;
    public Text S_Specific;
    public Text W_Gem;
    public Text S_Gem;

    /// <summary>
    /// Filled only by Set_StatInfo_Inven; Hp and Atk show raw numbers, the rest show percentages
    /// with two decimals.
    /// </summary>
    public Text Stat_Hp;
    public Text Stat_Atk;
    public Text Stat_Def;
    public Text Stat_Arm;
    public Text Stat_Crt_Dam;
    public Text Stat_Crt_Rate;
    public Text Stat_AtkSpeed;
    public Text Stat_DefSpeed;

    /// <summary>
    /// The Top_* labels are written only when the matching item has a non-empty Key and keep their
    /// old text otherwise.
    /// </summary>
    public Text Top_Rank_S;
    public Text Top_Rank_W;

    public Text Top_Name_S;
    public Text Top_Name_W;

    public Text Top_Gang_S;
    public Text Top_Gang_W;

    /// <summary>
    /// Runs the same steps for the weapon, then the shield. A null item changes nothing. An item
    /// with an empty Key hides its slot children and clears its preview, but its gem and Top_*
    /// labels keep their previous text.
    /// </summary>
    public void SetUpgradeView()
    {
        if(gameObject.GetComponent<UserManager>().P_info.Weapon!=null)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
            {
                WeaponSlot.transform.Find("Rank").gameObject.SetActive(true);
                WeaponSlot.transform.Find("Upgrade").gameObject.SetActive(true);
                WeaponSlot.transform.Find("Img").gameObject.SetActive(true);

                // Set Item data
                WeaponSlot.transform.Find("Rank").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Weapon.Rank;
                WeaponSlot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum + "";
                WeaponSlot.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey);
                W_Specific.text = UpgradeInfo(gameObject.GetComponent<UserManager>().P_info.Weapon);
                // The cost is looked up by the current UpgradeNum, so 30 gems against a cost of 10
                // show as "30/10".
                W_Gem.text = gameObject.GetComponent<UserManager>().P_info.Gem + "/" + GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum).NeededGemNum;

                Top_Rank_W.text = "(" + gameObject.GetComponent<UserManager>().P_info.Weapon.Rank + ")";
                Top_Name_W.text = gameObject.GetComponent<UserManager>().P_info.Weapon.Name;
                Top_Gang_W.text = "+" + gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum;
            }
            else
            {
                W_Specific.text = string.Empty;
                WeaponSlot.transform.Find("Rank").gameObject.SetActive(false);
                WeaponSlot.transform.Find("Upgrade").gameObject.SetActive(false);
                WeaponSlot.transform.Find("Img").gameObject.SetActive(false); 
            }
        }

        if (gameObject.GetComponent<UserManager>().P_info.Shield != null)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key))
            {
                ShieldSlot.transform.Find("Rank").gameObject.SetActive(true);
                ShieldSlot.transform.Find("Upgrade").gameObject.SetActive(true);
                ShieldSlot.transform.Find("Img").gameObject.SetActive(true);

                // Set Item data
                ShieldSlot.transform.Find("Rank").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Shield.Rank;
                ShieldSlot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum + "";
                ShieldSlot.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey);
                S_Specific.text = UpgradeInfo(gameObject.GetComponent<UserManager>().P_info.Shield);
                S_Gem.text = gameObject.GetComponent<UserManager>().P_info.Gem + "/" + GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum).NeededGemNum;
                Top_Rank_S.text = "(" + gameObject.GetComponent<UserManager>().P_info.Shield.Rank + ")";
                Top_Name_S.text = gameObject.GetComponent<UserManager>().P_info.Shield.Name;
                Top_Gang_S.text = "+" + gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum;
            }
            else
            {
                S_Specific.text = string.Empty;
                ShieldSlot.transform.Find("Rank").gameObject.SetActive(false);
                ShieldSlot.transform.Find("Upgrade").gameObject.SetActive(false);
                ShieldSlot.transform.Find("Img").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An attempt needs UpgradeNum at 19 or below and enough gems; otherwise the click does
    /// nothing. Weapon is read without a null check, so a weapon must be equipped when this runs.
    /// </summary>
    public void OnClickUpgrade_Weapon()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum <= 19)
        {
            // The >= comparison means an exact gem count is enough: 10 gems against a cost of 10
            // passes and leaves 0.
            if (gameObject.GetComponent<UserManager>().P_info.Gem >= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum).NeededGemNum)
            {
                // The roll spans 0 to 1, so a Posibility of 1 succeeds.
                float dice = UnityEngine.Random.Range(0, 1f);
                // The cost is taken before the roll is compared, so a failed attempt still spends
                // the gems.
                gameObject.GetComponent<UserManager>().P_info.Gem -= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum).NeededGemNum;
                if (dice <= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum).Posibility)
                {
                    gameObject.GetComponent<NotifySystem>().ShowMessage("강화에 성공하였습니다.");
                    // The bonus argument is evaluated before Upgrade runs, so it is the bonus for
                    // the level the attempt started from.
                    gameObject.GetComponent<UserManager>().P_info.Weapon.Upgrade(GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum).Bonus);

                }
                else
                {
                    gameObject.GetComponent<NotifySystem>().ShowMessage("강화에 실패하였습니다.");
                }
            }
        }
    }
    /// <summary>
    /// Mirrors OnClickUpgrade_Weapon for the shield, with the same level cap, gem check, up-front
    /// cost and roll against Posibility; Shield must be set as well.
    /// </summary>
    public void OnClickUpgrade_Shield()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum <= 19)
        {
            if (gameObject.GetComponent<UserManager>().P_info.Gem >= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum).NeededGemNum)
            {
                float dice = UnityEngine.Random.Range(0, 1f);
                gameObject.GetComponent<UserManager>().P_info.Gem -= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum).NeededGemNum;
                if (dice <= GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum).Posibility)
                {
                    gameObject.GetComponent<NotifySystem>().ShowMessage("강화에 성공하였습니다.");
                    gameObject.GetComponent<UserManager>().P_info.Shield.Upgrade(GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum).Bonus);
                }
                else
                {
                    gameObject.GetComponent<NotifySystem>().ShowMessage("강화에 실패하였습니다.");
                }
            }
        }
    }
    #region StatView
    // 버튼 이벤트에 의해 호출되는 함수
    public void Set_StatInfo_Inven()
    {
        // A new BattleUnit is built from the base stats on each call, so the item bonuses applied
        // below start from a new unit rather than from an earlier result.
        CharacterStat CStat = gameObject.GetComponent<UserManager>().P_info.Stat;
        BattleUnit battleUnit_me = new BattleUnit().ApplyStat(CStat);

        // Weapon and shield are applied only when present and keyed. Head, Armor, Hand and Shoes
        // below are applied without any check, so they must not be null.
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
        {
            gameObject.GetComponent<UserManager>().P_info.Weapon.ItemStatApply(battleUnit_me);
        }
        else
        {
        }

        if (gameObject.GetComponent<UserManager>().P_info.Shield != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key))
        {
            gameObject.GetComponent<UserManager>().P_info.Shield.ItemStatApply(battleUnit_me);
        }
        else
        {
        }

        gameObject.GetComponent<UserManager>().P_info.Head.ItemStatApply(battleUnit_me);

        gameObject.GetComponent<UserManager>().P_info.Armor.ItemStatApply(battleUnit_me);

        gameObject.GetComponent<UserManager>().P_info.Hand.ItemStatApply(battleUnit_me);

        gameObject.GetComponent<UserManager>().P_info.Shoes.ItemStatApply(battleUnit_me);

        this.Stat_Hp.text = string.Empty + battleUnit_me.MaxHp;
        // Rates are shown to two decimals: 0.1234 becomes RoundToInt(1234.0) = 1234, then 1234 /
        // 100f = 12.34, printed as "12.34%".
        this.Stat_Arm.text = string.Empty + Mathf.RoundToInt(battleUnit_me.ArmorRate * 10000) / 100f + "%";
        this.Stat_Atk.text = string.Empty + battleUnit_me.AttackDamage;
        this.Stat_Def.text = string.Empty + Mathf.RoundToInt(battleUnit_me.DefenceRate * 10000) / 100f + "%";
        this.Stat_Crt_Dam.text = string.Empty + Mathf.RoundToInt(battleUnit_me.CriticalDamage*10000) / 100f + "%";
        this.Stat_AtkSpeed.text = string.Empty + Mathf.RoundToInt(battleUnit_me.AttackSpeed * 10000) / 100f + "%";
        this.Stat_Crt_Rate.text = string.Empty + Mathf.RoundToInt(battleUnit_me.CriticalRate * 10000) / 100f + "%";
        this.Stat_DefSpeed.text = string.Empty + Mathf.RoundToInt(battleUnit_me.DefenceDleay * 10000) / 100f + "%";

    }
    #endregion

    /// <summary>
    /// Builds the preview from a clone: the bonus for the item's current level is applied to the
    /// clone only. The clone is then compared against the original, using the same table entry a
    /// real upgrade attempt would use.
    /// </summary>
    string UpgradeInfo(Item item)
    {
        float bonus = GameObject.Find("Loader").GetComponent<DataLoader>().GetUpgradData(item.UpgradeNum).Bonus;
        Item upgradeItem = item.Clone();
        upgradeItem.Upgrade(bonus);
        string result = "강화시 능력치 : \n" + upgradeItem.ItemEquipInfo_Compare(item);
        return result;
    }
}
