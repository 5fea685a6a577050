/*
 * Declares a slime enemy that keeps MonsterAI's inherited behaviour without overriding anything.
 */
using UnityEngine;

public class SlimeAI : MonsterAI
{
}
