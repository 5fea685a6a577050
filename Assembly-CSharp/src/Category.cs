/// <summary>
/// Names the item categories that group equipment and consumables.
/// </summary>
public enum Category
{
    weapon,
    shield,
    Body,
    Consumable,
}
