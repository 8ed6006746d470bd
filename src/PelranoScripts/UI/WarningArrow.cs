/*
 * A pooled arrow that warns about a target for a while, then fades out and deactivates. One
 * InitWarning overload follows a moving transform every frame and ends its wait early if the
 * target deactivates. The other places the arrow at a fixed point and direction. Each call stops
 * the previous timer and follow coroutines before starting new ones, so an arrow reused while it
 * is showing runs only the latest warning.
 */
namespace PelranoScripts.UI
{
    using System.Collections;
    using UnityEngine;

    public class WarningArrow : MonoBehaviour, IPoolableObj
    {
        /// <summary>
        /// Assigned by SetPool, which must run before Push returns the arrow to this pool.
        /// </summary>
        private ArrowWarningPool pool;
        [SerializeField] private SpriteRenderer sr;
        private Coroutine setActiveCor;
        private Coroutine followCor;

        #region data setting
        private void SetPos(Vector2 pos, Vector2 offset)
        {
            transform.position = pos + offset;
        }
        private void SetDir(Vector3 dir)
        {
            // Assigning transform.up rotates the arrow so that its up axis points along dir.
            transform.up = dir;
        }
        private void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);

        }
        #endregion

        public void InitWarning(Transform targetTrs, Vector2 offset, float duration)
        {
            AudioManager.Instance.PlaySfxByIndex(14);
            if (setActiveCor != null)
            {
                StopCoroutine(setActiveCor);
            }
            // This timer watches the target, not the arrow. The fade starts after duration
            // seconds, or as soon as the target goes inactive, whichever comes first.
            setActiveCor=StartCoroutine(IeSetActiveFalseInSec(duration, targetTrs.gameObject));
            if (followCor != null)
            {
                StopCoroutine(followCor);
            }
            // Warnings that follow a target are always magenta, while the fixed overload takes its
            // color as a parameter.
            SetColor(Color.magenta);
            followCor = StartCoroutine(IeFollowTarget(targetTrs, offset));
        }
        private IEnumerator IeSetActiveFalseInSec(float delay,GameObject targetObj=null)
        {
            float nowTime = 0;
            float maxTime = delay;
            // With no target given, the arrow's own active state ends the wait.
            if (targetObj == null)
            {
                targetObj = gameObject;
            }
            while (nowTime < maxTime && targetObj.activeInHierarchy)
            {
                nowTime += Time.deltaTime;
                yield return null;
            }
            nowTime = 0;
            maxTime = 1;
            Color color = sr.color;
            // The fade always lasts one second, whatever the duration. Lerp is applied to the
            // already reduced alpha with a fraction rising from 0 to 1, so alpha falls much faster
            // than linearly and is near zero well before the second ends. The exact curve depends
            // on frame rate, and the lines after the loop set alpha to exactly 0.
            while (nowTime < maxTime)
            {
                color.a = Mathf.Lerp(color.a, 0, nowTime/maxTime);
                SetColor(color);
                nowTime += Time.deltaTime;
                yield return null;
            }
            color.a = 0;
            SetColor(color);
            SetActive(false);
        }


        public void SetColor(Color color)
        {
            sr.color = color;
        }

        private IEnumerator IeFollowTarget(Transform targetTrs,Vector2 offset)
        {
            GameObject targetObj = targetTrs.gameObject;
            // Moves first, then aims from the new position. The direction is therefore the target
            // minus (target plus offset), which is minus the offset: with offset (0,1), the arrow
            // sits one unit above the target and points down. The loop stops once either the arrow
            // or the target is inactive.
            while (gameObject.activeInHierarchy && targetObj.activeInHierarchy)
            {
                SetPos(targetTrs.position, offset);
                SetDir((targetTrs.position - transform.position).normalized);
                yield return null;
            }
        }
        /// <summary>
        /// Fixed-position variant: an earlier follow coroutine is stopped and none is started, and the
        /// timer watches the arrow itself.
        /// </summary>
        public void InitWarning(Vector2 targetPos, Vector2 dir, float duration, Color color)
        {
            AudioManager.Instance.PlaySfxByIndex(14);

            if (followCor != null)
            {
                StopCoroutine(followCor);
            }
            SetPos(targetPos, Vector2.zero);
            SetDir(dir);
            SetColor(color);

            if (setActiveCor != null)
            {
                StopCoroutine(setActiveCor);
            }
            setActiveCor = StartCoroutine(IeSetActiveFalseInSec(duration));
        }

        public void SetPool(UnityEngine.Component pool)
        {
            // The as-cast leaves pool null if the component is not an ArrowWarningPool.
            this.pool = pool as ArrowWarningPool;
        }
        public void Push(float delay = 0)
        {
            pool.Push(this);
        }
    }
}
