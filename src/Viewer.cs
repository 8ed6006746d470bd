/*
 * Fills an item detail panel in one of three modes: preview (view index 2), lobby upgrade (0) and
 * shop purchase (1). Each mode method sets the promotion button flag and syncs the simulated
 * tank's promotion level unless a focused level is passed. It then fills the rank icon, attribute
 * rows, texts, ticket view and promotion control. btnObjs[0] holds the usable buy or upgrade
 * button and btnObjs[1] the disabled one captioned by UnableBtnText; upgrade and buy prices count
 * up through IeCoinUpdate from lastCoinValue.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Viewer : MonoBehaviour
{
    public Text titleViewer;
    public Text levelViewer;
    public Text proLvViewer;
    public Text ticketViewer;
    public Text ticketPriceViewer;
    public Image[] ticketImgs;

    [Space]
    public AttributeViewer[] attributeViewer;

    [Space]
    public Text btnTitleText;
    public Text btnExpectedValueText;
    public Text btnPriceText;
    public Text itemDetailText;
    public Text UnableBtnText;
    public Image goodsImg;
    public Sprite[] goodsSprites;
    public Image btnBackImg;

    public Image imageRankIcon;

    public GameObject[] btnObjs;
    public PromotionLevelControl promotionLevelControl;
    const string popupKey = "popup";

    /// <summary>
    /// Records which mode last filled the panel: 0 lobby, 1 shop, 2 preview.
    /// </summary>
    public int currentOpendViewIndex = 0;

    /// <summary>
    /// Maps an upgrade type index from 0 to 7 to its localized label under the popup key; any other
    /// index gives an empty string.
    /// </summary>
    string GetUpgradeType(int index)
    {
        switch (index)
        {
            case 0:
                return AlsaVo.Language.Instance.Get(popupKey, "atk");
            case 1:
                return AlsaVo.Language.Instance.Get(popupKey, "duration");
            case 2:
                return AlsaVo.Language.Instance.Get(popupKey, "shootSpeed");
            case 3:
                return AlsaVo.Language.Instance.Get(popupKey, "hp");

            case 4:
                return AlsaVo.Language.Instance.Get(popupKey, "speed");

            case 5:
                return AlsaVo.Language.Instance.Get(popupKey, "heal");

            case 6:
                return AlsaVo.Language.Instance.Get(popupKey, "coinPlus");

            case 7:
                return AlsaVo.Language.Instance.Get(popupKey, "knockbackForce");
        }

        return string.Empty;
    }

    /// <summary>
    /// Last price animated by IeCoinUpdate. The lobby and shop modes share it, so the next count
    /// starts from whichever price was shown last.
    /// </summary>
    double lastCoinValue = 0;
    double lastDiaValue = 0;

    public void UpdateViewerForPreview(DataWeaponItem itemData, Color mainColor, int focusedLevel = -1)
    {
        PopUpManager.Instance.IsProBtnOn = false;

        currentOpendViewIndex = 2;

        // The default -1 means no level is focused, so the simulation is reset to the item's real
        // promotion level; any other value keeps the level the caller set.
        if (focusedLevel == -1)
        {
            SimultaionTank.Instance.PromotionLevel = itemData.CurrentPromotionLevel;
        }
        UpdateRankIcon(itemData);

        UpdateAttributeViewer(itemData, mainColor);

        // Preview always shows the disabled button with the preview caption and runs no price
        // animation.
        btnObjs[0].SetActive(false);
        btnObjs[1].SetActive(true);

        titleViewer.text = itemData.itemName;
        itemDetailText.text = itemData.itemInfoString;
        btnExpectedValueText.text = string.Format(ConstValue.maxlevelFormat, StringNumber.ToStringInt(itemData.itemMaxLevel, false));
        UnableBtnText.text = ConstValue.previewString;

        levelViewer.text = string.Format(ConstValue.maxlevelFormat, itemData.itemMaxLevel);
        UpdateTicketView(itemData);

        promotionLevelControl.InitUI(SimultaionTank.Instance.PromotionLevel, itemData.CurrentPromotionLevel);
    }

    public void UpdateViewerForWeaponBtnInLobby(DataWeaponItem itemData, Color mainColor, int focusedLevel = -1)
    {
        // The promotion button shows only below promotion level 2 and after at least four plays;
        // for example, level 1 with 5 plays turns it on.
        PopUpManager.Instance.IsProBtnOn = itemData.CurrentPromotionLevel < 2
                                            && PlayerDataSaveManager.Instance.PlayerData.playCount >= 4;

        currentOpendViewIndex = 0;
        if (focusedLevel == -1)
        {
            SimultaionTank.Instance.PromotionLevel = itemData.CurrentPromotionLevel;
        }
        UpdateRankIcon(itemData);

        Color btnTextColor = Color.white;

        bool isPriceOk = itemData.CanUpgrade();
        bool isMaxLevel = itemData.IsMaxLevel;

        UpdateAttributeViewer(itemData, mainColor);

        titleViewer.text = itemData.itemName;
        itemDetailText.text = itemData.itemInfoString;

        btnTitleText.text = ConstValue.upgradeStr;
        goodsImg.sprite = goodsSprites[0];
        levelViewer.text = string.Format(ConstValue.levelFormat, itemData.itemLevel, itemData.itemMaxLevel);

        promotionLevelControl.InitUI(SimultaionTank.Instance.PromotionLevel, itemData.CurrentPromotionLevel);

        UpdateTicketView(itemData);

        if (isMaxLevel)
        {
            btnExpectedValueText.text = string.Format(ConstValue.maxlevelFormat, StringNumber.ToStringInt(itemData.itemMaxLevel, false));
            btnObjs[0].SetActive(false);
            btnObjs[1].SetActive(true);

            UnableBtnText.text = ConstValue.maxLevelString;
        }
        else
        {
            // Shows the upgrade's gain as next-level power minus current power; for example, 120 -
            // 100 shows 20.
            btnExpectedValueText.text = string.Format(ConstValue.upgradeInfoFormat, GetUpgradeType(itemData.upgradeType), StringNumber.ToStringInt(itemData.GetNextLevelPower() - itemData.GetCurrentPower(), false));
            btnObjs[0].SetActive(true);
            btnObjs[1].SetActive(false);

            // Stops a still-running price count so two coroutines don't both write btnPriceText.
            // lastCoinValue is updated after the start, so the count runs from the old price to
            // the new one.
            StopAllCoroutines();
            StartCoroutine(IeCoinUpdate(lastCoinValue, itemData.needCoinForUpgrade));
            lastCoinValue = itemData.needCoinForUpgrade;
        }
        btnTextColor = ColorSetting.GetBuyAbleTextColor(isPriceOk);
        btnPriceText.color = btnTextColor;
    }

    public void UpdateViewerForShop(DataWeaponItem itemData, Color mainColor, int focusedLevel = -1)
    {
        PopUpManager.Instance.IsProBtnOn = false;
        currentOpendViewIndex = 1;
        if (focusedLevel == -1)
        {
            SimultaionTank.Instance.PromotionLevel = itemData.CurrentPromotionLevel;
        }
        UpdateRankIcon(itemData);

        Color btnTextColor = Color.white;

        // Diamond pricing applies to diamond items and to items paid with diamonds plus lottery;
        // it picks both the currency sprite and the cost.
        bool isDia = itemData.buyType == BuyType.Dia || itemData.IsPayWithDiaAndLottery;
        double currentNeedCost;
        // Stays false when sold out, so the price text gets the not-affordable colour.
        bool isPriceOk = false;

        bool isSoldOut = itemData.IsSoldOut;

        UpdateAttributeViewer(itemData, mainColor);

        titleViewer.text = itemData.itemName;
        itemDetailText.text = itemData.itemInfoString;

        btnTitleText.text = ConstValue.buyStr;

        levelViewer.text = string.Format(ConstValue.maxlevelFormat, itemData.itemMaxLevel);

        // Counts leave out lottery obtains. With 3 obtained, 1 of them from lottery, out of 10
        // with 2 lottery, the text shows 2 and 8.
        btnExpectedValueText.text = string.Format(ConstValue.obtainInfoFormat, itemData.currentObtainCount - itemData.currentFromLotteryCount, itemData.maxObtainCount - itemData.lotteryCount);

        promotionLevelControl.InitUI(SimultaionTank.Instance.PromotionLevel, itemData.CurrentPromotionLevel);

        UpdateTicketView(itemData);

        if (isSoldOut)
        {
            btnObjs[0].SetActive(false);
            btnObjs[1].SetActive(true);

            UnableBtnText.text = ConstValue.soldOutString;
        }
        else
        {
            if (isDia)
            {
                goodsImg.sprite = goodsSprites[1];
                currentNeedCost = itemData.needDiaForBuy;
            }
            else
            {
                goodsImg.sprite = goodsSprites[0];
                currentNeedCost = itemData.needCoinForBuy;
            }

            isPriceOk = itemData.CanBuy();
            btnObjs[0].SetActive(true);
            btnObjs[1].SetActive(false);

            StopAllCoroutines();
            StartCoroutine(IeCoinUpdate(lastCoinValue, currentNeedCost));
            lastCoinValue = currentNeedCost;
        }
        btnTextColor = ColorSetting.GetBuyAbleTextColor(isPriceOk);
        btnPriceText.color = btnTextColor;
    }

    /// <summary>
    /// Hides every attribute row, then fills rows by upgrade type. Power types show power and shot
    /// delay, and the hp type shows HP, speed and the hidden items' damage. Other types leave all
    /// rows hidden.
    /// </summary>
    void UpdateAttributeViewer(DataWeaponItem itemData, Color titleColor)
    {
        UpdateRankIcon(itemData);

        InitViewer();
        if (itemData.upgradeType == (int)UpgradeType.dmg || itemData.upgradeType == (int)UpgradeType.heal || itemData.upgradeType == (int)UpgradeType.fever || itemData.upgradeType == (int)UpgradeType.KnockBackForce)
        {
            double currentValue = itemData.GetCurrentPower();
            // Bars are scaled to the max-level power, and next is clamped so it never passes the
            // max. For example, current 50, next 60 and max 200 give fills of 0.25 and 0.3.
            double maxValue = itemData.GetPowerByLevel(itemData.itemMaxLevel);
            double nextValue = itemData.GetPowerByLevel(itemData.itemLevel + 1);
            nextValue = System.Math.Min(nextValue, maxValue);

            float currentDelay = itemData.shootDelay;
            float maxDelay = 15;

            if (currentValue > 0)
            {
                attributeViewer[0].gameObject.SetActive(true);
                // Fever values show as a whole-number percent; other types use the shortened
                // number format.
                attributeViewer[0].UpdateViewer(GetUpgradeType(itemData.upgradeType), itemData.upgradeType == (int)UpgradeType.fever ? string.Format("{0}%", currentValue.ToString("N0")) : StringNumber.ToStringInt(currentValue, true), titleColor, (float)(currentValue / maxValue), (float)(nextValue / maxValue));

            }
            else
            {
                attributeViewer[0].gameObject.SetActive(false);
            }

            // Delay is drawn against a fixed scale of 15 with both fills equal, so no next-level
            // preview shows; a delay of 3 fills 0.2. The row is labelled with the bulletSpeed
            // type's text.
            if (currentDelay > 0)
            {
                attributeViewer[1].gameObject.SetActive(true);
                attributeViewer[1].UpdateViewer(GetUpgradeType((int)UpgradeType.bulletSpeed), string.Format(ConstValue.delayFormat, currentDelay.ToString("F1")), titleColor, (float)(currentDelay / maxDelay), (float)(currentDelay / maxDelay));
            }
        }
        else if (itemData.upgradeType == (int)UpgradeType.hp)
        {
            // The hp type is read as a tank item, and its HP comes from the tank data.
            DataTankAsItem tankAsData = itemData as DataTankAsItem;
            double currentValue = tankAsData.GetTankHp();
            double maxValue = tankAsData.GetTankHpByLevel(tankAsData.itemMaxLevel);
            double nextValue = tankAsData.GetTankHpByLevel(itemData.itemLevel + 1);
            nextValue = System.Math.Min(nextValue, maxValue);

            float currentSpeed = tankAsData.tankSpeed;
            // Speed uses a fixed scale of 3.5 with no preview; for example, 1.75 fills half.
            float maxSpeed = 3.5f;

            attributeViewer[0].gameObject.SetActive(true);
            attributeViewer[0].UpdateViewer(GetUpgradeType((int)UpgradeType.hp), StringNumber.ToStringInt(currentValue, true), titleColor, (float)(currentValue / maxValue), (float)(nextValue / maxValue));
            attributeViewer[1].gameObject.SetActive(true);
            attributeViewer[1].UpdateViewer(GetUpgradeType((int)UpgradeType.speed), string.Format(ConstValue.speedFormat, currentSpeed.ToString("F1")), titleColor, (float)(currentSpeed / maxSpeed), (float)(currentSpeed / maxSpeed));

            // With hidden items, row 2 shows the sum of their current power. Its max equals that
            // total, so the bar is drawn full.
            if (tankAsData.hiddenItems.Length > 0)
            {
                double totalDmg = 0;

                for (int i = 0; i < tankAsData.hiddenItems.Length; i++)
                {
                    totalDmg += tankAsData.hiddenItems[i].GetCurrentPower();
                }
                double max = totalDmg;

                attributeViewer[2].gameObject.SetActive(true);
                attributeViewer[2].UpdateViewer(GetUpgradeType((int)UpgradeType.dmg), totalDmg.ToString("N0"), titleColor, (float)(totalDmg / max), (float)(totalDmg / max));
            }
        }
    }

    /// <summary>
    /// Shows the item's promotion ticket count and sets each active ticket image to the first
    /// sprite of the ticket whose promotion type matches the item type. When the price text is
    /// active, it shows the ticket cost, white if CanPromotion is true and red otherwise.
    /// </summary>
    private void UpdateTicketView(DataWeaponItem dataItem)
    {
        ticketViewer.text = dataItem.ObtainPromotionTicket.ToString("N0");
        var tickets = PlayerDataSaveManager.Instance.dataPromotionTickets;

        var targetTicket = tickets.Find((ticket) => ticket.promotionType.Equals(dataItem.itemType));
        var targetTicketImg = targetTicket.ItemSprites[0];

        for (int i = 0; i < ticketImgs.Length; i++)
        {
            if (ticketImgs[i].gameObject.activeInHierarchy)
                ticketImgs[i].sprite = targetTicketImg;
        }

        if(ticketPriceViewer.gameObject.activeInHierarchy)
        {
            ticketPriceViewer.text = dataItem.needTicketForPromotion.ToString("N0");
            ticketPriceViewer.color = dataItem.CanPromotion() ? Color.white : Color.red;
        }
    }

    private void UpdateRankIcon(DataWeaponItem itemData)
    {
        imageRankIcon.sprite = ColorSetting.GetRankSprite(itemData.grade);
    }

    /// <summary>
    /// Hides all attribute rows so rows from a previously shown item don't remain.
    /// </summary>
    void InitViewer()
    {
        for (int i = 0; i < attributeViewer.Length; i++)
        {
            attributeViewer[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts btnPriceText from currentValue toward goalValue over 0.5 s of frame time, then writes
    /// the goal value exactly.
    /// </summary>
    IEnumerator IeCoinUpdate(double currentValue, double goalValue)
    {
        float nowTime = 0;
        float maxTime = 0.5f;

        int dividedCntForCurrent = 0;
        // ToFloat returns a float plus a divided count. Each frame's value is split again, so it
        // shows with its own count; the final text uses the goal's.
        float floatCurrentValue = StringNumber.ToFloat(currentValue, out dividedCntForCurrent);

        int dividedCntForGoal = 0;
        float floatGoalValue = StringNumber.ToFloat(goalValue, out dividedCntForGoal);

        while (nowTime < maxTime)
        {
            // Each frame closes a growing share of the remaining gap; at 0.25 s, half of whatever
            // gap remains is closed. The factor stays below 1 inside the loop, which is why the
            // goal text is set after it.
            currentValue += (goalValue - currentValue) * Mathf.Clamp01(nowTime / maxTime);
            floatCurrentValue = StringNumber.ToFloat(currentValue, out dividedCntForCurrent);
            btnPriceText.text = StringNumber.StringNumberFormat(floatCurrentValue, dividedCntForCurrent, true);
            // Time advances after the text is shown, so the first frame uses a factor of 0 and
            // shows the start value.
            nowTime += Time.deltaTime;
            yield return null;
        }

        btnPriceText.text = StringNumber.StringNumberFormat(floatGoalValue, dividedCntForGoal, true);
    }
}
