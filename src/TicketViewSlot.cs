/*
 * Shows the sprite and owned count of the promotion ticket for promotionType once the save manager
 * reports that all data is loaded. Both properties search the manager's lists on every access, so
 * UpdateImg and UpdateAmount always read the current data and can be called again after it
 * changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TicketViewSlot : MonoBehaviour
{
    [SerializeField] private ItemType promotionType = ItemType.Tank;

    [SerializeField] private Image ticketImg;
    [SerializeField] private Text ticektAmountText;

    private DataItem ticketData { get { return PlayerDataSaveManager.Instance.dataPromotionTickets.Find(ticket => ticket.promotionType.Equals(promotionType)); } }
    private SaveTicketData saveTicketData { get { return PlayerDataSaveManager.Instance.PlayerData.ticketDatas.Find(ticket => ticket.ticketType.Equals(promotionType)); } }

    IEnumerator Start()
    {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        UpdateImg();
        UpdateAmount();
    }

    public void UpdateImg()
    {
        ticketImg.sprite = ticketData.itemSprites[0];
    }

    const string amountForm = "x {0}";
    public void UpdateAmount()
    {
        // An ObtainCount of 3 shows as "x 3".
        ticektAmountText.text = string.Format(amountForm, saveTicketData.ObtainCount);
    }
}
