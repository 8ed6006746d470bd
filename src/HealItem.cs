/// <summary>
/// Pickup that heals the tank by value percent of its max HP before the base trigger handling; for
/// example, 15 of 2000 heals 300.
/// </summary>
public class HealItem : IngameItem
{
    protected override void OnTriggered()
    {
        IngameTank.Instance.Heal(TankManager.Instance.TankMaxHp * data.value * 0.01);

        base.OnTriggered();
    }

}
