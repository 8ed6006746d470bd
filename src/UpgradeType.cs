/// <summary>
/// What a weapon's level raises, stored as DataWeaponItem.upgradeType; the order is that of
/// Viewer.GetUpgradeType's Language ids (atk, duration, shootSpeed, hp, speed, heal, coinPlus,
/// knockbackForce), fever being the coin bonus Viewer shows as a percent.
/// </summary>
public enum UpgradeType
{
    dmg,
    duration,
    bulletSpeed,
    hp,
    speed,
    heal,
    fever,
    KnockBackForce
}
