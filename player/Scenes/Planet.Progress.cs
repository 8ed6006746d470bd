// The planet scene's progress: the results of a run (the game-over panels and the damage share),
// the planets (the swiper), the rank rewards and the rank badge, the door to the ranking scene,
// the achievements, the leaderboard and the social login with its guide.
using System.Collections.Generic;
using AlsaVo;
using Player.Host;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        public GameOverUIManager GameOver;
        /// <summary>The game-over buttons: the reward, the lucky reward with an ad, play again.</summary>
        public Button RewardBtn, LuckyRewardBtn, PlayAgainBtn;
        public PlanetManager Planets;
        public Button PlanetBackBtn;
        public RankGroupManager Ranks;
        public RankView RankBadge;
        public Button RankingBtn;
        public AutoActiveWithSocialLogin SocialLogin;
        public Button SocialLoginBtn, SocialGuideBtn;

        partial void BuildProgress()
        {
            BuildResults();
            BuildPlanets();
            BuildRanks();
            Kit.Share(Kit.Add<AchievementManager>("AchievementManager", Managers));
            BuildSocial();
        }

        /// <summary>The game-over canvas: its panel (an animator whose clip calls back into it), its buttons and the damage share rows.</summary>
        private void BuildResults()
        {
            Kit.Share(Kit.Add<ScoreCalculator>("ScoreCalculator", Managers));
            Kit.Share(Kit.Add<CoinCalculator>("CoinCalculator", Managers));
            GameOver = Kit.Share(Kit.Add<GameOverUIManager>("GameOverUIManager", GameOverCanvas));
            Transform panel = GameOver.transform;
            LuckyRewardBtn = Kit.Add<Button>("LuckyCoinBtn", panel);
            LuckyRewardBtn.onClick.AddListener(GameOver.OnClickAdsBtn);
            RewardBtn = Kit.Add<Button>("RewardBtn", panel);
            RewardBtn.onClick.AddListener(GameOver.OnClickNormalRewardBtn);
            PlayAgainBtn = Kit.Add<Button>("PlayBtn", panel);
            PlayAgainBtn.onClick.AddListener(GameOver.OnClickPlayBtn);
            // The timed ad offer: its watch and quit buttons are onClick entries saved in the prefab.
            GameObject rewardPanel = Engine.Prefab("RewardDiaPanel", go =>
            {
                RandomAdsReward offer = Kit.Add<RandomAdsReward>(go).Set("anim", SceneKit.Animate(go, Prefabs.RandomAdsClips));
                foreach (string handler in new[] { nameof(RandomAdsReward.OnClickWatchAds), nameof(RandomAdsReward.OnClickQuit) })
                {
                    SavedClick.Join(SceneKit.Obj(handler.Substring("OnClick".Length) + "Btn", go.transform), offer, handler);
                }
            });
            RuntimeAnimatorController gameOverClips = new RuntimeAnimatorController().State("Idle", 1f, true)
                .State("GameOverIntro", 1f, false, (0.2f, "PlayPopUpAs"), (0.5f, "PlayFallAs"), (1f, "UpdateNewBestScore"))
                .State("BtnUp", 0.5f, false, (0.5f, "SetAnimActiveFalse")).Transition("BtnUp", true, "BtnUp");
            GameOver.Set("gameoverAnim", SceneKit.Animate(GameOver.gameObject, gameOverClips)).Set("luckyCoinButton", LuckyRewardBtn)
                .Set("rewardDiaPanelObj", rewardPanel);

            GunDamageCalculator damage = Kit.Share(Kit.Add<GunDamageCalculator>("GunDamageCalculator", GameOverCanvas));
            GameObject row = Engine.Prefab("GunDamageList", go => Kit.Add<GunDamageList>(go).Set("imageGroup", ItemImages(go.transform)));
            damage.Set("prefab", row.GetComponent<GunDamageList>()).Set("gunDmgLists", new GunDamageList[0])
                .Set("rootObj", SceneKit.Obj("GunDamageRoot", damage.transform).AddComponent<RectTransform>());
        }

        /// <summary>The planet panel: its own canvas (off until opened) with the swiper, one PlanetList page per planet made at run time.</summary>
        private void BuildPlanets()
        {
            Planets = Kit.Share(Kit.Add<PlanetManager>("PlanetManager", MainCanvas));
            GameData.Fill(Planets);
            GameObject panel = SceneKit.Obj("PlanetCanvas", Planets.transform);
            panel.AddComponent<RectTransform>();
            Canvas canvas = panel.AddComponent<Canvas>();
            canvas.enabled = false;
            panel.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
            GameObject swiperObj = SceneKit.Obj("Swiper", panel.transform);
            swiperObj.AddComponent<RectTransform>().sizeDelta = new Vector2(1080f, 900f);
            swiperObj.AddComponent<ScrollRect>();
            Planets.swiperWrapper = swiperObj.AddComponent<SwiperWrapper>();
            Planets.swiperWrapper.content = SceneKit.Obj("Content", swiperObj.transform).AddComponent<RectTransform>();
            GameObject page = Engine.Prefab("PlanetList", go =>
            {
                go.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 800f);
                go.AddComponent<CanvasGroup>();
                Kit.Add<PlanetList>(go);
            });
            Planets.Set("rootCanvas", canvas).Set("rootTrs", Planets.swiperWrapper.content).Set("planetListPrefab", page.GetComponent<PlanetList>());
            PlanetBackBtn = Kit.Add<Button>("BackBtn", panel.transform);
            PlanetBackBtn.onClick.AddListener(Planets.OnClickBackBtn);
        }

        /// <summary>The rank panel (a row per rank and the player's info rows), the lobby's rank badge and the ranking scene's door.</summary>
        private void BuildRanks()
        {
            Ranks = Kit.Share(Kit.Add<RankGroupManager>("RankGroupManager", MainCanvas));
            GameData.Fill(Ranks);
            Canvas canvas = SceneKit.Obj("RankCanvas", Ranks.transform).AddComponent<Canvas>();
            canvas.enabled = false;
            Ranks.Set("rootCanvas", canvas);
            Ranks.infoListGroup = Kit.Add<InfoListGroup>("InfoListGroup", canvas.transform);
            Ranks.infoListGroup.Set("infoLists", new InfoList[]
            {
                Kit.Add<RankInfo>("RankInfo", Ranks.infoListGroup.transform), Kit.Add<BestScoreInfo>("BestScoreInfo", Ranks.infoListGroup.transform),
                Kit.Add<PlanetInfo>("PlanetInfo", Ranks.infoListGroup.transform), Kit.Add<ZombieKillCountInfo>("ZombieKillCountInfo", Ranks.infoListGroup.transform),
                Kit.Add<GamePlayCountInfo>("GamePlayCountInfo", Ranks.infoListGroup.transform),
            });
            Ranks.rankLists = new List<RankList>();
            foreach (RankData rank in GameData.RankDatas)
            {
                RankList row = Kit.Add<RankList>("RankList" + rank.index, canvas.transform);
                GameObject claim = SceneKit.Obj("GetRewardBtn", row.transform);
                Kit.Add<Button>(claim).onClick.AddListener(row.OnClickGetReward);
                row.Set("rewardImgGroup", ItemImages(row.transform)).Set("rewardGetBtnImg", Kit.Add<Image>(claim))
                    .Set("fillImg", Kit.Add<Image>("Fill", SceneKit.Obj("Gauge", row.transform).transform))
                    .Set("goodsSprite", new[] { new Sprite { name = "coin" }, new Sprite { name = "dia" } });
                Ranks.rankLists.Add(row);
            }
            Kit.Add<Button>("BackBtn", canvas.transform).onClick.AddListener(Ranks.OnClickBackBtn);

            RankBadge = Kit.Add<RankView>("RankView", MainCanvas);
            RankBadge.Set("imageGroup", ItemImages(RankBadge.transform)).Set("nickNamePanel", Kit.Add<NickNamePanel>("NickName", RankBadge.transform));
            Kit.Add<Button>(RankBadge.gameObject).onClick.AddListener(RankBadge.OnClickRankPanel);

            RankingBtn = Kit.Add<Button>("RankingBtn", MainCanvas);
            LoadScene door = Kit.Add<LoadScene>(RankingBtn.gameObject);
            RankingBtn.onClick.AddListener(() => door.LoadSceneByName(RankingSceneName));
        }

        /// <summary>The social login button and its guide, shown while signed out; the leaderboard and achievement buttons.</summary>
        private void BuildSocial()
        {
            SocialLogin = Kit.Share(Kit.Add<AutoActiveWithSocialLogin>("AutoActiveWithSocialLogin", MainCanvas));
            SocialLoginBtn = Kit.Add<Button>("SocialLoginBtn", SocialLogin.transform);
            SocialLoginBtn.onClick.AddListener(Buttons.OnClickSocialLoginBtn);
            SocialGuideBtn = Kit.Add<Button>("SocialGuideBtn", SocialLogin.transform);
            SocialGuideBtn.onClick.AddListener(Kit.Add<SocialGuide>(SocialGuideBtn.gameObject).OnClickSocialGuide);
            SocialLogin.Set("showWhenLogin", new[] { SceneKit.Obj("SignedIn", SocialLogin.transform) })
                .Set("showWhenLogout", new[] { SocialLoginBtn.gameObject, SocialGuideBtn.gameObject });
        }

        /// <summary>An item's picture group with one image (the data has one sprite an item).</summary>
        private ImageGroupInSlot ItemImages(Transform parent)
        {
            ImageGroupInSlot group = Kit.Add<ImageGroupInSlot>("ItemImages", parent);
            return group.Set("itemImgs", new[] { Kit.Add<Image>("ItemImg", group.transform) });
        }
    }
}
