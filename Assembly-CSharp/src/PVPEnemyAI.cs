/*
 * Runs the mirrored opponent in a PVP match. Once PVPSystem calls Initialize, a coroutine loop
 * rolls attack or defence whenever the unit is idle. Attack times its hit to the middle of the
 * swing clip and sends damage to PVPSystem's heroManager. Incoming melee and magic damage change
 * the same State and Unit that the loop reads. Death ends the match as a win through PVPSystem.End
 * and removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPEnemyAI : MonsterAI
{
    /// <summary>
    /// Chooses the next swing clip. It cycles 0, 1, 2 for Atk1, Atk2 and Atk3, then returns to 0.
    /// </summary>
    int AtkMotionNum;
    /// <summary>
    /// Pushes the unit's speeds to the animator on every physics step. Item stats applied after
    /// Initialize therefore still reach the animation timing.
    /// </summary>
    private void FixedUpdate()
    {
        AnimSetting();
    }
    /// <summary>
    /// Magic damage skips armor, defence and critical handling and is applied in full unless the
    /// unit is already dead.
    /// </summary>
    public void SufferMagicDamage(int Damage)
    {
        int ResultDamage = Damage;
        if (State != ActionState.Die)
        {
            if (Unit.NowHp <= ResultDamage)
            {
                // Die calls PVPSystem.End, which loads the lobby scene. The HP subtraction and hit
                // effects below still run in this call.
                Die();
            }
            Unit.NowHp -= ResultDamage;
            gameObject.GetComponent<EffectSystem>().ShowDamage(ResultDamage, CharacterObject.transform.position);
            gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, false);
        }
    }
    public override void SufferMeeleDamage(int Damage, bool isCritical)
    {
        int ResultDamage = Damage;
        // Armor removes a fraction of the damage. Damage 100 with ArmorRate 0.2 becomes 80.
        ResultDamage = Mathf.RoundToInt(ResultDamage * (1 - Unit.ArmorRate));
        // Dam plays the hit reaction only when the unit is idle. It never changes State.
        StartCoroutine(Dam());
        if (isCritical)
        {
            gameObject.GetComponent<EffectSystem>().ShowCritical(CharacterObject.transform.position);
        }
        if (State == ActionState.Defence)
        {
            // Blocking removes a further fraction. Continuing the example, 80 with DefenceRate 0.5
            // becomes 40.
            ResultDamage = Mathf.RoundToInt(ResultDamage * (1 - Unit.DefenceRate));
            gameObject.GetComponent<EffectSystem>().ShowBlock(CharacterObject.transform.position);
            if (Unit.NowHp <= ResultDamage)
            {
                Die();
            }
            // HP is reduced only by a positive amount, so a rate above 1 cannot raise HP.
            if (ResultDamage > 0)
                Unit.NowHp -= ResultDamage;
        }
        else if (State != ActionState.Die)
        {
            if (Unit.NowHp <= ResultDamage)
            {
                Die();
            }
            if (ResultDamage > 0)
                Unit.NowHp -= ResultDamage;
            gameObject.GetComponent<EffectSystem>().ShowDamage(ResultDamage, CharacterObject.transform.position);
            gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, false);
        }
    }

    /// <summary>
    /// Order matters here. State becomes Die first so later damage calls skip their damage branch,
    /// then the match ends, the coroutines stop and the component is destroyed.
    /// </summary>
    public virtual void Die()
    {
        State = ActionState.Die;
        CharacterObject.GetComponent<Animator>().Play("Die");
        gameObject.GetComponent<EffectSystem>().EffectReset();
        gameObject.GetComponent<PVPSystem>().End(true);
        StopAllCoroutines();
        Destroy(this);
    }
    /// <summary>
    /// Requires Unit and CharacterObject to be set first, since AnimSetting reads both. MakeMob
    /// sets them before calling this.
    /// </summary>
    public void Initialize()
    {
        AnimSetting();
        StartCoroutine(ActionLoop());
    }


    public override IEnumerator ActionLoop()
    {
        // IsActPossible always returns true. The loop only stops when the coroutines are stopped,
        // as Die does.
        while (IsActPossible())
        {
            yield return new WaitForSeconds(RandomIdleTime());
            // Rolls that land while attacking, defending or casting are skipped, so actions never
            // overlap.
            if (State == ActionState.Idle)
            {
                RandomAction();
            }
        }
    }
    public virtual IEnumerator Casting(float time)
    {
        CharacterObject.GetComponent<Animator>().Play("Cast");
        State = ActionState.Casting;
        yield return new WaitForSeconds(time);
        State = ActionState.Idle;
        CharacterObject.GetComponent<Animator>().Play("Idle");

    }

    /// <summary>
    /// Returns a pause between 0 and 0.1 seconds. It does not depend on the unit's idle-time
    /// fields.
    /// </summary>
    private float RandomIdleTime()
    {
        float RandomValue;
        RandomValue = Random.Range(0.0f, 0.1f);
        return RandomValue;
    }

    private bool IsActPossible()
    {
        return true;
    }

    private void AnimSetting()
    {
        CharacterObject.GetComponent<Animator>().SetFloat("AtkSpeed", Unit.AttackSpeed);
        CharacterObject.GetComponent<Animator>().SetFloat("DefSpeed", Unit.DefenceDleay);
    }

    /// <summary>
    /// PVPSystem.EnemySetting sets the weights to 8 and 1, so about 8 in 9 rolls attack and the
    /// rest defend.
    /// </summary>
    public virtual void RandomAction()
    {
        float atkpre = Unit.AttackPreferency;
        float dfpre = Unit.DefencePreferency;
        float RandomValue = Random.Range(0.0f, atkpre + dfpre);
        if (RandomValue < atkpre)
        {
            StartCoroutine(Attack());
        }
        else if (RandomValue < atkpre + dfpre)
        { //방어함.
            StartCoroutine(Defence());
        }
    }

    public  override IEnumerator Attack()
    {
        State = ActionState.Attack;
        int DamageTemp = Unit.AttackDamage;
        // The roll covers [0, 1.001]. With CriticalRate 0.3 a roll of 0.3 or less is critical, and
        // then 50 damage at CriticalDamage 1.5 becomes 75.
        float CriticalRandomFloat = Random.Range(0.0f, 1.001f); //치명타 
        bool isCritical = false; //크리티컬 판단용
        if (CriticalRandomFloat <= Unit.CriticalRate)
        {
            DamageTemp = Mathf.RoundToInt(DamageTemp * Unit.CriticalDamage);
            isCritical = true;
        }
        Debug.Log("데미지는 " + DamageTemp);
        if (AtkMotionNum == 0)
        {
            CharacterObject.GetComponent<Animator>().Play("Atk1");
            // The hit lands halfway through the clip, scaled by AtkSpeed. A 1-second clip at
            // AtkSpeed 2 hits at 0.25 s and ends at 0.5 s.
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk1").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            gameObject.GetComponent<PVPSystem>().heroManager.SufferMeeleDamage(DamageTemp,isCritical);
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk1").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            AtkMotionNum += 1;
        }
        else if (AtkMotionNum == 1)
        {
            CharacterObject.GetComponent<Animator>().Play("Atk2");
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk2").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            gameObject.GetComponent<PVPSystem>().heroManager.SufferMeeleDamage(DamageTemp, isCritical);
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk2").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            AtkMotionNum += 1;
        }
        else
        {
            CharacterObject.GetComponent<Animator>().Play("Atk3");
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk3").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            gameObject.GetComponent<PVPSystem>().heroManager.SufferMeeleDamage(DamageTemp, isCritical);
            yield return new WaitForSeconds(GetMonsterAnimationClip("Atk3").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed") * 0.5f);
            AtkMotionNum = 0;
        }
        State = ActionState.Idle;
        CharacterObject.GetComponent<Animator>().Play("Idle");
    }

    public IEnumerator Defence()
    {
        // During the Def1 wind-up the state is Delay. SufferMeeleDamage does not treat Delay as
        // blocking, so only the Def2 phase reduces damage.
        State = ActionState.Delay;
        CharacterObject.GetComponent<Animator>().Play("Def1");
        yield return new WaitForSeconds(GetMonsterAnimationClip("Def1").length / CharacterObject.GetComponent<Animator>().GetFloat("DefSpeed"));
        State = ActionState.Defence;
        CharacterObject.GetComponent<Animator>().Play("Def2");
        // The blocking window lasts Def2's unscaled clip length. DefSpeed only shortens the
        // wind-up.
        yield return new WaitForSeconds(GetMonsterAnimationClip("Def2").length);
        State = ActionState.Idle;
    }
    public IEnumerator Dam()
    {
        if(State == ActionState.Idle)
        {
            CharacterObject.GetComponent<Animator>().Play("Dam");
            yield return new WaitForSeconds(GetMonsterAnimationClip("Dam").length);

        }
    }
    public IEnumerator Skill()
    {
        yield return new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// Searches the controller's clips by exact name and returns null when none matches. Attack and
    /// Defence read .length from the result with no null check, so every clip name they use must
    /// exist.
    /// </summary>
    public new AnimationClip GetMonsterAnimationClip(string name)
    {
        AnimationClip[] clips = CharacterObject.GetComponent<Animator>().runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            Debug.Log(clip.name);
            if (clip.name == name)
            {
                return clip;
            }
        }
        return null;
    }

}
