/*
 * Weighs a random roll against the unit's attack and defence preferences to choose an action;
 * every sixth attack it starts also calls Locking on itself.
 */
using UnityEngine;

public class EarthSnakeAI : MonsterAI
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
            // AttackNum rises before the check, so the 6th, 12th, 18th attack triggers Locking.
            if(AttackNum % 6 == 0)
            {
                Locking();
            }
        }
        else if (RandomValue < atkpre + dfpre)
        {

        }

    }
    public void Locking()
    {
        gameObject.GetComponent<BuffSystem>().GiveBuff(gameObject.GetComponent<HeroManager>().BuffList, "Sturned", 5);
    }
}
