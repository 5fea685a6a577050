/// <summary>
/// Names the inventory states: weapon, shield, potion, special and armor.
/// </summary>
public enum InventoryState
{
    Weapon,
    Shield,
    Potion,
    Special,
    Armor
    
}
