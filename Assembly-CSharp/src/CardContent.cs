/*
 * Serializable record for one card-table row; lookups filter these rows by CardRank.
 */
using System;
using UnityEngine;
[Serializable]

public class CardContent {

    public string CardRank;
    public float Posibility;
    public string ItemKey;
    public string ItemType;

}
