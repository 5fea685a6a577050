/*
 * Reads and writes the LRHeroRank ranking class through the Parse client. Start configures the
 * client, and GetHighestRank queries the seven highest BattlePoint rows, with ties ordered by Name
 * descending. The PushUserData coroutine saves this device's BattlePoint, making a record on first
 * use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class ParseRankinConnect : MonoBehaviour
{
    public void GetHighestRank()
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery("LRHeroRank")
          .OrderByDescending("BattlePoint")
          .ThenByDescending("Name")
          .Limit(7);
        
          query.FindAsync().ContinueWith(t=> {
            IEnumerable<ParseObject> ParseObject = t.Result;
        });
    }

    private void Start() {
        ParseClient.Initialize(new ParseClient.Configuration
        {
            ApplicationId = "YOUR_PARSE_APPLICATION_ID",
            WindowsKey = string.Empty,
            Server = "https://parse-server.example/parse/",
        });
    }

    public IEnumerator PushUserData() {
        bool IsLoading = false;
        ParseQuery<ParseObject> query = ParseObject.GetQuery("LRHeroRank")
                .WhereEqualTo("DeviceID",SystemInfo.deviceUniqueIdentifier);
        // This object has no DeviceID key, so if the lookup finds nothing, the create branch below
        // runs.
        ParseObject parseobj = new ParseObject(string.Empty);
        query.FirstAsync().ContinueWith(t => {
            // A device with no rank record yet faults here and gets a new record below.
            if (!t.IsFaulted && !t.IsCanceled)
                parseobj = t.Result;
            // The flag is set whether or not the lookup succeeded, so the polling loop below
            // always ends.
            IsLoading = true;
        });
        while(!IsLoading){
            yield return new WaitForSeconds(0.1f);
        }
       
        // A new record stores BattlePoint, Name and DeviceID, while an existing one only gets
        // BattlePoint updated, so a changed Name is not sent.
        if(!parseobj.ContainsKey("DeviceID") || string.IsNullOrEmpty(parseobj.Get<string>("DeviceID"))){
           ParseObject obj = new ParseObject("LRHeroRank");
        obj["BattlePoint"] = gameObject.GetComponent<UserManager>().P_info.BattlePoint;
        obj["Name"] = gameObject.GetComponent<UserManager>().P_info.Name;
        obj["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
        obj.SaveAsync();
        } else{
        parseobj["BattlePoint"] = gameObject.GetComponent<UserManager>().P_info.BattlePoint;
        parseobj.SaveAsync();
        }
        
    }
}
