/// <summary>
/// Kind of an item, saved as its number in SaveItemData and SaveItemSlotData, so the order must not
/// change. The lower-cased names are the "itemType" Language ids (btnInShopMenu, NewTabBtn).
/// </summary>
public enum ItemType
{
    None,
    None2,
    All,
    Tank,
    MainGun,
    SubGun,
    Drone,
    Coin,
    Cash,
    Dia,
    Treasure,
    Ads,
    Ticket,
    RankBattle
}
