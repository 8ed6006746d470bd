using UnityEngine;

/// <summary>
/// Creates one row per ranker under rankListRoot and fills the player's own row.
/// </summary>
public class RankListGroup : MonoBehaviour
{
    [SerializeField]
    private RankingView rankListPrefab;
    [SerializeField]
    private Transform rankListRoot;
    [SerializeField]
    private RankingView myRankList;

    public void Init(int myOrder, PlayerSaveData[] playerSaveDatas)
    {
        for (int i = 0; i < playerSaveDatas.Length; ++i)
        {
            var playerData = playerSaveDatas[i];
            // Rows are added on every call and never removed, so calling Init twice duplicates the
            // list.
            RankingView rankView = Instantiate<RankingView>(rankListPrefab, rankListRoot);
            rankView.Init(i + 1, playerData);
            // The loop-local copy makes each handler open its own ranker.
            rankView.OnEnter += () => OnClickOpenProfile(playerData);
        }
        myRankList.Init(myOrder, PlayerDataSaveManager.Instance.PlayerData);
        myRankList.OnEnter += () => OnClickOpenProfile(PlayerDataSaveManager.Instance.PlayerData);
    }

    public void OnClickOpenProfile(PlayerSaveData playerSaveData)
    {
        // The slots and items read the current ranker (-1: the player's own data), so it is set
        // first. The profile panel is shown before its data is set.
        RankingManager.Instance.currentRankIndex = System.Array.IndexOf(RankingManager.Instance.GetRankingDatas(), playerSaveData);
        RankingViewManager.Instance.GoTo(1);
        RankingViewManager.Instance.InitProfile(playerSaveData);
    }
}
