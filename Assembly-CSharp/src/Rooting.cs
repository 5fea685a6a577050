/// <summary>
/// Serializable drop entry: an item key, the amount, a possibility, and the monster key it belongs
/// to.
/// </summary>
[System.Serializable]
public class Rooting
{
    public string ItemKey;
    public int Amount;
    public float Possibility;
    public string MonsterKey;
}
