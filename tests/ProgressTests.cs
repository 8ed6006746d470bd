// The progress jobs through the player's scenes: the results of a run (23), the planets (24), the
// rank tickets and rank rewards (25), the ranking and profiles (26), the achievements, leaderboard
// and social login (27); then the rules they rest on.
using System.Collections.Generic;
using AlsaVo;
using GameBackend;
using Player;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// Finds the UI Text component held in the named field of owner through Inspector and
        /// returns its current string, so tests can compare the labels on screen.
        /// </summary>
        private static string Text(Object owner, string field)
        {
            return Inspector.Get<Text>(owner, field).text;
        }

        /// <summary>A returning player: a fresh start whose tutorial is over (its step advanced past the last).</summary>
        private static Planet Veteran()
        {
            // Clears the achievements and leaderboard scores recorded in earlier tests, so checks
            // such as a single 600 score or an exact list of achievement keys see only this test's
            // posts.
            SignInStandIn.Achievements.Clear();
            SignInStandIn.Scores.Clear();
            Planet p = Harness.FreshStart();
            // Stops the tutorial before setting its index to 10, so the lobby starts with no
            // tutorial step waiting.
            TutorialManager.Instance.StopAndMoveNextIndex();
            TutorialManager.Instance.TutorialIndex = 10;
            return p;
        }

        /// <summary>The owned guns go into the tank's first two slots (where a drag ends), then the battle button starts a run.</summary>
        private static void StartRun(Planet p)
        {
            // Equips only when the tank has no weapon, so guns a test equipped itself (such as the
            // piggy bank test) stay in place, and a second run in the same test reuses the guns
            // already equipped.
            if (!TankManager.Instance.IsTankHasAnyWeapone())
            {
                TankManager.Instance.TankSlotList[0].EquipItem(PlayerDataSaveManager.Instance.mainGunItems[0], true);
                TankManager.Instance.TankSlotList[1].EquipItem(PlayerDataSaveManager.Instance.subGunItems[0], true);
                // Lets the equip settle for 0.2 seconds before the battle button reads the slots.
                Harness.Run(0.2f);
            }
            p.Buttons.OnClickBattleBtn();
            // Fails with a message if the tank does not report being in a game within 5 seconds;
            // the following second lets the run's opening play out.
            Assert.True(Harness.RunUntil(() => TankManager.Instance.isOnGame, 5f), "the run did not start");
            Harness.Run(1f);
        }

        /// <summary>An enemy killed by a hit: it posts its death and pays its coins.</summary>
        internal static void Kill(double coins)
        {
            // Each call makes a new enemy, so kills never share state. The coin reward goes into a
            // non-public field through Set, and dropping Current_Hp to 0 is what starts the death
            // that posts and pays.
            IngameEnemy zombie = new GameObject("Zombie").AddComponent<IngameEnemy>();
            zombie.Set("rewardCoin", coins);
            zombie.Current_Hp = 0;
        }

        /// <summary>The tank dies (IngameTank posts the end of the run), then the game-over clip plays and runs its events.</summary>
        private static void EndRun(Planet p)
        {
            // The end event is posted with the tank as sender, and the 3 seconds let the game-over
            // clip reach its events before any check.
            EventManager.Instance.EventPost(ConstValue.EventInGameEnd, p.Tank);
            Harness.Run(3f);
        }

        private static EquipableItem[] Equipped()
        {
            // Lists the items in slot order and skips empty slots, so after StartRun index 0 is
            // slot 0's main gun and index 1 is the sub gun.
            return TankManager.Instance.TankSlotList.FindAll(s => s.item != null).ConvertAll(s => s.item).ToArray();
        }

        [Fact]
        public void RunEndShowsTheResultsAndTheRewardIsPaidOnce()
        {
            Planet p = Veteran();
            StartRun(p);
            for (int i = 0; i < 5; i++)
            {
                Kill(100);
            }
            // Five kills worth 100 each give 500 reward coins before the boss.
            Assert.Equal(500, CoinCalculator.Instance.RewardCoinFromGame);
            // The boss's death also kills the zombies still out, and they pay their coins.
            EventManager.Instance.EventPost(ConstValue.EventBossDestory, null);
            EquipableItem[] guns = Equipped();
            Assert.Equal(2, guns.Length);
            // Damages of 100 and 300 add up to the 400 total checked below. The rows come out with
            // the highest share first: 300/400 gives 75.0 %, then 100/400 gives 25.0 %, and only
            // the top row carries the best mark.
            guns[0].TotalDamageFromCurrentGame = 100;
            guns[1].TotalDamageFromCurrentGame = 300;
            EndRun(p);

            Assert.True(p.GameOverCanvas.GetComponent<Canvas>().enabled);
            Assert.Contains("GameOverIntro", p.GameOver.GetComponent<Animator>().PlayedStates);
            Assert.Contains("BtnUp", p.GameOver.GetComponent<Animator>().Triggers);
            // After five kills and a boss the score is 600. It is both the score and the previous
            // best because this is the first run, and the label counts 6 zombies and 1 boss.
            Assert.StartsWith("600", Text(p.GameOver, "scoreText"));
            Assert.StartsWith("600", Text(p.GameOver, "prevBestText"));
            Assert.Equal(string.Format(ConstValue.normalAndBossZombieKillCountFormat, 6, 1), Text(p.GameOver, "topRateText"));
            double coins = CoinCalculator.Instance.GetCoinFromThisGame();
            Assert.True(coins >= 500);
            // The coins shown must match the calculator's figure, which is at least the 500 earned
            // from kills.
            Assert.Equal(coins.ToStringInt(), Text(p.GameOver, "coinFromThisGameText"));
            Assert.Equal("X4", Text(p.GameOver, "luckyCoinTimeText"));
            Assert.StartsWith("400", Text(p.GameOver, "totalDamageText"));
            GunDamageList[] rows = GunDamageCalculator.Instance.GetComponentsInChildren<GunDamageList>();
            // The two guns and the tank's built-in hidden gun, which dealt nothing.
            Assert.Equal(new[] { "75.0 %", "25.0 %", "0.0 %" }, System.Array.ConvertAll(rows, r => Text(r, "dmgRateText")));
            Assert.True(Inspector.Get<GameObject>(rows[0], "bestMarkObj").activeSelf);
            Assert.False(Inspector.Get<GameObject>(rows[1], "bestMarkObj").activeSelf);
            Assert.Equal(600, PlayerDataSaveManager.Instance.PlayerData.BestScore);
            Assert.Equal(1, PlayerDataSaveManager.Instance.PlayerData.BestStageIndex);
            // A new best is posted to the leaderboard exactly once, with the value 600.
            Assert.Equal(new List<long> { 600 }, SignInStandIn.Scores["LEADERBOARD_ID_0"]);

            // Two quick taps, a pause and then a third tap must still add the coins only once: the
            // final balance equals the coins of this game.
            Harness.Click(p.RewardBtn);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Assert.Equal(coins, TankManager.Instance.Coin);
            // Collecting the reward fades back to the main canvas and hides the game-over canvas.
            Assert.Equal(ConstValue.FadeMainCanvasIndex, FadeInOutManager.Instance.CurrentActiveIndex);
            Assert.False(p.GameOverCanvas.GetComponent<Canvas>().enabled);
            StageTotals sent = GameServer.FindLocalUser(Init.LocalUserId).Stage;
            // The server's totals record one post: the reward coins, best score 600, best stage 1,
            // 6 kills and 1 play.
            Assert.Equal(new object[] { coins, 600.0, 1, 6, 1, 1 }, new object[] { sent.RewardCoin, sent.BestScore, sent.BestStage, sent.ZombieKillCount, sent.PlayCount, sent.Posts });
        }

        [Fact]
        public void PlanetSwiperLocksByTheBestPlanetAndEnteringLoadsThatPlanet()
        {
            Planet p = Veteran();
            Button planetBtn = p.Buttons.planetBtn.GetComponent<Button>();
            Harness.Click(planetBtn);
            Assert.True(p.Planets.IsPlanetPanelOn);
            SwiperList[] pages = p.Planets.swiperWrapper.List;
            // With the best planet at 0, only page 0 is unlocked and the current planet reads as
            // still in progress.
            Assert.Equal(new[] { false, true, true, true, true, true }, System.Array.ConvertAll(pages, page => ((PlanetList)page).IsLocked));
            Assert.Equal(Language.Instance.Get("planetPanel", "conquereOnGoin"), Text(p.Planets, "planetStateBottomText"));
            // The first tap on page 1 only selects it and shows its title and locked label. The
            // second tap tries to enter, so the message about clearing the previous planet appears
            // and the scene stays NewPlay0.
            pages[1].OnPointerClick(null);
            Harness.Run(1f);
            Assert.Equal("DEAD ROAD", Text(p.Planets, "planetTitleText"));
            Assert.Equal(Language.Instance.Get("planetPanel", "locked"), Text(p.Planets, "planetStateBottomText"));
            pages[1].OnPointerClick(null);
            Harness.Run(1f);
            Assert.Equal(ConstValue.clearPrevPlanetMsg, Text(MessageManager.Instance, "messageText"));
            Assert.Equal("NewPlay0", SceneManager.GetActiveScene().name);

            // Beating planet 0's last boss raises the best planet (LastIngameBoss).
            TankManager.Instance.BestAreaIndex = 1;
            // Closing and reopening the panel is what makes the pages read the raised best planet
            // again.
            Harness.Click(p.PlanetBackBtn);
            Assert.False(p.Planets.IsPlanetPanelOn);
            Harness.Click(planetBtn);
            Assert.False(((PlanetList)pages[1]).IsLocked);
            Assert.Equal(Language.Instance.Get("planetPanel", "conquereCompleted"), Text(p.Planets, "planetStateBottomText"));
            // Tapping the planet already being played closes the panel without loading anything.
            pages[0].OnPointerClick(null);
            Assert.False(p.Planets.IsPlanetPanelOn);
            Harness.Click(planetBtn);
            // Select, then tap again to enter: this loads NewPlay1 with its own spawn manager type
            // and sets the current planet index to 1.
            pages[1].OnPointerClick(null);
            Harness.Run(1f);
            pages[1].OnPointerClick(null);
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "NewPlay1" && Scenes.LobbyLoaded(), 30f));
            Assert.IsType<DeadRoadSpawnManager>(MonsterSpawnManager.Instance);
            Assert.Equal(1, TankManager.Instance.CurrentPlanetIndex);
            // After a restart the game reopens on planet 1 and the best planet is still 1, so both
            // were saved.
            Harness.Restart();
            Assert.Equal("NewPlay1", SceneManager.GetActiveScene().name);
            Assert.Equal(1, TankManager.Instance.BestAreaIndex);
        }

        [Fact]
        public void RankTicketsAreShownAndSpentAndRankRewardsAreClaimedOnce()
        {
            Planet p = Veteran();
            DataRankBattleTicket ticket = (DataRankBattleTicket)PlayerDataSaveManager.Instance.treasureItems.Find(item => item is DataRankBattleTicket);
            // Adding 60 and checking that 10 remains after BuyProcess confirms the ticket's price
            // was taken in diamonds.
            TankManager.Instance.AddDia(60);
            Assert.True(ticket.BuyProcess());
            Assert.Equal(10, TankManager.Instance.Dia);
            Harness.Click(p.Buttons.planetBtn.GetComponent<Button>());
            Harness.Run(1f);
            EventTicketView view = Object.FindObjectOfType<EventTicketView>();
            // The planet panel's ticket view shows the single ticket at full alpha.
            Assert.StartsWith("1", Text(view, "coinText"));
            Assert.Equal(1f, view.ViewAlpha);
            // Asking for more tickets than are held fails and spends nothing; spending the one
            // ticket succeeds and both the count and the label drop to 0.
            Assert.False(ticket.Use(2));
            Assert.True(ticket.Use(1));
            Harness.Run(1f);
            Assert.Equal(0, ticket.GetTicketAmount);
            Assert.StartsWith("0", Text(view, "coinText"));

            // A run's new best (ScoreCalculator) moves the badge and opens the ranks reached.
            ScoreCalculator.Instance.BestScore = 25000;
            Harness.Run(1f);
            Assert.Equal("rank2", Inspector.Get<Image>(p.RankBadge, "rankImg").sprite.name);
            Harness.Click(p.RankBadge.GetComponent<Button>());
            Assert.True(p.Ranks.IsRankPanelOn);
            Assert.Equal(RankGroupManager.Instance.GetRankDataByIndex(2).rankName, Text(p.Ranks.infoListGroup.GetComponentInChildren<RankInfo>(), "valueText"));
            Assert.Equal(2, p.Ranks.GetCountOfItemAbleToGet);
            Button claim1 = p.Ranks.rankLists[1].GetComponentInChildren<Button>();
            // A double tap on rank 1's button and a tap on rank 3, which is not reached, together
            // pay only rank 1's 2000 coins.
            Harness.Click(claim1);
            Harness.Click(claim1);
            Harness.Click(p.Ranks.rankLists[3].GetComponentInChildren<Button>());
            Assert.Equal(2000, TankManager.Instance.Coin);
            Assert.True(Inspector.Get<GameObject>(p.Ranks.rankLists[1], "alreadyGetCheckObj").activeSelf);
            // Index 1 is now marked as taken, index 2 is still open, and the claimable count drops
            // to 1.
            Assert.Equal(new[] { true, true, false, false, false, false }, PlayerDataSaveManager.Instance.PlayerData.rankQuestRewardHasGotten.ToArray());
            Assert.Equal(1, p.Ranks.GetCountOfItemAbleToGet);
            // Claiming rank 2 raises the 10 diamonds left from the ticket purchase to 60.
            Harness.Click(p.Ranks.rankLists[2].GetComponentInChildren<Button>());
            Assert.Equal(60, TankManager.Instance.Dia);
        }

        [Fact]
        public void RankingOpensEachRankersProfileAndTheOwnOneAndGoesBack()
        {
            Planet p = Veteran();
            // This trophy count is checked on the player's own profile further down.
            PlayerDataSaveManager.Instance.PlayerData.obtainTrophiesData[1].obtainCount = 3;
            // Only slot 1 gets a gun, which makes the player's own profile read -1,0,-1 at the
            // end.
            TankManager.Instance.TankSlotList[1].EquipItem(PlayerDataSaveManager.Instance.subGunItems[0], true);
            // Saves so that the ranking scene reads this data for the player's own entry.
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            // Records the exception count here, so the check at the end covers only what happens
            // during the ranking visit.
            int before = Harness.Exceptions().Count;
            // The rivals are drawn at random: a fixed draw gives the rankers the checks below need.
            UnityEngine.Random.InitState(3);
            Harness.Click(p.RankingBtn);
            // Waits until the ranking scene's manager exists and has loaded every entry.
            Assert.True(Harness.RunUntil(() => RankingManager.Instance != null && RankingManager.Instance.IsLoadAll, 10f));
            Harness.Run(0.5f);
            Planet r = Scenes.CurrentRanking;
            RankingView[] rows = r.RankingList.transform.GetChild(0).GetComponentsInChildren<RankingView>();
            PlayerSaveData[] rankers = RankingManager.Instance.GetRankingDatas();
            Assert.Equal(10, rows.Length);
            // Order numbers start at 1, so the second row shows "2".
            Assert.Equal("2", Text(rows[1], "orderText"));
            // A ranker other than the first, whose tank differs from the first ranker's in weapons and from its own first tank in promotion.
            int k = System.Array.FindIndex(rankers, d => d != rankers[0] && Slots(d, d.currentUsedTankIndex) != Slots(rankers[0], d.currentUsedTankIndex)
                && d.tankDatas[d.currentUsedTankIndex].currentPromotionLevel != d.tankDatas[0].currentPromotionLevel);
            // Choosing a ranker that differs both in weapons and in promotion level means a
            // profile left over from an earlier view, or one built from the wrong tank, fails the
            // slot and sprite checks below.
            Assert.True(k > 0);
            // Each ranker's tank fires its weapons from the scene's pools for a while.
            foreach (RankingView row in rows)
            {
                Harness.Click(row.GetComponent<Button>());
                Harness.Run(2f);
                Harness.Click(r.RankingBackBtn);
            }
            Harness.Click(rows[k].GetComponent<Button>());
            Harness.Run(1f);
            // Index 1 of the ranking views is the profile page and index 0 is the list.
            Assert.Equal(1, r.RankingViews.CurrentIndex);
            int tank = rankers[k].currentUsedTankIndex;
            Assert.Equal(Slots(rankers[k], tank), Shown(r, tank));
            // The tank sprite's name is built from the tank index and that tank's promotion level.
            Assert.Equal("tank" + tank + "_" + rankers[k].tankDatas[tank].currentPromotionLevel, Inspector.Get<SpriteRenderer>(r.ProfileTank, "tankSr").sprite.name);

            Harness.Click(r.RankingBackBtn);
            // After a ranker on the first tank with a weapon where the player has none, the own profile shows that slot empty.
            int m = System.Array.FindIndex(rankers, d => d.currentUsedTankIndex == 0 && (d.slotDatas[0].weaponIndex[0] != -1 || d.slotDatas[0].weaponIndex[2] != -1));
            Assert.True(m >= 0);
            Harness.Click(rows[m].GetComponent<Button>());
            Harness.Run(1f);
            Harness.Click(r.RankingBackBtn);
            Assert.Equal(0, r.RankingViews.CurrentIndex);
            Harness.Click(Inspector.Get<RankingView>(r.RankingList, "myRankList").GetComponent<Button>());
            Harness.Run(1f);
            Assert.Equal(1, r.RankingViews.CurrentIndex);
            // The own profile shows slot 0 empty, item 0 in slot 1 and slot 2 empty, even though
            // the previous profile had a weapon in slot 0 or slot 2.
            Assert.Equal("-1,0,-1", Shown(r, 0));
            Assert.Equal("3", Text(r.Profile.GetComponentsInChildren<TrophyList>()[1], "amountText"));
            // No exception may be raised by any of the profile views, including the weapons firing
            // from the pools.
            BattleTests.NoNewExceptions(before);
            Harness.Click(r.RankingBackBtn);
            // The first back returns from the profile to the list, and the second leaves the
            // ranking scene for the lobby, which destroys RankingManager.
            Harness.Click(r.RankingBackBtn);
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "NewPlay0" && Scenes.LobbyLoaded(), 30f));
            Assert.True(RankingManager.Instance == null);
        }

        private static string Slots(PlayerSaveData data, int tank)
        {
            // Joins the weapon indices into one string, so the != comparison used in the ranker
            // search compares whole slot layouts by content.
            return string.Join(",", data.slotDatas[tank].weaponIndex);
        }

        /// <summary>The item index in each slot of the profile tank's slot group (-1 empty).</summary>
        private static string Shown(Planet ranking, int tank)
        {
            // Reads the profile tank's non-public slotGroups array, picks the group for the given
            // tank and lists each slot's item index, with -1 for an empty slot, in the same form
            // as Slots.
            List<TankSlot> slots = Inspector.Get<PelranoScripts.Tank.TankSlotGroup[]>(ranking.ProfileTank, "slotGroups")[tank].tankSlots;
            return string.Join(",", slots.ConvertAll(slot => slot.item == null ? -1 : slot.item.GetItemIndex()));
        }

        [Fact]
        public void LeaderboardAchievementsAndSocialLoginFromTheLobby()
        {
            // Sign-in is set to fail and start signed out. The finally block restores only
            // SignInSucceeds, so later tests can sign in again.
            SignInStandIn.SignInSucceeds = false;
            SignInStandIn.SignedIn = false;
            try
            {
                Planet p = Veteran();
                // Baseline counts, so each button is checked to open its UI exactly once, even
                // while signed out.
                int boards = SignInStandIn.LeaderboardUIShown, achievements = SignInStandIn.AchievementsUIShown;
                Harness.Click(p.Buttons.leaderBoardBtn.GetComponent<Button>());
                Harness.Click(p.Buttons.achievementsBtn.GetComponent<Button>());
                Assert.Equal(boards + 1, SignInStandIn.LeaderboardUIShown);
                Assert.Equal(achievements + 1, SignInStandIn.AchievementsUIShown);
                Harness.Run(1.5f);
                // After 1.5 seconds of being signed out, the lobby shows both the social guide
                // button and the login button.
                Assert.True(p.SocialGuideBtn.gameObject.activeSelf);
                Assert.True(p.SocialLoginBtn.gameObject.activeSelf);

                SignInStandIn.SignInSucceeds = true;
                // The guide opens a callback alert whose button now signs in. That stores the
                // player id in the user data and reloads the lobby, which gives a new current
                // planet.
                Harness.Click(p.SocialGuideBtn);
                CallbackAlert alert = p.MainCanvas.Find("AlertManager").Find("CallbackAlert").GetComponent<CallbackAlert>();
                Assert.True(alert.IsAlertOn);
                Assert.Equal(Language.Instance.Get("socialGuide", "connectSocial"), Text(alert, "callbackBtnText"));
                Harness.Click(Inspector.Get<Button>(alert, "callBackBtn"));
                Assert.Equal(SignInStandIn.PlayerId, User.data.google_play_game_uid);
                Assert.True(Harness.RunUntil(() => Scenes.CurrentPlanet != p && Scenes.LobbyLoaded(), 30f));
                Harness.Run(1.5f);
                // The reloaded lobby hides the login button and shows the signed-in state.
                Assert.False(Scenes.CurrentPlanet.SocialLoginBtn.gameObject.activeSelf);
                Assert.True(Scenes.CurrentPlanet.SocialLogin.transform.Find("SignedIn").gameObject.activeSelf);
            }
            finally
            {
                // Restores successful sign-in even when an assertion above fails.
                SignInStandIn.SignInSucceeds = true;
            }
        }

        [Fact]
        public void RewardMultipliersTheLuckyRewardByAdAndPlayAgain()
        {
            Planet p = Veteran();
            PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble = true;
            // An equipped piggy bank adds its value in percent (20 here) to the round's coins. The
            // data has none (no item or language key "Piggy bank"), so a copy of the sub gun is
            // named so once equipped.
            DataWeaponItem piggy = Object.Instantiate(PlayerDataSaveManager.Instance.subGunItems[0]);
            // Sets the copy's first ability value to 20, which is the percent added to the round's
            // coins.
            piggy.abilities[0].defaultValue = 20;
            TankManager.Instance.TankSlotList[0].EquipItem(PlayerDataSaveManager.Instance.mainGunItems[0]);
            TankManager.Instance.TankSlotList[1].EquipItem(piggy);
            piggy.itemNameKey = "Piggy bank";
            StartRun(p);
            for (int i = 0; i < 5; i++)
            {
                Kill(100);
            }
            EndRun(p);
            // 500 from kills, plus 20 % from the piggy bank, times 2 for the doubled coins gives
            // 1200. The lucky reward is 4800, which is 500 × 1.2 × 8, matching the X8 on its
            // label.
            Assert.Equal(1200, CoinCalculator.Instance.GetCoinFromThisGame(), 3);
            Assert.Equal(4800, CoinCalculator.Instance.GetLuckCoin(), 3);
            Assert.Equal(new[] { "X2", "X8" }, new[] { Text(p.GameOver, "coinTimeText"), Text(p.GameOver, "luckyCoinTimeText") });

            // The first lucky tap shows one video and pays 4800. The second lucky tap and the
            // normal reward tap that follow add nothing more, so both the balance and the server
            // total stay at 4800.
            int videos = MopubController.VideosShown;
            Harness.Click(p.LuckyRewardBtn);
            Harness.Run(2f);
            Harness.Click(p.LuckyRewardBtn);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Assert.Equal(videos + 1, MopubController.VideosShown);
            Assert.Equal(4800, TankManager.Instance.Coin, 3);
            Assert.Equal(4800, GameServer.FindLocalUser(Init.LocalUserId).Stage.RewardCoin, 3);

            // Play again starts a new run straight from the results and fades to the in-game
            // canvas.
            Harness.Click(p.PlayAgainBtn);
            Assert.True(Harness.RunUntil(() => TankManager.Instance.isOnGame, 5f));
            Assert.Equal(ConstValue.FadeInGameCanvasIndex, FadeInOutManager.Instance.CurrentActiveIndex);
        }

        [Fact]
        public void ATapOnTheNormalRewardWhileTheAdRewardFadesInIsIgnored()
        {
            Planet p = Veteran();
            StartRun(p);
            Kill(100);
            EndRun(p);
            // The two rewards must differ, or the check below could not tell which one was paid.
            double lucky = CoinCalculator.Instance.GetLuckCoin();
            Assert.NotEqual(lucky, CoinCalculator.Instance.RewardCoinFromGame);

            // The normal reward is tapped only 0.1 seconds after the lucky one, while the ad
            // reward is still fading in. Only the lucky amount reaches both the balance and the
            // server.
            Harness.Click(p.LuckyRewardBtn);
            Harness.Run(0.1f);
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);
            Assert.Equal(lucky, TankManager.Instance.Coin, 3);
            Assert.Equal(lucky, GameServer.FindLocalUser(Init.LocalUserId).Stage.RewardCoin, 3);
        }

        [Fact]
        public void BestScoreAndStageKeepTheHighestKillsReachAchievementsAndTheReviewIsAskedOnce()
        {
            Planet p = Veteran();
            // Starting at 998, one zombie and two bosses bring the kill count to 1001, past 1000.
            // This records the two achievement keys in the order they were posted.
            AchievementManager.Instance.ZombieKillCount = 998;
            StartRun(p);
            Kill(10);
            EventManager.Instance.EventPost(ConstValue.EventBossDestory, null);
            EventManager.Instance.EventPost(ConstValue.EventBossDestory, null);
            EndRun(p);
            double best = PlayerDataSaveManager.Instance.PlayerData.BestScore;
            // Two boss deaths in one run give best stage 2.
            Assert.Equal(2, ScoreCalculator.Instance.BestStageIndex);
            Assert.Equal(1001, AchievementManager.Instance.ZombieKillCount);
            Assert.Equal(new[] { "ACHIEVEMENT_ID_0", "ACHIEVEMENT_ID_6" }, new List<string>(SignInStandIn.Achievements.Keys).ToArray());
            Assert.Equal(4, CoinCalculator.Instance.GetLuckCoinTime());

            // The second best stage past 1 asks whether the game is fun, then for a review.
            CallbackAlert alert = p.MainCanvas.Find("AlertManager").Find("CallbackAlert").GetComponent<CallbackAlert>();
            // The first alert's button leads to a second alert, and the second one's button opens
            // the store page and marks the user as having reviewed.
            Assert.True(alert.IsAlertOn);
            Harness.Click(Inspector.Get<Button>(alert, "callBackBtn"));
            Harness.Run(1f);
            Assert.True(alert.IsAlertOn);
            Harness.Click(Inspector.Get<Button>(alert, "callBackBtn"));
            Harness.Run(1f);
            Assert.Contains("market://details?id=net.alsavo.madtank", Application.OpenedUrls);
            Assert.True(Init.IsUserReviewed);
            // Collecting the reward returns to the lobby before the second run.
            Harness.Click(p.RewardBtn);
            Harness.Run(2f);

            StartRun(p);
            Kill(10);
            EndRun(p);
            // A lower second run leaves the best score and stage unchanged, hides the new-record
            // line, shows the kept best as the previous best and posts no second leaderboard
            // score.
            Assert.Equal(best, PlayerDataSaveManager.Instance.PlayerData.BestScore);
            Assert.Equal(2, ScoreCalculator.Instance.BestStageIndex);
            Assert.False(Inspector.Get<GameObject>(p.GameOver, "newRecoredLineObj").activeSelf);
            Assert.Equal(best.ToStringInt(), Text(p.GameOver, "prevBestText"));
            Assert.Single(SignInStandIn.Scores["LEADERBOARD_ID_0"]);
            // The lucky multiplier of this run lies between 2 and 4, and with a single 10-coin
            // kill the lucky coins are exactly that multiplier times 10.
            Assert.InRange(CoinCalculator.Instance.GetLuckCoinTime(), 2, 4);
            Assert.Equal(CoinCalculator.Instance.GetLuckCoinTime() * 10, CoinCalculator.Instance.GetLuckCoin());
            // The review is not asked a second time.
            Assert.False(alert.IsAlertOn);
        }

        [Fact]
        public void RankThresholdsGaugesAndTheBadgesOffer()
        {
            Planet p = Veteran();
            double[] scores = { 0, 4999, 5000, 19999, 20000, 1e9 };
            // The thresholds sit at 5000 and 20000: 4999 stays at rank 0, 19999 stays at rank 1,
            // and a huge score lands on the last rank, index 5.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 5 }, System.Array.ConvertAll(scores, score => p.Ranks.GetRankDataByBestScore(score).index));
            // A score of 10000 between 5000 and 20000 fills rank 2's gauge to 0.25, and a score
            // past 20000 fills it no further than 1.
            Assert.Equal(0.25, p.Ranks.rankLists[2].GetCurrentFillAmount(10000, 20000, 5000));
            Assert.Equal(1, p.Ranks.rankLists[2].GetCurrentFillAmount(25000, 20000, 5000));

            // At 10000 only rank 1 is claimable. Its gauge is full, rank 2's is partly filled and
            // rank 3's is empty, and the badge shows rank 1 with the same 0.25 fill.
            ScoreCalculator.Instance.BestScore = 10000;
            Harness.Run(1f);
            Assert.Equal(new[] { false, true, false, false, false, false }, p.Ranks.rankLists.ConvertAll(row => row.RankListData.IsAbleToGet).ToArray());
            Assert.Equal(new[] { 1f, 0.25f, 0f }, p.Ranks.rankLists.GetRange(1, 3).ConvertAll(row => Inspector.Get<Image>(row, "fillImg").fillAmount).ToArray());
            Assert.Equal("rank1", Inspector.Get<Image>(p.RankBadge, "rankImg").sprite.name);
            Assert.Equal(0.25f, Inspector.Get<Image>(p.RankBadge, "gageBar").fillAmount);
            // The badge offers the next unclaimed reward: rank 1's image first, then rank 2's once
            // rank 1 has been claimed.
            Image offer = Inspector.Get<ImageGroupInSlot>(p.RankBadge, "imageGroup").GetComponentInChildren<Image>();
            Assert.Equal("rankReward1", offer.sprite.name);
            Harness.Click(p.RankBadge.GetComponent<Button>());
            Harness.Click(p.Ranks.rankLists[1].GetComponentInChildren<Button>());
            Assert.Equal("rankReward2", offer.sprite.name);
            Assert.False(p.Ranks.rankLists[1].RankListData.IsAbleToGet);
            // The back button inside the rank canvas closes the rank panel.
            Harness.Click(p.Ranks.transform.Find("RankCanvas").Find("BackBtn").GetComponent<Button>());
            Assert.False(p.Ranks.IsRankPanelOn);
        }
    }
}
