/*
 * Holds a group of tank slots and hidden slots and hands them out by index, returning null for an
 * index past the end. In the editor, OnValidate fills an empty slot list from the child TankSlot
 * components. InitSpriteIfNeed pushes an index and a starting frame to every SpriteByIndex flagged
 * for setting on init.
 */
namespace PelranoScripts.Tank
{
    using System.Collections.Generic;
    using UnityEngine;

    public class TankSlotGroup : MonoBehaviour
    {
        public List<TankSlot> tankSlots;
        public HiddenSlot[] hiddenSlots;
        public SpriteByIndex[] SpriteByIndexs;

        private void OnValidate()
        {
            // Runs only when the list is empty, so a list ordered by hand in the inspector is
            // kept. Otherwise the child order decides each slot's index.
            if (tankSlots.Count == 0)
            {
                var lists = GetComponentsInChildren<TankSlot>();
                for (int i = 0; i < lists.Length; i++)
                {
                    tankSlots.Add(lists[i]);
                }
            }
        }

        public void InitSpriteIfNeed(int index, int initFrame = 0)
        {
            if (SpriteByIndexs == null)
            {
                return;
            }
            for (int i = 0; i < SpriteByIndexs.Length; i++)
            {
                if (SpriteByIndexs[i].isNeedSetSpriteWhenInit)
                {
                    SpriteByIndexs[i].SetIndex(index);
                    SpriteByIndexs[i].SetSpriteByFrame(initFrame);
                }
            }
        }

        public TankSlot GetTankSlotByIndex(int index)
        {
            // Only the upper bound is checked, so callers must pass a non-negative index.
            if (index >= tankSlots.Count)
            {
                return null;
            }
            return tankSlots[index];
        }
        public int CountOfTankSlot { get { return tankSlots.Count; } }
        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
        public HiddenSlot GetHiddenSlotByIndex(int index)
        {
            if (index >= hiddenSlots.Length)
            {
                return null;
            }
            return hiddenSlots[index];
        }
        public HiddenSlot[] GetAllHiddenSlots()
        {
            return hiddenSlots;
        }
        /// <summary>
        /// A null array reports zero slots rather than throwing.
        /// </summary>
        public int CountOfHiddenSlot { get { if (hiddenSlots == null) { return 0; } return hiddenSlots.Length; } }

    }
}
