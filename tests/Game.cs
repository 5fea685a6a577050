using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One test's game: a clean engine, its own store file and a data folder for each device,
    /// with the scenes built through the player program's registry.
    /// </summary>
    public sealed class Game
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        readonly List<string> log = new List<string>();

        public Game()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("PARSE_STORE_FILE", Path.Combine(root, "store.json"));
            UnityEngine.Purchasing.UnityPurchasing.SetPayingForTest(false);
        }

        /// <summary>Starts the player program on a device (its own data folder) at a scene.</summary>
        public Game On(string device, string scene = "Title")
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(root, device));
            Engine.Reset();
            Engine.Output = line => { lock (log) { log.Add(line); } };
            Scenes.Register();
            SceneManager.LoadScene(scene);
            Engine.Run(1f);
            return this;
        }

        public void Do(string command)
        {
            Commands.Run(command);
        }

        public void Type(string field, string text)
        {
            Commands.Run("type " + field + " " + text);
        }

        public T Script<T>() where T : MonoBehaviour
        {
            return (T)Commands.Find(typeof(T).Name);
        }

        public LocalData Hero
        {
            get { return Script<UserManager>().P_info; }
        }

        public string Scene
        {
            get { return Engine.CurrentScene; }
        }

        public void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>Runs frames until the condition holds; fails the test after the given game time.</summary>
        public void Until(Func<bool> condition, float seconds = 60f)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < seconds * 60, "timed out; log:\n" + string.Join("\n", Log.Skip(Math.Max(0, Log.Count - 30))));
                Engine.Frame();
            }
        }

        public List<string> Log
        {
            get { lock (log) { return log.ToList(); } }
        }

        /// <summary>What the screen shows now, as the player's show command prints it.</summary>
        public List<string> Screen()
        {
            int before = Log.Count;
            Commands.Show();
            return Log.Skip(before).ToList();
        }

        static JObject Store()
        {
            string file = Environment.GetEnvironmentVariable("PARSE_STORE_FILE");
            string text = File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public List<JObject> Rows(string className)
        {
            JObject all = Store();
            return (all[className] as JArray ?? new JArray()).OfType<JObject>().ToList();
        }

        /// <summary>Edits the server's data, as its dashboard would.</summary>
        public void EditRows(string className, Action<List<JObject>> change)
        {
            JObject all = Store();
            var rows = (all[className] as JArray ?? new JArray()).OfType<JObject>().ToList();
            change(rows);
            all[className] = new JArray(rows);
            File.WriteAllText(Environment.GetEnvironmentVariable("PARSE_STORE_FILE"), all.ToString());
        }

        /// <summary>Signs a new player up at Title and waits for the next scene.</summary>
        public Game SignUp(string device, string name)
        {
            On(device);
            Type("LoginSystem.inputFild_NickName", name);
            Do("LoginSystem.OnClickNicNameInput");
            Until(() => Scene != "Title");
            return this;
        }

        /// <summary>A signed-up player whose tutorial is done, in the lobby.</summary>
        public Game InLobby(string device, string name)
        {
            SignUp(device, name);
            Hero.tutorialed = true;
            Script<UserManager>().Save_Data();
            SceneManager.LoadScene("LobbyLhamed");
            Wait(1f);
            Until(() => Script<RankingSystem>().PVPranking.Count > 0);
            return this;
        }
    }
}
