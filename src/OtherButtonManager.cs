/*
 * Handles the clicks of the main-screen buttons. While a tutorial panel is open, most clicks are
 * ignored, and a few are allowed at one chosen tutorial step each. Every accepted click posts
 * EventClickOther first, then opens the matching panel or service. A coin change refreshes the
 * alert badges of all main buttons after a short delay that collapses bursts of changes. The
 * battle button decides whether to offer a rewarded ad that doubles the enemy spawn multiplier. It
 * then starts the game through a chain of fade, camera zoom and save callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;
using PelranoScripts.UI;

public class OtherButtonManager : MonoBehaviour
{
    private static OtherButtonManager instance;
    /// <summary>
    /// Null until this object's Awake runs; the getter never creates an instance.
    /// </summary>
    public static OtherButtonManager Instance { get { return instance; } }

    public BtnInMain shopBtn;
    public BtnInMain battleBtn;
    public BtnInMain rulletBtn;
    public BtnInMain lotteryBtn;
    public BtnInMain trashBtn;
    public BtnInMain settingBtn;
    public BtnInMain leaderBoardBtn;
    public BtnInMain achievementsBtn;
    public BtnInMain helpBtn;
    public BtnInMain planetBtn;
    public BtnInMain rankBtn;

    public AutoActiveWithSocialLogin autoActiveWithSocialLogin;

    public GameObject planetGrouopObj;

    /// <summary>
    /// Filled in Start in a fixed order; every entry must be assigned, as UpdateAlertUI is called
    /// on each one.
    /// </summary>
    private List<BtnInMain> mainBtns = new List<BtnInMain>();

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    IEnumerator Start()
    {
        mainBtns.Add(shopBtn);
        mainBtns.Add(battleBtn);
        mainBtns.Add(rulletBtn);
        mainBtns.Add(lotteryBtn);
        mainBtns.Add(trashBtn);
        mainBtns.Add(settingBtn);
        mainBtns.Add(leaderBoardBtn);
        mainBtns.Add(achievementsBtn);
        mainBtns.Add(helpBtn);
        mainBtns.Add(planetBtn);
        mainBtns.Add(rankBtn);

        // Coin changes arrive only after Start has registered this listener.
        EventManager.Instance.AddListener(ConstValue.EventCoinChanged, new EventData(gameObject, (poster) =>
        {
            EventListenCoinChange();
        }));

		yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
    }

    /// <summary>
    /// A 0.1 s realtime delay, so it still runs while timeScale is 0.
    /// </summary>
    WaitForSecondsRealtime waitForChangeAlert = new WaitForSecondsRealtime(0.1f);
    Coroutine updateCor;
    private void EventListenCoinChange()
    {
        // Each new coin change restarts the delay, so five changes within 0.1 s cause one badge
        // refresh.
        if(updateCor != null)
        {
            StopCoroutine(updateCor);
        }
        updateCor = StartCoroutine(IeEventListenAfterDelay());
    }
    
    IEnumerator IeEventListenAfterDelay()
    {
        yield return waitForChangeAlert;
        for (int i = 0; i < mainBtns.Count; i++)
        {
            mainBtns[i].UpdateAlertUI();
        }
        updateCor = null;
    }

    private void PostOnClick()
    {
        EventManager.Instance.EventPost(ConstValue.EventClickOther);
    }

    public void OnClickCafeBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();

        // Opens the community page through Application.OpenURL.
        Application.OpenURL("https://community.example/game");
    }

    public void OnClickPlanetBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();
        PlanetManager.Instance.SetActiveCanvas(true);
    }

    public void OnClickHelpBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();
        TutorialManager.Instance.StartTutorialFromFirst();
    }

    public void OnClickSetting()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();
        SettingManager.Instance.SetActiveSettingPanel(true);
    }

    public void OnClickLeaderBoardBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();

        AlsaVo.User.ShowLeaderboard();
    }

    public void OnClickAchievementBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();

        AlsaVo.User.ShowAchievements();
    }

    public void OnClickTrashBtn()
    {
        // During the tutorial, trash is allowed only at tutorial index 1; the same pattern allows
        // auto-set at 2, battle at 3, shop at 5 and lottery at 6.
        if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex != 1)
        {
            return;
        }

        // Tells the trash listeners (e.g. the tutorial) before the tank's items are trashed.
        EventManager.Instance.EventPost(ConstValue.EventTrash);

        PostOnClick();

        TankManager.Instance.TrashAllItemOnNowTank();
    }

    public void OnClickAutoSetBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex != 2)
        {
            return;
        }

        PostOnClick();

        EventManager.Instance.EventPost(ConstValue.EventAutoSet);

        TankManager.Instance.AutoSetIntoEmptySlot();
    }

    public void OnClickShopBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex != 5)
        {
            return;
        }

        PostOnClick();
		// The badge is updated before the shop is shown.
		ShopManager.Instance.UpdateAlertInBtnUI();
		ShopManager.Instance.IsShopActive = true;
    }

    public void OnClickRulletBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn)
        {
            return;
        }

        PostOnClick();

		// Once HasBeenUnconnected is set, the roulette stays closed and a 3-second message is
		// shown until OnClickConnectInternet clears the flag.
		if (Init.HasBeenUnconnected == false)
		{
			SlotMachineManager.Instance.OnClickRouletteBtnFromMain();
		}
		else
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
		}
    }

    public void OnClickLotteryBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex != 6)
        {
            return;
        }

        PostOnClick();

		if (Init.HasBeenUnconnected == false)
		{
			LotteryManager.Instance.OnClickLotteryBtnFromMain();
		}
		else
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
		}
    }

	/// <summary>
	/// Asks Google Play Games whether the user is signed in.
	/// </summary>
	private bool IsLogin { get { return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated(); } }
	/// <summary>
	/// True while no disconnect has been recorded in Init.
	/// </summary>
	public bool IsConnectedInternet { get { return !Init.HasBeenUnconnected; } }

    public void OnClickBattleBtn()
    {
        if (TutorialManager.Instance.IsTutoPanelOn && TutorialManager.Instance.TutorialIndex != 3)
        {
            return;
        }

        PostOnClick();

        // EventClickOther has already been posted, even when a game is running and the click ends
        // here.
        if (TankManager.Instance.isOnGame)
        {
            return;
        }

        //최소한 무기 하나 설치 후 시작 가능하도록
        if (TankManager.Instance.IsTankHasAnyWeapone() == false)
        {
            MessageManager.Instance.Open(ConstValue.alertAtLeastOneWeaponMsg, 3f);
            return;
        }

        //적 생성 배율
        int enemySpawnMultiCount = 2;
        // The ad offer only appears once BestStageIndex is above 2; at 2 or below, the game starts
        // at once.
        if (ScoreCalculator.Instance.BestStageIndex > enemySpawnMultiCount)
        {
            // IsBoostedLastTime defaults to true, so the first qualifying click offers the ad.
            // After a decline, clicks go through with ignoreAlertCount at 0 then 1 and raise it to
            // 2, and the next click shows the offer again, so it returns every third start.
            if (IsBoostedLastTime || ignoreAlertCount > 1)
            {
                AlertManager.Instance.CallbackAlert(ConstValue.speedBoostWithAdsMsg, ConstValue.watchAdsMsg, () =>
                {
                    // The game starts only from the rewarded-video callback; if the ad is not
                    // completed, the game does not start from this branch.
                    AlsavoMopubManager.Instance.RvShow(() =>
                    {
                        SetEnemyBoost(enemySpawnMultiCount);
                        StartGame();
                        IsBoostedLastTime = true;
                        ignoreAlertCount = 0;
                        // The analytics event is logged only for players who are not exempt from
                        // ads.
                        if (!PlayerNeedToWatchAds.Instance.IsPlayerCleanAds)
                        {
                            AlsaVo.User.FirebaseLogEvent(AlsaVo.User.EVENT_TYPE.SHOW_ADS_DOUBLE_ENEMY, 0);
                        }
                    });
                }, ConstValue.ingnoreAdsMsg, () =>
                {
                    // A decline resets the spawn multiplier to 1, so a boost from a previous run
                    // does not carry over.
                    SetEnemyBoost(1);
                    IsBoostedLastTime = false;
                    ignoreAlertCount = 0;
                    StartGame();
                }, true, -1, true);
                return;
            }
        }

        StartGame();
        // Counts starts made without the offer, including those below stage 3.
        ignoreAlertCount++;
    }

    bool IsBoostedLastTime
    {
        get
        {
            // A missing key reads as 1, that is boosted.
            return PlayerPrefs.GetInt(isBoostKey, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(isBoostKey, value ? 1 : 0);
        }
    }

    const string isBoostKey = "startBoostKey";

    private void SetEnemyBoost(int multiTime = 1)
    {
        // The multiplier is passed through unchanged, 2 when boosted and 1 otherwise.
        MonsterSpawnManager.Instance.SetEnemyMakeDelay(multiTime);
    }

    const int nextShowAlert = 1;

    private void StartGame()
    {
        AudioManager.Instance.PlaySfxByIndex(12);
        System.GC.Collect();
        // The callbacks run in order: fade to the in-game canvas, zoom out, set the visible area,
        // advance the tutorial, post EventInGameStart, then save.
        FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeMainCanvasIndex, ConstValue.FadeInGameCanvasIndex, () =>
        {
            CameraController.Instance.ZoomOut(() =>
            {
                TankManager.Instance.InitVisiableArea(isSimulation: false);
                TutorialManager.Instance.StopAndMoveNextIndex();
                EventManager.Instance.EventPost(ConstValue.EventInGameStart, this);
                PlayerDataSaveManager.Instance.Save(false, true, null);
            });
        }, 0f);
        // This line and the next run right away, before the fade callback fires.
        DataEditor.Instance.ValidCheck();
        NewInGameUIManager.Instance.SetActiveStartAnim(true);
    }

    int ignoreAlertCount;

    public void OnClickSocialLoginBtn()
    {
        PostOnClick();

        AlsaVo.User.SyncGooglePlayGame(isOn =>
        {
			// The scene reloads only if a Google Play Games or Game Center uid is present after
			// the sync, whatever isOn reports.
			if (string.IsNullOrEmpty(AlsaVo.User.data.google_play_game_uid) == false ||
				string.IsNullOrEmpty(AlsaVo.User.data.game_center_uid) == false)
			{
				PlayerDataSaveManager.Instance.LoadCurrentScene();
				autoActiveWithSocialLogin.UpdateLoginState();
			}
		});
    }

	public void OnClickConnectInternet()
	{
		if (Init.IsConnectedInternet)
		{
			// The flag is cleared only when Init reports a live connection, and the scene reload
			// then picks up online data.
			Init.HasBeenUnconnected = false;
			PlayerDataSaveManager.Instance.LoadCurrentScene();
		}
		else
		{
			MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3f);
		}
	}
}
