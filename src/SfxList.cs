/// <summary>
/// Sfx indexes in AudioManager's clips; BuyItem is the item-get sound every granted reward plays
/// (16, as RandomAdsReward's twin does with SfxClipName.REWARD).
/// </summary>
public enum SfxList
{
    BuyItem = 16
}
