// The planet scene's money: the shop, in-app purchases, ads, the lottery and the roulette.
using Player.Host;
using UnityEngine;

namespace Player
{
    public sealed partial class Planet
    {
        partial void BuildMoney()
        {
            Kit.Share(Kit.Add<ShopManager>("ShopManager", MainCanvas));
            IAPManager iap = Kit.Share(Kit.Add<IAPManager>("IAPManager", Managers));
            GameData.Fill(iap);
            Kit.Share(Kit.Add<AlsavoMopubManager>("AlsavoMopubManager", Managers));
            Kit.Share(Kit.Add<PlayerNeedToWatchAds>("PlayerNeedToWatchAds", Managers));
            Kit.Share(Kit.Add<LotteryManager>("LotteryManager", MainCanvas));
            Kit.Share(Kit.Add<SlotMachineManager>("SlotMachineManager", MainCanvas));
        }
    }
}
