// The planet scene's lobby: the main buttons, the garage (weapon list, tabs, drag and drop), the
// item popup, the money views and the tutorial guides.
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        public OtherButtonManager Buttons;
        public PopUpManager PopUp;

        partial void BuildLobby()
        {
            Buttons = Kit.Share(Kit.Add<OtherButtonManager>("OtherButtonManager", MainCanvas));
            Transform bar = Buttons.transform;
            Buttons.Set("shopBtn", MainButton(bar, "ShopBtn")).Set("battleBtn", MainButton(bar, "BattleBtn"))
                .Set("rulletBtn", MainButton(bar, "RouletteBtn")).Set("lotteryBtn", MainButton(bar, "LotteryBtn"))
                .Set("trashBtn", MainButton(bar, "TrashBtn")).Set("settingBtn", MainButton(bar, "SettingBtn"))
                .Set("leaderBoardBtn", MainButton(bar, "LeaderBoardBtn")).Set("achievementsBtn", MainButton(bar, "AchievementsBtn"))
                .Set("helpBtn", MainButton(bar, "HelpBtn")).Set("planetBtn", MainButton(bar, "PlanetBtn"))
                .Set("rankBtn", MainButton(bar, "RankBtn"));
            Buttons.battleBtn.GetComponent<Button>().onClick.AddListener(Buttons.OnClickBattleBtn);
            Kit.Share(Kit.Add<NewPanelManager>("NewPanelManager", MainCanvas));
            Kit.Share(Kit.Add<TabManager>("TabManager", MainCanvas));
            PopUp = Kit.Share(Kit.Add<PopUpManager>("PopUpManager", MainCanvas));
            Kit.Share(Kit.Add<EventTicketView>("EventTicketView", MainCanvas));
        }

        private BtnInMain MainButton(Transform parent, string name)
        {
            BtnInMain btn = Kit.Add<BtnInMain>(name, parent);
            Kit.Add<Button>(btn.gameObject);
            return btn;
        }
    }
}
