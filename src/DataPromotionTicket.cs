/*
 * Promotion ticket item whose stock is kept per promotionType in the player's ticketDatas list.
 * Add, Use and GetTicketAmount all look up the entry whose ticketType equals promotionType, so
 * such an entry must exist. Each change is then copied into the matching per-type kit field of the
 * player data.
 */
using UnityEngine;
using AlsaVo;

[System.Serializable]
[CreateAssetMenu(menuName = "Data/PromotionTicket")]
public class DataPromotionTicket : DataItem
{
    public ItemType promotionType;

    /// <summary>
    /// The sum is clamped to 0..ticketMaxValue, so a negative addGoodValue can't take the count
    /// below 0 and a large one stops at the cap.
    /// </summary>
    public void Add()
    {
        var savedData = GetSaveData();
        savedData.ObtainCount = Mathf.Clamp(savedData.ObtainCount + addGoodValue, 0, ConstValue.ticketMaxValue);
        SetToDBView(promotionType, savedData.ObtainCount);
    }

    public int GetTicketAmount
    {
        get {
            return
                PlayerDataSaveManager.Instance.PlayerData.ticketDatas.Find((SaveTicketData ticket) =>
                {
                    return ticket.ticketType.Equals(promotionType);
                }).ObtainCount;
        }
    }

    /// <summary>
    /// Spends only when enough is held: with 5 held, a need of 3 leaves 2 and returns true, while a
    /// need of 6 returns false and changes nothing.
    /// </summary>
    public bool Use(int needAmount)
    {
        var result = false;
        var savedData = GetSaveData();
        if (savedData.ObtainCount >= needAmount)
        {
            savedData.ObtainCount -= needAmount;
            SetToDBView(promotionType, savedData.ObtainCount);
            result = true;
        }
        return result;
    }

    private SaveTicketData GetSaveData()
    {
        return PlayerDataSaveManager.Instance.PlayerData.ticketDatas.Find((SaveTicketData ticket) => { return ticket.ticketType.Equals(promotionType); });
    }

    /// <summary>
    /// Only Tank, MainGun, SubGun and Drone have a matching field; for other types nothing is
    /// copied.
    /// </summary>
    private void SetToDBView(ItemType proType, int value)
    {
        switch (proType)
        {
            case ItemType.Tank: PlayerDataSaveManager.Instance.PlayerData.reinfoce_kit_tank = value; break;
            case ItemType.MainGun: PlayerDataSaveManager.Instance.PlayerData.reinfoce_kit_maingun = value; break;
            case ItemType.SubGun: PlayerDataSaveManager.Instance.PlayerData.reinfoce_kit_subgun = value; break;
            case ItemType.Drone: PlayerDataSaveManager.Instance.PlayerData.reinfoce_kit_drone = value; break;
        }
    }
}
