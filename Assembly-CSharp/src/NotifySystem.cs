/*
 * Pops a notice by instantiating NotifyPanelPrefab under the object named "Canvas" and writing the
 * text into its Window/Name child. Each call adds a new window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotifySystem : MonoBehaviour
{
    public GameObject NotifyPanelPrefab;
    public void ShowMessage(string text)
    {
        GameObject tempWindow = Instantiate(NotifyPanelPrefab, GameObject.Find("Canvas").transform);
        tempWindow.transform.Find("Window").transform.Find("Name").gameObject.GetComponent<Text>().text = text;
    }

    public void ShowMessage(List<string> productsKey)
    {
        string text = string.Empty;
        // Each name is followed by ", ", so the last one keeps a trailing comma; an empty list
        // leaves only the appended line.
        foreach (var productKey in productsKey)
        {
            string itemName = GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData(productKey).Name;
            text = text + itemName + ", ";
        }
        text = text + "\n 위 아이템들을 획득했습니다.";
        GameObject tempWindow = Instantiate(NotifyPanelPrefab, GameObject.Find("Canvas").transform);
        tempWindow.transform.Find("Window").transform.Find("Name").gameObject.GetComponent<Text>().text = text;
    }
}
