/*
 * Client-side user account layer: it registers or logs in the device with the game server,
 * persists credentials and language in PlayerPrefs, and wraps every user-related POST (stage
 * clear, roulette, nickname, save/load, overwrite, purchase, mail, block, check). Each call builds
 * a string dictionary from arguments plus identity (Init.LocalUserId, duoUserId/duoToken or a
 * social id from data), posts it through Request.Instance, and handles the reply in a lambda. Most
 * save replies are parsed as JsonSaveResponse, whose flags can send the game to another scene
 * instead of calling back. Auth must run first because it creates the mail-count event. The same
 * class also logs Firebase analytics events and reports achievements and leaderboard scores
 * through Unity's Social API.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace AlsaVo
{
    /// <summary>
    /// Everything here is static and shared by all callers. Credentials and language live in
    /// PlayerPrefs and survive restarts, while data, mailCount and eventMailCountChanged live only
    /// in memory.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// Starts as an empty JsonAuth whose duo_user_id is -1. DuoJoin and DuoLogin replace it
        /// whole with the parsed server reply, and SyncGooglePlayGame writes its
        /// google_play_game_uid, which the save, load and purchase calls then read.
        /// </summary>
        public static JsonAuth data = new JsonAuth();

        /// <summary>
        /// Shape of the check reply, filled by JsonUtility from the raw response text. Field names
        /// must match the JSON keys exactly, or the fields keep their defaults.
        /// </summary>
        [System.Serializable]
        public class JsonCheck : JsonBase
        {
            public string urgent_notice;
            public string    server_state;
            public int       new_mail_count;
            public bool      is_blocked;
        }

        /// <summary>
        /// Shape of the join/login reply. Besides its own fields it inherits languageTag from
        /// JsonBase, which DuoLogin reads to tell success from an error.
        /// </summary>
        [System.Serializable]
        public sealed class JsonAuth : JsonBase
        {
            /// <summary>
            /// -1 is the value that means no server user, and it matches the PlayerPrefs default of
            /// duoUserId.
            /// </summary>
            public int    duo_user_id = -1;
            public string duo_token;
            public string nickname;
            public string google_play_game_uid;
            public string game_center_uid;
            public bool   is_tester;
            public bool   is_blocked;
        }

        /// <summary>
        /// Parsed from res.json.message, a JSON string nested inside the outer reply, by the
        /// stage-clear, roulette and LocalSave handlers.
        /// </summary>
        [System.Serializable]
        public sealed class JsonSaveResponse
        {
            /// <summary>
            /// The handlers copy this back into Init.LocalUserId and the player's save data, so the
            /// server can reassign the local id on any save.
            /// </summary>
            public int  local_user_id;
            /// <summary>
            /// Where a handler checks it, this flag wins over everything else: the handler reloads
            /// a scene and the caller's callback is not run.
            /// </summary>
            public bool is_force_reload;
            public bool is_unmatched_token;
        }

        /// <summary>
        /// Created only in Auth. AddChangeMailCountEvent and the MailCount setter use it directly,
        /// so they need Auth to have run first.
        /// </summary>
        private static UnityEvent eventMailCountChanged;
        private const string trueStr = "true";

        /// <summary>
        /// Resolves the UI language as a SystemLanguage name string. The value saved in PlayerPrefs
        /// wins; otherwise the OS language is used if it is in supportLanguage, and English if it
        /// is not.
        /// </summary>
        public static string language
        {
            get
            {
                // Generic Chinese is not in supportLanguage, so it is mapped to ChineseSimplified
                // first; without this a Chinese device would fall back to English.
                var _sysLang = UnityEngine.Application.systemLanguage;
                if (_sysLang == SystemLanguage.Chinese)
                    _sysLang = SystemLanguage.ChineseSimplified;

                // Linear search of the five-entry supportLanguage array for the OS language.
                bool _is_support_language = false;
                for (int i = 0; i < supportLanguage.Length; ++i)
                {
                    if (supportLanguage[i] == _sysLang)
                    {
                        _is_support_language = true;
                        break;
                    }
                }

                // Example: with French as the OS language no entry matches, so the default becomes
                // English and the getter returns "English" unless a language has been saved.
                if (_is_support_language == false)
                {
                    _sysLang = SystemLanguage.English;
                }

                // The computed language is only the default. Once "language" has been stored, the
                // stored string is returned whatever the OS language is.
                return PlayerPrefs.GetString("language", _sysLang.ToString());
            }

            // Private, so within this class only SetLanguage writes it, and only after the server
            // accepts the change. Save flushes PlayerPrefs to disk at once.
            private set
            {
                PlayerPrefs.SetString("language", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Reads back as null while no token has been stored.
        /// </summary>
        public static string fcmToken
        {
            get
            {
                return PlayerPrefs.GetString("fcm_token", null);
            }

            private set
            {
                PlayerPrefs.SetString("fcm_token", value);
                PlayerPrefs.Save();
            }
        }

        
        
        /// <summary>
        /// Reports a finished stage with its rewards and counters. The request is sent only for a
        /// device with a positive local id, and the callback runs only when the server accepts the
        /// save and does not demand a reload.
        /// </summary>
        public static void SaveStageClear(SaveStageClearData data, UnityAction<Response> callback)
        {
            // Returns without calling the callback, so callers cannot rely on a reply while Init
            // reports the connection as having been lost.
            if (Init.HasBeenUnconnected == true)
            {
                return;
            }
            
            // Every value is sent as its decimal ToString form, because Request.Instance.Post
            // takes string pairs.
            var _dic = new Dictionary<string, string>()
                       {
                           { "rewardCoin", data.rewardCoin.ToString() },
                           { "rewardDia", data.rewardDia.ToString() },
                           { "bestScore", data.bestScore.ToString() },
                           { "bestStage", data.bestStage.ToString() },
                           { "playCount", data.playCount.ToString() },
                           { "zombieKillCount", data.zombieKillCount.ToString() },
                       };

            bool _isSend = false;

            // Ids of 0 or below mean the device has no server-side save yet, so nothing is posted
            // and the callback never runs.
            if (Init.LocalUserId > 0)
            {
                _isSend = true;
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            }

            if (_isSend == true)
            {
                Request.Instance.Post("https://game-server.example/game/user/stageClear",
                                      _dic,
                                      (res) =>
                                      {
                                          // On a transport error, an empty json or an isError
                                          // reply, nothing happens: no callback, no retry.
                                          if (res.error == null && res.json != null && res.json.isError == false)
                                          {
                                              // The save result is a JSON string inside the
                                              // message field, so it is parsed a second time.
                                              var _saveResponse = JsonUtility.FromJson<JsonSaveResponse>(res.json.message);
                                              
                                              // The id comes from the server, so it can differ
                                              // from the one that was sent.
                                              Init.LocalUserId = _saveResponse.local_user_id;

                                              // Unity's bool conversion also treats a destroyed
                                              // manager as missing, so the id is copied into the
                                              // save data only when the manager and its PlayerData
                                              // both exist.
                                              if (PlayerDataSaveManager.Instance && PlayerDataSaveManager.Instance.PlayerData != null)
                                              {
                                                  PlayerDataSaveManager.Instance.PlayerData.local_user_id = _saveResponse.local_user_id;
                                              }
                                              
                                              // A forced reload of the current scene replaces the
                                              // callback entirely.
                                              if (_saveResponse.is_force_reload)
                                              {
                                                  PlayerDataSaveManager.Instance.LoadCurrentScene();
                                              }
                                              else
                                              {
                                                  callback(res);
                                              }

                                          }
                                      });
            }
        }
        
        /// <summary>
        /// Reports the diamonds won on the roulette. The endpoint depends on whether the spin came
        /// from an ad, and it uses the same gating and reply handling as SaveStageClear, plus a
        /// local rollback when a reload is forced.
        /// </summary>
        public static void SaveRoulette(int rewardDia, bool isAdsRoulette, UnityAction<Response> callback)
        {
            if (Init.HasBeenUnconnected == true)
            {
                return;
            }
            
            var _dic = new Dictionary<string, string>()
                       {
                           { "rewardDia", rewardDia.ToString() },
                       };

            bool _isSend = false;

            string _suffix = string.Empty;
            
            if (Init.LocalUserId > 0)
            {
                _isSend = true;
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
                // The suffix is set only in this branch, so the URL is built only when a request
                // is actually sent. Example: isAdsRoulette true gives the adsRoulette endpoint.
                _suffix = isAdsRoulette == true ? "adsRoulette" : "roulette";
            }

            if (_isSend == true)
            {
                Request.Instance.Post("https://game-server.example/game/user/" + _suffix,
                                      _dic,
                                      (res) =>
                                      {
                                          if (res.error == null && res.json != null && res.json.isError == false)
                                          {
                                              var _saveResponse = JsonUtility.FromJson<JsonSaveResponse>(res.json.message);

                                              Init.LocalUserId = _saveResponse.local_user_id;

                                              //로컬세이브 로컬id 변경
                                              if (PlayerDataSaveManager.Instance && PlayerDataSaveManager.Instance.PlayerData != null)
                                              {
                                                  PlayerDataSaveManager.Instance.PlayerData.local_user_id = _saveResponse.local_user_id;
                                              }
                                              
                                              //강제 리로드
                                              if (_saveResponse.is_force_reload)
                                              {
                                                  // When the server forces a reload, the awarded
                                                  // diamonds are taken back from TankManager and the
                                                  // roulette timer restarts from now, so the local
                                                  // state agrees with a server that did not keep the
                                                  // spin.
                                                  TankManager.Instance.Dia -= rewardDia;
                                                  SlotMachineManager.Instance.ResetRouletteTimeFromNow();
                                                  
                                                  // The rolled-back state is saved before the "Reload"
                                                  // scene loads, so the reloaded scene reads the
                                                  // corrected data.
                                                  PlayerDataSaveManager.Instance.Save(false, true, null);
                                                  PlayerDataSaveManager.Instance.LoadSceneWithOutLoading("Reload");
                                              }
                                              else
                                              {
                                                  callback(res);

                                              }
                                          }
                                      });
            }
        }
        
        /// <summary>
        /// Like SaveRoulette, but it also sends the next allowed roulette times, and it uses the
        /// newRoulette/newAdsRoulette endpoints.
        /// </summary>
        public static void NewRouletteSave(int rewardDia, bool isAdsRoulette, long nextRouletteTime, long nextRouletteAdsTime, UnityAction<Response> callback)
        {
            if (Init.HasBeenUnconnected == true)
            {
                return;
            }
            
            // Both times are longs sent as decimal strings, without conversion.
            var _dic = new Dictionary<string, string>()
                       {
                           { "rewardDia", rewardDia.ToString() },
                           { "nextRouletteTime", nextRouletteTime.ToString() },
                           { "nextRouletteAdsTime", nextRouletteAdsTime.ToString() },
                       };

            bool _isSend = false;

            string _suffix = string.Empty;
            
            if (Init.LocalUserId > 0)
            {
                _isSend = true;
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
                _suffix = isAdsRoulette == true ? "newAdsRoulette" : "newRoulette";
            }

            if (_isSend == true)
            {
                Request.Instance.Post("https://game-server.example/game/user/" + _suffix,
                                      _dic,
                                      (res) =>
                                      {
                                          if (res.error == null && res.json != null && res.json.isError == false)
                                          {
                                              var _saveResponse = JsonUtility.FromJson<JsonSaveResponse>(res.json.message);

                                              Init.LocalUserId = _saveResponse.local_user_id;

                                              //로컬세이브 로컬id 변경
                                              if (PlayerDataSaveManager.Instance && PlayerDataSaveManager.Instance.PlayerData != null)
                                              {
                                                  PlayerDataSaveManager.Instance.PlayerData.local_user_id = _saveResponse.local_user_id;
                                              }
                                              
                                              //강제 리로드
                                              if (_saveResponse.is_force_reload)
                                              {
                                                  TankManager.Instance.Dia -= rewardDia;
                                                  SlotMachineManager.Instance.ResetRouletteTimeFromNow();
                                                  
                                                  // Same rollback as SaveRoulette, but the first Save
                                                  // argument is true here rather than false.
                                                  PlayerDataSaveManager.Instance.Save(true, true, null);
                                                  PlayerDataSaveManager.Instance.LoadSceneWithOutLoading("Reload");
                                              }
                                              else
                                              {
                                                  callback(res);

                                              }
                                          }
                                      });
            }
        }

        /// <summary>
        /// Changes the nickname for a given local id and reports the remaining diamonds. Unlike the
        /// save calls, it calls back with null on a lost connection and on any failed reply, so the
        /// caller always hears back.
        /// </summary>
        public static void RequestChangeName(int localUserId, string nickName, int leftDia, UnityAction<Response> callback)
        {
            if (Init.HasBeenUnconnected == true)
            {
                callback(null);
                return;
            }
            
            // localUserId comes from the argument, not from Init.LocalUserId, and is sent even if
            // it is 0 or negative.
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.local_user_id, localUserId.ToString() },
                           { Key.nickname, nickName },
                           { Key.dia, leftDia.ToString() },
                       };

            Request.Instance.Post("https://game-server.example/game/user/setNickname",
                                  _dic,
                                  (res) =>
                                  {
                                      if (res.error == null && res.json != null && res.json.isError == false)
                                      {
                                          callback(res);
                                      }
                                      else
                                      {
                                          callback(null);
                                      }
                                  });
        }

        /// <summary>
        /// 로컬 세이브데이터 신규 생성
        /// </summary>
        public static void LocalNew(PlayerSaveData data, UnityAction<Response> callback)
        {
            // Gated on IsConnectedInternet rather than HasBeenUnconnected, unlike the other save
            // calls, and it calls back with null when offline.
            if (Init.IsConnectedInternet == false)
            {
                callback(null);
                return;
            }

            var _dic = new Dictionary<string, string>()
                       {
                           { Key.data, JsonUtility.ToJson(data) }
                       };
            // User.data is qualified here because the parameter named data hides the static field
            // inside this method.
            if (string.IsNullOrEmpty(User.data.google_play_game_uid) == false)
            {
                // The social type is sent as the key's own name, so the server receives the
                // literal text google_play_game_uid as the type.
                _dic.Add(Key.social_type, Key.google_play_game_uid);
                _dic.Add(Key.social_id, User.data.google_play_game_uid);
            }

            Request.Instance.Post("https://game-server.example/game/user/new", _dic, (res) =>
                                                                          {
                                                                              if (res.error == null &&
                                                                                  res.json != null &&
                                                                                  res.json.isError == false)
                                                                              {
                                                                                  // The message holds the new local id as plain
                                                                                  // digits. If it does not parse, the local id and
                                                                                  // save data stay unchanged.
                                                                                  if (int.TryParse(res.json.message, out var id))
                                                                                  {
                                                                                      Init.LocalUserId = id;
                                                                                      
                                                                                      if (PlayerDataSaveManager.Instance && PlayerDataSaveManager.Instance.PlayerData != null)
                                                                                      {
                                                                                          PlayerDataSaveManager.Instance.PlayerData.local_user_id = Init.LocalUserId;
                                                                                      }
                                                                                      
                                                                                  }
                                                                                   
                                                                                  // The callback still gets the reply when the id
                                                                                  // failed to parse, so callers must not assume
                                                                                  // Init.LocalUserId was updated.
                                                                                  callback(res);
                                                                              }
                                                                              else
                                                                              {
                                                                                  callback(null);
                                                                              }
                                                                          });
        }
        
        /// <summary>
        /// 로컬 세이브데이터 덮어쓰기
        /// </summary>
        public static void LocalSave(string data,UnityAction<Response> callback)
        {
            // Uploads the serialized save string for the current local id. A failed reply also
            // triggers a reload of the current scene.
            if (Init.HasBeenUnconnected == true)
            {
                callback(null);
                return;
            }
            
            var _dic = new Dictionary<string , string>()
                       {
                           { Key.data, data },
                       };
            // Added without checking the id, so a device with no server id sends whatever value
            // Init.LocalUserId holds.
            _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            // The URL comes from ConstValue.SaveUrl rather than a literal like the other calls.
            Request.Instance.Post(ConstValue.SaveUrl, _dic, (res) =>
                                                                 {
                                                                     if (res.error == null &&
                                                                         res.json != null &&
                                                                         res.json.isError == false)
                                                                     {
                                                                         var _saveResponse = JsonUtility.FromJson<JsonSaveResponse>(res.json.message);

                                                                         // Order matters: a forced reload is handled before
                                                                         // an unmatched token, so when both flags are set
                                                                         // only the current scene reloads.
                                                                         if (_saveResponse.is_force_reload)
                                                                         {
                                                                             //강제 리로드
                                                                             PlayerDataSaveManager.Instance.LoadCurrentScene();
                                                                         }
                                                                         else if (_saveResponse.is_unmatched_token)
                                                                         {
                                                                             //UnmatchedToken 씬으로 이동
                                                                             PlayerDataSaveManager.Instance.LoadSceneWithOutLoading("UnmatchedToken");
                                                                         }
                                                                         else
                                                                         {
                                                                             callback(res);
                                                                         }
                                                                     }
                                                                     else
                                                                     {
                                                                         //강제 리로드  로컬 세이브 요청 실패시에 리로드
                                                                         PlayerDataSaveManager.Instance.LoadCurrentScene(); 
                                                                         // The scene reload is requested before the callback
                                                                         // runs with null, so callback code runs while that
                                                                         // load is pending.
                                                                         callback(null);
                                                                     }
                                                                 });
        }

        /// <summary>
        /// 로컬 세이브데이터 덮어쓰기
        /// </summary>
        public static void LocalOverwrite(int from_local_user_id, int to_local_user_id, UnityAction<Response> callback)
        {
            // Asks the server to replace one local save with another, passing the linked Google
            // Play Games id when one is known. On failure it loads the "Reload" scene and then
            // calls back with null.
            if (Init.HasBeenUnconnected == true)
            {
                callback(null);
                return;
            }
            
            var _dic = new Dictionary<string , string>()
                       {
                           { Key.from_local_user_id, from_local_user_id.ToString() },
                           { Key.to_local_user_id, to_local_user_id.ToString() },
                       };
            // No parameter is called data here, so this reads the static User.data.
            if (string.IsNullOrEmpty(data.google_play_game_uid) == false)
            {
                _dic.Add(Key.social_type, Key.google_play_game_uid);
                _dic.Add(Key.social_id, data.google_play_game_uid);
            }
            Request.Instance.Post("https://game-server.example/game/user/overwrite", _dic, (res) =>
                                                      {
                                                          if (res.error == null &&
                                                              res.json != null &&
                                                              res.json.isError == false)
                                                          {

                                                              callback(res);

                                                          }
                                                          else
                                                          {
                                                              PlayerDataSaveManager.Instance.LoadSceneWithOutLoading("Reload");
                                                              callback(null);
                                                          }
                                                      });
        }
        /// <summary>
        /// 로컬 세이브데이터 로드. callback 함수의 두번째 파라메터로 local_user_id를 넘김.
        /// </summary>
        public static void LocalLoad(UnityAction<Response, int> callback)
        {
            // Fetches the server save. The lookup uses the Game Center id first, then the Google
            // Play Games id, then only the local id. The callback gets the reply and the loaded
            // local id, or -1 on failure.
            var _dic = new Dictionary<string , string>();
            
            //game_center_uid -> google_play_game_uid
            if (string.IsNullOrEmpty(data.game_center_uid) == false)
            {
                // The Game Center id takes priority: when both social ids are set, the Google Play
                // Games id is not sent.
                _dic.Add(Key.social_type, Key.game_center_uid);
                _dic.Add(Key.social_id, data.game_center_uid);
                
                
                if (Init.LocalUserId > 0)
                {
                    _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
                }
            }
            else if (string.IsNullOrEmpty(data.google_play_game_uid) == false)
            {
                _dic.Add(Key.social_type, Key.google_play_game_uid);
                _dic.Add(Key.social_id, data.google_play_game_uid);
               
                
                if (Init.LocalUserId > 0)
                {
                    _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
                }
            }
            else
            {
                // With no social id and no positive local id the dictionary stays empty and the
                // request is still posted.
                if (Init.LocalUserId > 0)
                {
                    _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
                }
            }
            
            Request.Instance.Post("https://game-server.example/game/user/load", 
                                  _dic,
                                  (res) =>
                                  {
                                      if (res.error == null && res.json != null && res.json.isError == false)
                                      {
                                          // The message is parsed as a full PlayerSaveData, used
                                          // here only for update_state and local_user_id.
                                          var _loadData = JsonUtility.FromJson<PlayerSaveData>(res.json.message);
                                          
                                          // An update_state of 2 sends the game to the "Update"
                                          // scene and the callback is not run.
                                          if (_loadData.update_state == 2)
                                          {
                                              PlayerDataSaveManager.Instance.LoadSceneWithOutLoading("Update");
                                          }
                                          else
                                          {
                                              callback(res, _loadData.local_user_id);
                                          }
                                      }
                                      else
                                      {
                                          // Failure is signalled by -1 as the id while the reply
                                          // is still passed, so the caller can inspect the error.
                                          callback(res, -1);
                                      }
                                  });
        }

        /// <summary>
        /// Sends an Android purchase receipt with the best identity available. The callback runs
        /// only when there is no transport error; a json isError reply is still passed on.
        /// </summary>
        public static void PurchaseForOffline_AOS(string receipt, UnityAction<Response> callback)
        {
            var _dic = new Dictionary<string , string>()
                       {
                           { Key.receipt, receipt }
                       };
            
            //GPGS 계정 연결되어 있으면
            if (string.IsNullOrEmpty(data.google_play_game_uid) == false)
            {
                // With a linked account, the local id is sent even when it is 0 or negative.
                _dic.Add(Key.social_type, Key.google_play_game_uid);
                _dic.Add(Key.social_id, data.google_play_game_uid);
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            }
            else if (Init.LocalUserId > 0)
            {
                // Without a linked account the social type is still sent, but with no social_id.
                // With neither a linked account nor a positive local id, only the receipt is
                // posted.
                _dic.Add(Key.social_type, Key.google_play_game_uid);
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            }
            
            Request.Instance.Post("https://game-server.example/game/user/purchase", 
                                  _dic, (res) =>
                                  {
                                      // No callback at all on a transport error.
                                      if (res.error == null)
                                      {
                                          callback(res);
                                      }
                                  });
        }
        
        /// <summary>
        /// iOS version of the purchase call. It adds the price currency code and amount, and keys
        /// the identity on the Game Center id instead of the Google Play Games id.
        /// </summary>
        public static void PurchaseForOffline_IOS(string receipt,string price_currency_code,string price_amount, UnityAction<Response> callback)
        {
            var _dic = new Dictionary<string , string>()
                       {
                           { Key.receipt, receipt },
                           { Key.price_currency_code,price_currency_code },
                           { Key.price_amount, price_amount }
                       };
            
            // Same three-way identity choice as the Android call, with game_center_uid as both
            // type and id.
            if (string.IsNullOrEmpty(data.game_center_uid) == false)
            {
                _dic.Add(Key.social_type, Key.game_center_uid);
                _dic.Add(Key.social_id, data.game_center_uid);
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            }
            else if (Init.LocalUserId > 0)
            {
                _dic.Add(Key.social_type, Key.game_center_uid);
                _dic.Add(Key.local_user_id, Init.LocalUserId.ToString());
            }
            
            Request.Instance.Post("https://game-server.example/game/user/purchase", 
                                  _dic, (res) =>
                                  {
                                      if (res.error == null)
                                      {
                                          callback(res);
                                      }
                                  });
        }
        
        /// <summary>
        /// Changes the language on the server, then stores it and reloads Init. If the language is
        /// already current it calls back at once without a request.
        /// </summary>
        public static void SetLanguage(SystemLanguage language, UnityAction callback)
        {
            // Compares enum names: Korean becomes "Korean", the same form the language getter
            // returns, so an unchanged choice skips the request.
            if (language.ToString() == User.language)
            {
                callback();
                return;
            }

            // The server user is identified by the PlayerPrefs id and token, not by the local save
            // id.
            var _dic = new Dictionary<string, string>()
                    {
                        { Key.replace_language, language.ToString() },
                        { Key.duo_user_id, duoUserId.ToString() },
                        { Key.duo_token, duoToken },
                    };
            Request.Instance.Post("https://game-server.example/game/user/setLanguage", _dic, (res) =>
            {
                if (res.error == null)
                {
                    // Stored before Init.Instance.Reload so the reload reads the new value. On a
                    // transport error nothing is stored and the callback never runs.
                    User.language = language.ToString();
                    Init.Instance.Reload();
                    callback();
                }   
            });
        }

        /// <summary>
        /// Needs Auth to have run, because the event is created there. Listeners added before a
        /// later Auth call are dropped when Auth creates a new event.
        /// </summary>
        public static void AddChangeMailCountEvent(UnityAction action)
        {
            User.eventMailCountChanged.AddListener(action);
        }

        /// <summary>
        /// Held only in memory and starts at 0 each session.
        /// </summary>
        private static int mailCount = 0;
        public static int MailCount
        {
            get
            {
                return mailCount;
            }

            // Settable only within this assembly. Every assignment fires the event, even when the
            // value is unchanged.
            internal set
            {
                mailCount = value;
                User.eventMailCountChanged.Invoke();
            }
        }

        /// <summary>
        /// Claims one mail by id for the server user. The callback runs only without a transport
        /// error, and server-side errors arrive inside the reply.
        /// </summary>
        public static void ReceiveMail(int mail_id, UnityAction<Response> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.duo_user_id, duoUserId.ToString() },
                           { Key.duo_token, duoToken },
                           { Key.mail_id, mail_id.ToString() },
                       };
            
            Request.Instance.Post("https://game-server.example/game/user/receiveMail", _dic, (res) =>
            {
                if (res.error == null)
                {
                    callback(res);
                }
            });
        }

        /// <summary>
        /// Requests the mail list. The callback gets the raw reply, and only when there is no
        /// transport error.
        /// </summary>
        public static void GetNewMailList(UnityAction<Response> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.duo_user_id, duoUserId.ToString() },
                           { Key.duo_token, duoToken },
                       };

            Request.Instance.Post("https://game-server.example/game/user/getMailList", _dic, (res) =>
            {
                if (res.error == null)
                {
                    callback(res);
                }
            });
        }

        /// <summary>
        /// Reason codes for SetBlock. They are sent by name, not by number.
        /// </summary>
        public enum BlockCode : int
        {
            ManipulateStaticData = 0,
            ManipulateData       = 1,
        }

        public static void SetBlock(BlockCode blockCode)
        {
            // blockCode.ToString() sends the member name, e.g. "ManipulateData" rather than 1.
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.block_code, blockCode.ToString() },
                           { Key.duo_user_id, duoUserId.ToString() },
                           { Key.duo_token, duoToken },
                       };

            Request.Instance.Post("https://game-server.example/game/user/setBlock", _dic, (res) =>
            {
                if (res.error == null)
                {
                    // Any reply without a transport error shows the BLOCKED dialog, with text
                    // looked up from the reply's language tag and id. No callback exists.
                    CommonError.Instance.Show("BLOCKED", Language.Instance.Get(res.json.languageTag, res.json.languageId));
                }
            });
        }
        
        /// <summary>
        /// Polls the server state for the user id only, without the token. It passes the parsed
        /// notice, server state, mail count and block flag to the callback.
        /// </summary>
        public static void Check(UnityAction<JsonCheck> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.duo_user_id, duoUserId.ToString() },
                       };

            Request.Instance.Post("https://game-server.example/game/user/check", _dic, (res) =>
            {
                if (res.error == null)
                {
                    // Parsed from resultText, the whole response body, not from json.message as
                    // the save calls do.
                    callback(JsonUtility.FromJson<JsonCheck>(res.resultText));
                }
                else
                {
                    // On error, CancelInvoke on Init.Instance stops any pending Invoke calls
                    // there, such as a repeating check, and the callback is not run.
                    Init.Instance.CancelInvoke();
                }
            });
        }

        /// <summary>
        /// Sets the nickname of the server user identified by duoUserId and duoToken.
        /// RequestChangeName instead identifies the save by local id and also sends diamonds.
        /// </summary>
        public static void SetNickname(string nickname, UnityAction<bool> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.nickname, nickname },
                           { Key.duo_user_id, duoUserId.ToString() },
                           { Key.duo_token, duoToken },
                       };

            Request.Instance.Post("https://game-server.example/game/user/setNickname", _dic, (res) =>
            {
                if (res.error == null)
                {
                    // An empty languageTag means success: the new name is kept in data, and the
                    // callback gets true.
                    if (string.IsNullOrEmpty(res.json.languageTag))
                    {
                        data.nickname = nickname;

                        callback(true);
                    }
                    else
                    {
                        // A non-empty tag carries a localized rejection, shown in a notice dialog
                        // before the callback gets false.
                        Confirm.Instance.Show("NOTICE", Language.Instance.Get(res.json.languageTag, res.json.languageId), null, false);

                        callback(false);
                    }
                }
            });
        }

        /// <summary>
        /// -1 is the stored default and means the device has never joined; Auth branches on it.
        /// </summary>
        public static int duoUserId
        {
            get
            {
                return PlayerPrefs.GetInt("duo_user_id", -1);
            }

            set
            {
                PlayerPrefs.SetInt("duo_user_id", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Null until a join stores one. Auth needs it non-empty to try a login.
        /// </summary>
        public static string duoToken
        {
            get
            {
                return PlayerPrefs.GetString("duo_token", null);
            }

            set
            {
                PlayerPrefs.SetString("duo_token", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Entry point before any other call. It creates the mail event, then logs in with stored
        /// credentials if a user id and token exist, and otherwise registers the device.
        /// </summary>
        public static void Auth(UnityAction<bool> callback)
        {
            // A new event is created on every call, so listeners from earlier registrations are
            // discarded.
            User.eventMailCountChanged = new UnityEvent();

            // Both parts are needed: an id without a token, or a token with id -1, leads to a
            // fresh join.
            if (User.duoUserId != -1 && string.IsNullOrEmpty(User.duoToken) == false)
            {
                DuoLogin(callback);
            }
            else
            {
                DuoJoin(callback);
            }
        }

        /// <summary>
        /// Hooks the Firebase Messaging token and message handlers and subscribes to a topic made
        /// from the project id and the current language.
        /// </summary>
        public static void FcmInit()
        {
            Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
            Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
            // Example: projectId 7 with language "Korean" subscribes to /topics/project_7_Korean.
            // The language is read at call time, and a later SetLanguage does not change the topic
            // here.
            Firebase.Messaging.FirebaseMessaging.SubscribeAsync("/topics/project_" + Project.projectId.ToString() + "_" + language);
        }

        public static void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
        {
            if (fcmToken != null && token.Token != null)
            {
                bool _try_change = fcmToken != token.Token;
            }
        }

        /// <summary>
        /// Maps each EVENT_TYPE to a fixed Firebase Analytics event name. Only WAVE_CLEAR and
        /// SHOW_REWARD_VIDEO_ADS send param (as "count"), and the PURCHASE_DIA cases send it as
        /// "amount"; every other case ignores param.
        /// </summary>
        public static void FirebaseLogEvent(EVENT_TYPE eventType,int param = 0)
        {
            switch (eventType)
            {
                case EVENT_TYPE.TUTORIAL_COMPLETE:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_tutorial_complete");
                    break;
                case EVENT_TYPE.FIRST_PLAY_COMPLETE:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_first_complete");
                    break;
                case EVENT_TYPE.SECOND_PLAY_COMPLETE:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_second_complete");
                    break;
                case EVENT_TYPE.WAVE_CLEAR:
                    // The wave number or count goes in param; with the default of 0 the event is
                    // logged with count 0.
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_wave_clear","count", param);
                    break;
                case EVENT_TYPE.SHOW_ADS_DOUBLE_REWARD:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_show_ads_double_reward");
                    break;
                case EVENT_TYPE.SHOW_ADS_DOUBLE_ENEMY:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_show_ads_double_enemy");
                    break;
                case EVENT_TYPE.SHOW_ADS_ROULETTE:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_show_ads_roulette");
                    break;
                case EVENT_TYPE.SHOW_REWARD_VIDEO_ADS:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_show_reward_video_ads", "count", param);
                    break;
                case EVENT_TYPE.PURCHASE_COIN_DOUBLE:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_coin_double");
                    break;
                case EVENT_TYPE.PURCHASE_REMOVE_ADS:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_remove_ads");
                    break;
                case EVENT_TYPE.PURCHASE_DIA_0:
                    // Each diamond pack index 0 to 6 has its own event name, and param carries the
                    // amount.
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_0","amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_1:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_1", "amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_2:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_2", "amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_3:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_3", "amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_4:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_4", "amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_5:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_5", "amount", param);
                    break;
                case EVENT_TYPE.PURCHASE_DIA_6:
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("madtank_purchase_dia_6", "amount", param);
                    break;
            }
        }


        public static void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
        {
        }

        public static void SetFcmToken(UnityAction<bool> callback)
        {
        }

        /// <summary>
        /// Registers this device with its unique id, model, type and OS string. On success it
        /// stores the returned id and token in PlayerPrefs so the next Auth logs in instead of
        /// joining again.
        /// </summary>
        static void DuoJoin(UnityAction<bool> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.device_id, SystemInfo.deviceUniqueIdentifier },
                           { Key.device_model, SystemInfo.deviceModel },
                           { Key.device_type, SystemInfo.deviceType.ToString() },
                           { Key.operating_system, SystemInfo.operatingSystem },
                       };

            Request.Instance.Post("https://game-server.example/game/user/join", _dic, (res) =>
            {
                if (res.error == null)
                {
                    // Parsed from the whole response text into a new JsonAuth, which replaces the
                    // previous data.
                    User.data = JsonUtility.FromJson<JsonAuth>(res.resultText);
                    // The id and token are persisted only after a successful parse. A failed join
                    // leaves both unset, so the next Auth tries to join again.
                    User.duoUserId = User.data.duo_user_id;
                    User.duoToken = User.data.duo_token;

                    // Messaging starts only after authentication succeeds. A failed join skips it.
                    User.FcmInit();

                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// Logs in with the stored id and token. It reports success through the callback, and shows
        /// the server's localized error when the reply carries a language tag.
        /// </summary>
        static void DuoLogin(UnityAction<bool> callback)
        {
            var _dic = new Dictionary<string, string>()
                       {
                           { Key.duo_user_id, duoUserId.ToString() },
                           { Key.duo_token, duoToken },
                       };

            Request.Instance.Post("https://game-server.example/game/user/login", _dic, (res) =>
            {
                if (res.error == null)
                {
                    User.data = JsonUtility.FromJson<JsonAuth>(res.resultText);

                    // The login reply uses an empty languageTag to mean success, as SetNickname
                    // does.
                    if (string.IsNullOrEmpty(User.data.languageTag))
                    {
                        // Only the id is rewritten. The stored token is kept as is, and
                        // data.duo_token is not persisted.
                        User.duoUserId = User.data.duo_user_id;

                        User.FcmInit();

                        callback(true);
                    }
                    else
                    {
                        // The message text is taken from res.json, while the success check above
                        // read the tag from the freshly parsed data.
                        CommonError.Instance.Show("ERROR", Language.Instance.Get(res.json.languageTag, res.json.languageId));

                        callback(false);
                    }
                }
                else
                {
                    callback(false);
                }
            });
        }
        
        /// <summary>
        /// Fills data.google_play_game_uid from Unity's Social local user, signing in first if
        /// needed. Later save, load, overwrite and Android purchase calls attach this id.
        /// </summary>
        public static void SyncGooglePlayGame(UnityAction<bool> callback)
        {
            if (Social.localUser.authenticated == true)
            {
                User.data.google_play_game_uid = Social.localUser.id;

                callback(true);
            }
            else
            {
                // Interactive sign-in. On failure the uid is left as it was and the callback
                // receives false.
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success == true)
                    {
                        User.data.google_play_game_uid = Social.localUser.id;
                    }

                    callback(success);
                });
            }
        }

        /// <summary>
        /// Ten achievement ids, picked by index in PostLevelAchievement. Any index outside 0 to 9
        /// throws IndexOutOfRangeException.
        /// </summary>
        static readonly string[] achievementKey = { "ACHIEVEMENT_ID_0",
                "ACHIEVEMENT_ID_1",
                "ACHIEVEMENT_ID_2",
                "ACHIEVEMENT_ID_3",
                "ACHIEVEMENT_ID_4",
                "ACHIEVEMENT_ID_5",
                "ACHIEVEMENT_ID_6",
                "ACHIEVEMENT_ID_7",
                "ACHIEVEMENT_ID_8",
                "ACHIEVEMENT_ID_9" };

        public static void PostLevelAchievement(int index)
        {
            // A progress of 100 reports the achievement as fully completed. The result callback is
            // ignored.
            Social.ReportProgress(achievementKey[index], 100, (success) =>
            {

            });
        }

        /// <summary>
        /// Only index 0 is valid for PostLeaderboard.
        /// </summary>
        static readonly string[] leaderboardKey = { "LEADERBOARD_ID_0" };

        public static void PostLeaderboard(int index, long level)
        {
            // The level is submitted as the score. Success or failure is not checked.
            Social.ReportScore(level, leaderboardKey[index], (success) =>
            {

            });
        }

        /// <summary>
        /// Opens the platform's own achievements screen through Unity's Social API. Nothing is sent
        /// to the game server.
        /// </summary>
        public static void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }

        public  static void ShowLeaderboard()
        {
            Social.ShowLeaderboardUI();
        }
        
        /// <summary>
        /// Languages the UI supports, read by the language getter. It has no generic Chinese entry,
        /// which is why the getter maps Chinese to ChineseSimplified before searching.
        /// </summary>
        private static SystemLanguage[] supportLanguage = { SystemLanguage.Korean,
                                                            SystemLanguage.ChineseSimplified,
                                                            SystemLanguage.ChineseTraditional,
                                                            SystemLanguage.English,
                                                            SystemLanguage.Japanese };
        
       /// <summary>
       /// Form field names shared by all requests. Each constant's value equals its name, so the
       /// server's expected keys can be read straight off the code.
       /// </summary>
       public static class Key
        {
            internal const string from_local_user_id      = "from_local_user_id";
            internal const string to_local_user_id      = "to_local_user_id";
            
            internal const string local_user_id      = "local_user_id";
            internal const string client_version        = "client_version";
            internal const string duo_user_id            = "duo_user_id";
            internal const string duo_token              = "duo_token";
            internal const string mail_id                = "mail_id";
            /// <summary>
            /// Also used as a value: requests send this text as social_type to say which social id
            /// follows.
            /// </summary>
            internal const string google_play_game_uid   = "google_play_game_uid";
            internal const string game_center_uid        = "game_center_uid";
            internal const string device_id              = "device_id";
            internal const string device_model           = "device_model";
            internal const string device_type            = "device_type";
            internal const string operating_system       = "operating_system";
            internal const string nickname               = "nickname";
            internal const string replace_language       = "replace_language";
            internal const string block_code             = "block_code";
            internal const string fcm_token              = "fcm_token";
            internal const string receipt                = "receipt";
            internal const string price_currency_code    = "price_currency_code";
            internal const string price_amount           = "price_amount";
            internal const string social_type            = "social_type";
            internal const string social_id              = "social_id";
            /// <summary>
            /// Form key for a serialized save payload, not to be confused with the static User.data
            /// field.
            /// </summary>
            internal const string data                   = "data";
            internal const string is_local_save_sync     = "is_local_save_sync";
            internal const string dia                    = "dia";
            
        }

        /// <summary>
        /// Analytics events accepted by FirebaseLogEvent, each with its own case there.
        /// </summary>
        public enum EVENT_TYPE
        {
            TUTORIAL_COMPLETE,
            FIRST_PLAY_COMPLETE,
            SECOND_PLAY_COMPLETE,
            WAVE_CLEAR,
            SHOW_ADS_DOUBLE_REWARD,
            SHOW_ADS_DOUBLE_ENEMY,
            SHOW_ADS_ROULETTE,
            SHOW_REWARD_VIDEO_ADS,
            PURCHASE_COIN_DOUBLE,
            PURCHASE_REMOVE_ADS,
            PURCHASE_DIA_0,
            PURCHASE_DIA_1,
            PURCHASE_DIA_2,
            PURCHASE_DIA_3,
            PURCHASE_DIA_4,
            PURCHASE_DIA_5,
            PURCHASE_DIA_6,
        }
    }
}
