/*
 * Animates one pooled goods icon flying into a counter. Play places it, picks a random scatter
 * point and start delay, and activates it; Update then steps through hidden, a drift to the
 * scatter point, a glide onto the target and a final shrink, after which the object deactivates
 * itself. All timing uses unscaled time, so it keeps moving while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlsaVo
{
    public class GoodEffect : MonoBehaviour
    {
        public Image image;

        private float t;
        private Vector3 scatterPoint;
        private Transform target;
        private float r = 200;
        private float delay;
        private int state;
        private int arriveSoundIndex = (int)AudioManager.TSfxSource.ITEM_GET;

        public void Play(Vector3 startPos, Transform target, Sprite sprite, int arriveSoundIndex, float scale = 1.0f)
        {
            startPos.z = 0;
            image.sprite = sprite;
            this.target = target;
            transform.position = startPos;
            transform.localScale = Vector3.one * scale;
            // The scatter point is offset by up to 200 units on each axis, chosen independently.
            scatterPoint = transform.position + Vector3.up * Random.Range(-r, r) + Vector3.right * Random.Range(-r, r);
            delay = Random.Range(0f, 0.4f);
            image.enabled = false;
            state = (int)TMoveState.ActiveImage;
            t = 0f;
            this.arriveSoundIndex = arriveSoundIndex;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            t += Time.unscaledDeltaTime;
            if (t < delay)
            {
                image.enabled = false;
                return;
            }

            if (state == (int)TMoveState.ActiveImage)
            {
                // Moving to last sibling draws the icon above the other UI children under the same
                // parent.
                transform.SetAsLastSibling();
                state = (int)TMoveState.MoveRandom;
                image.enabled = true;
            }
            else if (state == (int)TMoveState.MoveRandom)
            {
                transform.position = Vector3.Lerp(transform.position, scatterPoint, Time.unscaledDeltaTime * 5f);
                // A squared distance under 3 means within about 1.7 units; the arrival sound plays
                // here, on reaching the scatter point.
                if(Vector3.SqrMagnitude(transform.position - scatterPoint) < 3f)
                {
                    state = (int)TMoveState.MoveToTarget;
                    AudioManager.Instance.PlaySfxByIndex(arriveSoundIndex);
                }
            }
            else if(state == (int)TMoveState.MoveToTarget)
            {
                // Later-starting icons travel faster: delay 0 gives a rate of 8 per second, delay
                // 0.4 gives 12.
                transform.position = Vector3.Lerp(transform.position, target.position, Time.unscaledDeltaTime * 10f * (delay + 0.8f));
                if(Vector3.SqrMagnitude(transform.position - target.position) < 3f)
                {
                    state = (int)TMoveState.MoveFinish;
                    transform.position = target.position;
                    transform.localScale = Vector3.one * 1.2f;
                }
            }
            else if(state == (int)TMoveState.MoveFinish)
            {
                transform.localScale = Vector3.one * Mathf.Lerp(transform.localScale.x, 0.75f, Time.unscaledDeltaTime * 5f);
                // The lerp only approaches 0.75, so the check uses 0.8, which it does reach.
                if(transform.localScale.x <= 0.8f)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
