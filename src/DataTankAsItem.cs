/*
 * Tank definition built on a weapon item. Its hit points grow geometrically with level from
 * defaultValue, and the base class's current and next-level power report those values. Speed comes
 * from the ability row chosen by promotionLevelCheckSimulation.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable, CreateAssetMenu(menuName = "Data/TankItem")]
public class DataTankAsItem : DataWeaponItem
{
    [Space(20)] public ObtainSlotData[] slotDatas;
    public DataWeaponItem[] hiddenItems;
    [Space]
    public int linkedSlotGroupIndex;
    public Sprite tireSprite;
    public Vector3[] skidMarkPositions;

    public float tankSpeed
    {
        get
        {
            return abilities[promotionLevelCheckSimulation].tankSpeed;
        }
    }

    public override int UsingAmount
    {
        get
        {
            // Counts as in use (1) only while TankIndex matches the linked slot group, otherwise
            // 0.
            if (TankIndex != linkedSlotGroupIndex) return 0;
            return 1;
        }
    }

    public double GetTankHpByLevel(int level)
    {
        // HP = defaultValue × tankUpgradeHpAmount^level, e.g. 100 × 1.1^2 = 121. A float power
        // that overflows becomes infinity, which the Min caps at double.MaxValue.
        return Math.Min(defaultValue * Mathf.Pow(ConstValue.tankUpgradeHpAmount, level), double.MaxValue);
    }

    public double GetTankHp()
    {
        return GetTankHpByLevel(itemLevel);
    }

    public override double GetNextLevelPower()
    {
        // Capped at itemMaxLevel, so at max level the next power equals the current one.
        int nextLevel = Mathf.Min(itemMaxLevel, itemLevel + 1);
        return GetTankHpByLevel(nextLevel);
    }

    public override double GetCurrentPower()
    {
        return GetTankHp();
    }

    [Space] public Vector2 colOffset = Vector2.zero;
    public Vector2 colSize = new Vector2(0.52f, 0.581f);
}
