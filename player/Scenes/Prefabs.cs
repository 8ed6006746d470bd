// The battle's prefabs, built once as assets (Engine.Prefab) and copied by the pools: the shared
// parts here, the kinds in Prefabs.*.cs. Each prefab's unset references are wired as the inspector
// would (blank sprites, animators, child transforms); colliders, layers and the Rigidbody2D a
// trigger needs in Unity are set by hand.
using System;
using Player.Host;
using UnityEngine;

namespace Player
{
    public static partial class Prefabs
    {
        /// <summary>The layer of enemies, the one IngameBullet's ray looks for.</summary>
        public const int EnemyLayer = 9;
        public static readonly LayerMask EnemyMask = 1 << EnemyLayer;

        private static GameObject Make(string name, Action<GameObject, SceneKit> build)
        {
            return Engine.Prefab(name, go =>
            {
                SceneKit kit = new SceneKit();
                build(go, kit);
                kit.Wire();
            });
        }

        /// <summary>A box trigger of the given size and centre offset, with a kinematic body when the object must start triggers itself.</summary>
        private static BoxCollider2D Trigger(GameObject go, float width, float height, float offsetY = 0f, bool body = false)
        {
            BoxCollider2D col = go.AddComponent<BoxCollider2D>();
            col.isTrigger = true;
            col.size = new Vector2(width, height);
            col.offset = new Vector2(0f, offsetY);
            if (body)
            {
                go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            }
            return col;
        }

        /// <summary>A frame animation on its own child: three clips of four blank frames.</summary>
        public static AnimationHelper Anim(Transform parent, string name, bool active = true)
        {
            GameObject go = SceneKit.Obj(name, parent, active);
            SpritesData[] clips = new SpritesData[3];
            for (int i = 0; i < clips.Length; i++)
            {
                clips[i] = new SpritesData { index = i, sprites = new Sprite[4] };
                for (int f = 0; f < 4; f++)
                {
                    clips[i].sprites[f] = new Sprite { name = name + i + "_" + f };
                }
            }
            AnimationHelper anim = go.AddComponent<AnimationHelper>();
            anim.spritesDatas = clips;
            return anim.Set("targetSr", go.AddComponent<SpriteRenderer>());
        }

        private static AnimationHelper[] Anims(Transform parent, string name, int count)
        {
            AnimationHelper[] anims = new AnimationHelper[count];
            for (int i = 0; i < count; i++)
            {
                anims[i] = Anim(parent, name + i, i == 0);
            }
            return anims;
        }
    }
}
