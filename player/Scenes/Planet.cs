// The host's planet scenes (NewPlay0, NewPlay1, ...): the lobby, the shop, the battle and the
// managers of one planet. Each area of the scene is built in its own file (Planet.*.cs); this file
// builds the managers every area relies on and starts the areas in order.
using System;
using AlsaVo;
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The planet scene being built or last built (tests read its objects).</summary>
        public static Planet CurrentPlanet { get; private set; }

        private static void BuildPlanet(string sceneName)
        {
            CurrentPlanet = new Planet(sceneName);
            CurrentPlanet.Build();
        }
    }

    public sealed partial class Planet
    {
        public readonly SceneKit Kit = new SceneKit();
        public readonly string SceneName;
        public readonly int Index;

        /// <summary>Parents: managers always on, managers LoadManager turns on one per frame, and the three canvases.</summary>
        public Transform Managers;
        public Transform LoadedManagers;
        public Transform MainCanvas;
        public Transform InGameCanvas;
        public Transform GameOverCanvas;

        public Camera MainCamera;
        public LoadManager LoadManager;
        public PlayerDataSaveManager SaveManager;

        public Planet(string sceneName)
        {
            SceneName = sceneName;
            int.TryParse(sceneName.Substring("NewPlay".Length), out Index);
        }

        partial void BuildLobby();
        partial void BuildMoney();
        partial void BuildBattle();
        partial void BuildProgress();
        partial void BuildSettings();
        partial void BuildAccount();
        partial void AfterWire();

        public void Build()
        {
            BuildCore();
            BuildTank();
            BuildLobby();
            BuildMoney();
            BuildBattle();
            BuildProgress();
            BuildSettings();
            BuildAccount();
            Kit.Wire();
            AfterWire();
        }

        /// <summary>
        /// A canvas of the scene, faded in and out by FadeInOutManager through its index; its own AllCanvasManager
        /// controls its canvas and group. A canvas that is not shown stays active, faded out, as FadeInOutManager finds
        /// only active ones.
        /// </summary>
        private Transform FadeCanvas(string name, int index, bool shown)
        {
            GameObject go = SceneKit.Obj(name);
            Canvas canvas = go.AddComponent<Canvas>();
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            AllCanvasManager all = Kit.Add<AllCanvasManager>(go);
            all.Set("controllingCanvas", new[] { canvas }).Set("controllingCanvasGroup", new[] { group });
            CanvasFadeInOut fade = Kit.Add<CanvasFadeInOut>(go);
            fade.Set("allCanvasManager", all).Set("canvasIndex", index).Set("fadeInTime", 0.5f).Set("fadeOutTime", 0.5f);
            canvas.enabled = shown;
            group.alpha = shown ? 1f : 0f;
            group.blocksRaycasts = shown;
            return go.transform;
        }

        private void BuildCore()
        {
            Managers = SceneKit.Obj("Managers").transform;
            // The store's listener keeps itself across scenes (a root), and starts before the shop is built.
            Kit.Share(Kit.Add<IAPManager>("IAPManager"));
            Kit.Share(Kit.Add<EventManager>("EventManager", Managers));
            Kit.Share(Kit.Add<ObserverManager>("ObserverManager", Managers));

            GameObject cameraObj = SceneKit.Obj("Main Camera");
            cameraObj.tag = "MainCamera";
            cameraObj.transform.position = new Vector3(0f, 0f, -10f);
            MainCamera = Kit.Share(cameraObj.AddComponent<Camera>());
            MainCamera.orthographicSize = 10f;
            CameraController cameraController = Kit.Share(Kit.Add<CameraController>(cameraObj));
            cameraController.Set("targetCamera", MainCamera).Set("zoomInTime", 0.3f).Set("zoomInSize", 10f)
                .Set("zoomOutTime", 0.3f).Set("zoomOutSize", 14f).Set("firstPos", cameraObj.transform.position);

            Kit.Share(Kit.Add<FadeInOutManager>("FadeInOutManager", Managers));
            MainCanvas = FadeCanvas("MainCanvas", ConstValue.FadeMainCanvasIndex, true);
            InGameCanvas = FadeCanvas("InGameCanvas", ConstValue.FadeInGameCanvasIndex, false);
            GameOverCanvas = FadeCanvas("GameOverCanvas", ConstValue.FadeGameOverCanvasIndex, false);

            Kit.Share(Kit.Add<AudioManager>("AudioManager", Managers)).Set("bgmClips", Clips("bgm", 2)).Set("sfxClips", Clips("sfx", 31));
            Kit.Share(Kit.Add<MessageManager>("MessageManager", MainCanvas));
            Kit.Share(Kit.Add<BackBtnManager>("BackBtnManager", Managers));
            Kit.Share(Kit.Add<CoinViewManager>("CoinViewManager", MainCanvas));
            Kit.Share(Kit.Add<GoodsEffectManager>("GoodsEffectManager", MainCanvas));
            BuildAlerts();

            LoadedManagers = SceneKit.Obj("LoadedManagers", null, false).transform;
            SaveManager = Kit.Share(Kit.Add<PlayerDataSaveManager>("PlayerDataSaveManager", LoadedManagers));
            Kit.Share(Kit.Add<FileIOManager>("FileIOManager", LoadedManagers));
            DataEditor editor = Kit.Share(Kit.Add<DataEditor>("DataEditor", LoadedManagers));
            Kit.Share(Kit.Add<BanCheck>("BanCheck", LoadedManagers));
            GameData.Fill(SaveManager);
            GameData.Fill(editor);
            DataLoadingPanel loadingPanel = Kit.Share(Kit.Add<DataLoadingPanel>("DataLoadingPanel", MainCanvas, false));
            loadingPanel.Set("maxTime", 3f);

            Kit.Share(Kit.Add<NewObjectPoolManager>("NewObjectPoolManager", Managers));
            Kit.Share(Kit.Add<EquipableItemManager>("EquipableItemManager", Managers));
            Kit.Share(Kit.Add<TutorialManager>("TutorialManager", MainCanvas));
            Kit.Share(Kit.Add<WeaponBtnManager>("WeaponBtnManager", MainCanvas));

            LoadManager = Kit.Add<LoadManager>("LoadManager", Managers);
            LoadManager.ManagerList = new System.Collections.Generic.List<GameObject> { LoadedManagers.gameObject };
        }

        /// <summary>Blank clips for the sound indices the scripts play (music 0-1, effects 0-30).</summary>
        private static AudioClip[] Clips(string prefix, int count)
        {
            AudioClip[] clips = new AudioClip[count];
            for (int i = 0; i < count; i++)
            {
                clips[i] = new AudioClip { name = prefix + i };
            }
            return clips;
        }

        /// <summary>AlertManager with one alert panel of each kind, in the order of AlertManager.EAlertType.</summary>
        private void BuildAlerts()
        {
            AlertManager alerts = Kit.Share(Kit.Add<AlertManager>("AlertManager", MainCanvas));
            BaseAlert msg = Alert<CallbackAlert>("MsgAlert", AlertManager.EAlertType.Msg, alerts.transform);
            BaseAlert goods = Alert<GoodsAlert>("GoodsAlert", AlertManager.EAlertType.Goods, alerts.transform);
            BaseAlert reward = Alert<RewardAlert>("RewardAlert", AlertManager.EAlertType.Reward, alerts.transform);
            BaseAlert ads = Alert<AdsAlrt>("AdsAlert", AlertManager.EAlertType.Ads, alerts.transform);
            BaseAlert callback = Alert<CallbackAlert>("CallbackAlert", AlertManager.EAlertType.Callback, alerts.transform);
            BaseAlert info = Alert<InfoAlert>("InfoAlert", AlertManager.EAlertType.Info, alerts.transform);
            alerts.Set("alertPanels", new[] { msg, goods, reward, ads, callback, info });
            alerts.Set("blockPanel", Kit.Add<BlockPanel>("BlockPanel", alerts.transform, false));
        }

        /// <summary>An alert is open while its own canvas is enabled.</summary>
        private T Alert<T>(string name, AlertManager.EAlertType type, Transform parent) where T : BaseAlert
        {
            GameObject go = SceneKit.Obj(name, parent);
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.enabled = false;
            T alert = Kit.Add<T>(go);
            alert.Set("alertType", type).Set("rootCanvas", canvas).Set("rectTrs", go.GetComponent<RectTransform>());
            if (alert is CallbackAlert)
            {
                GameObject input = SceneKit.Obj("InputField", go.transform);
                input.AddComponent<InputField>().placeholder = SceneKit.Obj("Placeholder", input.transform).AddComponent<Text>();
                Button priceBtn = Kit.Add<Button>("PriceBtn", go.transform);
                GoodsView(priceBtn.gameObject);
                alert.Set("messagePanel", Kit.Add<MessagePanelWrap>("MessagePanel", go.transform)).Set("priceBtn", priceBtn)
                    .Set("inputFieldPanel", Kit.Add<InputFieldPanelWrap>("InputFieldPanel", go.transform).Set("inputField", input.GetComponent<InputField>()));
            }
            return alert;
        }

        /// <summary>A price view with the coin, dia and ad icons.</summary>
        private GoodsView GoodsView(GameObject go)
        {
            GoodsView view = Kit.Add<GoodsView>(go);
            view.goodsSprites = new[] { Resources.Load<Sprite>("blank/coin"), Resources.Load<Sprite>("blank/dia"), Resources.Load<Sprite>("blank/ads") };
            return view;
        }
    }
}
