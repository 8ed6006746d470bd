/*
 * On pickup, turns the item value into a clamped attack-speed factor for its lifetime. For
 * example, value 50 gives 1.5.
 */
using UnityEngine;

public class AttackSpeedUp : IngameItem
{
    protected override void OnTriggered()
    {
        float atkSpeed = Mathf.Clamp(2f - data.value * 0.01f, 0f, 3f);
        TankManager.Instance.AttackSpeedUp(atkSpeed, data.lifeTime);
        base.OnTriggered();
    }
}
