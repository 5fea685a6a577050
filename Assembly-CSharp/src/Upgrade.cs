/*
 * Serializable upgrade step: the upgrade number, a possibility, a bonus and the number of gems it
 * needs.
 */
using UnityEngine;

[System.Serializable]
public class Upgrade
{
    public int UpgradeNum;
    public float Posibility;
    public float Bonus;
    public int NeededGemNum;
}
