/*
 * Shows a single pooled sprite that follows the pointer while a weapon item is dragged, and
 * announces the drag through the event manager. StartDrag ends any drag already running, claims
 * the static current slot, fills the label and sprites, and starts a coroutine that moves the
 * object every frame. Releasing the left mouse button or opening a popup ends that loop. EndDrag
 * then posts the end events, clears the data and returns the object to its pool, so every finished
 * drag goes back to the pool. EquipItem and GetBackItem only switch visuals and flags while the
 * drag continues.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DraggingItem : MonoBehaviour , IPoolableObj
{
    /// <summary>
    /// Only one drag is tracked at a time; StartDrag ends the previous one before storing itself
    /// here.
    /// </summary>
    public static DraggingItem CurrentDraingItem;
    /// <summary>
    /// World-space offset added to the pointer position, so the item appears 0.2 units above the
    /// touch point.
    /// </summary>
    Vector2 fingerOffset = new Vector2(0,0.2f);

    [SerializeField] Text infoText;
    [SerializeField] DataWeaponItem itemData;
    [SerializeField] SpriteRenderer[] itemSrs;
    /// <summary>
    /// Set by StartDrag and cleared in Update on mouse-up; the follow coroutine checks it every
    /// frame.
    /// </summary>
    bool isDragging = false;
    public bool IsAlreadyInSlot;

    public Component draggedFrom;

    public TankSlot currentSlot;
    DragItemPool pool;
    public void SetItemData(DataWeaponItem data)
    {
        itemData = data;
    }

    void InitItem(DataWeaponItem data)
    {
        SetItemData(data);
        infoText.gameObject.SetActive(true);
        infoText.text = data.itemName;
        currentSlot = null;
        for (int i=0;i< itemSrs.Length; i++)
        {
            // Renderers past the sprite count are hidden: with three renderers and two sprites,
            // index 2 is turned off.
            itemSrs[i].gameObject.SetActive(i < itemData.ItemSprites.Length);
            if(i < itemData.ItemSprites.Length)
            {
                itemSrs[i].sprite = itemData.ItemSprites[i];
            }
        }
    }

    public void StartDrag(DataWeaponItem data,
        Component dragFrom)
    {
        // Ending the old drag first returns it to its pool and posts its end events before this
        // drag's start event.
        if (CurrentDraingItem != null)
        {
            CurrentDraingItem.EndDrag();
        }
        CurrentDraingItem = this;
        EventManager.Instance.EventPost(ConstValue.EventMainDragStart, this);
        isDragging = true;
        IsAlreadyInSlot = false;
        draggedFrom = dragFrom;

        InitItem(data);

        // Stops any leftover follow coroutine so that only one loop moves this object.
        StopAllCoroutines();
        StartCoroutine(IeStartDrag());
        EventManager.Instance.EventPost(ConstValue.EventDragableItemOn, this);
    }
    private void Update()
    {
        // A left-button release anywhere ends the drag at the coroutine's next check.
        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }
    }
    IEnumerator IeStartDrag()
    {
        // An open popup also stops the following and ends the drag.
        while (isDragging && PopUpManager.Instance.IsPopupOn() == false)
        {
            // Z is set to 0 so the item stays on the 2D plane, whatever the camera's depth.
            var pos = CameraController.Instance.targetCamera.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(pos.x + fingerOffset.x, pos.y + fingerOffset.y, 0);
            yield return null;
        }
        EndDrag();
    }
    public void EndDrag()
    {

        // Cleared before the events are posted, so listeners already see no current drag.
        CurrentDraingItem = null;
        EventManager.Instance.EventPost(ConstValue.EventMainDragEnd, this);
        EventManager.Instance.EventPost(ConstValue.EventDragableItemOff, this);
        EventManager.Instance.EventPost(ConstValue.EventDragableItemDestoryedForSure, this);
        StopAllCoroutines();
        itemData = null;
        draggedFrom = null;
        Push();
    }

    public DataWeaponItem GetItemData()
    {
        return itemData;
    }
    public void SetCurrentSlot(TankSlot currentSlot)
    {
        this.currentSlot = currentSlot;
    }

    public void EquipItem()
    {
        // The slot's current item is unequipped only when it holds the same data as this drag and
        // that data is not the slot's previously equipped item.
        if(currentSlot !=null && currentSlot.item!=null && currentSlot.item.GetItemData().Equals(itemData) && currentSlot.pastEquipedItem != itemData)
        {
            //장착하고 있던 아이템 장착을 해제
            currentSlot.UnEquipItem(false);
        }
            // Hides the label and sprites so the slot shows the item instead of the drag icon,
            // while the drag itself keeps running.
            infoText.gameObject.SetActive(false);
        EventManager.Instance.EventPost(ConstValue.EventDragableItemOff, this);
        IsAlreadyInSlot = true;
        for (int i = 0; i < itemSrs.Length; i++)
        {
            itemSrs[i].sprite = null;
        }
    }
    public void GetBackItem()
    {
        // After mouse-up the drag is over and its data may already be cleared, so nothing is
        // restored.
        if (isDragging == false)
            return;

        infoText.gameObject.SetActive(true);
        EventManager.Instance.EventPost(ConstValue.EventDragableItemOn, this);
        IsAlreadyInSlot = false;
        for (int i = 0; i < itemData.ItemSprites.Length; i++)
        {
            itemSrs[i].sprite = itemData.ItemSprites[i];
        }
    }

    public void SetPool(Component pool)
    {
        // A component of any other type leaves pool null.
        this.pool = pool as DragItemPool;
    }

    public void Push(float delay = 0)
    {
        pool.Push(this);
    }
}
