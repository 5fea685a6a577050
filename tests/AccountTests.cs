/*
 * Drives the account side of the game end to end through the Game harness: sign-up on the title
 * screen, reconnecting with a stored name, name clashes between devices, bans, the lobby rankings,
 * gifts, cloud save and load, and the online calls that write LRHeroUserBattleData, LRHeroCloud
 * and LRHeroRank rows. Each test builds its starting state with Game's chained helpers and fires
 * UI handlers by the "Class.Method" strings passed to Do. Because the stored results arrive later,
 * the test then polls with Until before reading the rows as JObjects. The tests index rows by the
 * order players signed up, so rows[0] is always the first player created.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignUpCreatesTheRecordGivesStarterGearAndLoadsTheTutorial()
        {
            var game = new Game().On("a");
            // Before any account exists, the title screen must offer the nickname input, and its
            // InputButton line in the screen dump proves that it does.
            Assert.Contains(game.Screen(), line => line.StartsWith("Panel_Account/InputButton"));

            // Creating the account finishes later, so Until polls for the Tutorial scene instead
            // of asserting right after the click.
            game.Type("LoginSystem.inputFild_NickName", "Alice");
            game.Do("LoginSystem.OnClickNicNameInput");
            game.Until(() => game.Scene == "Tutorial");

            // Exactly one battle-data row must exist, tied to this device's id and not banned.
            JObject row = Assert.Single(game.Rows("LRHeroUserBattleData"));
            Assert.Equal("Alice", (string)row["Name"]);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)row["DeviceID"]);
            Assert.False((bool)row["IsBanned"]);
            // The new hero must carry the starter set: the broken wooden sword, an equipped
            // shield, and iron pieces for the head, armor, hand and shoe slots.
            Assert.Equal("Alice", game.Hero.Name);
            Assert.Equal("Broken_WoodSword", game.Hero.Weapon.Key);
            Assert.True(game.Hero.Shield.IsEquipped);
            Assert.Equal(new[] { "Iron_Helmet", "Iron_Suit", "Iron_Guntlet", "Iron_Gak" },
                new[] { game.Hero.Head.Key, game.Hero.Armor.Key, game.Hero.Hand.Key, game.Hero.Shoes.Key });
        }

        [Fact]
        public void AnEmptyNicknameReloadsTitle()
        {
            var game = new Game().On("a");

            // No name is typed, so the field is still empty. The expected outcome is a second
            // "[scene] Title" line in the log, one from opening and one from the reload, with no
            // row written.
            game.Do("LoginSystem.OnClickNicNameInput");

            game.Until(() => game.Log.Count(line => line == "[scene] Title") == 2);
            Assert.Empty(game.Rows("LRHeroUserBattleData"));
        }

        [Fact]
        public void ConnectWithTheStoredNameGoesOnToTheLobbyOnceTheTutorialIsDone()
        {
            // tutorialed must be set and saved before reopening, because Connect is expected to go
            // to LobbyLhamed only once the tutorial is done.
            var game = new Game().SignUp("a", "Alice");
            game.Hero.tutorialed = true;
            game.Script<UserManager>().Save_Data();

            // Reopening on the same device must fill the name panel from the stored account.
            game.On("a");
            Assert.Contains("Panel_Name/NickName: Alice", game.Screen());
            game.Do("LoginSystem.OnClickConnect");

            game.Until(() => game.Scene == "LobbyLhamed");
            // Connecting with an existing account must not add a second row.
            Assert.Single(game.Rows("LRHeroUserBattleData"));
        }

        [Fact]
        public void ANameHeldByAnotherDeviceGetsTheGuideAndAnotherNameCanBeEntered()
        {
            // The name is signed up on device "a" and the game reopens on "b", so on this device
            // the name belongs to someone else.
            var game = new Game().SignUp("a", "Alice").On("b");
            LoginSystem login = game.Script<LoginSystem>();

            game.Type("LoginSystem.inputFild_NickName", "Alice");
            game.Do("LoginSystem.OnClickNicNameInput");
            // The guide text is matched only by its opening words. The input button must stay
            // active and the scene must stay Title, so that another name can be tried.
            game.Until(() => login.InputGuide.text.StartsWith("중복되는 닉네임"));
            Assert.True(login.InputButton.activeSelf);
            Assert.Equal("Title", game.Scene);

            game.Type("LoginSystem.inputFild_NickName", "Bob");
            game.Do("LoginSystem.OnClickNicNameInput");
            // The second name succeeds, and its row follows the first, giving the names in sign-up
            // order.
            game.Until(() => game.Scene == "Tutorial");
            Assert.Equal(new[] { "Alice", "Bob" }, game.Rows("LRHeroUserBattleData").Select(r => (string)r["Name"]));
        }

        [Fact]
        public void ABannedAccountGetsTheBanTextAndStaysAtTitle()
        {
            var game = new Game().SignUp("a", "Alice");
            // The stored flag is flipped directly in the row, so the next connect reads a banned
            // account.
            game.EditRows("LRHeroUserBattleData", rows => rows[0]["IsBanned"] = true);

            game.On("a");
            game.Do("LoginSystem.OnClickConnect");

            // After the ban text appears, a further second must pass with the scene still Title,
            // showing that no delayed scene load follows the ban.
            game.Until(() => game.Script<LoginSystem>().ConnectGuide.text.Contains("밴당한 기기"));
            game.Wait(1f);
            Assert.Equal("Title", game.Scene);
        }

        [Fact]
        public void ADeviceWithAnAccountTakesThatNameAndReloadsTitle()
        {
            // Counting the Title loads so far lets the wait below look for exactly one more,
            // however many the sign-up path produced.
            var game = new Game().SignUp("a", "Alice").On("a");
            int titles = game.Log.Count(line => line == "[scene] Title");

            // On a device that already has an account, a newly typed name is ignored: the hero
            // takes the stored name and no second row appears.
            game.Type("LoginSystem.inputFild_NickName", "Zed");
            game.Do("LoginSystem.OnClickNicNameInput");

            game.Until(() => game.Log.Count(line => line == "[scene] Title") == titles + 1);
            Assert.Equal("Alice", game.Hero.Name);
            Assert.Single(game.Rows("LRHeroUserBattleData"));
        }

        [Fact]
        public void TheLobbySavesBattleDataAndTheRankingsShowEachPlayersPlace()
        {
            // Bob is stored with score -1 and level 3, so the two rankings order the players
            // differently: Alice leads on PVP score (0 over -1) and Bob leads on level (3 over 0).
            var game = new Game().InLobby("b", "Bob");
            game.EditRows("LRHeroUserBattleData", rows => { rows[0]["PVPScore"] = -1; rows[0]["Lv"] = 3; });

            // Entering the lobby must save Alice's battle data. Her score starts at 0, Weapon is
            // stored as a JSON string of the item, and a Stat field is present.
            game.InLobby("a", "Alice");
            JObject alice = game.Rows("LRHeroUserBattleData").Single(r => (string)r["Name"] == "Alice");
            Assert.Equal(0, (int)alice["PVPScore"]);
            Assert.Equal("Broken_WoodSword", JObject.Parse((string)alice["Weapon"])["Key"]);
            Assert.NotNull(alice["Stat"]);

            // The PVP screen ranks by score, so index 0 holds Alice at 0 points and Lv.0, and
            // index 1 holds Bob at Lv.3. Filling it must not log an exception.
            game.Do("Lobby_UISystem.GoPvP");
            var screen = game.Screen();
            Assert.Contains("RankScore0: 0점", screen);
            Assert.Contains("RankLv0: Lv.0", screen);
            Assert.Contains("RankLv1: Lv.3", screen);
            Assert.Contains("MyLv_PVPonly: Lv.0", screen);
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));
            game.Do("PVPSystem.BackToLobby");
            // The lobby fetches the ranking lists later, so the test waits for PVPranking to fill
            // before opening the ranking panel.
            game.Until(() => game.Script<RankingSystem>().PVPranking.Count > 0);

            // In the PVP ranking Alice is first with 0 and Bob second with -1. The MyRanking text
            // is matched together with its trailing space.
            game.Do("Lobby_UISystem.ShowRanking");
            game.Do("RankingSystem.ShowPVPrank");
            screen = game.Screen();
            Assert.Contains("MyRanking: 1위 ", screen);
            Assert.Contains("MyName: Alice", screen);
            Assert.Contains("MyScore: 0점", screen);
            Assert.Contains("RankName0: Alice", screen);
            Assert.Contains("RankScore1: -1점", screen);

            // The level ranking reverses the order: Bob at Lv.3 leads and Alice comes second.
            game.Do("Lobby_UISystem.ShowLvRanking");
            game.Do("RankingSystem.ShowLvRank");
            screen = game.Screen();
            Assert.Contains("MyRanking: 2위 ", screen);
            Assert.Contains("MyScore: Lv.0", screen);
            Assert.Contains("RankName0: Bob", screen);
            Assert.Contains("RankScore0: Lv.3", screen);
        }

        [Fact]
        public void TakingAGiftMovesItIntoTheInventoryAndSavesTheShorterList()
        {
            var game = new Game().InLobby("a", "Alice");
            // Two item records are serialized into the Gifts field as one JSON string, the form
            // the tests later parse back with JArray.
            DataLoader data = GameObject.Find("Loader").GetComponent<DataLoader>();
            string gifts = JsonConvert.SerializeObject(new[] { data.GetItemData("Iron_Sword"), data.GetItemData("Potion_2") });
            game.EditRows("LRHeroUserBattleData", rows => rows[0]["Gifts"] = gifts);

            // Reopening the lobby makes GiftSystem fetch the edited row, and IsGotData marks that
            // fetch as finished.
            game.On("a", "LobbyLhamed");
            GiftSystem gift = game.Script<GiftSystem>();
            game.Until(() => gift.IsGotData);
            game.Do("GiftSystem.OnClickButtonGift");
            Assert.True(gift.GiftUI.activeSelf);
            // Each gift appears in its own cloned slot, labelled with the item's name.
            Assert.Contains("SlotParent/GiftSlotPrefab(Clone)/Name: 철검", game.Screen());

            // Taking gift 0 moves Iron_Sword into the inventory at once, but the shortened list
            // reaches the stored row later, so that check waits.
            game.Do("GiftSystem.OnClickGetButtonOnGift 0");

            Assert.Equal("Iron_Sword", Assert.Single(game.Hero.Inventory).Key);
            game.Until(() => JArray.Parse((string)game.Rows("LRHeroUserBattleData")[0]["Gifts"]).Count == 1);
            // The gift left is the potion, which was at index 1 before.
            Assert.Equal("Potion_2", (string)JArray.Parse((string)game.Rows("LRHeroUserBattleData")[0]["Gifts"])[0]["Key"]);
        }

        [Fact]
        public void CloudSaveStoresThePlayerAndCloudLoadBringsItBack()
        {
            var game = new Game().InLobby("a", "Alice");
            // With no cloud record yet, CloudLoad must leave the hero untouched (Gem stays 7) and
            // log no exception.
            game.Hero.Gem = 7;
            game.Do("CloudSystem.CloudLoad");
            Assert.Equal(7, game.Hero.Gem);
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));
            // The first save creates one LRHeroCloud row. The second save must update that row in
            // place, with Gem 9 inside the serialized Cloud text, rather than add another.
            game.Do("CloudSystem.CloudSave");
            game.Until(() => game.Rows("LRHeroCloud").Count == 1);
            game.Hero.Gem = 9;
            game.Do("CloudSystem.CloudSave");
            game.Until(() => ((string)game.Rows("LRHeroCloud")[0]["Cloud"]).Contains("\"Gem\":9"));
            Assert.Single(game.Rows("LRHeroCloud"));

            // Loading back must restore Gem 9 and keep the hero's name.
            game.Hero.Gem = 0;
            game.Do("CloudSystem.CloudLoad");

            game.Until(() => game.Hero.Gem == 9);
            Assert.Equal("Alice", game.Hero.Name);
        }

        [Fact]
        public void OnlineStartUpdatesTheBattleDataAndFetchesAnEnemyWithinTwentyLevels()
        {
            // The rows end up in the order Bob, Cid, Alice. Cid is raised to level 30, so with
            // Alice at level 1 only Bob, at level 0, lies within twenty levels of her.
            var game = new Game().InLobby("b", "Bob").InLobby("c", "Cid");
            game.EditRows("LRHeroUserBattleData", rows => rows[1]["Lv"] = 30);
            game.InLobby("a", "Alice");
            game.Hero.Lv = 1;

            // OnlineStart must pick Bob as the enemy, taking his device id from row 0 and his gear
            // from the stored Weapon.
            game.Do("ParseConnecter.OnlineStart");

            ParseConnecter connecter = game.Script<ParseConnecter>();
            game.Until(() => connecter.EnemyData.Name == "Bob");
            Assert.Equal((string)game.Rows("LRHeroUserBattleData")[0]["DeviceID"], connecter.EnemyDeviceID);
            Assert.Equal("Broken_WoodSword", connecter.EnemyData.Weapon.Key);
            // Alice's row is updated to her level 1 rather than duplicated, so three rows remain.
            game.Until(() => (int)game.Rows("LRHeroUserBattleData").Single(r => (string)r["Name"] == "Alice")["Lv"] == 1);
            Assert.Equal(3, game.Rows("LRHeroUserBattleData").Count);
        }

        [Fact]
        public void PushUserDataUpdatesTheRankRecordsBattlePoint()
        {
            // With no rank record yet, PushUserData creates one tied to the current device.
            var game = new Game().InLobby("b", "Bob");
            game.Hero.BattlePoint = 5;
            game.Do("ParseRankinConnect.PushUserData");
            game.Until(() => game.Rows("LRHeroRank").Count == 1);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)game.Rows("LRHeroRank")[0]["DeviceID"]);

            // For Alice, a rank row with BattlePoint 3 is planted by hand under her device id,
            // placed second after Bob's row.
            game.InLobby("a", "Alice");
            string device = SystemInfo.deviceUniqueIdentifier;
            game.EditRows("LRHeroRank", rows => rows.Add(new JObject { ["objectId"] = "rank1", ["Name"] = "Alice", ["DeviceID"] = device, ["BattlePoint"] = 3 }));
            game.Hero.BattlePoint = 12;

            // Pushing BattlePoint 12 must update the planted row at index 1 rather than add a
            // third row, and GetHighestRank must run without logging an exception.
            game.Do("ParseRankinConnect.PushUserData");
            game.Do("ParseRankinConnect.GetHighestRank");

            game.Until(() => (int)game.Rows("LRHeroRank")[1]["BattlePoint"] == 12);
            Assert.Equal(2, game.Rows("LRHeroRank").Count);
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));
        }
    }
}
