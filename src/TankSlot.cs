/*
 * An equipment slot on a tank that accepts dragged items of its own ItemType. During a drag it
 * lights its guide sprite and enables its guide collider, and a DraggingItem entering or leaving
 * its trigger equips or unequips that item's data. Equipping gets a shown EquipableItem from
 * EquipableItemManager, links item and slot both ways and, outside ranking mode, writes the item
 * index into the player's slot data and posts an equip event. pastEquipedItem holds an item pushed
 * out by a drag, so exit can put it back, and drag end clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class TankSlot : MonoBehaviour
{
    [SerializeField] protected ItemType slotType;
    public ItemType SlotType { get { return slotType; } }

    [Space]
    public EquipableItem item;
    [HideInInspector] public EquipableItem currentItem;

    public DataWeaponItem equipedItemData;

    [SerializeField] protected SpriteRenderer sr;
    [SerializeField] protected SpriteRenderer guideSr;
    [SerializeField] protected Collider2D guideCol;

    public int sortingOrder;
    public int index;

    /// <summary>
    /// This is set when a DraggingItem that started from this slot enters it again, so that exit
    /// can tell this slot's own item is being dragged away.
    /// </summary>
    protected DraggingItem currentDraggingItemFromMe = null;
    private bool isDragging = false;

    private void OnValidate()
    {
        if (sr == null)
            sr = GetComponent<SpriteRenderer>();
        if (guideSr == null)
            guideSr = transform.GetChild(0).GetComponent<SpriteRenderer>();
        if (guideCol == null)
            guideCol = guideSr.GetComponent<Collider2D>();
    }

    protected virtual void Start()
    {
        // Only drags of the same item type light the guide; others dim this slot's item, as
        // EventListenDragItemOn shows.
        EventManager.Instance.AddListener(ConstValue.EventDragableItemOn, new EventData(gameObject, poster => { EventListenDragItemOn(poster); isDragging = true; }));
        EventManager.Instance.AddListener(ConstValue.EventDragableItemOff, new EventData(gameObject, poster =>
        {
            DraggingItem dragItem = poster.GetComponent<DraggingItem>();

            // A lit guide drops to 0.35, so a matching slot stays visible but dim, while a hidden
            // guide stays hidden.
            if (GetGuideSrAlpha() > 0f)
                SetGuideSrAlpa(0.35f);
            if (item != null) item.SetSrAlpa(1f);
        }));
        EventManager.Instance.AddListener(ConstValue.EventMainDragEnd, new EventData(gameObject, poster =>
        {
            isDragging = false;
            // The drag is over, so a displaced item can no longer be restored.
            pastEquipedItem = null;
            SetGuideSrAlpa(0f);
            if (item != null) {
                item.SetSrAlpa();
                item.SetSrSortingLayerId();
            }
                
            // The collider goes off 0.2 s later rather than at once; a new matching drag within
            // that time cancels the switch-off in EventListenDragItemOn.
            FunctionInSecond(() => { SetColliderOnOff(false); }, 0.2f);
        }));
        SetGuideSrAlpa(0f);
        if (item != null)
            item.SetSrAlpa();

        // The format puts the sibling index before the type: a slot of type X that is child 2 is
        // named TankSlot2_X.
        name = string.Format(tankSlotNameFormat, tankSlotName, slotType, transform.GetSiblingIndex());
    }

    private void OnMouseDown()
    {
        if (item != null) item.UnequipItemProcess();
    }

    private void EventListenDragItemOn(Component poster)
    {
        if (poster == null) return;

        // The poster must carry a DraggingItem with item data; only a null poster is guarded
        // against.
        if (poster.GetComponent<DraggingItem>().GetItemData().itemType.Equals(slotType))
        {
            SetGuideSrAlpa(1f);
            // Cancel any pending collider switch-off from the previous drag end so the new drag
            // keeps its drop target.
            if(delayFunctionCor != null)
                StopCoroutine(delayFunctionCor);

            SetColliderOnOff(true);
        }
        else
        {
            if (item != null) item.SetSrAlpa(0.35f);
        }
    }
    Coroutine delayFunctionCor = null;
    /// <summary>
    /// Each slot keeps at most one pending delayed callback, because a new request cancels the one
    /// still waiting.
    /// </summary>
    private void FunctionInSecond(UnityAction callback, float delay)
    {
        if(delayFunctionCor != null)
            StopCoroutine(delayFunctionCor);

        delayFunctionCor = StartCoroutine(IeFunctionInSecond(callback, delay));
    }
    IEnumerator IeFunctionInSecond(UnityAction callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback();
        // The handle is cleared so a later cancel does not try to stop a coroutine that has
        // already finished.
        delayFunctionCor = null;
    }
    private void SetGuideSrAlpa(float alpa = 0f)
    {
        // The guide is always white; only its alpha varies between 0, 0.35 and 1.
        Color dstColor = Color.white;
        dstColor.a = alpa;
        guideSr.color = dstColor;
    }
    private float GetGuideSrAlpha()
    {
        return guideSr.color.a;
    }
    private void SetColliderOnOff(bool isOn)
    {
        guideCol.enabled = isOn;
    }

    const string tankSlotNameFormat = "{0}{2}_{1}";
    const string tankSlotName = "TankSlot";
    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        // Slots take and release items only while no game is running.
        if (TankManager.Instance.isOnGame) return;

        DraggingItem draggingItem = collision.GetComponent<DraggingItem>();

        if (draggingItem == null) return;
        // An item already sitting in some slot is ignored when it passes over another.
        if (draggingItem.IsAlreadyInSlot) return;

        // Coming back over its own source slot does not equip again; the slot only remembers the
        // drag.
        if (draggingItem.draggedFrom == this)
        {
            currentDraggingItemFromMe = draggingItem;
            return;
        }

        DataWeaponItem itemData = draggingItem.GetItemData();
        
        if (itemData == null) return;

        if (!itemData.itemType.Equals(slotType)) return;

        // The existing item is pushed out and kept in pastEquipedItem, so OnTriggerExit2D can
        // equip it again if the dragged item leaves before drag end.
        if (equipedItemData != null)
        {
            pastEquipedItem = equipedItemData;
            UnEquipItem();
        }

        // The dragged item is marked equipped and bound to this slot before the slot equips the
        // data.
        draggingItem.EquipItem();
        draggingItem.SetCurrentSlot(this);

        EquipItem(itemData);
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (TankManager.Instance.isOnGame) return;

        DraggingItem draggingItem = other.GetComponent<DraggingItem>();

        if (draggingItem == null) return;

        DataWeaponItem itemData = draggingItem.GetItemData();

        if (itemData == null) return;

        if (!itemData.itemType.Equals(slotType)) return;

        // When this slot's own item is dragged out and its data is linked to slots that do not
        // include this one, the drag is only detached from this slot and nothing is unequipped.
        if (currentDraggingItemFromMe != null)
        {
            List<TankSlot> itemDataLinkedSlots = draggingItem.GetItemData().GetCurrentLinkedSlot();
            if (itemDataLinkedSlots != null && !itemDataLinkedSlots.Contains(this))
            {
                currentDraggingItemFromMe.draggedFrom = null;
                return;
            }
        }

        // An item equipped in another slot only passed over this one, which keeps its own item.
        if (draggingItem.IsAlreadyInSlot && draggingItem.currentSlot != this) return;

        // The dragged item goes back, the slot empties, and then any item the drag displaced is
        // equipped again with its sorting layer reset.
        draggingItem.GetBackItem();
        UnEquipItem();

        if (pastEquipedItem != null)
        {
            EquipItem(pastEquipedItem);
            item.SetSrSortingLayerId();
        }
    }

    public DataWeaponItem pastEquipedItem = null;

    public float linkedItemRotationDir = 1f;
    public float linkedRotaionAngleAmount = 360f;
    public virtual void EquipItem(DataWeaponItem itemData, bool isSave = false)
    {
        equipedItemData = itemData;

        item = EquipableItemManager.Instance.GetEquipableItem(itemData);

        // The guide keeps its lit or hidden state: a guide dimmed to 0.35 goes back to full, and a
        // hidden guide stays hidden.
        if(GetGuideSrAlpha() > 0f)
            SetGuideSrAlpa(1f);

        item.SetSrAlpa(1f);

        // Lift the item's sorting layer during a drag; the drag end resets it with
        // SetSrSortingLayerId().
        if (isDragging)
            item.SetSrSortingLayerId(908802359);

        item.GetItemData().AddLinkedSlot(this);
        currentItem = item;
        currentItem.SetLinkedSlot(this);

        item.InitSortingOrder();

        transform.SetAsLastSibling();

        AudioManager.Instance.PlaySfxByIndex(15);

        // Player data and events change only when there is no RankingManager instance; otherwise
        // equipping changes only what is shown.
        if (!RankingManager.Instance)
        {
            // The save entry is chosen by the tank in use and this slot's index.
            itemData.LinkedPlayerData.slotDatas[TankManager.Instance.currentUsedTankIndex].weaponIndex[index] = itemData.itemIndex;

            EventManager.Instance.EventPost(ConstValue.EventItemEquip, this);
            if (isSave)
            {
                PlayerDataSaveManager.Instance.Save(false, true);
            }
        }
    }
    
    public virtual void UnEquipItem(bool isSave = false)
    {
        // An empty slot returns nothing, writes no data and posts no event.
        if (item == null) return;

        item.GetItemData().RemoveLinkedSlot(this);

        // The item is unparented before Push so the pooled object stops following this slot's
        // transform.
        item.transform.SetParent(null);
        item.Push();
        item = null;

        equipedItemData = null;
        sr.sprite = null;

        if(!RankingManager.Instance)
        {
            // An emptied slot stores -1 in the save data.
            PlayerDataSaveManager.Instance.PlayerData.slotDatas[TankManager.Instance.currentUsedTankIndex].weaponIndex[index] = -1;
            EventManager.Instance.EventPost(ConstValue.EventItemUnequip, this);

            // During a drag, the emptied slot lights up again and re-enables its drop target so an
            // item can be dropped back in.
            if (isDragging)
            {
                SetColliderOnOff(true);
                SetGuideSrAlpa(1f);
            }

            if (isSave)
            {
                PlayerDataSaveManager.Instance.Save(false, true);
            }
        }
    }
}
