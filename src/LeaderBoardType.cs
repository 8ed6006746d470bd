/// <summary>
/// Index into User's leaderboard ids, which hold one entry.
/// </summary>
public enum LeaderBoardType
{
    WORLD_WAR = 0
}
