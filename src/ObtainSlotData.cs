/*
 * Serializable reference to a tank weapon slot. Player data comes from the current ranker when a
 * ranking manager exists, otherwise from the local save.
 * slotDatas[tankIndex].weaponIndex[slotIndex] then gives the mounted weapon index.
 */
using System;
using AlsaVo;
using UnityEngine;

[Serializable]
public class ObtainSlotData
{
	public int tankIndex;
	public int slotIndex;
	public ItemType slotType;

	public PlayerSaveData linkPlayerData
	{
		get
		{
			if (RankingManager.Instance)
			{
				return RankingManager.Instance.GetCurrentRankerData();
			}

			return PlayerDataSaveManager.Instance.PlayerData;
		}
	}
	public int mountingWeaponIndex
	{
		get
		{
			return linkPlayerData.slotDatas[tankIndex].weaponIndex[slotIndex];
		}
	}
	public DataWeaponItem itemData
	{
		get
		{
          // -1 marks an empty slot and yields null. Weapon data comes from the local save manager
          // even when the ranker's data is used.
          if (mountingWeaponIndex == -1) return null;
          return PlayerDataSaveManager.Instance.GetWeapon(slotType, mountingWeaponIndex);
        }
	}
	public override string ToString()
	{
		return string.Format("Tank Index : {0}, Slot Index : {1}, mountingIndex : {2}, itemData : {3}", tankIndex, slotIndex, mountingWeaponIndex, itemData);
	}
}
