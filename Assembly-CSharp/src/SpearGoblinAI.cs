/*
 * Drives a spear goblin that attacks by weighted roll and adds a piercing hit on every third
 * attack.
 */
using UnityEngine;

public class SpearGoblinAI : MonsterAI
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
            // On the 3rd, 6th and 9th attacks, AttackDamage is also dealt at once as magic damage
            // through the hero's SufferMagicDamage, alongside the normal swing.
            if(AttackNum % 3 == 0)
            {
                Penetatrtion();
            }

        }
        else if (RandomValue < atkpre + dfpre)
        {

        }


    }
    public void Penetatrtion()
    {
        gameObject.GetComponent<HeroManager>().SufferMagicDamage(Unit.AttackDamage);
    }
}
