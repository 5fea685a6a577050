/*
 * Runs the stage map. It locks and tints stage icons from the player's cleared-stage value, shows
 * a stage's story and loot on request, and switches scenes. DoneStageKey is parsed as an integer,
 * and stage N (1-based, as the buttons pass it) opens when N ≤ DoneStageKey + 1. Stage N is looked
 * up in DataLoader by the string key N - 1. Start must run first because it defaults DoneStageKey
 * and fills Icons. The loot panel reuses the child slots under RootShowParent, adding or removing
 * only the difference in count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapSystem : MonoBehaviour
{
    public GameObject Panel_SatgeInfo;
    public GameObject Stag1;
    public GameObject Stag2;
    public GameObject Stag3;
    public GameObject Stag4;
    public GameObject Stag5;
    public GameObject Dot1;
    public GameObject Dot2;
    public GameObject Dot3;

    public GameObject RootShowParent;
    /// <summary>
    /// Rebuilt from RootShowParent's children on every ShowItemList call; position i matches loot
    /// entry i.
    /// </summary>
    public List<GameObject> Slots;
    public GameObject SlotPrefab;

    public Text textStory;
    public Text nameStage;


    /// <summary>
    /// Holds the icons of all five stage groups in child order, Stag1's first, and index i is
    /// treated as stage i + 1.
    /// </summary>
    public List<GameObject> Icons = new List<GameObject>();
    // Use this for initialization
    void Start()
    {
        // Convert.ToInt32 throws on an empty string, so the default "0" must be in place before
        // DisableAllStageICON and ShowStageInfo parse the key.
        if (string.IsNullOrEmpty(gameObject.GetComponent<UserManager>().P_info.DoneStageKey))
        {
            gameObject.GetComponent<UserManager>().P_info.DoneStageKey = "0";
        }

        // SetIcon must fill Icons before DisableAllStageICON walks it. Icons is never cleared, so
        // a second SetIcon call would add every icon again.
        SetIcon();

        DisableAllStageICON();
    }

    void SetIcon()
    {
        for (int i = 0; i < Stag1.transform.childCount; i++)
        {
            Icons.Add(Stag1.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Stag2.transform.childCount; i++)
        {
            Icons.Add(Stag2.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Stag3.transform.childCount; i++)
        {
            Icons.Add(Stag3.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Stag4.transform.childCount; i++)
        {
            Icons.Add(Stag4.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Stag5.transform.childCount; i++)
        {
            Icons.Add(Stag5.transform.GetChild(i).gameObject);
        }
    }
    
    // 버튼 이벤트에 의해 호출되는 함수
    public void ShowStageInfo(int StageKey)
    {
        // For example, DoneStageKey "2" lets StageKey 1 to 3 through, while StageKey 4 does
        // nothing at all, not even the click sound.
        if(Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.DoneStageKey) + 1 >= StageKey)
        {
            gameObject.GetComponent<SoundSystem>().SoundButtonClicked();
            nameStage.text = "" + GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData((StageKey - 1) + "").Name;
            Panel_SatgeInfo.SetActive(true);
            // The chosen stage is stored as NowStageKey in its 0-based string form and saved right
            // away.
            gameObject.GetComponent<UserManager>().P_info.NowStageKey = (StageKey - 1) + "";
            this.textStory.text = GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(Convert.ToString(StageKey - 1)).Story;
            ShowItemList(Convert.ToString(StageKey - 1));
            gameObject.GetComponent<UserManager>().Save_Data();
        }
    }

    // 버튼 이벤트에 의해 호출되는 함수
    public void BackButton()
    {
        Panel_SatgeInfo.SetActive(false);
    }

    // 버튼 이벤트에 의해 호출되는 함수
    public void ESCButton()
    {
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("LobbyLhamed");
    }

    // 버튼 이벤트에 의해 호출되는 함수
    public void StartButton()
    {
        SceneManager.LoadScene("Battle");
        gameObject.GetComponent<UserManager>().Save_Data();
    }
    // 아주 중요한거! 선택된 스테이지 key 를 읽어들여서 루팅 테이블을 뽑아내고 정적 데이터 로더에 있는 몬스터 데이터를 가지고 아이템칸을 채워넣는 기능

    void ShowItemList(string stageKey)
    {
        string monsterKey = GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_10;
        List<Rooting> rootingList = GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(monsterKey);
        // The loot of Monster_9 down to Monster_1 is added after Monster_10's.
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_9));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_8));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_7));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_6));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_5));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_4));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_3));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_2));
        rootingList.AddRange(GameObject.Find("Loader").GetComponent<DataLoader>().GetRootingData(GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(stageKey).Monster_1));

        int rootingDataCount = rootingList.Count;
        // Matches the slot count to the loot count. For example, 12 entries and 15 children
        // destroy children 14, 13 and 12, while 12 entries and 9 children instantiate 3 more.
        int lastCount = RootShowParent.transform.childCount;
        int throw_count = rootingDataCount - lastCount;
        if(throw_count>=0)
        {
            for (int i = 0; i < throw_count; i++)
            {
                Instantiate(SlotPrefab, RootShowParent.transform);
            }
        }
        else
        {
            for (int i = 0; i < -throw_count; i++)
            {
                // Destroy takes effect at the end of the frame, so the removed children still sit
                // at the end of the child list. Taking only the first rootingDataCount children
                // below skips them.
                Destroy(RootShowParent.transform.GetChild(lastCount - 1 - i).gameObject);
            }
        }
        Slots.Clear();
        for (int i = 0; i < rootingDataCount; i++)
        {
            Slots.Add(RootShowParent.transform.GetChild(i).gameObject);
        }


        for (int i = 0; i < Slots.Count; i++)
        {
            ApplySlotWithRoot(Slots[i], rootingList[i]);
        }
    }

    void ApplySlotWithRoot(GameObject slot, Rooting rootData)
    {
        Item item = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData(rootData.ItemKey);
        // Possibility is a fraction printed as a percentage, so 0.25 shows as "25%".
        slot.transform.Find("txt").gameObject.GetComponent<Text>().text = item.Name + "\n" +rootData.Possibility*100 + "%";
        slot.transform.Find("img").gameObject.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);
    }

    void CheckStageAvailable()
    {

    }

    void AbleIcon()
    {

    }

    /// <summary>
    /// Every icon first gets children 0 and 1 off and child 2 on. Icons from index canPlayStageNum
    /// onward then get all three children off and a tint chosen by index band.
    /// </summary>
    void DisableAllStageICON()
    {
        int canPlayStageNum = 1+ Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.DoneStageKey);

        for (int i = 0; i < Icons.Count; i++)
        {
            Icons[i].transform.GetChild(0).gameObject.SetActive(false);
            Icons[i].transform.GetChild(1).gameObject.SetActive(false);
            Icons[i].transform.GetChild(2).gameObject.SetActive(true);
        }

        // For example, DoneStageKey "3" gives canPlayStageNum 4. Indexes 0 to 3 keep child 2,
        // indexes 4 to 10 take the first tint, 11 to 20 the second, and so on, while an index
        // above 50 keeps its colour.
        for (int i = canPlayStageNum; i < Icons.Count; i++)
        {
            Icons[i].transform.GetChild(0).gameObject.SetActive(false);
            Icons[i].transform.GetChild(1).gameObject.SetActive(false);
            Icons[i].transform.GetChild(2).gameObject.SetActive(false);
            if(i<=10)
            {
                Icons[i].GetComponent<Image>().color = hexToColor("401717FF");
            }
            else if(i<=20)
            {
                Icons[i].GetComponent<Image>().color = hexToColor("04330EFF");
            }
            else if(i<=30)
            {
                Icons[i].GetComponent<Image>().color = hexToColor("351C0AFF");
            }
            else if(i<=40)
            {
                Icons[i].GetComponent<Image>().color = hexToColor("350606FF");
            }
            else if(i<=50)
            {
                Icons[i].GetComponent<Image>().color = hexToColor("0C133EFF");
            }
        }

        // Dot1 is always shown, Dot2 needs canPlayStageNum above 20 and Dot3 above 30; none of
        // them is hidden here.
        Dot1.SetActive(true);
        if(canPlayStageNum > 20)
        {
            Dot2.SetActive(true);
        }
        if (canPlayStageNum > 30)
        {
            Dot3.SetActive(true);
        }
    }

    /// <summary>
    /// Accepts RRGGBB or RRGGBBAA with an optional "0x" or "#" prefix, and alpha defaults to 255,
    /// so "#FF8000" gives (255, 128, 0, 255). Fewer than six hex digits make Substring throw.
    /// </summary>
    public Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");
        hex = hex.Replace("#", "");
        byte a = 255;
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }
}
