/*
 * Rank view panel showing one player's profile: a title with rank sprite and nickname, trophies,
 * the tank, best stage with rank, and the panel title.
 */
using AlsaVo;
using UnityEngine;
using UnityEngine.UI;

public class ProfileView : RankViewPanel
{
    [SerializeField]TitleProfile titleProfile;
    [SerializeField]TrophyListsGroup trophyListsGroup;
    [SerializeField] StageWithRankView stageWithRankView;
    TankViewer tankViewer;
    PlayerSaveData data;
    DataRanking rankingData;

    private void Awake()
	{
        tankViewer = FindObjectOfType<TankViewer>();
    }

    /// <summary>
    /// Must be called before Init, because Init reads both values without checking them.
    /// </summary>
    public void SetPlayerData(PlayerSaveData data, DataRanking dataRanking)
    {
        this.data = data;
        this.rankingData = dataRanking;
    }

    public override void Init()
    {
        titleProfile.UpdateUI(GetCurrentRankImg(), data.nickName);
        trophyListsGroup.InitGroup(rankingData);
        // Uses the TankViewer found in the scene during Awake.
        tankViewer.UpdateTank(data);
        stageWithRankView.SetStageWithRankView(rankingData.bestStage, rankingData.rank, false);
        RankingViewManager.Instance.SetTitleName(data.nickName);
    }

    public void StopCurrentTankAttack()
    {
        tankViewer.StopTankAttack();
    }

    /// <summary>
    /// The rank sprite comes from the rank reached by this profile's best score, not the local
    /// player's.
    /// </summary>
    Sprite GetCurrentRankImg()
    {
        return RankGroupManager.Instance.GetRankDataByBestScore(data.BestScore).Sprite;
    }
}
