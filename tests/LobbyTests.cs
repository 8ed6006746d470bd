// The lobby jobs: the main buttons, fades, back key, money views and alerts; the tutorial; the garage
// (drag and drop onto the tank's slots); the item popup (upgrade and promotion).
using System.Linq;
using Player;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test boots a new device through Harness, so no saved state carries from one test to the
    /// next. The helpers below drive mouse, touch, key and pointer input, then read the results
    /// from the managers' singletons and, through Inspector, from private fields.
    /// </summary>
    public class LobbyTests
    {
        // ---- helpers: the player's hands ----

        /// <summary>A player past the tutorial, in the lobby with no panel open.</summary>
        private static Planet Lobby(int tutorialIndex = 10)
        {
            Harness.FreshStart();
            // The index is written into the loaded save and saved, and one second runs before the
            // restart, so the lobby boots with that index already loaded. The default of 10 is
            // above the highest step these tests reach, which is 9.
            PlayerDataSaveManager.Instance.PlayerData.tutorialIndex = tutorialIndex;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            Planet p = Harness.Restart();
            ClosePanels();
            Harness.Run(1f);
            // Alerts are closed a second time after one more second of frames, so an alert that
            // appears during that second is closed too.
            ClosePanels();
            Harness.Run(0.5f);
            return p;
        }

        /// <summary>The nickname alert of a new player is closed as the back key would.</summary>
        private static void ClosePanels()
        {
            AlertManager.Instance.MakeSureOtehrAlertOff();
        }

        private static Vector3 Screen(Vector3 world)
        {
            // Pointer events and the Input mouse position are in screen pixels, so world points
            // are converted through the main camera first.
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>Presses a weapon button, leaves it upward (the drag starts), moves to the points and lets go.</summary>
        private static void Drag(Planet p, DataWeaponItem item, params Vector3[] path)
        {
            DraggableRectBtn rect = Btn(p, item).GetComponentInChildren<DraggableRectBtn>();
            // The press point is world (0, -6, 0) for every button, not the dragged button's own
            // position.
            Vector2 start = Screen(new Vector3(0f, -6f, 0f));
            rect.OnPointerDown(new PointerEventData(EventSystem.current) { position = start });
            Input.SetMouseButton(0, true, start);
            Engine.RunFrame(1f / 60f);
            // The pointer leaves 50 pixels above the press point while the mouse button is still
            // held down from the previous frame.
            rect.OnPointerExit(new PointerEventData(EventSystem.current) { position = start + Vector2.up * 50f });
            Harness.Run(0.05f);
            foreach (Vector3 point in path)
            {
                // Each waypoint holds the button down for 0.2 s before the next move. A path of
                // several points lets a test pass over a slot and then move off it before letting
                // go.
                Input.SetMouseButton(0, true, Screen(point));
                Harness.Run(0.2f);
            }
            // Release happens at the current mouse position, so the drop lands on the last
            // waypoint of the path.
            Input.SetMouseButton(0, false, Input.mousePosition);
            Harness.Run(0.5f);
        }

        internal static void Tap(Vector3 world)
        {
            // The button is held for 0.1 s and released in place, then half a second runs so that
            // whatever the tap starts can finish.
            Input.SetMouseButton(0, true, Screen(world));
            Harness.Run(0.1f);
            Input.SetMouseButton(0, false, Input.mousePosition);
            Harness.Run(0.5f);
        }

        private static void Back()
        {
            // Escape is used as the device back key. The half second after it lets a closing panel
            // or fade finish.
            Input.PressKey(KeyCode.Escape);
            Harness.Run(0.5f);
        }

        private static WeaponBtn Btn(Planet p, DataWeaponItem item)
        {
            // First throws when no garage button holds this item, so a test that forgets to create
            // a button fails at this point.
            return p.Garage.WeaponBtns.First(b => b.itemData == item);
        }

        private static void ClickWeapon(Planet p, DataWeaponItem item)
        {
            DraggableRectBtn rect = Btn(p, item).GetComponentInChildren<DraggableRectBtn>();
            // Pointer down is sent before the click, as a real tap delivers them. The second of
            // run time that follows lets the popup open.
            rect.OnPointerDown(new PointerEventData(EventSystem.current));
            rect.OnPointerClick(new PointerEventData(EventSystem.current));
            Harness.Run(1f);
        }

        private static TankSlot Slot(int i)
        {
            return TankManager.Instance.TankSlotList[i];
        }

        private static string Mounted(int i)
        {
            // Slots are compared by the mounted item's name, and an empty slot reads null.
            return Slot(i).item == null ? null : Slot(i).item.GetItemData().itemName;
        }

        private static int[] Saved()
        {
            // The saved weapon indexes of the tank in use. In these tests -1 marks an empty slot,
            // and any other value indexes the item list of that slot's type. For example, {0, 0,
            // -1} means the first main gun, the first sub gun, and an empty third slot.
            return PlayerDataSaveManager.Instance.PlayerData.slotDatas[TankManager.Instance.currentUsedTankIndex].weaponIndex.ToArray();
        }

        private static string Toast()
        {
            // The last toast text, read from the message manager's private field. The asserts
            // compare it with the matching ConstValue message.
            return Inspector.Get<Text>(MessageManager.Instance, "messageText").text;
        }

        private static PlayerDataSaveManager Save => PlayerDataSaveManager.Instance;
        /// <summary>
        /// The first main gun and the first sub gun. The tutorial test's auto set mounts these two
        /// into slots 0 and 1.
        /// </summary>
        private static DataWeaponItem Cannon => Save.mainGunItems[0];
        private static DataWeaponItem MachineGun => Save.subGunItems[0];

        private static CallbackAlert Alert(AlertManager.EAlertType type)
        {
            // First throws when the alert manager has no child alert of the given type.
            return AlertManager.Instance.GetComponentsInChildren<CallbackAlert>().First(a => a.alertType == type);
        }

        // ---- job 8: lobby navigation ----

        [Fact]
        public void LobbyButtonsOpenWhatTheyNameAndTheBackKeyClosesTheTopLayerOrAsksToQuit()
        {
            // After the restart in Lobby, the tank in use has nothing mounted. That is what makes
            // the battle button refuse further down.
            Planet p = Lobby();
            Harness.Click(p.Buttons.lotteryBtn.btn);
            Assert.True(LotteryManager.Instance.IsLotteryPanelOn);
            Back();
            Assert.False(LotteryManager.Instance.IsLotteryPanelOn);
            Harness.Click(p.Buttons.rulletBtn.btn);
            Assert.True(SlotMachineManager.Instance.IsRoulettePageOn);
            // The roulette page is hidden by disabling its canvas directly, not by a back press.
            Inspector.Get<Canvas>(SlotMachineManager.Instance, "rouletteCanvas").enabled = false;

            // The counters are read before the clicks, so the asserts check for exactly one new
            // showing each, whatever the counters held before.
            int boards = UnityEngine.SocialPlatforms.SignInStandIn.LeaderboardUIShown;
            int achievements = UnityEngine.SocialPlatforms.SignInStandIn.AchievementsUIShown;
            Harness.Click(p.Buttons.leaderBoardBtn.btn);
            Harness.Click(p.Buttons.achievementsBtn.btn);
            // The community button is checked only through the URL it adds to
            // Application.OpenedUrls.
            Harness.Click(p.CommunityButton);
            Assert.Equal(boards + 1, UnityEngine.SocialPlatforms.SignInStandIn.LeaderboardUIShown);
            Assert.Equal(achievements + 1, UnityEngine.SocialPlatforms.SignInStandIn.AchievementsUIShown);
            Assert.Contains("https://community.example/game", Application.OpenedUrls);

            // A tank with no weapon does not go to battle.
            Harness.Click(p.Buttons.battleBtn.btn);
            Assert.Equal(ConstValue.alertAtLeastOneWeaponMsg, Toast());
            Assert.False(TankManager.Instance.isOnGame);

            // Nothing open: back asks; back again closes the question; its quit button quits.
            Back();
            // The quit question is the callback alert, and its close button carries the
            // stillWantToExit text, so here closing means quitting.
            CallbackAlert ask = Alert(AlertManager.EAlertType.Callback);
            Assert.True(ask.IsAlertOn);
            Assert.Equal(ConstValue.stillWantToExit, Inspector.Get<Text>(ask, "closeBtnText").text);
            // The second back closes the question without quitting. The third back opens it again,
            // and only the click on its close button sets QuitCalled.
            Back();
            Assert.False(AlertManager.Instance.IsAnyAlertOn);
            Assert.False(Application.QuitCalled);
            Back();
            Harness.Click(Inspector.Get<Button>(ask, "closeBtn"));
            Assert.True(Application.QuitCalled);

            // The help button starts the tutorial again, which then holds the other buttons.
            Harness.Run(0.5f);
            // The help button sets the tutorial index back to 0 and shows the tutorial panel.
            // While that panel is on, a lottery click opens nothing.
            Harness.Click(p.Buttons.helpBtn.btn);
            Assert.True(p.Tutorial.IsTutoPanelOn);
            Assert.Equal(0, p.Tutorial.TutorialIndex);
            Harness.Click(p.Buttons.lotteryBtn.btn);
            Assert.False(LotteryManager.Instance.IsLotteryPanelOn);
        }

        [Fact]
        public void OfflineTheOnlineButtonsGiveTheConnectionMessageAndReconnectWaitsForANetwork()
        {
            Planet p = Lobby();
            // Two things are set to make the game offline: the game's own flag, and the network
            // reachability reported by the host.
            AlsaVo.Init.HasBeenUnconnected = true;
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            Harness.Click(p.Buttons.lotteryBtn.btn);
            Assert.False(LotteryManager.Instance.IsLotteryPanelOn);
            Assert.Equal(ConstValue.NeedInternetConnection, Toast());
            Harness.Click(p.Buttons.rulletBtn.btn);
            Assert.False(SlotMachineManager.Instance.IsRoulettePageOn);
            // With no network, reconnect leaves the flag set and nothing reloads.
            Harness.Click(p.ReconnectButton);
            Assert.True(AlsaVo.Init.HasBeenUnconnected);

            // Once the host reports a network, reconnect clears the flag and the boot runs again.
            // The assert waits up to 30 s for a new Planet, different from p, to reach the loaded
            // lobby.
            HostSettings.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Harness.Click(p.ReconnectButton);
            Assert.False(AlsaVo.Init.HasBeenUnconnected);
            Assert.True(Harness.RunUntil(() => Scenes.CurrentPlanet != p && Scenes.LobbyLoaded(), 30f));
        }

        [Fact]
        public void FadesMoveBetweenLobbyInGameAndGameOverAndHoldTheBackKey()
        {
            Planet p = Lobby();
            bool arrived = false;
            // The callback sets arrived only when the fade has finished.
            FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeMainCanvasIndex, ConstValue.FadeInGameCanvasIndex, () => arrived = true);
            Harness.Run(0.1f);
            // A back press 0.1 s into the fade opens no alert, not even the quit question.
            Back();
            Assert.False(AlertManager.Instance.IsAnyAlertOn);
            // One more second lets the fade finish. Only the target canvas is then enabled, and
            // its group sits at full alpha.
            Harness.Run(1f);
            Assert.True(arrived);
            Assert.Equal(ConstValue.FadeInGameCanvasIndex, FadeInOutManager.Instance.CurrentActiveIndex);
            Assert.False(p.MainCanvas.GetComponent<Canvas>().enabled);
            Assert.True(p.InGameCanvas.GetComponent<Canvas>().enabled);
            Assert.Equal(1f, p.InGameCanvas.GetComponent<CanvasGroup>().alpha);

            // Each leg of the fade gets 1.5 s. Back on the main canvas, blocksRaycasts is on
            // again, so the lobby buttons take taps.
            FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeInGameCanvasIndex, ConstValue.FadeGameOverCanvasIndex);
            Harness.Run(1.5f);
            FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeGameOverCanvasIndex, ConstValue.FadeMainCanvasIndex);
            Harness.Run(1.5f);
            Assert.False(p.GameOverCanvas.GetComponent<Canvas>().enabled);
            Assert.True(p.MainCanvas.GetComponent<Canvas>().enabled);
            Assert.True(p.MainCanvas.GetComponent<CanvasGroup>().blocksRaycasts);
        }

        [Fact]
        public void MoneyViewsBadgesAndAlertsFollowEachChange()
        {
            Planet p = Lobby();
            // The coin and dia views are changed through TankManager, while the ticket count is
            // written into the save and its view refreshed by hand.
            TankManager.Instance.AddCoin(1500);
            TankManager.Instance.AddDia(100);
            Save.PlayerData.rankBattleTicketData.ObtainCount = 3;
            CoinViewManager.Instance.UpdateEventTicketView();
            // Three seconds let the three views reach their new values.
            Harness.Run(3f);
            // The expected strings come from StringNumber.StringNumberFormat with 0 decimals, not
            // from literal text.
            Assert.Equal(StringNumber.StringNumberFormat(1500f, 0), Inspector.Get<Text>(p.CoinView, "coinText").text);
            Assert.Equal(StringNumber.StringNumberFormat(100f, 0), Inspector.Get<Text>(p.DiaView, "coinText").text);
            Assert.Equal(StringNumber.StringNumberFormat(3f, 0), Inspector.Get<Text>(p.Kit.Shared<EventTicketView>(), "coinText").text);
            // 80 dias light the lottery badge.
            Assert.True(p.Buttons.lotteryBtn.btnAlertObj.activeSelf);
            // Spending 50 of the 100 dias leaves 50, below the level noted above, so the badge
            // goes off after a second.
            TankManager.Instance.SpendDia(50);
            Harness.Run(1f);
            Assert.False(p.Buttons.lotteryBtn.btnAlertObj.activeSelf);

            // One message alert at a time: a reward alert closes the message; back closes the reward.
            AlsaVo.Init.Message = "hello";
            // CheckMessage shows the text set on Init in the message alert.
            AlertManager.Instance.CheckMessage();
            Harness.Run(0.5f);
            BaseAlert msg = Alert(AlertManager.EAlertType.Msg);
            Assert.True(msg.IsAlertOn);
            Assert.Equal("hello", Inspector.Get<Text>(msg, "alertText").text);
            // Opening the reward alert closes the message alert while an alert stays on. One back
            // press then leaves no alert on.
            AlertManager.Instance.RewardAlert("reward", Cannon);
            Harness.Run(0.5f);
            Assert.False(msg.IsAlertOn);
            Assert.True(AlertManager.Instance.IsAnyAlertOn);
            Back();
            Assert.False(AlertManager.Instance.IsAnyAlertOn);
        }

        [Fact]
        public void ACallbackAlertWithNoCloseNameShowsItsOwnMessageAndActionAndNoCloseButton()
        {
            Lobby();
            CallbackAlert alert = Alert(AlertManager.EAlertType.Callback);
            Button close = Inspector.Get<Button>(alert, "closeBtn");
            int first = 0, second = 0;
            // The first use has the close name no and is closed through its close button, so its
            // action never runs and first stays 0.
            AlertManager.Instance.CallbackAlert("first", "yes", () => first++, "no");
            Harness.Run(0.5f);
            Harness.Click(close);
            // An empty close name shows the second message with the close button hidden. Its
            // action button then runs the second action once, which gives the {0, 1} counts.
            AlertManager.Instance.CallbackAlert("second", "ok", () => second++, "");
            Harness.Run(0.5f);
            Assert.Equal("second", Inspector.Get<Text>(Inspector.Get<MessagePanelWrap>(alert, "messagePanel"), "messageText").text);
            Assert.False(close.gameObject.activeSelf);
            Harness.Click(Inspector.Get<Button>(alert, "callBackBtn"));
            Assert.Equal(new[] { 0, 1 }, new[] { first, second });
            // The next two-button use shows its close name; a one-button use shows no close button.
            AlertManager.Instance.CallbackAlert("third", "ok", null, "no");
            Harness.Run(0.5f);
            // After a use with no close name, a two-button use shows the close text again. A use
            // that leaves the close name out hides the close button.
            Assert.True(Inspector.Get<Text>(alert, "closeBtnText").gameObject.activeInHierarchy);
            Harness.Click(close);
            AlertManager.Instance.CallbackAlert("fourth", "ok", null);
            Harness.Run(0.5f);
            Assert.False(close.gameObject.activeSelf);
        }

        [Fact]
        public void AnInfoButtonLocalizesItsTextOnlyWhenItsFlagIsOn()
        {
            Harness.FreshStart();
            InfoBtn own = new GameObject("InfoBtn").AddComponent<InfoBtn>();
            // Set is chained right after AddComponent, and 0.1 s of frames follow. The button
            // without the flag keeps its default text, while the flagged one reads the shop key of
            // the infoGuide table from Language.
            InfoBtn localized = new GameObject("ShopInfoBtn").AddComponent<InfoBtn>().Set("isNeedLocalizeInit", true).Set("localKey", "shop");
            Harness.Run(0.1f);
            Assert.Equal("정보 창입니다", Inspector.Get<string>(own, "infoString"));
            Assert.Equal(AlsaVo.Language.Instance.Get("infoGuide", "shop"), Inspector.Get<string>(localized, "infoString"));
        }

        // ---- job 9: tutorial ----

        [Fact]
        public void TutorialStepsMoveOnByTheirGuidesAndHoldTheOtherButtons()
        {
            Planet p = Harness.FreshStart();
            // A fresh save starts at tutorial step 0, with step 0's guide object shown.
            ClosePanels();
            Harness.Run(1f);
            Assert.True(p.Tutorial.IsTutoPanelOn);
            Assert.True(p.TutoObjs[0].activeInHierarchy);
            // At step 0, auto set, trash and lottery are held: slot 1 stays empty and the lottery
            // stays closed.
            Harness.Click(p.AutoSetButton);
            Harness.Click(p.Buttons.trashBtn.btn);
            Harness.Click(p.Buttons.lotteryBtn.btn);
            Assert.Null(Mounted(1));
            Assert.False(LotteryManager.Instance.IsLotteryPanelOn);

            // Dropping the cannon onto slot 0 completes step 0. At step 1 auto set is still held,
            // but trash is accepted: it empties slot 0 and moves on to step 2.
            Drag(p, Cannon, Slot(0).transform.position);
            Assert.Equal(1, p.Tutorial.TutorialIndex);
            Assert.True(p.TutoObjs[1].activeInHierarchy);
            Harness.Click(p.AutoSetButton);
            Assert.Null(Mounted(1));
            Harness.Click(p.Buttons.trashBtn.btn);
            Harness.Run(0.2f);
            Assert.Equal(2, p.Tutorial.TutorialIndex);
            Assert.Null(Mounted(0));
            // At step 2, auto set mounts the cannon and the machine gun and moves on to step 3.
            // Step 3's guide shows and step 2's object is off.
            Harness.Click(p.AutoSetButton);
            Harness.Run(0.2f);
            Assert.Equal(3, p.Tutorial.TutorialIndex);
            Assert.Equal(Cannon.itemName, Mounted(0));
            Assert.Equal(MachineGun.itemName, Mounted(1));
            Assert.True(p.TutoObjs[3].activeInHierarchy);
            Assert.False(p.TutoObjs[2].activeSelf);

            // The first run teaches the joystick, then the shop back in the lobby after the run.
            BattleTests.Start(p);
            Harness.Run(0.1f);
            Assert.Equal(4, p.Tutorial.TutorialIndex);
            Assert.True(p.TutoObjs[4].activeInHierarchy);
            Input.SetTouch(0, new Vector2(540f, 400f), TouchPhase.Began);
            Harness.Run(0.1f);
            Input.SetTouch(0, new Vector2(540f, 600f), TouchPhase.Moved);
            Harness.Run(0.1f);
            Input.ClearTouches();
            Assert.Equal(5, p.Tutorial.TutorialIndex);
            // Damage equal to the current HP ends the run. After 3 s the reward button leads back
            // to the lobby, where step 5's guide must show within 5 s; the shop button then gives
            // step 6.
            IngameTank.Instance.Damaged(IngameTank.Instance.Current_Hp);
            Harness.Run(3f);
            Harness.Click(p.RewardBtn);
            Assert.True(Harness.RunUntil(() => p.TutoObjs[5].activeInHierarchy, 5f));
            Harness.Click(p.Buttons.shopBtn.btn);
            Harness.Run(0.5f);
            Assert.Equal(6, p.Tutorial.TutorialIndex);

            // The step goes with the save.
            Save.Save();
            Harness.Run(1f);
            Harness.Restart();
            Assert.Equal(6, Save.PlayerData.tutorialIndex);
        }

        [Fact]
        public void SavedStepsPlayOnTheNextRunLotteryThenPromotionThenRank()
        {
            Planet p = Lobby(6);
            Assert.True(p.Tutorial.IsTutoPanelOn);
            Assert.True(p.TutoObjs[6].activeInHierarchy);
            // At step 6 the roulette is held, but the lottery opens and moves on to step 7.
            Harness.Click(p.Buttons.rulletBtn.btn);
            Assert.False(SlotMachineManager.Instance.IsRoulettePageOn);
            Harness.Click(p.Buttons.lotteryBtn.btn);
            Harness.Run(0.5f);
            Assert.True(LotteryManager.Instance.IsLotteryPanelOn);
            Assert.Equal(7, p.Tutorial.TutorialIndex);
            Assert.True(p.TutoObjs[7].activeInHierarchy);
            // The buy at step 7 moves on to step 8 and leaves the dia count at 0.
            LotteryManager.Instance.OnClickBuyLottery();
            Harness.Run(0.5f);
            Assert.Equal(8, p.Tutorial.TutorialIndex);
            Assert.Equal(0, TankManager.Instance.Dia);
            // The free roll wins the tank ticket; leaving the lottery opens the first tank's popup with the guide on its promotion button.
            int before = Harness.Exceptions().Count;
            foreach (LotterySlot slot in p.Lottery.lotterySlots.ToArray())
            {
                // Each lottery slot is clicked with a null event data.
                slot.GetComponent<Button>().OnPointerClick(null);
            }
            Harness.Run(3f);
            AlertManager.Instance.MakeSureOtehrAlertOff();
            // BackBtn is clicked twice. One second later the item popup is on with step 8's guide
            // shown.
            Harness.Click(p.Lottery.transform.Find("BackBtn").GetComponent<Button>());
            Harness.Click(p.Lottery.transform.Find("BackBtn").GetComponent<Button>());
            Harness.Run(1f);
            Assert.True(PopUpManager.Instance.IsPopupOn());
            Assert.True(p.TutoObjs[8].activeInHierarchy);
            BattleTests.NoNewExceptions(before);

            // At step 8 a tank ticket promotes the first tank when the save loads; step 9 (rank) plays.
            Harness.FreshStart();
            // A second fresh device starts at step 8 with one tank ticket saved. The restart's
            // load promotes the first tank to level 1 and plays step 9, with no new exceptions
            // logged.
            Save.PlayerData.tutorialIndex = 8;
            Save.PlayerData.ticketDatas.Find(t => t.ticketType == ItemType.Tank).ObtainCount = 1;
            Save.Save();
            Harness.Run(1f);
            before = Harness.Exceptions().Count;
            p = Harness.Restart();
            Harness.Run(1f);
            BattleTests.NoNewExceptions(before);
            Assert.Equal(1, Save.PlayerData.tankDatas[0].currentPromotionLevel);
            Assert.Equal(9, p.Tutorial.TutorialIndex);
            Assert.True(p.TutoObjs[9].activeInHierarchy);
        }

        // ---- job 10: garage ----

        [Fact]
        public void DraggingAWeaponOntoItsSlotEquipsItAndTheSlotsComeBackNextRun()
        {
            Planet p = Lobby();
            // The MainGun tab shows the cannon's wrap object and hides the machine gun's. The All
            // tab is then clicked before the drags.
            Harness.Click(p.Tabs.tabTransforms.First(t => t.filterType == ItemType.MainGun).GetComponent<Button>());
            Assert.True(Inspector.Get<GameObject>(Btn(p, Cannon), "wrapObj").activeSelf);
            Assert.False(Inspector.Get<GameObject>(Btn(p, MachineGun), "wrapObj").activeSelf);
            Harness.Click(p.Tabs.tabTransforms.First(t => t.filterType == ItemType.All).GetComponent<Button>());

            // The garage's dark back panel is read before the drags, and the assert below checks
            // that it is off after them.
            Canvas back = Inspector.Get<Canvas>(p.Kit.Shared<NewPanelManager>(), "blackBackPanel");
            // The machine gun dropped on slot 0 is refused, and slot 0 stays empty.
            Drag(p, MachineGun, Slot(0).transform.position);
            Assert.Null(Mounted(0));
            Drag(p, Cannon, Slot(0).transform.position);
            Drag(p, MachineGun, Slot(1).transform.position);
            Assert.Equal(Cannon.itemName, Mounted(0));
            Assert.Equal(MachineGun.itemName, Mounted(1));
            // With the cannon in slot 0 and the machine gun in slot 1, the saved indexes read {0,
            // 0, -1}.
            Assert.Equal(new[] { 0, 0, -1 }, Saved());
            Assert.False(back.enabled);
            // The cannon's button is no longer draggable while the cannon is mounted, and the
            // mounted item's first sprite is active and fully opaque.
            Assert.False(Btn(p, Cannon).IsDraggable);
            SpriteRenderer[] srs = Inspector.Get<SpriteRenderer[]>(Slot(0).item, "spriteRenderes");
            Assert.Equal(1f, srs[0].color.a);
            Assert.True(srs[0].gameObject.activeInHierarchy);

            // Tapping the machine gun unequips it and saves the tank.
            Tap(Slot(1).transform.position);
            Assert.Null(Mounted(1));
            Assert.True(Btn(p, MachineGun).IsDraggable);
            // After the restart, slot 0 holds the cannon again, slot 1 is empty, and the cannon's
            // UsingAmount is 1.
            Harness.Restart();
            Harness.Run(1f);
            Assert.Equal(Cannon.itemName, Mounted(0));
            Assert.Null(Mounted(1));
            Assert.Equal(1, Cannon.UsingAmount);
        }

        [Fact]
        public void AnOccupiedSlotSwapsAndGivesBackTheTankSwitchesAutoSetFillsAndTrashClears()
        {
            Planet p = Lobby();
            // Owning a second main gun and a second tank is set straight in the save counts, then
            // their garage buttons are created.
            Save.PlayerData.mainGunDatas[1].currentObtainCount = 1;
            Save.PlayerData.tankDatas[1].currentObtainCount = 1;
            p.Garage.CreateWeaponBtn(Save.mainGunItems[1]);
            p.Garage.CreateWeaponBtn(Save.tankAsItems[1]);
            Harness.Run(0.5f);
            Drag(p, Cannon, Slot(0).transform.position);
            // Dropping the second main gun onto slot 0, which the cannon holds, puts it in that
            // slot and brings the cannon's UsingAmount down to 0.
            Drag(p, Save.mainGunItems[1], Slot(0).transform.position);
            Assert.Equal(Save.mainGunItems[1].itemName, Mounted(0));
            Assert.Equal(0, Cannon.UsingAmount);
            // Over the slot and off again: the weapon it held comes back.
            Drag(p, Cannon, Slot(0).transform.position, new Vector3(3f, -3f, 0f));
            Assert.Equal(Save.mainGunItems[1].itemName, Mounted(0));
            Assert.Equal(new[] { 1, -1, -1 }, Saved());

            // The tank onto the body slot: the other tank with its own (empty) slots; and back.
            Drag(p, Save.tankAsItems[1], TankManager.Instance.transform.position);
            Assert.Equal(1, Save.PlayerData.currentUsedTankIndex);
            Assert.Null(Mounted(0));
            Drag(p, Save.tankAsItems[0], TankManager.Instance.transform.position);
            Assert.Equal(0, Save.PlayerData.currentUsedTankIndex);
            Assert.Equal(Save.mainGunItems[1].itemName, Mounted(0));

            // Auto set fills the empty slot 1 with the machine gun and keeps what slot 0 holds.
            Harness.Click(p.AutoSetButton);
            Assert.Equal(MachineGun.itemName, Mounted(1));
            Assert.Equal(Save.mainGunItems[1].itemName, Mounted(0));
            // Trash empties every slot and saves {-1, -1, -1}. Auto set on the empty tank then
            // saves {1, 0, -1}.
            Harness.Click(p.Buttons.trashBtn.btn);
            Assert.True(TankManager.Instance.TankSlotList.All(s => s.item == null));
            Assert.Equal(new[] { -1, -1, -1 }, Saved());
            Harness.Click(p.AutoSetButton);
            Assert.Equal(new[] { 1, 0, -1 }, Saved());
            // With the other tank saved, a restart shows only that tank's slot group.
            Drag(p, Save.tankAsItems[1], TankManager.Instance.transform.position);
            Save.Save();
            Harness.Run(1f);
            Harness.Restart();
            Harness.Run(1f);
            PelranoScripts.Tank.TankSlotGroup[] groups = Inspector.Get<PelranoScripts.Tank.TankSlotGroup[]>(TankManager.Instance, "slotGroups");
            Assert.Equal(new[] { 1 }, Enumerable.Range(0, groups.Length).Where(i => groups[i].gameObject.activeSelf));
        }

        [Fact]
        public void AWeaponInOneSlotPassingOverTheNextSlotOfItsTypeLeavesThatSlotsWeapon()
        {
            Planet p = Lobby();
            // A second sub gun and a third tank are given in the save, and their garage buttons
            // are created.
            Save.PlayerData.subGunDatas[1].currentObtainCount = 1;
            Save.PlayerData.tankDatas[2].currentObtainCount = 1;
            p.Garage.CreateWeaponBtn(Save.subGunItems[1]);
            p.Garage.CreateWeaponBtn(Save.tankAsItems[2]);
            Harness.Run(0.5f);
            // The third tank has two sub gun slots side by side (1 and 2).
            Drag(p, Save.tankAsItems[2], TankManager.Instance.transform.position);
            // The machine gun goes into slot 2 first.
            Drag(p, MachineGun, Slot(2).transform.position);
            Vector3 between = (Slot(1).transform.position + Slot(2).transform.position) / 2f;
            // The second sub gun goes to slot 1, then halfway toward slot 2, then back to slot 1
            // before release. Slot 2 must still hold the machine gun afterwards.
            Drag(p, Save.subGunItems[1], Slot(1).transform.position, between, Slot(1).transform.position);
            Assert.Equal(Save.subGunItems[1].itemName, Mounted(1));
            Assert.Equal(MachineGun.itemName, Mounted(2));
        }

        // ---- job 11: item popup ----

        [Fact]
        public void AWeaponButtonOpensThePopupWithItsStatsAndUpgradesWithCoins()
        {
            Planet p = Lobby();
            ClickWeapon(p, Cannon);
            Viewer v = p.PopUp.popUpView;
            Assert.True(p.PopUp.IsPopupOn());
            Assert.Equal(Cannon.itemName, v.titleViewer.text);
            // The level line shows level 0 of 20, the upgrade price starts with 100, and the
            // ticket line shows 0 owned against 1 needed.
            Assert.Equal(string.Format(ConstValue.levelFormat, 0, 20), v.levelViewer.text);
            Assert.StartsWith("100", v.btnPriceText.text);
            Assert.Equal("0", v.ticketViewer.text);
            Assert.Equal("1", v.ticketPriceViewer.text);
            Assert.True(v.attributeViewer[0].gameObject.activeSelf);
            // In this lobby the promotion button is off. The promotion test turns it on by setting
            // playCount to 4.
            Assert.False(p.PopUp.IsProBtnOn);
            // The preview tank holds the weapon; its practice enemy is at full health.
            Assert.True(TankManager.Instance.IsSimulation);
            Assert.Same(Cannon, p.SimulationTank.data);
            SimulationEnemy enemy = p.SimulationTank.GetComponentInChildren<SimulationEnemy>();
            // The practice enemy reads 9.9999999e7 HP, and taking 100 off leaves the same value.
            Assert.Equal(9.9999999e7, enemy.Current_Hp);
            enemy.Current_Hp -= 100;
            Assert.Equal(9.9999999e7, enemy.Current_Hp);
            // It fires at the practice enemy (only the preview shoots in the lobby).
            Harness.Run(1f);
            Assert.NotEmpty(Object.FindObjectsOfType<BaseBullet>());

            // With no coins the upgrade is refused. With 1000 coins one upgrade reaches level 1
            // and leaves 900 coins, so it cost 100, and the next price shows 125.
            Harness.Click(p.PopUp.buyBtn);
            Assert.Equal(ConstValue.notEnoughCoinMsg, Toast());
            Assert.Equal(0, Cannon.itemLevel);
            TankManager.Instance.Coin = 1000;
            Harness.Click(p.PopUp.buyBtn);
            Harness.Run(1f);
            Assert.Equal(1, Cannon.itemLevel);
            Assert.Equal(900, TankManager.Instance.Coin);
            Assert.StartsWith("125", v.btnPriceText.text);

            // At the data's max level the upgrade button is gone.
            Save.PlayerData.mainGunDatas[0].currentLevel = Cannon.itemMaxLevel;
            // UpdatePopup refreshes the popup from the changed save. The buy click after it
            // changes neither the level nor the coins.
            p.PopUp.UpdatePopup();
            Harness.Click(p.PopUp.buyBtn);
            Assert.Equal(Cannon.itemMaxLevel, Cannon.itemLevel);
            Assert.Equal(900, TankManager.Instance.Coin);
            // Nor does the upgrade itself take the level past the max, though the cost reads 0 there.
            Assert.False(Cannon.UpgradeProcess());
            Assert.Equal(Cannon.itemMaxLevel, Cannon.itemLevel);

            // Back closes the popup and the preview; the level went with the save.
            Back();
            Assert.False(p.PopUp.IsPopupOn());
            Assert.False(TankManager.Instance.IsSimulation);
            // The restart reads back the 900 coins left by the upgrade.
            Harness.Restart();
            Assert.Equal(900, TankManager.Instance.Coin);
        }

        [Fact]
        public void PromotionTakesTicketsUpToLevelTwoAndTooFewTicketsGiveTheMessage()
        {
            Planet p = Lobby();
            // With playCount at 4, the popup shows the promotion button. With no tickets, clicking
            // it gives the not-enough-tickets toast and the level stays 0.
            Save.PlayerData.playCount = 4;
            ClickWeapon(p, Cannon);
            Assert.True(p.PopUp.IsProBtnOn);
            Harness.Click(p.PopUp.promotionBtn);
            Assert.Equal(ConstValue.notEnoughPromotionTicketMsg, Toast());
            Assert.Equal(0, Cannon.CurrentPromotionLevel);

            // The preview steps to the next promotion level without promoting.
            p.PopUp.popUpView.promotionLevelControl.OnClickNextBtn();
            // The next button only steps the preview tank's promotion level, and the cannon's own
            // level stays 0.
            Assert.Equal(1, SimultaionTank.Instance.PromotionLevel);
            Assert.Equal(0, Cannon.CurrentPromotionLevel);

            // With 5 tickets, the first promotion costs 1 (5 to 4); it closes the popup and opens
            // an alert. The second costs 2 (4 to 2) and reaches level 2.
            Cannon.ObtainPromotionTicket = 5;
            ClickWeapon(p, Cannon);
            Harness.Click(p.PopUp.promotionBtn);
            Harness.Run(0.5f);
            Assert.Equal(1, Cannon.CurrentPromotionLevel);
            Assert.Equal(4, Cannon.ObtainPromotionTicket);
            Assert.False(p.PopUp.IsPopupOn());
            Assert.True(AlertManager.Instance.IsAnyAlertOn);
            Back();
            ClickWeapon(p, Cannon);
            Harness.Click(p.PopUp.promotionBtn);
            Assert.Equal(2, Cannon.CurrentPromotionLevel);
            Assert.Equal(2, Cannon.ObtainPromotionTicket);
            Back();
            ClickWeapon(p, Cannon);
            // At promotion level 2 the popup no longer shows the promotion button, and the level
            // survives the restart.
            Assert.False(p.PopUp.IsProBtnOn);
            Harness.Restart();
            Assert.Equal(2, Cannon.CurrentPromotionLevel);
        }
    }
}
