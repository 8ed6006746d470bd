/*
 * Drives one weapon entry in a scrolling list. It shows the item's sprites and its owned and
 * in-use marks, and turns a press into a drag of the single pooled drag object. A press first
 * checks that an unused copy is left. A coroutine then waits the given delay, starts the drag and
 * turns off the scroll view so the list stays still under the finger. Release ends the drag, and a
 * drag-end event turns scrolling back on. Equip and unequip events posted by tank slots set the
 * in-use mark when the slot's item matches this entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class DraggableItemBtn : MonoBehaviour
{
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] RectTransform rootContet;
    [SerializeField] Item item;
    [SerializeField] DataWeaponItem itemData;
    [SerializeField] Image[] itemImgs;

    [Space, SerializeField] GameObject highlitedObj;

    public WeaponBtn linkedBtn;

    GameObject usingMark;
    GameObject notBuyMark;
    GameObject unequipableMark;

    bool isUsing = false;
    bool isPassedDragDelay = false;
    bool isPointDown = false;
    bool isStillDrable = false;

    DraggingItem currentDragItem;

    /// <summary>
    /// The setter also shows or hides the in-use mark when one exists; the equip listeners and
    /// UpdateUsingUI all go through it.
    /// </summary>
    public bool IsUsing
    {
        get
        {
            return isUsing;
        }
        private set
        {
            isUsing = value;

            if(usingMark != null)
            {
                usingMark.SetActive(isUsing);
            }
        }
    }

    void Start()
    {
        // With no scroll view assigned, the nearest parent ScrollRect is used and its content
        // becomes the root; an assigned scroll view keeps the assigned root.
        if(scrollRect == null)
        {
            scrollRect = GetComponentInParent<ScrollRect>();
            rootContet = scrollRect.content;
        }

        if(item == null)
        {
            item = GetComponentInChildren<Item>();
        }
        EventManager.Instance.AddListener(ConstValue.EventItemEquip, new EventData(this.gameObject, (poster) => EventListenItemEquip(poster.GetComponent<TankSlot>().currentItem)));
        EventManager.Instance.AddListener(ConstValue.EventItemUnequip, new EventData(this.gameObject, (poster) =>
        {
            var slot = poster.GetComponent<TankSlot>();
            if (slot == null)
            {
                return;
            }
            EventListenItemUnEquip(slot.currentItem);
        }));

        // The scroll view disabled at drag start is enabled again when the drag ends.
        EventManager.Instance.AddListener(ConstValue.EventMainDragEnd, new EventData(this.gameObject, (arg0) => 
        {
            scrollRect.enabled = true;
        }));
    }

    /// <summary>
    /// Needs the item found, so when none is assigned in the Inspector, Start must have run first.
    /// The item must not report more sprites than there are images. With 4 images and 2 sprites,
    /// images 0 and 1 are shown and filled and images 2 and 3 are hidden.
    /// </summary>
    public void Init(DataWeaponItem data)
    {
        itemData = data;
        item.SetItemData(itemData);

        for(int i = 0; i < itemImgs.Length; i++)
        {
            itemImgs[i].gameObject.SetActive(i < item.GetCountOfSprites());
        }
        for(int i = 0; i < item.GetCountOfSprites(); i++)
        {
            itemImgs[i].sprite = item.GetItemSpriteByIndex(i);
        }
    }

    public void UpdateHaveMark()
    {
        bool isHave = itemData.isHave;

        if(notBuyMark != null)
        {
            notBuyMark.SetActive(!isHave);
        }
    }

    /// <summary>
    /// Tank-type items get the unequipable mark; every other type clears it.
    /// </summary>
    public void UnEquipableMark()
    {
        bool isTank = itemData.itemType.Equals(ItemType.Tank);
        if(unequipableMark != null)
        {
            unequipableMark.SetActive(isTank);
        }
    }

    public void OnPointDownForStartDragInSec(float delay = 0)
    {
		// The drag is refused when every obtained copy is already in use, for example 2 obtained
		// and 2 in use.
		if (itemData.UsingAmount >= itemData.currentObtainCount)
		{
			return;
		}

		isStillDrable = false;
        isPointDown = true;
        isPassedDragDelay = false;
        // The delay passed here, 0 by default, always overrides the coroutine's own default.
        StartCoroutine(IeStartDragAfterDelay(delay));
    }

    /// <summary>
    /// True only while the pooled drag object is active, so a drag ended elsewhere reads as not
    /// dragging even though the reference is kept.
    /// </summary>
    public bool IsDrag
    {
        get
        {
            if(currentDragItem == null)
            {
                return false;
            }

            return currentDragItem.gameObject.activeInHierarchy;
        }
    }

    IEnumerator IeStartDragAfterDelay(float delay = 0.1f)
    {
        yield return new WaitForSeconds(delay);

        EquipableItem equipItem;

        // Only equippable items start a drag; for any other item the press does nothing more after
        // the wait.
        if (GetItem(item, out equipItem))
        {
            currentDragItem = NewObjectPoolManager.Instance.dragItem;
            currentDragItem.StartDrag(itemData, this);
            scrollRect.enabled = false;
			bool isDeepPanel = false;
			Vector2 lerpPos = Vector2.zero;
			// Content pulled past either end is eased back: x above 0 returns to 0, and x below
			// minus the content width returns to minus that width.
			if (rootContet.anchoredPosition.x > 0)
				{
				isDeepPanel = true;
				lerpPos = Vector2.zero;
			}
			else if (rootContet.anchoredPosition.x < -rootContet.rect.width)
				{
				isDeepPanel = true;
				lerpPos = new Vector2(-rootContet.rect.width, 0);
			}

            if(isDeepPanel)
			{
				float nowTime = 0;
				float lertTime = 0.5f;

				// Each frame lerps from the current position by a growing fraction, so the motion
				// slows near the end; at 0.25 s into the 0.5 s run the fraction is 0.5.
				while (nowTime < lertTime)
				{
					rootContet.anchoredPosition = Vector2.Lerp(rootContet.anchoredPosition, lerpPos, nowTime / lertTime);
					nowTime += Time.deltaTime;
					yield return null;
				}

				// Snaps exactly onto the target, since the frame-based lerp can stop short of it.
				rootContet.anchoredPosition = lerpPos;
			}    
		}
    }

    public void OnPointUp()
    {
        if(IsDrag)
        {
            currentDragItem.EndDrag();
        }
    }

    bool GetItem(Item item, out EquipableItem equipItem)
    {
        if (item is EquipableItem)
        {
            equipItem = item as EquipableItem;
            return true;
        }
        else
        {
            equipItem = null;
            return false;
        }
    }

    /// <summary>
    /// Null items are ignored. A match needs both index and type, so equal indices of different
    /// item types don't mark this entry.
    /// </summary>
    void EventListenItemEquip(EquipableItem _item)
    {
        if(_item == null)
        {
            return;
        }

        DataWeaponItem targetDataItem = _item.GetItemData();

        if (targetDataItem.itemIndex.Equals(this.itemData.itemIndex) && targetDataItem.itemType.Equals(this.itemData.itemType))
        {
            IsUsing = true;
        }
    }

    void EventListenItemUnEquip(EquipableItem _item)
    {
        if (_item == null)
        {
            return;
        }

        DataWeaponItem targetDataItem = _item.GetItemData();

        if (targetDataItem.itemIndex.Equals(this.itemData.itemIndex) && targetDataItem.itemType.Equals(this.itemData.itemType))
        {
            IsUsing = false;
        }
    }

    public void UpdateUsingUI(bool isUsing)
    {
        IsUsing = isUsing;
    }
}
