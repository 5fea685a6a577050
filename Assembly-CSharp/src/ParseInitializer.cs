/*
 * Connects the game to a Parse backend and runs every server exchange as a Unity coroutine. It
 * covers nickname login and registration, PVP opponent matching, uploading the player's record,
 * PVP and level rankings, the gift list, and a whole-profile cloud save and load. Each coroutine
 * starts a Parse query whose ContinueWith callback stores the result in captured locals and sets
 * IsLoading, while the coroutine polls that flag every 0.1 seconds and only then touches Unity
 * objects. Battle records live in "LRHeroUserBattleData" and full profile snapshots in
 * "LRHeroCloud", both looked up by this device's unique identifier. Player state is read from and
 * written to UserManager on the "System" GameObject, and item templates come from DataLoader on
 * "Loader".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Parse;
using System.Linq;
using System.Threading.Tasks;
using JsonFx.Json;
public class ParseInitializer : MonoBehaviour
{
	/// <summary>
	/// Opponent for the next PVP fight, filled by PVPMatchCo: either a JSON round-trip copy of the
	/// player or a LocalData built from a remote record's fields.
	/// </summary>
	public LocalData EnemyData;

	/// <summary>
	/// Number of records with a strictly higher PVPScore than the player's, so 0 means first place;
	/// only GetPVPranking sets it.
	/// </summary>
	public int MyRankingNum;
	/// <summary>
	/// Up to six records with the highest PVPScore, replaced after each GetPVPranking run that
	/// finds the player's own record.
	/// </summary>
	public List<ParseObject> PVPranking = new List<ParseObject> ();
	/// <summary>
	/// Starts as an unsaved empty object and is replaced by the player's own record only after
	/// GetPVPranking finds it.
	/// </summary>
	public ParseObject MyDataPVP = new ParseObject("LRHeroUserBattleData");


	private void Start()
	{
		// Keeps this component alive across the SceneManager.LoadScene calls below, so its
		// coroutines and fields survive scene changes.
		DontDestroyOnLoad(gameObject);
		// Every query in this class depends on this one-time client setup, so Start must have run
		// before any public method here is called.
		ParseClient.Initialize(new ParseClient.Configuration
		{
			ApplicationId = "YOUR_PARSE_APP_ID",
			WindowsKey = string.Empty,
			Server = "https://parse-server.example/parse/",
		});

	}

    /// <summary>
    /// Entry point for the login input; all the work happens in the coroutine so the network waits
    /// do not block a frame.
    /// </summary>
    public void NickNameCheck(string NickName)
    {
        StartCoroutine(NickNameCoroutine(NickName));
    }
    /// <summary>
    /// Decides between four outcomes from two lookups. If the name belongs to another device, the
    /// user is asked for a new one. If the name belongs to this device, the user logs in. If the
    /// name is unused but this device already has a record, the local name is replaced with that
    /// record's name. Otherwise a new record is created. An empty nickname with no match goes back
    /// to Title.
    /// </summary>
    IEnumerator NickNameCoroutine(string NickName)
    {
        // Stays empty when the name lookup faults, which is the "no record with this name" path;
        // it is only read after IsLoading flips.
        string NowStatus = string.Empty;
        // Shared with every callback below and reset to false before each reuse, so each wait loop
        // waits on its own request.
        bool IsLoading = false;
		Debug.Log("버튼 눌");

		// Replaced by the found record in the callback; it is read only in the AlreadyHaveAccount
		// branch, where that replacement has happened.
		ParseObject Dummy = new ParseObject("LRHeroUserBattleData");
		string LocalName = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name;
		string DeviceID = SystemInfo.deviceUniqueIdentifier;

		Task BattleData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("Name", NickName)
			.FirstAsync()
			.ContinueWith(t =>
			{
				// A faulted or cancelled lookup leaves NowStatus empty, which routes the flow to
				// the device check further down.
				if (t.IsFaulted || t.IsCanceled)
				{
					//계정을 찾지 못함
					IsLoading = true;

				}
				else if (t.IsCompleted)
				{
					ParseObject obj = t.Result;
					Dummy = obj;
					// The stored DeviceID decides ownership: the same device means login, and a
					// different one means the nickname is taken.
					if(obj.Get<string>("DeviceID") == DeviceID)
					{
						// 동일 기기
						NowStatus = "AlreadyHaveAccount";
					}
					else
					{
						// 다른기기
						NowStatus = "NickNameSameWithOther";
					}
					IsLoading = true;
				}
			});
		Debug.Log("첫통신");
		// The callback may run off the main thread, so Unity calls wait here until the coroutine
		// sees the flag on the main thread.
		while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }
        // Reset so the second wait loop in the unused-name branch does not pass straight through
        // on the first request's flag.
        IsLoading = false;



        if (NowStatus == "NickNameSameWithOther")
        {
			Debug.Log("같은게 있으니 다시 입력해라");
            // Shows the duplicate-nickname message and re-enables the input button so the user can
            // submit another name.
            GameObject.Find("System").gameObject.GetComponent<LoginSystem>().ShowText_GuideInput("중복되는 닉네임이 있으니 다른 것으로 다시 입력해주세요.");
            GameObject.Find("System").gameObject.GetComponent<LoginSystem>().InputButton.SetActive(true);
        }
        else if(NowStatus == "AlreadyHaveAccount")
        {
			Debug.Log("접속되었습니다.");

			// A banned record only shows the ban message on both guide texts and stops here,
			// without saving or changing scenes.
			if (Dummy.Get<bool>("IsBanned"))
			{
				Debug.Log("밴당한 유저입니다.");
				GameObject.Find("System").gameObject.GetComponent<LoginSystem>().ShowText_GuideConnect("불법적 이용으로 밴당한 기기입니다. 자세한 사항은 운영진에게 문의하세요.");
				GameObject.Find("System").gameObject.GetComponent<LoginSystem>().ShowText_GuideInput("불법적 이용으로 밴당한 기기입니다. 자세한 사항은 운영진에게 문의하세요.");
			}
			else
			{
				// A null Weapon, or one with an empty Key, is treated as a missing profile and
				// resets the whole starter kit and Stat, not just the weapon. Of the kit, only
				// Weapon and Shield are marked equipped.
				if (GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon == null)
				{
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodSword").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodenShield").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Gak").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Guntlet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Suit").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Helmet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat = new CharacterStat();
				}
				else if (string.IsNullOrEmpty(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.Key))
				{
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodSword").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodenShield").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Gak").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Guntlet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Suit").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Helmet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat = new CharacterStat();
				}

				// The same full reset is keyed on Head. For example, a profile with a valid weapon
				// but a null Head still has its weapon, shield and Stat replaced here.
				if (GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head == null)
				{
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodSword").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodenShield").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Gak").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Guntlet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Suit").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Helmet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat = new CharacterStat();
				}
				else if (string.IsNullOrEmpty(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head.Key))
				{
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodSword").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodenShield").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = true;
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Gak").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Guntlet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Suit").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Helmet").Clone();
					GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat = new CharacterStat();
				}

				// The typed nickname overwrites the local name before saving, so local data
				// matches the server record that was just matched.
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name = NickName;
				GameObject.Find("System").gameObject.GetComponent<UserManager>().Save_Data();
				
				
				// The tutorialed flag picks the scene: players who finished the tutorial go to the
				// lobby, and everyone else goes to the tutorial.
				if (GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.tutorialed)
				{
					SceneManager.LoadScene("LobbyLhamed");
				}
				else
				{
					SceneManager.LoadScene("Tutorial");
				}
			}
		}
		else if(NickName != string.Empty )
        {
			// Reached only when no record has this nickname; the device lookup below decides
			// between a new account and an existing one under another name.
			Debug.Log(" 독특한 닉네임a ");
            //자신이 같은 디바이스 쓴적이 있는지 확인해야함.
            string UserNameTemp = string.Empty;


            // Checks whether this device already owns a record, whatever its name, so one device
            // does not register a second account.
            Task SameDeviceData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    NowStatus = "NewUser";
                    IsLoading = true;
					Debug.Log("같은 기기를 찾지 못했습니다.");
				}
                else if (t.IsCompleted)
                {
                    ParseObject obj = t.Result;
                    NowStatus = "AlreadyHaveOne";
                    // Saved for the else branch, where the local profile takes the existing
                    // record's name instead of the typed one.
                    UserNameTemp = t.Result.Get<string>("Name");
                    IsLoading = true;
					Debug.Log(" 같은 기기를 찾았습니다. ");

					// A result without data counts as no record, giving the same NewUser outcome
					// as a faulted lookup.
					if (!t.Result.IsDataAvailable)
					{
						NowStatus = "NewUser";
						IsLoading = true;
						Debug.Log("같은 기기를 찾지 못했습니다.");
					}
					IsLoading = true;

				}
            });
			while (!IsLoading)
			{
				yield return new WaitForSeconds(.1f);
			}
			Debug.Log(" 위는 잘끝났습니.  ");
			IsLoading = false;
			// Any status other than NewUser means this device already has an account.
			if (NowStatus == "NewUser")
            {
				Debug.Log("새 유저로 판단됩니.  ");
				// Only identity, ban flag, Lv 0 and PVPScore 0 are uploaded here. Stat and
				// equipment reach the server later through SaveUserInfo or PVPMatchCo.
				ParseObject Account = new ParseObject("LRHeroUserBattleData");
                Account["Name"] = NickName;
                Account["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
				Account["IsBanned"] = false;
				Account["Lv"] = 0;
				Account["PVPScore"] = 0;

				// Both branches set the flag, so a failed save still continues to the local setup
				// and scene change.
				Account.SaveAsync().ContinueWith( t =>
					{
					if(t.IsCompleted)
					{
						IsLoading = true;
					}
					else
					{
							Debug.Log("저장실!");
                            IsLoading = true;

					}
				});

				Debug.Log("계정이 생성 되었습니다.");
				// Local setup waits until the save has settled, whatever its result.
				while (!IsLoading)
				{
					yield return new WaitForSeconds(.1f);
				}
                // Initiate runs before the assignments below, so the saved profile ends up holding
                // the starter kit and the typed name.
                GameObject.Find("System").gameObject.GetComponent<UserManager>().Initiate();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name = NickName;
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodSword").Clone();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Broken_WoodenShield").Clone();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Gak").Clone();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Guntlet").Clone();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Suit").Clone();
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head = GameObject.Find("Loader").gameObject.GetComponent<DataLoader>().GetItemData("Iron_Helmet").Clone();

				// As in the login repair, only Weapon and Shield are marked equipped; the other
				// starter pieces are assigned unequipped.
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon.IsEquipped = true;
				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield.IsEquipped = true;

				GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat = new CharacterStat();
				// Save_Data runs only after every field is set, so the stored profile is complete.
				GameObject.Find("System").gameObject.GetComponent<UserManager>().Save_Data();


				if (GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.tutorialed)
				{
					SceneManager.LoadScene("LobbyLhamed");
				}
				else
				{
					SceneManager.LoadScene("Tutorial");
				}
			}
            else
            {
                // For example, typing "B" on a device already registered as "A" stores "A" locally
                // and returns to Title, leaving no record named "B".
                GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name = UserNameTemp;
                GameObject.Find("System").gameObject.GetComponent<UserManager>().Save_Data();


                SceneManager.LoadScene("Title");


            }




        }
        else
        {
			// An empty nickname that matched no record returns to Title without any server write.
			SceneManager.LoadScene("Title");
        }

    }



    /// <summary>
    /// First refreshes the player's own record and hands it to PVPSystem. It then fetches up to ten
    /// other devices' records within 30 levels and picks one at random as EnemyData. When none is
    /// found, the player fights a mirror copy of themselves.
    /// </summary>
    IEnumerator PVPMatchCo()
    {
        // Set when the player's own record cannot be fetched; the refresh is skipped, but matching
        // still runs.
        bool SaveFault = false;

        bool IsLoading = false;


        Debug.Log("pvp buttons clickcs...");



        ParseObject parseTemp = new ParseObject("LRHeroUserBattleData");

        //우선 자신 정보를 최신화하자 .

        Task myData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    parseTemp = t.Result;
                    IsLoading = true;
                }
                else
                {
                    IsLoading = true;
                    SaveFault = true;
                }
            });


        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        if (!SaveFault)
        {

            // Only Name, DeviceID, Stat, Weapon, Shield and Lv are refreshed here; Head, Armor,
            // Hand, Shoes and currency are written only by SaveUserInfo.
            parseTemp["Name"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name;
            parseTemp["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
            // Items and stats are stored as JsonUtility strings, which PVPMatchCo parses back with
            // FromJson when this record is picked as an opponent.
            parseTemp["Stat"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat);
            parseTemp["Weapon"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon);
            parseTemp["Shield"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield);
            parseTemp["Lv"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Lv;
            // PVPScore is set only when the key is missing, so an existing score is never reset by
            // a match.
            if (!parseTemp.ContainsKey("PVPScore"))
            {
                parseTemp["PVPScore"] = 0;
            }

            // The save is not awaited; PVPSystem receives the modified object right away, whether
            // or not the upload succeeds.
            parseTemp.SaveAsync();
            GameObject.Find("System").gameObject.GetComponent<PVPSystem>().HeroParseData = parseTemp;
        }



        //========여기 위까지는 자신의 정보 최신화=====에 성공


        IsLoading = false;


        List<ParseObject> parseListTemp = new List<ParseObject>();

        string NowStatus = string.Empty;

        // Excludes this device and keeps levels within 30 of the player's. For example, Lv 40
        // searches 10 to 70, and Lv 5 searches -25 to 35. With no ordering given, the server
        // decides which ten are returned.
        Task SameDeviceData = ParseObject.GetQuery("LRHeroUserBattleData").WhereNotEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier).WhereGreaterThanOrEqualTo("Lv", GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Lv - 30).WhereLessThanOrEqualTo("Lv", GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Lv + 30).Limit(10)
            .FindAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    Debug.Log("pvp faluted...");

                    // A failed query is treated like an empty result and leads to the mirror
                    // opponent.
                    NowStatus = "NoOneFound";

                    IsLoading = true;

                }
                else if (t.IsCompleted)
                {
                    Debug.Log("pvp success...");
                    IEnumerable<ParseObject> task = t.Result;

                    foreach (ParseObject ob in task)
                    {
                        parseListTemp.Add(ob);
                    }


                    // No one within the level range is the same as no one found.
                    NowStatus = parseListTemp.Count > 0 ? "TenFound" : "NoOneFound";


                    IsLoading = true;

                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }
        IsLoading = false;

        if (NowStatus == "NoOneFound")
        {
            // A copy of the player, so naming the mirror leaves the player's own name alone.
            EnemyData = JsonUtility.FromJson<LocalData>(JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info));
            EnemyData.Name = "거울의 적";


        }
        else if (NowStatus == "TenFound")
        {
            Debug.Log("ten found!");
            Debug.Log("enemy num :" + parseListTemp.Count);
            // The integer overload of Random.Range excludes its upper bound. For example, three
            // candidates give an index of 0, 1 or 2.
            int PVPEnemy = Random.Range(0, parseListTemp.Count);
            Debug.Log(parseListTemp[PVPEnemy].Get<string>("Name"));

            EnemyData = new LocalData();
            EnemyData.Name = parseListTemp[PVPEnemy].Get<string>("Name");
            EnemyData.Lv = parseListTemp[PVPEnemy].Get<int>("Lv");
            // Each field is parsed from the JSON string written by SaveUserInfo or PVPMatchCo.
            EnemyData.Stat = JsonUtility.FromJson<CharacterStat>(parseListTemp[PVPEnemy].Get<string>("Stat"));
            EnemyData.Weapon = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Weapon"));
            EnemyData.Shield = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Shield"));
            EnemyData.Head = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Head"));
            EnemyData.Hand = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Hand"));
            EnemyData.Armor = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Armor"));
            EnemyData.Shoes = JsonUtility.FromJson<Item>(parseListTemp[PVPEnemy].Get<string>("Shoes"));
            // Gives an opponent without a score a PVPScore of 0 and uploads it, so later score
            // updates have a value to work from.
            if (!parseListTemp[PVPEnemy].ContainsKey("PVPScore"))
            {
                parseListTemp[PVPEnemy]["PVPScore"] = 0;
                parseListTemp[PVPEnemy].SaveAsync();
            }
            // PVPSystem gets the live Parse object, so changes it makes apply to the opponent's
            // server record.
            GameObject.Find("System").gameObject.GetComponent<PVPSystem>().EnemyParseData = parseListTemp[PVPEnemy];
        }
    }


	/// <summary>
	/// Entry point for the PVP button; the result appears in EnemyData and on PVPSystem once the
	/// coroutine finishes.
	/// </summary>
	public void PVPMatch()
	{
		StartCoroutine(PVPMatchCo());
	}

	public void SaveUserMthod()
	{
		// Stops every coroutine on this component, including any match, ranking or gift load in
		// progress, before the save starts.
		StopAllCoroutines();
		StartCoroutine(SaveUserInfo());
	}

	/// <summary>
	/// Uploads the full battle record, including all six equipment slots and currencies, to the
	/// record already tied to this device. When that record cannot be fetched, nothing is written
	/// and no record is created.
	/// </summary>
	IEnumerator SaveUserInfo()
    {
        ParseObject parseTemp = new ParseObject("LRHeroUserBattleData");
        bool IsLoading = false;
        bool SaveFault = false;

        //우선 자신 정보를 최신화하자 .

        Task myData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    parseTemp = t.Result;
                    IsLoading = true;
                }
                else
                {
                    IsLoading = true;
                    SaveFault = true;
                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        if (!SaveFault)
        {
            parseTemp["Name"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name;
            parseTemp["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
            parseTemp["Stat"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Stat);
            parseTemp["Weapon"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Weapon);
            parseTemp["Shield"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shield);
            parseTemp["Lv"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Lv;
            parseTemp["Ruby"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Ruby;
            parseTemp["Gem"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Gem;
            // The local Money value is stored under the server key "Gold".
            parseTemp["Gold"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Money;
            parseTemp["Head"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Head);
            parseTemp["Armor"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Armor);
            parseTemp["Hand"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Hand);
            parseTemp["Shoes"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Shoes);
            // As in PVPMatchCo, a missing PVPScore is set to 0 and an existing one is kept.
            if (!parseTemp.ContainsKey("PVPScore"))
            {
                parseTemp["PVPScore"] = 0;
            }


            // Fire-and-forget save: the coroutine ends without checking whether the upload
            // succeeded.
            parseTemp.SaveAsync();

        }
    }

    /// <summary>
    /// Entry point for the PVP ranking view; results reach RankingSystem and the public fields once
    /// the coroutine finishes.
    /// </summary>
    public void GetPVPrankging()
    {
        StartCoroutine(GetPVPranking());

    }

    /// <summary>
    /// Runs three queries in order: the top six by PVPScore, the player's own record, and a count
    /// of records with a strictly higher score. The rank is that count, so ties share it. For
    /// example, with scores 50, 40, 40 and 30, both players on 40 get 1.
    /// </summary>
    IEnumerator GetPVPranking()
    {
        List<ParseObject> parseListTemp = new List<ParseObject>();
        bool IsLoading = false;

        Task SameDeviceData = ParseObject.GetQuery("LRHeroUserBattleData").OrderByDescending("PVPScore").Limit(6)
            .FindAsync()
            .ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    IEnumerable<ParseObject> task = t.Result;

                    foreach (ParseObject ob in task)
                    {
                        parseListTemp.Add(ob);
                    }


                    IsLoading = true;

                }
                else
                {
                    IsLoading = true;

                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }


        IsLoading = false;

        // The top-six names are only written to the log here; the list itself is passed on
        // unchanged.
        foreach(ParseObject ob in parseListTemp)
        {
            Debug.Log(ob.Get<string>("Name"));
        }


        // Stays an empty object when the lookup fails, and the IsDataAvailable check below then
        // ends the coroutine before any UI or field changes.
        ParseObject parseData = new ParseObject("LRHeroUserBattleData");

            Task MYBattleData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
                .FirstAsync()
                .ContinueWith(t =>
                {
                    if (!t.IsFaulted && !t.IsCanceled)
                    {
                    //값 리턴
                    parseData = t.Result;
                        IsLoading = true;
                    }
                    else
                    {
                        IsLoading = true;

                    }
                });
            while (!IsLoading)
            {
                yield return new WaitForSeconds(.1f);
            }


            IsLoading = false;

            // Without the player's own record there is no rank to show.
            if (!parseData.IsDataAvailable)
                yield break;


        int Num = 0;
        // The count compares against the player's own score; if the count query fails, Num stays
        // 0.
        Task myNumRanking = ParseObject.GetQuery("LRHeroUserBattleData").WhereGreaterThan("PVPScore", parseData.Get<int>("PVPScore"))
            .CountAsync()
            .ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    Num = t.Result;


                    IsLoading = true;

                }
                else
                {
                    IsLoading = true;

                }
            });



        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        // The UI is updated before the public fields are overwritten, and both get the same three
        // values.
        GameObject.Find("System").gameObject.GetComponent<RankingSystem>().SetPVPRankUI(parseListTemp, Num,parseData);
        PVPranking = parseListTemp;
        MyDataPVP = parseData;
        MyRankingNum = Num;


        }

    /// <summary>
    /// Entry point for the level ranking view; unlike the PVP ranking, its results go only to
    /// RankingSystem.
    /// </summary>
    public void GetLVRanking()
    {
        StartCoroutine(GetLVranking());
    }
    /// <summary>
    /// Uses the same three-step pattern as GetPVPranking, keyed on Lv. The local Task named
    /// MyRankingNum hides the field of that name, so this coroutine never changes the field.
    /// </summary>
    IEnumerator GetLVranking()
    {
        List<ParseObject> parseListTemp = new List<ParseObject>();
        bool IsLoading = false;

        Task SameDeviceData = ParseObject.GetQuery("LRHeroUserBattleData").OrderByDescending("Lv").Limit(6)
            .FindAsync()
            .ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    IEnumerable<ParseObject> task = t.Result;

                    foreach (ParseObject ob in task)
                    {
                        parseListTemp.Add(ob);
                    }


                    IsLoading = true;

                }
                else
                {
                    IsLoading = true;

                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }


        IsLoading = false;


        foreach (ParseObject ob in parseListTemp)
        {
            Debug.Log(ob.Get<string>("Name"));
        }





        ParseObject parseData = new ParseObject("LRHeroUserBattleData");

        Task MYBattleData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    //값 리턴
                    parseData = t.Result;
                    IsLoading = true;
                }
                else
                {
                    IsLoading = true;

                }
            });




        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        IsLoading = false;

        // Without the player's own record there is no rank to show.
        if (!parseData.IsDataAvailable)
            yield break;

        int Num = 0;
        // Counts records with a strictly higher Lv, so players on the same level share a rank; Num
        // stays 0 if the count fails.
        Task MyRankingNum = ParseObject.GetQuery("LRHeroUserBattleData").WhereGreaterThan("Lv", parseData.Get<int>("Lv"))
            .CountAsync()
            .ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    Num = t.Result;


                    IsLoading = true;

                }
                else
                {
                    IsLoading = true;

                }
            });



        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }
        GameObject.Find("System").gameObject.GetComponent<RankingSystem>().SetLvRankUI(parseListTemp, Num, parseData);
    }

    /// <summary>
    /// Entry point that fills GiftSystem from the server once the coroutine finishes.
    /// </summary>
    public void LoadGift()
    {
        StartCoroutine(LoadGiftList());
    }

    /// <summary>
    /// Reads the "Gifts" JSON string from this device's battle record into GiftSystem.GiftList and
    /// marks the data as loaded.
    /// </summary>
    IEnumerator LoadGiftList()
    {
        bool IsLoading = false;
        Debug.Log("Load Gift List.");
        ParseObject parseTemp = new ParseObject("LRHeroUserBattleData");

        Task myData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    parseTemp = t.Result;
                    IsLoading = true;
                }
                else
                {
                    IsLoading = true;
                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        // When the lookup fails, parseTemp is still the empty object created above, so this check
        // is false and GiftSystem is left untouched.
        if(parseTemp.ContainsKey("Gifts"))
        {
            string json = parseTemp.Get<string>("Gifts");
            // The JsonFx reader here matches the JsonWriter used in SaveGiftList, so the stored
            // format round-trips between the two.
            GameObject.Find("System").GetComponent<GiftSystem>().GiftList = JsonFx.Json.JsonReader.Deserialize<Item[]>(json).ToList();
            GameObject.Find("System").GetComponent<GiftSystem>().IsGotData = true;
        }
    }


    /// <summary>
    /// Entry point that writes GiftSystem's current list to the server.
    /// </summary>
    public void SaveGift()
    {
        StartCoroutine(SaveGiftList());
    }

    /// <summary>
    /// Serializes GiftSystem.GiftList with JsonFx and stores it as the record's "Gifts" string,
    /// without awaiting the save.
    /// </summary>
    IEnumerator SaveGiftList()
    {
        bool IsLoading = false;
        Debug.Log("Save Gift list...");

        ParseObject parseTemp = new ParseObject("LRHeroUserBattleData");

        Task myData = ParseObject.GetQuery("LRHeroUserBattleData").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    parseTemp = t.Result;
                    IsLoading = true;
                }
                else
                {
                    IsLoading = true;
                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        // Writes only after a successful load, so a list that was never fetched cannot overwrite
        // the gifts stored on the server.
        if (GameObject.Find("System").GetComponent<GiftSystem>().IsGotData)
        {
            string gift = JsonWriter.Serialize(GameObject.Find("System").GetComponent<GiftSystem>().GiftList.ToArray());
            parseTemp["Gifts"] = gift;
            parseTemp.SaveAsync();
        }
    }

    #region cloud


    /// <summary>
    /// Entry point for uploading the whole local profile to the cloud class.
    /// </summary>
    public void CloudSaveMethod()
    {
        StartCoroutine(CloudSave());
    }

    /// <summary>
    /// Looks up this device's "LRHeroCloud" record. If none exists, a new record is created with
    /// name, device and snapshot; otherwise only its "Cloud" snapshot is replaced.
    /// </summary>
    IEnumerator CloudSave()
    {
        ParseObject parseTemp = new ParseObject("LRHeroCloud");
        bool IsLoading = false;
        bool SaveFault = false;
        bool IsNewUser = false;

        //우선 자신 정보를 최신화하자 .

        Task myData = ParseObject.GetQuery("LRHeroCloud").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                // A faulted or cancelled lookup is treated as no cloud record, so a new record is
                // created.
                if (t.IsFaulted || t.IsCanceled)
                {
                    IsLoading = true;
                    IsNewUser = true;

                }
                else if (t.IsCompleted)
                {
                    parseTemp = t.Result;
                    IsLoading = true;

                    if (!parseTemp.IsDataAvailable)
                    {
                        IsNewUser = true;
                    }
                }
            });
        Debug.Log(" 고비 넘었다");
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }

        Debug.Log("한 고비 넘었다");

        if (IsNewUser)
        {
            Debug.Log("새 유저입니다.");
            ParseObject parseTempt = new ParseObject("LRHeroCloud");
            parseTempt["Name"] = GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info.Name;
            parseTempt["DeviceID"] = SystemInfo.deviceUniqueIdentifier;
            // The entire P_info is stored as one JsonUtility string, which CloudLoad turns back
            // into LocalData.
            parseTempt["Cloud"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info);
            parseTempt.SaveAsync();
        }
        else if (!SaveFault)
        {
            Debug.Log("기존 유저입니다.");
            

            parseTemp["Cloud"] = JsonUtility.ToJson(GameObject.Find("System").gameObject.GetComponent<UserManager>().P_info);
            // An existing record keeps its stored Name; only the snapshot changes.
            parseTemp.SaveAsync();

        }
    }

    /// <summary>
    /// Entry point for restoring the local profile from the cloud snapshot.
    /// </summary>
    public void CloudLoadMethod()
    {
        StartCoroutine(CloudLoad());
    }

    /// <summary>
    /// Fetches this device's cloud record and, when one exists, replaces the whole local profile
    /// with its stored snapshot.
    /// </summary>
    IEnumerator CloudLoad()
    {
        ParseObject parseTemp = new ParseObject("LRHeroCloud");
        bool IsLoading = false;
        bool IsNewUser = false;

        Task myData = ParseObject.GetQuery("LRHeroCloud").WhereEqualTo("DeviceID", SystemInfo.deviceUniqueIdentifier)
            .FirstAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    IsLoading = true;
                    IsNewUser = true;

                }
                else if(t.IsCompleted)
                {
                    parseTemp = t.Result;
                    IsLoading = true;

                    if (!parseTemp.IsDataAvailable)
                    {
                        IsNewUser = true;
                    }
                }
            });
        while (!IsLoading)
        {
            yield return new WaitForSeconds(.1f);
        }


        // A device with no cloud record has nothing to load and keeps its player.
        if (!IsNewUser)
        {
            // The snapshot replaces P_info as a whole object rather than merging fields, so local
            // changes since the last CloudSave are lost.
            GameObject.Find("System").GetComponent<UserManager>().P_info = JsonUtility.FromJson<LocalData>(parseTemp.Get<string>("Cloud"));
        }
    }
    #endregion
}
