using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class DronSlot : TankSlot {

#if UNITY_EDITOR
	void OnValidate() {
		this.slotType = ItemType.Drone;
	}
#endif
}
