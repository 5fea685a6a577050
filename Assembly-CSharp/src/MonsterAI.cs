/*
 * Drives one enemy in battle: a coroutine loop picks attacks or guards at random intervals, armor
 * and guarding reduce incoming hits, and death hands out rewards and advances the fight. Every
 * routine reads and writes the shared ActionState. Attack and Defence move it through Delay into
 * Attack or Defence and back to Idle, and damage handling checks it to decide whether to block,
 * hurt or ignore a hit. Sibling components on the same GameObject must be present, and Initialize
 * must be called before the monster acts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterAI : MonoBehaviour
{
    public bool isInvincible;
    public bool isCounter;
    public MonsterUnit Unit;
    public ActionState State;
    public MonsterPhase Phase;
    public GameObject CharacterObject;
    public List<Buff> BuffList = new List<Buff>();

    private void FixedUpdate()
    {
        AnimSetting();
    }

    /// <summary>
    /// Ignores armor and guarding, so the full amount lands unless the monster is already dead. On
    /// a lethal hit Die runs first, but the rest of this method still runs, so NowHp can drop below
    /// zero.
    /// </summary>
    public virtual void SufferMagicDamage(int Damage)
    {
        int Damagetemp = Damage;

        if (State != ActionState.Die)
        {
            if (Unit.NowHp <= Damagetemp)
            {
                Die();
            }

            Unit.NowHp -= Damagetemp;
            gameObject.GetComponent<EffectSystem>().ShowDamage(Damagetemp, CharacterObject.transform.position);
            gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, false);

        }



    }

    public virtual void SufferMeeleDamage(int Damage , bool isCritical)
    {
        int Damagetemp = Damage;
        // Armor applies first: 20 damage with ArmorRate 0.15 becomes RoundToInt(17.0) = 17.
        Damagetemp = Mathf.RoundToInt(Damagetemp * (1- Unit.ArmorRate));
        // The hurt reaction starts on every hit, but Dam only plays when the monster is Idle.
        StartCoroutine(Dam());
        if (isCritical)
        {
            gameObject.GetComponent<EffectSystem>().ShowCritical(CharacterObject.transform.position);
        }
        // While guarding, the armor-reduced value is scaled by DefenceRate and a block is shown,
        // but this branch takes no HP. A dead monster also takes none.
        if (State == ActionState.Defence)
        {
            Damagetemp = Mathf.RoundToInt(Damagetemp * (Unit.DefenceRate));
            gameObject.GetComponent<EffectSystem>().ShowBlock(CharacterObject.transform.position);
        }

        else if (State != ActionState.Die)
        {
            // The check uses <=, so damage exactly equal to NowHp kills, and HP is still reduced
            // after Die.
            if (Unit.NowHp <= Damagetemp)
            {

                Die();
            }
            Unit.NowHp -= Damagetemp;
            gameObject.GetComponent<EffectSystem>().ShowDamage(Damagetemp, CharacterObject.transform.position);
            gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject , false);

        }



    }

    public void Die()
    {
        // The roll lies in [0, 1.01] and is compared with 0.7, so the death line shows about 69%
        // of the time. The other dialogue triggers use the same roll.
        float randomnum = Random.Range(0, 1.01f);
        if (randomnum <= 0.7f)
        {
            gameObject.GetComponent<DialogueSystem>().ShowDialogue(Unit.Key, "Die");
        }

        gameObject.GetComponent<UserManager>().P_info.Exp += Unit.Exp;
        gameObject.GetComponent<BattleSystem>().GetExp += (ulong)Unit.Exp;
        gameObject.GetComponent<EffectSystem>().ShowETC(CharacterObject.transform.position, Color.green, "+ EXP :" + Unit.Exp);
        gameObject.GetComponent<UserManager>().P_info.LevelUpCheck();

        State = ActionState.Die;
        CharacterObject.GetComponentInChildren<Animator>().Play("Die");
        gameObject.GetComponent<EffectSystem>().EffectReset();
        gameObject.GetComponent<BattleSystem>().SummonNextMob_method();
        gameObject.GetComponent<RootingSystem>().GetRoot(Unit.Key);
        gameObject.GetComponent<UserManager>().P_info.Money += (ulong)Unit.Gold;
        gameObject.GetComponent<BattleSystem>().GetGold += (ulong)Unit.Gold;
        // Shows one gold effect per 10 gold, using integer division: 35 gold shows 3 effects, and
        // anything under 10 still shows 1.
        int GoldDiv = Unit.Gold / 10;
        if (GoldDiv <= 0)
        {
            gameObject.GetComponent<EffectSystem>().ShowGold(CharacterObject.transform.position);
        }
        else
        {
            for (int i = 0; i < GoldDiv; i++)
            {
                gameObject.GetComponent<EffectSystem>().ShowGold(CharacterObject.transform.position);
            }
        }
        // Stops ActionLoop and any running Attack or Defence before removing this component, so a
        // pending attack never lands after death. Only the component is destroyed, not the
        // GameObject.
        StopAllCoroutines();
        Destroy(this);
        
    }

    public void Initialize()
    {
        AnimSetting();
        StartCoroutine(ActionLoop());
    }

    /// <summary>
    /// IsActPossible always returns true, so the loop ends only when Die stops coroutines or the
    /// component is destroyed. Each pass waits 1–3 s and acts only if Idle, so a pass that lands
    /// mid-attack, mid-guard or mid-cast is skipped.
    /// </summary>
    public virtual IEnumerator ActionLoop()
    {
        while (IsActPossible())
        {
            // 다음 액션까지의 딜레이
            yield return new WaitForSeconds(RandomIdleTime());

            // 가능한 경우에만 
            if (State == ActionState.Idle)
            {
                float randomnum = Random.Range(0, 1.01f);
                if (randomnum <= 0.7f)
                {
                    gameObject.GetComponent<DialogueSystem>().ShowDialogue(Unit.Key, "Idle");
                }
                RandomAction();
            }
        }
    }

    /// <summary>
    /// Holds the Casting state for the given seconds. During that time ActionLoop starts no new
    /// actions and melee hits land unblocked.
    /// </summary>
    public virtual IEnumerator Casting(float time)
    {
        CharacterObject.GetComponentInChildren<Animator>().Play("Cast");

        State = ActionState.Casting;
        yield return new WaitForSeconds(time);
        State = ActionState.Idle;
        CharacterObject.GetComponentInChildren<Animator>().Play("Idle");
    }

    float RandomIdleTime()
    {
        float time = Random.Range(1f, 3f);
        return time;
    }

    bool IsActPossible()
    {
        return true;
    }

    void AnimSetting()
    {
        CharacterObject.GetComponentInChildren<Animator>().SetFloat("AtkSpeed", Unit.AttackSpeed);
    }

    public virtual void RandomAction()
    {
        Debug.Log("random!!");

        float attackPref = Unit.AttackPreferency;
        float defencePref = Unit.DefencePreferency;

        // Weighted pick: with AttackPreferency 3 and DefencePreferency 1, rn is drawn from [0, 4]
        // and the monster attacks when rn < 3, about 75% of the time. When both are 0, rn is 0 and
        // neither branch runs.
        float rn = Random.Range(0, attackPref + defencePref);
        if (rn < attackPref) StartCoroutine(Attack());
        else if (rn < attackPref + defencePref) StartCoroutine(Defence());
    }

    public virtual IEnumerator Attack()
    {
        // Damage and the critical roll are fixed when the attack starts, before the wind-up. A
        // critical multiplies by CriticalDamage (12 × 1.5 = 18) and shakes the camera harder.
        int DamageTemp = Unit.AttackDamage;

        float CriticalRandomFloat = Random.Range(0f, 1.001f);
        bool isCritical = false;

        if (CriticalRandomFloat <= Unit.CriticalRate)
        {
            DamageTemp = Mathf.RoundToInt(DamageTemp * Unit.CriticalDamage);
            isCritical = true;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeAmount = 0.20f;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeDuration = 0.35f;
        }
        else
        {
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeAmount = 0.10f;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeDuration = 0.35f;
        }
        float randomnum = Random.Range(0, 1.01f);
        if (randomnum <= 0.7f)
        {
            gameObject.GetComponent<DialogueSystem>().ShowDialogue(Unit.Key, "Atk");
        }
        State = ActionState.Delay;
        CharacterObject.GetComponentInChildren<Animator>().Play("Atk1");

        // The wind-up lasts the clip length divided by the Animator's AtkSpeed, so a 0.6 s clip at
        // speed 2 waits 0.3 s.
        yield return new WaitForSeconds(GetMonsterAnimationClip("Atk1").length / CharacterObject.GetComponentInChildren<Animator>().GetFloat("AtkSpeed"));

        State = ActionState.Attack;

        CharacterObject.GetComponentInChildren<Animator>().Play("Atk2");

        yield return new WaitForSeconds(GetMonsterAnimationClip("Atk2").length / CharacterObject.GetComponentInChildren<Animator>().GetFloat("AtkSpeed"));
        Debug.Log(GetMonsterAnimationClip("Atk2").length / CharacterObject.GetComponentInChildren<Animator>().GetFloat("AtkSpeed"));

        // The hero is hit only after both phases finish, so stopping the coroutine earlier cancels
        // the hit.
        gameObject.GetComponent<BattleSystem>().heroManager.SufferMeeleDamage(DamageTemp, isCritical);

        State = ActionState.Idle;
    }

    public IEnumerator Defence()
    {
        State = ActionState.Delay;
        CharacterObject.GetComponentInChildren<Animator>().Play("Def1");

        // Def1 is scaled by the Animator's DefSpeed parameter, while Def2 runs at its raw clip
        // length. The monster blocks only during Def2.
        yield return new WaitForSeconds(GetMonsterAnimationClip("Def1").length / CharacterObject.GetComponentInChildren<Animator>().GetFloat("DefSpeed"));

        State = ActionState.Defence;

        CharacterObject.GetComponentInChildren<Animator>().Play("Def2");

        yield return new WaitForSeconds(GetMonsterAnimationClip("Def2").length);
        State = ActionState.Idle;
    }

    public IEnumerator Dam()
    {
        if (State == ActionState.Idle)
        {
            gameObject.GetComponent<AudioSystem>().Play(SOUND_TYPE.DAMAGED);
            float randomnum = Random.Range(0, 1.01f);
            if (randomnum <= 0.7f)
            {
                gameObject.GetComponent<DialogueSystem>().ShowDialogue(Unit.Key, "Dam");
            }
            CharacterObject.GetComponentInChildren<Animator>().Play("Dam");
            yield return new WaitForSeconds(GetMonsterAnimationClip("Dam").length);
        }


    }

    public IEnumerator Skill()
    {
        yield return new WaitForSeconds(0.01f);
    }
    /// <summary>
    /// Searches the clips by name and logs every clip it passes. It returns null when none matches,
    /// and callers that then read .length throw.
    /// </summary>
    public AnimationClip GetMonsterAnimationClip(string name)
    {
        AnimationClip[] clips = CharacterObject.GetComponentInChildren<Animator>().runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            Debug.Log(clip.name);
            if (clip.name == name) return clip;
        }
        return null;
    }
}
