/*
 * Pool type for EquipableItem objects, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;


public class EquipableItemPool : GenericObjectPool<EquipableItem>
{
}
