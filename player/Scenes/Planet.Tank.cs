// The planet scene's tank: TankManager on the tank root, the player's IngameTank, one slot group
// per tank (its slots in the order of the tank's slotDatas, and its hidden slot with the tank's
// built-in gun), the body slot, the tires and the walls of the visible area.
using System.Collections.Generic;
using Player.Host;
using PelranoScripts.Tank;
using UnityEngine;

namespace Player
{
    public sealed partial class Planet
    {
        public TankManager TankManager;
        public IngameTank Tank;

        /// <summary>The layer of the walls the tank's raycasts stop at.</summary>
        public const int WallLayer = 8;

        private void BuildTank()
        {
            GameObject root = SceneKit.Obj("Tank");
            TankManager = Kit.Share(Kit.Add<TankManager>(root));
            root.AddComponent<SpriteRenderer>();
            // The death clip ends by putting the tank back; the damage flash plays on its own layer.
            Animator anim = SceneKit.Animate(root, new RuntimeAnimatorController()
                .State("Idle", 1f, true).State("Play", 1f, true).State("Dead", 1f, false, (1f, "DeadTank"))
                .State("TankDamaged", 1, 0.3f, false));

            GameObject controlling = SceneKit.Obj("Controlling", root.transform);
            GameObject body = SceneKit.Obj("Body", controlling.transform);
            BoxCollider2D bodyCol = body.AddComponent<BoxCollider2D>();
            bodyCol.isTrigger = true;
            bodyCol.size = new Vector2(0.52f, 0.58f);
            Tank = Kit.Share(Kit.Add<IngameTank>(body));
            Tank.Set("colliderItsef", bodyCol).Set("isAbleToTrig", true);
            body.AddComponent<SpriteRenderer>();

            TankSlotGroup[] groups = new TankSlotGroup[GameData.Tanks.Count];
            for (int t = 0; t < groups.Length; t++)
            {
                groups[t] = SlotGroup(GameData.Tanks[t], controlling.transform);
            }
            TankBodySlot bodySlot = Kit.Add<TankBodySlot>("BodySlot", controlling.transform);
            Guide(bodySlot, 1f);
            bodySlot.Set("slotType", ItemType.Tank);

            Transform initPos = SceneKit.Obj("InitPos").transform;
            TankManager.Set("anim", anim).Set("tank", Tank).Set("tankBodyCol", bodyCol)
                .Set("controllingObj", controlling).Set("controllingTrs", controlling.transform)
                .Set("slotGroups", groups).Set("tankSlotParent", groups[0].gameObject)
                .Set("tankChildObjs", new[] { body }).Set("initPosTrs", initPos)
                .Set("leftTopPos", new Vector3(-7f, 12f, 0f)).Set("rightBotPos", new Vector3(7f, -12f, 0f))
                .Set("rotationSpeed", 5f).Set("moveSpeed", 3f).Set("extraMoveSpeed", 1f).Set("rayLangth", 0.5f)
                .Set("unmovableArea", (LayerMask)(1 << WallLayer)).Set("PowerUpRate", 1f).Set("AttackSpeedRate", 1f)
                .Set("unmoveableAreaGruop", Walls()).Set("tireAnimationController", Tires(controlling.transform));
        }

        /// <summary>The tires: two renderers under the tank's sprite mask, and two skid mark makers.</summary>
        private TireAnimationController Tires(Transform parent)
        {
            TireAnimationController tires = Kit.Add<TireAnimationController>("Tires", parent);
            SpriteRenderer[] srs = { SceneKit.Obj("TireL", tires.transform).AddComponent<SpriteRenderer>(), SceneKit.Obj("TireR", tires.transform).AddComponent<SpriteRenderer>() };
            SkidMarkMaker[] makers = new SkidMarkMaker[2];
            for (int i = 0; i < makers.Length; i++)
            {
                GameObject maker = SceneKit.Obj("SkidMarkMaker" + i, tires.transform);
                makers[i] = maker.AddComponent<SkidMarkMaker>().Set("transform", maker.transform).Set("poolingPrefab", Prefabs.Skid);
            }
            tires.Set("tireSrs", srs).Set("skidMarkMakers", makers).Set("spriteMask", tires.gameObject.AddComponent<SpriteMask>())
                .Set("anim", tires.gameObject.AddComponent<Animator>());
            return tires;
        }

        /// <summary>One tank's slots (hidden until the tank is shown): a drone slot for a drone, a weapon slot otherwise.</summary>
        private TankSlotGroup SlotGroup(DataTankAsItem data, Transform parent)
        {
            TankSlotGroup group = Kit.Add<TankSlotGroup>("SlotGroup" + data.itemIndex, parent, false);
            group.tankSlots = new List<TankSlot>();
            for (int i = 0; i < data.slotDatas.Length; i++)
            {
                ObtainSlotData slotData = data.slotDatas[i];
                GameObject go = SceneKit.Obj("Slot" + i, group.transform);
                go.transform.localPosition = new Vector3(-0.3f + 0.3f * (i % 3), 0.3f - 0.3f * (i / 3), 0f);
                TankSlot slot = slotData.slotType == ItemType.Drone ? Kit.Add<DronSlot>(go) : Kit.Add<TankSlot>(go);
                Guide(slot, 0.3f);
                slot.Set("slotType", slotData.slotType).Set("index", i).Set("sortingOrder", 10 + i);
                group.tankSlots.Add(slot);
            }
            HiddenSlot hidden = Kit.Add<HiddenSlot>("HiddenSlot0", group.transform);
            hidden.hiddenItems = BuildEquipableItem(hidden.gameObject);
            hidden.hiddenItems.IsHiddenWeapon = true;
            hidden.hiddenItems.Set("data", data.hiddenItems[0]);
            group.hiddenSlots = new[] { hidden };
            group.SpriteByIndexs = new SpriteByIndex[0];
            return group;
        }

        /// <summary>
        /// A slot shows its item on its own renderer, and its drop guide (renderer and trigger, off until a matching
        /// drag) on its first child; the slot's kinematic body hands the guide's trigger messages to the slot.
        /// </summary>
        private static void Guide(TankSlot slot, float size)
        {
            slot.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            GameObject guide = SceneKit.Obj("Guide", slot.transform);
            BoxCollider2D col = guide.AddComponent<BoxCollider2D>();
            col.isTrigger = true;
            col.enabled = false;
            col.size = new Vector2(size, size);
            slot.Set("sr", slot.gameObject.AddComponent<SpriteRenderer>()).Set("guideSr", guide.AddComponent<SpriteRenderer>()).Set("guideCol", col);
        }

        /// <summary>The four edges of the visible area, on the wall layer.</summary>
        private UnmoveableAreaGroup Walls()
        {
            UnmoveableAreaGroup group = Kit.Add<UnmoveableAreaGroup>("UnmoveableAreas");
            AreaDir[] dirs = { AreaDir.Top, AreaDir.Bot, AreaDir.Left, AreaDir.Right };
            UnmoveableArea[] areas = new UnmoveableArea[dirs.Length];
            for (int i = 0; i < dirs.Length; i++)
            {
                UnmoveableArea area = Kit.Add<UnmoveableArea>(dirs[i].ToString(), group.transform);
                area.gameObject.layer = WallLayer;
                area.gameObject.AddComponent<BoxCollider2D>().size = i < 2 ? new Vector2(40f, 1f) : new Vector2(1f, 60f);
                area.Set("direction", dirs[i]);
                areas[i] = area;
            }
            group.Set("unmoveableAreas", areas);
            return group;
        }
    }
}
