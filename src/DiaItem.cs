/*
 * On pickup, adds the item's value to CoinCalculator.RewardDia before the base trigger handling
 * runs.
 */
using UnityEngine;

public class DiaItem : IngameItem
{
    protected override void OnTriggered()
    {
        CoinCalculator.Instance.RewardDia += data.value;
        base.OnTriggered();
    }
}
