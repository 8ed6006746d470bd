// The money jobs (12-16): the shop, in-app purchases, ads, the lottery and the roulette, each run
// from its lobby button or start through the planet scene, with the result read back.
using System;
using System.Linq;
using AlsaVo;
using GameBackend;
using PelranoScripts.UI;
using Player;
using Player.Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from Lobby and drives a money flow through its buttons or managers,
    /// advancing time with Harness.Run. It then checks the coin and dia totals, the saved player
    /// data and any server records, often again after Harness.Restart to show that the result was
    /// saved. GameData items are shared between tests, so any test that changes a price or buy type
    /// puts it back in a finally block.
    /// </summary>
    public class MoneyTests
    {
        /// <summary>A player past the tutorial, with a nickname and the given money, after a restart.</summary>
        private static Planet Lobby(double coin, int dia)
        {
            // FreshStart comes before any data is written, so a test sees only the coin, dia and
            // tutorial state set up here.
            Harness.FreshStart();
            PlayerSaveData data = PlayerDataSaveManager.Instance.PlayerData;
            // A tutorialIndex of 10 is what the lottery tests later expect to find unchanged after
            // a lottery roll.
            data.tutorialIndex = 10;
            data.nickName = "tester";
            TankManager.Instance.Coin = coin;
            TankManager.Instance.Dia = dia;
            // The values are saved and given a second to settle before the restart, so the
            // reloaded lobby starts from this saved state rather than from the in-memory one.
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            Planet planet = Harness.Restart();
            Harness.Run(0.5f);
            // Log entries from startup are cleared, so later checks on logged exceptions see only
            // what the test itself caused.
            Debug.ClearEntries();
            return planet;
        }

        /// <summary>
        /// Read fresh on every access, so after a Harness.Restart it gives the reloaded player data
        /// rather than a reference to the old object.
        /// </summary>
        private static PlayerSaveData Data { get { return PlayerDataSaveManager.Instance.PlayerData; } }

        /// <summary>The toast's text while it shows, else null.</summary>
        private static string Message()
        {
            MessageManager m = MessageManager.Instance;
            // Reads the panel and text members of MessageManager by name, and gives null while the
            // panel is hidden, so a stale text is never mistaken for a new toast.
            return Inspector.Get<GameObject>(m, "messagePanelObj").activeSelf ? Inspector.Get<Text>(m, "messageText").text : null;
        }

        private static void Click(Component parent, string child)
        {
            // Finds the child by its path under the parent and clicks its Button through
            // Harness.Click, unlike Tap below.
            Harness.Click(parent.transform.Find(child).GetComponent<Button>());
        }

        /// <summary>A tap without running a frame, to see what it does at once.</summary>
        private static void Tap(Component parent, string child)
        {
            // The handler runs at once with a null event, so the caller can check state, such as a
            // block panel or a video count, before any frame moves on.
            parent.transform.Find(child).GetComponent<Button>().OnPointerClick(null);
        }

        private static void OpenShopTab(Planet p, ItemType type)
        {
            // The lobby's shop button opens the shop's menu of categories, and the assert stops
            // the test there if the shop did not open.
            Harness.Click(p.Buttons.shopBtn.GetComponent<Button>());
            Assert.True(p.Shop.IsShopActive);
            // Picks the first category tab whose btnType matches the requested ItemType, then
            // clicks its inner button; the 0.1 seconds let the grid fade in.
            btnInShopMenu tab = p.Shop.GetComponentsInChildren<btnInShopMenu>().First(t => Inspector.Get<ItemType>(t, "btnType") == type);
            Harness.Click(Inspector.Get<Button>(tab, "btn"));
            Harness.Run(0.1f);
        }

        private static T ShopButton<T>(Planet p, DataItem item) where T : ItemBtnInShop
        {
            // Inactive children are searched as well, so a button hidden under another category
            // can still be found and checked for being hidden.
            return p.Shop.GetComponentsInChildren<T>(true).First(b => b.itemData == item);
        }

        private static BaseAlert Alert(AlertManager.EAlertType type)
        {
            // Indexes the alertPanels array by the enum's numeric value, so the array's order must
            // match the order of EAlertType.
            return Inspector.Get<BaseAlert[]>(AlertManager.Instance, "alertPanels")[(int)type];
        }

        private static int Tickets(ItemType type)
        {
            // Returns the obtained count of the first saved ticket entry of that type.
            return Data.ticketDatas.Find(t => t.ticketType == type).ObtainCount;
        }

        [Fact]
        public void ShopSellsGoodsThroughItsTabsAndTheBuyAlertAndSavesThem()
        {
            Planet p = Lobby(0, 400);
            OpenShopTab(p, ItemType.Treasure);
            // Opening a tab shows the ShopBtns grid at full alpha.
            Assert.Equal(1f, p.Shop.transform.Find("ShopBtns").GetComponent<CanvasGroup>().alpha);
            GoodsBtnInShop pack = ShopButton<GoodsBtnInShop>(p, GameData.CoinInShop[0]);
            // The coin pack's dia price is shown as 50, which is the cost charged below: 400 minus
            // 50 for the pack and 100 for the ticket gives 250.
            Assert.Equal("50", Inspector.Get<Text>(Inspector.Get<BtnPriceView>(pack, "diaBuyObj"), "priceText").text);
            // A main-gun button under the Treasure tab stays inactive, because only the chosen
            // category's items are shown.
            Assert.False(ShopButton<ItemBtnInShop>(p, GameData.MainGuns[1]).gameObject.activeSelf);

            Click(pack, "DiaBuy");
            GoodsAlert alert = (GoodsAlert)Alert(AlertManager.EAlertType.Goods);
            Assert.True(alert.IsAlertOn);
            Assert.Same(GameData.CoinInShop[0], alert.ItemData);
            // Opening the alert charges nothing yet; the dia is only spent by the alert's BuyBtn.
            Assert.Equal(400, TankManager.Instance.Dia);
            // The wait lets the alert finish opening before its BuyBtn is clicked.
            Harness.Run(0.3f);
            Click(alert, "BuyBtn");
            // The ticket is bought straight after the pack, and the 1.5-second run lets both
            // purchases and the alert's closing finish before the totals are read.
            Click(ShopButton<GoodsBtnInShop>(p, GameData.PromotionTickets[0]), "DiaBuy");
            Harness.Run(1.5f);
            Assert.False(alert.IsAlertOn);
            Assert.Equal(250, TankManager.Instance.Dia);
            Assert.Equal(5000, TankManager.Instance.Coin);
            Assert.Equal(1, Tickets(ItemType.Tank));
            // The first BackBtn only goes from the item grid back to the category menu, as the
            // alphas show; the second one closes the shop.
            Click(p.Shop, "BackBtn");
            Harness.Run(0.1f);
            Assert.Equal(1f, p.Shop.transform.Find("MenuBtns").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, p.Shop.transform.Find("ShopBtns").GetComponent<CanvasGroup>().alpha);
            Click(p.Shop, "BackBtn");
            Assert.False(p.Shop.IsShopActive);

            // After the restart the dia, coin and ticket counts are read from the reloaded save,
            // which shows the purchases were written out.
            Harness.Restart();
            Assert.Equal(250, TankManager.Instance.Dia);
            Assert.Equal(5000, TankManager.Instance.Coin);
            Assert.Equal(1, Tickets(ItemType.Tank));
            Assert.DoesNotContain(Harness.Exceptions(), e => e.Contains("Shop") || e.Contains("Goods"));
        }

        [Fact]
        public void WeaponsCostTheirNextPriceInCoinsOrDiasAndTooLittleMoneyGivesTheMessage()
        {
            Planet p = Lobby(700, 250);
            DataWeaponItem coinGun = GameData.MainGuns[0];
            DataWeaponItem diaGun = GameData.SubGuns[3];
            OpenShopTab(p, ItemType.MainGun);
            btnInShopMenu tab = p.Shop.GetComponentsInChildren<btnInShopMenu>().First(t => t.name == "TabMainGun");
            Assert.Equal("2", Inspector.Get<Text>(tab, "alertText").text);
            // The coin price text starts with 600 followed by further text; with 700 coins, buying
            // the gun leaves 100.
            Assert.StartsWith("600<", Inspector.Get<Text>(ShopButton<ItemBtnInShop>(p, coinGun), "coinText").text);
            Assert.Equal(1, coinGun.currentObtainCount);

            // BuyProcess is called directly, without the confirmation alert; 250 dia minus the sub
            // gun's price leaves 50, so that gun costs 200.
            PopUpManager.Instance.BuyProcess(coinGun);
            PopUpManager.Instance.BuyProcess(diaGun);
            Harness.Run(0.5f);
            Assert.Equal(100, TankManager.Instance.Coin);
            Assert.Equal(50, TankManager.Instance.Dia);
            Assert.Equal(2, coinGun.currentObtainCount);
            Assert.Equal(1, diaGun.currentObtainCount);
            // After one purchase the coin gun's next price, needValue, rises to 1500, which the
            // remaining 100 coins cannot cover.
            Assert.Equal(1500, coinGun.needValue);

            PopUpManager.Instance.BuyProcess(coinGun);
            // The not-enough toast is up as soon as BuyProcess returns, with no frame run, and the
            // count and coins below stay unchanged.
            Assert.Equal(ConstValue.notEnoughCoinMsg, Message());
            PopUpManager.Instance.BuyProcess(diaGun);
            Assert.Equal(ConstValue.notEnoughDiaMsg, Message());
            Harness.Run(0.5f);
            Assert.Equal(2, coinGun.currentObtainCount);
            Assert.Equal(100, TankManager.Instance.Coin);

            Harness.Restart();
            // The counts are read back by the guns' indexes in the saved lists, which shows each
            // purchase was stored against its own item.
            Assert.Equal(2, Data.mainGunDatas[0].currentObtainCount);
            Assert.Equal(1, Data.subGunDatas[3].currentObtainCount);
            Assert.Equal(100, TankManager.Instance.Coin);
            Assert.Equal(50, TankManager.Instance.Dia);
        }

        [Fact]
        public void GoodsWithTooLittleDiaGiveTheMessageAndANegativePriceTripsTheBan()
        {
            // 40 dia is below the pack's dia price of 50, so the alert's BuyBtn refuses the
            // purchase with the message and changes no money.
            Planet p = Lobby(0, 40);
            OpenShopTab(p, ItemType.Treasure);
            DataItem pack = GameData.CoinInShop[0];
            Click(ShopButton<GoodsBtnInShop>(p, pack), "DiaBuy");
            Harness.Run(0.3f);
            Click(Alert(AlertManager.EAlertType.Goods), "BuyBtn");
            Assert.Equal(ConstValue.notEnoughDiaMsg, Message());
            Assert.Equal(0, TankManager.Instance.Coin);
            Assert.Equal(40, TankManager.Instance.Dia);

            int[] prices = pack.needDiaForBuyArray;
            // A negative price would raise the dia if it were simply subtracted; the asserts below
            // show it is refused, the dia stays at 40 and ban_code becomes 20.
            pack.needDiaForBuyArray = new[] { -50 };
            try
            {
                Click(ShopButton<GoodsBtnInShop>(p, pack), "DiaBuy");
                Harness.Run(0.3f);
                Click(Alert(AlertManager.EAlertType.Goods), "BuyBtn");
            }
            finally
            {
                // Restored in finally because GameData is shared, so a failing click cannot leave
                // the negative price behind for later tests.
                pack.needDiaForBuyArray = prices;
            }
            Assert.Equal(40, TankManager.Instance.Dia);
            Assert.Equal(20, Data.ban_code);
            // The Ban scene is loaded a little later, so the check polls for up to 3 seconds
            // instead of asserting at once.
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Ban", 3f));
        }

        [Fact]
        public void GoodsPricedInCoinShowTheCoinPriceAndTheyAreBoughtWithCoins()
        {
            Planet p = Lobby(1000, 0);
            OpenShopTab(p, ItemType.Treasure);
            DataItem pack = GameData.CoinInShop[0];
            GoodsBtnInShop button = ShopButton<GoodsBtnInShop>(p, pack);
            BtnPriceView coinBuy = Inspector.Get<BtnPriceView>(button, "coinBuyObj");
            BuyType type = pack.buyType;
            double[] prices = pack.needCoinForBuyArray;
            // Switching the pack to a coin price needs button.UpdateUI, since the button only
            // shows the price view that matches its buy type when it is refreshed.
            pack.buyType = BuyType.Coin;
            pack.needCoinForBuyArray = new double[] { 300 };
            try
            {
                button.UpdateUI();
                Assert.True(coinBuy.gameObject.activeSelf);
                Assert.False(Inspector.Get<BtnPriceView>(button, "diaBuyObj").gameObject.activeSelf);
                Assert.StartsWith("300", Inspector.Get<Text>(coinBuy, "priceText").text);
                Click(button, "CoinBuy");
                Harness.Run(0.3f);
                Click(Alert(AlertManager.EAlertType.Goods), "BuyBtn");
            }
            finally
            {
                pack.buyType = type;
                pack.needCoinForBuyArray = prices;
            }
            // 1000 coins minus the 300 price plus the pack's addGoodValue gives 700 +
            // addGoodValue; the dia is never touched.
            Assert.Equal(700 + pack.addGoodValue, TankManager.Instance.Coin);
        }

        [Fact]
        public void ALotteryPricedInCoinsAndDiasChargesItsDiaPriceInDias()
        {
            Lobby(1000, 2000);
            DataItem pack = GameData.CoinInShop[0];
            DataWeaponItem gun = GameData.MainGuns[5];
            BuyType type = pack.buyType;
            double[] prices = pack.needCoinForBuyArray;
            double[] gunPrices = gun.needCoinForBuyArray;
            // A Lottery buy type is set along with a small coin price, to show which currency
            // BuyProcess actually charges.
            pack.buyType = BuyType.Lottery;
            pack.needCoinForBuyArray = new double[] { 10 };
            gun.needCoinForBuyArray = new double[] { 100 };
            try
            {
                Assert.True(pack.BuyProcess());
                // The charge is needDiaForBuy taken from the dia, and the 10-coin price is not
                // taken: the coins rise by exactly addGoodValue.
                Assert.Equal(2000 - pack.needDiaForBuy, TankManager.Instance.Dia);
                Assert.Equal(1000 + pack.addGoodValue, TankManager.Instance.Coin);
                Assert.True(gun.BuyProcess());
                // The gun's coin price was cut to 100, yet 1500 dia is taken for it.
                Assert.Equal(2000 - pack.needDiaForBuy - 1500, TankManager.Instance.Dia);
                Assert.Equal(1, gun.currentObtainCount);
            }
            finally
            {
                pack.buyType = type;
                pack.needCoinForBuyArray = prices;
                gun.needCoinForBuyArray = gunPrices;
            }
        }

        [Fact]
        public void ExitingTheShopAtOnceClosesItWithTheCategoryGridOrAnAlertOpen()
        {
            Planet p = Lobby(0, 0);
            OpenShopTab(p, ItemType.Treasure);
            // ExitShopRightNow clears IsShopActive at once, and after a tenth of a second both the
            // item grid and the category menu are faded to zero.
            p.Shop.ExitShopRightNow();
            Assert.False(p.Shop.IsShopActive);
            Harness.Run(0.1f);
            Assert.Equal(0f, p.Shop.transform.Find("ShopBtns").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, p.Shop.transform.Find("MenuBtns").GetComponent<CanvasGroup>().alpha);

            OpenShopTab(p, ItemType.Treasure);
            Click(ShopButton<GoodsBtnInShop>(p, GameData.CoinInShop[0]), "DiaBuy");
            Harness.Run(0.3f);
            // Called with the goods alert open, it also leaves no alert on once a second has
            // passed.
            p.Shop.ExitShopRightNow();
            Assert.False(p.Shop.IsShopActive);
            Harness.Run(1f);
            Assert.False(AlertManager.Instance.IsAnyAlertOn);
        }

        [Fact]
        public void DiaPackIsAnsweredUnpaidAndNothingIsGrantedUnlessTheTestPays()
        {
            Planet p = Lobby(0, 0);
            // ConfirmedPurchases is static and outlives tests, so it is cleared first for the
            // empty and exact-match checks below.
            StandInStore.ConfirmedPurchases.Clear();
            OpenShopTab(p, ItemType.Treasure);
            DataItem pack = GameData.CashItems[0];
            GoodsBtnInShop button = ShopButton<GoodsBtnInShop>(p, pack);
            // A cash item shows a dollar price in the coin price view, and that button's CoinBuy
            // starts a store purchase.
            Assert.StartsWith("$", Inspector.Get<Text>(Inspector.Get<BtnPriceView>(button, "coinBuyObj"), "priceText").text);
            GameObject block = IAPManager.Instance.blockPanelObj;

            // Tapped without a frame so the block panel can be seen going up at once; within a
            // second an unpaid purchase lowers it again and grants nothing.
            Tap(button, "CoinBuy");
            Assert.True(block.activeSelf);
            Harness.Run(1f);
            Assert.False(block.activeSelf);
            Assert.Equal(0, TankManager.Instance.Dia);
            Assert.Empty(StandInStore.ConfirmedPurchases);
            // Unpaid, nothing reaches the game server, so server records show only completed
            // purchases.
            Assert.Empty(GameServer.Data.Purchases);

            StandInStore.PayNextPurchases = true;
            try
            {
                // The flag is reset in finally, so only this tap is paid and the later offline tap
                // is not.
                Tap(button, "CoinBuy");
            }
            finally
            {
                StandInStore.PayNextPurchases = false;
            }
            Assert.True(block.activeSelf);
            Harness.Run(1.5f);
            Assert.False(block.activeSelf);
            // A paid pack gives 100 dia, confirms the pack's itemKey with the store, and records
            // one server purchase for the local user whose receipt holds that key.
            Assert.Equal(100, TankManager.Instance.Dia);
            Assert.Equal(new[] { pack.itemKey }, StandInStore.ConfirmedPurchases);
            Assert.Equal(Init.LocalUserId, GameServer.Data.Purchases.Single().LocalUserId);
            Assert.Contains(pack.itemKey, GameServer.Data.Purchases.Single().Receipt);
            Assert.True(Alert(AlertManager.EAlertType.Reward).IsAlertOn);

            // With the game marked as having lost its connection, the tap shows the connection
            // toast and the block panel never goes up.
            Init.HasBeenUnconnected = true;
            Tap(button, "CoinBuy");
            Assert.False(block.activeSelf);
            Assert.Equal(ConstValue.NeedInternetConnection, Message());
        }

        [Fact]
        public void NoAdsAndCoinDoubleArePaidOnlyByTheTestAndThenAdsGiveTheRewardWithoutAVideo()
        {
            Planet p = Lobby(0, 0);
            OpenShopTab(p, ItemType.Treasure);
            Transform grid = p.Shop.transform.Find("ShopBtns");
            // Both buttons are clicked while the store leaves purchases unpaid, so neither flag is
            // set after half a second.
            Click(grid, "NoAdsBtn");
            Click(grid, "CoinDoubleBtn");
            Harness.Run(0.5f);
            Assert.False(Data.IsCleanAds);
            Assert.False(Data.IsCoinDouble);

            StandInStore.PayNextPurchases = true;
            try
            {
                Click(grid, "NoAdsBtn");
                Click(grid, "CoinDoubleBtn");
            }
            finally
            {
                StandInStore.PayNextPurchases = false;
            }
            Harness.Run(1f);
            Assert.True(Data.IsCleanAds);
            Assert.True(Data.IsCoinDouble);
            // Once bought, NoAdsBtn and CoinDoubleBtn hide themselves, and no dia is given for
            // either.
            Assert.False(NoAdsBtn.Instance.gameObject.activeSelf);
            Assert.False(CoinDoubleBtn.Instance.gameObject.activeSelf);
            Assert.Equal(0, TankManager.Instance.Dia);

            int videos = MopubController.VideosShown;
            Click(ShopButton<GoodsBtnInShop>(p, GameData.Ads[0]), "AdsBuy");
            Harness.Run(1.5f);
            // With ads removed, the ad offer gives its 10 dia without a new video being counted.
            Assert.Equal(videos, MopubController.VideosShown);
            Assert.Equal(10, TankManager.Instance.Dia);

            // After a restart IsCleanAds is still true and the no-ads button stays hidden, so the
            // flag is restored from the save.
            Harness.Restart();
            Harness.Run(0.5f);
            Assert.True(Data.IsCleanAds);
            Assert.False(NoAdsBtn.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void AdOffersGiveTheirDiasAfterTheVideo()
        {
            Planet p = Lobby(0, 0);
            int videos = MopubController.VideosShown;
            OpenShopTab(p, ItemType.Treasure);
            // A tap without a frame shows the video starts at once and AdsShowCount goes up, while
            // the 10 dia arrive only after the 1.5-second run.
            Tap(ShopButton<GoodsBtnInShop>(p, GameData.Ads[0]), "AdsBuy");
            Assert.Equal(videos + 1, MopubController.VideosShown);
            Assert.Equal(1, Data.AdsShowCount);
            Assert.Equal(0, TankManager.Instance.Dia);
            Harness.Run(1.5f);
            Assert.Equal(10, TankManager.Instance.Dia);
            Assert.True(Alert(AlertManager.EAlertType.Reward).IsAlertOn);

            // The lobby's dia offer asks first through a callback alert; confirming it plays a
            // second video and brings the dia to 20.
            Click(p.DiaAdsOffer, "GetDiaBtn");
            Harness.Run(0.3f);
            CallbackAlert offer = (CallbackAlert)Alert(AlertManager.EAlertType.Callback);
            Assert.True(offer.IsAlertOn);
            Harness.Click(Inspector.Get<Button>(offer, "callBackBtn"));
            Harness.Run(1.5f);
            Assert.Equal(videos + 2, MopubController.VideosShown);
            Assert.Equal(20, TankManager.Instance.Dia);

            // A run of over a hundred kills by a player past six plays may end in the timed offer once the reward is taken (the draw fixed so it does).
            Data.playCount = 7;
            // A sub gun is equipped and the battle started and quieted, so the kills below are the
            // only progress in the run.
            BattleTests.Equip(GameData.SubGuns[0]);
            BattleTests.Start(p);
            BattleTests.Quiet(p);
            for (int i = 0; i < 101; i++)
            {
                ProgressTests.Kill(0);
            }
            // Damage equal to the tank's current HP ends the run, and the three seconds let the
            // results screen with its reward button appear.
            IngameTank.Instance.Damaged(IngameTank.Instance.Current_Hp);
            Harness.Run(3f);
            int dia = TankManager.Instance.Dia;
            // The seed is set just before the reward button, because the chance of the timed offer
            // is drawn from UnityEngine.Random after this click.
            UnityEngine.Random.InitState(14);
            Harness.Click(p.RewardBtn);
            RandomAdsReward timed = null;
            Assert.True(Harness.RunUntil(() => (timed = UnityEngine.Object.FindObjectOfType<RandomAdsReward>()) != null, 2f));
            Harness.Run(2f);
            Text seconds = Inspector.Get<Text>(timed, "secondText");
            // Two seconds after it appears, the timed offer's countdown text shows 8 seconds.
            Assert.Equal(string.Format(ConstValue.BtnGoneInSecMsg, 8), seconds.text);
            Click(timed, "WatchAdsBtn");
            Harness.Run(1.5f);
            // Watching gives 10 dia over the total before the offer. Unity's overloaded == reports
            // the destroyed offer as null, so the offer is removed once it is used.
            Assert.Equal(dia + 10, TankManager.Instance.Dia);
            Assert.True(timed == null);

            bool watched = false;
            // AdsAlert takes a callback that runs only after the video has been watched.
            AlertManager.Instance.AdsAlert("watch", () => watched = true);
            Harness.Run(0.3f);
            Harness.Click(Inspector.Get<Button>(Alert(AlertManager.EAlertType.Ads), "watchAdsBtn"));
            Harness.Run(1f);
            Assert.True(watched);
            // Four videos in all: the shop offer, the lobby dia offer, the timed offer and this
            // alert.
            Assert.Equal(videos + 4, MopubController.VideosShown);
            Assert.False(Alert(AlertManager.EAlertType.Ads).IsAlertOn);
        }

        [Fact]
        public void AnInterstitialFollowsEverySecondPlayUnlessAdsAreRemoved()
        {
            Lobby(0, 0);
            // BestStageIndex is set before the plays are posted; with it set, the counting below
            // is what the test expects.
            Data.BestStageIndex = 1;
            int shown = MopubController.InterstitialsShown;
            // Plays 1 to 4 are counted; one interstitial follows play 2, and with IsPlayerCleanAds
            // set from play 3 onward, plays 3 and 4 add none.
            for (int play = 1; play <= 4; play++)
            {
                if (play == 3)
                {
                    PlayerNeedToWatchAds.Instance.IsPlayerCleanAds = true;
                }
                try
                {
                    // The run's end as the battle posts it (the results' listeners after it are not this job's).
                    EventManager.Instance.EventPost(ConstValue.EventInGameEnd, TankManager.Instance);
                }
                catch (NullReferenceException)
                {
                }
                // The exception from later listeners is swallowed so the loop goes on; the 2.5
                // seconds give the interstitial time to show before the counts are checked.
                Harness.Run(2.5f);
                Assert.Equal(play, PlayerNeedToWatchAds.Instance.PlayCount);
                // Worked through: play 1 gives shown, play 2 gives shown + 1, and plays 3 and 4
                // stay at shown + 1.
                Assert.Equal(shown + (play >= 2 ? 1 : 0), MopubController.InterstitialsShown);
            }
        }

        /// <summary>Taps unopened slots in order until the roll is won; the picks made.</summary>
        private static int PickUntilThreeMatch(LotteryManager lottery)
        {
            int picks = 0;
            // Loops over a copy of the slot list and stops as soon as the manager reports the
            // reward taken or being revealed, so no slot is tapped after the roll is decided.
            foreach (LotterySlot slot in lottery.lotterySlots.ToArray())
            {
                if (Inspector.Get<bool>(lottery, "hasRewardGet") || Inspector.Get<bool>(lottery, "isOpeningReward"))
                {
                    break;
                }
                slot.GetComponent<Button>().OnPointerClick(null);
                picks++;
            }
            // The slots are tapped without frames, and the three seconds then let the reveal and
            // the reward grant finish.
            Harness.Run(3f);
            return picks;
        }

        [Fact]
        public void LotteryBoughtWithDiasIsPickedUntilThreeMatchAndItsWeaponSaved()
        {
            Planet p = Lobby(0, 200);
            // LotteryRate is set to 100 before the roll; it reads 50 after this roll, which is
            // checked below.
            Data.LotteryRate = 100;
            Harness.Click(p.Buttons.lotteryBtn.GetComponent<Button>());
            Assert.True(p.Lottery.IsLotteryPanelOn);
            Assert.Equal("80", Inspector.Get<Text>(p.Lottery, "lotteryPriceText").text);
            Click(p.Lottery, "GoLotteryBtn");
            // The 80 dia price is taken as soon as GoLotteryBtn is clicked, leaving 120 of 200,
            // and the try count becomes 1.
            Assert.Equal(120, TankManager.Instance.Dia);
            Assert.Equal(1, p.Lottery.LotteryTryCount);

            Click(p.Lottery, "BackBtn");
            // BackBtn during a roll does not close the panel; it shows the toast that the lottery
            // must be used first.
            Assert.Equal(ConstValue.exitAfterUseLotteryAllMsg, Message());
            int picks = PickUntilThreeMatch(p.Lottery);
            LotterySlot[] won = p.Lottery.lotterySlots.Where(s => Inspector.Get<GameObject>(s, "rewardCheckPanel").activeSelf).ToArray();
            // At least three slots show the reward mark, taken after three to eleven picks.
            Assert.True(won.Length >= 3 && picks >= 3 && picks <= 11, won.Length + " reward slots after " + picks + " picks");
            DataWeaponItem prize = Assert.IsAssignableFrom<DataWeaponItem>(won[0].slotItemData);
            // Once the roll is won every slot is opened, and the prize weapon counts as obtained
            // once and once from the lottery.
            Assert.All(p.Lottery.lotterySlots, s => Assert.True(s.IsOpend));
            Assert.Equal(1, prize.currentObtainCount);
            Assert.Equal(1, prize.currentFromLotteryCount);
            Assert.Equal(50, Data.LotteryRate);
            Assert.Equal(10, Data.tutorialIndex);
            Assert.True(Inspector.Get<GameObject>(p.Lottery, "usedMarkObj").activeSelf);
            Assert.Same(prize, ((RewardAlert)Alert(AlertManager.EAlertType.Reward)).ItemData);

            // The rebuy offer comes once the reward alert is closed, at the cheaper price.
            Click(Alert(AlertManager.EAlertType.Reward), "OkBtn");
            Harness.Run(0.5f);
            CallbackAlert rebuy = (CallbackAlert)Alert(AlertManager.EAlertType.Callback);
            Assert.True(rebuy.IsAlertOn);
            // The rebuy price is 120 minus 50, so 70 dia, cheaper than the 80 first price; paying
            // it starts try 2 with every slot closed again.
            Harness.Click(Inspector.Get<Button>(rebuy, "priceBtn"));
            Assert.Equal(50, TankManager.Instance.Dia);
            Assert.Equal(2, p.Lottery.LotteryTryCount);
            Assert.All(p.Lottery.lotterySlots, s => Assert.False(s.IsOpend));

            Harness.Restart();
            // After the restart the prize counts, dia and tutorial index are read back from the
            // save.
            Assert.Equal(1, prize.currentObtainCount);
            Assert.Equal(1, prize.currentFromLotteryCount);
            Assert.Equal(50, TankManager.Instance.Dia);
            Assert.Equal(10, Data.tutorialIndex);
        }

        [Fact]
        public void LotteryWithEveryWeaponSpentGivesATicketAndRefusesTooLittleDiaOrNoConnection()
        {
            Planet p = Lobby(0, 100);
            // Every weapon that can come from the lottery is marked as already won its full
            // lotteryCount times, which leaves only tickets as prizes.
            foreach (DataWeaponItem item in PlayerDataSaveManager.Instance.allWeaponDatas.Where(i => i.lotteryCount > 0))
            {
                SaveItemData saved = new[] { Data.tankDatas, Data.mainGunDatas, Data.subGunDatas, Data.droneDatas }
                    // The four saved lists are indexed by itemType minus ItemType.Tank, so Tank,
                    // MainGun, SubGun and Drone must follow each other in that order.
                    [item.itemType - ItemType.Tank][item.itemIndex];
                saved.currentObtainCount = saved.currentFromLotteryCount = item.lotteryCount;
            }
            Harness.Click(p.Buttons.lotteryBtn.GetComponent<Button>());
            Click(p.Lottery, "GoLotteryBtn");
            // 100 dia minus the 80 price leaves 20, and the ticket roll is won in exactly three
            // picks.
            Assert.Equal(20, TankManager.Instance.Dia);
            Assert.Equal(3, PickUntilThreeMatch(p.Lottery));
            DataPromotionTicket prize = Assert.IsType<DataPromotionTicket>(p.Lottery.lotterySlots[0].slotItemData);
            Assert.Equal(1, Tickets(prize.promotionType));
            // After a ticket prize LotteryRate is 7 and the tutorial index is unchanged.
            Assert.Equal(7, Data.LotteryRate);
            Assert.Equal(10, Data.tutorialIndex);

            Click(p.Lottery, "BackBtn");
            // Back after the roll shows the reward preview buttons, with the first one's black
            // panel on.
            Assert.True(p.Lottery.RewardBtnsObj.activeSelf);
            LotteryBtn preview = p.Lottery.GetComponentsInChildren<LotteryBtn>().First();
            Assert.True(Inspector.Get<GameObject>(preview, "blackPanelImg").activeSelf);
            // With 20 dia the retry is refused with the not-enough-dia toast.
            Click(p.Lottery, "GoLotteryBtn");
            Assert.Equal(ConstValue.notEnoughDiaMsg, Message());
            Init.HasBeenUnconnected = true;
            // With both too little dia and no connection, the connection toast is shown, and no
            // dia or try is spent.
            Click(p.Lottery, "GoLotteryBtn");
            Assert.Equal(ConstValue.NeedInternetConnection, Message());
            Assert.Equal(20, TankManager.Instance.Dia);
            Assert.Equal(1, p.Lottery.LotteryTryCount);
            // With no roll running, BackBtn now closes the lottery panel.
            Click(p.Lottery, "BackBtn");
            Assert.False(p.Lottery.IsLotteryPanelOn);

            Harness.Restart();
            // The ticket and the rate of 7 survive a restart.
            Assert.Equal(1, Tickets(prize.promotionType));
            Assert.Equal(7, Data.LotteryRate);
        }

        /// <summary>
        /// Taps the roulette's get-chance button (the spin's start drawn from the given seed) and
        /// waits out the spin; the reward, granted as its kind and told to the server.
        /// </summary>
        private static DataItem Spin(SlotMachineManager roulette, int seed, string serverKind)
        {
            double coin = TankManager.Instance.Coin;
            int dia = TankManager.Instance.Dia;
            // The server's roulette records are counted before the spin, so exactly one new record
            // can be checked after it.
            LocalUser server = GameServer.FindLocalUser(Init.LocalUserId);
            int records = server.Roulettes.Count;
            // The seed is set right before the click, so the start of the spin, and with it the
            // reward, is the same on every run.
            UnityEngine.Random.InitState(seed);
            Harness.Click(Inspector.Get<Button>(roulette, "getSlotChanceBtn"));
            // Runs seven seconds in 0.05-second steps, enough for the spin to stop and its reward
            // to be granted.
            Engine.Run(7f, 0.05f);
            DataItem reward = Inspector.Get<DataItem>(roulette, "currentDataItem");
            bool isDia = reward.itemType == ItemType.Dia;
            // A dia reward adds addGoodValue to dia only, and any other reward adds it to coins
            // only; for example, a 10-dia reward leaves coins unchanged and raises dia by 10.
            Assert.Equal(coin + (isDia ? 0 : reward.addGoodValue), TankManager.Instance.Coin);
            Assert.Equal(dia + (isDia ? reward.addGoodValue : 0), TankManager.Instance.Dia);
            Assert.Equal(records + 1, server.Roulettes.Count);
            Assert.Equal(serverKind, server.Roulettes.Last().Kind);
            // RewardDia on the server record is the dia amount for a dia reward and 0 for any
            // other reward.
            Assert.Equal(isDia ? reward.addGoodValue : 0, server.Roulettes.Last().RewardDia);
            return reward;
        }

        [Fact]
        public void RouletteGivesAFreeSpinEvery12HoursAndAnAdSpinEveryHourSavedOnTheServer()
        {
            Planet p = Lobby(0, 0);
            Harness.Click(p.Buttons.rulletBtn.GetComponent<Button>());
            Assert.True(p.Roulette.IsRoulettePageOn);
            CanvasGroup chance = Inspector.Get<CanvasGroup>(p.Roulette, "getChanceCg");
            int videos = MopubController.VideosShown;

            // Seed 5 gives the free spin, which resets NextRouletteTime to about twelve hours
            // ahead and plays no video.
            DataItem free = Spin(p.Roulette, 5, "newRoulette");
            Assert.InRange((Data.NextRouletteTime - DateTime.Now).TotalHours, 11.9, 12);
            Assert.Equal(videos, MopubController.VideosShown);
            // After the free spin the chance button stays at full alpha, since the ad spin is
            // still there, and the text shows 11 hours 59 minutes left.
            Assert.Equal(1f, chance.alpha);
            Assert.Equal(string.Format(ConstValue.leftHourFormat, 11, 59), Inspector.Get<Text>(p.Roulette, "getChanceRightText").text);

            // With the free spin used, the same button gives the ad spin: one video,
            // NextRouletteAdsTime about an hour ahead, and the free timer unchanged.
            DataItem byAd = Spin(p.Roulette, 1, "newAdsRoulette");
            Assert.Equal(videos + 1, MopubController.VideosShown);
            Assert.InRange((Data.NextRouletteAdsTime - DateTime.Now).TotalMinutes, 59, 60);
            Assert.InRange((Data.NextRouletteTime - DateTime.Now).TotalHours, 11.9, 12);
            Assert.Equal(2, Data.RouletteTryCount);
            Assert.NotEqual(free.itemType, byAd.itemType);
            // With both spins used the chance button drops to half alpha, and the click below
            // plays no video and grants nothing.
            Assert.Equal(0.5f, chance.alpha);

            Harness.Click(Inspector.Get<Button>(p.Roulette, "getSlotChanceBtn"));
            Harness.Run(1f);
            Assert.Equal(videos + 1, MopubController.VideosShown);

            // An hour later the ad spin is back; twelve hours later the free one.
            Data.NextRouletteAdsTime = DateTime.Now.AddSeconds(-1);
            // Seed 1 is used for both spins here, and with the timers moved into the past each
            // spin is available again.
            Spin(p.Roulette, 1, "newAdsRoulette");
            Data.NextRouletteTime = DateTime.Now.AddSeconds(-1);
            Spin(p.Roulette, 1, "newRoulette");
            Assert.Equal(4, Data.RouletteTryCount);
            // Only the ad spins play videos, so four spins add up to two videos.
            Assert.Equal(videos + 2, MopubController.VideosShown);

            Harness.Click(p.Roulette.transform.Find("BackBtn").GetComponent<Button>());
            Assert.False(p.Roulette.IsRoulettePageOn);
            Harness.Restart();
            // The twelve-hour free timer is read back after the restart, so it was saved.
            Assert.InRange((Data.NextRouletteTime - DateTime.Now).TotalHours, 11.9, 12);
        }

        [Fact]
        public void RouletteSpinsCanStopOnMoreThanThreeOfItsItems()
        {
            Planet p = Lobby(0, 0);
            Harness.Click(p.Buttons.rulletBtn.GetComponent<Button>());
            // Before each spin the free timer is moved into the past, so all four seeds get the
            // free spin of the same kind.
            DataItem[] won = new[] { 1, 3, 7, 8 }.Select(seed =>
            {
                Data.NextRouletteTime = DateTime.Now.AddSeconds(-1);
                return Spin(p.Roulette, seed, "newRoulette");
            }).ToArray();
            // Seeds 1, 3, 7 and 8 stop on four different items.
            Assert.Equal(4, won.Distinct().Count());
        }

        [Fact]
        public void RouletteOfflineStillSpinsAndThePageCanBeLeft()
        {
            Planet p = Lobby(0, 0);
            Harness.Click(p.Buttons.rulletBtn.GetComponent<Button>());
            // With no network reachability the spin still grants its reward and counts the try,
            // but adds no server record.
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            LocalUser server = GameServer.FindLocalUser(Init.LocalUserId);
            UnityEngine.Random.InitState(3);
            Harness.Click(Inspector.Get<Button>(p.Roulette, "getSlotChanceBtn"));
            Engine.Run(7f, 0.05f);
            Assert.Equal(1, Data.RouletteTryCount);
            Assert.True(TankManager.Instance.Dia > 0);
            Assert.Empty(server.Roulettes);
            Harness.Click(p.Roulette.transform.Find("BackBtn").GetComponent<Button>());
            Assert.False(p.Roulette.IsRoulettePageOn);

            // A coin reward's save fails offline: the error's confirm reloads the game into
            // offline play, where the roulette gives the connection message.
            Harness.Click(p.Buttons.rulletBtn.GetComponent<Button>());
            UnityEngine.Random.InitState(7);
            Harness.Click(Inspector.Get<Button>(p.Roulette, "getSlotChanceBtn"));
            // Polls for up to twenty seconds for the common error to show before its confirm is
            // pressed.
            Assert.True(Harness.RunUntil(() => CommonError.IsErrorShow, 20f));
            CommonError.Instance.OnClickConfirm();
            // Waits until a new planet is current and the lobby is loaded; the reload leaves the
            // game marked as having lost its connection.
            Assert.True(Harness.RunUntil(() => Scenes.CurrentPlanet != p && Scenes.LobbyLoaded(), 20f));
            Assert.True(Init.HasBeenUnconnected);
            p = Scenes.CurrentPlanet;
            Harness.Click(p.Buttons.rulletBtn.GetComponent<Button>());
            // In that state the roulette page does not open, and the connection toast is shown
            // instead.
            Assert.False(p.Roulette.IsRoulettePageOn);
            Assert.Equal(ConstValue.NeedInternetConnection, Message());
        }
    }
}
