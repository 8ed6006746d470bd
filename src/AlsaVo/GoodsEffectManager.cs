/*
 * Fires a burst of goods icons from one point toward the counter for that goods type, one pooled
 * GoodEffect every 0.02 real seconds, each with a give sound. The pool is every GoodEffect child,
 * inactive ones included, reused round-robin across calls.
 */
using UnityEngine;
using System.Collections;

namespace AlsaVo
{
    public class GoodsEffectManager : MonoBehaviour
    {
        private static GoodsEffectManager instance;
        private int goodEffectIndex;
        private GoodEffect[] goodEffectArray;

        public Sprite[] spriteGoodIcon;
        public Transform[] transformGoodArray;
        public float goodsScale = 1f;

        private WaitForSecondsRealtime delayForNextGoods = new WaitForSecondsRealtime(0.02f);

        public static GoodsEffectManager Instance { get { return instance; } }

        private void Awake()
        {
            instance = this;
            goodEffectArray = GetComponentsInChildren<GoodEffect>(true);
        }

        public void StartEffect(Vector3 startPos, int goodIndex, int count)
        {
            StartCoroutine(IeStartEffect(startPos, goodIndex, count));
        }

        private IEnumerator IeStartEffect(Vector3 startPos, int goodIndex, int count)
        {
            // Capped at the pool size: asking for 50 with 20 pooled icons plays 20, and zero or a
            // negative count plays none.
            count = Mathf.Min(goodEffectArray.Length, count);
            // goodIndex must be valid for both transformGoodArray and spriteGoodIcon.
            var soundIndex = goodIndex == (int)TGoodsType.G_GOLD ? (int)AudioManager.TSfxSource.ITEM_GET : (int)AudioManager.TSfxSource.GEM_GET;
            for (int i = 0; i < count; i++)
            {
                AudioManager.Instance.PlaySfxByIndex((int)AudioManager.TSfxSource.GOOD_GIVE);

                goodEffectArray[goodEffectIndex].Play(
                    startPos,
                    transformGoodArray[goodIndex],
                    spriteGoodIcon[goodIndex],
                    soundIndex,
                    goodsScale);
                // The index carries over between bursts, so an overlapping burst can restart icons
                // still in flight.
                goodEffectIndex = ++goodEffectIndex % goodEffectArray.Length;
                yield return delayForNextGoods;
            }
        }
    }
}
