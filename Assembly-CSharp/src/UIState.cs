/// <summary>
/// Names the UI states: idle, hero info, inventory, blacksmith or shop.
/// </summary>
public enum UIState
{
    Idle,
    HeroInfo,
    Inventory,
    BlackSmith, 
    Shop, 
    
}
