/*
 * One row of the rank panel. UpdateRankListWithData stores a tier and the tier before it, then
 * UpdateUI draws the goal score, rank icon, progress fill, claimed mark and reward. Claiming marks
 * the tier as taken, runs the reward, redraws the row and posts the quest reward event, so the
 * manager refreshes every row.
 */
using AlsaVo;
using UnityEngine;
using UnityEngine.UI;

public class RankList : MonoBehaviour
{
    [SerializeField] ImageGroupInSlot rewardImgGroup;
    [SerializeField] Image rewardGetBtnImg;
    [SerializeField] Image rewardSmallIcon;
    [SerializeField] Text rewardText;
    [SerializeField] Image fillImg;
    [SerializeField] Image rankIconImg;
    [SerializeField] Text goalText;
    [SerializeField] GameObject alreadyGetCheckObj;
    [SerializeField] Sprite[] goodsSprite;

    [HideInInspector] public RankData PrevRankListData;
    [HideInInspector] public RankData RankListData;
    public void UpdateRankListWithData(RankData rankData, RankData prevRankData)
    {
        RankListData = rankData;
        PrevRankListData = prevRankData;
        UpdateUI();
    }

    public void UpdateUI()
    {
        goalText.text = StringNumber.ToStringInt(RankListData.needScore);
        rankIconImg.sprite = RankListData.Sprite;
        // Progress compares the player's saved best score with this tier and the one before it.
        fillImg.fillAmount = (float)GetCurrentFillAmount(PlayerDataSaveManager.Instance.PlayerData.BestScore, RankListData.needScore, PrevRankListData.needScore);
        alreadyGetCheckObj.SetActive(RankListData.IsPlayerGetReward);
        // Runs after the claimed mark is set, so a reward type with nothing to give can hide that
        // mark again; the button image's enabled flag is set last.
        UpdateRewardUI();
        rewardGetBtnImg.enabled = !RankListData.IsPlayerGetReward;
    }

    public float GetFillAmountView()
    {
        return fillImg.fillAmount;
    }

    /// <summary>
    /// Returns 1 once the goal is reached. Otherwise it returns the score above the previous goal
    /// divided by this goal. Example: score 150, previous goal 100 and goal 200 give 50 / 200 =
    /// 0.25, and a score below the previous goal gives 0.
    /// </summary>
    public double GetCurrentFillAmount(double currentScore, double goalScore, double prevRankGoalScore)
    {
        double currentLearnScore=0;
        if (currentScore >= goalScore)
        {
            currentLearnScore = goalScore;
        }
        else
        {
            currentLearnScore = System.Math.Max(currentScore - prevRankGoalScore, 0);
        }
        return currentLearnScore / goalScore;
    }

    void UpdateRewardUI()
    {
        var item = RankListData.rewardItem;
        rewardImgGroup.UpdateUI(item);
        rewardGetBtnImg.color = ColorSetting.GetQuestRewardColor(RankListData.IsAbleToGet);
        switch (item.itemType)
        {
            case ItemType.Coin:
            case ItemType.Dia:
                rewardText.text = (StringNumber.ToStringInt(item.addGoodValue));
                rewardGetBtnImg.gameObject.SetActive(true);
                rewardSmallIcon.gameObject.SetActive(true);
                // goodsSprite needs at least two entries: index 0 for coins and index 1 for
                // diamonds.
                rewardSmallIcon.sprite = item.itemType.Equals(ItemType.Coin) ? goodsSprite[0] : goodsSprite[1];
                rewardText.gameObject.SetActive(true);
                break;
            case ItemType.None:
            case ItemType.None2:
                rewardGetBtnImg.gameObject.SetActive(false);
                alreadyGetCheckObj.SetActive(false);
                // A tier with no reward hides its claim button, its check mark and the fill bar's
                // parent.
                fillImg.transform.parent.gameObject.SetActive(false);
                break;
            default:
                rewardText.text = (item.itemName);
                rewardGetBtnImg.gameObject.SetActive(true);
                rewardSmallIcon.gameObject.SetActive(false);
                rewardText.gameObject.SetActive(true);
                break;
        }
    }

    public void OnClickGetReward()
    {
        if (!RankListData.IsAbleToGet)
        {
            return;
        }
        AudioManager.Instance.PlaySfxByIndex((int)SfxClipName.REWARD);
        // Setting the flag makes IsAbleToGet false, so repeated clicks stop at the guard above.
        RankListData.IsPlayerGetReward = true;
        RankListData.rewardItem.RewardProcess(true);
        UpdateUI();
        EventManager.Instance.EventPost(ConstValue.EventQuestRewardUpdate, this);
    }
}
