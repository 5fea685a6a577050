/*
 * Drives the first screen. It chooses between the account panel and the name panel from the stored
 * player name. When either button is clicked it sends a nickname to
 * ParseInitializer.NickNameCheck, after hiding that button and showing a waiting text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginSystem : MonoBehaviour
{
    public InputField inputFild_NickName;
    public GameObject ParseSystem;
    public GameObject Panel_Account;
    public GameObject Panel_Name;

    public GameObject InputButton;
    public GameObject ConnectButton;

    public Text NickName;
    public Text InputGuide;
    public Text ConnectGuide;

    public Text LevelShow;
    // Use this for initialization
    void Start()
    {
        // A null or empty name means no account yet, so only the account panel is shown; otherwise
        // the name panel shows the stored name and the level, for example "Lv.5".
        if (string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.Name))
        {
            Panel_Name.SetActive(false);
            Panel_Account.SetActive(true);
        }
        else
        {
            Panel_Name.SetActive(true);
            Panel_Account.SetActive(false);

            NickName.text = gameObject.GetComponent<UserManager>().P_info.Name;
            LevelShow.text = "Lv." + gameObject.GetComponent<UserManager>().P_info.Lv;
        }
    }

    /// <summary>
    /// The button is hidden while the check runs; the taken-name result brings it back so the
    /// player can try another name.
    /// </summary>
    public void OnClickNicNameInput()
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        InputButton.SetActive(false);
        ShowText_GuideInput("통신중입니다. 잠시만 기다려주세요..");
        string nickname = inputFild_NickName.text;
        ParseSystem.GetComponent<ParseInitializer>().NickNameCheck(nickname);
    }

    public void ShowText_GuideInput(string text)
    {
        InputGuide.text = text;
    }
    public void ShowText_GuideConnect(string text)
    {
        ConnectGuide.text = text;
    }

    public void OnClickConnect()
    {
        gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
        ConnectButton.SetActive(false);
        ShowText_GuideConnect("통신중입니다. 잠시만 기다려주세요..");
        // Unlike OnClickNicNameInput, this sends the name already stored in the player record, not
        // the input field's text.
        string nickname = gameObject.GetComponent<UserManager>().P_info.Name;
        ParseSystem.GetComponent<ParseInitializer>().NickNameCheck(nickname);
    }
    public void ShowMessage(string Message)
    {
    }
}
