/*
 * Drives a snake that attacks or casts by weighted roll. A finished cast fires a missile effect at
 * the hero and then poisons them, unless the hero is defending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnakeAI : MonsterAI
{
    public int AttackNum;

    public override void RandomAction()
    {
        float atkpre = Unit.AttackPreferency;
        float dfpre = Unit.DefencePreferency;
        // The extra 0.3 is the casting slice. With weights 8 and 1, rolls from 9 to 9.3 cast.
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
            StartCoroutine(Casting(2.5f));
        }
    }

    public override IEnumerator Casting(float time)
    {
        CharacterObject.GetComponent<Animator>().Play("Cast");
        State = ActionState.Casting;
        yield return new WaitForSeconds(time);
        // Yields the missile effect between this object's model and the hero's model, so the
        // poison is applied after it is shown.
        yield return gameObject.GetComponent<EffectSystem>().MissileShow(CharacterObject, gameObject.GetComponent<HeroManager>().CharacterObject, Color.magenta);
        SpitPoison();
        State = ActionState.Idle;
        CharacterObject.GetComponent<Animator>().Play("Idle");

    }

    public void SpitPoison()
    {
        // The hero's state is checked when the missile lands, so defending at that moment avoids
        // Toxin 8.
        if(gameObject.GetComponent<HeroManager>().State != ActionState.Defence)
        gameObject.GetComponent<BuffSystem>().GiveBuff(gameObject.GetComponent<HeroManager>().BuffList,"Toxin",8);
    }

}
