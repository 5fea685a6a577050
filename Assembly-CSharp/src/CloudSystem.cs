/*
 * Forwards cloud save and load requests to the ParseInitializer on the object named
 * ParseInitializeBehaviour.
 */
using UnityEngine;
using Parse;

public class CloudSystem : MonoBehaviour
{
    public void CloudSave()
    {
      GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().CloudSaveMethod();
    }

    public void CloudLoad()
    {
        GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().CloudLoadMethod();
    }
}
