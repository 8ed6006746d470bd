/*
 * Drives the badge on a main-menu button. A count is computed for each button type from the game's
 * managers, and UpdateAlertUI shows the badge when that count is above zero, with either the
 * number or a fixed mark.
 */
using UnityEngine;
using UnityEngine.UI;

public enum EMainBtnType
{
    NONE,
    SHOP,
    TRASH,
    RANK,
    SETTING,
    AUTOSET,
    RULLET,
    BATTLE,
    PLANET,
    LOTTERY,
    LEADER,
    ACHIEVEMENTS,
    ETC
}

public class BtnInMain : MonoBehaviour
{
    public EMainBtnType btnType;

    public Image btnImg;
    public Text btnNameText;
    public Text alertText;
    public GameObject btnAlertObj;

    public Button btn;


    //참조 알림이 필요 없고 표시 숫자가 필요 없을 경우
    public bool IsNeedAlert = true;
    public bool IsAlertNumber = true;
    private const string alertString = "!";

    /// <summary>
    /// Roulette, lottery and planet give only 0 or 1. Shop and rank give counts from their
    /// managers, and every other type gives 0.
    /// </summary>
    public int CurrentAlertAmount
    {
        get
        {
            switch (btnType)
            {
                case EMainBtnType.SHOP:
                    return ShopManager.Instance.GetPayAbleItemAmount(ItemType.All);
                case EMainBtnType.RULLET:
                    if (!SlotMachineManager.Instance.IsAvailabeTimeToTurnOn()) return 0;
                    return 1;
                case EMainBtnType.LOTTERY:
                    if (TankManager.Instance.Dia < ConstValue.LotteryPrice) return 0;
                    return 1;
                case EMainBtnType.PLANET:
                    // Gives 1 while the current planet index is below the best area index, e.g.
                    // current 2 and best 5.
                    if (TankManager.Instance.CurrentPlanetIndex >= TankManager.Instance.BestAreaIndex) return 0;
                    return 1;
                case EMainBtnType.RANK:
                    return RankGroupManager.Instance.GetCountOfItemAbleToGet;
            }

            return 0;
        }
    }

    public void UpdateAlertUI()
    {
        if (!IsNeedAlert) return;

        btnAlertObj.SetActive(CurrentAlertAmount > 0);
        // The property is read again here, so the count is computed twice per update.
        alertText.text = IsAlertNumber ? CurrentAlertAmount.ToString() : alertString;
    }
}
