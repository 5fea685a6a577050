/*
 * Checks the build output and the loaded game data. The first test runs the built Example program
 * as a child process and inspects the assembly names it prints. The remaining tests start a game
 * session as account "a". They then check that every DataLoader table is filled and that every
 * item's GraphicKey resolves to a sprite. They also check that every monster named by a stage
 * maps, through its AIKey, to a MonsterAI subclass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BuildAndDataTests
    {
        [Fact]
        public void TheListerExamplePrintsEveryLoadedAssemblyAndItsReferencesOnce()
        {
            var run = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(run))
            {
                // Empty entries are dropped and each line is trimmed, so a trailing carriage
                // return cannot spoil the StartsWith checks or the duplicate count.
                List<string> names = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
                process.WaitForExit();

                Assert.Equal(0, process.ExitCode);
                Assert.Contains(names, n => n.StartsWith("Example,"));
                Assert.Contains(names, n => n.StartsWith("AssemblyLister,"));
                Assert.Contains(names, n => n.StartsWith("System.Linq,"));
                // If any name were printed twice, Distinct would yield fewer entries than the list
                // holds and this assert would fail.
                Assert.Equal(names.Count, names.Distinct().Count());
            }

            IEnumerable<System.Reflection.Assembly> kept = AssemblyLister.Lister.AllAssemblies;
            // AllAssemblies is enumerated twice here, and both passes must begin with the same
            // assembly.
            Assert.Equal(kept.First(), kept.First());
        }

        [Fact]
        public void TheLoaderLoadsEveryTableAndFindsASpriteForEachItem()
        {
            new Game().On("a");
            DataLoader data = GameObject.Find("Loader").GetComponent<DataLoader>();
            ImageLoader images = GameObject.Find("Loader").GetComponent<ImageLoader>();

            Assert.NotEmpty(data.ItemDataList);
            // The stage table must hold exactly five rows, while the other tables only need to be
            // non-empty.
            Assert.Equal(5, data.StageDataList.Count);
            Assert.NotEmpty(data.BuffDataList);
            Assert.NotEmpty(data.UpgradeDataList);
            Assert.NotEmpty(data.MonsterUnitDataList);
            Assert.NotEmpty(data.RootingDataList);
            Assert.NotEmpty(data.DialogueDataList);
            Assert.NotEmpty(data.CardContentDataList);
            Assert.All(data.ItemDataList, item => Assert.NotNull(images.GetSprite(item.GraphicKey)));
        }

        [Fact]
        public void EveryStageMonsterCanBeSummonedByItsAIClass()
        {
            new Game().On("a");
            DataLoader data = GameObject.Find("Loader").GetComponent<DataLoader>();

            foreach (Stage stage in data.StageDataList)
            {
                // Stage's public fields Monster_1 through Monster_10 are read by reflection. If
                // one of those fields is missing, GetField returns null and GetValue throws, so
                // the test fails.
                foreach (string key in Enumerable.Range(1, 10).Select(n => (string)typeof(Stage).GetField("Monster_" + n).GetValue(stage)))
                {
                    // The class name is the AIKey with "AI" appended, looked up in DataLoader's
                    // assembly. For example, an AIKey of "X" must resolve to a type named "XAI"
                    // that derives from MonsterAI.
                    Type ai = typeof(DataLoader).Assembly.GetType(data.GetMonsterUnitData(key).AIKey + "AI");
                    Assert.True(ai != null && typeof(MonsterAI).IsAssignableFrom(ai), key + " has no AI class");
                }
            }
        }
    }
}
