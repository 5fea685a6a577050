/*
 * Runs one stage of a battle in which monsters are fought one at a time. On start it loads the
 * stage named by the player's saved NowStageKey, starts that stage's music and begins the
 * SummonNextMob coroutine. NowMonsterNum steps through the stage's ten monster slots, and the call
 * after the tenth monster ends the battle as a win. EndBattle fills the win or lose panel with the
 * hero's equipment sprites and the items in GetList, then updates stage progress. The panel
 * buttons go on to the next stage, reload this scene or return to the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every lookup goes through GetComponent on this GameObject or GameObject.Find. So UserManager,
/// HeroManager, BackGroundSystem, UISystem, AudioSystem and DialogueSystem must sit beside this
/// component, and the scene needs objects named Loader and Main Camera.
/// </summary>
public class BattleSystem : MonoBehaviour
{
    /// <summary>
    /// 1-based slot of the next monster to summon. SummonNextMob reads it and increments it after
    /// each MakeMob, so it stays one ahead of the monster on screen.
    /// </summary>
    public int NowMonsterNum = 1;
    /// <summary>
    /// AI component of the current monster, replaced by every MakeMob. BuffSystem applies monster
    /// buffs through this field.
    /// </summary>
    public MonsterAI monsterAI;
    public HeroManager heroManager;
    /// <summary>
    /// The live monster instance. SummonNextMob and SetNewStage destroy it before another one is
    /// made.
    /// </summary>
    public GameObject MonsterObject;
    public Stage NowStage;

    public GameObject WinPanel;
    public GameObject LosePanel;
    /// <summary>
    /// Loot totals printed on the panels. ResetGetList zeroes them when the next stage starts.
    /// </summary>
    public UInt64 GetExp;
    public UInt64 GetGold;
    public int GetGem;

    public GameObject RootShowParent;
    public GameObject SlotPrefab;

    public List<GameObject> Slots;
    /// <summary>
    /// Items collected this stage. Both panels show one slot per entry, in list order.
    /// </summary>
    public List<Item> GetList = new List<Item>();

    public Text GemTxt;
    public Text GoldTxt;
    public Text ExpTxt;

    /// <summary>
    /// Lose-panel counterparts of RootShowParent, SlotPrefab and Slots.
    /// </summary>
    public GameObject RootShowParent_1;
    public GameObject SlotPrefab_1;

    public List<GameObject> Slots_1;

    public GameObject WinHero;
    public GameObject LoseHero;

    public Text GemTxt_1;
    public Text GoldTxt_1;
    public Text ExpTxt_1;

    /// <summary>
    /// heroManager is fetched in Awake so it is already set when Start begins summoning.
    /// </summary>
    private void Awake()
    {
        Setting();
    }

    private void Start()
    {
        StageSetting();
    }

    /// <summary>
    /// Runs on Start and again from SetNewStage. Resetting NowMonsterNum to 1 sends SummonNextMob
    /// into its first-monster branch, which has no previous monster to destroy.
    /// </summary>
    private void StageSetting()
    {
        NowMonsterNum = 1;
        // The stage comes from the saved key, which is why SetNewStage changes NowStageKey before
        // calling here.
        string NowStagekey = gameObject.GetComponent<UserManager>().P_info.NowStageKey;
        Stage temp = GameObject.Find("Loader").GetComponent<DataLoader>().GetStageData(NowStagekey);
        NowStage = temp;
        gameObject.GetComponent<BackGroundSystem>().Initialize();
        gameObject.GetComponent<UISystem>().SetStageName();

        // The coroutine waits half a second before acting, so the music below starts first.
        StartCoroutine(SummonNextMob());
        GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = GetBGM(temp.GraphicKey);
        GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Maps the stage graphic key to a music track. Any other key returns null, and the camera
    /// source is left with no clip.
    /// </summary>
    private AudioClip GetBGM(string graphickey)
    {
        switch (graphickey)
        {
            case "0":
                return Resources.Load<AudioClip>("BGM/Forest");
            case "1":
                return Resources.Load<AudioClip>("BGM/DeepForest");
            case "2":
                return Resources.Load<AudioClip>("BGM/Valley");
            case "3":
                return Resources.Load<AudioClip>("BGM/Cliff");
            case "4":
                return Resources.Load<AudioClip>("BGM/Cave");
        }

        return null;
    }


    public void SummonNextMob_method()
    {
        StartCoroutine(SummonNextMob());
    }

    /// <summary>
    /// Dresses the win-screen hero in the equipped sprites. Shoes are used for both legs and Hand
    /// is used for the arm. It then shows one slot per GetList item and prints the totals.
    /// </summary>
    private void SetWinPanel()
    {
        Debug.Log("GG!2");
        gameObject.GetComponent<AudioSystem>().Play(5);
        GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
        ClearDialOgue();

        WinHero.transform.Find("Head").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
                (gameObject.GetComponent<UserManager>().P_info.Head.GraphicKey);
        WinHero.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
                (gameObject.GetComponent<UserManager>().P_info.Armor.GraphicKey);
        WinHero.transform.Find("Leg").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
                (gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        WinHero.transform.Find("B_Leg").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
                (gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        WinHero.transform.Find("arm").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
                (gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);

        int whatiNeed = GetList.Count;
        int nowCount = RootShowParent.transform.childCount;

        // Resizes the slot list to match the loot count. Extra slots are made or the last ones
        // destroyed. Destroy is deferred until the end of the frame, so those children still count
        // below, behind the ones that stay.
        int gap = whatiNeed - nowCount;

        // With 2 items and 5 existing slots, gap is -3 and children 4, 3 and 2 are destroyed. With
        // 5 items and 2 slots, 3 prefabs are added.
        if (gap >= 0)
        {
            for (int i = 0; i < gap; i++)
            {
                Instantiate(SlotPrefab, RootShowParent.transform);
            }
        }
        else
        {
            for (int i = 0; i < -gap; i++)
            {
                Destroy(RootShowParent.transform.GetChild(nowCount - 1 - i).gameObject);
            }
        }

        // Slots is rebuilt every time so that it holds exactly GetList.Count entries. The fill
        // loop below reads GetList at the same index.
        Slots.Clear();

        // Reads the first whatiNeed children, the ones that stay.
        for (int i = 0; i < whatiNeed; i++)
        {
            Slots.Add(RootShowParent.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Slots.Count; i++)
        {
            ApplySlotWithRoot(Slots[i], GetList[i]);
        }

        GemTxt.text = "" + GetGem;
        GoldTxt.text = "" + GetGold;
        ExpTxt.text = "Exp : " + GetExp;
    }

    /// <summary>
    /// Expects an Image on the slot root and a Text on its first child.
    /// </summary>
    private void ApplySlotWithRoot(GameObject slot, Item item)
    {
        slot.GetComponent<Image>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(item.GraphicKey);
        slot.transform.GetChild(0).gameObject.GetComponent<Text>().text = item.Name;
    }

    private void ClearDialOgue()
    {
        gameObject.GetComponent<DialogueSystem>().DialogueUI.SetActive(false);
    }

    /// <summary>
    /// Stops the music, hides the dialogue and the hero, then opens one panel. Stage keys are
    /// parsed with Convert.ToInt32, so they must be numeric strings. Progress moves only when the
    /// cleared stage is at or past DoneStageKey. Clearing stage 3 with DoneStageKey 3 sets it to 4
    /// and saves. Replaying stage 1 shows the panel without saving.
    /// </summary>
    public void EndBattle(bool IsWin)//승리, 패배 파라미터
    {
        GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
        ClearDialOgue();
        gameObject.GetComponent<HeroManager>().CharacterObject.SetActive(false);
        if (IsWin)
        {
            if (Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.NowStageKey) >= Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.DoneStageKey))
            {
                Debug.Log("GG!");
                // SetWinPanel runs before DoneStageKey changes.
                SetWinPanel();
                gameObject.GetComponent<UserManager>().P_info.DoneStageKey = 
                    Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.NowStageKey) + 1+"";

                WinPanel.SetActive(true);
                Debug.Log("GG4");
                gameObject.GetComponent<UserManager>().Save_Data();
            }
            else
            {
                SetWinPanel();
                WinPanel.SetActive(true);
            }
        }
        else if (!IsWin)
        {
            // The gold taken in SetLosePanel is not saved here. It reaches storage only through
            // the Save_Data calls in ReChallengeNowStage or BackToLobby.
            SetLosePanel();
            LosePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Dresses the lose-screen hero the same way as the win screen, and also sets the sword and
    /// shield sprites. It then lists GetList and takes a share of the player's gold.
    /// </summary>
    private void SetLosePanel()
    {
        gameObject.GetComponent<AudioSystem>().Play(6);
        GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();

        // The sword hangs under the arm object, and the shield hangs directly under the hero.
        var sword = LoseHero.transform.Find("arm").transform.Find("Sword").gameObject;
        var shield = LoseHero.transform.Find("Shield").gameObject;

        string weaponKey = gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey;
        string ShieldKey = gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey;

        sword.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(weaponKey);
        shield.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(ShieldKey);

            LoseHero.transform.Find("Head").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
            (gameObject.GetComponent<UserManager>().P_info.Head.GraphicKey);
        LoseHero.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
            (gameObject.GetComponent<UserManager>().P_info.Armor.GraphicKey);
        LoseHero.transform.Find("Leg").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
            (gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        LoseHero.transform.Find("B_Leg").gameObject.GetComponent<SpriteRenderer>().sprite
           = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
           (gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        LoseHero.transform.Find("arm").gameObject.GetComponent<SpriteRenderer>().sprite
            = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite
            (gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);

        // Resizes the slots the same way as the win panel, but on RootShowParent_1.
        int whatiNeed = GetList.Count;
        int nowCount = RootShowParent_1.transform.childCount;

        int gap = whatiNeed - nowCount;

        if (gap >= 0)
        {
            for (int i = 0; i < gap; i++)
            {
                Instantiate(SlotPrefab_1, RootShowParent_1.transform);
            }
        }
        else
        {
            for (int i = 0; i < -gap; i++)
            {
                Destroy(RootShowParent_1.transform.GetChild(nowCount - 1 - i).gameObject);
            }
        }

        Slots_1.Clear();

        for (int i = 0; i < whatiNeed; i++)
        {
            Slots_1.Add(RootShowParent_1.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < Slots_1.Count; i++)
        {
            ApplySlotWithRoot(Slots_1[i], GetList[i]);
        }

        // Divides by 100 before multiplying by 10. 1,234 gold loses 12 * 10 = 120, and a purse
        // under 100 loses nothing.
        UInt64 lostGold = gameObject.GetComponent<UserManager>().P_info.Money / 100 * 10;
        gameObject.GetComponent<UserManager>().P_info.Money -= lostGold;

        GemTxt_1.text = "" + GetGem;
        // The lose panel prints the gold lost, not gold gained.
        GoldTxt_1.text = "" + lostGold;
        ExpTxt_1.text = "Exp : " + GetExp;
    }

    private void ResetGetList()
    {
        GetList.Clear();
        GetExp = 0;
        GetGem = 0;
        GetGold = 0;
    }

    /// <summary>
    /// Win-panel button. It revives the hero at full HP, hides the panel and clears the loot. The
    /// stage switch itself waits one second inside SetNewStage.
    /// </summary>
    public void NextStageClick()
    {
        gameObject.GetComponent<HeroManager>().CharacterObject.SetActive(true);
        gameObject.GetComponent<HeroManager>().Unit.NowHp = gameObject.GetComponent<HeroManager>().Unit.MaxHp;
        StartCoroutine(SetNewStage());
        WinPanel.SetActive(false);
        ResetGetList();
    }

    /// <summary>
    /// Saves before reloading the Battle scene, so changes made on the lose path, such as the gold
    /// deduction, are written first.
    /// </summary>
    public void ReChallengeNowStage()
    {
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("Battle");
    }

    public void BackToLobby()
    {
        gameObject.GetComponent<UserManager>().Save_Data(); 
        SceneManager.LoadScene("LobbyFenrizo");
    }

    /// <summary>
    /// Maps a slot name to that slot's monster key in the current stage. Names outside Monster_1 to
    /// Monster_10 return an empty string. SummonNextMob only asks for slots 1 to 10.
    /// </summary>
    private string GetMobKeyInNowStage(string nameMob)
    {
        switch (nameMob)
        {
            case "Monster_1":
                {
                    return NowStage.Monster_1;
                }
            case "Monster_2":
                {
                    return NowStage.Monster_2;
                }
            case "Monster_3":
                {
                    return NowStage.Monster_3;
                }
            case "Monster_4":
                {
                    return NowStage.Monster_4;
                }
            case "Monster_5":
                {
                    return NowStage.Monster_5;
                    
                }
            case "Monster_6":
                {
                    return NowStage.Monster_6;
                }
            case "Monster_7":
                {
                    return NowStage.Monster_7;
                }
            case "Monster_8":
                {
                    return NowStage.Monster_8;
                }
            case "Monster_9":
                {
                    return NowStage.Monster_9;                    
                }
            case "Monster_10":
                {
                    return NowStage.Monster_10;
                }
        }
        return "";
    }

   

    /// <summary>
    /// Waits half a second, then stops the hero's coroutines and takes control from the hero.
    /// During the change it plays Run and scrolls the backgrounds. One of three branches then runs,
    /// chosen by NowMonsterNum. Afterward the scrolling stops and control returns.
    /// </summary>
    public IEnumerator SummonNextMob()
    {
        yield return new WaitForSeconds(.5f);

        heroManager.GetComponent<HeroManager>().StopAllCoroutines();
        heroManager.GetComponent<HeroManager>().State = ActionState.Idle;
        heroManager.CharacterObject.GetComponent<Animator>().Play("Run");
        gameObject.GetComponent<BackGroundSystem>().scrollSpeed = 0.4f;
        gameObject.GetComponent<BackGroundSystem>().SkyscrollSpeed = 0.1f;
        heroManager.isOutOfControl = true;
        string nameMob = GetMonsterTypeName(NowMonsterNum);
        string Key = string.Empty;
        // First slot: nothing is on screen to remove, so the UI is hidden, the monster is made
        // after a further half second, and the counter advances.
        if (NowMonsterNum == 1)
        {
            gameObject.GetComponent<UISystem>().MonsterUIoff();
            yield return new WaitForSeconds(.5f);
            Key = GetMobKeyInNowStage(nameMob);
            MakeMob(Key);
            NowMonsterNum += 1;
            gameObject.GetComponent<UISystem>().MonsterUIon();
        }
        else if (NowMonsterNum <= 10)
        {
            gameObject.GetComponent<UISystem>().MonsterUIoff();
            Key = GetMobKeyInNowStage(nameMob);
            MonsterObject.SetActive(false);
            Destroy(MonsterObject);
            yield return new WaitForSeconds(.5f);
            MakeMob(Key);
            NowMonsterNum += 1;
            gameObject.GetComponent<UISystem>().MonsterUIon();
        }
        else
        {
            Destroy(MonsterObject);
            EndBattle(true);
        }

        // EndBattle hides the hero, so Idle is played only when the hero is still visible.
        if (heroManager.CharacterObject.activeInHierarchy)
        {
            heroManager.CharacterObject.GetComponent<Animator>().Play("Idle");
        }
        gameObject.GetComponent<BackGroundSystem>().scrollSpeed = 0;
        gameObject.GetComponent<BackGroundSystem>().SkyscrollSpeed = 0;
        heroManager.isOutOfControl = false;
    }

    /// <summary>
    /// Moves to the stage after NowStage. Stage key 4 gives NowStageKey 5, and DoneStageKey is
    /// raised to 5 if it was 4 or less.
    /// </summary>
    private IEnumerator SetNewStage()
    {
        gameObject.GetComponent<UISystem>().MonsterUIoff();
        gameObject.GetComponent<UserManager>().P_info.NowStageKey = "" + (Convert.ToInt32(NowStage.Key) + 1);
        if (Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.NowStageKey) - 1 
            >= Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.DoneStageKey))
        {
            gameObject.GetComponent<UserManager>().P_info.DoneStageKey = Convert.ToInt32(gameObject.GetComponent<UserManager>().P_info.NowStageKey) + "";
        }
        //다음 스테이지로 넘어간다.
        yield return new WaitForSeconds(1f);
        // Removes the last monster after the one-second pause, then reloads everything through
        // StageSetting.
        Destroy(MonsterObject);
        StageSetting();
    }

    private string GetMonsterTypeName(int num)
    {
        string result = "Monster_" + num;

        return result;
    }

    /// <summary>
    /// Respawns the same key after the death animation and five seconds more. NowMonsterNum is not
    /// touched, so the stage does not advance.
    /// </summary>
    public void ReSetMob(string key)
    {
        StartCoroutine(DieMobSlowly(MonsterObject, key));
    }

    /// <summary>
    /// obj is captured when the call is made, so the instance destroyed here stays the same even if
    /// MonsterObject is reassigned during the waits.
    /// </summary>
    private IEnumerator DieMobSlowly(GameObject obj, string key)
    {
        //몬스터 죽는 애니메이션ㄴ을 실행시키기위해 미뤄준다
        yield return new WaitForSeconds(monsterAI.GetMonsterAnimationClip("Die").length);
        obj.SetActive(false);
        Destroy(obj);

        yield return new WaitForSeconds(5f);//몬스터 재소환까지 걸리는 시간
        MakeMob(key);
    }

    /// <summary>
    /// Looks up the AI class named by the unit's AIKey plus "AI" and adds it to this battle
    /// GameObject, not to the monster prefab. The prefab is loaded from Resources/mob/ by
    /// GraphicKey.
    /// </summary>
    private void MakeMob(string key)
    {
        Debug.Log("불러올 몹은 : " + key);
        var unit = GameObject.Find("Loader").GetComponent<DataLoader>().GetMonsterUnitData(key).CloneM();

        MonsterAI ai = gameObject.AddComponent(Type.GetType(unit.AIKey + "AI")) as MonsterAI;
        monsterAI = ai;
        monsterAI.Unit = unit.CloneM();

        MonsterObject=Instantiate(Resources.Load<GameObject>("mob/" + unit.GraphicKey));

        // Named with the key followed by the current NowMonsterNum, which has not yet been
        // incremented. Summoning slot 3 therefore appends 3.
        MonsterObject.name = key + NowMonsterNum;

        // Fixed spawn point, scaled uniformly by the unit's Size.
        MonsterObject.transform.position = new Vector3(4f, -3.37f, 0f);
        MonsterObject.transform.localScale = new Vector3(monsterAI.Unit.Size, monsterAI.Unit.Size, monsterAI.Unit.Size);
        monsterAI.CharacterObject = MonsterObject;

        // Initialize runs last, after Unit and CharacterObject are assigned.
        monsterAI.Initialize();
    }

    private void Setting()
    {
        heroManager = gameObject.GetComponent<HeroManager>();
    }

    private void TestSetting()//여기서 heroamanger의 시작전 세팅 변수 조정
    {
        heroManager.Unit = new BattleUnit
        {
            Name = "TestHero",
            Key = "Hero",
            MaxHp = gameObject.GetComponent<UserManager>().P_info.Stat.GetMaxHp(),
            NowHp = gameObject.GetComponent<UserManager>().P_info.Stat.GetMaxHp(),
            NowCp = 0,
            MaxCp = 100,
            AttackDamage = gameObject.GetComponent<UserManager>().P_info.Stat.GetAtkDam(),
            DefenceRate = gameObject.GetComponent<UserManager>().P_info.Stat.GetDefenceRate(),
            CriticalDamage = gameObject.GetComponent<UserManager>().P_info.Stat.GetCriDam(),
            CriticalRate = gameObject.GetComponent<UserManager>().P_info.Stat.GetCriRate(),
            AttackSpeed = gameObject.GetComponent<UserManager>().P_info.Stat.GetAtkSpeed(),
            DefenceDleay = gameObject.GetComponent<UserManager>().P_info.Stat.GetDefSpeed()
        };
    }
}
