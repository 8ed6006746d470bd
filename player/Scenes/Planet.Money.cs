// The planet scene's money: the shop (tabs, item and goods buttons, the buy alert), in-app purchases
// (dia packs, no-ads, coin double), the ad offers, the lottery and the roulette.
using System.Collections.Generic;
using PelranoScripts.UI;
using Player.Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        /// <summary>
        /// The shop, lottery, roulette and ad-offer components built by BuildMoney. All of them
        /// except DiaAdsOffer are also handed to Kit.Share.
        /// </summary>
        public ShopManager Shop;
        public LotteryManager Lottery;
        public SlotMachineManager Roulette;
        public GetDiaWithAds DiaAdsOffer;

        /// <summary>
        /// BuildShop runs first. AlertManager must already be in Kit, both for the block panel read
        /// below and for the GoodsAlert and RewardAlert that BuildMoneyAlerts looks up.
        /// </summary>
        partial void BuildMoney()
        {
            BuildShop();
            IAPManager iap = Kit.Shared<IAPManager>();
            // The shared IAPManager is passed to GameData.Fill, then its blockPanelObj is taken
            // from AlertManager's blockPanel field, read by name through Inspector.
            GameData.Fill(iap);
            iap.blockPanelObj = Inspector.Get<BlockPanel>(Kit.Shared<AlertManager>(), "blockPanel").gameObject;
            Kit.Share(Kit.Add<AlsavoMopubManager>("AlsavoMopubManager", Managers));
            Kit.Share(Kit.Add<PlayerNeedToWatchAds>("PlayerNeedToWatchAds", Managers));
            // The dia ad offer gets its own canvas and a GetDiaBtn child that runs OnClickGetDia.
            DiaAdsOffer = Kit.Add<GetDiaWithAds>("GetDiaWithAds", MainCanvas);
            DiaAdsOffer.Set("canvas", DiaAdsOffer.gameObject.AddComponent<Canvas>());
            ClickTo(DiaAdsOffer.transform, "GetDiaBtn", DiaAdsOffer.OnClickGetDia);
            BuildMoneyAlerts();
            BuildLottery();
            BuildRoulette();
        }

        private void BuildShop()
        {
            Shop = Kit.Share(Kit.Add<ShopManager>("ShopManager", MainCanvas));
            // The menu tabs and the button grid are separate animated groups. The menu shows while
            // ShopBtnIntro plays, the grid while ItemShopBtnIntro plays, and both start at alpha
            // 0.
            Transform menu = Group(Shop.transform, "MenuBtns", "ShopBtnIntro", out CanvasGroup menuGroup, out Animator menuAnim);
            // Five tabs, one per type including Treasure, each with its btnType set and its own
            // Button.
            foreach (ItemType type in new[] { ItemType.Tank, ItemType.MainGun, ItemType.SubGun, ItemType.Drone, ItemType.Treasure })
            {
                btnInShopMenu tab = Kit.Add<btnInShopMenu>("Tab" + type, menu);
                tab.Set("btnType", type).Set("btn", Kit.Add<Button>(tab.gameObject));
            }
            Transform grid = Group(Shop.transform, "ShopBtns", "ItemShopBtnIntro", out CanvasGroup gridGroup, out Animator gridAnim);
            // The grid's Content rect reaches the shop twice, as itemBtnRootTrs and
            // itemBtnRootRect. The no-connection message starts inactive with an empty Text.
            GameObject content = SceneKit.Obj("Content", grid);
            RectTransform contentRect = content.AddComponent<RectTransform>();
            GameObject noConnection = SceneKit.Obj("NeedInternetConnection", grid, false);
            noConnection.AddComponent<Text>();
            // Both prefabs are built once here. The item button is made by ShopButton, and the
            // goods button by GoodsButton, which adds three price buttons to the same parts.
            Shop.Set("cs", Shop.gameObject.AddComponent<Canvas>()).Set("btnGroup", menuGroup).Set("btnGroupAnim", menuAnim)
                .Set("shopBtnGroup", gridGroup).Set("shopBtnGroupAnim", gridAnim).Set("itemBtnRootTrs", contentRect)
                .Set("itemBtnRootRect", contentRect).Set("needInternetConnectionMsgObj", noConnection)
                .Set("prefab", Engine.Prefab("ItemBtnInShop", go => ShopButton(Kit.Add<ItemBtnInShop>(go))).GetComponent<ItemBtnInShop>())
                .Set("goodsPrefab", Engine.Prefab("GoodsBtnInShop", go => GoodsButton(Kit.Add<GoodsBtnInShop>(go))).GetComponent<GoodsBtnInShop>());
            // The no-ads and coin-double components each get a Button on their own object, wired
            // to their own OnClickBuyBtn.
            NoAdsBtn noAds = Kit.Add<NoAdsBtn>("NoAdsBtn", grid);
            Kit.Add<Button>(noAds.gameObject).onClick.AddListener(noAds.OnClickBuyBtn);
            CoinDoubleBtn coinDouble = Kit.Add<CoinDoubleBtn>("CoinDoubleBtn", grid);
            Kit.Add<Button>(coinDouble.gameObject).onClick.AddListener(coinDouble.OnClickBuyBtn);
            ClickTo(Shop.transform, "BackBtn", Shop.OnClickBackButton);
        }

        /// <summary>A panel shown by its intro clip and hidden by its outro (the clips drive its alpha).</summary>
        private Transform Group(Transform parent, string name, string introState, out CanvasGroup group, out Animator anim)
        {
            // The group starts fully transparent. ClipAlpha then sets its alpha from the
            // animator's current state, so the panel stays hidden until the animator enters
            // introState.
            GameObject go = SceneKit.Obj(name, parent);
            group = go.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            anim = go.AddComponent<Animator>();
            ClipAlpha clip = go.AddComponent<ClipAlpha>();
            clip.anim = anim;
            clip.group = group;
            clip.shownState = introState;
            return go.transform;
        }

        /// <summary>
        /// Serves both shop button kinds, since GoodsBtnInShop is passed in as an ItemBtnInShop.
        /// The back Image is also the button's target graphic, and the button gets two item images
        /// and three money sprites.
        /// </summary>
        private static T ShopButton<T>(T btn) where T : ItemBtnInShop
        {
            GameObject go = btn.gameObject;
            Image back = go.AddComponent<Image>();
            Button thisBtn = go.AddComponent<Button>();
            thisBtn.targetGraphic = back;
            btn.Set("thisBtn", thisBtn).Set("itemImgs", Images(go.transform, 2)).Set("goodsSprites", Sprites(3));
            return btn;
        }

        private void GoodsButton(GoodsBtnInShop btn)
        {
            // The goods button first gets every part an item button has, then a coin, a dia and an
            // ad price button.
            ShopButton(btn);
            btn.Set("coinBuyObj", PriceButton<BtnPriceView>(btn, "CoinBuy")).Set("diaBuyObj", PriceButton<DiaBtnPriceView>(btn, "DiaBuy"))
                .Set("adsBtnObj", PriceButton<BtnPriceView>(btn, "AdsBuy"));
        }

        /// <summary>A goods button's price button: its saved onClick entry runs the goods button's OnClickBtnInShop.</summary>
        private T PriceButton<T>(GoodsBtnInShop owner, string name) where T : BtnPriceView
        {
            // Join puts a Button and a SavedClick on the price view's object with the owner as
            // target. A click on any of the three price buttons therefore calls the owner's
            // OnClickBtnInShop.
            T view = Kit.Add<T>(name, owner.transform);
            SavedClick.Join(view.gameObject, owner, nameof(ItemBtnInShop.OnClickBtnInShop));
            return view;
        }

        /// <summary>The money parts of the alerts: the buy alert's price view, the item images, the ad alert's button.</summary>
        private void BuildMoneyAlerts()
        {
            // GetComponentInChildren with true also finds inactive children, so GoodsAlert and
            // RewardAlert can sit hidden under AlertManager and still be wired.
            AlertManager alerts = Kit.Shared<AlertManager>();
            GoodsAlert goods = alerts.GetComponentInChildren<GoodsAlert>(true);
            // The goods alert gets a price view with three money sprites, two item images and a
            // BuyBtn. The reward alert gets only the images and an OkBtn.
            goods.Set("goodsView", PriceView(goods.transform, "GoodsView")).Set("itemImgs", Images(goods.transform, 2));
            ClickTo(goods.transform, "BuyBtn", goods.OnClickBtnOnAlert);
            RewardAlert reward = alerts.GetComponentInChildren<RewardAlert>(true);
            reward.Set("itemImgs", Images(reward.transform, 2));
            ClickTo(reward.transform, "OkBtn", reward.OnClickBtnOnAlert);
        }

        private GoodsView PriceView(Transform parent, string name)
        {
            GoodsView view = Kit.Add<GoodsView>(name, parent);
            view.goodsSprites = Sprites(3);
            return view;
        }

        private void BuildLottery()
        {
            // The lottery, like the roulette below, starts with its canvas disabled.
            Lottery = Kit.Share(Kit.Add<LotteryManager>("LotteryManager", MainCanvas));
            Canvas canvas = Lottery.gameObject.AddComponent<Canvas>();
            Transform t = Lottery.transform;
            canvas.enabled = false;
            // Four ticket views whose promotionType counts up from ItemType.Tank in enum order: i
            // = 0 gives Tank, and i = 3 gives the value three past it.
            TicketViewSlot[] tickets = new TicketViewSlot[4];
            for (int i = 0; i < tickets.Length; i++)
            {
                tickets[i] = Kit.Add<TicketViewSlot>("TicketView" + i, t);
                tickets[i].Set("promotionType", ItemType.Tank + i);
            }
            // A roll holds up to 11 picks before its third match: 12 slots, in sibling order.
            Transform slots = SceneKit.Obj("Slots", t).transform;
            for (int i = 0; i < 12; i++)
            {
                LotterySlot slot = Kit.Add<LotterySlot>("LotterySlot" + i, slots);
                slot.itemImgs = Images(slot.transform, 2);
                // slot is declared inside the loop body, so each lambda captures its own slot. A
                // click on LotterySlot5 passes that slot, not the last one created.
                Kit.Add<Button>(slot.gameObject).onClick.AddListener(() => Lottery.OnClickLotterySlot(slot));
            }
            // Twelve opened sprites, blank/money0 to blank/money11, one per slot.
            Lottery.opendLotterySprites = Sprites(12);
            Lottery.Set("canvas", canvas).Set("ticketViews", tickets)
                .Set("btnPrefab", Engine.Prefab("LotteryBtn", go => Kit.Add<LotteryBtn>(go).Set("imgGroup", ImageGroup(go.transform))).GetComponent<LotteryBtn>());
            // The go button calls OnClickBuyLottery with false.
            Lottery.Set("goLotteryBtn", ClickTo(t, "GoLotteryBtn", () => Lottery.OnClickBuyLottery(false)))
                .Set("backBtn", ClickTo(t, "BackBtn", Lottery.OnClickBackBtn));
            // The used mark is also a button. It is deactivated right after creation and kept as
            // usedMarkObj.
            GameObject usedMark = ClickTo(t, "UsedMark", Lottery.OnClickUsedMark).gameObject;
            usedMark.SetActive(false);
            Lottery.Set("usedMarkObj", usedMark);
        }

        private void BuildRoulette()
        {
            Roulette = Kit.Share(Kit.Add<SlotMachineManager>("SlotMachineManager", MainCanvas));
            Canvas canvas = Roulette.gameObject.AddComponent<Canvas>();
            Transform t = Roulette.transform;
            canvas.enabled = false;
            // The reward scroll root gets a RectTransform. Both slot prefabs are built once, each
            // with an ImageGroupInSlot and two images.
            GameObject scroll = SceneKit.Obj("RewardScroll", t);
            scroll.AddComponent<RectTransform>();
            Roulette.Set("rouletteCanvas", canvas).Set("rewardScrollRootObj", scroll)
                .Set("rouletteSlotPrefab", Engine.Prefab("RouletteSlot", go => Kit.Add<RouletteSlot>(go).Set("imageGroup", ImageGroup(go.transform))).GetComponent<RouletteSlot>())
                .Set("rewardSlotPrefab", Engine.Prefab("RouletteRewardSlot", go => Kit.Add<RouletteRewardSlot>(go).Set("imageGroup", ImageGroup(go.transform))).GetComponent<RouletteRewardSlot>());
            ClickTo(t, "BackBtn", Roulette.OnClickBackBtn);
        }

        private ImageGroupInSlot ImageGroup(Transform parent)
        {
            // The images are created under parent, so the two ItemImg objects are siblings of the
            // ImageGroup object rather than its children.
            return Kit.Add<ImageGroupInSlot>("ImageGroup", parent).Set("itemImgs", Images(parent, 2));
        }

        /// <summary>A button on a new child that runs the handler, as the scene's onClick entry does.</summary>
        private Button ClickTo(Transform parent, string name, UnityAction handler)
        {
            // Used for every back, buy and go button in this part. The handler is added as a
            // runtime listener on the new Button.
            Button button = Kit.Add<Button>(name, parent);
            button.onClick.AddListener(handler);
            return button;
        }

        private static Image[] Images(Transform parent, int count)
        {
            // Names run from ItemImg0 to ItemImg(count-1), and a count of 0 gives an empty array.
            Image[] images = new Image[count];
            for (int i = 0; i < count; i++)
            {
                images[i] = SceneKit.Obj("ItemImg" + i, parent).AddComponent<Image>();
            }
            return images;
        }

        private static Sprite[] Sprites(int count)
        {
            // Each sprite is loaded from blank/money plus its index, so Sprites(3) loads
            // blank/money0 to blank/money2 and Sprites(12) loads up to blank/money11.
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Resources.Load<Sprite>("blank/money" + i);
            }
            return sprites;
        }
    }

    /// <summary>Stands in for an onClick entry saved in a prefab (runtime listeners are not copied by Instantiate).</summary>
    public sealed class SavedClick : MonoBehaviour
    {
        /// <summary>
        /// The button to listen on, the object whose method runs, and that method's name, all
        /// filled by Join.
        /// </summary>
        public Button button;
        public MonoBehaviour target;
        public string method;

        /// <summary>Makes the object a button whose saved entry runs the target's method.</summary>
        public static void Join(GameObject go, MonoBehaviour target, string method)
        {
            // Join only stores these fields. The listener is added later in Awake, so each object
            // holding this component adds its own.
            SavedClick click = go.AddComponent<SavedClick>();
            click.button = go.AddComponent<Button>();
            click.target = target;
            click.method = method;
        }

        private void Awake()
        {
            // GetMethod finds the method by name among public methods of the target's runtime
            // type, and Invoke passes no arguments, so the method must be public and take no
            // parameters. The lookup is repeated on every click.
            button.onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, null));
        }
    }

    /// <summary>Stands in for a panel's intro and outro clips: its alpha is 1 while the intro state plays, else 0.</summary>
    public sealed class ClipAlpha : MonoBehaviour
    {
        public Animator anim;
        public CanvasGroup group;
        public string shownState;

        private void LateUpdate()
        {
            // While the animator has no current state, the alpha stays as it was, which Group set
            // to 0. Once a state plays, the alpha is 1 only in shownState: for the shop menu,
            // ShopBtnIntro gives 1 and any other state gives 0.
            if (anim.CurrentState != null)
            {
                group.alpha = anim.CurrentState == shownState ? 1f : 0f;
            }
        }
    }
}
