/*
 * Button handlers for testing. They save and switch to the battle or PVP scene, wipe saved data,
 * request PVP ranking, or add test cards and a potion, all through the UserManager on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestInven : MonoBehaviour
{

    void Start()
    {

    }
    

    /// <summary>
    /// Saves before LoadScene, because the scene change ends this object, and a UserManager in the
    /// next scene reads only what is stored in PlayerPrefs.
    /// </summary>
    public void GoBattle()
    {

        gameObject.GetComponent<UserManager>().Save_Data();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Battle");
        
    }

    public void GoPvP()
    {

        gameObject.GetComponent<UserManager>().Save_Data();
        UnityEngine.SceneManagement.SceneManager.LoadScene("PVP");
        
    }
    

    /// <summary>
    /// Deletes the stored key and then swaps in a blank LocalData without calling Initiate, so Stat
    /// and the equipped items stay null until they are set.
    /// </summary>
    public void Reset()
    {
        gameObject.GetComponent<UserManager>().Reset_Data();
        gameObject.GetComponent<UserManager>().P_info = new LocalData();
    }

    public void Ranking()
    {
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().GetPVPrankging();
    }

    /// <summary>
    /// Adds the loader's items directly to the inventory, with no Clone and no stacking, unlike
    /// GiveItemToHero.
    /// </summary>
    public void GiveCard()
    {
        gameObject.GetComponent<UserManager>().P_info.Inventory.Add(GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData("Card_B"));
        gameObject.GetComponent<UserManager>().P_info.Inventory.Add(GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData("Card_R"));

    }
    
    public void GivePotion()
    {
        gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_0");
    }
}
