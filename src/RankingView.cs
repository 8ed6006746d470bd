/*
 * Row view for one ranked player. Each Set method updates one widget, skips it when its reference
 * is unassigned, and returns the view, so InitView can chain them. Init fills the row from a
 * PlayerSaveData, and OnClickRankList raises OnEnter for any subscriber.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AlsaVo;

public class RankingView : MonoBehaviour
{
    [SerializeField]
    private Text orderText;
    [SerializeField]
    private Image rankImg;
    [SerializeField]
    private NickNamePanel nickNamePanel;
    [SerializeField]
    private Text stageText;
    [SerializeField]
    private Image rankTankImg;

    private const string outOfMaxOrder = "-";
    private const string stageForm = "STAGE  {0}"; 
    private PlayerSaveData linkedPlayerData;

    public RankingView SetOrder(int order)
    {
        if (orderText != null)
        {
            // Orders above 100 show as a dash, so 101 is displayed as "-".
            orderText.text = (order <= 100) ? order.ToString() : outOfMaxOrder;
        }
        return this;
    }

    public RankingView SetRankImg(Sprite sprite)
    {
        if (rankImg != null)
        {
            rankImg.sprite = sprite;
        }
        return this;
    }

    public RankingView SetNickName(string nickName)
    {
        if (nickNamePanel != null)
        {
            nickNamePanel.SetName(nickName);
        }
        return this;
    }

    public RankingView SetBestStage(int bestStage)
    {
        if (stageText != null)
        {
            // N0 adds group separators with no decimals; for example, 1234 shows as STAGE  1,234
            // under a culture that uses commas.
            stageText.text = string.Format(stageForm, bestStage.ToString("N0"));
        }
        return this;
    }

    public RankingView InitView(int order , Sprite rankImg , string nickName, int bestStage, Sprite rankTankSprite = null)
    {
        return SetOrder(order).SetRankImg(rankImg).SetNickName(nickName).SetBestStage(bestStage).SetRankTankImg(rankTankSprite);
    }

    /// <summary>
    /// With no sprite the image is hidden by setting alpha to 0 rather than being disabled, and a
    /// later sprite restores alpha to 1.
    /// </summary>
    public RankingView SetRankTankImg(Sprite sprite = null)
    {
        if (rankTankImg == null) return this;

        if (sprite == null)
        {
            SetRankTankImgAlpha(0f);
        }
        else
        {
            rankTankImg.sprite = sprite;
            SetRankTankImgAlpha(1f);
        }
        return this;
    }

    private void SetRankTankImgAlpha(float alpha)
    {
        Color color = rankTankImg.color;
        color.a = alpha;
        rankTankImg.color = color;
    }



    public event UnityAction OnEnter;

    /// <summary>
    /// No tank sprite is passed here, so the tank image ends up hidden. Exceptions such as a failed
    /// rank lookup are logged only as a stack trace.
    /// </summary>
    public void Init(int order, PlayerSaveData playerData)
    {
        try
        {
            linkedPlayerData = playerData;
            InitView(order, RankGroupManager.Instance.GetRankDataByBestScore(playerData.BestScore).Sprite, playerData.nickName, playerData.BestStageIndex);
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
