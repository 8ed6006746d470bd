/*
 * Shows the player's rank panel: the rank for the best score, the best score itself, the nickname,
 * a reward preview and a progress gauge toward the next rank. Start registers one refresh listener
 * for the name-change and quest-reward events. It then waits until player data is loaded, plus
 * half a second of real time, before the first refresh. Each refresh fetches the previous, current
 * and next ranks from RankGroupManager by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankView : MonoBehaviour
{
    [SerializeField]
    private Image rankImg;

    [SerializeField]
    private Image rankBackImg;

    [SerializeField]
    private ImageGroupInSlot imageGroup;

    [SerializeField]
    private NickNamePanel nickNamePanel;

    [SerializeField]
    private Image gageBar;

    [SerializeField]
    private Text bestScoreText;

    public RankData prevRankData;
    public RankData currentRankData;
    public RankData nextRankData;

    /// <summary>
    /// Listeners are added before the wait, so events fired during loading also trigger UpdateUI.
    /// </summary>
    private IEnumerator Start()
    {


        // One listener refreshes the UI on both a nickname change and a rank data change.
        EventData eventData = new EventData(gameObject,
            (e) =>
            {
                UpdateUI();
            });
        EventManager.Instance.AddListener(ConstValue.EventNameChange, eventData);
        EventManager.Instance.AddListener(ConstValue.EventQuestRewardUpdate, eventData);

        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        // Real time is used, so a paused or scaled timeScale does not stretch this delay.
        yield return new WaitForSecondsRealtime(0.5f);

        UpdateUI();

    }

    public void UpdateUI()
    {
        currentRankData = RankGroupManager.Instance.GetRankDataForBestScore();
        prevRankData = RankGroupManager.Instance.GetRankDataByIndex(currentRankData.index - 1);
        nextRankData = RankGroupManager.Instance.GetRankDataByIndex(currentRankData.index + 1);

        bestScoreText.text = StringNumber.ToStringInt(ScoreCalculator.Instance.BestScore, true);

        UpdateCurrentRankImg();

        UpdateCurrentReward();

        nickNamePanel.SetNameWithMyData();

        // With no next rank the gauge stays full; otherwise RankGroupManager works out the
        // progress toward the next rank's index.
        if (nextRankData == null)
        {
            gageBar.fillAmount = 1f;
        }
        else
        {
            gageBar.fillAmount = RankGroupManager.Instance.GetFillAmountByGoalIndex(nextRankData.index);
        }
    }
    // 계급만 표시
    private void UpdateCurrentRankImg()
    {
        rankImg.sprite = currentRankData.Sprite;
    }
    // 현재의 계급 보상
    private void UpdateCurrentReward()
    {
        // Shows the next rank's reward when there is no previous rank or the current one is not
        // claimable, provided a next rank exists. Otherwise it shows the previous rank's reward if
        // that is claimable, else the current one's. Example: previous and current both claimable
        // shows the previous reward; previous not claimable and current claimable shows the
        // current one. The background colour follows whichever rank was chosen.
        DataItem rankReward = null;
        if ((prevRankData == null || !currentRankData.IsAbleToGet) && nextRankData != null)
        {
            rankReward = nextRankData.rewardItem;
            rankBackImg.color = ColorSetting.GetQuestFreeReward(nextRankData.IsAbleToGet);
        }
        else
        {
            if (prevRankData.IsAbleToGet)
            {
                rankReward = prevRankData.rewardItem;
                rankBackImg.color = ColorSetting.GetQuestFreeReward(prevRankData.IsAbleToGet);
            }
            else
            {
                rankReward = currentRankData.rewardItem;
                rankBackImg.color = ColorSetting.GetQuestFreeReward(currentRankData.IsAbleToGet);
            }
        }
        imageGroup.UpdateUI(rankReward);
    }

    public void OnClickRankPanel()
    {
        RankGroupManager.Instance.SetActiveRankPanel(true);
    }

}
