/*
 * A singleton that builds and keeps the inventory list of weapon buttons. After the save has
 * loaded, it creates a button for each owned item, sorts them and posts a coin-changed event. On
 * every tab click, it shows only the buttons matching the tab's filter. Items gained later are
 * added through CreateWeaponBtnAndSort, which also switches to the item's tab. Sort keeps the list
 * order and the on-screen sibling order tied together.
 */
namespace PelranoScripts.UI
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class WeaponBtnManager : MonoBehaviour
    {
        #region singleton
        private static WeaponBtnManager instance;
        public static WeaponBtnManager Instance { get { return instance; } }
        #endregion

        [SerializeField] private WeaponBtn prefab;
        [SerializeField] private Transform contentsRoot;
        [SerializeField] private List<WeaponBtn> weaponBtns=new List<WeaponBtn>();
        public List<WeaponBtn> WeaponBtns { get { return weaponBtns; } }
        private DataWeaponItem[] dataItems;
        private void Awake()
        {
            // A second instance destroys its own game object at once, leaving the first one as
            // Instance.
            if (instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                instance = this;
            }
        }

        private System.Collections.IEnumerator Start()
        {
            yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

            CreateWeaponBtns();
            EventManager.Instance.EventPost(ConstValue.EventCoinChanged, this);
            EventManager.Instance.AddListener(ConstValue.EventTabClick,
                new EventData(gameObject, (poster) => {
                    NewTabBtn tab = poster.GetComponent<NewTabBtn>();
                    for (int i = 0; i < weaponBtns.Count; i++)
                    {
                        // Each button's visibility follows the filterType of the clicked tab.
                        weaponBtns[i].SetActiveByType(tab.filterType);
                    }
                }));
        }
        public void DoPromotionTuto()
        {
            StartCoroutine(IeDoPromotionTuto());
        }
        private IEnumerator IeDoPromotionTuto()
        {
            // Waits for the lottery panel to close. It then clears alerts, shows the All tab and
            // selects the tank item with index 0 to open its popup, and plays tutorial step 8 if
            // that is the saved index. A button for that tank must exist, or Find returns null and
            // the call throws.
            yield return new WaitUntil(() => LotteryManager.Instance.IsLotteryPanelOn.Equals(false));
            AlertManager.Instance.MakeSureOtehrAlertOff();
            TabManager.Instance.SelectTabByEquipType(ItemType.All);
            WeaponBtns.Find(obj => obj.itemData.itemType.Equals(ItemType.Tank) && obj.itemData.itemIndex.Equals(0)).OnClickRectBtn();
            TutorialManager.Instance.CheckTutoIndex(8);
        }

        public DataWeaponItem GetDataWeaponItemAmongRestOfItems(ItemType type)
        {
            DataWeaponItem amongRestOf = null;
            // Scans from the end of the list and returns the first match found from that end that
            // is equipable right now, or null if none is.
            for (int i = weaponBtns.Count - 1; i >= 0; i--)
            {
                DataWeaponItem data = weaponBtns[i].itemData;
                if (data.itemType.Equals(type))
                {
                    if (data.IsEquipalbeRightNow)
                    {
                        amongRestOf = data;
                        break;
                    }
                }
            }
            return amongRestOf;
        }

        private void CreateWeaponBtns()
        {
            dataItems = PlayerDataSaveManager.Instance.allWeaponDatas;
            for (int i = 0; i < dataItems.Length; i++)
            {
                // Only items the player has get a button.
                if (dataItems[i].isHave)
                {
                    CreateWeaponBtn(dataItems[i]);
                }
            }
            Sort();
        }
        public void CreateWeaponBtn(DataWeaponItem data)
        {
            // Duplicates are detected by item-data equality, so calling this twice for the same
            // item creates one button.
            if (IsHaveThisBtn(data))
            {
                return;
            }
            WeaponBtn btn = Instantiate(prefab, contentsRoot);
            btn.InitItemBtn(data);
            weaponBtns.Add(btn);
        }
        public void CreateWeaponBtnAndSort(DataWeaponItem data)
        {
            CreateWeaponBtn(data);
            Sort();
            // Switching to the item's tab makes the new button visible once sorting is done.
            TabManager.Instance.SelectTabByEquipType(data.itemType);
        }
        private bool IsHaveThisBtn(DataWeaponItem data)
        {
            for (int i = 0; i < weaponBtns.Count; i++)
            {
                if (weaponBtns[i].itemData.Equals(data))
                {
                    return true;
                }
            }
            return false;
        }

        public void Sort()
        {
            // After sorting, each button in turn is moved to first sibling, so the screen shows
            // the list in reverse. A list of A, B, C appears on screen as C, B, A.
            weaponBtns.Sort(Compare);
            for (int i = 0; i < weaponBtns.Count; i++)
            {
                weaponBtns[i].transform.SetAsFirstSibling();
            }
        }

        public int Compare(WeaponBtn x, WeaponBtn y)
        {
            return x.Compare(y);
        }

        public void UpdateAllWeabtns()
        {
            for (int i = 0; i < weaponBtns.Count; i++)
            {
                weaponBtns[i].UpdateObtainUI();
            }
        }

        public void UpdateContent(DataWeaponItem data)
        {
            for (int i = 0; i < weaponBtns.Count; i++)
            {
                // Refreshes every button whose data equals the given item. CreateWeaponBtn skips
                // duplicates, so this normally matches one button.
                if (weaponBtns[i].itemData.Equals(data))
                {
                    weaponBtns[i].UpdateContent();
                }
            }
        }
    }
}
