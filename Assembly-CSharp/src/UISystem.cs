/*
 * Refreshes the battle display on every FixedUpdate: the hero and opponent HP bars and texts,
 * their names, and the potion slot. It runs in one of two modes, chosen by whether a BattleSystem
 * sits on the same object. In a stage battle it reads the hero and monster from BattleSystem.
 * Otherwise, once IsStartPVP is set, it reads the hero from PVPSystem, and the enemy from
 * PVPEnemyAI and the ParseInitializer's EnemyData. The hero's name and level always come from the
 * UserManager profile.
 */
using Parse;
using UnityEngine;
using UnityEngine.UI;

public class UISystem : MonoBehaviour
{
    /// <summary>
    /// When there is no BattleSystem, nothing is drawn until this is true.
    /// </summary>
    public bool IsStartPVP;
    
    public Image HpBarMonster;
    public Image HpBarHero;
    public Text HpTextMonster;
    public Text HpTextHero;
    public Text MonsterName;
    public Text StageName;
    public Text HeroName;
    public Text PotionNum;
    public Image PotionImg;
    public Text potionName;
    public GameObject potionUI;

    /// <summary>
    /// Shows the potion slot only when a potion is equipped and its Amount is at least 1. A null
    /// potion or a zero Amount hides the slot.
    /// </summary>
    private void SetPotion()
    {
        if (gameObject.GetComponent<UserManager>().P_info.Potion != null)
        {
           
            if (gameObject.GetComponent<UserManager>().P_info.Potion.Amount >= 1)
            {
                potionUI.SetActive(true);
                // Because this runs from FixedUpdate, the Loader lookup and the sprite fetch by
                // GraphicKey repeat on every physics step.
                PotionImg.sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Potion.GraphicKey);
                PotionNum.text = gameObject.GetComponent<UserManager>().P_info.Potion.Amount + string.Empty;
                potionName.text = gameObject.GetComponent<UserManager>().P_info.Potion.Name;
            }
            else
            {
                potionUI.SetActive(false);
            }
        }
        else
        {
            potionUI.SetActive(false);
        }

    }
    
    public void SetStageName()
    {
        StageName.text = gameObject.GetComponent<BattleSystem>().NowStage.Name;
    }
    
    /// <summary>
    /// Refreshes at the physics rate rather than once per frame. In a stage battle, the monster
    /// bars are skipped while monsterAI is null.
    /// </summary>
    void FixedUpdate()
    {

        if (gameObject.GetComponent<BattleSystem>() != null)
        {
            SetPotion();
            SettingStatBars_Hero();
        
            if (gameObject.GetComponent<BattleSystem>().monsterAI != null)
            {
                SettingStatBars_Monster();
            }
        }
        else
        {
            if (IsStartPVP) 
            {
                SettingStatBars_Hero();
                SettingStatBars_Monster();
            }
            
            
        }
        
    }

    /// <summary>
    /// Draws the hero bar once at start in a stage battle, before the first FixedUpdate.
    /// </summary>
    void Start()
    {
        if (gameObject.GetComponent<BattleSystem>() != null)
        {
            SettingStatBars_Hero();
        }
    }

    /// <summary>
    /// Hides the HP bar image's grandparent object, together with everything beneath it, and also
    /// hides the HP text, which is toggled on its own.
    /// </summary>
    public void MonsterUIoff()
    {
        
        HpBarMonster.gameObject.transform.parent.gameObject.transform.parent.gameObject.SetActive(false);
        HpTextMonster.gameObject.SetActive(false);
    }
    public void MonsterUIon()
    {
        HpBarMonster.gameObject.transform.parent.gameObject.transform.parent.gameObject.SetActive(true);
        HpTextMonster.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fill is NowHp / MaxHp in float, so 30 / 120 gives 0.25, and the text shows both raw values.
    /// A MaxHp of 0 makes the division give Infinity or NaN.
    /// </summary>
    private void SettingStatBars_Monster()
    {
        if (gameObject.GetComponent<BattleSystem>() != null)
        {
            float M_NowHp = gameObject.GetComponent<BattleSystem>().monsterAI.Unit.NowHp;
            float M_MaxHp = gameObject.GetComponent<BattleSystem>().monsterAI.Unit.MaxHp;
        
            MonsterName.text = gameObject.GetComponent<BattleSystem>().monsterAI.Unit.Name;
 
            HpBarMonster.fillAmount = M_NowHp / M_MaxHp;
            HpTextMonster.text = M_NowHp + " / " + M_MaxHp;
        }
        else
        {
            // In the PVP branch, HP comes from PVPEnemyAI on this object, while the displayed
            // level and name come from EnemyData, found by object name on each call.
            float M_NowHp = gameObject.GetComponent<PVPEnemyAI>().Unit.NowHp;
            float M_MaxHp = gameObject.GetComponent<PVPEnemyAI>().Unit.MaxHp;
            
            MonsterName.text = "Lv"+ GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().EnemyData.Lv
                               + " " + GameObject.Find("ParseInitializeBehaviour").gameObject.GetComponent<ParseInitializer>().EnemyData.Name;
        
            HpBarMonster.fillAmount = M_NowHp / M_MaxHp;
            HpTextMonster.text = M_NowHp + " / " + M_MaxHp;
        }

    }
    
    /// <summary>
    /// Uses the same fill rule as the monster bar. The hero comes from BattleSystem.heroManager in
    /// a stage battle and from PVPSystem.heroManager otherwise.
    /// </summary>
    private void SettingStatBars_Hero()
    {
        if (gameObject.GetComponent<BattleSystem>() != null)
        {
            float M_NowHp = gameObject.GetComponent<BattleSystem>().heroManager.Unit.NowHp;
            float M_MaxHp = gameObject.GetComponent<BattleSystem>().heroManager.Unit.MaxHp;
        
            HpBarHero.fillAmount = M_NowHp / M_MaxHp;
            HpTextHero.text = M_NowHp + " / " + M_MaxHp;
        
            HeroName.text = "Lv" + gameObject.GetComponent<UserManager>().P_info.Lv
                                 + " " + gameObject.GetComponent<UserManager>().P_info.Name;
        }
        else
        {
            float M_NowHp = gameObject.GetComponent<PVPSystem>().heroManager.Unit.NowHp;
            float M_MaxHp = gameObject.GetComponent<PVPSystem>().heroManager.Unit.MaxHp;
        
            HpBarHero.fillAmount = M_NowHp / M_MaxHp;
            HpTextHero.text = M_NowHp + " / " + M_MaxHp;
        
            HeroName.text = "Lv" + gameObject.GetComponent<UserManager>().P_info.Lv
                                 + " " + gameObject.GetComponent<UserManager>().P_info.Name;
        }
    }
}
