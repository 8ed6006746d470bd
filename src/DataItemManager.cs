using System;
using System.Collections.Generic;
using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
#endif

public class DataItemManager : MonoBehaviour
{
	private static DataItemManager instance;
	public static DataItemManager Instance => instance;

	public bool IsNeedToReInputData = true;
	public bool IsInputAlready;

	public string rootPath = "DataItem\\";

	public string[] searchFolderNamesInResources = { "Tank", "MainGun", "Sub1", "Dron"};

	public string[] treasureItemsFolderNames = { "Coin", "Cash" };

	public string[] rouletteItemsFolderNames = {"Roulette"};

	private string lastPath = "\\";

    // all Items ======================
	public List<DataWeaponItem> weaponItems = new List<DataWeaponItem>();
	public List<DataItem> treasureItems = new List<DataItem>();

    public List<DataItem> rouletteRewardItems = new List<DataItem>();
    // ================================




    public Dictionary<ItemType, List<DataWeaponItem>> weaponItemDic = new Dictionary<ItemType, List<DataWeaponItem>>();

	public Dictionary<ItemType, List<DataItem>> treasureItemDic = new Dictionary<ItemType, List<DataItem>>();
	public Dictionary<ItemType, List<DataItem>> rouletteItemDic = new Dictionary<ItemType, List<DataItem>>();

    #region // Init 

    private void Awake() {
		if (instance)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		instance = this;

			InitItemDic();
	}

	private void OnValidate () {
		if (IsNeedToReInputData && !IsInputAlready) {
				InitDataItems();
				IsInputAlready = true;
		}		
	}

	private void InitDataItems() {
		weaponItems.Clear();
		treasureItems.Clear();
		rouletteRewardItems.Clear();

		// load gunItems and tankItems and dronItems and subItems
		for (int i = 0; i < searchFolderNamesInResources.Length; i++) {
			DataWeaponItem[] gunItemsBuf = Resources.LoadAll<DataWeaponItem>(rootPath + searchFolderNamesInResources [i] + lastPath);
			foreach (DataWeaponItem item in gunItemsBuf) {
				weaponItems.Add(item);
			}
		}
		for (int i = 0; i < treasureItemsFolderNames.Length; i++) {
			DataItem[] treasuresFolder = Resources.LoadAll<DataItem>(rootPath + treasureItemsFolderNames [i] + lastPath);
			foreach (DataItem item in treasuresFolder) {
				treasureItems.Add(item);
			}
		}
		for (int i = 0; i < rouletteItemsFolderNames.Length; i++) {
			DataItem[] rouletteItems = Resources.LoadAll<DataItem>(rootPath + rouletteItemsFolderNames [i] + lastPath);
			foreach (DataItem item in rouletteItems) {
				rouletteRewardItems.Add(item);
			}
		}
	}

	private void InitItemDic() {
		// classifying by type
		for (int i = 0; i < weaponItems.Count; i++) {
			DataWeaponItem item = weaponItems[i];
			AddWeaponDataItemIntoDic(item);
		}
		for (int i = 0; i < treasureItems.Count; i++) {
			DataItem item = treasureItems[i];
			AddTreasureDataItemIntoDic(item);
		}
		for (int i = 0; i < rouletteRewardItems.Count; i++) {
			DataItem item = rouletteRewardItems[i];
			AddRouletteDataItemIntoDic(item);
		}
	}

	private void AddWeaponDataItemIntoDic(DataWeaponItem dataItem) {
		ItemType type = dataItem.itemType;
		if (!weaponItemDic.ContainsKey(type)) {
			weaponItemDic.Add(type, new List<DataWeaponItem>());
		}
		if (!weaponItemDic[type].Contains(dataItem)) {
			weaponItemDic[type].Add(dataItem);
		}
		return;
	}
	private void AddTreasureDataItemIntoDic(DataItem dataItem) {
		ItemType type = dataItem.itemType;
		if (!treasureItemDic.ContainsKey(type)) {
			treasureItemDic.Add(type, new List<DataItem>());
		}
		if (!treasureItemDic[type].Contains(dataItem)) {
			treasureItemDic[type].Add(dataItem);
		}
		return;
	}
	private void AddRouletteDataItemIntoDic(DataItem dataItem) {
		ItemType type = dataItem.itemType;
		if (!rouletteItemDic.ContainsKey(type)) {
			rouletteItemDic.Add(type, new List<DataItem>());
		}
		if (!rouletteItemDic[type].Contains(dataItem)) {
			rouletteItemDic[type].Add(dataItem);
		}
		return;
    }

    #endregion
}
