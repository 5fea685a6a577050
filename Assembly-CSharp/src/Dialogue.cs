/*
 * Serializable record of one line of monster speech, keyed by monster and by action.
 */
using System;
using UnityEngine;
[Serializable]
public class Dialogue
{
    public string MonsterKey;
    public string ActionKey;
    public string Content;
}
