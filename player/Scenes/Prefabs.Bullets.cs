// The bullet prefabs, one per bullet kind in src, in the order of the bullet pools (a bullet's
// DataBullet.bulletIndex is its pool), and which bullet each weapon's abilities fire.
using System;
using Player.Host;
using PelranoScripts.Tank;
using UnityEngine;

namespace Player
{
    public static partial class Prefabs
    {
        /// <summary>The layer of bullets; the project's collision matrix keeps it off the tank and off other bullets.</summary>
        public const int BulletLayer = 11;

        /// <summary>The bullet each weapon fires, by the weapon's index in its list (main guns, sub guns, drones, built-in guns).</summary>
        public static readonly int[] MainGunBullets = { 0, 0, 3, 4, 5, 10 };
        /// <summary>
        /// Arm reads each entry as kinds[i % kinds.Length], so a list with more weapons than
        /// entries wraps around: a seventh sub gun (i = 6) reads entry 0 and fires bullet 1, the
        /// small bullet.
        /// </summary>
        public static readonly int[] SubGunBullets = { 1, 2, 7, 6, 8, 9 };
        public static readonly int[] DroneBullets = { 1, 21, 12, 11, 7, 20 };
        /// <summary>
        /// Nine entries where the other tables have six; the first hidden weapon shares bullet 0
        /// with the first two main guns.
        /// </summary>
        public static readonly int[] HiddenBullets = { 0, 13, 14, 15, 16, 17, 18, 19, 3 };

        /// <summary>
        /// Stays null until the first read of Bullets, which builds every bullet prefab at once.
        /// </summary>
        private static BaseBullet[] bullets;

        public static BaseBullet[] Bullets
        {
            get
            {
                // Each array slot must match the index passed to Bullet, because that index
                // becomes DataBullet.bulletIndex, the pool the bullet returns to.
                if (bullets == null)
                {
                    // Built before the array so one instance can be both slot 1 and the spread
                    // child of the shotgun, big, drill, mine and saw bullets.
                    BaseBullet small = Bullet<BaseBullet>("SmallBullet", 1, 10f, 1.5f, false, 0);
                    bullets = new BaseBullet[]
                    {
                        Bullet<BaseBullet>("CannonBullet", 0, 8f, 2f, false, 0),
                        small,
                        Bullet<ShotGunSpreadBullet>("ShotGunBullet", 2, 8f, 1.5f, false, 0, (b, go) => Spread(b.Set("spreadAmount", 5), small, go)),
                        Bullet<BigBullet>("BigBullet", 3, 5f, 1.5f, false, 1, (b, go) => Spread(b.Set("spreadAmount", 8).Set("maxSpreadAngle", 360f), small, go)),
                        Bullet<LayserBullet>("LaserBullet", 4, 0f, 1f, true, 0, (b, go) => Trigger(go, 0.3f, 4f, 2.3f, true)),
                        Bullet<DrillBullet>("DrillBullet", 5, 6f, 2f, true, 0, (b, go) => { Trigger(go, 0.3f, 0.3f, 0f, true); Spread(b, small, go); }),
                        Bullet<GasBullet>("GasBullet", 6, 3f, 1f, true, 3, (b, go) => Trigger(go, 0.6f, 0.6f, 0f, true)),
                        Bullet<GuidedBullet>("GuidedBullet", 7, 6f, 3f, false, 1),
                        Bullet<MineBullet>("MineBullet", 8, 0f, 5f, false, 1, (b, go) => Spread(b.Set("spreadAmount", 6).Set("maxSpreadAngle", 360f), small, go)),
                        Bullet<LightningShockBullet>("LightningBullet", 9, 0f, 0.6f, true, -1, Lightning),
                        Bullet<SpreadBullet>("SpreadBullet", 10, 6f, 1.5f, false, 1, (b, go) => b.Set("spreadTrs", SceneKit.Obj("SpreadPos", go.transform).transform).Set("cellCount", 6)),
                        Bullet<KnockbackBullet>("KnockbackBullet", 11, 6f, 1f, false, 0, (b, go) => Trigger(go, 0.3f, 0.3f, 0f, true)),
                        Bullet<MeatBullet>("MeatBullet", 12, 2f, 3f, true, -1, (b, go) => Trigger(go, 1f, 1f, 0f, true)),
                        Bullet<ExplosionBullet>("ExplosionBullet", 13, 4f, 1f, true, 1, (b, go) => Trigger(go, 0.8f, 0.8f, 0f, true)),
                        Bullet<MortBullet>("MortBullet", 14, 4f, 2f, false, 1, (b, go) => b.Set("shootTrs", go.transform).Set("shootBulletIndex", 1)),
                        Bullet<HadesBullet>("HadesBullet", 15, 3f, 2f, false, 1, (b, go) => b.Set("shootTrs", go.transform).Set("shootBulletIndex", 1)
                            .Set("animator", SceneKit.Animate(go, new RuntimeAnimatorController().State("HadesShoot", 0.5f, true, (0.25f, "ShootTo"))))),
                        Bullet<DevilBullet>("DevilBullet", 16, 5f, 1.5f, true, 0, (b, go) => Trigger(go, 0.4f, 0.4f, 0f, true)),
                        Bullet<PockChuBullet>("PockChuBullet", 17, 5f, 1.5f, true, 0),
                        Bullet<ElectricSawBullet>("SawBullet", 18, 4f, 2f, true, 0, (b, go) => { Trigger(go, 0.4f, 0.4f, 0f, true); Spread(b, small, go); }),
                        Bullet<SalvatorBullet>("SalvatorBullet", 19, 0f, 1f, true, 0, (b, go) => Trigger(go, 0.4f, 3f, 1.8f, true)),
                        Bullet<ThroneBullet>("ThroneBullet", 20, 4f, 2f, true, 0, (b, go) => Trigger(go, 0.5f, 0.5f, 0f, true)),
                        Bullet<ThrouableBullet>("ThrownBullet", 21, 6f, 1f, false, 0),
                    };
                }
                return bullets;
            }
        }

        /// <summary>A bullet: its kind, the IngameBullet that hits with it (ray on the enemy layer), and its DataBullet.</summary>
        private static T Bullet<T>(string name, int index, float speed, float lifeTime, bool through, int effect, Action<T, GameObject> extra = null) where T : BaseBullet
        {
            // The build callback assigns made, so it stays null unless Make runs that callback
            // before it returns.
            T made = null;
            Make(name, (go, kit) =>
            {
                go.layer = BulletLayer;
                go.AddComponent<SpriteRenderer>();
                // Both components go through kit so that the Wire call in Make, which runs after
                // this callback, covers them.
                made = kit.Add<T>(go);
                IngameBullet hit = kit.Add<IngameBullet>(go);
                // Values range from -1 (lightning and meat) to 3 (gas).
                made.bulletEffectIndex = effect;
                // Every bullet starts with attackPower 1. The laser, mine, lightning and salvator
                // bullets get moveSpeed 0.
                made.Set("data", new DataBullet { bulletIndex = index, moveSpeed = speed, lifeTime = lifeTime, isThroughable = through, attackPower = 1 })
                    .Set("linkedIngameBullet", hit);
                // The hit ray is 10 units long and only looks at EnemyMask, the enemy layer 9.
                hit.Set("linkedBullet", made).Set("rayLength", 10f).Set("layerMask", EnemyMask);
                // Runs after data is set, so each kind's callback layers its own fields and
                // colliders on top of the common setup.
                extra?.Invoke(made, go);
                // Read after extra because the colliders come only from the extra callbacks,
                // through Trigger or Lightning. Kinds with no callback, such as the cannon or
                // guided bullet, find no Collider2D here.
                hit.Set("colliderItsef", go.GetComponent<Collider2D>());
            });
            return made;
        }

        /// <summary>A bullet that fires the small bullet around itself from its spread position.</summary>
        private static void Spread(BaseBullet bullet, BaseBullet child, GameObject go)
        {
            // The spread position is a new child at the bullet's own origin; the callers that pass
            // no spreadAmount keep the kind's own default.
            bullet.Set("spreadBulletData", child).Set("spreadTrs", SceneKit.Obj("SpreadPos", go.transform).transform);
        }

        /// <summary>
        /// Uses a circle trigger and a kinematic body directly instead of Trigger's box.
        /// </summary>
        private static void Lightning(LightningShockBullet bullet, GameObject go)
        {
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            bullet.Set("shootDelay", 0.1f);
            // Both visual children start inactive.
            bullet.lightningImgTf = SceneKit.Obj("Lightning", go.transform, false).transform;
            bullet.targetEffectTf = SceneKit.Obj("TargetEffect", go.transform, false).transform;
        }

        /// <summary>Sets the bullet each weapon's abilities fire (Ability.containBullet).</summary>
        public static void ArmWeapons()
        {
            // Each weapon list is paired with its own bullet table; the order of these calls does
            // not matter because each writes different abilities.
            Arm(GameData.MainGuns, MainGunBullets);
            Arm(GameData.SubGuns, SubGunBullets);
            Arm(GameData.Drones, DroneBullets);
            Arm(GameData.HiddenWeapons, HiddenBullets);
        }

        private static void Arm(System.Collections.Generic.List<DataWeaponItem> weapons, int[] kinds)
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                // Every ability of one weapon gets the same bullet prefab.
                foreach (Ability ability in weapons[i].abilities)
                {
                    // The first call builds the bullet prefabs through the Bullets getter if
                    // nothing has read it yet.
                    ability.containBullet = Bullets[kinds[i % kinds.Length]];
                }
            }
        }
    }
}
