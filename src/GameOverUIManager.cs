/*
 * Drives the game-over screen. Event listeners reset the reward lock and the animator when a run
 * starts, and fade this canvas in with its intro when a run ends. UpdateScorePanel must run before
 * UpdateNewBestScore, because it stores the previous best, the new score and the boss kills that
 * the later call uses to either count the best score up or play a sound and raise the buttons. The
 * home, play, ad and normal reward buttons fade back to the main canvas, and the reward paths pay
 * coins, save the stage result and may show an extra reward panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PelranoScripts.UI;

public class GameOverUIManager : MonoBehaviour
{
    static GameOverUIManager instance;
    public static GameOverUIManager Instance => instance;

    [SerializeField] Text scoreText;
    [SerializeField] Text prevBestText;
    [SerializeField] Text topRateText;

    [SerializeField] Text coinFromThisGameText;
    [SerializeField] Text coinTimeText;

    [SerializeField] Text luckyCoinText;
    [SerializeField] Text luckyCoinTimeText;

    [SerializeField] Button luckyCoinButton;

    [SerializeField] Text totalDamageText;
    /// <summary>
    /// Coin amount paid by the ad reward path, set from the lucky coin value in UpdateCoinPanel.
    /// </summary>
    [HideInInspector] public double adsRewardCoin;


    [SerializeField] Animator gameoverAnim;

    [SerializeField] GameObject newRecoredLineObj;

    private const string scoreFormat = "{0}";

    private const string gameOverAnimIntroKey = "GameOverIntro";
    string btnUpAnimKey = "BtnUp";
    private const string updateCoinForm = "X{0}";

    private int currentBossKillCount = 0;
    private double prevScore = 0;
    private double scoreTo = 0;
    private bool isBestScoreChanged = false;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    private void Start()
    {
        ResetCountOfShowRewqrdZombie();
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, delegate (Component poster)
        {
            // Each new run clears the reward lock so one reward can be taken again, and it
            // re-enables the animator.
            isAlreadyTakeReward = false;
            SetAnimActive(true);
        }));
        // The end of a run brings this screen in over the in-game one and plays its intro (a quit
        // from the pause panel goes back to the lobby instead).
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, delegate (Component poster)
        {
            FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeInGameCanvasIndex, ConstValue.FadeGameOverCanvasIndex, PlayGameOverIntroAnim);
        }));
    }

    private void SetAnimActive(bool IsActive)
    {
        gameoverAnim.enabled = IsActive;
    }



    public void PlayGameOverIntroAnim()
    {
        gameoverAnim.Play(gameOverAnimIntroKey);
    }



    public void SetAnimActiveFalse()
    {
        SetAnimActive(false);
    }


    private void UpdateCoinUI(double value)
    {
        coinFromThisGameText.text = value.ToStringInt();
    }

    private void UpdateCoinTimeUI(int value)
    {
        coinTimeText.text = string.Format(updateCoinForm, value);
    }

    private void UpdateLuckCoinUI(double value)
    {
        luckyCoinText.text = value.ToStringInt();
    }

    private void UpdateLuckCoinTimeUI(int value)
    {
        luckyCoinTimeText.text = string.Format(updateCoinForm, value);
    }

    public void UpdateTotalDamageUI(double totalDamage)
    {
        totalDamageText.text = totalDamage.ToStringInt();
    }

    public void UpdateCoinPanel(double coinFromThisGame, int luckyTime, double luckyCoin)
    {
        UpdateCoinUI(coinFromThisGame);
        // The coin multiplier label reads X2 when the player's coin-double flag is set and X1
        // otherwise. The lucky multiplier is doubled the same way, e.g. a luckyTime of 3 shows X6.
        UpdateCoinTimeUI(PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble ? 2 : 1);
        UpdateLuckCoinUI(luckyCoin);
        UpdateLuckCoinTimeUI(PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble ? luckyTime * 2 : luckyTime);

        // The ad path later pays this stored amount, and the lucky coin button is shown again on
        // every panel update.
        this.adsRewardCoin = luckyCoin;
        luckyCoinButton.gameObject.SetActive(true);
    }

    void UpdateScoreUI(string value)
    {
        scoreText.text = value;
    }

    public void UpdateScorePanel(double value, double prevBestScore, int currentZombieKillCount, int currentBossKillCount = 0, bool IsBestScoreChanged = false)
    {
        prevScore = prevBestScore;
        scoreTo = value;
        isBestScoreChanged = IsBestScoreChanged;
        newRecoredLineObj.SetActive(IsBestScoreChanged);

        this.currentBossKillCount = currentBossKillCount;

        UpdateScoreUI(value.ToStringInt());
        SetPrevScore(prevBestScore.ToStringInt());
        SetKillZombieCount(currentZombieKillCount, currentBossKillCount);
    }

    public void UpdateNewBestScore()
    {
        //BEST 스코어 갱신 했을 때는 점수변화
        if (isBestScoreChanged)
        {
            // Counts up from the old best to the new score. The flag is cleared so that a second
            // call takes the plain path.
            StartCoroutine(IePrevScoreChangeTo(prevScore, scoreTo));
            isBestScoreChanged = false;
        }
        //아니면 버튼 업으로 바로
        else
        {
            // With 20 or more boss kills, sound index 20 plays instead of 22 before the buttons
            // rise.
            if (currentBossKillCount >= 20)
            {
                AudioManager.Instance.PlaySfxByIndex(20);
            }
            else
            {
                AudioManager.Instance.PlaySfxByIndex(22);
            }
            gameoverAnim.SetTrigger(btnUpAnimKey);
        }
        currentBossKillCount = 0;
    }

    private void SetPrevScore(string scoreStr)
    {
        prevBestText.text = scoreStr;
    }

    private void SetKillZombieCount(int zombieCount, int bossZombieCount = 0)
    {
        // Without boss kills the label uses the normal-only format; otherwise the boss count is
        // added. Kill counts use N0 grouping, e.g. 12345 becomes 12,345 in cultures that group
        // digits with commas.
        if (bossZombieCount == 0)
        {
            topRateText.text = string.Format(ConstValue.normalZombieKillCountFormat, zombieCount.ToString("N0"));
        }
        else
        {
            topRateText.text = string.Format(ConstValue.normalAndBossZombieKillCountFormat, zombieCount.ToString("N0"), bossZombieCount);
        }
    }

    IEnumerator IePrevScoreChangeTo(double currentScore, double bestScore)
    {
        //1초에 걸쳐
        float nowTime = 0f;
        float maxTime = 1f;
        int changCount = 0;

        // ToFloat gives each score as a float plus an out integer that StringNumberFormat takes
        // back. The count is displayed with the current score's integer, and the final value with
        // the goal's integer.
        float currentScoreF = currentScore.ToFloat(out int dCForCurrent);
        float bestScoreF = bestScore.ToFloat(out int dCForGoal);
        while (nowTime < maxTime)
        {
            if (changCount % 3 == 0)
            {
                AudioManager.Instance.PlaySfxByIndex(1);
            }
            // Easing toward the best score works as in the gauge fills, and the exact goal is
            // written after the loop. A tick sound plays on every third frame.
            currentScoreF = Mathf.Lerp(currentScoreF, bestScoreF, nowTime / maxTime);
            SetPrevScore(StringNumber.StringNumberFormat(currentScoreF, dCForCurrent));
            nowTime += Time.deltaTime;
            changCount++;
            yield return null;
        }
        AudioManager.Instance.PlaySfxByIndex(21);

        SetPrevScore(StringNumber.StringNumberFormat(bestScoreF, dCForGoal));
        // The kill count label is refreshed from ScoreCalculator before the 0.55s pause and the
        // button animation.
        SetKillZombieCount(ScoreCalculator.Instance.CurrentZombieKillCount, ScoreCalculator.Instance.CurrentBossKillCount);
        yield return new WaitForSeconds(0.55f);
        gameoverAnim.SetTrigger(btnUpAnimKey);
    }

    public void OnClickHomeBtn(UnityAction callback, float callbackDelay = 0f)
    {
        System.GC.Collect();
        // The callback runs inside the fade's completion delegate, after the camera zoom, tank
        // activation and tutorial check, and callbackDelay is passed on to the fade.
        FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeGameOverCanvasIndex, ConstValue.FadeMainCanvasIndex, delegate
        {
            CameraController.Instance.ZoomIn();
            TankManager.Instance.SetTankActive(true);
            TutorialManager.Instance.CheckTutoIndex(5);

            callback();
        }, callbackDelay);
    }

    public void OnClickPlayBtn()
    {
        // Fades to the main canvas with no callback and immediately hands over to
        // OtherButtonManager's battle button handler.
        FadeInOutManager.Instance.FadeFromTo(ConstValue.FadeGameOverCanvasIndex, ConstValue.FadeMainCanvasIndex, null, 0);
        TankManager.Instance.SetTankActive(true);
        OtherButtonManager.Instance.OnClickBattleBtn();
    }

    bool isAlreadyTakeReward = false;

    [SerializeField] GameObject rewardDiaPanelObj;

    /// <summary>
    /// The reward lock is set as soon as the ad ends, so a tap during the 0.5s fade before the
    /// payout is blocked by this check.
    /// </summary>
    public void OnClickAdsBtn()
    {
        if (isAlreadyTakeReward)
        {
            return;
        }

        // Nothing is paid unless the rewarded video's callback runs. The payout then happens in
        // the home-fade callback after a 0.5s delay.
        AlsavoMopubManager.Instance.RvShow(delegate
        {
            isAlreadyTakeReward = true;
            OnClickHomeBtn(delegate
            {
                if (ScoreCalculator.Instance.CurrentZombieKillCount > 100)
                {
                    ShowRandomRewardZombie();
                }

                TankManager.Instance.AddCoin(adsRewardCoin);
                PlayerDataSaveManager.Instance.SaveStageClear(adsRewardCoin, CoinCalculator.Instance.RewardDia, PlayerDataSaveManager.Instance.PlayerData.BestScore, PlayerDataSaveManager.Instance.PlayerData.BestStageIndex, ScoreCalculator.Instance.CurrentZombieKillCount, 1);

                if (!PlayerNeedToWatchAds.Instance.IsPlayerCleanAds)
                {
                    AlsaVo.User.FirebaseLogEvent(AlsaVo.User.EVENT_TYPE.SHOW_ADS_DOUBLE_REWARD);
                }
            }, .5f);
        });

    }

    const int defalutRewardZombieShowRate = 10;

    static int countToShowZombie = 1;

    private void ShowRandomRewardZombie()
    {
        int randomV = UnityEngine.Random.Range(0, 100);
        countToShowZombie--;
        // countToShowZombie starts at 1 and is decremented before the check, so the first call
        // tests 0 < 1 and needs a roll under 10 - 0*5 = 10, a 10% chance. Each further miss lowers
        // the count and raises the threshold by 5, e.g. a count of -2 gives 20. The panel also
        // needs more than 6 plays and an available video.
        if (PlayerDataSaveManager.Instance.PlayerData.playCount > 6 && countToShowZombie < 1 && randomV < (defalutRewardZombieShowRate - countToShowZombie * 5) && MopubController.Instance.hasVideo())
        {
            Instantiate(rewardDiaPanelObj);
            ResetCountOfShowRewqrdZombie();
        }
    }

    private void ResetCountOfShowRewqrdZombie()
    {
        countToShowZombie = 1;
    }

    public void OnClickNormalRewardBtn()
    {
        if (isAlreadyTakeReward)
        {
            return;
        }

        // The lock is set before the fade, so a second tap during the 0.5s wait returns early.
        isAlreadyTakeReward = true;
        OnClickHomeBtn(delegate
        {
            if (ScoreCalculator.Instance.CurrentZombieKillCount > 100)
            {
                ShowRandomRewardZombie();
            }


            TankManager.Instance.AddCoin(CoinCalculator.Instance.RewardCoinFromGame);
            PlayerDataSaveManager.Instance.SaveStageClear(CoinCalculator.Instance.RewardCoinFromGame, CoinCalculator.Instance.RewardDia, PlayerDataSaveManager.Instance.PlayerData.BestScore, PlayerDataSaveManager.Instance.PlayerData.BestStageIndex, ScoreCalculator.Instance.CurrentZombieKillCount, 1);
        }, .5f);
    }

    public void PlayPopUpAs()
    {
        AudioManager.Instance.PlaySfxByIndex(11);
    }

    public void PlayFallAs()
    {
        AudioManager.Instance.PlaySfxByIndex(9);
    }


}
