/*
 * First ranking panel. Once RankingManager has finished building its list and one more frame has
 * passed, it fills the rank list and shows the player's nickname as the title.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using AlsaVo;

public class RankingViewFirstPanel : RankViewPanel
{
    [SerializeField]
    private PrevRankerInfoGroup prevRankerPanel;
    [SerializeField]
    private RankListGroup rankingListPanel;

    string[] prevRankNames;
    IEnumerator Start()
    {
        yield return new WaitUntil(() => RankingManager.Instance.IsLoadAll);

        yield return null;
        Init();
    }

    public override void Init()
    {
        // 101 is passed as the player's own order, which RankingView displays as a dash because it
        // is over 100.
        rankingListPanel.Init(101, RankingManager.Instance.GetRankingDatas());
        RankingViewManager.Instance.SetTitleName(PlayerDataSaveManager.Instance.PlayerData.nickName);
    }
}
