/*
 * A bullet whose sprite and trail fade out over its lifetime. ShootTo resets both to full alpha
 * and starts the fade. The fade waits 75% of data.lifeTime, then eases alpha toward zero over the
 * next 20%, then forces it to 0. For a lifeTime of 2 seconds, the bullet is fully visible for 1.5
 * seconds, then fades over 0.4 seconds.
 */
namespace PelranoScripts.Tank
{
    using System.Collections;
    using UnityEngine;

    public class ThrouableBullet : BaseBullet
    {
        [SerializeField] private SpriteRenderer bulletSr;
        [SerializeField] private TrailRenderer trail;

        public void StartBulletFadeOut()
        {
            if (trail != null)
            {
                // Clearing the trail drops the points it holds, so no streak joins the earlier
                // positions to the new shot.
                trail.Clear();
            }
            // StartCoroutine cannot run on an inactive object, hence the activeInHierarchy check.
            // Without a sprite renderer no fade runs at all, so the trail is not faded either.
            if (bulletSr != null && gameObject.activeInHierarchy)
            {
                StartCoroutine(IeFadeOut(data.lifeTime));
            }
        }
        private IEnumerator IeFadeOut(float duration = 1)
        {
            float nowTime = 0;
            float maxTime = duration*0.75f;
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
            /* fade out */
            nowTime = 0;
            maxTime = duration * 0.2f;
            float startAlpha = 1f;
            float finishAlpa = 0f;
            float currentAlpa = startAlpha;
            float refAlpha = 0;
            SetBulletAlpa(currentAlpa);
            while (nowTime < maxTime)
            {
                nowTime += Time.deltaTime;
                // SmoothDamp with a smoothTime equal to the whole fade window does not reach zero
                // within that window, so the set after the loop completes the fade.
                currentAlpa = Mathf.SmoothDamp(currentAlpa, finishAlpa, ref refAlpha, maxTime);
                SetBulletAlpa(currentAlpa);
                yield return null;
            }
            SetBulletAlpa(finishAlpa);
        }
        /// <summary>
        /// Alpha is written on a copy of each color, because Color is a struct. Both ends of the
        /// trail get the same alpha.
        /// </summary>
        public void SetBulletAlpa(float alpha)
        {
            if (bulletSr != null)
            {
                Color color = bulletSr.color;
                color.a = alpha;
                bulletSr.color = color;
            }
            if (trail != null)
            {
                Color color = trail.startColor;
                color.a = alpha;
                trail.startColor = color;

                color = trail.endColor;
                color.a = alpha;
                trail.endColor = color;

            }
        }
        public override void ShootTo(Vector2 shootDir, Vector2 shootFrom)
        {
            base.ShootTo(shootDir, shootFrom);
            // Resets to full alpha before the new fade, because an earlier fade may have left
            // alpha at 0.
            SetBulletAlpa(1);
            StartBulletFadeOut();
        }
    }
}
