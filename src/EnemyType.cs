/// <summary>
/// Enemy attack pool indexes (NewObjectPoolManager.GetEnemyAttackByIndex); 3 is the explosion
/// BossSpit also leaves where it dies.
/// </summary>
public static class EnemyType
{
    public const int ATTACK_BOMB = 3;
}
