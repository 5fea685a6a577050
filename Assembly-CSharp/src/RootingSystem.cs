/*
 * Rolls item drops for a defeated monster. Each drop entry loaded from DataLoader gets its own
 * chance roll, and a success gives the item to the player and shows it on screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class RootingSystem : MonoBehaviour
{
    public void GetRoot(string MonsterKey)
    {
        List<Rooting> TempRoot = GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(MonsterKey);
        // Entries are rolled independently, so one kill can drop several items or none.
        foreach(Rooting i in TempRoot)
        {
            GiveItem(i);
        }

    }
    private void GiveItem(Rooting rootData)
    {
        float RandomTemp = Random.Range(0.0f, 1f);
        // A roll in [0, 1] at or below Possibility succeeds. A Possibility of 0.25 drops about one
        // time in four, and a Possibility of 1 always drops.
        if(RandomTemp <= rootData.Possibility)
        {
            gameObject.GetComponent<UserManager>().GiveItemToHero(rootData.ItemKey); //아이템 지급
            gameObject.GetComponent<EffectSystem>().ShowItem(new Vector3(4.0f, -3.37f, 0), rootData.ItemKey);
        }
    }
    private void GetGold(string MonsterKey) {
        // The monster's Gold value is cast to ulong before being added to the player's money.
        ulong GoldTemp =(ulong) GameObject.Find("Loader").GetComponent<DataLoader>().GetMonsterUnitData(MonsterKey).Gold;
        gameObject.GetComponent<UserManager>().P_info.Money += GoldTemp;
    }
}
