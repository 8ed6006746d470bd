/*
 * Maps the hardware back key (Escape) and any back button to one handler. The handler closes the
 * topmost open UI layer, in a fixed priority order across many manager singletons. During a game
 * it toggles the pause panel. On the main screen it shows an exit confirmation. Nothing happens
 * while any CanvasFadeInOut found at Awake is fading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackBtnManager : MonoBehaviour
{
	static BackBtnManager instance;

	/// <summary>
	/// Set and cleared around a synchronous call, so it only blocks re-entry while OnClickBackBtn
	/// is running.
	/// </summary>
	bool isAlreadyDown = false;

	CanvasFadeInOut[] canvasFadeInOuts;

	public static BackBtnManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		if (instance)
		{
			DestroyImmediate(this.gameObject); return;
		}
		instance = this;

        // Captured once; FindObjectsOfType returns only active objects, so fade canvases that are
        // inactive at Awake or created later are never checked.
        canvasFadeInOuts = FindObjectsOfType<CanvasFadeInOut>();
    }

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !isAlreadyDown)
		{
			isAlreadyDown = true;
			OnClickBackBtn();
			isAlreadyDown = false;
		}
	}

    public void OnClickBackBtn()
    {
        if (IsAnyCanvasFading())
        {
            return;
        }

        // Each branch below returns once it handles the press, so exactly one layer closes per
        // press and the order sets which layer counts as topmost.
        AudioManager.Instance.PlaySfxByIndex(5);

        // Alert
        if (AlertManager.Instance.IsAnyAlertOn)
        {
            AlertManager.Instance.MakeSureOtehrAlertOff();

            return;
        }

        // Rank
        if (RankGroupManager.Instance.IsRankPanelOn)
        {
            RankGroupManager.Instance.OnClickBackBtn();

            return;
        }

        // Popup
        if (PopUpManager.Instance.IsPopupOn())
        {
            PopUpManager.Instance.SetActivePopup(false);

            return;
        }

        // Setting
        if (SettingManager.Instance.IsSettingPanelOn)
        {
            SettingManager.Instance.OnClickBackBtn();

            return;
        }

        // 룰렛
        if (SlotMachineManager.Instance.IsRoulettePageOn)
        {
            SlotMachineManager.Instance.OnClickBackBtn();
            return;
        }

        // 상점
        if (ShopManager.Instance.IsShopActive)
        {
            ShopManager.Instance.OnClickBackButton();
            return;
        }

        // 복권
        if (LotteryManager.Instance.IsLotteryPanelOn)
        {
            LotteryManager.Instance.OnClickBackBtn();
            return;
        }

        if (PlanetManager.Instance != null && PlanetManager.Instance.IsPlanetPanelOn)
        {
            PlanetManager.Instance.OnClickBackBtn();
            return;
        }

        // A time scale below 1 without the pause panel open means something else has slowed or
        // stopped time, so the press is ignored.
        if (Time.timeScale < 1 && !NewInGameUIManager.Instance.IsPausePanelOn)
        {
            return;
        }

        // Game
        if (TankManager.Instance.isOnGame)
        {
            // Back presses are ignored while the last boss animation parent is active.
            if(MonsterSpawnManager.Instance.lastBossAnimationParentObj.activeInHierarchy)
            {
                return;
            }

            // Toggles: a second back press while paused goes to the pause panel's own back
            // handling.
            if (NewInGameUIManager.Instance.IsPausePanelOn)
            {
                NewInGameUIManager.Instance.OnClickBackBtn();
            }
            else
            {
                NewInGameUIManager.Instance.OnClickPauseBtn();
            }

            return;
        }

        // The primary button has a null callback and only closes the alert, while the close button
        // quits the application; the needAutoCloseWhenClicked default of true applies.
        AlertManager.Instance.CallbackAlert(ConstValue.exitTryMsg, ConstValue.cancelExit, null,
                                            ConstValue.stillWantToExit, () => 
                                            {
                                                Application.Quit();
                                            });
    }

    private bool IsAnyCanvasFading()
    {
        for (int i = 0; i < canvasFadeInOuts.Length; i++)
        {
            if (canvasFadeInOuts[i].IsFading)
            {
                return true;
            }
        }

        return false;
    }
}
