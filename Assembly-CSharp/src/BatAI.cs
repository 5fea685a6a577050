/*
 * Picks a bat's next move by a weighted roll between attack and defence. It can also raise its hit
 * points by its own attack damage.
 */
using UnityEngine;

public class BatAI : MonsterAI
{
    public override void RandomAction()
    {
        float atkpre = Unit.AttackPreferency;
        float dfpre = Unit.DefencePreferency;
        // With AttackPreferency 8 and DefencePreferency 1, the roll lies in [0, 9], and a value
        // below 8 starts an attack.
        float RandomValue = Random.Range(0.0f, atkpre + dfpre);
        if (RandomValue < atkpre)
        {
            StartCoroutine(Attack());
        }
        else if (RandomValue < atkpre + dfpre)
        { 
          
        }
    }
    public void SelfHealing()
    {
        int IncreaseHp = Unit.AttackDamage;
        Unit.NowHp += IncreaseHp;
    }

}
