/*
 * List row that shows a player's order, the rank sprite for their best score, the nickname and the
 * best stage through a RankingView, and raises OnEnter when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class RankingList : MonoBehaviour
{
    [SerializeField]
    private RankingView view;
    public event UnityAction OnEnter;

    PlayerSaveData linkedPlayerData;

    public void Init(int order, PlayerSaveData playerData)
    {
        // Any exception during setup, such as a failed rank lookup, is logged only as a stack
        // trace and leaves the row partly filled.
        try
        {
            linkedPlayerData = playerData;
            view.InitView(order, RankGroupManager.Instance.GetRankDataByBestScore(playerData.BestScore).Sprite, playerData.nickName, playerData.BestStageIndex);
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex.StackTrace);
        }
    }

    public void OnClickRankList()
    {
        if (OnEnter != null)
        {
            OnEnter();
        }
    }
}
