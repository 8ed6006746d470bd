/*
 * Pool type for DraggingItem objects, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;


public class DragItemPool : GenericObjectPool<DraggingItem>
{
}
