/*
 * Drives an earth slime that attacks, defends or casts for three seconds, chosen by a weighted
 * roll. Melee hits taken while casting slow the hero's attack speed.
 */
using UnityEngine;

public class EarthSlimeAI : MonsterAI
{
    public int AttackNum;

    public override void RandomAction()
    {
        float atkpre = Unit.AttackPreferency;
        float dfpre = Unit.DefencePreferency;
        // The extra 0.3 adds a casting slice above the attack and defence weights. With weights 8
        // and 1 the range is [0, 9.3], and rolls from 9 up start Casting.
        float RandomValue = Random.Range(0.0f, atkpre + dfpre + 0.3f);
        if (RandomValue < atkpre)
        {
            StartCoroutine(Attack());
            AttackNum++;

        }
        else if (RandomValue < atkpre + dfpre)
        {

        }
        else
        {
            Debug.Log("GOgoSkillllllllllll");
            StartCoroutine(Casting(3f));
        }
    }
    public override void SufferMeeleDamage(int Damage, bool isCritical)
    {
        int ResultDamage = Damage;
        // ArmorRate is used directly as a multiplier. Damage 100 at rate 0.8 becomes 80.
        ResultDamage = Mathf.RoundToInt(ResultDamage * Unit.ArmorRate);
        if (State == ActionState.Defence)
        {
            ResultDamage = Mathf.RoundToInt(ResultDamage * Unit.DefenceRate);
            gameObject.GetComponent<EffectSystem>().ShowBlock(CharacterObject.transform.position);
        }
        else if (State != ActionState.Die)
        {
            // Die runs before the subtraction, and the subtraction still happens, so NowHp can end
            // at zero or below.
            if (Unit.NowHp <= ResultDamage)
            {
                Die();
            }
            Unit.NowHp -= ResultDamage;
            gameObject.GetComponent<EffectSystem>().ShowDamage(ResultDamage, CharacterObject.transform.position);
            gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, false);
        }
        // This check follows the damage branch, so a hit during Casting both deals damage and
        // applies the slow.
        if(State == ActionState.Casting)
        {
            SpitSlow();
        }
    }
    public void SpitSlow()
    {
        // The buff goes to the HeroManager on this same GameObject, which holds the hero's
        // BuffList.
        gameObject.GetComponent<BuffSystem>().GiveBuff(gameObject.GetComponent<HeroManager>().BuffList, "AtkSpeedDown", 10);
    }
}
