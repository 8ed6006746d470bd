/*
 * Singleton that keeps the current run's score and kill counts and the saved best score and best
 * stage. Game-start events reset the run. Each enemy or boss kill adds that kill type's score from
 * the spawn manager and updates the in-game score. Game-end and forced-end events add the kills to
 * the achievement total, record a new best score on the leaderboard and fill the game-over panel.
 * They also count down to a prompt asking whether the player is enjoying the game, which can lead
 * on to a review request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScoreCalculator : MonoBehaviour
{
    private static ScoreCalculator instance;
    public static ScoreCalculator Instance
    {
        get { return instance; }
    }

    [SerializeField] RankView[] rankViews;
    double currentScore = 0;
    public int BestStageIndex
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.BestStageIndex;
        }

        // Negative values clamp to 0, and the stored value only ever rises: with 5 stored, setting
        // 3 or -2 leaves it at 5.
        set
        {
            value = Mathf.Clamp(value, 0, int.MaxValue);
            if (value > BestStageIndex)
            {
                PlayerDataSaveManager.Instance.PlayerData.BestStageIndex = value;
            }
        }
    }

    public int CurrentZombieKillCount { get; set; } = 0;
    public int CurrentBossKillCount { get; set; } = 0;
    public double CurrentScore
    {
        get
        {
            return currentScore;
        }

        set
        {
            // Caps positive infinity at double.MaxValue; finite values pass through unchanged.
            currentScore = Math.Min(value, double.MaxValue);
        }
    }

    public double BestScore
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.BestScore;
        }

        set
        {
            PlayerDataSaveManager.Instance.PlayerData.BestScore = Math.Min(value, double.MaxValue);
            // Every assignment posts the rank reward update, even when the value is unchanged.
            EventManager.Instance.EventPost(ConstValue.EventQuestRewardUpdate, this);
        }
    }

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
    }

    void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(this.gameObject, (poster) =>
        {
            currentScore = 0;
            UpdateScorePanel();
            CurrentZombieKillCount = 0;
            CurrentBossKillCount = 0;
        }));

        // The normal and the forced end run the same end-of-game handling.
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(this.gameObject, (poster) =>
       {
           EventListenGameOver();
       }));

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(this.gameObject, (poster) =>
        {
            EventListenGameOver();
        }));

        EventManager.Instance.AddListener(ConstValue.EventEnemyDestory, new EventData(this.gameObject, (poster) =>
        {
            CurrentScore += MonsterSpawnManager.Instance.CurrentZombiePlusScore;
            CurrentZombieKillCount++;

            UpdateScorePanel();
        }));

        // A boss kill counts both as a boss kill and as a zombie kill.
        EventManager.Instance.AddListener(ConstValue.EventBossDestory, new EventData(this.gameObject, (poster) =>
        {
            CurrentScore += MonsterSpawnManager.Instance.CurrentBossPlusScore;
            CurrentBossKillCount++;
            CurrentZombieKillCount++;
            UpdateScorePanel();
        }));
    }

    /// <summary>
    /// Records that the user reviewed, which keeps RequestReview from asking again.
    /// </summary>
    private void OpenMarketUrl()
    {
        Application.OpenURL("market://details?id=net.alsavo.madtank");
        AlsaVo.Init.IsUserReviewed = true;
    }

    /// <summary>
    /// Asks at most once, since the request flag is set before the alert appears. Choosing no sets
    /// the counter to 10, so the enjoyment prompt comes back after 10 more qualifying game-overs.
    /// </summary>
    private void RequestReview()
    {
        if (!AlsaVo.Init.IsUserReviewed && !AlsaVo.Init.IsUserRequestReview)
        {
            AlsaVo.Init.IsUserRequestReview = true;
            AlertManager.Instance.CallbackAlert(
                ConstValue.plzReview, ConstValue.okReview, () =>
                {
                    OpenMarketUrl();
                },
                ConstValue.noReview, () =>
                {
                    AlsaVo.Init.HaveFunCount = 10;
                });
        }
    }

    /// <summary>
    /// Answering no sets the counter to -1, which stops the countdown because it only runs while
    /// the counter is above 0.
    /// </summary>
    private void RequestAskingFun()
    {
        AlertManager.Instance.CallbackAlert(
                ConstValue.doYouHaveFunWithMadTank, ConstValue.yesMsg, () =>
                {
                    RequestReview();
                },
                ConstValue.noMsg, () =>
                {
                    AlsaVo.Init.HaveFunCount = -1;
                });
    }

    private void EventListenGameOver()
    {
        // Score and best score are captured before the comparison may overwrite the best, so the
        // panel shows the previous best next to this run's score.
        double tmpScroe = currentScore;
        double tmpBestScore = BestScore;

        AchievementManager.Instance.ZombieKillCount += CurrentZombieKillCount;
        bool isBestScore = CompareBestScoreThenChangeBestScore();
        GameOverUIManager.Instance.UpdateScorePanel(tmpScroe, tmpBestScore, CurrentZombieKillCount, CurrentBossKillCount, isBestScore);

        // Counts down only once the best stage is above 1. With the counter at 1 and best stage 3,
        // it drops to 0 and the prompt opens.
        if (BestStageIndex > 1 && AlsaVo.Init.HaveFunCount > 0)
        {
            AlsaVo.Init.HaveFunCount--;
            if (AlsaVo.Init.HaveFunCount == 0)
            {
                RequestAskingFun();
            }
        }
    }

    private void UpdateScorePanel()
    {
        NewInGameUIManager.Instance.SetScore(currentScore);
    }

    private bool CompareBestScoreThenChangeBestScore()
    {
        double bestScore = BestScore;
        // The comparison is strict, so equalling the best is not a new best.
        bool isNewBestScore = CurrentScore > bestScore;
        if (isNewBestScore)
        {
            BestScore = CurrentScore;
            // Clamped before the cast: a score of 1.2e19 exceeds long.MaxValue and is posted as
            // long.MaxValue, and fractional parts are truncated.
            long newBestScore = BestScore > long.MaxValue ? long.MaxValue : (long)BestScore;
            AlsaVo.User.PostLeaderboard((int)LeaderBoardType.WORLD_WAR, newBestScore);
        }
        return isNewBestScore;
    }
}
