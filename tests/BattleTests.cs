/*
 * Plays the battle and PVP scenes through the Game harness: the stage map, a stage won by clicking
 * attack, defeat and its gold penalty, the loot panels, buffs, blocking and potions, and PVP
 * against another player or the mirror enemy. Tests fire the handlers a player would, either
 * through game.Do or directly through Player.Commands.Click. They advance game time with Wait and
 * Until, and every fighting loop has a fixed round limit so a stalled fight fails the test instead
 * of hanging it. Expected names, loot and stages are read by key from the DataLoader on the Loader
 * object, the same tables the game reads.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BattleTests
    {
        /// <summary>
        /// The Loader object is looked up on each use, so the data always comes from the game
        /// currently running.
        /// </summary>
        static DataLoader Data
        {
            get { return GameObject.Find("Loader").GetComponent<DataLoader>(); }
        }

        /// <summary>A player who picked the first stage on the map and started it.</summary>
        static Game InBattle()
        {
            // In the map test, ShowStageInfo 2 selects stage "1", so the argument 1 here picks the
            // first stage. The scene must already be Battle when StartButton returns.
            Game game = new Game().InLobby("a", "Alice");
            game.Do("Lobby_UISystem.GoBattle");
            game.Do("MapSystem.ShowStageInfo 1");
            game.Do("MapSystem.StartButton");
            Assert.Equal("Battle", game.Scene);
            return game;
        }

        static List<string> Slots(GameObject root)
        {
            // Each child of the root is a loot slot whose first child holds the Text. The result
            // lists their texts in child order.
            return Enumerable.Range(0, root.transform.childCount)
                .Select(i => root.transform.GetChild(i).GetChild(0).gameObject.GetComponent<Text>().text).ToList();
        }

        [Fact]
        public void TheMapOpensUnlockedStagesWithTheLootOfAllTheirMonsters()
        {
            Game game = new Game().InLobby("a", "Alice");
            game.Hero.DoneStageKey = "1";
            game.Do("Lobby_UISystem.GoBattle");
            MapSystem map = game.Script<MapSystem>();

            // With DoneStageKey "1", argument 3 must be refused: no panel opens and NowStageKey
            // stays at "0".
            game.Do("MapSystem.ShowStageInfo 3");
            Assert.False(map.Panel_SatgeInfo.activeSelf);
            Assert.Equal("0", game.Hero.NowStageKey);

            game.Do("MapSystem.ShowStageInfo 2");
            Stage stage = Data.GetStageData("1");
            List<string> screen = game.Screen();
            Assert.Contains("Panel_SatgeInfo/nameStage: " + stage.Name, screen);
            Assert.Contains("Panel_SatgeInfo/textStory: " + stage.Story, screen);
            Assert.Equal("1", game.Hero.NowStageKey);
            // The panel must hold one slot per loot entry of each of the stage's ten monsters.
            // Because the count is summed per monster, repeated monsters count again.
            int loot = new[] { stage.Monster_1, stage.Monster_2, stage.Monster_3, stage.Monster_4, stage.Monster_5, stage.Monster_6,
                stage.Monster_7, stage.Monster_8, stage.Monster_9, stage.Monster_10 }.Sum(m => Data.GetRootingData(m).Count);
            Assert.Equal(loot, screen.Count(l => l.StartsWith("Panel_SatgeInfo/RootShowParent/SlotPrefab(Clone)/txt: ")));
            Assert.Contains("Panel_SatgeInfo/RootShowParent/SlotPrefab(Clone)/txt: C급 카드 | 5%", screen);

            // BackButton only closes the info panel, while ESCButton leaves the map for
            // LobbyLhamed.
            game.Do("MapSystem.BackButton");
            Assert.False(map.Panel_SatgeInfo.activeSelf);
            game.Do("MapSystem.ESCButton");
            Assert.Equal("LobbyLhamed", game.Scene);
        }

        [Fact]
        public void AStageIsWonAgainstItsTenMonstersAndTheNextOneFollows()
        {
            Game game = InBattle();
            BattleSystem battle = game.Script<BattleSystem>();
            HeroManager hero = game.Script<HeroManager>();
            // Nine potions keep the hero alive. summoned collects the class name of every monster
            // AI seen, so the test can check which monsters the stage spawned.
            game.Hero.Potion = Data.GetItemData("Potion_2").Clone();
            game.Hero.Potion.Amount = 9;
            var summoned = new HashSet<string>();

            // The loop allows at most 600 rounds of a quarter second, 150 s of game time in all,
            // and stops as soon as WinPanel shows.
            for (int i = 0; i < 600 && !battle.WinPanel.activeSelf; i++)
            {
                Assert.False(battle.LosePanel.activeSelf);
                if (battle.monsterAI != null)
                {
                    summoned.Add(battle.monsterAI.GetType().Name);
                }
                // Below 40 hp a potion is clicked before attacking, so the lose panel is never
                // expected.
                if (hero.Unit.NowHp < 40)
                {
                    Player.Commands.Click("HeroManager.OnClickPotionUse", null);
                }
                Player.Commands.Click("HeroManager.OnClickAttack", null);
                game.Wait(0.25f);
            }

            Assert.True(battle.WinPanel.activeSelf);
            // The set holds nine distinct AI class names, sorted, so any monster that appears more
            // than once in the stage counts once.
            Assert.Equal(new[] { "BatAI", "EarthSlimeAI", "EarthSnakeAI", "PoisonSlimeAI", "PoisonSnakeAI", "PosionBatAI", "SlimeAI", "SnakeAI", "SpearGoblinAI" },
                summoned.OrderBy(n => n));
            // Winning the first stage sets DoneStageKey to "1", which the map test shows opens
            // stage "1".
            Assert.Equal("1", game.Hero.DoneStageKey);
            // Money must equal the stage's gold, so the hero is expected to start this battle with
            // none; the gold is exactly 180 and the experience 47.
            Assert.Equal(battle.GetGold, game.Hero.Money);
            Assert.Equal(180UL, battle.GetGold);
            Assert.Equal(47UL, battle.GetExp);
            Assert.True(game.Hero.Lv >= 1);
            Assert.Contains("WinPanel/GoldTxt: 180", game.Screen());
            // The win panel's slots must list the gained items by name, in GetList order.
            Assert.Equal(battle.GetList.Select(i => i.Name), Slots(battle.RootShowParent));

            // NextStageClick restarts the battle on stage "1": the win panel closes and GetGold
            // resets to 0. BackToLobby then goes to LobbyFenrizo with NowStageKey left at the new
            // stage.
            game.Do("BattleSystem.NextStageClick");
            game.Until(() => battle.NowStage.Key == "1" && battle.monsterAI != null);
            Assert.False(battle.WinPanel.activeSelf);
            Assert.Equal(0UL, battle.GetGold);
            game.Do("BattleSystem.BackToLobby");
            Assert.Equal("LobbyFenrizo", game.Scene);
            Assert.Equal("1", game.Hero.NowStageKey);
        }

        [Fact]
        public void ADeathShowsTheLosePanelAndTakesTheGoldPenalty()
        {
            // Setting hp to 1 once a monster exists makes its next hit fatal, and Until allows up
            // to 60 s of game time for the lose panel to appear.
            Game game = InBattle();
            BattleSystem battle = game.Script<BattleSystem>();
            game.Hero.Money = 1234;
            game.Until(() => battle.monsterAI != null);
            game.Script<HeroManager>().Unit.NowHp = 1;

            game.Until(() => battle.LosePanel.activeSelf, 60f);
            // The hp at death is recorded so the check after the stun can confirm it stays
            // unchanged.
            int hp = game.Script<HeroManager>().Unit.NowHp;
            // A stun, as the earth snake gives every sixth attack, lands on the dead hero.
            game.Script<BuffSystem>().GiveBuff(game.Script<HeroManager>().BuffList, "Sturned", 2);
            game.Wait(8f);

            Assert.Equal(hp, game.Script<HeroManager>().Unit.NowHp);
            // The penalty is 120: 1234 less 120 leaves 1114, and the lose panel shows 120.
            Assert.Equal(1114UL, game.Hero.Money);
            Assert.Contains("LosePanel/GoldTxt_1: 120", game.Screen());
            // Retrying reloads Battle without charging the penalty a second time.
            game.Do("BattleSystem.ReChallengeNowStage");
            Assert.Equal("Battle", game.Scene);
            Assert.Equal(1114UL, game.Hero.Money);
        }

        [Fact]
        public void TheEndPanelsShowOnlyThisStagesLoot()
        {
            Game game = InBattle();
            BattleSystem battle = game.Script<BattleSystem>();
            // Three items are placed in GetList, and EndBattle(true) must fill the win slots with
            // their names in that order.
            battle.GetList.AddRange(new[] { "Iron_Sword", "Iron_Shield", "Potion_0" }.Select(k => Data.GetItemData(k).Clone()));
            battle.EndBattle(true);
            game.Wait(0.1f);
            Assert.Equal(new[] { "철검", "철방패", "소형 포션" }, Slots(battle.RootShowParent));

            // A second EndBattle must replace the slots rather than add to them. Slots holds only
            // the card right after the call, and after a frame the panel shows only the card, with
            // its one slot still present.
            battle.GetList.Clear();
            battle.GetList.Add(Data.GetItemData("Card_C").Clone());
            battle.EndBattle(true);
            Assert.Equal("C급 카드", battle.Slots.Single().transform.GetChild(0).gameObject.GetComponent<Text>().text);
            game.Wait(0.1f);
            Assert.Equal(new[] { "C급 카드" }, Slots(battle.RootShowParent));
            Assert.True(battle.Slots.Single() != null);

            // A loss shows the same loot in the lose panel's own root, RootShowParent_1.
            battle.EndBattle(false);
            game.Wait(0.1f);
            Assert.Equal(new[] { "C급 카드" }, Slots(battle.RootShowParent_1));
        }

        [Fact]
        public void BuffsTickAddUpAndWearOff()
        {
            Game game = InBattle();
            HeroManager hero = game.Script<HeroManager>();
            BuffSystem buffs = game.Script<BuffSystem>();
            // The base attack speed is read after half a second in battle, and every later check
            // compares against it.
            game.Wait(0.5f);
            float speed = hero.Unit.AttackSpeed;

            // The same buff given twice merges into one entry with TickAmount 2 rather than two
            // entries. While it lasts, attack speed is halved (checked to 4 decimals); once the
            // list empties, the speed must return exactly to the value read before.
            buffs.GiveBuff(hero.BuffList, "AtkSpeedDown", 1);
            buffs.GiveBuff(hero.BuffList, "AtkSpeedDown", 1);
            Assert.Equal(2, hero.BuffList.Single().TickAmount);
            game.Until(() => hero.Unit.AttackSpeed < speed, 4f);
            Assert.Equal(speed * 0.5f, hero.Unit.AttackSpeed, 4);
            game.Until(() => hero.BuffList.Count == 0, 4f);
            game.Until(() => hero.Unit.AttackSpeed == speed, 4f);

            // A stun puts the hero in the Sturend state, where clicking attack leaves the state
            // unchanged, until the stun wears off to Idle.
            buffs.GiveBuff(hero.BuffList, "Sturned", 1);
            game.Until(() => hero.State == ActionState.Sturend, 4f);
            hero.OnClickAttack();
            Assert.Equal(ActionState.Sturend, hero.State);
            game.Until(() => hero.State == ActionState.Idle, 4f);

            // From full hp, one Toxin must take at least 2% of max hp, truncated; for a 1000 max
            // hp that is at least 20.
            int hp = hero.Unit.NowHp = hero.Unit.MaxHp;
            buffs.GiveBuff(hero.BuffList, "Toxin", 1);
            game.Until(() => hero.BuffList.Count == 0, 4f);
            Assert.True(hero.Unit.NowHp <= hp - (int)(hero.Unit.MaxHp * 0.02f));
        }

        [Fact]
        public void AMonstersBuffIsUndoneOnThatMonsterAlone()
        {
            Game game = InBattle();
            BattleSystem battle = game.Script<BattleSystem>();
            BuffSystem buffs = game.Script<BuffSystem>();
            // The huge hp keeps the hero alive through the waits that follow.
            game.Script<HeroManager>().Unit.NowHp = 100000;
            game.Until(() => battle.monsterAI != null);
            MonsterAI first = battle.monsterAI;

            // Toxin on the monster takes exactly 2% of its max hp, truncated, and nothing more
            // after the buff ends: the hp must hold for four further seconds.
            buffs.GiveBuff(first.BuffList, "Toxin", 1);
            game.Until(() => first.BuffList.Count == 0, 4f);
            int poisoned = first.Unit.NowHp;
            Assert.Equal(first.Unit.MaxHp - (int)(first.Unit.MaxHp * 0.02f), poisoned);
            game.Wait(4f);
            Assert.Equal(poisoned, first.Unit.NowHp);

            // The first monster's slow wears off, and then magic damage equal to its hp kills it.
            // The next monster's attack speed must stay as spawned for four seconds, showing that
            // the slow was undone only on the first monster.
            buffs.GiveBuff(first.BuffList, "AtkSpeedDown", 1);
            game.Until(() => first.BuffList.Count == 0, 4f);
            first.SufferMagicDamage(first.Unit.NowHp);
            game.Until(() => battle.monsterAI != null && battle.monsterAI != first);
            MonsterAI second = battle.monsterAI;
            float speed = second.Unit.AttackSpeed;
            game.Wait(4f);
            Assert.Equal(speed, second.Unit.AttackSpeed);
        }

        [Fact]
        public void BlockingCutsTheHitAndPotionsHealUpToTheMaximum()
        {
            Game game = InBattle();
            HeroManager hero = game.Script<HeroManager>();
            // The potion is both the equipped one and the only inventory item, so using it must
            // empty both.
            game.Hero.Potion = Data.GetItemData("Potion_0").Clone();
            game.Hero.Inventory.Add(game.Hero.Potion);
            hero.Unit.NowHp = 500;

            // First the hit is taken unblocked and the damage measured. In Defence the same hit
            // must equal that damage times (1 - DefenceRate), rounded half to even; for example,
            // an unblocked 80 with a rate of 0.3 gives 56.
            hero.SufferMeeleDamage(100, false);
            int open = 500 - hero.Unit.NowHp;
            hero.State = ActionState.Defence;
            hero.SufferMeeleDamage(100, false);
            int blocked = 500 - open - hero.Unit.NowHp;
            Assert.Equal(Mathf.RoundToInt(open * (1f - hero.Unit.DefenceRate)), blocked);
            Assert.True(blocked < open);

            // Five hp below max, the potion must heal without exceeding MaxHp, and the used potion
            // leaves a slot whose Key is null.
            hero.Unit.NowHp = hero.Unit.MaxHp - 5;
            game.Do("HeroManager.OnClickPotionUse");
            Assert.True(hero.Unit.NowHp <= hero.Unit.MaxHp);
            Assert.Null(game.Hero.Potion.Key);
            Assert.Empty(game.Hero.Inventory);

            // Poison, magic damage, kills too, and only once.
            game.Hero.Money = 1000;
            hero.SufferMagicDamage(hero.Unit.NowHp);
            // The second lethal hit lands on a dead hero and must not charge again: 1000 less a
            // single 100 penalty leaves 900.
            hero.SufferMagicDamage(hero.Unit.MaxHp);
            Assert.True(game.Script<BattleSystem>().LosePanel.activeSelf);
            Assert.Equal(900UL, game.Hero.Money);
        }

        [Fact]
        public void PvpMatchesAnotherPlayersHeroAndMovesBothScoresByOne()
        {
            // Bob is signed up first, so Alice has a real opponent; on the PVP screen she is
            // expected to rank first.
            Game game = new Game().InLobby("b", "Bob").InLobby("a", "Alice");
            game.Do("Lobby_UISystem.GoPvP");
            Assert.Equal("PVP", game.Scene);
            Assert.Contains("MyRanking: 1위 ", game.Screen());

            // Connect fetches the opponent later. It must arrive as a PVPEnemyAI whose name line,
            // showing level and name, appears after one more frame.
            game.Do("PVPSystem.Connect");
            PVPSystem pvp = game.Script<PVPSystem>();
            game.Until(() => pvp.monsterAI != null);
            Assert.IsType<PVPEnemyAI>(pvp.monsterAI);
            game.Wait(0.1f);
            Assert.Contains("MonsterName: Lv0 Bob", game.Screen());

            // The enemy is set to 1 hp and attacked at most 40 times, and a win must return the
            // player to LobbyFenrizo.
            pvp.monsterAI.Unit.NowHp = 1;
            for (int i = 0; i < 40 && game.Scene == "PVP"; i++)
            {
                Player.Commands.Click("HeroManager.OnClickAttack", null);
                game.Wait(0.25f);
            }

            Assert.Equal("LobbyFenrizo", game.Scene);
            // Each score moves by one, checked in row order: the loser Bob drops to -1 and the
            // winner Alice rises to 1.
            game.Until(() => game.Rows("LRHeroUserBattleData").Select(r => (int)r["PVPScore"]).SequenceEqual(new[] { -1, 1 }));
        }

        [Fact]
        public void ALonePlayerFightsTheMirrorAndKeepsNameAndScore()
        {
            // With no other player, Connect falls back to a mirror enemy shown under its own name,
            // while the hero keeps the name Alice.
            Game game = new Game().InLobby("a", "Alice");
            game.Do("Lobby_UISystem.GoPvP");
            game.Do("PVPSystem.Connect");
            PVPSystem pvp = game.Script<PVPSystem>();
            game.Until(() => pvp.monsterAI != null);
            game.Wait(0.1f);
            Assert.Contains("MonsterName: Lv0 거울의 적", game.Screen());
            Assert.Equal("Alice", game.Hero.Name);

            // The mirror is set to 1 hp and attacked at most 40 times until the scene leaves PVP.
            pvp.monsterAI.Unit.NowHp = 1;
            for (int i = 0; i < 40 && game.Scene == "PVP"; i++)
            {
                Player.Commands.Click("HeroManager.OnClickAttack", null);
                game.Wait(0.25f);
            }

            // Beating the mirror must not rename the hero, log an exception or change the score:
            // the single row keeps PVPScore 0.
            Assert.Equal("LobbyFenrizo", game.Scene);
            Assert.Equal("Alice", game.Hero.Name);
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));
            JObject alice = Assert.Single(game.Rows("LRHeroUserBattleData"));
            Assert.Equal(0, (int)alice["PVPScore"]);
        }
    }
}
