/*
 * Shows a speech bubble with a randomly chosen line for a monster key and action, taken from the
 * DataLoader on Loader, and hides it 2.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogueSystem : MonoBehaviour {
    public GameObject DialogueUI;
    // Use this for initialization
    void Start ()
    {
        DialogueUI.SetActive(false);
    }

    public void ShowDialogue(string MonsterKey, string Action)
    {
        List<Dialogue> DialList = GameObject.Find("Loader").GetComponent<DataLoader>().GetDialogueData(MonsterKey, Action);
        Debug.Log("dial" + DialList.Count);
        // With no lines for this monster and action, any bubble already showing stays until its
        // earlier timer.
        if (DialList.Count > 0)
        {
            // Stopping the pending hide first gives each new line its full 2.5 seconds, not the
            // earlier timer's remainder.
            StopCoroutine("ShutDownDialogue");
            DialogueUI.SetActive(true);
            // Integer Random.Range excludes its maximum, so num stays within the list.
            int num = Random.Range(0, DialList.Count);
            Debug.Log("well dial");
            DialogueUI.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Text>().text = DialList[num].Content;
            StartCoroutine("ShutDownDialogue", 2.5f);
        }
       

    }

    IEnumerator ShutDownDialogue(float time)
    {
        yield return new WaitForSeconds(time);
        DialogueUI.SetActive(false);
    }
}
