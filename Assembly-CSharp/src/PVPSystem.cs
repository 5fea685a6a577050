/*
 * Runs a PVP match scene. Start shows the PVP ranking and polls ParseInitializer until a matched
 * enemy with a name arrives. It then spawns a hero-model opponent driven by PVPEnemyAI, dresses it
 * in the enemy's equipment and applies that gear's stats. The match ends when either side dies.
 * End moves PVP score between both server records when both are loaded, saves local data and
 * returns to the lobby. The enemy AI reaches back into this component and into HeroManager on the
 * same GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PVPSystem : MonoBehaviour
{
    public MonsterAI monsterAI;
    public HeroManager heroManager;
    public GameObject MonsterObject;
    public GameObject Button;
    public GameObject Button_Connect;
    /// <summary>
    /// Both records start as new, unfetched objects of the battle-data class. Until they are filled
    /// with server data, End leaves the scores alone.
    /// </summary>
    public ParseObject HeroParseData = new ParseObject("LRHeroUserBattleData");
    public ParseObject EnemyParseData = new ParseObject("LRHeroUserBattleData");
    private void Start()
    {
        // Matching happens asynchronously elsewhere, so the wait for an opponent runs as a
        // coroutine rather than blocking Start.
        StartCoroutine(ConnectLoop()); //Pvp가 설정될 떄 까지 Loop

        //Ranking System
        gameObject.GetComponent<RankingSystem>().SetPVPRankUI_PVPonly(GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().PVPranking,
        GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().MyRankingNum
        ,  GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().MyDataPVP);
        gameObject.GetComponent<RankingSystem>().ShowPvpOnlyRanking();

    }
    public void End(bool IsVitory)
    {
        // Scores move only between two players' records read from the server; the mirror enemy
        // has none.
        if (HeroParseData.IsDataAvailable && EnemyParseData.IsDataAvailable)
        {
            if (IsVitory)
            {
                HeroParseData["PVPScore"] = HeroParseData.Get<int>("PVPScore") + 1;
                EnemyParseData["PVPScore"] = EnemyParseData.Get<int>("PVPScore") - 1;
            }
            else
            {
                HeroParseData["PVPScore"] = HeroParseData.Get<int>("PVPScore") - 1;
                EnemyParseData["PVPScore"] = EnemyParseData.Get<int>("PVPScore") + 1;
                Debug.Log("패배");
            }
            // Both records are saved without waiting, and the scene change below does not depend
            // on the saves finishing.
            EnemyParseData.SaveAsync();
            HeroParseData.SaveAsync();
        }
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("LobbyFenrizo");
        // Clearing EnemyData makes the next PVP scene's ConnectLoop wait for a fresh match instead
        // of reusing this opponent.
        GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData = null;

    }
    /// <summary>
    /// Checks the hero's HP every frame through GetComponent, so it works even before heroManager
    /// is cached. Zero or below counts as a loss.
    /// </summary>
    private void Update()
    {
        if (gameObject.GetComponent<HeroManager>().Unit.NowHp <= 0)
        {
            End(false);
        }
    }
    /// <summary>
    /// Polls every 0.1 seconds. Once EnemyData exists with a non-empty Name, it calls PVPSetting
    /// exactly once and exits.
    /// </summary>
    public IEnumerator ConnectLoop()
    {
        for (; ; )
        {
                yield return new WaitForSeconds(0.1f);
            if (GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().EnemyData != null)
            {
                if (!string.IsNullOrEmpty(GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData.Name))
                {
                    PVPSetting();
                    break;
                }
            }
        }
    }
    public void BackToLobby()
    {
        gameObject.GetComponent<UserManager>().Save_Data();
        SceneManager.LoadScene("LobbyFenrizo");
    }
    /// <summary>
    /// Starts matchmaking and hides the button. The result arrives through EnemyData, which
    /// ConnectLoop picks up.
    /// </summary>
    public void Connect()
    {
        GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().PVPMatch();
        Debug.Log("clickced1!");
        Button.SetActive(false);
    }
    private void PVPSetting()
    {
        // heroManager is assigned in the same frame, right after the enemy starts acting. The
        // enemy's first Attack waits half a clip before reading it, so it is set before any hit.
        MakeMob();
        heroManager = gameObject.GetComponent<HeroManager>();
        Button_Connect.SetActive(false);
        gameObject.GetComponent<UISystem>().IsStartPVP = true;
    }
    private void MakeMob()
    {
        // The AI is added to this GameObject. Its GetComponent calls for PVPSystem, EffectSystem
        // and HeroManager therefore resolve here.
        monsterAI = gameObject.AddComponent<PVPEnemyAI>();
        monsterAI.Unit = EnemySetting(GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData.Stat);
        MonsterObject = GameObject.Instantiate(Resources.Load<GameObject>("mob/Hero"));
        MonsterObject.transform.position = new Vector3(5.72f, -1.86f, 0f);
        // The negative x scale mirrors the model so it faces the hero.
        MonsterObject.transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
        monsterAI.CharacterObject = MonsterObject;
        monsterAI.Initialize();

        EquipSetting_enemy();

    }
    /// <summary>
    /// Each equipped item's graphic key is used to load sprites from ImageLoader. Sword and shield
    /// each also set the same sprite on their first child. Every item's stats are then added to the
    /// enemy unit.
    /// </summary>
    private void EquipSetting_enemy()
    {
        LocalData EnemyData = GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData;
        GameObject Sword = MonsterObject.transform.Find("arm").transform.Find("Sword").gameObject;
        GameObject Shield = MonsterObject.transform.Find("Shield").gameObject;
        string SwordKey = EnemyData.Weapon.GraphicKey;
        string ShieldKey = EnemyData.Shield.GraphicKey;
        Sword.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(SwordKey);
        Sword.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(SwordKey);
        Shield.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(ShieldKey);
        Shield.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(ShieldKey);
        EnemyData.Weapon.ItemStatApply(monsterAI.Unit);
        EnemyData.Shield.ItemStatApply(monsterAI.Unit);

        MonsterObject.transform.Find("Head").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(EnemyData.Head.GraphicKey);
        MonsterObject.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(EnemyData.Armor.GraphicKey);
        MonsterObject.transform.Find("Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(EnemyData.Shoes.GraphicKey);
        MonsterObject.transform.Find("B_Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(EnemyData.Shoes.GraphicKey);
        MonsterObject.transform.Find("arm").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(EnemyData.Hand.GraphicKey);
        EnemyData.Head.ItemStatApply(monsterAI.Unit);
        EnemyData.Hand.ItemStatApply(monsterAI.Unit);
        EnemyData.Armor.ItemStatApply(monsterAI.Unit);
        EnemyData.Shoes.ItemStatApply(monsterAI.Unit);

        // HP is refilled after item stats are applied, so an item that raises MaxHp still starts
        // the enemy at full health.
        monsterAI.Unit.NowHp = monsterAI.Unit.MaxHp;

    }

    /// <summary>
    /// Builds a hero unit from the stat block and the player's name. CP always starts at 0 out of
    /// 100.
    /// </summary>
    private BattleUnit UnitSetting(CharacterStat statTemp)
    {
        BattleUnit Unit = new BattleUnit();
        Unit.Name = gameObject.GetComponent<UserManager>().P_info.Name;
        Unit.MaxHp = statTemp.GetMaxHp();
        Unit.NowHp = statTemp.GetMaxHp();

        Unit.NowCp = 0;
        Unit.MaxCp = 100;

        Unit.AttackDamage = statTemp.GetAtkDam();
        Unit.DefenceRate = statTemp.GetDefenceRate();
        Unit.ArmorRate = statTemp.GetArmorate();
        Unit.CriticalRate = statTemp.GetCriRate();
        Unit.CriticalDamage = statTemp.GetCriDam();
        Unit.AttackSpeed = statTemp.GetAtkSpeed();
        Unit.DefenceDleay = statTemp.GetDefSpeed();
        return Unit;
    }
    private MonsterUnit EnemySetting(CharacterStat statTemp)
    {
        MonsterUnit Unit = new MonsterUnit();
        Unit.Name = GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData.Name;
        // The opponent gets triple HP, so a base of 200 becomes 600.
        Unit.MaxHp = statTemp.GetMaxHp() * 3;
        Unit.NowHp = statTemp.GetMaxHp() * 3;

        Unit.NowCp = 0;
        Unit.MaxCp = 100;

        Unit.AttackDamage = statTemp.GetAtkDam();
        Unit.DefenceRate = statTemp.GetDefenceRate();
        Unit.ArmorRate = statTemp.GetArmorate();
        Unit.CriticalRate = statTemp.GetCriRate();
        Unit.CriticalDamage = statTemp.GetCriDam();
        Unit.AttackSpeed = statTemp.GetAtkSpeed();
        Unit.DefenceDleay = statTemp.GetDefSpeed();

        // These weights give PVPEnemyAI.RandomAction roughly an 8-in-9 chance to attack.
        Unit.AttackPreferency = 8;
        Unit.DefencePreferency = 1;
        Unit.MaxIdleTime = 0;
        Unit.MinIdleTime = 0;
        Unit.Size = 1;
        return Unit;
    }
}
