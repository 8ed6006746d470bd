/*
 * Info row showing the zombie kill count of the passed player data, or of the loaded player when
 * null, formatted by StringNumber.ToStringInt.
 */
using UnityEngine;

public class ZombieKillCountInfo : InfoList
{
    protected override string GetValueString(PlayerSaveData playerData = null)
    {
        if (playerData == null)
        {
            playerData = PlayerDataSaveManager.Instance.PlayerData;
        }
        return StringNumber.ToStringInt(playerData.ZombieKillCount);
    }
}
