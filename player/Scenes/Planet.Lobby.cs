// The planet scene's lobby: the main buttons, the garage (weapon list, tabs, drag and drop), the
// item popup, the money views and the tutorial guides.
using System.Collections.Generic;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        public OtherButtonManager Buttons;
        /// <summary>The lobby buttons that are no BtnInMain of OtherButtonManager.</summary>
        public Button AutoSetButton;
        public Button CommunityButton;
        public Button ReconnectButton;
        public PopUpManager PopUp;
        public SimultaionTank SimulationTank;
        public WeaponBtnManager Garage;
        public TabManager Tabs;
        public TutorialManager Tutorial;
        public GameObject[] TutoObjs;
        public CoinView CoinView;
        public CoinView DiaView;

        partial void BuildLobby()
        {
            BuildMainButtons();
            Kit.Share(Kit.Add<NewPanelManager>("NewPanelManager", MainCanvas)).Set("blackBackPanel", BackPanel());
            BuildCoinViews();
            BuildTutorial();
            BuildGarage();
            BuildPopUp();
        }

        private void BuildMainButtons()
        {
            Buttons = Kit.Share(Kit.Add<OtherButtonManager>("OtherButtonManager", MainCanvas));
            OtherButtonManager m = Buttons;
            Transform bar = m.transform;
            m.Set("shopBtn", MainButton(bar, "ShopBtn", EMainBtnType.SHOP, m.OnClickShopBtn))
                .Set("battleBtn", MainButton(bar, "BattleBtn", EMainBtnType.BATTLE, m.OnClickBattleBtn))
                .Set("rulletBtn", MainButton(bar, "RouletteBtn", EMainBtnType.RULLET, m.OnClickRulletBtn))
                .Set("lotteryBtn", MainButton(bar, "LotteryBtn", EMainBtnType.LOTTERY, m.OnClickLotteryBtn))
                .Set("trashBtn", MainButton(bar, "TrashBtn", EMainBtnType.TRASH, m.OnClickTrashBtn))
                .Set("settingBtn", MainButton(bar, "SettingBtn", EMainBtnType.SETTING, m.OnClickSetting))
                .Set("leaderBoardBtn", MainButton(bar, "LeaderBoardBtn", EMainBtnType.LEADER, m.OnClickLeaderBoardBtn))
                .Set("achievementsBtn", MainButton(bar, "AchievementsBtn", EMainBtnType.ACHIEVEMENTS, m.OnClickAchievementBtn))
                .Set("helpBtn", MainButton(bar, "HelpBtn", EMainBtnType.ETC, m.OnClickHelpBtn))
                .Set("planetBtn", MainButton(bar, "PlanetBtn", EMainBtnType.PLANET, m.OnClickPlanetBtn))
                .Set("rankBtn", MainButton(bar, "RankBtn", EMainBtnType.RANK, null));
            // The rank button is joined in the inspector: the click is posted (NewPanelManager), then the rank panel opens.
            m.rankBtn.btn.onClick.AddListener(() => Kit.Shared<NewPanelManager>().PostClickEvent());
            m.rankBtn.btn.onClick.AddListener(() => RankGroupManager.Instance.SetActiveRankPanel(true));
            AutoSetButton = LobbyButton(bar, "AutoSetBtn", m.OnClickAutoSetBtn);
            CommunityButton = LobbyButton(bar, "CommunityBtn", m.OnClickCafeBtn);
            ReconnectButton = LobbyButton(bar, "ReconnectBtn", m.OnClickConnectInternet);
            m.Set("autoActiveWithSocialLogin", Kit.Add<AutoActiveWithSocialLogin>("SocialLoginState", bar));
        }

        private BtnInMain MainButton(Transform parent, string name, EMainBtnType type, UnityEngine.Events.UnityAction onClick)
        {
            BtnInMain btn = Kit.Add<BtnInMain>(name, parent);
            btn.btnType = type;
            btn.btn = Kit.Add<Button>(btn.gameObject);
            if (onClick != null)
            {
                btn.btn.onClick.AddListener(onClick);
            }
            return btn;
        }

        private Button LobbyButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            Button btn = Kit.Add<Button>(name, parent);
            btn.onClick.AddListener(onClick);
            return btn;
        }

        /// <summary>The black panel behind a dragged item (a canvas with its group, off until a drag starts).</summary>
        private Canvas BackPanel()
        {
            GameObject go = SceneKit.Obj("BlackBackPanel", MainCanvas);
            go.AddComponent<CanvasGroup>();
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.enabled = false;
            return canvas;
        }

        private void BuildCoinViews()
        {
            CoinView = Kit.Add<CoinView>("CoinView", MainCanvas);
            DiaView = Kit.Add<CoinView>("DiaView", MainCanvas);
            EventTicketView ticketView = Kit.Share(Kit.Add<EventTicketView>("EventTicketView", MainCanvas));
            Kit.Shared<CoinViewManager>().Set("coinViewers", new[] { CoinView }).Set("diaViewers", new[] { DiaView })
                .Set("eventTicketView", ticketView);
        }

        /// <summary>
        /// The tutorial canvas holds one object per step with its guide; the canvas's animator shows the step object
        /// of its TutoIndex (TutoClip stands in for the clips), and the step checks play the steps no call plays.
        /// </summary>
        private void BuildTutorial()
        {
            Tutorial = Kit.Shared<TutorialManager>();
            GameObject canvasObj = SceneKit.Obj("TutoCanvas", Tutorial.transform, false);
            Canvas canvas = canvasObj.AddComponent<Canvas>();
            Animator anim = canvasObj.AddComponent<Animator>();
            TutoObjs = new GameObject[10];
            for (int i = 0; i < TutoObjs.Length; i++)
            {
                TutoObjs[i] = SceneKit.Obj("Tuto" + i, canvasObj.transform, false);
                SceneKit.Obj("Finger", TutoObjs[i].transform).AddComponent<RectTransform>();
            }
            Guide<FingerGuide>(0).Set("eventKey", ConstValue.EventItemEquip);
            Guide<FingerGuide>(1).Set("eventKey", ConstValue.EventTrash);
            Guide<FingerGuide>(2).Set("eventKey", ConstValue.EventAutoSet);
            Guide<FingerGuide>(3).Set("eventKey", ConstValue.EventInGameStart);
            Guide<JoyStickTuto>(4);
            Guide<GoToShopTuto>(5);
            Guide<GoToLotteryTuto>(6);
            Guide<DoLotteryTuto>(7);
            Guide<DoPromotionTuto>(8);
            Guide<FingerGuide>(9).Set("eventKey", ConstValue.EventClickOther);
            canvasObj.AddComponent<TutoClip>().Set("anim", anim).Set("tutoObjs", TutoObjs);
            Tutorial.Set("anim", anim).Set("tutoCanvas", canvas).Set("tutoObjs", TutoObjs);
            // Steps 6 (the lottery, online only) and 9 (the rank button) play when the lobby shows and the saved step is theirs.
            Kit.Add<TutoCheckOnActive>("LotteryTutoCheck", MainCanvas).Set("checkTutoIndex", 6).Set("IsNeedCheckConnection", true);
            Kit.Add<TutoCheckOnActive>("RankTutoCheck", MainCanvas).Set("checkTutoIndex", 9);
        }

        private T Guide<T>(int step) where T : FingerGuide
        {
            return TutoObjs[step].transform.GetChild(0).gameObject.AddComponent<T>();
        }

        /// <summary>The tutorial's animation clips: the state of TutoIndex shows that step's object.</summary>
        public sealed class TutoClip : MonoBehaviour
        {
            [SerializeField] private Animator anim;
            [SerializeField] private GameObject[] tutoObjs;

            private void Update()
            {
                if (anim.Parameters.TryGetValue("TutoIndex", out object index) && (int)index < tutoObjs.Length)
                {
                    tutoObjs[(int)index].SetActive(true);
                }
            }
        }

        /// <summary>
        /// The garage: the weapon list (a scroll view of WeaponBtn copies), the type tabs, the drag and equip pools.
        /// </summary>
        private void BuildGarage()
        {
            GameObject scrollObj = SceneKit.Obj("WeaponScroll", MainCanvas);
            ScrollRect scroll = scrollObj.AddComponent<ScrollRect>();
            RectTransform content = SceneKit.Obj("Content", scrollObj.transform).AddComponent<RectTransform>();
            scroll.content = content;
            Kit.Add<ScrollHasDragItem>(scrollObj).Set("scrollRect", scroll);
            Garage = Kit.Shared<WeaponBtnManager>();
            Garage.Set("prefab", WeaponBtnPrefab()).Set("contentsRoot", content);

            Tabs = Kit.Share(Kit.Add<TabManager>("TabManager", MainCanvas));
            Tabs.tabTransforms = new List<NewTabBtn>();
            ItemType[] filters = { ItemType.All, ItemType.Tank, ItemType.MainGun, ItemType.SubGun, ItemType.Drone };
            for (int i = 0; i < filters.Length; i++)
            {
                NewTabBtn tab = Kit.Add<NewTabBtn>("Tab" + filters[i], Tabs.transform);
                tab.tabIndex = i;
                tab.filterType = filters[i];
                tab.Set("rectTrs", tab.gameObject.AddComponent<RectTransform>()).Set("button", Kit.Add<Button>(tab.gameObject))
                    .Set("tabName", filters[i].ToString());
                Tabs.tabTransforms.Add(tab);
            }
            Tabs.panelBackTrs = SceneKit.Obj("PanelBack", Tabs.transform).transform;

            NewObjectPoolManager pools = Kit.Shared<NewObjectPoolManager>();
            DragItemPool dragPool = Kit.Add<DragItemPool>("DragItemPool", Managers);
            dragPool.Set("poolingPrefab", DraggingItemPrefab()).Set("allocateCount", 2);
            EquipableItemPool equipPool = Kit.Add<EquipableItemPool>("EquipableItemPool", Managers);
            equipPool.Set("poolingPrefab", EquipableItemPrefab()).Set("allocateCount", 6);
            pools.Set("dragPool", dragPool).Set("equipableItemPool", equipPool);
        }

        /// <summary>
        /// A weapon button: the button in its wrap (DraggableRectBtn, a drag starts when the pointer leaves it upward),
        /// its images and marks, and an inactive EquipableItem that holds the item's data for the drag.
        /// </summary>
        private static WeaponBtn WeaponBtnPrefab()
        {
            GameObject prefab = Engine.Prefab("WeaponBtn", go =>
            {
                go.AddComponent<RectTransform>();
                WeaponBtn weaponBtn = go.AddComponent<WeaponBtn>();
                DraggableItemBtn dragBtn = go.AddComponent<DraggableItemBtn>();
                GameObject wrap = SceneKit.Obj("Wrap", go.transform);
                DraggableRectBtn rectBtn = SceneKit.Obj("Button", wrap.transform).AddComponent<DraggableRectBtn>();
                List<Image> images = new List<Image>();
                for (int i = 0; i < 3; i++)
                {
                    images.Add(SceneKit.Obj("WeaponImg" + i, rectBtn.transform).AddComponent<Image>());
                }
                GameObject holder = SceneKit.Obj("Item", go.transform, false);
                dragBtn.Set("item", BuildEquipableItem(holder)).Set("itemImgs", images).Set("highlitedObj", SceneKit.Obj("Highlight", wrap.transform));
                dragBtn.linkedBtn = weaponBtn;
                weaponBtn.btn = dragBtn;
                weaponBtn.Set("imageRankIcon", SceneKit.Obj("RankIcon", wrap.transform).AddComponent<Image>()).Set("button", rectBtn)
                    .Set("obtainCountText", SceneKit.Obj("ObtainCount", wrap.transform).AddComponent<Text>()).Set("weaponImgs", images)
                    .Set("upgradableIcon", SceneKit.Obj("Upgradable", wrap.transform)).Set("wrapObj", wrap)
                    .Set("popupRootObj", SceneKit.Obj("PopupRoot", go.transform)).Set("notAbleToDragObj", SceneKit.Obj("NotDraggable", wrap.transform));
            });
            return prefab.GetComponent<WeaponBtn>();
        }

        /// <summary>The item that follows the finger: its name, its sprites and a body that the slots' guides meet.</summary>
        private static DraggingItem DraggingItemPrefab()
        {
            GameObject prefab = Engine.Prefab("DraggingItem", go =>
            {
                DraggingItem item = go.AddComponent<DraggingItem>();
                go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
                SpriteRenderer[] srs = new SpriteRenderer[3];
                for (int i = 0; i < srs.Length; i++)
                {
                    srs[i] = SceneKit.Obj("Sprite" + i, go.transform).AddComponent<SpriteRenderer>();
                }
                item.Set("infoText", SceneKit.Obj("InfoText", go.transform).AddComponent<Text>()).Set("itemSrs", srs);
            });
            return prefab.GetComponent<DraggingItem>();
        }

        /// <summary>The item mounted in a slot (pooled), as a prefab.</summary>
        private static EquipableItem EquipableItemPrefab()
        {
            return Engine.Prefab("EquipableItem", go => BuildEquipableItem(go)).GetComponent<EquipableItem>();
        }

        /// <summary>
        /// An equipable item's parts: its sprites (up to three), its shoot position and a body to tap (OnMouseDown
        /// unequips it). Used for the pooled prefab, the hidden slots, the weapon buttons' data holder and the preview.
        /// </summary>
        public static EquipableItem BuildEquipableItem(GameObject go)
        {
            EquipableItem item = go.AddComponent<EquipableItem>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.25f, 0.25f);
            SpriteRenderer[] srs = new SpriteRenderer[3];
            for (int i = 0; i < srs.Length; i++)
            {
                srs[i] = SceneKit.Obj("Sprite" + i, go.transform).AddComponent<SpriteRenderer>();
            }
            item.Set("spriteRenderes", srs).Set("shootPosTrs", SceneKit.Obj("ShootPos", go.transform).transform);
            return item;
        }

        /// <summary>
        /// The item popup (its canvas and group, the viewer with three attribute rows, the upgrade button inside the
        /// first button object and the unable text in the second, the promotion button) and the preview: the
        /// simulation tank with its camera, its item slot and the practice enemy.
        /// </summary>
        private void BuildPopUp()
        {
            PopUp = Kit.Share(Kit.Add<PopUpManager>("PopUpManager", MainCanvas));
            GameObject popGo = PopUp.gameObject;
            PopUp.Set("popupCs", popGo.AddComponent<Canvas>()).Set("cg", popGo.AddComponent<CanvasGroup>());
            Viewer viewer = Kit.Add<Viewer>("Viewer", popGo.transform);
            AttributeViewer[] rows = new AttributeViewer[3];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = Kit.Add<AttributeViewer>("Attribute" + i, viewer.transform);
            }
            GameObject upgradeObj = SceneKit.Obj("BtnObj0", viewer.transform);
            GameObject unableObj = SceneKit.Obj("BtnObj1", viewer.transform);
            PopUp.buyBtn = Kit.Add<Button>("BuyBtn", upgradeObj.transform);
            PopUp.promotionBtn = Kit.Add<Button>("PromotionBtn", popGo.transform);
            PopUp.promotionBtn.gameObject.AddComponent<RectTransform>();
            PopUp.popUpView = viewer;
            viewer.ticketImgs = new[] { SceneKit.Obj("TicketImg", viewer.transform).AddComponent<Image>() };
            viewer.attributeViewer = rows;
            viewer.goodsSprites = new[] { Resources.Load<Sprite>("blank/coin"), Resources.Load<Sprite>("blank/dia") };
            viewer.btnObjs = new[] { upgradeObj, unableObj };
            viewer.UnableBtnText = SceneKit.Obj("UnableText", unableObj.transform).AddComponent<Text>();
            viewer.promotionLevelControl = Kit.Add<PromotionLevelControl>("PromotionLevel", viewer.transform);

            GameObject simObj = SceneKit.Obj("SimulationTank");
            simObj.transform.position = new Vector3(100f, 0f, 0f);
            simObj.AddComponent<SpriteRenderer>();
            GameObject slot = SceneKit.Obj("SimulationSlot", simObj.transform);
            BuildEquipableItem(SceneKit.Obj("SimulationItem", slot.transform));
            GameObject enemyAnchor = SceneKit.Obj("EnemyAnchor", simObj.transform);
            enemyAnchor.transform.localPosition = new Vector3(0f, 3f, 0f);
            SimulationTank = Kit.Add<SimultaionTank>(simObj);
            SimulationEnemy enemy = Kit.Add<SimulationEnemy>("SimulationEnemy", enemyAnchor.transform);
            BoxCollider2D enemyCol = enemy.gameObject.AddComponent<BoxCollider2D>();
            enemyCol.isTrigger = true;
            enemy.Set("colliderItsef", enemyCol).Set("sr", enemy.gameObject.AddComponent<SpriteRenderer>());
            GameObject simCamera = SceneKit.Obj("SimulationCamera", simObj.transform);
            simCamera.transform.localPosition = new Vector3(0f, 1f, -10f);
            Camera camera = simCamera.AddComponent<Camera>();
            camera.orthographicSize = 3f;
            TankManager.Set("simulationCamera", camera);
        }
    }
}
