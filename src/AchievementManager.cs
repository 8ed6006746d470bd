/*
 * Keeps one scene-wide instance that wraps the saved zombie kill count and reports achievement
 * levels to AlsaVo.User whenever that count is written. The setter stores the value in
 * PlayerDataSaveManager's player data. PostLevelAchievement then posts every kill tier the count
 * has reached, and every stage tier reached by ScoreCalculator's best stage index. Both
 * PlayerDataSaveManager and ScoreCalculator instances must exist before ZombieKillCount is set.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour {
    private static AchievementManager instance;
    public static AchievementManager Instance
    {
        get { return instance; }
    }
    private void Awake()
    {
        // The first instance to wake keeps the static slot; a later copy destroys its whole
        // GameObject at once and returns before it can replace it.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    public int ZombieKillCount
    {
        get { return PlayerDataSaveManager.Instance.PlayerData.ZombieKillCount; }
        set { // min : 0
            // Clamp(0, value, int.MaxValue) gives value when it is above 0, else 0.
            PlayerDataSaveManager.Instance.PlayerData.ZombieKillCount = Mathf.Clamp(0, value, int.MaxValue);
            PostLevelAchievement();
        }
    }

    void Start () {
	}

    /// <summary>
    /// Tiers are tested one by one, not as else-if, so each call reposts every level reached so
    /// far: a count of 6000 posts levels 0 and 1.
    /// </summary>
    private void PostLevelAchievement()
    {
        if (ZombieKillCount >= 1000)
        {
            AlsaVo.User.PostLevelAchievement(0);
        }
        if(ZombieKillCount >= 5000)
        {
            AlsaVo.User.PostLevelAchievement(1);
        }
        if(ZombieKillCount >= 20000)
        {
            AlsaVo.User.PostLevelAchievement(2);
        }
        if(ZombieKillCount >= 100000)
        {
            AlsaVo.User.PostLevelAchievement(3);
        }
        if(ZombieKillCount >= 500000)
        {
            AlsaVo.User.PostLevelAchievement(4);
        }
        if(ZombieKillCount >= 1000000)
        {
            AlsaVo.User.PostLevelAchievement(5);
        }

        var bestStageIndex = ScoreCalculator.Instance.BestStageIndex;
        if (bestStageIndex >= 1)
        {
            AlsaVo.User.PostLevelAchievement(6);
        }
        if (bestStageIndex >= 4)
        {
            AlsaVo.User.PostLevelAchievement(7);
        }
        if (bestStageIndex >= 7)
        {
            AlsaVo.User.PostLevelAchievement(8);
        }
        if (bestStageIndex >= 9)
        {
            AlsaVo.User.PostLevelAchievement(9);
        }
    }
}
