/*
 * Supplies the best-score text for an info list, read from the save manager's player data when
 * none is passed.
 */
using UnityEngine;

public class BestScoreInfo : InfoList
{
    protected override string GetValueString(PlayerSaveData playerData = null)
    {
        if(playerData == null) playerData = PlayerDataSaveManager.Instance.PlayerData;

        return StringNumber.ToStringInt(playerData.BestScore, true);
    }
}
