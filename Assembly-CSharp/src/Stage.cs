/// <summary>
/// Serializable stage record holding a name, keys and a story text, with monsters held in ten fixed
/// slots, Monster_1 to Monster_10, rather than in a list.
/// </summary>
[System.Serializable]
public class Stage
{
    public string Name;
    public string Key;
    public string GraphicKey;
    public string Monster_1;
    public string Monster_2;
    public string Monster_3;
    public string Monster_4;
    public string Monster_5;
    public string Monster_6;
    public string Monster_7;
    public string Monster_8;
    public string Monster_9;
    public string Monster_10;
    public string Story;
}
