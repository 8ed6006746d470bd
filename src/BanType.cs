/// <summary>
/// Ban codes saved in ban_code; each must be above 0, or Ban clears the ban. TankManager uses 20
/// and 21.
/// </summary>
public enum BanType
{
    RandomAdsReward = 22
}
