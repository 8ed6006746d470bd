// The planet scene's battle: the in-game HUD with its pause panel, the joystick, the planet's spawner
// (pattern spawner, last-boss intro, paraos, supply boxes), the pools of bullets, enemies, bosses,
// attacks, effects, pickups, arrows, guides and buff icons, the damage numbers, the tank's tires,
// drones, built-in guns and split parts, and the bullet each weapon fires.
using System.Collections.Generic;
using Player.Host;
using PelranoScripts.Tank;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Planet
    {
        /// <summary>The planet scene whose spawner runs the supply-box mode (SecondSpawnManager).</summary>
        public const int SupplyPlanet = 5;

        /// <summary>
        /// The spawner component that SpawnerObject picks for this planet, also handed to
        /// Kit.Share.
        /// </summary>
        public MonsterSpawnManager Spawner;
        public NewInGameUIManager Hud;
        public JoystickController Joystick;
        public Button PauseButton;
        public Button ResumeButton;
        public Button QuitButton;
        public Button RestartButton;

        /// <summary>
        /// Builds the battle half of the scene in a fixed order: collision rules, the HUD and
        /// joystick, the spawner and its planet-specific parts, the pools, the tank parts, and
        /// Prefabs.ArmWeapons last.
        /// </summary>
        partial void BuildBattle()
        {
            // The project's collision matrix: bullets touch neither the tank (default layer) nor other bullets.
            Physics2D.IgnoreLayerCollision(Prefabs.BulletLayer, 0);
            Physics2D.IgnoreLayerCollision(Prefabs.BulletLayer, Prefabs.BulletLayer);

            BuildHud();
            // The joystick is a 200 by 200 rect with a canvas group on the in-game canvas, and its
            // JoystickController is added after both exist.
            GameObject stick = SceneKit.Obj("Joystick", InGameCanvas);
            stick.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
            stick.AddComponent<CanvasGroup>();
            Joystick = Kit.Add<JoystickController>(stick);
            // The damage numbers get their own canvas at the scene root rather than under
            // InGameCanvas, and its DamageUiManager goes to Kit.Share like the other managers.
            GameObject damageCanvas = SceneKit.Obj("DamageCanvas");
            damageCanvas.AddComponent<Canvas>();
            Kit.Share(Kit.Add<DamageUiManager>(damageCanvas));

            // SpawnerObject adds the planet's spawner subclass. The OsirisSpawnManager test below
            // only matches when Spawner is that subclass component.
            Spawner = Kit.Share((MonsterSpawnManager)Kit.Add<MonsterSpawnManager>(SpawnerObject()));
            // The enemy list starts empty on every build.
            Spawner.ingameEnemies = new List<Component>();
            Spawner.enemyPatternSpawner = Kit.Add<EnemyPatternSpawner>("EnemyPatternSpawner", Managers);
            // The intro parent starts inactive. Its child's controller plays LastBossIntro for 1.5
            // s and calls SkipAnim at its end, and the Skip trigger moves to LastBossOutro, which
            // calls SetActiveParentFalse after 0.3 s.
            Spawner.lastBossAnimationParentObj = SceneKit.Obj("LastBossIntro", InGameCanvas, false);
            // The last boss's intro runs while the game is frozen (time scale 0), so its animator runs in unscaled time.
            SceneKit.Animate(Kit.Add<LastBossAnimation>("Animation", Spawner.lastBossAnimationParentObj.transform).gameObject, new RuntimeAnimatorController()
                .State("LastBossIntro", 1.5f, false, (1.5f, "SkipAnim"))
                .State("LastBossOutro", 0.3f, false, (0.3f, "SetActiveParentFalse"))
                .Transition("Skip", true, "LastBossOutro"), AnimatorUpdateMode.UnscaledTime);
            // Only the Osiris kind, Index 4 in SpawnerObject, gets a ParaoMaker, with a single
            // Stone object as its boss image list and two summon helpers on the maker's own
            // object.
            if (Spawner is OsirisSpawnManager osiris)
            {
                osiris.paraoMaker = Kit.Add<ParaoMaker>("ParaoMaker", Managers).Set("bossImgs", new[] { SceneKit.Obj("Stone", Managers) });
                GameObject maker = osiris.paraoMaker.gameObject;
                osiris.paraoMaker.Set("animationHelpers", new[] { Prefabs.Anim(maker.transform, "Summon0", false), Prefabs.Anim(maker.transform, "Summon1", false) });
            }
            // Index 5 is also the index whose spawner kind is SecondSpawnManager, so the supplier
            // manager and its box prefab exist only for that spawner.
            if (Index == SupplyPlanet)
            {
                Kit.Share(Kit.Add<SupplierManager>("SupplierManager", Managers)).Set("boxObj", Prefabs.Box);
            }
            // BuildPools reads Index again, so the boss pools match the planet whose spawner was
            // picked above.
            Kit.Share(Kit.Add<ResourceManager>("ResourceManager", Managers));
            BuildPools();
            BuildTankParts();
            Prefabs.ArmWeapons();
        }

        /// <summary>Each planet scene has its own spawner kind, in the order of the planets.</summary>
        private GameObject SpawnerObject()
        {
            // Index picks the spawner from this array. Index 4 adds OsirisSpawnManager and Index 5
            // adds SecondSpawnManager. Any Index above 5 is clamped to 5, and any negative Index
            // to 0.
            System.Type[] kinds = { typeof(MonsterSpawnManager), typeof(DeadRoadSpawnManager), typeof(DeadCitySpawnManager),
                typeof(HellspitalSpawnManager), typeof(OsirisSpawnManager), typeof(SecondSpawnManager) };
            GameObject go = SceneKit.Obj("MonsterSpawnManager", Managers);
            go.AddComponent(kinds[Mathf.Clamp(Index, 0, kinds.Length - 1)]);
            return go;
        }

        /// <summary>The HUD: gauges, wave and score texts, boss gauge, warnings, buffs, the start animation and the pause panel.</summary>
        private void BuildHud()
        {
            // The HUD manager is created and shared first because every part below is parented to
            // its transform and set on its fields.
            Hud = Kit.Share(Kit.Add<NewInGameUIManager>("NewInGameUIManager", InGameCanvas));
            Transform hud = Hud.transform;
            // Four warning backgrounds, WarningBack0 to WarningBack3, start inactive and reach
            // WarningBackGroup as one array in that order.
            GameObject[] backs = new GameObject[4];
            for (int i = 0; i < backs.Length; i++)
            {
                backs[i] = SceneKit.Obj("WarningBack" + i, hud, false);
            }
            Hud.warningBackGroup = Kit.Add<WarningBackGroup>("WarningBackGroup", hud).Set("warningBackObjs", backs);
            Hud.lastBossStatus = Kit.Add<LastBossStatusView>("LastBossStatus", hud, false);
            // The pause panel starts inactive. Only the pause button sits directly on the HUD;
            // resume, quit and restart are children of the panel handed over as pausePanelObj.
            GameObject pause = SceneKit.Obj("PausePanel", hud, false);
            PauseButton = HudButton("PauseBtn", hud, Hud.OnClickPauseBtn);
            ResumeButton = HudButton("ResumeBtn", pause.transform, Hud.OnClickBackBtn);
            QuitButton = HudButton("QuitBtn", pause.transform, Hud.OnClickQuitBtn);
            RestartButton = HudButton("RestartBtn", pause.transform, Hud.OnClickRestartBtn);
            // enemyView is the boss gauge, created inactive. The chained Set calls fill waveView,
            // enemyView, startAnim and pausePanelObj on Hud.
            Hud.Set("waveView", Kit.Add<WaveView>("WaveView", hud)).Set("enemyView", Kit.Add<GageView>("BossGage", hud, false))
                .Set("startAnim", StartAnimation(hud)).Set("pausePanelObj", pause);
            Kit.Share(Kit.Add<BuffView>("BuffView", hud));
        }

        /// <summary>The run's intro: its first clip wooshes and moves to the next, which wooshes again and hides the intro.</summary>
        private StartInGameAnimation StartAnimation(Transform hud)
        {
            // The intro starts inactive. StartIntro lasts 0.6 s and fires MoveToNext at its end,
            // then StartNext lasts another 0.6 s and hides it, about 1.2 s in all.
            StartInGameAnimation intro = Kit.Add<StartInGameAnimation>("StartAnimation", hud, false);
            return intro.Set("anim", SceneKit.Animate(intro.gameObject, new RuntimeAnimatorController()
                .State("StartIntro", 0.6f, false, (0f, "PlayWooshAsFirst"), (0.6f, "MoveToNext"))
                .State("StartNext", 0.6f, false, (0f, "PlayWooshAsSecond"), (0.6f, "SetActiveFalse"))
                .Transition("MoveToNext", true, "StartNext")));
        }

        /// <summary>
        /// Creates a named child button and adds the HUD handler as a runtime listener.
        /// </summary>
        private Button HudButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Kit.Add<Button>(name, parent);
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>The pools on NewObjectPoolManager, each kind's pool under its group in index order.</summary>
        private void BuildPools()
        {
            // NewObjectPoolManager is fetched from Kit, so it must already be shared before
            // BuildBattle runs. Every group and single pool is created under its transform.
            NewObjectPoolManager pools = Kit.Shared<NewObjectPoolManager>();
            Transform root = pools.transform;
            // Each group holds one pool per prefab in list order, so the third entry of
            // Prefabs.Bullets is pooled by bulletPoolGroup.pools[2]. The boss group uses only this
            // planet's bosses.
            pools.Set("bulletPoolGroup", Group<BulletPoolGroup, BulletPool, BaseBullet>(root, "Bullets", Prefabs.Bullets))
                .Set("enemiesPoolGroup", Group<EnemiesPoolGroup, EnemyPool, IngameEnemy>(root, "Enemies", Prefabs.Enemies))
                .Set("bossPoolGroup", Group<BossPoolGroup, BossPool, IngameBoss>(root, "Bosses", Prefabs.BossesOf(Index)))
                .Set("enemyAttackPoolGroup", Group<EnemyAttackPoolGroup, EnemyAttackPool, IngameEnemyAttack>(root, "Attacks", Prefabs.Attacks))
                .Set("effectPoolGroup", Group<EffectPoolGroup, EffectPool, EffectController>(root, "Effects", Prefabs.Effects))
                .Set("ingameItemPoolGroup", Group<IngameItemPoolGroup, IngameItemPool, IngameItem>(root, "Pickups", Prefabs.Pickups))
                .Set("arrowWarningPool", Pool<ArrowWarningPool, WarningArrow>(root, Prefabs.Arrow))
                .Set("attackAreaGuidePool", Pool<AttackAreaGuidePool, AttackAreaGuide>(root, Prefabs.Guide))
                .Set("buffListPool", Pool<BuffListPool, BuffList>(root, Prefabs.Buff))
                .Set("damageUIPool", Pool<DamageUIPool, DamageUI>(root, Prefabs.DamageNumber));
            // Enemy prefabs are registered under their index, for example prefabs/enemy/0, the
            // same index their pool has in enemiesPoolGroup.
            for (int i = 0; i < Prefabs.Enemies.Length; i++)
            {
                Resources.Register("prefabs/enemy/" + i, Prefabs.Enemies[i].gameObject);
            }
            // The boss keys come from the same BossesOf(Index) list as the boss pool group, so
            // prefabs/boss/i and bossPoolGroup.pools[i] hold the same prefab. An empty list
            // registers nothing.
            IngameBoss[] bosses = Prefabs.BossesOf(Index);
            for (int i = 0; i < bosses.Length; i++)
            {
                Resources.Register("prefabs/boss/" + i, bosses[i].gameObject);
            }
        }

        /// <summary>
        /// Builds a named group object under parent and gives it a new pools list with one pool per
        /// prefab through Pool. An empty prefab list gives a group with an empty list.
        /// </summary>
        private static TGroup Group<TGroup, TPool, T>(Transform parent, string name, IList<T> prefabs)
            where TGroup : PoolGroup<TPool> where TPool : GenericObjectPool<T> where T : Component
        {
            TGroup group = SceneKit.Obj(name, parent).AddComponent<TGroup>();
            group.pools = new List<TPool>();
            foreach (T prefab in prefabs)
            {
                group.pools.Add(Pool<TPool, T>(group.transform, prefab));
            }
            return group;
        }

        /// <summary>
        /// Each pool object is named after its prefab plus Pool, so a prefab named Arrow gives
        /// ArrowPool, and it is set to allocate 2 objects.
        /// </summary>
        private static TPool Pool<TPool, T>(Transform parent, T prefab) where TPool : GenericObjectPool<T> where T : Component
        {
            return SceneKit.Obj(prefab.name + "Pool", parent).AddComponent<TPool>().Set("poolingPrefab", prefab).Set("allocateCount", 2);
        }

        /// <summary>The tanks' drones and the split parts of the heavy tanks (4 on).</summary>
        private void BuildTankParts()
        {
            // slotGroups is read from TankManager's field by name through Inspector. The group
            // index t is the tank index used for the heavy-tank test below.
            TankSlotGroup[] groups = Inspector.Get<TankSlotGroup[]>(TankManager, "slotGroups");
            for (int t = 0; t < groups.Length; t++)
            {
                foreach (TankSlot slot in groups[t].tankSlots)
                {
                    // A drone slot gets a BaseDron on its own object, which keeps the slot's local
                    // position as firstPos, the group object as SlotGroup, and a spin speed of 90.
                    if (slot is DronSlot)
                    {
                        slot.gameObject.AddComponent<BaseDron>().Set("SlotGroup", groups[t].gameObject)
                            .Set("firstPos", slot.transform.localPosition).Set("spinSpeed", 90f);
                    }
                }
                // The t >= 4 test is part of the loop condition. Groups 0 to 3 run no iteration,
                // and each group from 4 on gets exactly two parts, SplitPart0 and SplitPart1, with
                // splitIndex 0 and 1.
                for (int i = 0; t >= 4 && i < 2; i++)
                {
                    GameObject part = SceneKit.Obj("SplitPart" + i, groups[t].transform);
                    // Each part has its own sprite renderer, a child Shadow renderer, and the
                    // shared split prefab.
                    part.AddComponent<SplitableTankParts>().Set("splitIndex", i).Set("partsSr", part.AddComponent<SpriteRenderer>())
                        .Set("shadowSr", SceneKit.Obj("Shadow", part.transform).AddComponent<SpriteRenderer>()).Set("splitPrefab", Prefabs.Split);
                }
            }
        }
    }
}
