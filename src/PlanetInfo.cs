/*
 * Shows the best planet index of the passed player data, or of the loaded player when null,
 * formatted with "N0" group separators.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetInfo : InfoList
{
    protected override string GetValueString(PlayerSaveData playerData = null)
    {
        if (playerData == null)
        {
            playerData = PlayerDataSaveManager.Instance.PlayerData;
        }
        return playerData.BestPlanetIndex.ToString("N0");
    }
}
