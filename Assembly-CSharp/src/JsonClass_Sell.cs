/*
 * Plain serializable data shapes: Sell holds one shop entry's fields, and Skill is a component
 * that carries a name, a description and a key.
 */
using UnityEngine;

[System.Serializable]
public class Sell
{
    public int Index;
    public string ItemContents;
    public string Category;
    public string PayKind;
    public string ImageKey;
    public string Desc;
    public int Price;
}

public class Skill : MonoBehaviour {

    public string Name;
    public string Desc;
    public string Key;
}
