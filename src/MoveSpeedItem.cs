/// <summary>
/// Slows the tank by data.value as a percent (30 gives 0.3) for data.lifeTime.
/// </summary>
public class MoveSpeedItem : IngameItem
{
    protected override void OnTriggered()
    {
        TankManager.Instance.Slow(data.value * 0.01f, data.lifeTime);
        base.OnTriggered();
    }
}
