/// <summary>
/// How an item is paid for. ItemBtnInShop indexes its goods sprites by it (Coin 0, Dia 1), as
/// GoodsView does with coin and dia at 0 and 1.
/// </summary>
public enum BuyType
{
    Coin = 0,
    Dia = 1,
    Cash,
    Ads,
    Lottery,
    Quest
}
