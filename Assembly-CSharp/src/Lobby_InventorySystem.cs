/*
 * Drives the lobby inventory screen from the GameObject that also holds UserManager and
 * Lobby_UISystem. It keeps a pool of slot buttons under SlotParent matched to an item list, fills
 * each slot from its item, and shows the clicked item in NowItemView. NowSelectedItem is the
 * shared state that every later action reads. Those actions are equipping the item into the
 * matching P_info slot, selling it for gold, or, for Special items, opening Panel_Use so that
 * OnClickUseItem plays the card effect, draws a weighted random reward and saves.
 * Set_StatInfo_Inven separately rebuilds the stat texts from the base stats plus the equipped
 * gear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lobby_InventorySystem : MonoBehaviour {

    /// <summary>
    /// Every child of SlotParent is counted and indexed as a slot by both sync methods, so any
    /// other child placed here would be treated as a slot too.
    /// </summary>
    public GameObject SlotParent;
    public GameObject SlotPrefab;

    /// <summary>
    /// Cleared and refilled on each sync, so it holds the first N children of SlotParent in the
    /// same order as the item list they show.
    /// </summary>
    public List<GameObject> Slots = new List<GameObject>();
    /// <summary>
    /// Written by slot clicks and read by the show, equip, sell and use methods; OnClickUseItem
    /// replaces it with a new Item after a card is used.
    /// </summary>
    public Item NowSelectedItem;
    public GameObject NowItemView;
    public GameObject Panel_Sell;

    public Text Stat_Hp;
    public Text Stat_Atk;
    public Text Stat_Def;
    public Text Stat_Arm;
    public Text Stat_Crt_Dam;
    public Text Stat_Crt_Rate;
    public Text Stat_AtkSpeed;
    public Text Stat_DefSpeed;

    public GameObject Panel_Use;
    public GameObject CardEffect;

    public GameObject PopUpItemSlot;
    public GameObject PopItemUI;



    /// <summary>
    /// /////////////////////////// Slot Gen
    /// </summary>
    public void SlotSyncWithInven() {
        // The slot count follows the whole inventory, so slot i always shows Inventory[i].
        int desiredSlots = gameObject.GetComponent<UserManager>().P_info.Inventory.Count;
        int nowSlots = SlotParent.transform.childCount;

        int delta = desiredSlots - nowSlots;

        // Example: 3 children and 5 items give delta 2, so two prefabs are added; 5 children and 3
        // items give delta -2, so children 4 and 3 are destroyed.
        if (delta >= 0) {
            //만든다.

            for (int i = 0; i < delta; i++) {
                GameObject.Instantiate(SlotPrefab, SlotParent.transform);
            }

        }
        else {
            //지운다.
            for (int i = 0; i < -delta; i++) {
                // Object.Destroy only runs at the end of the frame and childCount stays at its old
                // value until then, so the surplus is taken from the end, behind the slots that stay.
                GameObject destroyTarget = SlotParent.transform.GetChild(nowSlots - 1 - i).gameObject;
                Object.Destroy(destroyTarget);
            }
        }
        Slots.Clear();

        // The first desiredSlots children are the ones that stay.
        for (int i = 0; i < desiredSlots; i++) {
            Slots.Add(SlotParent.transform.GetChild(i).gameObject);
        }



        for (int i = 0; i < Slots.Count; i++) {
            // Listeners are cleared first because slots are reused between syncs; without this one
            // click would select the item once for every sync the slot has been through.
            Slots[i].GetComponent<Button>().onClick.RemoveAllListeners();
            // The loop variable is copied into a local so that each lambda captures its own index,
            // not the last value of i. The slot selects its own inventory item, not a category's.
            int SlotIndex = i;
            // The index is resolved against Inventory when the click happens, so if the inventory
            // changes before the next sync, the slot selects whatever then sits at that index.
            Slots[i].GetComponent<Button>().onClick.AddListener(() => { NowSelectedItem = gameObject.GetComponent<UserManager>().P_info.Inventory[SlotIndex]; ShowNowSelctedItem(); });
            ApplySlotWithItemInfo(Slots[i], gameObject.GetComponent<UserManager>().P_info.Inventory[i]);
        }


    }

    /// <summary>
    /// Same pool sync as SlotSyncWithInven, but for a given list. Clicks go through OnClickItem,
    /// which looks the index up again in the list that Lobby_UISystem.GetItemList returns for the
    /// current InvenState. The selected item therefore matches the shown slot only when itemList is
    /// that same list in the same order.
    /// </summary>
    public void SlotSyncWithInven_INDIE(List<Item> itemList) {
        int desiredSlots = itemList.Count;
        int nowSlots = SlotParent.transform.childCount;

        int delta = desiredSlots - nowSlots;

        if (delta >= 0) {
            //만든다.

            for (int i = 0; i < delta; i++) {
                GameObject.Instantiate(SlotPrefab, SlotParent.transform);
            }

        }
        else {
            //지운다.
            for (int i = 0; i < -delta; i++) {
                // Surplus slots are taken from the end for the same reason given in
                // SlotSyncWithInven.
                GameObject destroyTarget = SlotParent.transform.GetChild(nowSlots - 1 - i).gameObject;
                Object.Destroy(destroyTarget);
            }
        }
        Slots.Clear();

        for (int i = 0; i < desiredSlots; i++) {
            Slots.Add(SlotParent.transform.GetChild(i).gameObject);
        }



        for (int i = 0; i < Slots.Count; i++) {
            Slots[i].GetComponent<Button>().onClick.RemoveAllListeners();
            int SlotIndex = i;
            Slots[i].GetComponent<Button>().onClick.AddListener(() => OnClickItem(SlotIndex));
            ApplySlotWithItemInfo(Slots[i], itemList[i]);
        }


    }

    /// <summary>
    /// The slot object needs children named Img, Rank, Upgrade and Equipped; Transform.Find returns
    /// null for a missing name, and the chained GetComponent call then throws.
    /// </summary>
    private void ApplySlotWithItemInfo(GameObject slot, Item item) {
        slot.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);
        slot.transform.Find("Rank").gameObject.GetComponent<Text>().text = item.Rank;
        slot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + item.UpgradeNum;

        // Equipped is set on or off every time because pooled slots keep whatever state the
        // previous item left on them.
        if (item.IsEquipped) {
            slot.transform.Find("Equipped").gameObject.SetActive(true);
        }
        else {
            slot.transform.Find("Equipped").gameObject.SetActive(false);
        }
        // For consumables the Upgrade text set above is overwritten with the stack count, so
        // Amount 7 shows "7" where other items show "+" and their upgrade level.
        if (item.ItemType == "Consumable") {
            slot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = string.Empty + item.Amount;
        }

    }

    /// <summary>
    /// Maps InvenState to the category name passed to GetItemList. A state that matches none of the
    /// five branches leaves NowSelectedItem unchanged, and the previous item is shown again.
    /// </summary>
    public void OnClickItem(int slotIndex) {

        if (gameObject.GetComponent<Lobby_UISystem>().InvenState == InventoryState.Armor) {
            NowSelectedItem = gameObject.GetComponent<Lobby_UISystem>().GetItemList("Armor")[slotIndex];
        }
        else if (gameObject.GetComponent<Lobby_UISystem>().InvenState == InventoryState.Potion) {
            NowSelectedItem = gameObject.GetComponent<Lobby_UISystem>().GetItemList("Consumable")[slotIndex];
        }
        else if (gameObject.GetComponent<Lobby_UISystem>().InvenState == InventoryState.Shield) {
            NowSelectedItem = gameObject.GetComponent<Lobby_UISystem>().GetItemList("Shield")[slotIndex];
        }
        else if (gameObject.GetComponent<Lobby_UISystem>().InvenState == InventoryState.Weapon) {
            NowSelectedItem = gameObject.GetComponent<Lobby_UISystem>().GetItemList("Weapon")[slotIndex];
        }
        else if (gameObject.GetComponent<Lobby_UISystem>().InvenState == InventoryState.Special) {
            NowSelectedItem = gameObject.GetComponent<Lobby_UISystem>().GetItemList("Special")[slotIndex];
        }

        gameObject.GetComponent<Lobby_InventorySystem>().ShowNowSelctedItem();


    }

    public void ShowNowSelctedItem() {

        // A null or empty Name counts as no selection and hides the whole item view.
        if (string.IsNullOrEmpty(NowSelectedItem.Name)) {
            NowItemView.SetActive(false);
        }

        else {
            // The sell button is turned back on for each shown item because an earlier Consumable
            // or Special selection may have hidden it.
            NowItemView.transform.Find("sell").gameObject.SetActive(true);
            NowItemView.SetActive(true);
            NowItemView.transform.Find("Slot").transform.Find("Name").gameObject.GetComponent<Text>().text = NowSelectedItem.Name;
            NowItemView.transform.Find("Slot").transform.Find("Name").transform.Find("Gang").GetComponent<Text>().text = "+" + NowSelectedItem.UpgradeNum;
            NowItemView.transform.Find("Slot").transform.Find("Rank").gameObject.GetComponent<Text>().text = NowSelectedItem.Rank;
            NowItemView.transform.Find("Slot").transform.Find("Rank_2").gameObject.GetComponent<Text>().text = NowSelectedItem.Rank;
            NowItemView.transform.Find("Slot").transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + NowSelectedItem.UpgradeNum;

            // Types that have no equip slot here, such as Consumable or Special, are compared
            // against this new Item instead of equipped gear.
            Item equipedItem = new Item();
            if (NowSelectedItem.ItemType == "Weapon") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Weapon;
            }
            else if (NowSelectedItem.ItemType == "Shield") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Shield;
            }
            else if (NowSelectedItem.ItemType == "Armor") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Armor;
            }
            else if (NowSelectedItem.ItemType == "Hand") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Hand;
            }
            else if (NowSelectedItem.ItemType == "Shoes") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Shoes;
            }
            else if (NowSelectedItem.ItemType == "Head") {
                equipedItem = gameObject.GetComponent<UserManager>().P_info.Head;
            }
            // The detail text is the item's description followed by whatever ItemEquipInfo_Compare
            // returns for the currently equipped item of the same type.
            NowItemView.transform.Find("Slot").transform.Find("Specific").gameObject.GetComponent<Text>().text = NowSelectedItem.Desc + NowSelectedItem.ItemEquipInfo_Compare(equipedItem);
            NowItemView.transform.Find("Slot").transform.Find("Img").transform.Find("Spr").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(NowSelectedItem.GraphicKey);
            // Consumable and Special items cannot be sold from this view, so the sell button is
            // hidden again after being turned on above.
            if (NowSelectedItem.ItemType == "Consumable") {
                NowItemView.transform.Find("sell").gameObject.SetActive(false);
            }
            if (NowSelectedItem.ItemType == "Special") {
                NowItemView.transform.Find("sell").gameObject.SetActive(false);
            }

        }

    }

    /// <summary>
    /// Each branch unmarks the item currently in the matching P_info slot, if that item has a Key,
    /// before replacing it. This keeps IsEquipped on the item that now fills the slot. Only the
    /// Potion branch allows its current slot to be null.
    /// </summary>
    public void EquipThisItem() {

        if (NowSelectedItem.ItemType == "Weapon") {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Weapon = NowSelectedItem;



        }
        else if (NowSelectedItem.ItemType == "Shield") {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Shield = NowSelectedItem;
        }
        else if (NowSelectedItem.ItemType == "Consumable") {
            // An empty Potion slot has nothing to unmark, so the code goes straight to the
            // assignment.
            if (gameObject.GetComponent<UserManager>().P_info.Potion == null) {

            }
            else if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Potion.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Potion.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Potion = NowSelectedItem;

        }
        else if (NowSelectedItem.ItemType == "Head") {

            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Head.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Head.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Head = NowSelectedItem;
        }
        else if (NowSelectedItem.ItemType == "Shoes") {

            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shoes.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Shoes.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Shoes = NowSelectedItem;
        }
        else if (NowSelectedItem.ItemType == "Armor") {

            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Armor.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Armor.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Armor = NowSelectedItem;
        }
        else if (NowSelectedItem.ItemType == "Hand") {

            if (!string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Hand.Key)) {
                gameObject.GetComponent<UserManager>().P_info.Hand.IsEquipped = false;
            }
            gameObject.GetComponent<UserManager>().P_info.Hand = NowSelectedItem;
        }



        // Reached for every type, including one that matched no branch and so went into no slot.
        NowSelectedItem.IsEquipped = true;

        // Special items are never left marked as equipped; instead the use panel opens, and
        // OnClickUseItem completes the action.
        if (NowSelectedItem.ItemType == "Special") {
            NowSelectedItem.IsEquipped = false;
            UseItem();
        }
    }

    public void OnClickSell() {
        Panel_Sell.SetActive(true);
        // The confirmation text includes the item's Price; the sale itself happens later in
        // SellThisItem.
        Panel_Sell.transform.GetChild(0).Find("Specific").gameObject.GetComponent<Text>().text = "판매 가격은 " + NowSelectedItem.Price + "골드 입니다.\n 정말로 판매하시겠습니까?\n판매한 아이템은 되돌릴 수 없습니다.";


    }

    void UseItem() {
        Panel_Use.SetActive(true);
    }
    /// <summary>
    /// The card is removed from the inventory after RandomItem has already added the reward and
    /// saved, so the data is saved again without the card.
    /// </summary>
    public void OnClickUseItem() {

        // The coroutine runs synchronously up to its wait, and RandomItem runs right after that,
        // so the reward popup and save happen while the card effect is still on screen.
        StartCoroutine(ShowCard(NowSelectedItem.GraphicKey));
        RandomItem(NowSelectedItem.Rank);


        Panel_Use.SetActive(false);
        // The card is still the selected item at this point; Rank was already read above, so it
        // can be removed and the selection reset.
        gameObject.GetComponent<UserManager>().P_info.Inventory.Remove(NowSelectedItem);
        gameObject.GetComponent<UserManager>().Save_Data();
        NowSelectedItem = new Item();
        NowItemView.SetActive(false);



    }

    /// <summary>
    /// Draws one reward key by weight for the given card rank. Example: weights 1 and 3 give a
    /// total of 4; a roll of 2.5 is not below 1 but is below 4, so the second entry wins.
    /// </summary>
    private void RandomItem(string cardRank) {

        List<CardContent> cardCon = GameObject.Find("Loader").GetComponent<DataLoader>().GetCardData(cardRank);
        float rayTotal = 0;

        for (int i = 0; i < cardCon.Count; i++) {
            rayTotal += cardCon[i].Posibility;
        }


        float cumulativeRanges = 0f;
        string itemKey = string.Empty;
        // Random.Range with float arguments can return rayTotal itself, which no cumulative bound
        // exceeds. That roll, or a total of 0, leaves itemKey empty and falls back to the first
        // entry.
        float rand = Random.Range(0f, rayTotal);

        for (int i = 0; i < cardCon.Count; i++) {
            cumulativeRanges += cardCon[i].Posibility;
            if (rand < cumulativeRanges) { itemKey = cardCon[i].ItemKey; break; }
        }

        if (string.IsNullOrEmpty(itemKey)) {
            itemKey = cardCon[0].ItemKey;
        }

        Debug.Log("아이템 키는 : " + itemKey);

        // The result of Clone is what gets shown and stored, not the object returned by
        // GetItemData.
        Item Reward = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData(itemKey).Clone();
        PopUpItem(Reward);
        gameObject.GetComponent<UserManager>().P_info.Inventory.Add(Reward);
        // Saves with the reward added; OnClickUseItem saves again after removing the card.
        gameObject.GetComponent<UserManager>().Save_Data();



    }

    /// <summary>
    /// Places the card effect at the world origin and gives both its first child and that child's
    /// first child the card sprite. The four-second wait then ends the coroutine with no further
    /// step.
    /// </summary>
    private IEnumerator ShowCard(string CardGraphicKey) {
        GameObject effect = GameObject.Instantiate(CardEffect);
        effect.transform.position = new Vector3(0f, 0f, 0f);



        effect.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(CardGraphicKey);
        effect.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(CardGraphicKey);


        yield return new WaitForSeconds(4f);


    }

    /// <summary>
    /// Fills the reward popup by child name, the same way slots are filled, but without the
    /// Equipped and consumable-amount handling.
    /// </summary>
    private void PopUpItem(Item item) {
        PopItemUI.SetActive(true);
        PopUpItemSlot.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);
        PopUpItemSlot.transform.Find("Name").gameObject.GetComponent<Text>().text = item.Name;
        PopUpItemSlot.transform.Find("Rank").gameObject.GetComponent<Text>().text = item.Rank;
        PopUpItemSlot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + item.UpgradeNum;


    }

    public void SellThisItem() {
        // Equipped items are never sold, but the item view closes either way.
        if (!NowSelectedItem.IsEquipped) {
            // Price is cast to ulong before it is added to Money.
            gameObject.GetComponent<UserManager>().P_info.Money += (ulong)NowSelectedItem.Price;
            gameObject.GetComponent<UserManager>().P_info.Inventory.Remove(NowSelectedItem);
        }
        NowItemView.SetActive(false);
    }

    public void Set_StatInfo_Inven() {
        CharacterStat charStat = gameObject.GetComponent<UserManager>().P_info.Stat;
        // Starts from the base character stats, and each equipped item then adds its own stats
        // onto the same BattleUnit.
        BattleUnit playerUnit = new BattleUnit().ApplyStat(charStat);

        // Weapon and Shield count only when they are present and have a Key. Head, Armor, Hand and
        // Shoes are applied without any check, so those four must be non-null here.
        if (gameObject.GetComponent<UserManager>().P_info.Weapon != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Weapon.Key)) {
            gameObject.GetComponent<UserManager>().P_info.Weapon.ItemStatApply(playerUnit);
        }
        if (gameObject.GetComponent<UserManager>().P_info.Shield != null && !string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Shield.Key)) {
            gameObject.GetComponent<UserManager>().P_info.Shield.ItemStatApply(playerUnit);
        }

        gameObject.GetComponent<UserManager>().P_info.Head.ItemStatApply(playerUnit);
        gameObject.GetComponent<UserManager>().P_info.Armor.ItemStatApply(playerUnit);
        gameObject.GetComponent<UserManager>().P_info.Hand.ItemStatApply(playerUnit);
        gameObject.GetComponent<UserManager>().P_info.Shoes.ItemStatApply(playerUnit);

        // Hp and attack are shown as plain values; the remaining stats are ratios shown as
        // percentages.
        this.Stat_Hp.text = string.Empty + playerUnit.MaxHp;
        // The ratio is scaled to hundredths of a percent, rounded, then divided by 100: 0.12346
        // becomes 1234.6, which rounds to 1235 and displays as 12.35%.
        this.Stat_Arm.text = string.Empty + Mathf.RoundToInt(playerUnit.ArmorRate * 10000f) / 100f + "%";
        this.Stat_Atk.text = string.Empty + playerUnit.AttackDamage;
        this.Stat_Def.text = string.Empty + Mathf.RoundToInt(playerUnit.DefenceRate * 10000f) / 100f + "%";
        this.Stat_Crt_Dam.text = string.Empty + Mathf.RoundToInt(playerUnit.CriticalDamage * 10000f) / 100f + "%";
        this.Stat_AtkSpeed.text = string.Empty + Mathf.RoundToInt(playerUnit.AttackSpeed * 10000f) / 100f + "%";
        this.Stat_Crt_Rate.text = string.Empty + Mathf.RoundToInt(playerUnit.CriticalRate * 10000f) / 100f + "%";
        this.Stat_DefSpeed.text = string.Empty + Mathf.RoundToInt(playerUnit.DefenceDleay * 10000f) / 100f + "%";
    }

}
