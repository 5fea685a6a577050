/*
 * Loads item and card sprites from Resources folders into one list per category in Awake, then
 * resolves text keys such as "Sword_3" to a sprite. GetSprite splits the key on '_', picks the
 * list by the first part and indexes it with the second. The index therefore depends on the order
 * in which Resources.LoadAll returns the sprites. The single key "Gang" skips the lists and
 * returns the Gang field directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ImageLoader : MonoBehaviour
{
    public Sprite Gang;

    /// <summary>
    /// Each loader replaces its list rather than appending to it, so these initializers only matter
    /// until Awake runs.
    /// </summary>
    public List<Sprite> SwordImageList = new List<Sprite>();
    public List<Sprite> ShieldImageList = new List<Sprite>();
    public List<Sprite> PotionImageList = new List<Sprite>();
    public List<Sprite> HeadImageList = new List<Sprite>();
    public List<Sprite> ArmorImageList = new List<Sprite>();
    public List<Sprite> HandImageList = new List<Sprite>();
    public List<Sprite> ShoesImageList = new List<Sprite>();
    public List<Sprite> CardImageList = new List<Sprite>();

    void Awake()
    {
        LoadSword();
        LoadShield();
        LoadPotion();

        LoadHand();
        LoadHead();

        LoadArmor();
        LoadShoes();

        LoadCard();
    }

    void LoadCard()
    {
        // LoadAll returns every Sprite under Resources/Card, including sub-sprites of sliced
        // textures. An empty folder gives an empty list.
        Sprite[] data = Resources.LoadAll<Sprite>("Card");
        CardImageList = data.ToList<Sprite>();
    }

    void LoadSword()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Sword");
        SwordImageList = data.ToList<Sprite>();


    }

    void LoadShield()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Shield");
        ShieldImageList = data.ToList<Sprite>();

    }


    void LoadPotion()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Potion");
        PotionImageList = data.ToList<Sprite>();
    }

    void LoadHead()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Head");
        HeadImageList = data.ToList<Sprite>();

    }

    void LoadArmor()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Armor");
        ArmorImageList = data.ToList<Sprite>();
    }

    void LoadHand()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Hand");
        HandImageList = data.ToList<Sprite>();

    }

    void LoadShoes()
    {
        Sprite[] data = Resources.LoadAll<Sprite>("Item/Shoes");
        ShoesImageList = data.ToList<Sprite>();

    }

    public Sprite GetSprite(string graphicKey)
    {
        if (graphicKey == "Gang")
        {
            return Gang;
        }

        // For example, "Sword_3" gives keyword ["Sword", "3"] and returns SwordImageList[3]. A key
        // without '_' makes keyword[1] throw IndexOutOfRangeException, and a non-numeric suffix
        // throws FormatException. An index past the list end throws ArgumentOutOfRangeException.
        string[] keyword = graphicKey.Split('_');

        if (keyword[0] == "Sword")
        {
            return SwordImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Shield")
        {
            return ShieldImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Potion")
        {
            return PotionImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Head")
        {
            return HeadImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Armor")
        {
            return ArmorImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Shoes")
        {
            return ShoesImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Hand")
        {
            return HandImageList[System.Convert.ToInt16(keyword[1])];
        }

        if (keyword[0] == "Card")
        {
            return CardImageList[System.Convert.ToInt16(keyword[1])];
        }

        // Reached only when the prefix names no category.
        return null;
    }
}
