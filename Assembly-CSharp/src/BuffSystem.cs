/*
 * Applies timed buffs and debuffs to the hero and to the current monster. GiveBuff copies a buff
 * template from the DataLoader into a list, or lengthens the buff already there with the same key.
 * Every 3.5 seconds BuffLoop runs each buff in both lists once, counts down its TickAmount and
 * drops it at zero. Each run either multiplies a stat or sets a state, and a coroutine undoes it
 * 3.5 seconds later by dividing back or restoring the state. Damage buffs hurt on every tick and
 * are never undone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuffSystem : MonoBehaviour
{
    /// <summary>
    /// While true, ticks are skipped entirely and no buff loses TickAmount.
    /// </summary>
    public bool isBuffInActive;

    /// <summary>
    /// A repeated key adds to the duration only. An existing 2 ticks plus a new 3 gives 5 ticks,
    /// and the new copy's rate is discarded.
    /// </summary>
    public void GiveBuff(List<Buff> buffList,string Key,int tick)
    {
        var temp = GameObject.Find("Loader").GetComponent<DataLoader>().GetBuffData(Key).Clone();
        temp.TickAmount = tick;

        if (FindBuffByKeyInList(buffList, Key) != null)
        {
            Buff find = FindBuffByKeyInList(buffList, Key);
            find.TickAmount += temp.TickAmount;
        }
        else
        {
            buffList.Add(temp);
        }
    }

    /// <summary>
    /// Returns the first buff with a matching key, or null when none matches.
    /// </summary>
    private Buff FindBuffByKeyInList(List<Buff> buffList, string Key)
    {
        foreach (Buff item in buffList)
        {
            if(item.Key==Key)
            {
                return item;
            }
        }

        return null;
    }

    void Start()
    {
        StartCoroutine(BuffLoop());
    }

    /// <summary>
    /// Runs for as long as this component lives, one pass every 3.5 seconds.
    /// </summary>
    private IEnumerator BuffLoop()
    {
        while (true)
        {
            if (!isBuffInActive)
            {
                DoAllBuffEffect();
            }
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// Each buff fires before its count drops. A buff with TickAmount 3 therefore takes effect
    /// three times, over about 10.5 seconds.
    /// </summary>
    private void DoAllBuffEffect()
    {
        // Monster buffs are skipped until a monster has been made.
        if (gameObject.GetComponent<BattleSystem>().monsterAI != null)
        {
            for (int i = 0; i < gameObject.GetComponent<MonsterAI>().BuffList.Count; i++)
            {
                MobBuffEffect(gameObject.GetComponent<MonsterAI>().BuffList[i]);
                gameObject.GetComponent<MonsterAI>().BuffList[i].TickAmount--;

                if(gameObject.GetComponent<MonsterAI>().BuffList[i].TickAmount<=0)
                {
                    gameObject.GetComponent<MonsterAI>().BuffList.Remove(gameObject.GetComponent<MonsterAI>().BuffList[i]);
                    // Stepping i back keeps the element that shifts into slot i from being
                    // skipped.
                    i--;
                }
            }
        }

        for (int i = 0; i < gameObject.GetComponent<HeroManager>().BuffList.Count; i++)
        {
            HeroBuffEffect(gameObject.GetComponent<HeroManager>().BuffList[i]);
            gameObject.GetComponent<HeroManager>().BuffList[i].TickAmount--;

            if (gameObject.GetComponent<HeroManager>().BuffList[i].TickAmount <= 0)
            {
                gameObject.GetComponent<HeroManager>().BuffList.Remove(gameObject.GetComponent<HeroManager>().BuffList[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// Stat buffs multiply. AttackDamage 100 with ChanageRate 1.5 becomes 150, and
    /// HeroBuffEffectOff divides it back to 100. Damage deals MaxHp times the rate as magic damage,
    /// so 200 * 0.05 deals 10.
    /// </summary>
    private void HeroBuffEffect(Buff buff)
    {
        string ServeContent = buff.Content;
        HeroManager hero = gameObject.GetComponent<HeroManager>();
        float whatToChange = 0;

        switch (ServeContent)
        {
            case "Damage":
                whatToChange = hero.Unit.MaxHp * buff.ChanageRate;
                hero.SufferMagicDamage((int)whatToChange);
                break;
            case "Atk":
                whatToChange = hero.Unit.AttackDamage * buff.ChanageRate;
                hero.Unit.AttackDamage=(int)whatToChange;
                break;
            case "Arm":
                whatToChange = hero.Unit.ArmorRate * buff.ChanageRate;
                hero.Unit.ArmorRate = whatToChange;
                break;
            case "AtkSpeed":
                whatToChange = hero.Unit.AttackSpeed * buff.ChanageRate;
                hero.Unit.AttackSpeed = whatToChange;
                break;
            case "DefSpeed":
                whatToChange = hero.Unit.DefenceDleay * buff.ChanageRate;
                hero.Unit.DefenceDleay = whatToChange;
                break;
            case "Sturned":
                // A dead hero stays dead, so a stun can't let the lost battle be lost again.
                if (hero.State != ActionState.Die)
                    hero.State = ActionState.Sturend;
                break;
            case "Invincible":
                hero.isInvincible = true;
                break;
            // Counter clears invincibility both when applied and when undone.
            case "Counter":
                hero.isInvincible = false;
                break;
        }

        // An undo is scheduled for every tick, on the same 3.5-second interval that BuffLoop uses.
        StartCoroutine(HeroBuffEffectOff(buff));
    }
    
    /// <summary>
    /// Reverses one tick by dividing by the same rate, and returns a stun to Idle unless the hero
    /// died. Damage has nothing to reverse.
    /// </summary>
    private IEnumerator HeroBuffEffectOff(Buff buff)
    {
        yield return new WaitForSeconds(3.5f);
        string buffContent = buff.Content;
        HeroManager heroMgr = gameObject.GetComponent<HeroManager>();
        float Damage;

        switch (buffContent)
        {
            case "Damage":
                break;
            case "Atk":
                Damage = heroMgr.Unit.AttackDamage / buff.ChanageRate;
                heroMgr.Unit.AttackDamage = (int)Damage;
                break;
            case "Arm":
                Damage = heroMgr.Unit.ArmorRate / buff.ChanageRate;
                heroMgr.Unit.ArmorRate = Damage;
                break;
            case "AtkSpeed":
                Damage = heroMgr.Unit.AttackSpeed / buff.ChanageRate;
                heroMgr.Unit.AttackSpeed = Damage;
                break;
            case "DefSpeed":
                Damage = heroMgr.Unit.DefenceDleay / buff.ChanageRate;
                heroMgr.Unit.DefenceDleay = Damage;
                break;
            case "Sturned":
                if (heroMgr.State != ActionState.Die)
                    heroMgr.State = ActionState.Idle;
                break;
            case "Invincible":
                heroMgr.isInvincible = false;
                break;
            case "Counter":
                heroMgr.isInvincible = false;
                break;
            default:
                break;
        }
    }

    public void PlayBuffAnim(string key)
    {
    }

    /// <summary>
    /// Same effects as HeroBuffEffect, with an unconditional stun, applied to the monster that
    /// BattleSystem currently holds.
    /// </summary>
    private void MobBuffEffect(Buff buff)
    {
        string ServeContent = buff.Content;
        // Mob effects act on the monster that BattleSystem currently holds, and are undone on that
        // same monster.
        MonsterAI mob = gameObject.GetComponent<BattleSystem>().monsterAI;
        float whatToChange=0;

        PlayBuffAnim(buff.Key);

        switch (ServeContent)
        {
            case "Damage":
                whatToChange = mob.Unit.MaxHp * buff.ChanageRate;
                mob.SufferMagicDamage((int)whatToChange);
                break;
            case "Atk":
                whatToChange = mob.Unit.AttackDamage * buff.ChanageRate;
                mob.Unit.AttackDamage = (int)whatToChange;
                break;
            case "Arm":
                whatToChange = mob.Unit.ArmorRate * buff.ChanageRate;
                mob.Unit.ArmorRate = whatToChange;
                break;
            case "AtkSpeed":
                whatToChange = mob.Unit.AttackSpeed * buff.ChanageRate;
                mob.Unit.AttackSpeed = whatToChange;
                break;
            case "DefSpeed":
                whatToChange = mob.Unit.DefenceDleay * buff.ChanageRate;
                mob.Unit.DefenceDleay = whatToChange;
                break;
            case "Sturned":
                mob.State = ActionState.Sturend;
                break;
            case "Invincible":
                mob.isInvincible = true;
                break;
            case "Counter":
                mob.isInvincible = false;
                break;
        }

        StartCoroutine(MobBuffEffectOff(buff, mob));
    }

    /// <summary>
    /// The parameter named heroMgr holds the monster that received the buff.
    /// </summary>
    private IEnumerator MobBuffEffectOff(Buff buff, MonsterAI heroMgr)
    {
        yield return new WaitForSeconds(3.5f);
        // A monster that died in the meantime has nothing left to undo.
        if (heroMgr == null)
            yield break;
        string buffContent = buff.Content;
        float Damage;

        switch (buffContent)
        {
            case "Damage":
                break;
            case "Atk":
                Damage = heroMgr.Unit.AttackDamage / buff.ChanageRate;
                heroMgr.Unit.AttackDamage = (int)Damage;
                break;
            case "Arm":
                Damage = heroMgr.Unit.ArmorRate / buff.ChanageRate;
                heroMgr.Unit.ArmorRate = Damage;
                break;
            case "AtkSpeed":
                Damage = heroMgr.Unit.AttackSpeed / buff.ChanageRate;
                heroMgr.Unit.AttackSpeed = Damage;
                break;
            case "DefSpeed":
                Damage = heroMgr.Unit.DefenceDleay / buff.ChanageRate;
                heroMgr.Unit.DefenceDleay = Damage;
                break;
            case "Sturned":
                heroMgr.State = ActionState.Idle;
                break;
            case "Invincible":
                heroMgr.isInvincible = false;
                break;
            case "Counter":
                heroMgr.isInvincible = false;
                break;
            default:
                break;
        }
    }
}
