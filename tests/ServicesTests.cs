// Settings, telemetry, remote assets, the SDK demo scene and the Joystick Pack controls (jobs 28-30, 32, 33).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlsaVo;
using GameBackend;
using Player;
using Player.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the game's service features through the Harness host and checks what they visibly
    /// produce: the settings panel and the choices it keeps across Harness.Restart, Kinesis log
    /// records and analytics events, DynamoDB user documents, asset bundles feeding the Play scene,
    /// the AlsaVo demo scene and the joystick example scene. Most tests begin with
    /// Harness.FreshStart, advance simulated time with Harness.Run or Harness.RunUntil (whose
    /// result is asserted true, so it must report that its condition came about), and read private
    /// fields by name through Inspector.Get. Private helpers build the shared starting states: a
    /// named player past the tutorial, a signed-in demo scene, and a joystick with the players it
    /// drives. Saved values such as PlayerPrefs and player data outlive Harness.Restart, and the
    /// persistence checks depend on that.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// Type names whose exceptions NoExceptionsIn reports after the settings tests. A name
        /// counts only where it appears as " Name." in an exception's text, so the same name
        /// preceded by anything other than a space is not matched.
        /// </summary>
        private static readonly string[] settingsKinds = { "SettingManager", "MuteControl", "SoundControl", "AudioManager", "PlayBgm",
            "LocalUserIdView", "InternetGuide", "JoyStickControl", "BaseOnOffControl", "VersionCheck" };

        /// <summary>A named player past the tutorial (it keeps the lobby's buttons shut), on a restarted app.</summary>
        private static Planet PastTutorial()
        {
            // Starts from a fresh app so the saved player data below is the only state the restart
            // reloads.
            Harness.FreshStart();
            PlayerDataSaveManager.Instance.PlayerData.tutorialIndex = 13;
            PlayerDataSaveManager.Instance.PlayerData.nickName = "Tester";
            // The save has to come before the one-second run and Harness.Restart, because the
            // restarted app reads these fields back from storage. The returned Planet is the lobby
            // of that restarted app, whose Buttons and SettingButtons the tests click.
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            return Harness.Restart();
        }

        private static List<AudioSource> Sources(int group)
        {
            // Reads AudioManager's private per-group dictionary of sources. The first settings
            // test shows that the Bgm toggle mutes group 0 and leaves group 1 alone. Asking for a
            // group that is not in the dictionary throws KeyNotFoundException.
            return Inspector.Get<Dictionary<int, List<AudioSource>>>(AudioManager.Instance, "audioAssDic")[group];
        }

        /// <summary>Taps the loading panel's tap-to-start; returns its title music source as it was before the tap.</summary>
        private static AudioSource TapToStart()
        {
            GameObject tap = Inspector.Get<GameObject>(Object.FindObjectOfType<DataLoadingPanel>(), "tapToStartObj");
            AudioSource title = tap.GetComponent<AudioSource>();
            // Before the tap, the title source is muted exactly when it is not playing. The
            // returned source's mute flag therefore tells whether the saved Bgm choice silenced
            // the title music.
            Assert.Equal(title.mute, !title.isPlaying);
            Harness.Click(tap.GetComponent<Button>());
            return title;
        }

        private static CallbackAlert OpenCallbackAlert()
        {
            // Several CallbackAlert objects can exist at once, and only one that reports IsAlertOn
            // counts. A null result means no alert is open.
            return Object.FindObjectsOfType<CallbackAlert>().FirstOrDefault(a => a.IsAlertOn);
        }

        private static void NoExceptionsIn(params string[] kinds)
        {
            // The assertion message joins every matching exception, so a failure lists all of them
            // and not only the first.
            List<string> mine = Harness.Exceptions().FindAll(e => kinds.Any(k => e.Contains(" " + k + ".")));
            Assert.True(mine.Count == 0, string.Join("\n----\n", mine));
        }

        [Fact]
        public void SettingsKeepMuteJoystickAndDamageChoicesAcrossARestart()
        {
            Planet planet = PastTutorial();
            // On a fresh player the title music is not muted, and after the tap the first group 0
            // source is playing.
            Assert.False(TapToStart().mute);
            Assert.True(Sources(0)[0].isPlaying);
            planet.Buttons.OnClickSetting();
            Assert.True(SettingManager.Instance.IsSettingPanelOn);
            // The settings panel shows the local user id and the application version in its two
            // texts.
            Assert.Equal(Init.LocalUserId.ToString(), Inspector.Get<Text>(Object.FindObjectOfType<LocalUserIdView>(), "viewText").text);
            Assert.Equal(Application.version, Inspector.Get<Text>(Object.FindObjectOfType<VersionCheck>(), "versionText").text);

            // Each click flips one setting away from its default: Bgm is muted, the joystick
            // becomes fixed, and damage numbers are hidden.
            Harness.Click(planet.SettingButtons["Bgm"]);
            Harness.Click(planet.SettingButtons["Joystick"]);
            Harness.Click(planet.SettingButtons["DamageNumber"]);
            Harness.Run(0.2f);
            Assert.All(Sources(0), s => Assert.True(s.mute));
            Assert.All(Sources(1), s => Assert.False(s.mute));
            Assert.True(JoyStickControl.IsFix);
            // Hiding damage numbers leaves damage effects on, which shows the two flags are kept
            // apart.
            Assert.False(DamageUiManager.Instance.IsNeedToShowDamageNumber);
            Assert.True(DamageUiManager.Instance.IsNeedToShowDamageEffect);
            // Kept under its own key, the same in every process (a string's hash code is not), so a new start of the program finds it.
            Assert.Equal(0, PlayerPrefs.GetInt("ShowDmgUI", 1));
            Assert.False(PlayerPrefs.HasKey("ShowDmgUI".GetHashCode().ToString()));

            // The restart reloads the saved choices. The title source now reports muted before the
            // tap, every group 0 source stays muted, and the first one was never played (PlayCount
            // 0).
            Harness.Restart();
            Assert.True(TapToStart().mute);
            Harness.Run(0.2f);
            Assert.All(Sources(0), s => Assert.True(s.mute));
            Assert.Equal(0, Sources(0)[0].PlayCount);
            Assert.True(JoyStickControl.IsFix);
            Assert.False(DamageUiManager.Instance.IsNeedToShowDamageNumber);
            NoExceptionsIn(settingsKinds);
        }

        [Fact]
        public void SettingsOpenTheLinksTheLanguagePanelTheRenameAndTheInternetGuide()
        {
            Planet planet = PastTutorial();
            planet.Buttons.OnClickSetting();
            // Each link button opens one URL, and Application.OpenedUrls records them in click
            // order.
            Harness.Click(planet.SettingButtons["CompanyPolicy"]);
            Harness.Click(planet.SettingButtons["UserDataPolicy"]);
            Harness.Click(planet.SettingButtons["Community"]);
            Assert.Equal(new[] { "https://www.publisher.example/terms-of-service", "https://www.publisher.example/privacy-policy",
                "https://community.example/game-page/" }, Application.OpenedUrls);

            // controllingCgs holds the settings pages as canvas groups. Language shows the second
            // group and hides the first, while Back reverses this without closing the settings
            // panel.
            CanvasGroup[] panels = Inspector.Get<CanvasGroup[]>(SettingManager.Instance, "controllingCgs");
            Harness.Click(planet.SettingButtons["Language"]);
            Assert.Equal(new[] { 0f, 1f }, panels.Select(p => p.alpha));
            Harness.Click(planet.SettingButtons["Back"]);
            Assert.Equal(new[] { 1f, 0f }, panels.Select(p => p.alpha));
            Assert.True(SettingManager.Instance.IsSettingPanelOn);

            // ChangeName opens a CallbackAlert with its input field active. The one-second runs
            // around the close click give the alert time to open and to close before it is checked
            // to be gone.
            Harness.Click(planet.SettingButtons["ChangeName"]);
            CallbackAlert rename = OpenCallbackAlert();
            Assert.NotNull(rename);
            Assert.True(Inspector.Get<InputFieldPanelWrap>(rename, "inputFieldPanel").gameObject.activeSelf);
            Harness.Run(1f);
            Harness.Click(Inspector.Get<Button>(rename, "closeBtn"));
            Harness.Run(1f);
            Assert.Null(OpenCallbackAlert());

            // With no reachability, the guide alert shows the internetGuide text from the
            // socialGuide table. Its callback button posts NeedInternetConnection to
            // MessageManager and sets Init.HasBeenUnconnected.
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            Harness.Click(planet.SettingButtons["InternetGuide"]);
            CallbackAlert guide = OpenCallbackAlert();
            Assert.Equal(Language.Instance.Get("socialGuide", "internetGuide"), Inspector.Get<Text>(Inspector.Get<MessagePanelWrap>(guide, "messagePanel"), "messageText").text);
            Harness.Run(1f);
            Harness.Click(Inspector.Get<Button>(guide, "callBackBtn"));
            Assert.Equal(ConstValue.NeedInternetConnection, Inspector.Get<Text>(MessageManager.Instance, "messageText").text);
            Assert.True(Init.HasBeenUnconnected);
            // The message is cleared so the next check proves that ChangeName wrote
            // NeedInternetConnection itself while offline, and it also shows that no rename alert
            // opened.
            Inspector.Get<Text>(MessageManager.Instance, "messageText").text = string.Empty;
            Harness.Run(1f);
            Harness.Click(planet.SettingButtons["ChangeName"]);
            Assert.Equal(ConstValue.NeedInternetConnection, Inspector.Get<Text>(MessageManager.Instance, "messageText").text);
            Assert.Null(OpenCallbackAlert());

            // Once the network is reachable again, the guide's callback clears HasBeenUnconnected
            // and reloads the lobby. The result is a new Planet, different from the one this test
            // started with.
            HostSettings.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Harness.Run(1f);
            Harness.Click(planet.SettingButtons["InternetGuide"]);
            Harness.Run(1f);
            Harness.Click(Inspector.Get<Button>(OpenCallbackAlert(), "callBackBtn"));
            Assert.False(Init.HasBeenUnconnected);
            Assert.True(Harness.RunUntil(() => Scenes.CurrentPlanet != planet && Scenes.LobbyLoaded()));
            NoExceptionsIn(settingsKinds);
        }

        [Fact]
        public void AChangedTableSendsTheLogToKinesisAndTheTutorialEndIsAnAnalyticsEvent()
        {
            // Recorded Kinesis records and Firebase events are cleared first, so the Assert.Single
            // checks see only what this test causes.
            Harness.FreshStart();
            Amazon.Kinesis.KinesisStandIn.Records.Clear();
            Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();
            Stage stage = DataEditor.Instance.dataStage.stage_datas[0];
            double bossHp = stage.boss_Hp;
            // With the first stage's boss_Hp set to 1, ValidCheck reports an error. The finally
            // block puts the original value back even if ValidCheck throws, so later tests see the
            // table unchanged.
            stage.boss_Hp = 1;
            try
            {
                DataEditor.Instance.ValidCheck();
            }
            finally
            {
                stage.boss_Hp = bossHp;
            }
            // Half a second lets the send complete. Exactly one record must arrive on the stream,
            // as UTF-8 JSON carrying the code, the ValidCheck tag, the error level, the local user
            // id and the client name.
            Harness.Run(0.5f);
            byte[] record = Assert.Single(Amazon.Kinesis.KinesisStandIn.Records["YOUR_KINESIS_STREAM_NAME"]);
            Newtonsoft.Json.Linq.JObject log = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(record));
            Assert.Equal(11516839, (int)log["code"]);
            Assert.Equal("DataEditor.ValidCheck", (string)log["tag"]);
            Assert.Equal((int)Kinesis.LogType.error, (int)log["level"]);
            Assert.Equal(Init.LocalUserId, (int)log["local_user_id"]);
            Assert.Equal("UnityClinet6", (string)log["name"]);
            Assert.Contains(Debug.Entries, e => e.message.StartsWith("Successfully put record with sequence number"));

            // Three StopCurrentTuto calls take the tutorial to its end. That must log exactly one
            // analytics event, tutorial_complete.
            for (int i = 0; i < 3; i++)
            {
                PelranoScripts.UI.TutorialManager.Instance.StopCurrentTuto();
            }
            Assert.Equal("madtank_tutorial_complete", Assert.Single(Firebase.Analytics.FirebaseAnalytics.LoggedEvents).name);
        }

        /// <summary>
        /// A minimal user document. The MadtankUser table is keyed by device_id, and coin is the
        /// value compared after the write and the read back.
        /// </summary>
        [System.Serializable]
        public class UserDocument
        {
            public string device_id;
            public int coin;
        }

        [Fact]
        public void DynamoDBHelperPutsAndLoadsTheDevicesUserDocument()
        {
            Harness.FreshStart();
            DynamoDBHelper helper = new GameObject("DynamoDBHelper").AddComponent<DynamoDBHelper>();
            UserDocument loaded = new UserDocument();
            // Reading before the table is loaded only logs "Need LoadTableAsync"; the test checks
            // that log and nothing else from this call.
            helper.GetUserDataAsync<UserDocument>(d => loaded = d);
            Harness.Run(0.1f);
            Assert.Contains(Debug.Entries, e => e.message == "Need LoadTableAsync");

            bool put = false;
            // The put runs inside LoadTableAsync's callback because the helper needs the table
            // loaded first. The stored coin is then confirmed twice: directly in the table, and
            // through GetUserDataAsync.
            helper.LoadTableAsync(() => helper.UpdateAsync(new UserDocument { device_id = SystemInfo.deviceUniqueIdentifier, coin = 70 }, () => put = true));
            Assert.True(Harness.RunUntil(() => put, 1f));
            Assert.Equal("70", Amazon.DynamoDBv2.DynamoDBStandIn.Tables["MadtankUser"][SystemInfo.deviceUniqueIdentifier]["coin"].ToString());
            helper.GetUserDataAsync<UserDocument>(d => loaded = d);
            Assert.True(Harness.RunUntil(() => loaded != null && loaded.coin == 70, 1f));
        }

        [Fact]
        public void BundlesDownloadThenPlayTakesItsStageTableAndPrefabsFromThem()
        {
            Harness.FreshStart();
            // BundleLoader starts the download, which ends by loading the Play scene. The text
            // bundle holds stagedata.txt and the prefabs bundle holds zombie.prefab, in that
            // order.
            Scenes.BundleLoader();
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Play" && DataManager.Instance != null, 5f));
            Assert.Equal(new[] { "text:stagedata.txt", "prefabs:zombie.prefab" },
                AssetBundleManager.Instance.bundleDatas.SelectMany(b => b.data.Select(d => b.bundleName + ":" + d)));
            // The stage table comes from the bundle's stagedata.txt, so it has 5 stages and stage
            // 4's boss_Hp is 1360, unlike the 90-stage table read from Resources.
            Assert.Equal(5, DataManager.Instance.GetStageCount());
            Assert.Equal(1360, DataManager.Instance.GetStageData(4).boss_Hp);
            PrefabFromBundle enemies = Object.FindObjectOfType<PrefabFromBundle>();
            // PrefabFromBundle instantiates the bundle's one prefab under its own transform.
            // CreateManagedObjByName hands back the inactive managed copy and reactivates it, but
            // makes a new object once that copy is active again.
            GameObject zombie = Assert.Single(enemies.prefabs);
            Assert.True(zombie.activeSelf);
            Assert.Same(enemies.transform, zombie.transform.parent);
            zombie.SetActive(false);
            Assert.Same(zombie, AssetBundleManager.Instance.CreateManagedObjByName("Zombie", "prefabs", null));
            Assert.True(zombie.activeSelf);
            Assert.NotSame(zombie, AssetBundleManager.Instance.CreateManagedObjByName("Zombie", "prefabs", null));

            // The bundle's table passes ValidCheck unchanged, while setting stage 2's boss_Dmg to
            // 1 makes the check show CommonError.
            DataManager.Instance.ValidCheck();
            Assert.False(CommonError.IsErrorShow);
            DataManager.Instance.GetStageData(2).boss_Dmg = 1;
            DataManager.Instance.ValidCheck();
            Assert.True(CommonError.IsErrorShow);
        }

        [Fact]
        public void ABundleThatFailsToDownloadIsLeftOutAndPlayStillLoads()
        {
            Harness.FreshStart();
            AssetBundleManager loader = Scenes.BundleLoader();
            // The server has no "sounds" bundle, so its download fails.
            loader.bundleNames = new[] { "text", "prefabs", "sounds" };
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Play" && DataManager.Instance != null, 5f));
            // The failed bundle is left out of bundleDatas, the two good bundles keep their order,
            // and the stage table still loads all 5 stages.
            Assert.Equal(new[] { "text", "prefabs" }, loader.bundleDatas.Select(b => b.bundleName));
            Assert.Equal(5, DataManager.Instance.GetStageCount());
        }

        [Fact]
        public void DataItemManagerSortsTheRouletteItemsByType()
        {
            Harness.FreshStart();
            DataItemManager manager = null;
            // rouletteRewardItems is set inside the same Engine.Build block that adds the
            // component, before rouletteItemDic is read.
            Engine.Build(() =>
            {
                manager = new GameObject("DataItemManager").AddComponent<DataItemManager>();
                manager.rouletteRewardItems = new List<DataItem>(GameData.Roulette);
            });
            Assert.NotEmpty(GameData.Roulette);
            // NotEmpty comes first so the All check cannot pass on an empty list. Each roulette
            // item must appear in the list filed under its own itemType.
            Assert.All(GameData.Roulette, item => Assert.Contains(item, manager.rouletteItemDic[item.itemType]));
        }

        [Fact]
        public void CanvasScaleBlendsTheWidthAndHeightScalesByMatch()
        {
            Vector2 reference = new Vector2(720f, 1280f);
            // Worked numbers: the width scale is 1440 / 720 = 2 and the height scale is 1920 /
            // 1280 = 1.5. Match 0 gives the width scale and match 1 gives the height scale; only
            // these two ends are checked, to three decimals.
            Assert.Equal(2f, Helper.GetCanvasScale(1440, 1920, reference, 0f), 3);
            Assert.Equal(1.5f, Helper.GetCanvasScale(1440, 1920, reference, 1f), 3);
        }

        [Fact]
        public void WithoutBundlesTheStageTableComesFromResourcesAndPassesItsCheck()
        {
            Harness.FreshStart();
            // With no AssetBundleManager, DataManager reads its stage table from Resources. That
            // table has 90 stages, passes ValidCheck, and logs no "Parsing Error".
            new GameObject("DataManager").AddComponent<DataManager>();
            Harness.Run(0.1f);
            Assert.Equal(90, DataManager.Instance.GetStageCount());
            DataManager.Instance.ValidCheck();
            Assert.False(CommonError.IsErrorShow);
            Assert.DoesNotContain(Debug.Entries, e => e.message == "Parsing Error");
        }

        /// <summary>The SDK's sample scene after the boot, signed in to the AlsaVo backend.</summary>
        private static AlsaVoDemo Demo()
        {
            Harness.FreshStart();
            // A duoUserId of -1 leads to User.Auth, whose callback must report success within five
            // seconds. An already signed-in user skips this step.
            if (User.duoUserId == -1)
            {
                bool signedIn = false;
                User.Auth(ok => signedIn = ok);
                Assert.True(Harness.RunUntil(() => signedIn, 5f));
            }
            SceneManager.LoadScene("AlsaVoDemo");
            // The scene counts as ready only once the demo exists and its textConfig has text.
            Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<AlsaVoDemo>() != null && Object.FindObjectOfType<AlsaVoDemo>().textConfig.text.Length > 0, 5f));
            return Object.FindObjectOfType<AlsaVoDemo>();
        }

        private static void ClickDemo(string button)
        {
            // Buttons are found by name plus the "Btn" suffix, and First throws if no button
            // matches.
            Harness.Click(Object.FindObjectsOfType<Button>().First(b => b.name == button + "Btn"));
        }

        [Fact]
        public void DemoSceneShowsStaticDataSyncsPlayGamesRenamesFollowsMailAndBlocks()
        {
            AlsaVoDemo demo = Demo();
            // textConfig must match the served file exactly. The parsed config is then checked for
            // monsters[1].hpByLevel[2] equal to 4000.
            string served = System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.StaticDataRoot, "6", "Config", "1.json"));
            Assert.Equal(served, demo.textConfig.text);
            Assert.Equal(4000f, demo.config.monsters[1].hpByLevel[2]);
            // Not a tester: the line shows no tester wording, and the scene logs no error.
            Assert.Equal(Language.Instance.Get("words", "normalUser"), demo.textIsTestUser.LinkedText.text);
            Assert.DoesNotContain(Debug.Entries, e => e.type == LogType.Error);
            Assert.Equal("duo_user_id : " + User.duoUserId + " / " + User.data.nickname, demo.textDuoUserId.text);
            // The sync toggle mirrors whether a Google Play Games id is stored. If it starts on,
            // one click unsyncs first, so the next click always performs a sync, which stores
            // Social.localUser.id.
            Assert.Equal(User.data.google_play_game_uid != null, demo.toggleSyncGooglePlayGame.isOn);
            if (demo.toggleSyncGooglePlayGame.isOn)
            {
                ClickDemo("SyncGooglePlayGame");
                Assert.False(demo.toggleSyncGooglePlayGame.isOn);
            }
            ClickDemo("SyncGooglePlayGame");
            Assert.True(demo.toggleSyncGooglePlayGame.isOn);
            Assert.Equal(Social.localUser.id, User.data.google_play_game_uid);

            // A mail added on the server reaches the demo's count only after Init's
            // CheckProjectRepeating runs.
            GameServer.AddMail(User.duoUserId, "gift", "dias", 10);
            Init.Instance.Invoke("CheckProjectRepeating", 0f);
            Assert.True(Harness.RunUntil(() => demo.textMailCount.text == "1", 2f));

            demo.inputNickname.text = "DemoName";
            ClickDemo("ChangeNickname");
            // The rename is treated as finished once the CommonLoading cover's canvas is disabled
            // again. It must then show on the server and in the demo's id line.
            Assert.True(Harness.RunUntil(() => !CommonLoading.Instance.GetComponent<Canvas>().enabled, 2f));
            Assert.Equal("DemoName", GameServer.FindDuoUser(User.duoUserId).Nickname);
            Assert.EndsWith(" / DemoName", demo.textDuoUserId.text);

            // Blocking adds the user to the server's blocked ids with the ManipulateData code and
            // shows CommonError.
            ClickDemo("Block");
            Assert.True(Harness.RunUntil(() => CommonError.IsErrorShow, 2f));
            Assert.Contains(User.duoUserId, GameServer.Data.BlockedDuoUserIds);
            Assert.Contains("ManipulateData", GameServer.FindDuoUser(User.duoUserId).BlockCodes);
        }

        [Fact]
        public void DemoLanguageChangeIsSavedOnTheServerAndReloadsAndTheSameLanguageClosesTheCover()
        {
            AlsaVoDemo demo = Demo();
            Canvas cover = CommonLoading.Instance.GetComponent<Canvas>();
            // The demo starts in Korean. ChangeLanguage with the same language only closes the
            // cover, and no reload follows.
            Assert.Equal("Korean", demo.dropdownLanguage.captionText.text);
            ClickDemo("ChangeLanguage");
            Harness.Run(0.5f);
            Assert.False(cover.enabled);

            // Dropdown value 0 is English. Changing the language saves it on the server and in
            // User.language, reloads into the lobby, and switches Language lookups to English.
            demo.dropdownLanguage.value = 0;
            ClickDemo("ChangeLanguage");
            Assert.True(Harness.RunUntil(Scenes.LobbyLoaded, 10f));
            Assert.False(cover.enabled);
            Assert.Equal("English", GameServer.FindDuoUser(User.duoUserId).Language);
            Assert.Equal("English", User.language);
            Assert.Equal("Test user", Language.Instance.Get("words", "testUser"));
        }

        /// <summary>The player's joystick example scene: the joystick of the kind (background 200 wide at screen point 300,300) and the players it drives.</summary>
        private static T JoystickWithPlayers<T>(out Player2DExample player2D, out Player3DExample player3D) where T : Joystick
        {
            SceneManager.LoadSceneNow(Scenes.JoystickExample);
            // Scenes.Joysticks, Players2D and Players3D are read at the same index, so the first
            // joystick of kind T picks its own pair of players. If no joystick is of kind T,
            // FindIndex gives -1 and the indexing throws.
            int i = System.Array.FindIndex(Scenes.Joysticks, j => j is T);
            player2D = Scenes.Players2D[i];
            player3D = Scenes.Players3D[i];
            return (T)Scenes.Joysticks[i];
        }

        private static UnityEngine.EventSystems.PointerEventData Pointer(float x, float y)
        {
            // Only the screen position is set, and no event system is passed, which is all the
            // joystick handlers here read.
            return new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(x, y) };
        }

        [Fact]
        public void ThePlayerStartsWithTheDemoTheBundleDownloaderOrTheJoystickExample()
        {
            Harness.FreshStart();
            // RunExample returns 0 for each of the three known example scenes and 1 for an unknown
            // name.
            Assert.Equal(0, Scenes.RunExample(Scenes.JoystickExample));
            Assert.Equal(0, Scenes.RunExample(Scenes.AssetBundle));
            Assert.Equal(0, Scenes.RunExample("AlsaVoDemo"));
            Assert.Equal(1, Scenes.RunExample("NoSuchScene"));
        }

        [Fact]
        public void FixedJoystickDrivesTheExamplePlayersWhileHeld()
        {
            Harness.FreshStart();
            FixedJoystick joystick = JoystickWithPlayers<FixedJoystick>(out Player2DExample p2, out Player3DExample p3);
            Harness.Run(0.1f);
            // The background is 200 wide, so its radius is 100. A touch 50 px right of the centre
            // at 300,300 gives Horizontal 50 / 100 = 0.5 and moves the handle 50 px.
            joystick.OnPointerDown(Pointer(350f, 300f));
            Assert.Equal(0.5f, joystick.Horizontal, 3);
            Assert.Equal(new Vector2(50f, 0f), joystick.handle.anchoredPosition);
            // At Horizontal 0.5, one second moves both players about 4 units along x, which
            // implies about 8 units a second at full input.
            Harness.Run(1f);
            Assert.InRange(p2.transform.position.x, 3.8f, 4.2f);
            Assert.InRange(p3.transform.position.x, 3.8f, 4.2f);

            // Dragging 300 px up goes past the radius, so Vertical clamps at 1. Half a second then
            // moves the 2D player about 4 units on y and the 3D player the same on z, while its y
            // stays 0.
            joystick.OnDrag(Pointer(300f, 600f));
            Assert.Equal(1f, joystick.Vertical, 3);
            Harness.Run(0.5f);
            Assert.InRange(p2.transform.position.y, 3.8f, 4.2f);
            Assert.InRange(p3.transform.position.z, 3.8f, 4.2f);
            Assert.Equal(0f, p3.transform.position.y, 3);

            // Release zeroes the input, so the 2D player stays where it stopped and the handle
            // returns to the centre.
            joystick.OnPointerUp(Pointer(300f, 600f));
            Vector3 stopped = p2.transform.position;
            Harness.Run(0.5f);
            Assert.Equal(stopped, p2.transform.position);
            Assert.Equal(Vector2.zero, joystick.handle.anchoredPosition);
        }

        [Fact]
        public void FloatingJoystickAppearsWhereTouchedAndHidesOnRelease()
        {
            Harness.FreshStart();
            FloatingJoystick joystick = JoystickWithPlayers<FloatingJoystick>(out Player2DExample p2, out Player3DExample p3);
            Harness.Run(0.1f);
            // The floating background stays hidden until a touch. It is then placed at the touch
            // point with zero input.
            Assert.False(joystick.background.gameObject.activeSelf);
            joystick.OnPointerDown(Pointer(700f, 900f));
            Assert.True(joystick.background.gameObject.activeSelf);
            Assert.Equal(new Vector3(700f, 900f, 0f), joystick.background.position);
            Assert.Equal(0f, joystick.Horizontal);
            // A drag 50 px below the touch, with radius 100, gives Vertical -0.5. One second then
            // moves both players about -4 units.
            joystick.OnDrag(Pointer(700f, 850f));
            Assert.Equal(-0.5f, joystick.Vertical, 3);
            Harness.Run(1f);
            Assert.InRange(p2.transform.position.y, -4.2f, -3.8f);
            Assert.InRange(p3.transform.position.z, -4.2f, -3.8f);
            // Release hides the background again and zeroes Vertical.
            joystick.OnPointerUp(Pointer(700f, 850f));
            Assert.False(joystick.background.gameObject.activeSelf);
            Assert.Equal(0f, joystick.Vertical);
        }
    }
}
