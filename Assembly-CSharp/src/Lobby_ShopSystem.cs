/*
 * Runs the lobby shop: tab switching, fixed-price purchases paid in Ruby or Money, a generic Buy
 * for a list of item keys, and rewarded video ads that grant potions. Every purchase follows the
 * same path: check the balance, deduct the price, call UserManager.GiveItemToHero once per item,
 * then show a NotifySystem message. UserManager and NotifySystem are fetched with GetComponent on
 * this same GameObject, so both must sit beside this component. The ad flow is split in two:
 * ShowReward stores a code in ADsCode, and the HandleShowResult callback reads it later to choose
 * the reward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Lobby_ShopSystem : MonoBehaviour 
{

    /// <summary>
    /// Written only by ClickShopTap; an unknown tab name leaves it unchanged.
    /// </summary>
    public ShopState shopState;
    public GameObject RubyTap;
    public GameObject CardTap;
    public GameObject PotionTap;
    public GameObject AdsTap;

    /// <summary>
    /// Indexed 0 to 3 by ClickShopTap, so the list needs at least four entries or a valid tab name
    /// throws.
    /// </summary>
    public List<Text> ShopTaps = new List<Text>();

    /// <summary>
    /// Reward selector for the running ad. "Potion" grants two Potion_1 items; an empty string or
    /// any other value grants nothing.
    /// </summary>
    public string ADsCode;


    /// <summary>
    /// Every tab is hidden and greyed out first, then only the chosen one is shown and highlighted.
    /// ShopTaps must list the Ruby, Card, Potion and Ads tabs in that order.
    /// </summary>
    public void ClickShopTap(string name)
    {
        RubyTap.SetActive(false);
        CardTap.SetActive(false);
        PotionTap.SetActive(false);
        AdsTap.SetActive(false);

        // Every label is reset to grey first, so only the branch below re-highlights one and
        // exactly one label stays coloured.
        foreach (Text t in ShopTaps)
        {
            t.color = Color.gray;

        }
        // If the name matches no branch, all four tabs stay hidden and all labels stay grey.
        if (name == "Ruby")
        {
            RubyTap.SetActive(true);
            shopState = ShopState.Ruby;
            // The highlight colour is parsed from the hex string on every click rather than
            // stored.
            ShopTaps[0].color = hexToColor("FBB800FF");

        }
        else if (name == "Card")
        {
            CardTap.SetActive(true);
            shopState = ShopState.Card;
            ShopTaps[1].color = hexToColor("FBB800FF");


        }
        else if (name == "Potion")
        {
            PotionTap.SetActive(true);
            shopState = ShopState.Potion;
            ShopTaps[2].color = hexToColor("FBB800FF");


        }
        else if (name == "Ads")
        {
            AdsTap.SetActive(true);
            shopState = ShopState.Ads;
            ShopTaps[3].color = hexToColor("FBB800FF");


        }

    }

    /// <summary>
    /// Accepts an optional "#" or "0x" prefix. Six digits give full alpha, eight digits read alpha
    /// from the last pair: "FBB800FF" becomes r=FB, g=B8, b=00, a=FF. Fewer than six digits throws.
    /// </summary>
    public Color hexToColor(string hex)
    {
        // Replace strips every occurrence of "0x" or "#", not just a leading prefix.
        hex = hex.Replace("0x", string.Empty);
        hex = hex.Replace("#", string.Empty);

        byte a = 255;
        // Fewer than six characters makes Substring throw, and a non-hex character makes
        // byte.Parse throw a FormatException.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);


        // Only an exact length of 8 reads alpha. Seven characters, or more than eight, keep alpha
        // at 255 and ignore the extra digits.
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }

        // Color32 converts implicitly to Color, scaling each byte from 0-255 to 0-1, so 255
        // becomes 1.0.
        return new Color32(r, g, b, a);

    }


    /// <summary>
    /// Only starts the ad. The potions are granted later, in HandleShowResult, and only if the
    /// video finishes.
    /// </summary>
    public void PotionAdsShow()
    {
        ShowReward("Potion");  
    }

    /// <summary>
    /// Each purchase checks the balance before taking it, so Ruby and Money never go below zero.
    /// Unlike the ad reward, these purchases do not call Save_Data.
    /// </summary>
    public void BuyPotionByRuby()
    {

        // The price and the number of grant calls are hard-coded in each Buy method here; the
        // generic Buy takes them as arguments instead.
        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 1)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 1;
            // Two calls grant two potions, one per GiveItemToHero call.
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<NotifySystem>().ShowMessage("중형 포션 2개를 얻었습니다.");
        }
    }

    public void BuycardR_ByRuby()
    {

        // Each card grade has its own Ruby price and item key. Changing a price means editing both
        // the comparison and the subtraction, which must stay equal.
        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 15)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 15;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_R");
            gameObject.GetComponent<NotifySystem>().ShowMessage("R급 카드 1개를 얻었습니다.");
        }

    }

    public void BuycardC_ByRuby()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 1)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 1;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_C");
            gameObject.GetComponent<NotifySystem>().ShowMessage("C급 카드 1개를 얻었습니다.");
        }

    }

    public void BuycardB_ByRuby()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 3)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 3;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_B");
            gameObject.GetComponent<NotifySystem>().ShowMessage("B급 카드 1개를 얻었습니다.");
        }
    }

    public void BuycardA_ByRuby()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 8)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 8;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_A");
            gameObject.GetComponent<NotifySystem>().ShowMessage("A급 카드 1개를 얻었습니다.");
        }

    }

    public void BuycardC_ByG()
    {

        // The Gold purchases mirror the Ruby ones but compare and subtract unsigned literals
        // against Money.
        if (gameObject.GetComponent<UserManager>().P_info.Money >= 5000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 5000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_C");
            gameObject.GetComponent<NotifySystem>().ShowMessage("C급 카드 1개를 얻었습니다.");

        }

    }

    public void BuycardB_ByG()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Money >= 10000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 10000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_B");
            gameObject.GetComponent<NotifySystem>().ShowMessage("B급 카드 1개를 얻었습니다.");




        }
    }

    public void BuycardA_ByG()
    {

        if (gameObject.GetComponent<UserManager>().P_info.Money >= 15000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 15000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Card_A");
            gameObject.GetComponent<NotifySystem>().ShowMessage("A급 카드 1개를 얻었습니다.");

        }
    }

    /// <summary>
    /// Each potion purchase grants a pair of items, so one call adds two Potion_0 entries through
    /// GiveItemToHero.
    /// </summary>
    public void BuyPotion1_ByG()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Money >= 2000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 2000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_0");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_0");
            gameObject.GetComponent<NotifySystem>().ShowMessage("소형 포션 2개를 얻었습니다.");




        }
    }

    public void BuyPotion2_ByG()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Money >= 5000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 5000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<NotifySystem>().ShowMessage("중형 포션 2개를 얻었습니다.");


        }
    }

    public void BuyPotion3_ByG()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Money >= 7000U)
        {
            gameObject.GetComponent<UserManager>().P_info.Money -= 7000U;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_2");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_2");
            gameObject.GetComponent<NotifySystem>().ShowMessage("대형 포션 2개를 얻었습니다.");
        }
    }

    public void BuyPotion1_ByR()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 1)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 1;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_0");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_0");
            gameObject.GetComponent<NotifySystem>().ShowMessage("소형 포션 2개를 얻었습니다.");
        }
    }

    public void BuyPotion2_ByR()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 2)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 2;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
            gameObject.GetComponent<NotifySystem>().ShowMessage("중형 포션 2개를 얻었습니다.");
        }
    }

    public void BuyPotion3_ByR()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Ruby >= 3)
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby -= 3;
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_2");
            gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_2");
            gameObject.GetComponent<NotifySystem>().ShowMessage("대형 포션 2개를 얻었습니다.");

        }
    }



    /// <summary>
    /// The price is taken once for the whole key list, and each key is granted once. If the balance
    /// is too low, nothing happens and no message is shown. A negative price cast to ulong becomes
    /// huge, so the Gold check fails.
    /// </summary>
    public void Buy(List<string> productsKey, int price, PayKind payKind)
    {

        switch (payKind)
        {
            case PayKind.Gold:
                // A price of 0 always passes the check, so the products are granted for free.
                if (gameObject.GetComponent<UserManager>().P_info.Money >= (ulong)price)
                {
                    gameObject.GetComponent<UserManager>().P_info.Money -= (ulong)price;
                    // Keys are granted in list order. A duplicate key is granted once per
                    // occurrence, since nothing here removes duplicates.
                    foreach (string s in productsKey)
                    {
                        gameObject.GetComponent<UserManager>().GiveItemToHero(s);
                    }

                    // This overload receives the whole key list rather than a fixed text, so the
                    // message follows whatever was bought.
                    gameObject.GetComponent<NotifySystem>().ShowMessage(productsKey);

                }
                break;
            case PayKind.Ruby:
                // Ruby is compared with the int price directly, with no cast, unlike the Gold
                // branch.
                if (gameObject.GetComponent<UserManager>().P_info.Ruby >= price)
                {
                    gameObject.GetComponent<UserManager>().P_info.Ruby -= price;
                    foreach (string s in productsKey)
                    {
                        gameObject.GetComponent<UserManager>().GiveItemToHero(s);
                    }
                    gameObject.GetComponent<NotifySystem>().ShowMessage(productsKey);


                }
                break;
        }

    }


    //////////////////// ADS Code

    public void ShowReward(string Code)
    {
        // The code is stored before the ad opens, because the result arrives later in
        // HandleShowResult and that callback reads it to choose the reward.
        ADsCode = Code;
        ShowRewardedVideo();

    }

    void ShowRewardedVideo()
    {

        // The result comes back asynchronously through resultCallback, which is why the reward
        // logic sits in HandleShowResult and not after Show.
        ShowOptions showOptions = new ShowOptions();
        showOptions.resultCallback = HandleShowResult;
        // "rewardedVideo" is the ad placement id handed to the advertising service.
        Advertisement.Show("rewardedVideo", showOptions);
    }


    void HandleShowResult(ShowResult result)
    {
        // A reward is granted only for Finished. Skipped and Failed are only logged.
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");
            // ADsCode is not cleared after use. This is harmless because ShowRewardedVideo is
            // private and reached only through ShowReward, which sets the code before each ad.
            if (ADsCode == "Potion")
            {
                
                gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
                gameObject.GetComponent<UserManager>().GiveItemToHero("Potion_1");
                // Saves right after granting, unlike the direct shop purchases.
                gameObject.GetComponent<UserManager>().Save_Data();
                gameObject.GetComponent<NotifySystem>().ShowMessage("중형 포션 2개를 얻었습니다.");


            }
            else if(ADsCode == string.Empty)
            {

            }

        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }
}
