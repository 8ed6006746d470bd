// The host's ranking scene ("Ranking", opened from the lobby's ranking button, left back to the saved
// planet scene): the ranker list (RankingManager's rivals and the player's own row), a ranker's
// profile (rank, name, trophies, stage and rank, the tank with its weapons), and the managers they
// read: the save (loaded again in this scene), the rank data, the alerts and the item pool.
using System.Collections.Generic;
using Player.Host;
using PelranoScripts.Tank;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The ranking scene last built.</summary>
        public static Planet CurrentRanking { get; private set; }

        /// <summary>
        /// Each call builds a new scene and replaces the one held in CurrentRanking.
        /// </summary>
        private static void BuildRanking()
        {
            CurrentRanking = new Planet(Planet.RankingSceneName);
            CurrentRanking.BuildRankingScene();
        }
    }

    public sealed partial class Planet
    {
        public const string RankingSceneName = "Ranking";

        public RankingManager Rankers;
        public RankingViewManager RankingViews;
        public RankListGroup RankingList;
        public ProfileView Profile;
        public TankViewer ProfileTank;
        public Button RankingBackBtn;

        /// <summary>
        /// The steps run in order. The managers and canvas come first, then the alerts. The save
        /// and data editor exist before GameData.Fill reads them, and the item pool exists before
        /// RankingManager. Kit.Wire runs last, after every Kit.Add.
        /// </summary>
        public void BuildRankingScene()
        {
            Managers = SceneKit.Obj("Managers").transform;
            Kit.Share(Kit.Add<EventManager>("EventManager", Managers));
            // The audio manager gets 2 music clips and 31 sound-effect clips.
            Kit.Share(Kit.Add<AudioManager>("AudioManager", Managers)).Set("bgmClips", Clips("bgm", 2)).Set("sfxClips", Clips("sfx", 31));
            MainCanvas = SceneKit.Obj("RankingCanvas").transform;
            MainCanvas.gameObject.AddComponent<Canvas>();
            BuildAlerts();
            BuildMoneyAlerts();
            SaveManager = Kit.Share(Kit.Add<PlayerDataSaveManager>("PlayerDataSaveManager", Managers));
            Kit.Share(Kit.Add<FileIOManager>("FileIOManager", Managers));
            DataEditor editor = Kit.Share(Kit.Add<DataEditor>("DataEditor", Managers));
            Kit.Share(Kit.Add<BanCheck>("BanCheck", Managers));
            // Both Fill calls run only after the save manager and data editor have been added.
            GameData.Fill(SaveManager);
            GameData.Fill(editor);
            Kit.Share(Kit.Add<DataLoadingPanel>("DataLoadingPanel", MainCanvas, false)).Set("maxTime", 3f);
            RankGroupManager ranks = Kit.Share(Kit.Add<RankGroupManager>("RankGroupManager", Managers));
            GameData.Fill(ranks);
            // The rank group starts with an empty list. Its own canvas is created disabled on the
            // next lines.
            ranks.rankLists = new List<RankList>();
            Canvas rankCanvas = SceneKit.Obj("RankCanvas", ranks.transform).AddComponent<Canvas>();
            rankCanvas.enabled = false;
            ranks.Set("rootCanvas", rankCanvas);
            BuildItemPool();
            Rankers = Kit.Share(Kit.Add<RankingManager>("RankingManager", Managers));

            // The view manager sits under the main canvas and owns the title, the first panel and,
            // later, the profile panel.
            RankingViews = Kit.Share(Kit.Add<RankingViewManager>("RankingViewManager", MainCanvas));
            RankingViews.Set("nickNamePanel", Kit.Add<NickNamePanel>("TitleName", RankingViews.transform));
            RankingViewFirstPanel first = Kit.Add<RankingViewFirstPanel>("RankingPanel", RankingViews.transform);
            RankingList = Kit.Add<RankListGroup>("RankListGroup", first.transform);
            // Each row, and the player's own, is a button that opens that ranker's profile.
            GameObject row = Engine.Prefab("RankingView", go =>
            {
                // The row prefab joins its click to OnClickRankList through SavedClick, because
                // the list copies rows from this prefab.
                SavedClick.Join(go, Kit.Add<RankingView>(go).Set("nickNamePanel", Kit.Add<NickNamePanel>("NickName", go.transform)), nameof(RankingView.OnClickRankList));
            });
            RankingView mine = Kit.Add<RankingView>("MyRankingView", first.transform);
            mine.Set("nickNamePanel", Kit.Add<NickNamePanel>("NickName", mine.transform));
            // The player's own row is a single scene object, so its button listener is added
            // directly.
            Kit.Add<Button>(mine.gameObject).onClick.AddListener(mine.OnClickRankList);
            // New rows are placed under a Rows child of the list, and the player's own row is kept
            // apart as myRankList.
            RankingList.Set("rankListPrefab", row.GetComponent<RankingView>()).Set("rankListRoot", SceneKit.Obj("Rows", RankingList.transform).transform)
                .Set("myRankList", mine);
            first.Set("rankingListPanel", RankingList);
            Profile = BuildProfile(RankingViews.transform);
            // The panels order is the first panel, then the profile.
            RankingViews.Set("panels", new RankViewPanel[] { first, Profile });
            RankingBackBtn = Kit.Add<Button>("BackBtn", MainCanvas);
            RankingBackBtn.onClick.AddListener(RankingViews.OnClickBackBtn);
            Kit.Wire();
        }

        /// <summary>The profile panel (hidden until a row opens it) and the tank it shows, with one slot group per tank.</summary>
        private ProfileView BuildProfile(Transform parent)
        {
            ProfileView profile = Kit.Add<ProfileView>("ProfileView", parent);
            // A CanvasGroup with alpha 0 keeps the profile hidden until a row opens it.
            profile.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            profile.Set("cg", profile.GetComponent<CanvasGroup>());
            TitleProfile title = Kit.Add<TitleProfile>("TitleProfile", profile.transform);
            title.Set("nickNamePanel", Kit.Add<NickNamePanel>("NickName", title.transform));
            TrophyListsGroup trophies = Kit.Add<TrophyListsGroup>("TrophyListsGroup", profile.transform);
            List<TrophyList> rows = new List<TrophyList>();
            // One trophy row is made for each trophy, named by that trophy's index.
            foreach (DataTrophy trophy in GameData.Trophies)
            {
                rows.Add(Kit.Add<TrophyList>("TrophyList" + trophy.index, trophies.transform));
            }
            trophies.Set("trophyLists", rows);
            profile.Set("titleProfile", title).Set("trophyListsGroup", trophies)
                .Set("stageWithRankView", Kit.Add<StageWithRankView>("StageWithRankView", profile.transform));

            GameObject tank = SceneKit.Obj("ProfileTank");
            // One slot group is made for each tank in GameData.Tanks, in the same order.
            TankSlotGroup[] groups = new TankSlotGroup[GameData.Tanks.Count];
            for (int t = 0; t < groups.Length; t++)
            {
                groups[t] = SlotGroup(GameData.Tanks[t], tank.transform);
            }
            TireAnimationController tires = Kit.Add<TireAnimationController>("Tires", tank.transform);
            // Empty arrays give the profile tank no tire sprites and no skid marks.
            tires.Set("tireSrs", new SpriteRenderer[0]).Set("skidMarkMakers", new SkidMarkMaker[0]);
            ProfileTank = Kit.Add<TankViewer>(tank);
            ProfileTank.Set("tankSr", tank.AddComponent<SpriteRenderer>()).Set("tankShadowSr", SceneKit.Obj("Shadow", tank.transform).AddComponent<SpriteRenderer>())
                .Set("slotGroups", groups).Set("tireAnimationController", tires);
            return profile;
        }

        /// <summary>The pool the slots take their weapons from, and the bullet and effect pools the profile tank's weapons fire from.</summary>
        private void BuildItemPool()
        {
            // The bullet and effect pool groups take the shared Prefabs arrays, which the first
            // read of each builds.
            NewObjectPoolManager pools = Kit.Share(Kit.Add<NewObjectPoolManager>("NewObjectPoolManager", Managers));
            pools.Set("bulletPoolGroup", Group<BulletPoolGroup, BulletPool, BaseBullet>(pools.transform, "Bullets", Prefabs.Bullets))
                .Set("effectPoolGroup", Group<EffectPoolGroup, EffectPool, EffectController>(pools.transform, "Effects", Prefabs.Effects));
            Kit.Share(Kit.Add<DamageUiManager>("DamageUiManager", Managers));
            // Arms the weapons once the bullet pool group exists, so each ability's containBullet
            // is one of the pooled bullet prefabs.
            Prefabs.ArmWeapons();
            Kit.Share(Kit.Add<EquipableItemManager>("EquipableItemManager", Managers));
            GameObject prefab = Engine.Prefab("EquipableItem", go =>
            {
                EquipableItem item = Kit.Add<EquipableItem>(go);
                item.Set("spriteRenderes", new[] { SceneKit.Obj("Sprite", go.transform).AddComponent<SpriteRenderer>() });
            });
            EquipableItemPool pool = Kit.Add<EquipableItemPool>("EquipableItemPool", pools.transform);
            // The equipable item pool copies the EquipableItem prefab built just above.
            pools.Set("equipableItemPool", pool.Set("poolingPrefab", prefab.GetComponent<EquipableItem>()));
        }
    }
}
