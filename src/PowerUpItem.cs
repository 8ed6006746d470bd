using UnityEngine;

public class PowerUpItem : IngameItem
{
    protected override void OnTriggered()
    {
        // The data value is a percent, e.g. 30 becomes a 0.3 power-up for the item's lifetime.
        TankManager.Instance.PowerUp((float)data.value * 0.01f, data.lifeTime);
        base.OnTriggered();
    }
}
