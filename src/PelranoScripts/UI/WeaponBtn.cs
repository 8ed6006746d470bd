/*
 * A button for one owned item in the inventory list. It shows the item's sprites, its rank icon
 * and how many copies are left to drag, and flags whether the item can be upgraded or dragged.
 * Start registers one shared refresh listener for the coin, equip, unequip, tab and tank-change
 * events. It also adds listeners that open the item popup when this button is selected, refresh
 * after a dragged item is destroyed, and recompute the drag overlay after a click-other event
 * posted by a weapon button. Clicking posts a select event rather than opening the popup directly.
 * UI counts are refreshed one frame later through a coroutine.
 */
namespace PelranoScripts.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using PelranoScripts.Tank;
    using UnityEngine;
    using UnityEngine.UI;

    public class WeaponBtn : MonoBehaviour
    {
        /// <summary>
        /// Start calls InitItemBtn again with this value, so it must be set before Start runs.
        /// WeaponBtnManager does this right after Instantiate.
        /// </summary>
        public DataWeaponItem itemData;
        public DraggableItemBtn btn;
        [SerializeField] private Image imageRankIcon;
        [SerializeField] private Button button;
        [SerializeField] private Text obtainCountText;
        [SerializeField] private List<Image> weaponImgs;
        [SerializeField] private GameObject upgradableIcon;
        [SerializeField] private GameObject wrapObj;
        [SerializeField] private GameObject popupRootObj;
        [SerializeField] private GameObject notAbleToDragObj;
        public RectTransform btnRtrs;

        private const string levelTextFormat = "Lv. {0}";
        private const string amountTextFormat0 = "Item : <color=yellow>{0}</color>\nEquip : <color=cyan>{1}</color>";
        private const string amountTextFormat1 = "Item : <color=yellow>{0}</color>";
        /// <summary>
        /// The getter also shows or hides the not-draggable overlay. An item is draggable while
        /// fewer copies are in use than are owned: 3 owned with 2 equipped is draggable, 3 owned
        /// with 3 equipped is not.
        /// </summary>
        public bool IsDraggable
        {
            get 
            {
                bool isDrable = itemData.UsingAmount < itemData.currentObtainCount; 
                notAbleToDragObj.SetActive(!isDrable);
                return isDrable;
            }
            set
            {
                // Only the overlay is toggled and no value is stored, so the next get recomputes
                // from the item data.
                notAbleToDragObj.SetActive(!value);
            }
        }
        public bool IsUpgradable
        {
            // Read back from the icon's hierarchy state, so it reads false while any parent is
            // inactive, even after being set to true.
            get { return upgradableIcon.activeInHierarchy; }
            set { upgradableIcon.SetActive(value); }
        }

        private void OnEnable()
        {
            // Skips the refresh while no item is assigned, as can happen on the enable that
            // follows Instantiate.
            if(itemData!= null)
            {
            UpdateContent();

            }
        }

        private void Start()
        {
            btnRtrs = GetComponent<RectTransform>();
            // This one EventData is registered for five events, and each of them refreshes the
            // counts and icons.
            EventData eventData = new EventData(gameObject, (poster) =>
            {
                UpdateObtainUI();
                return;
            });
            EventManager.Instance.AddListener(ConstValue.EventCoinChanged, eventData);
            EventManager.Instance.AddListener(ConstValue.EventItemEquip, eventData);
            EventManager.Instance.AddListener(ConstValue.EventItemUnequip, eventData);
            EventManager.Instance.AddListener(ConstValue.EventTabClick, eventData);
            EventManager.Instance.AddListener(ConstValue.EventChangedMountingTank, eventData);
            EventManager.Instance.AddListener(ConstValue.EventNewWeaponBtnSelect,
            new EventData(gameObject, (poster) =>
            {
                // Every button hears the select event, and only the button that posted it acts.
                if (poster.Equals(this))
                {
                    // If the popup already shows this button's item, selecting it again leaves the
                    // popup as it is.
                    if (PopUpManager.Instance.IsPopupOn())
                    {
                        DataItem dataItem = PopUpManager.Instance.GetNowPopupData();
                        if (dataItem != null)
                        {
                            if (dataItem.Equals(itemData))
                            {
                                return;
                            }
                        }
                    }
                    PopUpManager.Instance.ShowPopUpForWeaponBtn(this);
                }
                return;
            }));
            EventManager.Instance.AddListener(ConstValue.EventDragableItemDestoryedForSure, new EventData(gameObject, (poster) =>
            {
                DraggingItem draggingItem = poster.GetComponent<DraggingItem>();
                if (draggingItem == null)
                {
                    return;
                }
                // Only dragged items that have a draggedFrom source trigger a refresh.
                if (draggingItem.draggedFrom == null)
                {
                    return;
                }

                UpdateObtainUI();
                return;
            }));

            EventManager.Instance.AddListener(ConstValue.EventClickOther, new EventData(gameObject, (poster) =>
            {
                if (poster == null)
                {
                    return;
                }
                if (poster.GetComponent<WeaponBtn>() == null)
                {
                    return;
                }
                // Assigning the property to itself runs the getter, which recomputes draggability
                // and updates the overlay, and then the setter applies the same state again.
                IsDraggable = IsDraggable;
                return;
            }));
            button.onClick.AddListener(OnClickRectBtn);
            InitItemBtn(itemData);
        }

        public void OnClickRectBtn()
        {
            // While a tutorial panel is showing, clicks pass only during step 0.
            if (TutorialManager.Instance.IsTutoPanelOn)
            {
                if (TutorialManager.Instance.TutorialIndex != 0)
                {
                    return;
                }
            }
            EventManager.Instance.EventPost(ConstValue.EventNewWeaponBtnSelect, this);
        }
        public bool IsMaxLevel()
        {
            return itemData.itemLevel >= itemData.itemMaxLevel;
        }

        public void SetActivePopupRoot(bool isActive)
        {
            popupRootObj.SetActive(isActive);
        }
        public void SetActiveBtn(bool isActive)
        {
            wrapObj.SetActive(isActive);
        }
        public void SetActiveByType(ItemType type)
        {
            // The All type shows every button; any other type shows only buttons whose item has
            // that type.
            SetActiveBtn(type.Equals(ItemType.All) || type.Equals(itemData.itemType));
        }
        public void InitItemBtn(DataWeaponItem data)
        {
            itemData = data;
            btn.Init(data);
            InitBoundaryColor();
            UpdateContent();
        }
        private void InitBoundaryColor()
        {
            imageRankIcon.sprite = ColorSetting.GetRankSprite(itemData.grade);
        }

        public void UpdateContent()
        {
            for (int i = 0; i < weaponImgs.Count; i++)
            {
                // Images beyond the item's sprite count are hidden, every one of them.
                if (i >= itemData.ItemSprites.Length)
                {
                    weaponImgs[i].gameObject.SetActive(false);
                    continue;
                }
                weaponImgs[i].sprite = itemData.ItemSprites[i];
            }

            UpdateObtainUI();
        }

        public void UpdateObtainUI()
        {
            // Each call starts its own coroutine, and StartCoroutine needs the button to be
            // active.
            StartCoroutine(IeUpdateNextFrame());
        }
        private IEnumerator IeUpdateNextFrame()
        {
            yield return null;
            // The icon needs enough coins and a level below the maximum. For example, 500 coins
            // against a cost of 300 at level 4 of 5 shows the icon, while at level 5 of 5 it does
            // not.
            IsUpgradable = TankManager.Instance.Coin >= itemData.needCoinForUpgrade 
                && IsMaxLevel() == false;
            IsDraggable = IsDraggable;
            // Counts copies owned but not in use. A result of 0 or less shows an empty label
            // instead of a number.
            int leftitem = itemData.currentObtainCount - itemData.UsingAmount;
            if (leftitem > 0)
            {
                obtainCountText.text = leftitem.ToString();
                
            }
            else
            {
                obtainCountText.text = string.Empty;
            }
        }

        public int Compare(WeaponBtn target)
        {
            // Ordering comes from the item data's Compare, and WeaponBtnManager.Sort relies on it.
            return itemData.Compare(target.itemData);
        }
    }
}
