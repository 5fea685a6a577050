/*
 * Drives the lobby through the Game harness. Each test logs in as account "a" with hero "Alice"
 * (the tutorial test signs up instead), invokes UI handlers by name with Do, and checks hero
 * fields, scripts and the text lines returned by Screen. Calling Game.On again reloads the saved
 * account into a scene, which is how several tests prove that a change was persisted. Until and
 * Wait let asynchronous UI and scene changes finish before anything is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Each test gets a fresh Game already placed in the lobby for the same account and hero
        /// name, so tests depend only on what they set themselves.
        /// </summary>
        static Game Lobby()
        {
            return new Game().InLobby("a", "Alice");
        }

        /// <summary>
        /// Items are granted one key at a time, so a repeated key is given twice and can end up as
        /// one stacked slot.
        /// </summary>
        static void Give(Game game, params string[] keys)
        {
            foreach (string key in keys)
            {
                game.Script<UserManager>().GiveItemToHero(key);
            }
        }

        /// <summary>
        /// Only lines under the Canvas root are kept, because that is where the notification popups
        /// are created.
        /// </summary>
        static List<string> Notices(Game game)
        {
            return game.Screen().Where(l => l.StartsWith("Canvas/")).ToList();
        }

        [Fact]
        public void TheTutorialRunsItsStepsAndEndsInTheLobby()
        {
            var game = new Game().SignUp("a", "Alice");
            TutorialSystem tutorial = game.Script<TutorialSystem>();
            // The dialogue text is filled in asynchronously, so the test waits until it is
            // non-empty before reading the screen.
            game.Until(() => tutorial.DeahwaText.text != string.Empty);
            Assert.Contains("DaehwaUI/DeahwaText: 니가 새로온 숲지기 구나? ", game.Screen());

            // Four dialogue clicks bring the tutorial to the point where the defend prompt
            // Touch_Def is shown.
            for (int i = 0; i < 4; i++)
            {
                game.Do("TutorialSystem.OnClickDUI");
            }
            Assert.True(tutorial.Touch_Def.activeSelf);
            // A defend click only counts during the timing window, so the test waits for
            // IsDefenceTiming before clicking.
            game.Until(() => tutorial.IsDefenceTiming);
            game.Do("TutorialSystem.OnClickDefence");
            game.Until(() => tutorial.DaehwaNum == 5);
            game.Do("TutorialSystem.OnClickDUI");
            for (int i = 0; i < 3; i++)
            {
                // The three attack clicks go straight through Player.Commands.Click, after which
                // the dialogue must reach step 7.
                Player.Commands.Click("TutorialSystem.OnClikcAttack", null);
            }
            game.Until(() => tutorial.DaehwaNum == 7);
            // The two-second wait proves that DaehwaNum stays at 7 until the player clicks again.
            game.Wait(2f);
            Assert.Equal(7, tutorial.DaehwaNum);
            game.Do("TutorialSystem.OnClickDUI");
            game.Do("TutorialSystem.OnClickDUI");

            // The last two clicks end the tutorial, which must load LobbyLhamed and mark the hero
            // as tutorialed.
            game.Until(() => game.Scene == "LobbyLhamed");
            Assert.True(game.Hero.tutorialed);
        }

        [Fact]
        public void HeroInfoShowsTheHeroAndStatPointsMoveOneAtATime()
        {
            Game game = Lobby();
            game.Do("Lobby_UISystem.OnClickIcon HeroInfo");
            List<string> screen = game.Screen();
            Assert.Contains("Lv: Lv.0 Alice", screen);
            Assert.Contains("Exp: EXP:0/10", screen);
            Assert.Contains("Stat_Hp: 80", screen);
            Assert.Contains("Equip_Weapon/Name: 부러진 목검", screen);

            // With no Potential points the stat button must leave Strength at 0.
            game.Do("Lobby_UISystem.OnClickStatUp Strength");
            Assert.Equal(0, game.Hero.Stat.Strength);

            // The level-up threshold here is 10 exp. At Exp 9 the hero stays at level 0; at Exp 10
            // the hero reaches level 1, gains one Potential point, and Exp resets to 0.
            game.Hero.Exp = 9;
            game.Hero.LevelUpCheck();
            Assert.Equal(0, game.Hero.Lv);
            game.Hero.Exp = 10;
            game.Hero.LevelUpCheck();
            Assert.Equal(new[] { 1, 1, 0 }, new[] { game.Hero.Lv, game.Hero.Stat.Potential, (int)game.Hero.Exp });

            // Two clicks with one point available raise Strength only once and spend the point,
            // and the attack line then reads 4.
            game.Do("Lobby_UISystem.OnClickStatUp Strength");
            game.Do("Lobby_UISystem.OnClickStatUp Strength");
            Assert.Equal(new[] { 1, 0 }, new[] { game.Hero.Stat.Strength, game.Hero.Stat.Potential });
            Assert.Contains("Stat_Atk: 4", game.Screen());
        }

        [Fact]
        public void InventoryTabsListTheirKindAndEquipAndSellFollowTheFlag()
        {
            Game game = Lobby();
            Lobby_InventorySystem inventory = game.Script<Lobby_InventorySystem>();
            // The two Potion_0 grants stack into a single slot, which is why the potion tab shows
            // a count of 2.
            Give(game, "Iron_Sword", "Iron_Shield", "Potion_0", "Potion_0", "Iron_Helmet");
            game.Do("Lobby_UISystem.OnClickIcon Inventory");

            game.Do("Lobby_UISystem.ClickInvenTap Potion");
            Assert.Contains("SlotParent/SlotPrefab(Clone)/Upgrade: 2", game.Screen());
            game.Do("Lobby_UISystem.ClickInvenTap Armor");
            Assert.Single(inventory.Slots);
            game.Do("Lobby_UISystem.ClickInvenTap Weapon");
            Assert.Single(inventory.Slots);

            // Slot indexes are relative to the current tab, so index 0 here is the sword shown on
            // the weapon tab.
            game.Do("Lobby_InventorySystem.OnClickItem 0");
            Assert.True(inventory.NowItemView.activeSelf);
            Assert.Contains(game.Screen(), l => l.Contains("추가 공격력 : 5<color=#008000ff> (3) </color>"));
            game.Do("Lobby_InventorySystem.EquipThisItem");
            Assert.Equal("Iron_Sword", game.Hero.Weapon.Key);
            Assert.True(game.Hero.Weapon.IsEquipped);

            game.Do("Lobby_InventorySystem.OnClickItem 0");
            // The sword is equipped, so selling it is refused. Money stays at 0 and all four
            // entries remain: sword, shield, potion stack and helmet.
            game.Do("Lobby_InventorySystem.SellThisItem");
            Assert.Equal(0UL, game.Hero.Money);
            Assert.Equal(4, game.Hero.Inventory.Count);

            game.Do("Lobby_UISystem.ClickInvenTap Shield");
            game.Do("Lobby_InventorySystem.OnClickItem 0");
            // The shield is not equipped, so it sells, pays 300 and leaves the inventory.
            game.Do("Lobby_InventorySystem.SellThisItem");
            Assert.Equal(300UL, game.Hero.Money);
            Assert.DoesNotContain(game.Hero.Inventory, i => i.Key == "Iron_Shield");

            // Three weapons, then the armor tab's one item: the slot shown is the one that stays.
            Give(game, "Iron_Sword", "Iron_Sword");
            game.Do("Lobby_UISystem.ClickInvenTap Weapon");
            Assert.Equal(3, inventory.SlotParent.transform.childCount);
            // Click is used without Do, and only one frame at 60 fps is allowed. Switching tabs
            // must replace the three weapon slots within that frame, leaving exactly one live
            // slot.
            Player.Commands.Click("Lobby_UISystem.ClickInvenTap", "Armor");
            game.Wait(1f / 60);
            Assert.Equal(1, inventory.SlotParent.transform.childCount);
            Assert.True(inventory.Slots.Single() != null);
        }

        [Fact]
        public void UsingACardDrawsAnItemOfItsRankAndTheCardLeaves()
        {
            Game game = Lobby();
            Give(game, "Card_R");
            game.Do("Lobby_UISystem.OnClickIcon Inventory");
            game.Do("Lobby_UISystem.ClickInvenTap Special");
            game.Do("Lobby_InventorySystem.OnClickItem 0");
            // For a card, the equip button opens Panel_Use instead of equipping the item.
            game.Do("Lobby_InventorySystem.EquipThisItem");
            Assert.True(game.Script<Lobby_InventorySystem>().Panel_Use.activeSelf);

            // Using Card_R consumes the card and adds one item of its rank; the popup then shows
            // that item's name.
            game.Do("Lobby_InventorySystem.OnClickUseItem");

            Item reward = Assert.Single(game.Hero.Inventory);
            Assert.Contains(reward.Key, new[] { "Iron_Sword", "Iron_Shield" });
            Assert.Contains("PopUpItemSlot/Name: " + reward.Name, game.Screen());

            // After a reload the account must still hold the same single drawn item, which shows
            // the draw was saved.
            game.On("a", "LobbyLhamed");
            Assert.Equal(reward.Key, Assert.Single(game.Hero.Inventory).Key);
        }

        [Fact]
        public void TheShopTakesThePriceGivesTheGoodsAndNothingWithoutTheBalance()
        {
            Game game = Lobby();
            game.Hero.Money = 4000;
            game.Hero.Ruby = 1;

            // The asserts imply a price of 2000. From 4000, two purchases leave 0 and the third
            // adds nothing, while each success adds two potions, so 2 + 2 = 4.
            game.Do("Lobby_ShopSystem.BuyPotion1_ByG");
            game.Do("Lobby_ShopSystem.BuyPotion1_ByG");
            game.Do("Lobby_ShopSystem.BuyPotion1_ByG");
            Assert.Equal(0UL, game.Hero.Money);
            Assert.Equal(4, Assert.Single(game.Hero.Inventory).Amount);
            Assert.Contains("Canvas/NotifyPanelPrefab(Clone)/Window/Name: 소형 포션 2개를 얻었습니다.", Notices(game));

            // One ruby pays for one card; the second purchase fails and leaves a single Card_C.
            game.Do("Lobby_ShopSystem.BuycardC_ByRuby");
            game.Do("Lobby_ShopSystem.BuycardC_ByRuby");
            Assert.Equal(0, game.Hero.Ruby);
            Assert.Single(game.Hero.Inventory, i => i.Key == "Card_C");

            Lobby_ShopSystem shop = game.Script<Lobby_ShopSystem>();
            // The bundle costs 3 rubies. With 0 rubies nothing is added, so the inventory stays at
            // the potion stack and Card_C. With exactly 3 rubies all are spent, both keys are
            // added, and a combined notice lists them.
            shop.Buy(new List<string> { "Potion_2", "Iron_Sword" }, 3, PayKind.Ruby);
            Assert.Equal(2, game.Hero.Inventory.Count);
            game.Hero.Ruby = 3;
            shop.Buy(new List<string> { "Potion_2", "Iron_Sword" }, 3, PayKind.Ruby);
            Assert.Equal(0, game.Hero.Ruby);
            Assert.Contains(game.Hero.Inventory, i => i.Key == "Iron_Sword");
            Assert.Contains("Canvas/NotifyPanelPrefab(Clone)/Window/Name: 대형 포션, 철검,  |  위 아이템들을 획득했습니다.", Notices(game));

            // The ad reward must leave a Potion_1 stack of exactly 2.
            game.Do("Lobby_ShopSystem.PotionAdsShow");
            Assert.Equal(2, game.Hero.Inventory.Single(i => i.Key == "Potion_1").Amount);
        }

        [Fact]
        public void ARubyPurchaseIsUnpaidOnTheStandInAndPaysOnlyWhenATestSaysSo()
        {
            Game game = Lobby();
            // With paying mode off, the purchase fails, is logged as OnPurchaseFailed, and grants
            // no rubies.
            game.Do("IAPmanager.Buy_Ruby_1100");
            Assert.Equal(0, game.Hero.Ruby);
            Assert.Contains(game.Log, l => l.StartsWith("OnPurchaseFailed"));

            // Paying mode is switched on only around this single purchase and turned off again, so
            // later purchases start unpaid. The purchase must grant 55 rubies.
            UnityEngine.Purchasing.UnityPurchasing.SetPayingForTest(true);
            game.Do("IAPmanager.Buy_Ruby_5500");
            UnityEngine.Purchasing.UnityPurchasing.SetPayingForTest(false);

            Assert.Equal(55, game.Hero.Ruby);
        }

        [Fact]
        public void AnUpgradeTakesTheRowsGemsAndOnlyASuccessRaisesTheItem()
        {
            Game game = Lobby();
            game.Hero.Gem = 1000;
            game.Do("Lobby_UISystem.OnClickIcon BlackSmith");
            List<string> screen = game.Screen();
            // The gem line reads held/cost, and at upgrade level 0 the cost is 1.
            Assert.Contains("W_Gem: 1000/1", screen);
            Assert.Contains(screen, l => l.StartsWith("S_Specific: 강화시 능력치 :"));

            bool failed = false;
            bool succeeded = false;
            // The loop makes up to 40 attempts until both a failure and a success have been seen.
            // Each attempt costs level + 1 gems whatever the outcome; at level 2, for example, it
            // costs 3. A failure keeps the level and DefRatePlus; a success adds one level and
            // multiplies DefRatePlus by 1.1, compared to 5 decimals.
            for (int i = 0; i < 40 && !(failed && succeeded); i++)
            {
                Item shield = game.Hero.Shield;
                int level = shield.UpgradeNum;
                float defence = shield.DefRatePlus;
                int gems = game.Hero.Gem;
                game.Do("Lobby_UpgradeSystem.OnClickUpgrade_Shield");
                Assert.Equal(gems - (level + 1), game.Hero.Gem);
                if (shield.UpgradeNum == level)
                {
                    failed = true;
                    Assert.Equal(defence, shield.DefRatePlus);
                }
                else
                {
                    succeeded = true;
                    Assert.Equal(level + 1, shield.UpgradeNum);
                    Assert.Equal(defence * 1.1f, shield.DefRatePlus, 5);
                }
            }
            Assert.True(failed && succeeded);

            // At level 20 the upgrade changes nothing and charges nothing. The screen shows +20
            // and a next cost of 21, and no exception may be logged.
            game.Hero.Weapon.UpgradeNum = 20;
            int before = game.Hero.Gem;
            game.Do("Lobby_UpgradeSystem.OnClickUpgrade_Weapon");
            Assert.Equal(new[] { 20, before }, new[] { game.Hero.Weapon.UpgradeNum, game.Hero.Gem });
            screen = game.Screen();
            Assert.Contains("Top_Gang_W: +20", screen);
            Assert.Contains("W_Gem: " + before + "/21", screen);
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));

            game.Hero.Weapon.UpgradeNum = 0;
            game.Hero.Gem = 0;
            // With no gems the upgrade is refused and both values stay at 0.
            game.Do("Lobby_UpgradeSystem.OnClickUpgrade_Weapon");
            Assert.Equal(0, game.Hero.Weapon.UpgradeNum);
            Assert.Equal(0, game.Hero.Gem);
        }

        [Fact]
        public void ACouponGivesItsRewardOnce()
        {
            Game game = Lobby();
            CouponSystem coupon = game.Script<CouponSystem>();
            // The code is typed into the input field before it is submitted. The first submit
            // grants 10 rubies and 10 gems, and the second only shows the already-used notice.
            game.Type("CouponSystem.CouponCodeInput", "hero2018");

            game.Do("CouponSystem.OnClickOkCode");
            Assert.Equal("루비 10, 강화석 10개 지급되었습니다. 감사합니다.", coupon.Notice.text);
            game.Do("CouponSystem.OnClickOkCode");
            Assert.Equal("이미 사용된 쿠폰 코드 입니다.", coupon.Notice.text);
            Assert.Equal(new[] { 10, 10 }, new[] { game.Hero.Ruby, game.Hero.Gem });

            game.Type("CouponSystem.CouponCodeInput", "nothing");
            // An unknown code shows the invalid-code notice.
            game.Do("CouponSystem.OnClickOkCode");
            Assert.Equal("잘못된 쿠폰 코드입니다. 다시 확인해주세요.", coupon.Notice.text);
        }

        [Fact]
        public void SoundAndShakeTogglesMuteTheSourcesAndKeepTheCameraStill()
        {
            Game game = Lobby();
            // Each toggle is pressed once from its default state, which must mute every
            // AudioSource on System and show the Off marker.
            game.Do("Lobby_UISystem.OnClickSound");
            game.Do("Lobby_UISystem.OnClickShake");
            Assert.All(GameObject.Find("System").GetComponents<AudioSource>(), s => Assert.True(s.mute));
            Assert.True(game.Script<Lobby_UISystem>().SoundOff.transform.Find("Off").gameObject.activeSelf);

            game.Do("Lobby_UISystem.OnClickSave");
            Assert.Contains("Canvas/NotifyPanelPrefab(Clone)/Window/Name: 성공적으로 저장 되었습니다.", Notices(game));

            // Both settings must survive a load of the Battle scene. The audio stays muted, and
            // with shake off, setting shakeDuration must neither move the camera nor count the
            // duration down.
            SceneManager.LoadScene("Battle");
            game.Wait(1f);
            Assert.All(GameObject.Find("System").GetComponents<AudioSource>(), s => Assert.True(s.mute));
            Assert.True(GameObject.Find("Main Camera").GetComponent<AudioSource>().mute);
            CameraShaker shaker = game.Script<CameraShaker>();
            shaker.shakeDuration = 0.35f;
            game.Wait(0.2f);
            Assert.Equal(0f, shaker.camTransform.localPosition.x);
            Assert.Equal(0.35f, shaker.shakeDuration);
        }

        [Fact]
        public void QuitSavesAndEndsThePlayerAndTheLinksOpen()
        {
            Game game = Lobby();
            // Cafe and Review each log one "[open] http" line, while Credit shows a notice instead
            // of opening a link.
            game.Do("Lobby_UISystem.OnClickCafe");
            game.Do("Lobby_UISystem.OnClickReview");
            game.Do("Lobby_UISystem.OnClickCredit");
            Assert.Equal(2, game.Log.Count(l => l.StartsWith("[open] http")));
            Assert.Contains("Canvas/NotifyPanelPrefab(Clone)/Window/Name: Credit  | ", Notices(game));

            game.Hero.Gem = 42;
            // Run returns false for the quit command, and the gem value set just before must be
            // found again after the reload.
            Assert.False(Player.Commands.Run("Lobby_UISystem.OnClickQuit"));

            game.On("a", "LobbyLhamed");
            Assert.Equal(42, game.Hero.Gem);
        }

        [Fact]
        public void SavedDataCarriesIntoTheNextSceneAndARestartUntilReset()
        {
            Game game = Lobby();
            game.Hero.Money = 123;
            // GoBattle loads StageOnly, and Money is carried both into that scene and into a
            // reload of the lobby.
            game.Do("Lobby_UISystem.GoBattle");
            Assert.Equal("StageOnly", game.Scene);
            Assert.Equal(123UL, game.Hero.Money);

            game.On("a", "LobbyLhamed");
            Assert.Equal(123UL, game.Hero.Money);
            // Reset clears the saved hero, so Name becomes null and a fresh Title load shows an
            // empty name and the account panel.
            game.Do("TestInven.Reset");
            Assert.Null(game.Hero.Name);

            game.On("a", "Title");
            Assert.Equal(string.Empty, game.Hero.Name);
            Assert.Contains(game.Screen(), l => l.StartsWith("Panel_Account/"));
        }

        [Fact]
        public void TheTestHelpersGiveGoAndLog()
        {
            Game game = Lobby();
            // The helpers add Card_B and Card_R, then Potion_0, in exactly that order.
            game.Do("TestInven.GiveCard");
            game.Do("TestInven.GivePotion");
            Assert.Equal(new[] { "Card_B", "Card_R", "Potion_0" }, game.Hero.Inventory.Select(i => i.Key));

            // TESTROOT.OnClick logs a JSON object whose first field is an empty AIKey.
            game.Do("TESTROOT.OnClick");
            Assert.Contains(game.Log, l => l.StartsWith("{\"AIKey\":\"\""));

            game.Do("TestInven.Ranking");
            // GoPvP loads the PVP scene, and after a return to the lobby GoBattle loads Battle.
            game.Do("TestInven.GoPvP");
            Assert.Equal("PVP", game.Scene);
            game.On("a", "LobbyLhamed");
            game.Do("TestInven.GoBattle");
            Assert.Equal("Battle", game.Scene);
        }
    }
}
