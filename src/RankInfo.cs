/*
 * Info row showing the rank reached by a player's best score, falling back to the loaded player
 * when no data is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankInfo : InfoList
{
    protected override string GetValueString(PlayerSaveData playerData = null) 
    {
        if (playerData == null)
        {
            playerData = PlayerDataSaveManager.Instance.PlayerData;
        }
        return RankGroupManager.Instance.GetRankDataByBestScore(playerData.BestScore).rankName;
    }

    /// <summary>
    /// Besides the rank name, passes the current title text and the rank's sprite to the base
    /// class's Iint.
    /// </summary>
    public override void UpdateValue(PlayerSaveData playerData = null)
    {
        if (playerData == null)
		{
            playerData = PlayerDataSaveManager.Instance.PlayerData;
		}

        RankData rankData = RankGroupManager.Instance.GetRankDataByBestScore(playerData.BestScore);
        Iint(titleText.text, rankData.rankName, rankData.Sprite);
    }
}
