/*
 * Data record for one buff entry as read from JSON, with a field-by-field copy.
 */
using System;

[Serializable]
public class Buff {

    public string Name;
    public string Key;
    public int TickAmount;
    public string Desc;
    public int Level;
    public string Content;
    public float ChanageRate;
    /// <summary>
    /// Returns an independent copy, since every field is a string or a number.
    /// </summary>
    public Buff Clone()
    {
        Buff buff = new Buff();
        buff.Name = Name;
        buff.Desc = Desc;
        buff.Key = Key;
        buff.Level = Level;
        buff.TickAmount = TickAmount;
        buff.Content = Content;
        buff.ChanageRate = ChanageRate;

        return buff;
    }
}
