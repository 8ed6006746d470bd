/// <summary>
/// Ban codes saved in ban_code; each must be above 0, or Ban clears the ban.
/// </summary>
public enum BanPos
{
    kill = 1
}
