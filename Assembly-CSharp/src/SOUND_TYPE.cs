/// <summary>
/// AudioSystem source indexes for the sounds played by name: 0 hero attack, 2 critical, 3 hero
/// hit, 4 block, 5 win and 6 lose are played by number.
/// </summary>
public static class SOUND_TYPE
{
    public const int DAMAGED = 1;
}
