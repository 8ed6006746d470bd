/*
 * Plain component holding a slot index and the EquipableItem assigned to it.
 */
using UnityEngine;

public class HiddenSlot : MonoBehaviour
{

    public int index;
    public EquipableItem hiddenItems;

}
