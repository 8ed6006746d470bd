/*
 * Refreshes every row of a group from one player data object. A null argument is resolved to the
 * saved player data once, so all rows read the same data.
 */
using UnityEngine;

public class InfoListGroup : MonoBehaviour
{
    [SerializeField] private InfoList[] infoLists;

    public void UpdateUI(PlayerSaveData playerSaveData = null)
    {
        if (playerSaveData == null)
        {
            playerSaveData = PlayerDataSaveManager.Instance.PlayerData;
        }
        for (int i = 0; i < infoLists.Length; i++)
        {
            infoLists[i].UpdateValue(playerSaveData);
        }
    }
}
