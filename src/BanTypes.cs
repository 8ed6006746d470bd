/// <summary>
/// Ban codes passed to BanCheck.Ban as ints; each must be above 0, or Ban clears the ban.
/// </summary>
public static class BanTypes
{
    public const int CHANGENAME_RESULT = 23;
}
