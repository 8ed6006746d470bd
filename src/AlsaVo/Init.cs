/*
 * Drives the start-up sequence and stays alive across scenes. Load resets its flags, starts
 * WaitNextScene, calls User.FcmInit, sets up Play Games, records connectivity and runs Auth;
 * WaitNextScene loads the saved scene once both flags are set. While online, CheckProjectRepeating
 * polls every minute and may show notices, update the mail count or send the player back to the
 * logo scene. Player choices and counters are kept in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Collections.Generic;
using Amazon;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace AlsaVo
{
    public class Init : MonoBehaviour
    {
        private static Init instance;
        /// <summary>
        /// Last urgent notice shown; the same text is not shown twice in a row, and Load clears it.
        /// </summary>
        private string prevUrgentNotice = null;
        private bool isLoaded = false;
        private bool isCheck = false;
        public string nextSceneName = "AlsaVoDemo";
        public static string Message = string.Empty;
        public static bool HasBeenUnconnected = false;
        public static int LoadCount = 0;
        [System.Serializable] public class CheckEvent : UnityEvent<User.JsonCheck> { }
        public static bool IsUserRequestReview = false;
        public static Init Instance { get { return instance; } }

        public static class Const
        {
            public const string sceneAlsaVoLogo = "AlsaVoLogo";
        }
        public static class Key
        {
            internal const string project_id = "project_id";
            internal const string project_secret_code = "project_secret_code";
        }

        /// <summary>
        /// Unity calls this on both pause and resume, each time starting a fresh check.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            StartCoroutine(IeCheckAuth());
        }

        private IEnumerator IeCheckAuth()
        {
            yield return new WaitForSeconds(1);
            // Overwrites the stored login choice with the current sign-in state, so signing out
            // makes the next SignIn skip the Play Games sync.
            IsUserAgreeGpgsLogin = Social.Active.localUser.authenticated;
        }

        public static bool IsConnectedInternet
        {
            get
            {
                // Reading this property also sets HasBeenUnconnected to true when offline; the
                // getter never clears it, only Load does.
                var isConnect = Application.internetReachability != NetworkReachability.NotReachable;
                if (!isConnect)
                {
                    HasBeenUnconnected = true;
                }
                return isConnect;
            }
        }

        public static string CurrentLoadScene { get { return PlayerPrefs.GetString("LoadSceneKey", "NewPlay0"); } set { PlayerPrefs.SetString("LoadSceneKey", value); } }

        /// <summary>
        /// A missing key counts as agreed, so a first run tries the Play Games sync.
        /// </summary>
        public bool IsUserAgreeGpgsLogin { get { return PlayerPrefs.HasKey("USER_GPGS_LOGIN_AGREE") ? (PlayerPrefs.GetInt("USER_GPGS_LOGIN_AGREE", 1) == 1) : true; } set { PlayerPrefs.SetInt("USER_GPGS_LOGIN_AGREE", value ? 1 : 0); } }

        /// <summary>
        /// Defaults when unset: not reviewed, fun count 1, user id 0.
        /// </summary>
        public static bool IsUserReviewed { get { return PlayerPrefs.HasKey("USER_REVIEWED") ? (PlayerPrefs.GetInt("USER_REVIEWED", 1) == 1) : false; } set { PlayerPrefs.SetInt("USER_REVIEWED", value ? 1 : 0); } }

        public static int HaveFunCount { get { return PlayerPrefs.HasKey("USER_HAVEFUN") ? (PlayerPrefs.GetInt("USER_HAVEFUN", 1)) : 1; } set { PlayerPrefs.SetInt("USER_HAVEFUN", value); } }

        public static int LocalUserId { get { return PlayerPrefs.HasKey("USER_ID") ? PlayerPrefs.GetInt("USER_ID", 0) : 0; } set { PlayerPrefs.SetInt("USER_ID", value); } }

        private void Awake()
        {
            // Only the first Init survives and persists across scene loads; later copies destroy
            // themselves before touching any state.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            instance = this;

            Amazon.UnityInitializer.AttachToGameObject(gameObject);
            Amazon.AWSConfigs.HttpClient = Amazon.AWSConfigs.HttpClientOption.UnityWebRequest;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public void Reload()
        {
            if (SceneManager.GetActiveScene().name != Const.sceneAlsaVoLogo)
            {
                SceneManager.LoadScene(Const.sceneAlsaVoLogo);
            }
        }

        public void Load()
        {
            // Cancels the minute poll and any coroutine left from an earlier Load, so a repeated
            // Load starts from a clean state.
            CancelInvoke();
            StopAllCoroutines();
            prevUrgentNotice = null;
            isCheck = false;
            isLoaded = false;

            StartCoroutine(WaitNextScene());

            User.FcmInit();
            PlayGameInit();

            // Taken once here, so Auth picks the offline or online path for this whole pass.
            HasBeenUnconnected = !IsConnectedInternet;

            Auth();
        }

        /// <summary>
        /// Joins or logs in, then checks the project every minute. The sign-in runs after the
        /// answer, which replaces User.data. Offline the game plays on its local save and nothing
        /// is sent.
        /// </summary>
        private void Auth()
        {
            if (HasBeenUnconnected)
            {
                SignIn();
                return;
            }
            User.Auth((suc) =>
            {
                if (suc)
                {
                    InvokeRepeating("CheckProjectRepeating", 0f, 60f);
                }
                SignIn();
            });
        }

        private void SignIn()
        {
            if (IsUserAgreeGpgsLogin)
            {
                User.SyncGooglePlayGame((suc) => { isLoaded = true; isCheck = true; });
            }
            else
            {
                isLoaded = true;
                isCheck = true;
            }
        }

        private IEnumerator WaitNextScene()
        {
            // At least 1.5 seconds of scaled time pass first; isLoaded comes only from SignIn, and
            // isCheck from SignIn or a clean project check.
            yield return new WaitForSeconds(1.5f);
            yield return new WaitUntil(() => { return isLoaded && isCheck; });
            LoadingSceneManager.LoadScene(Init.CurrentLoadScene);
        }

        private void PlayGameInit()
        {
            // Default client config with debug logging; Activate makes Play Games the
            // Social.Active platform that IeCheckAuth reads.
            PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
        }

        private void CheckProjectRepeating()
        {
            User.Check((res) =>
            {
                // A blocked or server-state answer returns to the logo scene unless already there,
                // without setting isCheck.
                if (res.is_blocked)
                {
                    Reload();
                    return;
                }

                if (!string.IsNullOrEmpty(res.server_state))
                {
                    CommonError.Instance.Show("NOTICE", res.server_state);
                    Reload();
                    return;
                }

                isCheck = true;

                if (!string.IsNullOrEmpty(res.urgent_notice) && prevUrgentNotice != res.urgent_notice)
                {
                    UrgentNotice.Instance.Show(res.urgent_notice);
                    prevUrgentNotice = res.urgent_notice;
                }
                // Updated on every clean answer, even when no notice changes.
                User.MailCount = res.new_mail_count;
            });
        }
    }
}
