/*
 * Renders a price or a reward. SetView picks the currency icon and checks affordability against
 * TankManager's coin or dia, then writes the amount and the buy or reward title.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodsView : MonoBehaviour
{
    [SerializeField] private Image goodsImg;
    [SerializeField] private Text goodsAmount;
    [SerializeField] private Text titleText;

    public Sprite[] goodsSprites;

    public void SetView(double price, BuyType type, bool isReward)
    {
        bool isBuyAble = false;
        bool isImgNeeded = true;
        switch (type)
        {
            case BuyType.Coin:
                isBuyAble = TankManager.Instance.Coin >= price;
                goodsImg.sprite = goodsSprites[0];
                break;
            case BuyType.Dia:
                isBuyAble = TankManager.Instance.Dia >= price;
                goodsImg.sprite = goodsSprites[1];
                break;
            // Cash always counts as affordable and hides the icon. Ads uses the third sprite, so
            // goodsSprites needs at least three entries.
            case BuyType.Cash:
                isBuyAble = true;
                isImgNeeded = false;
                break;
            case BuyType.Ads:
                isBuyAble = true;
                goodsImg.sprite = goodsSprites[2];
                break;
            default:
                break;
        }

        goodsImg.gameObject.SetActive(isImgNeeded);
        goodsAmount.text = price.ToString("N0");
        // Reward views keep white text; otherwise the text color follows affordability. Other
        // BuyType values keep the previous sprite and count as unaffordable.
        goodsAmount.color = isReward ? Color.white : ColorSetting.GetBuyAbleTextColor(isBuyAble);
        titleText.text = isReward ? ConstValue.rewardStr : ConstValue.buyStr;
    }

    public void SetText(string msg)
    {
        titleText.text = msg;
    }
}
