/*
 * Drives a slime that attacks or idles by weighted roll and poisons the hero on every third
 * attack.
 */
using UnityEngine;

public class PoisonSlimeAI : MonsterAI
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
            // AttackNum is counted when an attack starts, so the 3rd, 6th and 9th attacks apply
            // Toxin 13 at once rather than on hit.
            if(AttackNum % 3 == 0)
            {
                SpitPoison();
            }

        }
        else if (RandomValue < atkpre + dfpre)
        {

        }
    }
    public void SpitPoison()
    {
        gameObject.GetComponent<BuffSystem>().GiveBuff(gameObject.GetComponent<HeroManager>().BuffList, "Toxin", 13);
    }
}
