/// <summary>
/// Kind of a pickup. IngameItem indexes its four effect text formats by it: percent buffs, a bare
/// name, an amount and a percent of HP. Only Reinforce items show in BuffView.
/// </summary>
public enum IngameItemType
{
    Reinforce,
    Bomb,
    Dia,
    Heal
}
