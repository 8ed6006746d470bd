// The account jobs (backend account and requests, save and sync, language, nickname, mail, ban and
// notices), each run from its start in the player's scenes, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AlsaVo;
using GameBackend;
using Player;
using Player.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AccountTests
    {
        // ---- the jobs ----

        [Fact]
        public void AccountJoinsThenLogsInAndTheCheckRepeats()
        {
            // Clearing the shared request history first makes Posts count only the requests of
            // this start.
            WebServers.History.Clear();
            Harness.FreshStart();
            int duo = User.duoUserId;
            Assert.True(duo > 0);
            // The token the client holds must be the one the game server stored for that duo user
            // id.
            Assert.Equal(GameServer.FindDuoUser(duo).Token, User.duoToken);
            Assert.Equal(1, Posts("join"));
            // A mail added on the server after start must reach User.MailCount within a minute of
            // game time. So the client checks again while running, not only once at start.
            GameServer.AddMail(duo, "Gift", "Dias", 5);
            RunMinute();
            Assert.Equal(1, User.MailCount);

            WebServers.History.Clear();
            // A restart on the same device keeps the id. It expects no join post, exactly one
            // login and one check.
            Harness.Restart();
            Assert.Equal(duo, User.duoUserId);
            Assert.Equal(0, Posts("join"));
            Assert.Equal(1, Posts("login"));
            Assert.Equal(1, Posts("check"));
        }

        [Fact]
        public void SaveKeepsALocalCopyWithItsHmacAndSendsItToTheServer()
        {
            Harness.FreshStart();
            TankManager.Instance.Coin = 777;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);

            PlayerSaveData data = PlayerDataSaveManager.Instance.PlayerData;
            Assert.Equal(777, JsonUtility.FromJson<PlayerSaveData>(PlayerPrefs.GetString("userData")).Coin);
            // The expected hash is HMAC-SHA256, keyed by the project secret, over the four bytes
            // of the save object's GetHashCode, then base64. The stored userDataHash must match it
            // exactly.
            using (HMACSHA256 hmac = new HMACSHA256(Project.ProjectSecretCodeByte))
            {
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(BitConverter.GetBytes(data.GetHashCode()))), PlayerPrefs.GetString("userDataHash"));
            }
            // The server copy of the save must carry the same coin value as the local one.
            Assert.Equal(777, JsonUtility.FromJson<PlayerSaveData>(GameServer.FindLocalUser(Init.LocalUserId).SaveData).Coin);
        }

        [Fact]
        public void RewardDiasFromTheServerAreAddedAtTheNextLoadOnce()
        {
            Harness.FreshStart();
            TankManager.Instance.Dia = 10;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            GameServer.AddRewardDia(Init.LocalUserId, 50);
            Harness.Restart();
            Harness.Run(1f);
            // The 10 local dias plus the 50 the server holds as a reward give 60, and an alert
            // announces it.
            Assert.Equal(60, TankManager.Instance.Dia);
            Assert.True(AlertManager.Instance.IsAnyAlertOn);
            // A second restart must still show 60, so the reward is added once and then cleared.
            Harness.Restart();
            Harness.Run(1f);
            Assert.Equal(60, TankManager.Instance.Dia);
        }

        [Fact]
        public void ARewardPendingWhenTheRankingOpensIsShownThereAndCleared()
        {
            Planet planet = Harness.FreshStart();
            TankManager.Instance.Dia = 10;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            GameServer.AddRewardDia(Init.LocalUserId, 50);
            // The reward is added on the server before the ranking opens. So the ranking, not a
            // restart, must be what picks it up.
            Harness.Click(planet.RankingBtn);
            Assert.True(Harness.RunUntil(() => RankingManager.Instance != null && RankingManager.Instance.IsLoadAll, 10f));
            Harness.Run(1f);
            Assert.True(AlertManager.Instance.IsAnyAlertOn);
            // The pending reward is zeroed locally, and the server save already holds the 60 dias.
            Assert.Equal(0, PlayerDataSaveManager.Instance.PlayerData.reward_dia);
            Assert.Equal(60, JsonUtility.FromJson<PlayerSaveData>(GameServer.FindLocalUser(Init.LocalUserId).SaveData).Dia);
        }

        [Fact]
        public void LanguageChosenInSettingsIsSavedOnTheServerAndReloads()
        {
            Planet planet = Harness.FreshStart();
            Assert.Equal("Korean", User.language);
            Assert.True(planet.MainCanvas.Find("KoreanOnly").gameObject.activeSelf);
            // The settings title starts in the Korean text. After the switch the same object must
            // read Settings.
            Assert.Equal("설정", SettingManager.Instance.transform.Find("SettingsTitle").GetComponent<Text>().text);

            Harness.Click(Btn("LanguageEnglish"));
            // Choosing a language reloads the game from its logo scene. Loads then counts two logo
            // loads: the first start and the reload.
            Assert.True(ReloadedFrom(planet));
            Harness.Run(0.5f);
            Assert.Equal("English", User.language);
            // The language is stored on the duo user record on the server, not only on this
            // device.
            Assert.Equal("English", GameServer.FindDuoUser(User.duoUserId).Language);
            Assert.Equal(2, Loads("AlsaVoLogo"));
            Assert.False(Scenes.CurrentPlanet.MainCanvas.Find("KoreanOnly").gameObject.activeSelf);
            Assert.Equal("Settings", SettingManager.Instance.transform.Find("SettingsTitle").GetComponent<Text>().text);
        }

        [Fact]
        public void AJapanesePhoneBootsInJapaneseAndAsksAName()
        {
            Harness.FreshStart(SystemLanguage.Japanese);
            Assert.Equal("Japanese", User.language);
            // No exception may be logged while the whole start runs in Japanese.
            Assert.Empty(Harness.Exceptions());
            Assert.Equal("設定", SettingManager.Instance.transform.Find("SettingsTitle").GetComponent<Text>().text);
            EnterName("Tanker", "callBackBtn");
            Assert.Equal("Tanker", PlayerDataSaveManager.Instance.PlayerData.nickName);
        }

        [Fact]
        public void FirstRunAsksAFreeNameAndSettingsOfferAPaidRename()
        {
            Harness.FreshStart();
            TankManager.Instance.Dia = 150;
            // The first name is free: the 150 dias stay.
            EnterName("Tanker", "callBackBtn");
            Assert.Equal("Tanker", PlayerDataSaveManager.Instance.PlayerData.nickName);
            Assert.Equal("Tanker", GameServer.FindLocalUser(Init.LocalUserId).Nickname);
            Assert.Equal(150, TankManager.Instance.Dia);

            SettingManager.Instance.OnClickChangeName();
            // The paid rename takes 100 dias (150 to 50), both locally and in the server record.
            EnterName("Ace", "priceBtn");
            Assert.Equal("Ace", PlayerDataSaveManager.Instance.PlayerData.nickName);
            Assert.Equal("Ace", GameServer.FindLocalUser(Init.LocalUserId).Nickname);
            Assert.Equal(50, TankManager.Instance.Dia);
            Assert.Equal(50, GameServer.FindLocalUser(Init.LocalUserId).Dia);
        }

        [Fact]
        public void MailIsListedReceivedAndCounted()
        {
            Planet planet = Harness.FreshStart();
            GameServer.AddMail(User.duoUserId, "Gift", "Dias for you", 5);
            GameServer.AddMail(User.duoUserId, "News", "Hello", 1);
            Harness.Click(planet.MailButton);
            Harness.Run(0.5f);

            Assert.False(CanvasOn(CommonLoading.Instance));
            MailList[] rows = planet.Mail.GetComponentsInChildren<MailList>();
            Assert.Equal(new[] { "Gift", "News" }, rows.Select(r => r.textTitle.text));
            Assert.Equal("x 5", rows[0].textCount.text);
            Assert.Equal(2, User.MailCount);

            // The row's button is clicked through its pointer handler directly, as a tap on the
            // row would.
            rows[0].button.OnPointerClick(new PointerEventData(EventSystem.current));
            Harness.Run(0.5f);
            // A received mail hides its row and lowers the count from 2 to 1. The server marks
            // only the first mail received.
            Assert.False(rows[0].gameObject.activeSelf);
            Assert.Equal(1, User.MailCount);
            Assert.True(GameServer.Data.Mails[0].Received);
            Assert.False(GameServer.Data.Mails[1].Received);
        }

        [Fact]
        public void MoreMailsThanThePooledRowsAreAllListed()
        {
            Planet planet = Harness.FreshStart();
            // There are 21 mails, so the list must add rows beyond any it started with. Index 20
            // is the last, Gift20.
            for (int i = 0; i < 21; i++)
            {
                GameServer.AddMail(User.duoUserId, "Gift" + i, "Dias", 1);
            }
            Harness.Click(planet.MailButton);
            Harness.Run(0.5f);
            Assert.Equal(21, planet.Mail.GetComponentsInChildren<MailList>().Length);
            Assert.Equal("Gift20", planet.Mail.GetComponentsInChildren<MailList>()[20].textTitle.text);
            Assert.Empty(Harness.Exceptions());
        }

        [Fact]
        public void ANameInUseOrInvalidIsAskedAgainAndARenameNeedsTheDias()
        {
            Harness.FreshStart();
            EnterName("Taken", "callBackBtn");
            // A new empty device folder with the prefs key at 0 starts a second player on restart.
            // The overwrite test below checks this by its different LocalUserId.
            UseDevice(null, "device-2");
            PlayerPrefs.SetInt("USER_GPGS_LOGIN_AGREE", 0);
            Harness.Restart();
            // The lower-case form of a name already taken is refused as a used name, so the check
            // ignores case.
            EnterName("taken", "callBackBtn");
            Assert.Contains(Language.Instance.Get("changeName", "usedName"), NameAlertMessage());
            // A name of only spaces gets the invalid-name message, and the alert stays open for
            // another try.
            EnterName("   ", "callBackBtn");
            Assert.Contains(Language.Instance.Get("changeName", "invalidName"), NameAlertMessage());
            EnterName("Rookie", "callBackBtn");
            Assert.Equal("Rookie", PlayerDataSaveManager.Instance.PlayerData.nickName);

            // 99 dias is one short of the 100 a rename costs. The refusal must leave the server
            // nickname and the dias untouched.
            TankManager.Instance.Dia = 99;
            SettingManager.Instance.OnClickChangeName();
            EnterName("Ace", "priceBtn");
            Assert.Equal(ConstValue.notEnoughDiaMsg, Inspector.Get<Text>(MessageManager.Instance, "messageText").text);
            Assert.Equal("Rookie", GameServer.FindLocalUser(Init.LocalUserId).Nickname);
            Assert.Equal(99, TankManager.Instance.Dia);
        }

        [Fact]
        public void TamperedRenameCostBansAndTheSavedBanCodeSendsTheGameToBan()
        {
            Planet planet = Harness.FreshStart();
            EnterName("Tanker", "callBackBtn");
            TankManager.Instance.Dia = 500;
            // The rename check's hashCode field is overwritten before the paid rename. The game
            // must then go to the Ban scene and keep the old name on the server.
            planet.NickNameCheck.Set("hashCode", 1);
            SettingManager.Instance.OnClickChangeName();
            EnterName("Cheater", "priceBtn");
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Ban", 3f));
            Assert.Equal("Tanker", GameServer.FindLocalUser(Init.LocalUserId).Nickname);

            // The ban is saved as a code in the player data. So a restart goes straight back to
            // the Ban scene.
            Harness.Restart();
            Assert.Equal(BanTypes.CHANGENAME_RESULT, PlayerDataSaveManager.Instance.PlayerData.ban_code);
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Ban", 3f));
        }

        [Fact]
        public void UrgentNoticeShowsOnceAndTheUpdateNotesAreListed()
        {
            Planet planet = Harness.FreshStart();
            Transform notes = planet.MainCanvas.Find("MenuManager").Find("UpdateLists");
            // The update list must have one child per update note, in the same order as
            // GameData.UpdateNotes.
            Assert.Equal(GameData.UpdateNotes.Count, notes.childCount);
            Assert.Equal(GameData.UpdateNotes[0].headerText, notes.GetChild(0).Find("Header").GetComponent<Text>().text);

            GameServer.UrgentNotice = "Double coins tonight";
            // The notice is polled while the game runs, so a minute of game time must bring it up
            // with the server's text.
            RunMinute();
            Assert.True(CanvasOn(UrgentNotice.Instance));
            Assert.Equal("Double coins tonight", Inspector.Get<Text>(UrgentNotice.Instance, "textMessage").text);
            Harness.Click(Btn("NoticeCloseBtn"));
            // After it is closed, another minute of polls must not bring the same notice back.
            RunMinute();
            Assert.False(CanvasOn(UrgentNotice.Instance));
        }

        [Fact]
        public void ForcedReloadShowsTheReloadTextAndItsButtonRestarts()
        {
            Harness.FreshStart();
            GameServer.ForceReload = true;
            // Any server request would do here; a roulette save is one that reaches the server and
            // gets the forced-reload answer.
            PlayerDataSaveManager.Instance.NewSaveRoulette(5, false, 0, 0);
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Reload", 3f));
            Harness.Run(0.1f);
            Assert.Equal(Language.Instance.Get("ConstValue", "reloadPlease"), Inspector.Get<Text>(UnityEngine.Object.FindObjectOfType<ReloadText>(), "guideText").text);

            // The flag is reset before the reload button is clicked, or the restart would be sent
            // back to Reload.
            GameServer.ForceReload = false;
            Harness.Click(Btn("ReloadButton"));
            Assert.True(Harness.RunUntil(Scenes.LobbyLoaded));
        }

        // ---- requests ----

        [Fact]
        public void RequestsGoOneAtATimeWithTimestampLanguageVersionAndHmac()
        {
            Harness.FreshStart();
            WebServers.History.Clear();
            string order = string.Empty;
            // A check and two saves are queued at once. Only check and the second save call back,
            // so the second save takes the place of the first save still waiting.
            User.Check(res => order += "check ");
            User.LocalSave("{\"coin\":1}", res => order += "save1 ");
            User.LocalSave("{\"coin\":2}", res => order += "save2 ");
            Harness.Run(0.5f);

            Assert.Equal("check save2 ", order);
            Assert.Equal(new[] { "/game/user/check", "/game/user/save" }, WebServers.History.Select(r => r.Path));
            // The save leaves in a later frame than the check, so requests go one after another.
            Assert.True(WebServers.History[1].Frame > WebServers.History[0].Frame);
            var form = WebServers.History[0].Form;
            // The form fields and their order are fixed, because the hmac is taken over them in
            // this order.
            Assert.Equal(new[] { "duo_user_id", "timestamp", "language", "client_version", "hmac" }, form.Keys);
            Assert.Equal("Korean", form["language"]);
            Assert.Equal(Application.version, form["client_version"]);
            // The hmac input joins each field name with its value, for example
            // duo_user_id7timestamp..., then the salt is appended before hashing.
            string input = string.Concat(form.Where(f => f.Key != "hmac").Select(f => f.Key + f.Value));
            Assert.Equal(Request.SHA256Hash(input + "YOUR_REQUEST_SALT"), form["hmac"]);
        }

        [Fact]
        public void ARequestWithoutACallbackLetsTheNextOneRun()
        {
            Harness.FreshStart();
            bool checkedIn = false;
            // This request has no callback. The check queued after it must still get its answer
            // within 2 seconds.
            Request.Instance.Post("https://game-server.example/game/user/getMailList",
                new Dictionary<string, string> { { "duo_user_id", User.duoUserId.ToString() }, { "duo_token", User.duoToken } });
            User.Check(res => checkedIn = true);
            Assert.True(Harness.RunUntil(() => checkedIn, 2f));
        }

        [Fact]
        public void AStaticDataFileTheServerLacksStillAnswersWithAnError()
        {
            Harness.FreshStart();
            Response answer = null;
            // A static data name the server does not serve must still call back, with an
            // HttpError, not leave the caller waiting.
            Request.Instance.GetS3("NoSuchData", 1, res => answer = res);
            Assert.True(Harness.RunUntil(() => answer != null, 2f));
            Assert.Equal(Error.Type.HttpError, answer.error.type);
        }

        [Fact]
        public void NetworkFailureShowsANoticeRetriesAndTheErrorConfirmReloads()
        {
            Planet planet = Harness.FreshStart();
            GameServer.AddMail(User.duoUserId, "Gift", "Dias", 5);
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            Harness.Click(planet.MailButton);
            Harness.Run(0.5f);
            Assert.True(CanvasOn(Confirm.Instance));
            Assert.True(CanvasOn(CommonError.Instance));
            // While the network error is up, game time is stopped (time scale 0).
            Assert.Equal(0f, Time.timeScale);

            HostSettings.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Reachability comes back before Confirm, so the retry gets the mail list. The test
            // expects two getMailList posts by then.
            Harness.Click(Btn("ConfirmBtn"));
            Harness.Run(0.5f);
            Assert.Equal("Gift", planet.Mail.GetComponentsInChildren<MailList>()[0].textTitle.text);
            Assert.Equal(2, Posts("getMailList"));

            // The error's own confirm reloads the game, and the time scale is back to 1.
            Harness.Click(Btn("ErrorConfirmBtn"));
            Assert.True(ReloadedFrom(planet));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void BlockedPlayerIsReloadedAndAServerStateHoldsTheLogoUntilConfirmed()
        {
            Harness.FreshStart();
            GameServer.SetBlocked(User.duoUserId, true);
            // A block set on the server must send the game back to the logo scene within a minute
            // of checks.
            Assert.True(RunMinuteUntil(() => SceneManager.GetActiveScene().name == Init.Const.sceneAlsaVoLogo));

            GameServer.SetBlocked(User.duoUserId, false);
            GameServer.ServerState = "Server maintenance";
            // While the server reports a state, five seconds later the game is still at the logo,
            // showing that state as the error message.
            Harness.Run(5f);
            Assert.Equal(Init.Const.sceneAlsaVoLogo, SceneManager.GetActiveScene().name);
            Assert.Equal("Server maintenance", Inspector.Get<Text>(CommonError.Instance, "textMessage").text);

            // The state is cleared before confirming, so the retry can go on to the lobby.
            GameServer.ServerState = string.Empty;
            Harness.Click(Btn("ErrorConfirmBtn"));
            Assert.True(Harness.RunUntil(Scenes.LobbyLoaded));
        }

        // ---- saves ----

        [Fact]
        public void OfflineStartPlaysOnTheLocalSaveAndSavesLocally()
        {
            Harness.FreshStart();
            TankManager.Instance.Coin = 10;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            // The network is off only after the online save, so the local copy holds 10 coins when
            // the offline start reads it.
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            WebServers.History.Clear();

            Harness.Restart();
            // The offline start must mark itself unconnected, play on the 10 local coins, save 20
            // locally, send no request at all and show no error.
            Assert.True(Init.HasBeenUnconnected);
            Assert.Equal(10, TankManager.Instance.Coin);
            TankManager.Instance.Coin = 20;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            Harness.Restart();
            Assert.Equal(20, TankManager.Instance.Coin);
            Assert.Empty(WebServers.History);
            Assert.False(CommonError.IsErrorShow);
        }

        [Fact]
        public void ChangedSaveValuesAndHashesAreCaught()
        {
            Harness.FreshStart();
            PlayerDataSaveManager save = PlayerDataSaveManager.Instance;
            // A new save object built from the manager's tables can be changed freely without an
            // error.
            PlayerSaveData fresh = new PlayerSaveData(save.tankAsItems, save.mainGunItems, save.subGunItems, save.droneItems, save.rankDatas, save.dataPromotionTickets, save.dataTrophies);
            fresh.RouletteTryCount = 1;
            Assert.Equal(1, fresh.RouletteTryCount);
            Assert.False(CommonError.IsErrorShow);

            // Dia is set normally, then raw through Set to 5000. The next write of 6 must be
            // refused: Dia still reads 5000, and a WARNING error shows.
            save.PlayerData.Dia = 5;
            save.PlayerData.Set("dia", 5000);
            save.PlayerData.Dia = 6;
            Assert.Equal(5000, save.PlayerData.Dia);
            Assert.Equal("WARNING", Inspector.Get<Text>(CommonError.Instance, "textTitle").text);
            CommonError.Instance.Close();

            TankManager.Instance.Coin = 30;
            // Forced save, then the stored JSON gets coin 99999 while its hash still fits coin 30.
            save.Save(true);
            PlayerPrefs.SetString("userData", PlayerPrefs.GetString("userData").Replace("\"coin\":30", "\"coin\":99999"));
            LoadsOfflineWithALoadError();
        }

        [Fact]
        public void ASaveWithItsVersionClearedIsStillChecked()
        {
            Harness.FreshStart();
            TankManager.Instance.Coin = 30;
            PlayerDataSaveManager.Instance.Save(true);
            // The clientVersion in the stored JSON is emptied as well as the coin changed. The
            // load must still check the hash, not skip it.
            string json = PlayerPrefs.GetString("userData").Replace("\"clientVersion\":\"" + Application.version + "\"", "\"clientVersion\":\"\"");
            PlayerPrefs.SetString("userData", json.Replace("\"coin\":30", "\"coin\":99999"));
            LoadsOfflineWithALoadError();
        }

        [Fact]
        public void ASaveFileWithoutItsHashFileShowsALoadErrorAndStartsAfresh()
        {
            Harness.FreshStart();
            TankManager.Instance.Coin = 30;
            PlayerDataSaveManager.Instance.Save(true);
            // An older install kept the save in a file beside its hash file; the hash file is gone.
            File.WriteAllText(FileIOManager.UserDataPath, PlayerPrefs.GetString("userData"));
            // With the prefs copy gone, only the file from the old install is left to load.
            PlayerPrefs.DeleteKey("userData");
            LoadsOfflineWithALoadError();
        }

        /// <summary>Offline, the current scene loads again, stops at the LOAD ERROR and starts from a fresh save.</summary>
        private static void LoadsOfflineWithALoadError()
        {
            // Offline, the load uses only local data, so the error comes from the local check, not
            // a server answer.
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            PlayerDataSaveManager.Instance.LoadCurrentScene();
            Harness.Run(1f);
            Assert.Equal("LOAD ERROR", Inspector.Get<Text>(CommonError.Instance, "textTitle").text);
            // After the load error the game goes on from a new save, so the coins are back to 0.
            Assert.Equal(0, PlayerDataSaveManager.Instance.PlayerData.Coin);
        }

        [Fact]
        public void ALoadTheServerCannotAnswerFallsBackToTheLocalSave()
        {
            Planet planet = Harness.FreshStart();
            TankManager.Instance.Coin = 40;
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);
            // With the game host gone no request gets an answer. So the load must reload from the
            // local save with its 40 coins.
            WebServers.Unregister(GameServer.GameHost);
            try
            {
                PlayerDataSaveManager.Instance.LoadCurrentScene();
                Assert.True(ReloadedFrom(planet));
                Assert.Equal(40, TankManager.Instance.Coin);
            }
            finally
            {
                // Restarting the server in finally keeps it running for the tests that follow,
                // even when an assertion here fails.
                GameServer.Start();
            }
        }

        [Fact]
        public void OverwriteChoiceKeepsThisDevicesDataOrLoadsTheServers()
        {
            Harness.FreshStart();
            int first = Init.LocalUserId;
            string firstDevice = HostSettings.persistentDataPath;
            // The first device's folder is kept, so the test can come back to it later.
            string secondDevice = UseDevice(null, "device-2");
            PlayerPrefs.SetInt("USER_GPGS_LOGIN_AGREE", 0);
            Harness.Restart();
            int second = Init.LocalUserId;
            Assert.NotEqual(first, second);
            PlayerDataSaveManager.Instance.PlayerData.nickName = "Second";
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(1f);

            // With the key at 1 the restart signs in, and an overwrite alert asks which data to
            // keep.
            PlayerPrefs.SetInt("USER_GPGS_LOGIN_AGREE", 1);
            Harness.Restart();
            // closeBtn keeps this device's player. The server then links the signed-in player's id
            // to that local user.
            Choose("closeBtn");
            Assert.True(ReloadedFrom(Scenes.CurrentPlanet));
            Assert.Equal(second, Init.LocalUserId);
            Assert.Equal(SignInStandIn.PlayerId, GameServer.FindLocalUser(second).GooglePlayGameUid);

            // Back on the first device, callBackBtn takes the server's data. The local user
            // becomes the second player, with its nickname.
            UseDevice(firstDevice, "device-0001");
            Harness.Restart();
            Choose("callBackBtn");
            Assert.True(ReloadedFrom(Scenes.CurrentPlanet));
            Assert.Equal(second, Init.LocalUserId);
            Assert.Equal("Second", PlayerDataSaveManager.Instance.PlayerData.nickName);
        }

        [Fact]
        public void AnUnregisteredPlayersSavesRegisterItAtMostTwice()
        {
            Harness.FreshStart();
            UseDevice(null, "device-2");
            PlayerPrefs.SetInt("USER_GPGS_LOGIN_AGREE", 0);
            HostSettings.internetReachability = NetworkReachability.NotReachable;
            // The first start on this device is offline. So the online restart after it still has
            // no local user id (0).
            Harness.Restart();
            HostSettings.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Harness.Restart();
            Assert.Equal(0, Init.LocalUserId);

            WebServers.History.Clear();
            // Three saves in a row from an unregistered player must post to new at most twice; the
            // test expects exactly two.
            PlayerDataSaveManager.Instance.Save();
            PlayerDataSaveManager.Instance.Save();
            PlayerDataSaveManager.Instance.Save();
            Harness.Run(2f);
            Assert.Equal(2, Posts("new"));
        }

        [Fact]
        public void UpdateStateAndAnUnmatchedTokenSendTheGameToTheirScenes()
        {
            Harness.FreshStart();
            // A save whose token the server does not match sends the game to the UnmatchedToken
            // scene. Its reload button goes back to the lobby.
            PlayerDataSaveManager.Instance.PlayerData.token = "stale";
            PlayerDataSaveManager.Instance.Save();
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "UnmatchedToken", 3f));
            Harness.Click(Btn("ReloadButton"));
            Assert.True(Harness.RunUntil(Scenes.LobbyLoaded));

            // Update state 1 lets the game reload into the lobby with the has-been-updated
            // message. State 2 sends it to the Update scene, whose button opens the store page.
            GameServer.UpdateState = 1;
            PlayerDataSaveManager.Instance.LoadCurrentScene();
            Assert.True(ReloadedFrom(Scenes.CurrentPlanet));
            BaseAlert msg = AlertManager.Instance.GetComponentsInChildren<BaseAlert>(true).First(a => a.alertType == AlertManager.EAlertType.Msg);
            Assert.Equal(ConstValue.HasBeenUpdatedMsg, Inspector.Get<Text>(msg, "alertText").text);

            GameServer.UpdateState = 2;
            PlayerDataSaveManager.Instance.LoadCurrentScene();
            Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "Update"));
            Harness.Click(Btn("UpdateButton"));
            Assert.Contains("market://details?id=net.alsavo.madtank", Application.OpenedUrls);
        }

        [Fact]
        public void AChangedStageRowFailsTheDataCheck()
        {
            Harness.FreshStart();
            Stage row = DataEditor.Instance.dataStage.GetStageData(0);
            double hp = row.base_hp;
            try
            {
                DataEditor.Instance.ValidCheck();
                Assert.False(CommonError.IsErrorShow);
                // Raising base_hp by 1 is enough for ValidCheck to show INVALID DATA.
                row.base_hp = hp + 1;
                DataEditor.Instance.ValidCheck();
                Assert.Equal("INVALID DATA", Inspector.Get<Text>(CommonError.Instance, "textTitle").text);
            }
            finally
            {
                // The row belongs to the loaded data table, so it is put back even when an
                // assertion fails. Checks that follow then see the first value.
                row.base_hp = hp;
            }
        }

        [Fact]
        public void AChangedItemBeforeTheLastOfItsTableFailsTheDataCheck()
        {
            Harness.FreshStart();
            DataItem pack = DataEditor.Instance.dataCash[0];
            DataIngameItem pickup = DataEditor.Instance.dataIngameItems[0];
            // Each table needs at least two entries, so that entry 0 is before the last one.
            Assert.True(DataEditor.Instance.dataCash.Length > 1 && DataEditor.Instance.dataIngameItems.Length > 1);
            int packValue = pack.addGoodValue;
            int pickupValue = pickup.value;
            try
            {
                DataEditor.Instance.ValidCheck();
                Assert.False(CanvasOn(CommonError.Instance));
                pack.addGoodValue = packValue + 1000;
                DataEditor.Instance.ValidCheck();
                Assert.True(CanvasOn(CommonError.Instance));
                // The error is closed and the pack put back, so the second change alone must bring
                // the error up again.
                CommonError.Instance.Close();
                pack.addGoodValue = packValue;
                pickup.value = pickupValue + 10;
                DataEditor.Instance.ValidCheck();
                Assert.True(CanvasOn(CommonError.Instance));
            }
            finally
            {
                pack.addGoodValue = packValue;
                pickup.value = pickupValue;
            }
        }

        // ---- helpers ----

        /// <summary>A minute of game time in long frames (the lobby has nothing that needs short fixed steps).</summary>
        private static bool RunMinuteUntil(Func<bool> condition)
        {
            // The fixed step is set to the frame length for the run and put back in finally, so
            // later tests keep the usual step. 61 seconds in 0.25-second frames is 244 frames at
            // most.
            float step = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 0.25f;
            try
            {
                return Engine.RunUntil(condition, 61f, 0.25f);
            }
            finally
            {
                Time.fixedDeltaTime = step;
            }
        }

        private static void RunMinute()
        {
            // The condition is never true, so this runs the whole span.
            RunMinuteUntil(() => false);
        }

        private static bool ReloadedFrom(Planet planet)
        {
            // The planet instance must differ from the one before, or the lobby still loaded from
            // before the reload would pass at once.
            return Harness.RunUntil(() => Scenes.CurrentPlanet != planet && Scenes.LobbyLoaded());
        }

        private static int Posts(string endpoint)
        {
            // Matching on a slash plus the name means a path ending in a longer word, such as
            // xlogin, does not count as login.
            return WebServers.History.Count(r => r.Path.EndsWith("/" + endpoint, StringComparison.Ordinal));
        }

        private static int Loads(string scene)
        {
            // Scene loads are counted from the log, so this depends on the exact Scene loaded:
            // message.
            return Debug.Entries.Count(e => e.message == "Scene loaded: " + scene);
        }

        private static Button Btn(string name)
        {
            // First throws when no Button has that name, so a missing button fails the test.
            return UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name);
        }

        private static bool CanvasOn(Component dialog)
        {
            // A dialog counts as shown when its Canvas is enabled.
            return dialog.GetComponent<Canvas>().enabled;
        }

        /// <summary>Keeps this device's prefs and moves to another device folder (a new one when path is null).</summary>
        private static string UseDevice(string path, string deviceId)
        {
            // Saving first writes this device's prefs to its folder before the switch.
            // ReloadFromDisk then reads the other folder's, which are empty for a new one.
            PlayerPrefs.Save();
            HostSettings.persistentDataPath = path ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            HostSettings.deviceUniqueIdentifier = deviceId;
            PlayerPrefs.ReloadFromDisk();
            return HostSettings.persistentDataPath;
        }

        private static CallbackAlert CallbackAlert()
        {
            // Inactive children are included, so the alert is found whether or not it is open.
            return AlertManager.Instance.GetComponentsInChildren<CallbackAlert>(true).First(a => a.alertType == AlertManager.EAlertType.Callback);
        }

        /// <summary>Types a name into the open name alert and taps its button.</summary>
        private static void EnterName(string name, string button)
        {
            // Half a second lets the alert open before typing, and the second half second lets the
            // request after the tap finish.
            Harness.Run(0.5f);
            CallbackAlert alert = CallbackAlert();
            Assert.True(alert.IsAlertOn);
            Inspector.Get<InputField>(Inspector.Get(alert, "inputFieldPanel"), "inputField").text = name;
            Harness.Click(Inspector.Get<Button>(alert, button));
            Harness.Run(0.5f);
        }

        private static string NameAlertMessage()
        {
            // The message is read from the input panel of the same callback alert that EnterName
            // fills.
            return Inspector.Get<Text>(Inspector.Get(CallbackAlert(), "inputFieldPanel"), "messageText").text;
        }

        /// <summary>Picks a side in the overwrite alert, then taps OK in its confirm alert.</summary>
        private static void Choose(string button)
        {
            Harness.Run(0.5f);
            Assert.True(CallbackAlert().IsAlertOn);
            // The side button opens a confirm in the same callback alert, so it is looked up again
            // to tap callBackBtn there.
            Harness.Click(Inspector.Get<Button>(CallbackAlert(), button));
            Harness.Run(0.5f);
            Harness.Click(Inspector.Get<Button>(CallbackAlert(), "callBackBtn"));
        }
    }
}
