/*
 * Handles a tank-type item dropped onto the tank body slot while the game is not running. The
 * trigger checks the dragged object's data and its type, equips it and stores it on TankManager as
 * the current tank. It then ends the drag, plays a sound and posts the tank-changed event, which
 * listeners such as the weapon buttons use to refresh.
 */
namespace PelranoScripts.Tank
{
    using PelranoScripts.UI;
    using UnityEngine;

    public class TankBodySlot : TankSlot
    {
        protected override void Start()
        {
            base.Start();
            // Assigned after base.Start runs, so this is the type the trigger compares incoming
            // items against.
            slotType = ItemType.Tank;
        }
        
        protected override void OnTriggerEnter2D(Collider2D collision)
        {
            if (TankManager.Instance.isOnGame)
            {
                return;
            }

            DraggingItem draggingItem = collision.GetComponent<DraggingItem>();

            if (draggingItem == null)
            {
                return;
            }

            DataWeaponItem item = draggingItem.GetItemData();

            if (item == null)
            {
                return;
            }

            if (!item.itemType.Equals(slotType))
            {
                return;
            }

            draggingItem.EquipItem();
            // The as-cast gives null if an item of tank type is not a DataTankAsItem.
            TankManager.Instance.TankData = item as DataTankAsItem;

            draggingItem.EndDrag();
            AudioManager.Instance.PlaySfxByIndex(15);
            EventManager.Instance.EventPost(ConstValue.EventChangedMountingTank, this);
        }
        /// <summary>
        /// Leaving the trigger does nothing here, replacing the base slot's exit handling.
        /// </summary>
        protected override void OnTriggerExit2D(Collider2D other)
        {
            
        }
    }
}
