/*
 * Keeps the local player's battle profile on a Parse backend and picks a random online opponent
 * from it. Start initializes the client. OnlineStart then launches two coroutines: LogOn finds the
 * row for this device's ID and either creates it through OnSaveUserBattleData or overwrites it,
 * and GetEnemyBattleData fetches rows near the player's level from other devices into EnemyData.
 * Both coroutines read player data from a UserManager on the same GameObject. Each waits for a
 * flag that its task continuation sets, checking it every 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using System.Linq;

public class ParseConnecter : MonoBehaviour {

    public string EnemyDeviceID;
    public LocalData EnemyData;

	private void Start () {
        ParseClient.Configuration configuration = new ParseClient.Configuration
        {
            ApplicationId = "YOUR_APPLICATION_ID",
            WindowsKey = string.Empty,
            Server = "https://game-server.example/parse/"
        };
        ParseClient.Initialize(configuration);
    }

    /// <summary>
    /// The two coroutines run side by side with no ordering, so the enemy search may finish before
    /// this device's own row is saved or updated.
    /// </summary>
    public void OnlineStart()
    {
        StartCoroutine(LogOn());
        StartCoroutine(GetEnemyBattleData());
    }
    /// <summary>
    /// This always inserts a new row, storing Stat, Weapon and Shield as JSON text. The outcome is
    /// only logged, and a cancelled save logs nothing.
    /// </summary>
    public void OnSaveUserBattleData()
    {
        ParseObject BattleData = new ParseObject("LRHeroUserBattleData");
        BattleData["Name"] = this.gameObject.GetComponent<UserManager>().P_info.Name;
        BattleData["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
        BattleData["Stat"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Stat);
        BattleData["Weapon"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Weapon);
        BattleData["Shield"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Shield);
        BattleData["Lv"] = this.gameObject.GetComponent<UserManager>().P_info.Lv;
        BattleData.SaveAsync().ContinueWith(t =>
        {
            if (!t.IsFaulted && !t.IsCanceled)
            {
                Debug.Log("성공");
            }
            else if (t.IsFaulted)
            {
                Debug.Log("실패");

            }
        }
        );

    }

    IEnumerator LogOn()
    {
        ParseObject Result = new ParseObject(string.Empty);
        string DeviceID = SystemInfo.deviceUniqueIdentifier;
        bool IsLoadded = false;
        var BattleData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", DeviceID).FirstAsync().
        ContinueWith(t =>
        {
            // When the query faults, Result becomes null. The placeholder object created above is
            // always replaced once the continuation runs.
            var temp = t.IsFaulted ? null : t.Result;
            Result = temp;
            IsLoadded = true;
        }
        );
        // Waiting in 0.1 s steps keeps the frame loop running while the query completes.
        while (!IsLoadded)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // With no row, or a row whose DeviceID is empty, a new row is created. Otherwise the
        // existing row is overwritten with the current profile and saved without waiting for the
        // result.
        if (Result == null || string.IsNullOrEmpty(Result.Get<string>("DeviceID")))
        {
            OnSaveUserBattleData();
        }
        else
        {
            Result["Name"] = this.gameObject.GetComponent<UserManager>().P_info.Name;
            Result["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
            Result["Stat"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Stat);
            Result["Weapon"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Weapon);
            Result["Shield"] = JsonUtility.ToJson(this.gameObject.GetComponent<UserManager>().P_info.Shield);
            Result["Lv"] = this.gameObject.GetComponent<UserManager>().P_info.Lv;
            Result.SaveAsync();

        }

    }
    public IEnumerator GetEnemyBattleData()
    {
        bool isLoadded = false;
        // Both level bounds are exclusive, so a level-30 player matches levels 11 to 49. At most
        // 10 rows come back, and this device's own row is never among them.
        var BattleData = ParseObject.GetQuery("LRHeroUserBattleData")
            .WhereGreaterThan("Lv", this.gameObject.GetComponent<UserManager>().P_info.Lv - 20)
            .WhereLessThan("Lv", this.gameObject.GetComponent<UserManager>().P_info.Lv + 20)
            .WhereNotEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier).Limit(10);
        List<ParseObject> Results = new List<ParseObject>();
        BattleData.FindAsync().ContinueWith(t =>
        {
            // A failed query leaves Results empty, and no enemy is set below.
            if (!t.IsFaulted && !t.IsCanceled)
            {
                System.Collections.Generic.IEnumerable<ParseObject> TempResults = t.Result;
                foreach (var result in TempResults)
                {
                    Results.Add(result);
                }
            }
            isLoadded = true;
        });
        while (!isLoadded)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // Random.Range with int arguments excludes its upper bound, so with 3 results the index is
        // 0, 1 or 2. With 0 results it returns 0, which is why the empty check must come before
        // the list is indexed.
        int randomNumber = UnityEngine.Random.Range(0, Results.Count);
        Debug.Log("DD" + Results.Count);
        if (Results.Count == 0)
        {
            yield break;
        }
        ParseObject Data = Results[randomNumber];
        EnemyData.Lv = Data.Get<int>("Lv");
        EnemyData.Name = Data.Get<string>("Name");
        EnemyDeviceID = Data.Get<string>("DeviceID");
        // The save paths store Stat, Weapon and Shield as JSON text, so they are parsed back into
        // CharacterStat and Item here. EnemyData must already exist, because its fields are
        // written into rather than the object being replaced.
        EnemyData.Stat = JsonUtility.FromJson<CharacterStat>(Data.Get<string>("Stat"));
        EnemyData.Weapon = JsonUtility.FromJson<Item>(Data.Get<string>("Weapon"));
        EnemyData.Shield = JsonUtility.FromJson<Item>(Data.Get<string>("Shield"));

    }
}
