/*
 * Drives a poisonous bat that attacks by weighted roll, poisons on some attacks and can heal
 * itself by its attack damage.
 */
using UnityEngine;

public class PosionBatAI : MonsterAI
{
    public int AttackNum;

    public override void RandomAction()
    {
        float atkpre = Unit.AttackPreferency;
        float dfpre = Unit.DefencePreferency;
        float RandomValue = Random.Range(0.0f, atkpre + dfpre);
        if (RandomValue < atkpre)
        {
            StartCoroutine(Attack());
            AttackNum++;
            // The remainder is 1 for the 1st, 5th and 9th attacks, so the very first attack
            // already poisons.
            if (AttackNum % 4 == 1)
            {
                SpitPoison();
            }
        }
        else if (RandomValue < atkpre + dfpre)
        {

        }


    }
    public void SelfHealing()
    {
        int IncreaseHp = Unit.AttackDamage;
        // NowHp is raised by AttackDamage with no comparison to MaxHp.
        Unit.NowHp += IncreaseHp;
    }
    public void SpitPoison()
    {
        gameObject.GetComponent<BuffSystem>().GiveBuff(gameObject.GetComponent<HeroManager>().BuffList, "Toxin", 13);
    }
}
