/*
 * Shows the player's pending gifts as a list of slots and moves a claimed gift into the inventory.
 * The gift list is requested from ParseInitializer at start. Every frame, GiftUISetSync adds or
 * removes slot children to match GiftList and refills each slot, so claiming a gift shifts the
 * remaining slots on the next frame. The panel opens only once IsGotData is true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class GiftSystem : MonoBehaviour
{
    public List<Item> GiftList = new List<Item>();
    public bool IsGotData = false;
    public GameObject GiftUI;
    public GameObject GiftSlotPrefab;
    public GameObject SlotParent;
    public List<GameObject> Slots;

    void Start()
    {
        LoadGiftList();
    }

    void LoadGiftList()
    {
        GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().LoadGift();
    }


    public void OnClickButtonGift()
    {
        if(IsGotData)
        {
            GiftUI.SetActive(true);
        }
        
    }

    void Update()
    {
        GiftUISetSync();

    }
    public void GiftUISetSync()
    {
        int ListCount = GiftList.Count;
        int ChildCount = SlotParent.transform.childCount;
        // Example: 3 gifts and 5 slots give dCount -2, so children 4 and 3 are destroyed.
        int dCount = ListCount - ChildCount;

        if (dCount >= 0)
        {
            for (int i = 0; i < dCount; i++)
            {
                Instantiate(GiftSlotPrefab, SlotParent.transform);
            }
        }
        else
        {
            for (int i = 0; i < -dCount; i++)
            {
                // Destroy is deferred to end of frame, so the children are still counted and
                // readable during this frame; the surplus is taken from the end.
                Destroy(SlotParent.transform.GetChild(ChildCount - 1 - i).gameObject);
            }
        }

        Slots.Clear();

        // The first ListCount children are exactly the ones kept, since any surplus was taken from
        // the end.
        for (int i = 0; i < ListCount; i++)
        {
            Slots.Add(SlotParent.transform.GetChild(i).gameObject);
        }

        for(int i=0;i<Slots.Count; i++)
        {
            // Listeners are rebuilt each frame, so clearing them first keeps a click from firing
            // once for every past frame.
            Slots[i].transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            // Copying i gives each listener its own index rather than the loop's final value.
            int num = i;
            Slots[i].transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate { OnClickGetButtonOnGift(num); });

          
            ApplySlotWithItemInfo(Slots[i], GiftList[i]);

        }

       
    }

    void ApplySlotWithItemInfo(GameObject slot, Item item)
    {

        slot.transform.Find("Img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);

        slot.transform.Find("Name").gameObject.GetComponent<Text>().text = item.Name;

       
        slot.transform.Find("Rank").gameObject.GetComponent<Text>().text = item.Rank;

        slot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = "+" + item.UpgradeNum;
        // Consumables show their amount in place of the +upgrade label.
        if (item.ItemType == "Consumable")
        {

            slot.transform.Find("Upgrade").gameObject.GetComponent<Text>().text = string.Empty + item.Amount;
        }

    }

    public void OnClickGetButtonOnGift(int Num)
    {
        gameObject.GetComponent<UserManager>().P_info.Inventory.Add(GiftList[Num]);
        GiftList.RemoveAt(Num);
        GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().SaveGift();
    }
}
