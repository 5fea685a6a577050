/*
 * Drives the lobby screen. Each frame it reads the player record held by the UserManager on the
 * same GameObject, then rewrites the text, sprites and toggles of whichever panel NowUIState
 * selects. Button handlers only change NowUIState, InvenState, stat points or setting flags, and
 * the next Update redraws from that changed state. Inventory tabs get their items from
 * GetItemList, which filters the player's items by type string and passes them to
 * Lobby_InventorySystem; the blacksmith view is handed to Lobby_UpgradeSystem. Leaving for battle
 * or PvP saves the player data first and then loads the other scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// UserManager, Lobby_InventorySystem, Lobby_UpgradeSystem, SoundSystem, NotifySystem and
/// RankingSystem are fetched with GetComponent on this GameObject at every use, so they must sit on
/// the same GameObject. If one is missing, GetComponent returns null and the next member access
/// throws a NullReferenceException.
/// </summary>
public class Lobby_UISystem : MonoBehaviour {
    public Text Weapon;
    public Text Shield;
    public Text StatPoint;
    public Text StatSpecific;

    public Text Stat_Potential;
    public Text Stat_Strength;
    public Text Stat_Agility;
    public Text Stat_Defence;
    public Text Stat_Health;

    public Text Stat_SpecificContent;

    public Text Lv;
    public Text Exp;

    public Image WeaponImg;
    public Image ShieldImg;

    /// <summary>
    /// SetHeroLying looks up children of this object by the exact names Head, Body, arm, "arm (1)",
    /// Leg and B_Leg. Each child needs a SpriteRenderer.
    /// </summary>
    public GameObject HeroObjectLying;

    /// <summary>
    /// Chooses which branch Update refreshes. OnClickIcon sets it, and OnClikcEscape puts it back
    /// to Idle.
    /// </summary>
    public UIState NowUIState;

    public GameObject Panel_HeroInfo;
    public GameObject Panel_Inventory;
    public GameObject Panel_BlackSmith;
    public GameObject Panel_Shop;



    //TargetObject  
    public GameObject Equip_Head;
    /// <summary>
    /// Like Equip_Head above, each Equip_ slot object needs children named Img, Name, Rank and
    /// Upgrade. HeroEquippedItemInfo and SetEquippedItem find them by name, and Img needs an Image
    /// while the other three need a Text.
    /// </summary>
    public GameObject Equip_Armor;
    public GameObject Equip_Hand;
    public GameObject Equip_Shoes;
    public GameObject Equip_Weapon;
    public GameObject Equip_Shield;
    public GameObject Equip_Potion;
    /// <summary>
    /// Sword_Img and Shield_Img are the weapon and shield sprites on the lobby hero.
    /// SetOuterHeroInfo updates them only while the state is Idle.
    /// </summary>
    public SpriteRenderer Sword_Img;
    public SpriteRenderer Shield_Img;

    public Text GoldTxt;
    public Text GemTxt;
    public Text RubyTxt;

    //Inventory
    public InventoryState InvenState;

    //InventoryStat
    public Text Stat_Hp;
    public Text Stat_Atk;
    public Text Stat_Def;
    public Text Stat_Arm;
    public Text Stat_Crt_Dam;
    public Text Stat_Crt_Rate;
    public Text Stat_AtkSpeed;
    public Text Stat_DefSpeed;
    /// <summary>
    /// ClickInvenTap uses these by fixed index: 0 Weapon, 1 Shield, 2 Armor, 3 Potion, 4 Special.
    /// The array therefore needs at least five entries.
    /// </summary>
    public Text[] InevenTaps;

    /// <summary>
    /// Its label is reset on every tab click and replaced only for the Special tab.
    /// </summary>
    public Text EquipButton;

    DataLoader dataLoader;
    ImageLoader imageLoader;

    /// <summary>
    /// SetUI_HeroInfo needs children Head, Body, Hand, Hand_2, Leg, Leg_2, Weapon and Shield, each
    /// with an Image.
    /// </summary>
    public GameObject AvatarParent;

    /// <summary>
    /// Filled to Exp divided by TargetExp in SetUI_HeroInfo.
    /// </summary>
    public Image ExpBar;

    /// <summary>
    /// ShakeOff and SoundOff each need an On and an Off child. Exactly one of the two is active at
    /// a time to match the player's flag.
    /// </summary>
    public GameObject ShakeOff;
    public GameObject SoundOff;


    /// <summary>
    /// Copies the equipped head, armor, hand and shoe sprites onto the hero object. The hand sprite
    /// goes on both arms and the shoe sprite on both legs. Update calls this every frame whatever
    /// the state, so the Head, Armor, Hand and Shoes items must never be null.
    /// </summary>
    void SetHeroLying()
    {
        HeroObjectLying.transform.Find("Head").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Head.GraphicKey);
        HeroObjectLying.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Armor.GraphicKey);
        HeroObjectLying.transform.Find("arm").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);
        HeroObjectLying.transform.Find("arm (1)").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);
        HeroObjectLying.transform.Find("Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        HeroObjectLying.transform.Find("B_Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
    }

    /// <summary>
    /// First hides the current item view, greys every tab and resets the button label. Then it
    /// highlights only the tab that matches name. For example, "Shield" sets InvenState to Shield
    /// and colours InevenTaps[1]. A name that matches none of the five leaves all tabs grey and
    /// InvenState as it was.
    /// </summary>
    public void ClickInvenTap(string name)
    {
        gameObject.GetComponent<Lobby_InventorySystem>().NowItemView.SetActive(false);

        foreach (Text item in InevenTaps)
        {
            item.color = Color.gray;
        }
        EquipButton.text = "장착";

        if (name == "Weapon")
        {
            InvenState = InventoryState.Weapon;
            InevenTaps[0].color = hexToColor("FBB800FF");
        }
        if (name == "Shield")
        {
            InvenState = InventoryState.Shield;
            InevenTaps[1].color = hexToColor("FBB800FF");
        }
        if (name == "Armor")
        {
            InvenState = InventoryState.Armor;
            InevenTaps[2].color = hexToColor("FBB800FF");
        }
        if (name == "Potion")
        {
            InvenState = InventoryState.Potion;
            InevenTaps[3].color = hexToColor("FBB800FF");
        }
        if (name == "Special")
        {
            // Only the Special tab changes the action button's label; every other tab keeps the
            // label set above.
            EquipButton.text = "사용";
            InvenState = InventoryState.Special;
            InevenTaps[4].color = hexToColor("FBB800FF");
        }
    }

    /// <summary>
    /// Refreshes the gold, gem and ruby counters. Update runs it at the end of every frame in every
    /// state.
    /// </summary>
    void UpBarInfo()
    {
        GoldTxt.text = gameObject.GetComponent<UserManager>().P_info.Money + " G";
        GemTxt.text = gameObject.GetComponent<UserManager>().P_info.Gem + "";
        RubyTxt.text = gameObject.GetComponent<UserManager>().P_info.Ruby + "";

    }

    /// <summary>
    /// Returns a new list that holds the player's inventory items whose ItemType equals KindName,
    /// keeping inventory order. "Armor" is widened so it also collects Head, Shoes and Hand items.
    /// For example, an inventory of Weapon, Head, Armor gives Head and Armor for "Armor", and
    /// Weapon for "Weapon". An empty inventory or an unmatched kind gives an empty list.
    /// </summary>
    public List<Item> GetItemList(string KindName)
    {
        List<Item> outList = new List<Item>();
        foreach (Item item in gameObject.GetComponent<UserManager>().P_info.Inventory)
        {
            if (item.ItemType == KindName)
            {
                outList.Add(item);
            }
            else if (KindName == "Armor")
            {
                if (item.ItemType == "Head" || item.ItemType == "Shoes" || item.ItemType == "Hand")
                {
                    outList.Add(item);
                }
            }
        }
        return outList;
    }



    /// <summary>
    /// Shows the sword or shield sprite when the equipped item has a non-empty Key, and hides it
    /// when the Key is empty. When the item itself is null, neither branch runs and the sprite
    /// keeps whatever visibility it had before.
    /// </summary>
    void SetOuterHeroInfo()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
            {
                Sword_Img.sprite =GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey);
                Sword_Img.gameObject.SetActive(true);
            }
            else
            {
                Sword_Img.gameObject.SetActive(false);
            }
        }

        if (gameObject.GetComponent<UserManager>().P_info.Shield != null)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key))
            {
                Shield_Img.gameObject.SetActive(true);
                Shield_Img.sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey);
            }
            else
            {
                Shield_Img.gameObject.SetActive(false);
            }
          
        }


    }

    /// <summary>
    /// Fills the equipment panel. The weapon and shield slots are shown with image, name, rank and
    /// "+" upgrade count only when the item exists and has a non-empty Key; otherwise their four
    /// children are hidden. The potion slot follows the same rule but shows its Amount in the
    /// Upgrade field. Head, Shoes, Armor and Hand are always shown through SetEquippedItem.
    /// </summary>
    void HeroEquippedItemInfo()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
        {
            Equip_Weapon.transform.Find("Img").gameObject.SetActive(true);
            Equip_Weapon.transform.Find("Name").gameObject.SetActive(true);
            Equip_Weapon.transform.Find("Rank").gameObject.SetActive(true);
            Equip_Weapon.transform.Find("Upgrade").gameObject.SetActive(true);
            Equip_Weapon.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey);
            Equip_Weapon.transform.Find("Name").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Weapon.Name;
            Equip_Weapon.transform.Find("Rank").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Weapon.Rank;
            // Builds the label by string concatenation, so an UpgradeNum of 3 displays as "+3".
            Equip_Weapon.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + gameObject.GetComponent<UserManager>().P_info.Weapon.UpgradeNum;
        }
        else
        {
            Equip_Weapon.transform.Find("Img"   ).gameObject.SetActive(false);
            Equip_Weapon.transform.Find("Name"  ).gameObject.SetActive(false);
            Equip_Weapon.transform.Find("Rank"  ).gameObject.SetActive(false);
            Equip_Weapon.transform.Find("Upgrade").gameObject.SetActive(false);
        }

        if (gameObject.GetComponent<UserManager>().P_info.Shield != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key))
        {
            Equip_Shield.transform.Find("Img").gameObject.SetActive(true);
            Equip_Shield.transform.Find("Name").gameObject.SetActive(true);
            Equip_Shield.transform.Find("Rank").gameObject.SetActive(true);
            Equip_Shield.transform.Find("Upgrade").gameObject.SetActive(true);

            Equip_Shield.transform.Find("Img"   ).gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey);
            Equip_Shield.transform.Find("Name"  ).gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Shield.Name;
            Equip_Shield.transform.Find("Rank"  ).gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Shield.Rank;
            Equip_Shield.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + gameObject.GetComponent<UserManager>().P_info.Shield.UpgradeNum;
        }
        else
        {
            Equip_Shield.transform.Find("Img"   ).gameObject.SetActive(false);
            Equip_Shield.transform.Find("Name"  ).gameObject.SetActive(false);
            Equip_Shield.transform.Find("Rank"  ).gameObject.SetActive(false);
            Equip_Shield.transform.Find("Upgrade").gameObject.SetActive(false);
        }

        // The null check and the Key check are nested here. A missing potion and an empty-keyed
        // potion both end up with the slot hidden.
        if (gameObject.GetComponent<UserManager>().P_info.Potion != null)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Potion.Key))
            {
                Equip_Potion.transform.Find("Img").gameObject.SetActive(true);
                Equip_Potion.transform.Find("Name").gameObject.SetActive(true);
                Equip_Potion.transform.Find("Rank").gameObject.SetActive(true);
                Equip_Potion.transform.Find("Upgrade").gameObject.SetActive(true);

                Equip_Potion.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Potion.GraphicKey);
                Equip_Potion.transform.Find("Name").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Potion.Name;
                Equip_Potion.transform.Find("Rank").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Potion.Rank;
                // For potions the Upgrade text field holds the count rather than an upgrade level.
                Equip_Potion.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = gameObject.GetComponent<UserManager>().P_info.Potion.Amount + "";
            }
            else
            {
                Equip_Potion.transform.Find("Img"   ).gameObject.SetActive(false);
                Equip_Potion.transform.Find("Name"  ).gameObject.SetActive(false);
                Equip_Potion.transform.Find("Rank"  ).gameObject.SetActive(false);
                Equip_Potion.transform.Find("Upgrade").gameObject.SetActive(false);
            }
        }
        else
        {
            Equip_Potion.transform.Find("Img"   ).gameObject.SetActive(false);
            Equip_Potion.transform.Find("Name"  ).gameObject.SetActive(false);
            Equip_Potion.transform.Find("Rank"  ).gameObject.SetActive(false);
            Equip_Potion.transform.Find("Upgrade").gameObject.SetActive(false);
        }


        SetEquippedItem(Equip_Head, gameObject.GetComponent<UserManager>().P_info.Head);
        SetEquippedItem(Equip_Shoes, gameObject.GetComponent<UserManager>().P_info.Shoes);
        SetEquippedItem(Equip_Armor, gameObject.GetComponent<UserManager>().P_info.Armor);
        SetEquippedItem(Equip_Hand, gameObject.GetComponent<UserManager>().P_info.Hand);

    }
    /// <summary>
    /// Activates and fills one slot's four children from item, with the Upgrade text set to empty.
    /// Nothing is checked first, so item must be non-null.
    /// </summary>
    void SetEquippedItem(GameObject Object,Item item)
    {
        Object.transform.Find("Img").gameObject.SetActive(true);
        Object.transform.Find("Name").gameObject.SetActive(true);
        Object.transform.Find("Rank").gameObject.SetActive(true);
        Object.transform.Find("Upgrade").gameObject.SetActive(true);

        Object.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);
        Object.transform.Find("Name").gameObject.GetComponent<Text>().text = item.Name;
        Object.transform.Find("Rank").gameObject.GetComponent<Text>().text = item.Rank;
        Object.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "";
    }
    /// <summary>
    /// Needs scene objects named "Loader" and "ParseInitializeBehaviour". GameObject.Find returns
    /// null when no object has the name, and the chained GetComponent then throws.
    /// </summary>
    void Start()
    {
        dataLoader = GameObject.Find("Loader").GetComponent<DataLoader>();
        imageLoader = GameObject.Find("Loader").GetComponent<ImageLoader>();
       

        // On entering the lobby the save of the user and both the level and PvP rankings start
        // together, so the rankings may read the user's record as sign-up wrote it.
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().SaveUserMthod();
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().GetLVRanking();
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().GetPVPrankging();


    }

    /// <summary>
    /// Runs every frame. It refreshes the shake and sound toggles and the lying hero, then redraws
    /// only the panel chosen by NowUIState, and finally the currency bar. The Shop state draws
    /// nothing here.
    /// </summary>
    void Update()
    {
        SetShakeoffButtonText();
        SetHeroLying();
        SetSoundButtonText();
        // The Inventory branch first refreshes the stat block, then resyncs the slots with the
        // list for the current tab. The Potion tab reads items of type "Consumable", not "Potion".
        switch (NowUIState)
        {
            case UIState.BlackSmith:
               
                gameObject.GetComponent<Lobby_UpgradeSystem>().SetUpgradeView();
                gameObject.GetComponent<Lobby_UpgradeSystem>().Set_StatInfo_Inven();
                break;

            case UIState.HeroInfo:
                SetUI_HeroInfo();
                HeroEquippedItemInfo();
                

                break;

            case UIState.Inventory:

                gameObject.GetComponent<Lobby_InventorySystem>().Set_StatInfo_Inven();
                switch (InvenState)
                {
                    case InventoryState.Armor:
                        gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Armor"));
                        break;
                    case InventoryState.Potion:
                        gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Consumable"));
                        break;
                    case InventoryState.Shield:
                        gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Shield"));
                        break;
                    case InventoryState.Weapon:
                        gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Weapon"));
                        break;
                    case InventoryState.Special:
                        gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Special"));
                        break;
                    default:
                        break;
                }
                break;

            case UIState.Shop:

                break;
            case UIState.Idle:
                SetOuterHeroInfo();
                break;

            default:
                break;
        }
        UpBarInfo();
    }



    IEnumerator LoopForInven()
    {
        for (; ; )
        {
            SetHeroLying();
            switch (NowUIState)
            {
                case UIState.BlackSmith:

                    gameObject.GetComponent<Lobby_UpgradeSystem>().SetUpgradeView();
                    gameObject.GetComponent<Lobby_UpgradeSystem>().Set_StatInfo_Inven();
                    break;

                case UIState.HeroInfo:
                    SetUI_HeroInfo();
                    HeroEquippedItemInfo();

                    break;

                case UIState.Inventory:

                    gameObject.GetComponent<Lobby_InventorySystem>().Set_StatInfo_Inven();
                    switch (InvenState)
                    {
                        case InventoryState.Armor:
                            gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Armor"));
                            break;
                        case InventoryState.Potion:
                            gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Consumable"));
                            break;
                        case InventoryState.Shield:
                            gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Shield"));
                            break;
                        case InventoryState.Weapon:
                            gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Weapon"));
                            break;
                        case InventoryState.Special:
                            gameObject.GetComponent<Lobby_InventorySystem>().SlotSyncWithInven_INDIE(GetItemList("Special"));
                            break;
                        default:
                            break;
                    }
                    break;

                case UIState.Shop:

                    break;
                case UIState.Idle:
                    SetOuterHeroInfo();
                    break;

                default:
                    break;
            }
            UpBarInfo();
            yield return new WaitForSeconds(0.001f);
        }
    }

   

    /// <summary>
    /// Fills the hero info panel. Base stats and the level, name and experience text come straight
    /// from the player record. The combined stats come from a new BattleUnit built from the base
    /// stat, with each equipped item applied to it. Because the unit is rebuilt on every call, item
    /// bonuses never add up across frames.
    /// </summary>
    void SetUI_HeroInfo()
    {
        Stat_Potential.text = string.Empty + gameObject.GetComponent<UserManager>().P_info.Stat.Potential;
        Stat_Strength.text = string.Empty + gameObject.GetComponent<UserManager>().P_info.Stat.Strength;
        Stat_Agility.text = string.Empty + gameObject.GetComponent<UserManager>().P_info.Stat.Agility;
        Stat_Defence.text = string.Empty + gameObject.GetComponent<UserManager>().P_info.Stat.Shieldery;
        Stat_Health.text = string.Empty + gameObject.GetComponent<UserManager>().P_info.Stat.Health;

        Lv.text =                   "Lv." +gameObject.GetComponent<UserManager>().P_info.Lv + " " + gameObject.GetComponent<UserManager>().P_info.Name;
        Exp.text = "EXP:" +         gameObject.GetComponent<UserManager>().P_info.Exp + "/" + gameObject.GetComponent<UserManager>().P_info.TargetExp();

        //장비창 acq


        CharacterStat stat = gameObject.GetComponent<UserManager>().P_info.Stat;
        // ApplyStat returns the unit, which lets the construction and the base-stat setup happen
        // in one expression.
        BattleUnit tempUnit = new BattleUnit().ApplyStat(stat);


        // Weapon and shield are applied only when they exist and have a non-empty Key, matching
        // how the equipment slots decide what is shown. Head, armor, hand and shoes are applied
        // without any check.
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null &&!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
        {
            gameObject.GetComponent<UserManager>().P_info.Weapon.ItemStatApply(tempUnit);
        }
        if (gameObject.GetComponent<UserManager>().P_info.Shield != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key))
        {
            gameObject.GetComponent<UserManager>().P_info.Shield.ItemStatApply(tempUnit);
        }
        gameObject.GetComponent<UserManager>().P_info.Head.ItemStatApply(tempUnit);
        gameObject.GetComponent<UserManager>().P_info.Armor.ItemStatApply(tempUnit);
        gameObject.GetComponent<UserManager>().P_info.Hand.ItemStatApply(tempUnit);
        gameObject.GetComponent<UserManager>().P_info.Shoes.ItemStatApply(tempUnit);

        Stat_Hp.text = string.Empty + tempUnit.MaxHp;

        // A rate is turned into a percent with two decimals: it is multiplied by 10000, rounded to
        // an int, then divided by 100f. For example, 0.123456 becomes 1234.56, then 1235, then
        // 12.35, shown as "12.35%".
        Stat_Arm.text = string.Empty + Mathf.RoundToInt(tempUnit.ArmorRate * 10000) / 100f +"%";
        Stat_Atk.text = string.Empty + tempUnit.AttackDamage;

        Stat_Def.text = string.Empty + Mathf.RoundToInt(tempUnit.DefenceRate * 10000)/100f + "%";
        Stat_Crt_Dam.text = string.Empty + Mathf.RoundToInt(tempUnit.CriticalDamage * 10000) / 100f + "%";

        Stat_AtkSpeed.text = string.Empty + Mathf.RoundToInt(tempUnit.AttackSpeed * 10000) / 100f + "%";
        Stat_Crt_Rate.text = string.Empty + Mathf.RoundToInt(tempUnit.CriticalRate * 10000) / 100f + "%";

        Stat_DefSpeed.text = string.Empty + Mathf.RoundToInt(tempUnit.DefenceDleay * 10000) / 100f + "%";

        // The cast makes this a float division; if both values were integers, any Exp below the
        // target would give 0. For example, an Exp of 30 against 120 fills a quarter of the bar.
        ExpBar.fillAmount = gameObject.GetComponent<UserManager>().P_info.Exp / (float)gameObject.GetComponent<UserManager>().P_info.TargetExp();

        //아바타 설정
        AvatarParent.transform.Find("Head").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Head.GraphicKey);
        AvatarParent.transform.Find("Body").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Armor.GraphicKey);
        AvatarParent.transform.Find("Hand").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);
        AvatarParent.transform.Find("Hand_2").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);
        AvatarParent.transform.Find("Leg").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        AvatarParent.transform.Find("Leg_2").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        // Weapon and Shield may be null, as in the stat lines above.
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null)
            AvatarParent.transform.Find("Weapon").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey);
        if (gameObject.GetComponent<UserManager>().P_info.Shield != null)
            AvatarParent.transform.Find("Shield").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey);
    }

    /// <summary>
    /// Plays the click sound for any input, then sets the state and activates the matching panel.
    /// It does not close the other panels. An unknown input changes nothing apart from the sound.
    /// </summary>
    public void OnClickIcon(string input)
    {       gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        switch (input)
        {
            case "HeroInfo":
                NowUIState = UIState.HeroInfo;
                Panel_HeroInfo.SetActive(true);
                break;
            case "Inventory":
                NowUIState = UIState.Inventory;
                Panel_Inventory.SetActive(true);
                break;
            case "BlackSmith":
                NowUIState = UIState.BlackSmith;
                Panel_BlackSmith.SetActive(true);
                break;
            case "Shop":
                NowUIState = UIState.Shop;
                Panel_Shop.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only puts the state back to Idle, so Update goes back to refreshing the outer hero. Panel
    /// visibility is not touched here.
    /// </summary>
    public void OnClikcEscape()
    {
        NowUIState = UIState.Idle;
    }


    /// <summary>
    /// Each click moves one Potential point into the named stat, and only while Potential is at
    /// least 1. For example, Potential 2 and Strength 5 become 1 and 6, and a click at Potential 0
    /// changes nothing. In this class the change is saved only when Save_Data runs from GoBattle,
    /// GoPvP, OnClickSave or OnClickQuit.
    /// </summary>
    public void OnClickStatUp(string input)
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        switch (input)
        {
         
            case "Strength":
                if (gameObject.GetComponent<UserManager>().P_info.Stat.Potential >= 1)
                {
                    gameObject.GetComponent<UserManager>().P_info.Stat.Potential--;
                    gameObject.GetComponent<UserManager>().P_info.Stat.Strength++;                   
                }
                break;
            case "Agility":
                if (gameObject.GetComponent<UserManager>().P_info.Stat.Potential >= 1)
                {
                    gameObject.GetComponent<UserManager>().P_info.Stat.Potential--;
                    gameObject.GetComponent<UserManager>().P_info.Stat.Agility++;
                }
                break;
            case "Shieldery":
                if (gameObject.GetComponent<UserManager>().P_info.Stat.Potential >= 1)
                {
                    gameObject.GetComponent<UserManager>().P_info.Stat.Potential--;
                    gameObject.GetComponent<UserManager>().P_info.Stat.Shieldery++;
                }
                break;
            case "Health":
                if (gameObject.GetComponent<UserManager>().P_info.Stat.Potential >= 1)
                {
                    gameObject.GetComponent<UserManager>().P_info.Stat.Potential--;
                    gameObject.GetComponent<UserManager>().P_info.Stat.Health++;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Saves through UserManager and then loads the "StageOnly" scene. The save has to come first
    /// because loading a scene this way replaces the lobby scene and its objects.
    /// </summary>
    public void GoBattle()
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("StageOnly");
    }

    /// <summary>
    /// Parses "RRGGBB" or "RRGGBBAA", with an optional "0x" or "#" removed first, and alpha
    /// defaults to 255. Replace strips every occurrence of those prefixes, not just a leading one.
    /// Fewer than six characters make Substring throw, and a non-hex pair makes byte.Parse throw.
    /// Alpha is read only when exactly eight characters remain, so a seventh character is ignored.
    /// </summary>
    public Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF

        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }
   
    /// <summary>
    /// Opens the ranking panel held by RankingSystem and requests the PvP ranking through
    /// ParseInitializer.
    /// </summary>
    public void ShowRanking()
    {    
        gameObject.GetComponent<RankingSystem>().jungBoGajeogi.SetActive(true);
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().GetPVPrankging();
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
    }

    /// <summary>
    /// Does the same as ShowRanking but requests the level ranking.
    /// </summary>
    public void ShowLvRanking()
    {
        gameObject.GetComponent<RankingSystem>().jungBoGajeogi.SetActive(true);
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().GetLVRanking();
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
    }

    public void SoundClickButton()
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
    }

    /// <summary>
    /// Saves the player data before loading the "PVP" scene, the same order GoBattle uses.
    /// </summary>
    public void GoPvP()
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("PVP");
    }

    /// <summary>
    /// Saves the player data and then shows a confirmation message through NotifySystem.
    /// </summary>
    public void OnClickSave()
    {
        gameObject.GetComponent<UserManager>().Save_Data();
        gameObject.GetComponent<NotifySystem>().ShowMessage("성공적으로 저장 되었습니다.");
    }

    /// <summary>
    /// Saves before Application.Quit. Quit has no effect in the editor, so there only the save
    /// happens.
    /// </summary>
    public void OnClickQuit()
    {
        gameObject.GetComponent<UserManager>().Save_Data();
        Application.Quit();
    }

    /// <summary>
    /// Opens an external page through Application.OpenURL, which hands the address to the
    /// platform's browser or store app.
    /// </summary>
    public void OnClickCafe()
    {
        Application.OpenURL("http://community.example/cafe");
    }
    public void OnClickReview()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
    }
    public void OnClickCredit()
    {
        gameObject.GetComponent<NotifySystem>().ShowMessage("Credit \n");
    }

    /// <summary>
    /// Only flips the flag. SetShakeoffButtonText, called from Update, shows the new state on the
    /// next frame.
    /// </summary>
    public void OnClickShake()
    {
        gameObject.GetComponent<UserManager>().P_info.ShakeOff = !gameObject.GetComponent<UserManager>().P_info.ShakeOff;
    }

    /// <summary>
    /// Turns the On or Off child on to match the ShakeOff flag and the other one off.
    /// </summary>
    void SetShakeoffButtonText()
    {
        if (gameObject.GetComponent<UserManager>().P_info.ShakeOff)
        {
            ShakeOff.transform.Find("Off").gameObject.SetActive(true);
            ShakeOff.transform.Find("On").gameObject.SetActive(false);
        }
        else
        {
            ShakeOff.transform.Find("On").gameObject.SetActive(true);
            ShakeOff.transform.Find("Off").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only flips the flag. SetSoundButtonText picks it up on the next frame and also applies it
    /// through SoundSystem.
    /// </summary>
    public void OnClickSound()
    {
        gameObject.GetComponent<UserManager>().P_info.SoundOff = !gameObject.GetComponent<UserManager>().P_info.SoundOff;
    }

    /// <summary>
    /// Besides switching the On and Off children, it calls SoundSystem.SetSound every frame. This
    /// is how a toggle of SoundOff takes effect without OnClickSound calling the sound system
    /// itself.
    /// </summary>
    void SetSoundButtonText()
    {
        if (gameObject.GetComponent<UserManager>().P_info.SoundOff)
        {
            SoundOff.transform.Find("Off").gameObject.SetActive(true);
            SoundOff.transform.Find("On").gameObject.SetActive(false);
        }
        else
        {
            SoundOff.transform.Find("On").gameObject.SetActive(true);
            SoundOff.transform.Find("Off").gameObject.SetActive(false);
        }

        gameObject.GetComponent<SoundSystem>().SetSound();
    }

}
