using UnityEngine;

public class PowerUpItem : IngameItem
{
    protected override void OnTriggered()
    {
        // The data value is a percent added to the normal rate of 1, e.g. 30 becomes 1.3 for the
        // item's lifetime.
        TankManager.Instance.PowerUp(1 + (float)data.value * 0.01f, data.lifeTime);
        base.OnTriggered();
    }
}
