/*
 * Logs the assigned monsterUnit as JSON when OnClick is called.
 */
using UnityEngine;

public class TESTROOT : MonoBehaviour
{
    public MonsterUnit monsterUnit;

    public void OnClick()
    {
        Debug.Log(JsonUtility.ToJson(monsterUnit));
    }
}
