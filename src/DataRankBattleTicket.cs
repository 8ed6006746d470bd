/*
 * Ticket item whose count lives in the player's save data, not on the asset. Use spends tickets
 * only when enough are held. Add grants addGoodValue up to the ticket cap. Both refresh the ticket
 * view when the coin view and tank managers both exist.
 */
using System;
using UnityEngine;

[Serializable, CreateAssetMenu(menuName = "Data/RankBattleTicket")]
public class DataRankBattleTicket : DataItem
{
	public int GetTicketAmount => GetSaveData().ObtainCount;

	public bool Use(int needAmount)
	{
		bool usable = false;

		var savedData = GetSaveData();
    // With too few tickets the count stays unchanged and false is returned, e.g. 2 held and 3
    // needed.
    if (savedData.ObtainCount >= needAmount)
    {
		  savedData.ObtainCount -= needAmount;
      usable = true;
    }
		// This refresh runs whether or not tickets were spent.
		if (CoinViewManager.Instance && TankManager.Instance)
		{
			CoinViewManager.Instance.UpdateEventTicketView(0);
		}
		return usable;
	}

	public void Add()
	{
		var savedData = GetSaveData();
		// Keeps the count within 0..ticketMaxValue, e.g. 8 held, add 5, cap 10 gives 10.
		savedData.ObtainCount = Mathf.Clamp(savedData.ObtainCount + addGoodValue, 0, ConstValue.ticketMaxValue);
		if (CoinViewManager.Instance && TankManager.Instance)
		{
			AlsaVo.GoodsEffectManager.Instance.StartEffect(TankManager.Instance.GoodsEffectPos, (int)AlsaVo.TGoodsType.G_TICKET, addGoodValue);
			CoinViewManager.Instance.UpdateEventTicketView(1);
		}
	}

	SaveTicketData GetSaveData()
	{
		return PlayerDataSaveManager.Instance.PlayerData.rankBattleTicketData;
	}
}
