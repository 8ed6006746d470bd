public class MoveSpeedItem : IngameItem
{
    protected override void OnTriggered()
    {
        // data.value is a percent added to the normal speed of 1, so 30 becomes 1.3.
        TankManager.Instance.Slow(1 + data.value * 0.01f, data.lifeTime);
        base.OnTriggered();
    }
}
