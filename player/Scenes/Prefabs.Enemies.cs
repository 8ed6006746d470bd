// The enemy, enemy-attack and boss prefabs, in the order of their pools: the enemy indices the
// spawners ask for (0 zombie, 1 mad, 2 line walker, 3 bomber, 4 spitter, 5 dog, 6-8 semi-bosses,
// 9 box, 10 mummy, 11 parao), the attack indices (0 puddle, 1 spit, 2 zombie bullet, 3 explosion,
// 4 boss spit, 5 sphinx, 6 magic bolt) and the bosses by the stage table's boss_Index (3 is the
// planet's last boss).
using System;
using Player.Host;
using UnityEngine;

namespace Player
{
    public static partial class Prefabs
    {
        /// <summary>
        /// Each cache is filled by the first read of its property and kept for later reads.
        /// </summary>
        private static IngameEnemy[] enemies;
        private static IngameEnemyAttack[] attacks;
        private static IngameBoss[] bosses;
        private static IngameBoss[] lastBosses;

        public static IngameEnemy[] Enemies
        {
            get
            {
                // Array position is the enemy pool index the spawners use. The size sets both
                // sides of the square trigger, and the speed is the starting move speed.
                return enemies ?? (enemies = new IngameEnemy[]
                {
                    Unit<IngameEnemy>("Zombie", 0.5f, 1f),
                    Unit<IngameMadEnemy>("MadZombie", 0.5f, 1.2f),
                    Unit<IngameWalkEnemy>("WalkZombie", 0.5f, 1.5f),
                    Unit<InGameExplosionEnemy>("BombZombie", 0.5f, 1f),
                    Unit<InGameSpitEnemy>("SpitZombie", 0.5f, 0.8f, (e, go) => e.Set("animationHelper", Anim(go.transform, "Anim"))),
                    Unit<InGameDogEnemy>("Dog", 0.6f, 1.5f, (e, go) => e.Set("animationHelper", Anim(go.transform, "Anim")).Set("patternAnimationHelper", Anim(go.transform, "Pattern", false))),
                    Unit<IngameEnemy>("BigZombie", 0.9f, 0.8f, (e, go) => e.isSemiBoss = true),
                    Unit<InGameExplosionEnemy>("BigBombZombie", 0.9f, 0.8f, (e, go) => e.isSemiBoss = true),
                    Unit<InGameSpitEnemy>("BigSpitZombie", 0.9f, 0.6f, (e, go) => { e.isSemiBoss = true; e.Set("animationHelper", Anim(go.transform, "Anim")); }),
                    Unit<IngameBoxEnemy>("BoxZombie", 0.6f, 1f),
                    Unit<IngameMummy>("Mummy", 0.6f, 0.6f, (e, go) => e.Set("animationHelper", Anim(go.transform, "Anim"))),
                    Unit<IngameParao>("Parao", 0.8f, 0.5f, (e, go) => e.Set("animationHelper", Anim(go.transform, "Anim")).Set("attackGuide", SceneKit.Obj("AttackGuide", go.transform, false))),
                });
            }
        }

        /// <summary>
        /// Attack arguments are trigger size, move speed, life time and whether the attack is
        /// throughable.
        /// </summary>
        public static IngameEnemyAttack[] Attacks
        {
            get
            {
                return attacks ?? (attacks = new IngameEnemyAttack[]
                {
                    Attack<IngameEnemyAttack>("Puddle", 0.6f, 0f, 3f, true),
                    Attack<IngameEnemyAttack>("Spit", 0.3f, 3f, 3f, false),
                    Attack<ZombieBullet>("ZombieBullet", 0.3f, 4f, 4f, false),
                    Attack<InGameExplosionByZombie>("Explosion", 1.2f, 0f, 0.5f, true),
                    Attack<BossSpit>("BossSpit", 0.5f, 3f, 3f, false, (a, go) => go.layer = EnemyLayer),
                    Attack<IngameShinxAttack>("SphinxAttack", 0.8f, 0f, 2f, true, (a, go) => a.Set("anim", SceneKit.Animate(go,
                        new RuntimeAnimatorController().State("SphinxAttack", 1f, false, (0.5f, "MakeMummy"))))),
                    Attack<ZombieMagicBolt>("MagicBolt", 0.3f, 4f, 4f, false),
                });
            }
        }

        /// <summary>The regular bosses, boss_Index 0 to 2; the planets whose spawner casts every boss to LastIngameBoss (Hellspital, Osiris) get last-boss kinds.</summary>
        public static IngameBoss[] Bosses
        {
            get
            {
                // Slots 0 to 2 are the regular bosses. Slot 3 is the rank boss, and slot 4 is the
                // last-boss kind that BossesOf places in every regular slot for planets 3 and 4.
                return bosses ?? (bosses = new IngameBoss[]
                {
                    Unit<IngameBoss>("Boss0", 1.5f, 0.5f),
                    Unit<IngameBoss>("Boss1", 1.5f, 0.6f),
                    Unit<IngameBoss>("Boss2", 1.5f, 0.7f),
                    Unit<RankBoss>("RankBoss", 1.5f, 0.5f),
                    Unit<LastIngameBoss>("MadBoss", 1.5f, 0.5f, Last),
                });
            }
        }

        /// <summary>Each planet's last boss (boss_Index 3), by planet index; the supply-box planet meets the first one again.</summary>
        public static IngameBoss[] LastBosses
        {
            get
            {
                // Position is the planet index that BossesOf looks up. Every last boss first gets
                // the state colours from Last, then its own helpers.
                return lastBosses ?? (lastBosses = new IngameBoss[]
                {
                    Unit<LastBoss0>("LastBoss0", 2f, 0.6f, (b, go) =>
                    {
                        Last(b, go);
                        b.Set("animationHelper", Anim(go.transform, "Body")).Set("pukerAnimationHelper", Anim(go.transform, "Puker"))
                            .Set("patternAnimationHelper", Anim(go.transform, "Pattern", false)).Set("cuzMakePosTrs", go.transform);
                    }),
                    Unit<LastBoss1>("LastBoss1", 2f, 0.5f, (b, go) =>
                    {
                        Last(b, go);
                        // Anims leaves only the first of the three pattern helpers active. The
                        // next line turns that one off too, so all three start hidden.
                        b.Set("animationHelper", Anim(go.transform, "Body")).Set("patternAnimationHelper", Anims(go.transform, "Pattern", 3));
                        ((AnimationHelper[])Inspector.Get(b, "patternAnimationHelper"))[0].gameObject.SetActive(false);
                    }),
                    Unit<LastBoss2>("LastBoss2", 2f, 0.5f, (b, go) =>
                    {
                        Last(b, go);
                        b.Set("animationHelper", Anim(go.transform, "Body")).Set("patternAnimationHelper", Anim(go.transform, "Pattern", false))
                            .Set("orderTrs", go.transform).Set("shootTrs", go.transform);
                    }),
                    Unit<LastBoss3>("LastBoss3", 2f, 0.5f, (b, go) =>
                    {
                        Last(b, go);
                        // Anims activates only helper 0; the next line also turns on helper 1, so
                        // two of the six start visible.
                        AnimationHelper[] anims = Anims(go.transform, "Anim", 6);
                        anims[1].gameObject.SetActive(true);
                        // The laser is a child of helper 4 with speed 0, so it does not follow the
                        // tank, and a life time of -1. It is added without Track, unlike the
                        // top-level attacks.
                        IngameEnemyAttack laser = AttackOn<IngameEnemyAttack>(SceneKit.Obj("Laser", anims[4].transform), 0.5f, 0f, -1f, true);
                        b.Set("animationHelpers", anims).Set("layser", laser).Set("orderTrs", go.transform).Set("shootTrs", go.transform)
                            .Set("liquidColors", new[] { Color.white, Color.green, Color.magenta });
                    }),
                    Unit<LastBoss4>("LastBoss4", 2f, 0f, (b, go) =>
                    {
                        Last(b, go);
                        // The head attack sits on an inactive child. Its animator clip switches it
                        // on and off through the StartHeadAttack and StopHeadAttack events.
                        IngameOsirisHeadAttack head = AttackOn<IngameOsirisHeadAttack>(SceneKit.Obj("Head", go.transform, false), 0.6f, 0f, -1f, true);
                        // Each attack pattern's clip opens and closes the head attack.
                        b.Set("anim", SceneKit.Animate(go, new RuntimeAnimatorController().State("Idle", 1f, true)
                            .State("HeadAttack", 0.8f, false, (0.1f, "StartHeadAttack"), (0.7f, "StopHeadAttack"))
                            .Transition("AttackIndex", 1, "HeadAttack").Transition("AttackIndex", 2, "HeadAttack").Transition("AttackIndex", 3, "HeadAttack")));
                        // A single helper, active because Anims turns on index 0. The two stones
                        // start inactive and are listed for the boss to turn on after its intro.
                        b.Set("animationHelpers", Anims(go.transform, "Anim", 1)).Set("headAttack", head).Set("mouthTrs", go.transform)
                            .Set("objsToTurnOnAfterIntro", new[] { SceneKit.Obj("Stone0", go.transform, false), SceneKit.Obj("Stone1", go.transform, false) });
                    }),
                });
            }
        }

        /// <summary>The boss pools of a planet, by boss_Index.</summary>
        public static IngameBoss[] BossesOf(int planet)
        {
            // A planet index past the five last bosses falls back to the first one; for example,
            // planet 5 gets LastBoss0.
            IngameBoss last = LastBosses[planet < LastBosses.Length ? planet : 0];
            // Planets 3 and 4 put MadBoss in all three regular slots, so each of their regular
            // bosses is a LastIngameBoss.
            if (planet == 3 || planet == 4)
            {
                // A new array is built on each call, but its elements are the shared cached
                // prefabs.
                return new[] { Bosses[4], Bosses[4], Bosses[4], last };
            }
            return new[] { Bosses[0], Bosses[1], Bosses[2], last };
        }

        /// <summary>
        /// The three colours are white, yellow and red, in that order.
        /// </summary>
        private static void Last(LastIngameBoss boss, GameObject go)
        {
            boss.Set("stateColors", new[] { Color.white, Color.yellow, Color.red });
        }

        /// <summary>An enemy on the enemy layer with its box trigger and its speed (move_speed and the firstMoveSpeed Init restores).</summary>
        private static T Unit<T>(string name, float size, float speed, Action<T, GameObject> extra = null) where T : IngameEnemy
        {
            T made = null;
            Make(name, (go, kit) =>
            {
                go.layer = EnemyLayer;
                made = kit.Add<T>(go);
                // Both speeds get the same value, so the speed the boss restores on Init equals
                // its starting speed.
                made.move_speed = made.firstMoveSpeed = speed;
                made.isNeedToShowDmg = true;
                // The trigger is a square of side size with no body. For example, a boss gets a
                // 1.5 × 1.5 box.
                made.Set("sr", go.AddComponent<SpriteRenderer>()).Set("colliderItsef", Trigger(go, size, size));
                extra?.Invoke(made, go);
            });
            return made;
        }

        /// <summary>
        /// AttackOn adds the component with AddComponent instead of kit.Add, so this prefab path
        /// registers it with Track itself.
        /// </summary>
        private static T Attack<T>(string name, float size, float speed, float lifeTime, bool through, Action<T, GameObject> extra = null) where T : IngameEnemyAttack
        {
            T made = null;
            Make(name, (go, kit) =>
            {
                made = AttackOn<T>(go, size, speed, lifeTime, through);
                kit.Track(made);
                extra?.Invoke(made, go);
            });
            return made;
        }

        /// <summary>An attack: lookAt follows the tank only when it moves; throughable attacks stay when they touch the tank.</summary>
        private static T AttackOn<T>(GameObject go, float size, float speed, float lifeTime, bool through) where T : IngameEnemyAttack
        {
            // Shared by the attack prefabs and by attacks placed on boss children, which receive
            // no Track call.
            T made = go.AddComponent<T>();
            made.move_speed = made.firstMoveSpeed = speed;
            made.isThroughable = through;
            // Zero-speed attacks never turn to face the target. These are the puddle, explosion,
            // sphinx attack, laser and head.
            made.isLookAtTargetAutomatically = speed > 0f;
            // Set returns the component, so the whole chain hands back made with its life time,
            // sprite renderer, trigger and transform filled in.
            return made.Set("lifeTime", lifeTime).Set("sr", go.AddComponent<SpriteRenderer>()).Set("colliderItsef", Trigger(go, size, size)).Set("transform", go.transform);
        }
    }
}
