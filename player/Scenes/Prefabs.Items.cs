// The battle's other prefabs: effects (the pool indices the code shows: 2 enemy death, 4 boss and
// semi-boss death, 9 big explosion, 10 tank explosion, 15 stun, the rest bullet hits), the pickups
// in the order of the in-game item data (power up, bomb, heal, dia), the warning arrow, the attack
// guide, the buff icon, the damage number, the damage share row, the skid mark, the split part's flight, the supply box
// and an equipable weapon.
using Player.Host;
using PelranoScripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Prefabs
    {
        public const int EffectCount = 16;

        private static EffectController[] effects;
        private static IngameItem[] pickups;

        public static EffectController[] Effects
        {
            get
            {
                if (effects == null)
                {
                    effects = new EffectController[EffectCount];
                    for (int i = 0; i < EffectCount; i++)
                    {
                        int index = i;
                        effects[i] = Make("Effect" + i, (go, kit) => kit.Add<EffectController>(go).effectIndex = index).GetComponent<EffectController>();
                    }
                }
                return effects;
            }
        }

        public static IngameItem[] Pickups
        {
            get
            {
                return pickups ?? (pickups = new IngameItem[]
                {
                    Pickup<PowerUpItem>(0), Pickup<BombItem>(1), Pickup<HealItem>(2), Pickup<DiaItem>(3),
                });
            }
        }

        private static IngameItem Pickup<T>(int index) where T : IngameItem
        {
            return Make("Pickup" + index, (go, kit) =>
            {
                Trigger(go, 0.6f, 0.6f);
                // Picking it up plays the triggered clip, which ends by showing what the pickup gave; it and the expiry clip end by returning it to its pool.
                kit.Add<T>(go).Set("anim", SceneKit.Animate(go, new RuntimeAnimatorController().State("IngameItemIdle", 1f, true)
                    .State("Destory", 0.5f, false, (0.5f, "Push")).State("Triggered", 0.5f, false, (0.5f, "OnEffect"), (0.5f, "Push")))).data = GameData.IngameItems[index];
            }).GetComponent<IngameItem>();
        }

        public static readonly WarningArrow Arrow = One<WarningArrow>("WarningArrow");
        public static readonly AttackAreaGuide Guide = One<AttackAreaGuide>("AttackAreaGuide");
        public static readonly BuffList Buff = One<BuffList>("BuffIcon");
        public static readonly SkidMark Skid = One<SkidMark>("SkidMark");

        public static readonly DamageUI DamageNumber = Make("DamageUI", (go, kit) =>
        {
            kit.Add<DamageUI>(go).Set("rect", go.AddComponent<RectTransform>());
        }).GetComponent<DamageUI>();

        public static readonly SplitAnimation Split = Make("SplitAnimation", (go, kit) =>
        {
            kit.Add<SplitAnimation>(go).Set("rigid", go.AddComponent<Rigidbody2D>());
        }).GetComponent<SplitAnimation>();

        /// <summary>A supply box: 1000 HP; enemies that touch it hurt it and die, so it has the body the trigger needs.</summary>
        public static readonly SupplyBox Box = Make("SupplyBox", (go, kit) =>
        {
            Trigger(go, 0.8f, 0.8f, 0f, true);
            // Its death clip removes it; a coin pops above the UI while its clip plays; a hit flashes on its own layer.
            kit.Add<SupplyBox>(go).Set("anim", SceneKit.Animate(go, new RuntimeAnimatorController().State("Idle", 1f, true)
                .State("Dead", 0.5f, false, (0.5f, "SetActiveFalse")).State("SupplyBoxHit", 1, 0.2f, false)
                .State("Coin", 2, 0.5f, false, (0f, "SetUIOrder"), (0.5f, "SetDefaultOrder"))
                .Transition("Dead", true, "Dead").Transition("Dead", false, "Idle").Transition("Coin", true, "Coin")));
        }).GetComponent<SupplyBox>();

        /// <summary>The timed ad offer: its clip sets it up and counts ten seconds down; its outro removes it.</summary>
        public static readonly RuntimeAnimatorController RandomAdsClips = new RuntimeAnimatorController()
            .State("RewardAdsDiaIntro", 10.5f, false, (0f, "Init"), (1f, "SpendSecond"), (2f, "SpendSecond"), (3f, "SpendSecond"), (4f, "SpendSecond"),
                (5f, "SpendSecond"), (6f, "SpendSecond"), (7f, "SpendSecond"), (8f, "SpendSecond"), (9f, "SpendSecond"), (10f, "SpendSecond"))
            .State("RewardAdsDiaOutro", 0.5f, false, (0.5f, "Destroy"));

        private static T One<T>(string name) where T : Component
        {
            return Make(name, (go, kit) => kit.Add<T>(go)).GetComponent<T>();
        }

    }
}
