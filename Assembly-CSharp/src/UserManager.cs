/*
 * Owns the player's LocalData profile for the scene. It loads the profile from PlayerPrefs on
 * Awake, stores it as a Base64 string of BinaryFormatter output, and saves again when the app is
 * paused. It also grants items by key, stacking consumables that are already held and recording
 * gems and drops on a BattleSystem when one is present. It also checks whether a coupon code has
 * already been used.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Parse;
using UnityEngine;

public class UserManager : MonoBehaviour
{

    /// <summary>
    /// Replaced whole by Load_Data when saved data exists. Other components on this object read it
    /// through GetComponent.
    /// </summary>
    public LocalData P_info;
    
    /// <summary>
    /// Loading in Awake makes P_info ready before any Start reads it, such as SoundSystem.SetSound.
    /// </summary>
    void Awake()
    {
        Load_Data();
    }

    public void Save_Data()
    {
        var bf = new BinaryFormatter();
        var ms = new MemoryStream();
        
        bf.Serialize(ms, P_info);

        // GetBuffer returns the stream's whole internal array, which can run past the bytes
        // written, so the stored string may include unused trailing bytes.
        PlayerPrefs.SetString("info", Convert.ToBase64String(ms.GetBuffer()));

    }
    
    /// <summary>
    /// Builds a fresh profile with both stage keys set to "0", the four base stats at 1, Potential
    /// at 0, and the Sword_0 and Shield_0 items from the Loader's DataLoader. It does not save.
    /// </summary>
    public void Initiate()
    {
        P_info = new LocalData();

        P_info.NowStageKey = "0";
        P_info.DoneStageKey = "0";
        P_info.Stat = new CharacterStat();
        P_info.Stat.Strength = 1;
        P_info.Stat.Agility = 1;
        P_info.Stat.Health = 1;
        P_info.Stat.Shieldery = 1;
        P_info.Stat.Potential = 0;
        P_info.Weapon = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData("Sword_0");
        P_info.Shield = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData("Shield_0");
        
    }
    
    /// <summary>
    /// With no saved string, it keeps the existing P_info object, sets only NowStageKey to "0", and
    /// does not call Initiate.
    /// </summary>
    public void Load_Data()
    {
        var info = PlayerPrefs.GetString("info");
        if (!String.IsNullOrEmpty(info))
        {
            var bf = new BinaryFormatter();
            var ms = new MemoryStream(Convert.FromBase64String(info));

            // Replaces P_info with a new object, so references that other code took to the old
            // object no longer see updates.
            P_info = (LocalData) bf.Deserialize(ms);
        }
        else
        {
           P_info.NowStageKey = "0";
        }

    }

    /// <summary>
    /// Only removes the stored key; P_info in memory stays as it is until the caller replaces it.
    /// </summary>
    public void Reset_Data()
    {
        PlayerPrefs.DeleteKey("info");
    }

    /// <summary>
    /// The key "Gang" adds one Gem, plus one to the battle's GetGem, instead of an item. Any other
    /// key takes a Clone of the loader's item and adds it to the battle's GetList. A non-consumable
    /// is then added to the inventory as a further Clone. A consumable already held under that key
    /// raises the held entry's Amount by one, for example from 3 to 4, with no new entry.
    /// </summary>
    public void GiveItemToHero(string itemKey)
    {
        
        if (itemKey == "Gang")
        {
            P_info.Gem++;
            if (gameObject.GetComponent<BattleSystem>() != null)
            {
                gameObject.GetComponent<BattleSystem>().GetGem++;
            }

        }
        else
        {
            Item GetItem = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData(itemKey).Clone();

            if (gameObject.GetComponent<BattleSystem>() != null)
            {
                gameObject.GetComponent<BattleSystem>().GetList.Add(GetItem);
            }

            if (GetItem.ItemType != "Consumable")
            {
                P_info.Inventory.Add(GetItem.Clone());
            }
            else if (IsContainItem(itemKey))
            {
                FindContainItem(itemKey).Amount++;
            }

            else
            {
                P_info.Inventory.Add(GetItem.Clone());
            }
        }
        

    }

    /// <summary>
    /// Scans the inventory in order by Key and stops at the first match.
    /// </summary>
    public bool IsContainItem(string itemKey)
    {
        
        foreach (var item in P_info.Inventory)
        {
            if (item.Key == itemKey)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Returns the first inventory item with the key, or null if there is none. GiveItemToHero
    /// calls it only after IsContainItem found a match.
    /// </summary>
    public Item FindContainItem(string itemKey)
    {
        foreach (var item in P_info.Inventory)
        {
            if (item.Key == itemKey)
            {
                return item;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Saving on pause keeps progress if the app is closed while in the background.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Save_Data();
        }
    }

    /// <summary>
    /// A null CouponUsed list counts as no coupon used. Matching is exact and case-sensitive.
    /// </summary>
    public bool IsUsedCodeCoupon(string code)
    {
        if (P_info.CouponUsed == null)
        {
            return false;
        }
        
        foreach (var couponUsed in P_info.CouponUsed)
        {
            if (code == couponUsed)
            {
                return true;
            }
        }
        
        return false;
    }
}
