/*
 * Shows a player's tank from saved data. UpdateTank runs a coroutine that hides the previous
 * tank's slot group, waits one frame and finds the tank data for the player's current tank. It
 * then shows that tank's group, sprite and tires, and fills each slot from the tank's slot data
 * before starting the attacks of the equipped items. ShowTankAttack and StopTankAttack start or
 * stop those attacks in the current group and need UpdateTank to have set currentTankData first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelranoScripts.Tank;

public class TankViewer : MonoBehaviour
{
    [SerializeField] private int index = 0;

    [SerializeField] private SpriteRenderer tankSr;
    [SerializeField] private SpriteRenderer tankShadowSr;

    [SerializeField] private int usingTankIndex = 0;

    [SerializeField] private TankSlotGroup[] slotGroups;

    private PlayerSaveData currentPlayerData;
    private DataTankAsItem currentTankData;
    public PlayerSaveData CurrentPlayerData { get { return currentPlayerData; } }

    [SerializeField] private TireAnimationController tireAnimationController;


    public void UpdateTank(PlayerSaveData playerData)
    {
        StartCoroutine(IeUpdateTank(playerData));
    }

    IEnumerator IeUpdateTank(PlayerSaveData playerSaveData)
    {
        if (currentTankData != null)
        {
            slotGroups[currentTankData.linkedSlotGroupIndex].SetActive(false);
        }

        yield return null;

        currentPlayerData = playerSaveData;
        // This needs a tank data entry whose itemIndex equals the player's current used tank
        // index.
        currentTankData = PlayerDataSaveManager.Instance.tankAsItems.Find(obj => obj.itemIndex.Equals(currentPlayerData.currentUsedTankIndex));

        slotGroups[currentTankData.linkedSlotGroupIndex].SetActive(true);

        // Tank and shadow share the sprite for the promotion level of the tank shown.
        tankShadowSr.sprite = tankSr.sprite = currentTankData.GetItemSpriteByPromotionLevel(currentPlayerData.tankDatas[currentTankData.itemIndex].currentPromotionLevel)[0];
        tireAnimationController.SetCurrentTireByTankData(currentTankData);

        TankSlotGroup currentTankSlotGroup = ((slotGroups[currentTankData.linkedSlotGroupIndex]));

        foreach (ObtainSlotData slotData in currentTankData.slotDatas)
        {
            TankSlot slot = currentTankSlotGroup.GetTankSlotByIndex(slotData.slotIndex);
            // An empty slot shows empty: the previous profile's item goes back to its pool.
            if (slotData.itemData == null)
            {
                if (slot != null && slot.item != null) slot.UnEquipItem();
                continue;
            }

            // A missing slot, or a slot type mismatch below, ends the whole fill and skips
            // ShowTankAttack; later slots keep whatever they held.
            if (slot == null) yield break;

            // The old item goes back to its pool first, so each slot shows one item.
            if (slot.item != null) slot.UnEquipItem();

            if (!slot.SlotType.Equals(slotData.slotType)) yield break;

            // Called without isSave, so a view refresh triggers no save to storage.
            slot.EquipItem(slotData.itemData);
        }
        ShowTankAttack();
    }

    public void ShowTankAttack()
    {
        TankSlotGroup currentTankSlotGroup = ((slotGroups[currentTankData.linkedSlotGroupIndex]));

        for (int i = 0; i < currentTankSlotGroup.tankSlots.Count; i++)
        {
            EquipableItem eItem = currentTankSlotGroup.tankSlots[i].item;
            if (eItem != null)
                eItem.StartAttack();
        }
    }

    public void StopTankAttack()
    {
        TankSlotGroup currentTankSlotGroup = ((slotGroups[currentTankData.linkedSlotGroupIndex]));

        for (int i = 0; i < currentTankSlotGroup.tankSlots.Count; i++)
        {
            EquipableItem eItem = currentTankSlotGroup.tankSlots[i].item;
            if (eItem != null)
                eItem.StopAttack();
        }
    }
}
