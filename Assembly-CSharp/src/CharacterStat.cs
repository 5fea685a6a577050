/*
 * Turns five base attributes into derived combat values through fixed linear formulas, none of
 * them clamped.
 */
using System;

[Serializable]
public class CharacterStat
{
    public int Strength;
    public int Agility;
    public int Health;
    public int Shieldery;
    public int Potential;


    public int GetMaxHp()
    {

        // Health 10 gives 50 + 50 = 100.
        int maxhp = 50 + (Health * 5);


        return maxhp;
    }

    public int GetAtkDam()
    {
        
        int atkdam = 1 + (Strength);

        
        return atkdam;
    }

    public float GetDefenceRate()
    {
        // Shieldery 50 gives 0.1 + 0.15 = 0.25. GetArmorate uses the same slope without the 0.1
        // base, so the same Shieldery gives 0.15.
        float defRate = 0.1f + ((Shieldery)* 0.003f);


        return defRate;
    }

    public float GetArmorate()
    {
        float equiparmor = ((Shieldery) * 0.003f);

        
        return equiparmor;
    }

    public float GetCriDam()
    {
        float criDam = 1.50f + ((Strength) * 0.001f);


        return criDam;
    }

    public float GetCriRate()
    {
        // Agility 30 gives 0.05 + 0.15 = 0.20, and GetAtkSpeed gives 2 + 0.6 = 2.6 for the same
        // Agility.
        float criRate = 0.05f + ((Agility) *  0.005f);



        return criRate; 
    }
    
    public float GetAtkSpeed()
    {
        float atkspe = 2 + (0.02f * Agility);

        


        return atkspe;
    }

    public float GetDefSpeed()
    {
        float defspe = 2 + (0.02f * Shieldery);

        


        return defspe;

    }
}
