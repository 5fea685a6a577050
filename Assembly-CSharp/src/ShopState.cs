/// <summary>
/// Names the states a shop view can be in: potion, card, ruby or ads.
/// </summary>
public enum ShopState
{
    Potion,
    Card,
    Ruby,
    Ads
}
