/*
 * Singleton for the rank panel. It owns the rank tiers and answers rank lookups by score or by
 * index. It refreshes one RankList row per tier after the save data loads, and again whenever a
 * quest reward update event arrives. Opening the panel is refused while the tutorial panel is on,
 * and the canvas enabled flag decides whether the panel is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.UI;

public class RankGroupManager : MonoBehaviour
{
    private static RankGroupManager instance;
    public static RankGroupManager Instance { get { return instance; } }

    [SerializeField] Canvas rootCanvas;
    public InfoListGroup infoListGroup;
    public RankDataGroup rankDataGroup;
    public List<RankList> rankLists;

	private void Awake()
	{
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }
    IEnumerator Start()
    {
        // RankList posts this event after each claim, so every row is refreshed together.
        EventManager.Instance.AddListener(ConstValue.EventQuestRewardUpdate, new EventData(gameObject, (Component arg0) =>
        {
            UpdateRankDatas();
        }));
        yield return new WaitUntil(()=> { return PlayerDataSaveManager.Instance.IsLoadAll; });
        UpdateRankDatas();
    }

    /// <summary>
    /// Copies the claim flags by tier index. Missing entries become false, and the first tier is
    /// always marked claimed, so it never counts as claimable.
    /// </summary>
    public void SetPlayerGetRewardData(List<bool> IsPlayerAlreadyGetReward)
    {
        List<RankData> rankDatas = rankDataGroup.rankDatas;
        for (int i = 0; i < rankDatas.Count; i++)
        {
            rankDatas[i].IsPlayerGetReward = (IsPlayerAlreadyGetReward.Count <= i) ? false : IsPlayerAlreadyGetReward[i];
            if (i == 0)
            {
                rankDatas[i].IsPlayerGetReward = true;
            }
        }
    }
    public void UpdateRankDatas()
    {
        List<RankData> rankDatas = rankDataGroup.rankDatas;
        for (int i = 0; i < rankLists.Count; i++)
        {
            if (i >= rankDatas.Count)//해당 팩 없을 때
            {
                rankLists[i].gameObject.SetActive(false);
            }
            else
            {
                // Each row gets the tier before it for its fill bar. The first row gets its own
                // tier, so with a positive needScore its bar reads 0 until that score is reached
                // and 1 afterwards.
                rankLists[i].UpdateRankListWithData(rankDatas[i], rankDatas[i > 0 ? i - 1 : 0]);
            }
        }
    }

    public void OnClickBackBtn()
    {
        SetActiveRankPanel(false);
    }

    /// <summary>
    /// Closing is always allowed. Only opening checks the tutorial, and opening also refreshes the
    /// info list.
    /// </summary>
    public void SetActiveRankPanel(bool isActive)
    {
        if (isActive)
        {
            if(TutorialManager.Instance.IsTutoPanelOn)
            {
                return;
            }
        }
        rootCanvas.enabled = isActive;
        if (isActive)
        {
            infoListGroup.UpdateUI();
        }
    }

    public bool IsRankPanelOn { get { return rootCanvas.enabled; } }

    public RankData GetRankDataByIndex(int index)
    {
        if (rankDataGroup.rankDatas.Count <= index || index<0)
        {
            return null;
        }
        return rankDataGroup.rankDatas[index];
    }

    public RankData GetRankDataForBestScore()
    {
        return GetRankDataByBestScore(ScoreCalculator.Instance.BestScore);
    }

    /// <summary>
    /// Same ascending scan as RankDataGroup.GetFitRankByScore, but with a double score. Returns
    /// null when the list is empty or the score is below the first tier.
    /// </summary>
    public RankData GetRankDataByBestScore(double bestScore)
    {
        List<RankData> rankDatas = rankDataGroup.rankDatas;
        RankData rank=null;
        for (int i = 0; i < rankDatas.Count; i++)
        {
            if (rankDatas[i].needScore > bestScore)
            {
                break;
            }
            rank = rankDatas[i];
        }
        return rank;
    }

    public float GetFillAmountByGoalIndex(int index)
    {
        // Clamped, so a goal out of range reads the bar of the first or last row as it is
        // currently drawn.
        index = Mathf.Clamp(index, 0, rankLists.Count - 1);
        return rankLists[index].GetFillAmountView();
    }

    /// <summary>
    /// Joins the hash of each tier's needScore; for an int the hash is the value itself, so needs
    /// 0, 100 and 500 give "0100500".
    /// </summary>
    public string GetRewardDataGroupHash()
    {
        List<RankData> rankDatas = rankDataGroup.rankDatas;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < rankDatas.Count; i++)
        {
            sb.Append(rankDatas[i].needScore.GetHashCode());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Counts the tiers whose reward can be claimed right now.
    /// </summary>
    public int	GetCountOfItemAbleToGet
	{
		get
		{
            int rank_count = 0;
            List<RankData> rankDatas = rankDataGroup.rankDatas;
            for (int i = 0; i < rankDatas.Count; i++)
            {
                rank_count += (rankDatas[i].IsAbleToGet) ? 1 : 0;
            }
            return rank_count;
        }
	}
}
