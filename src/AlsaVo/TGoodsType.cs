namespace AlsaVo
{
    /// <summary>
    /// Goods index for GoodsEffectManager's icons and targets, as its callers pass it: coin 0
    /// (TankManager.AddCoin), dia 1 (AddDia), rank battle ticket 2 (DataRankBattleTicket).
    /// </summary>
    public enum TGoodsType
    {
        G_GOLD = 0,
        G_GEM = 1,
        G_TICKET = 2
    }
}
