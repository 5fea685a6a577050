/*
 * Builds each game scene from code when the engine loads it by name. Register maps scene names to
 * builder methods. Each builder first ensures the shared loader objects exist, then makes a root
 * named System carrying the scene's scripts and fills the UI fields those scripts read. Panels
 * that scripts reveal later start inactive, so Commands.Show lists none of their texts until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The scenes the scripts load, in place of Unity's scene files: the root objects the scripts
    /// find by name, the scripts on each, and only the wiring that a blank cannot stand for.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // Both lobby names map to the same Lobby builder.
            Engine.RegisterScene("Title", Title);
            Engine.RegisterScene("Tutorial", Tutorial);
            Engine.RegisterScene("LobbyLhamed", Lobby);
            Engine.RegisterScene("LobbyFenrizo", Lobby);
            Engine.RegisterScene("StageOnly", StageOnly);
            Engine.RegisterScene("Battle", Battle);
            Engine.RegisterScene("PVP", Pvp);
        }

        static void Title()
        {
            // Persistent runs first because the next lines look up ParseInitializeBehaviour by
            // name.
            Persistent();
            LoginSystem login = Root("System", typeof(UserManager), typeof(SoundSystem), typeof(LoginSystem), typeof(CloudSystem)).GetComponent<LoginSystem>();
            login.ParseSystem = GameObject.Find("ParseInitializeBehaviour");
            login.Panel_Account = new GameObject("Panel_Account");
            // The label is the exact command text the player types: first the type command, then
            // the click.
            login.InputButton = Caption(login.Panel_Account, "InputButton", "type LoginSystem.inputFild_NickName <name>, then LoginSystem.OnClickNicNameInput");
            login.Panel_Name = new GameObject("Panel_Name");
            login.NickName = Child<Text>(login.Panel_Name, "NickName");
            login.LevelShow = Child<Text>(login.Panel_Name, "LevelShow");
            login.ConnectButton = Caption(login.Panel_Name, "ConnectButton", "LoginSystem.OnClickConnect");
        }

        static void Tutorial()
        {
            Persistent();
            TutorialSystem tutorial = Root("System", typeof(UserManager), typeof(TutorialSystem)).GetComponent<TutorialSystem>();
            tutorial.DaehwaUI = new GameObject("DaehwaUI");
            tutorial.DeahwaText = Child<Text>(tutorial.DaehwaUI, "DeahwaText");
        }

        static void Lobby()
        {
            Persistent();
            // This is an empty object, made only so that an object named Canvas exists.
            new GameObject("Canvas");
            GameObject system = Root("System", typeof(UserManager), typeof(SoundSystem), typeof(Lobby_UISystem), typeof(GiftSystem),
                typeof(Lobby_InventorySystem), typeof(Lobby_ShopSystem), typeof(Lobby_UpgradeSystem), typeof(RankingSystem),
                typeof(NotifySystem), typeof(CouponSystem), typeof(IAPmanager), typeof(CloudSystem), typeof(OptionAnim),
                typeof(TestInven), typeof(TESTROOT), typeof(ParseConnecter), typeof(ParseRankinConnect));
            // InevenTaps takes an array and ShopTaps a list, giving InvenTap0 to InvenTap4 and
            // ShopTap0 to ShopTap3, all without a parent.
            system.GetComponent<Lobby_UISystem>().InevenTaps = Texts("InvenTap", 5).ToArray();
            system.GetComponent<Lobby_ShopSystem>().ShopTaps = Texts("ShopTap", 4);
            Rows(system.GetComponent<RankingSystem>());
        }

        static void StageOnly()
        {
            Persistent();
            MapSystem map = Root("System", typeof(UserManager), typeof(SoundSystem), typeof(MapSystem)).GetComponent<MapSystem>();
            map.Panel_SatgeInfo = new GameObject("Panel_SatgeInfo");
            map.nameStage = Child<Text>(map.Panel_SatgeInfo, "nameStage");
            map.textStory = Child<Text>(map.Panel_SatgeInfo, "textStory");
            // Child<Transform> makes a bare child, and .gameObject fits the GameObject field.
            map.RootShowParent = Child<Transform>(map.Panel_SatgeInfo, "RootShowParent").gameObject;
            // The panel starts hidden, and its child texts inherit that through activeInHierarchy.
            map.Panel_SatgeInfo.SetActive(false);
        }

        static void Battle()
        {
            Persistent();
            GameObject system = Root("System", typeof(UserManager), typeof(HeroManager), typeof(BattleSystem), typeof(BackGroundSystem),
                typeof(UISystem), typeof(EffectSystem), typeof(BuffSystem), typeof(DialogueSystem), typeof(RootingSystem), typeof(AudioSystem));
            // The audio sources are added before the BattleSystem wiring below.
            Sources(system);
            BattleSystem battle = system.GetComponent<BattleSystem>();
            battle.WinPanel = new GameObject("WinPanel");
            battle.RootShowParent = Child<Transform>(battle.WinPanel, "RootShowParent").gameObject;
            battle.GemTxt = Child<Text>(battle.WinPanel, "GemTxt");
            battle.GoldTxt = Child<Text>(battle.WinPanel, "GoldTxt");
            battle.ExpTxt = Child<Text>(battle.WinPanel, "ExpTxt");
            // Both result panels start hidden.
            battle.WinPanel.SetActive(false);
            battle.LosePanel = new GameObject("LosePanel");
            battle.RootShowParent_1 = Child<Transform>(battle.LosePanel, "RootShowParent_1").gameObject;
            battle.GemTxt_1 = Child<Text>(battle.LosePanel, "GemTxt_1");
            battle.GoldTxt_1 = Child<Text>(battle.LosePanel, "GoldTxt_1");
            battle.ExpTxt_1 = Child<Text>(battle.LosePanel, "ExpTxt_1");
            battle.LosePanel.SetActive(false);
            // The camera comes last, as a separate root named Main Camera.
            Camera();
        }

        static void Pvp()
        {
            Persistent();
            GameObject system = Root("System", typeof(UserManager), typeof(HeroManager), typeof(PVPSystem), typeof(UISystem),
                typeof(EffectSystem), typeof(RankingSystem), typeof(AudioSystem));
            Sources(system);
            Rows(system.GetComponent<RankingSystem>());
            Camera();
        }

        /// <summary>Made by whichever scene loads first; they keep themselves across loads.</summary>
        static void Persistent()
        {
            // The name checks keep a later scene load from making a second copy while the first
            // still exists.
            if (GameObject.Find("Loader") == null)
            {
                Root("Loader", typeof(DataLoader), typeof(ImageLoader), typeof(DontDestroy));
            }
            if (GameObject.Find("ParseInitializeBehaviour") == null)
            {
                Root("ParseInitializeBehaviour", typeof(ParseInitializer));
            }
        }

        static GameObject Root(string name, params Type[] scripts)
        {
            // Makes a parentless object and adds the scripts in the order given.
            var go = new GameObject(name);
            foreach (Type script in scripts)
            {
                go.AddComponent(script);
            }
            return go;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            // Makes a named child under parent and returns the T component that GetComponent finds
            // on it.
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>();
        }

        /// <summary>A button whose label tells the player the command that clicks it.</summary>
        static GameObject Caption(GameObject parent, string name, string label)
        {
            GameObject button = Child<Transform>(parent, name).gameObject;
            Child<Text>(button, "Text").text = label;
            return button;
        }

        static List<Text> Texts(string name, int count)
        {
            var texts = new List<Text>();
            for (int i = 0; i < count; i++)
            {
                // The index is appended to the name, so "RankName" with count 6 gives RankName0 to
                // RankName5.
                texts.Add(new GameObject(name + i).AddComponent<Text>());
            }
            return texts;
        }

        static void Rows(RankingSystem ranking)
        {
            // This fills six rows each for names, scores and levels.
            ranking.NameListPVP = Texts("RankName", 6);
            ranking.ScoreListPVP = Texts("RankScore", 6);
            ranking.LvListPVP_PvpOnly = Texts("RankLv", 6);
        }

        /// <summary>AudioSystem plays its sources by index 0 to 6.</summary>
        static void Sources(GameObject system)
        {
            // Exactly seven sources on the System object give the indices 0 to 6.
            for (int i = 0; i < 7; i++)
            {
                system.AddComponent<AudioSource>();
            }
        }

        static void Camera()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<AudioSource>();
            camera.AddComponent<CameraShaker>();
        }
    }
}
