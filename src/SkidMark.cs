/*
 * A pooled sprite mark that sits where it is placed and then fades away. Init copies a transform's
 * position and local rotation and starts the lifetime coroutine. The mark stays fully opaque for
 * lifeTime seconds, fades its alpha to zero over one second, and then hands itself back to the
 * SkidMarkMaker given through SetPool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkidMark : MonoBehaviour, IPoolableObj
{
    [SerializeField] private SpriteRenderer sr;
    private Color alpaColor;

    private SkidMarkMaker pool;


    public void Init(Transform from, float lifeTime = 2f)
    {
        transform.position = from.position;
        transform.localRotation = from.localRotation;

        StartCoroutine(IeLifeTime(lifeTime));
    }

    public void Push(float delay = 0)
    {
        pool.Push(this);
    }

    public void SetPool(Component pool)
    {
        this.pool = pool as SkidMarkMaker;
    }

    IEnumerator IeLifeTime(float lifeTime)
    {
        float nowTime = 0f;
        float maxTime = 1f;

        Color originColor = sr.color;
        float firstAlpa = 1f;
        float lastAlpa = 0f;

        float alpa = 1f;
        alpa = firstAlpa;
        // This resets the mark to full opacity because a mark reused from the pool would otherwise
        // keep the zero alpha left by its last fade.
        SetAlpa(alpa);

        yield return new WaitForSeconds(lifeTime);

        // The fade always lasts maxTime, one second, whatever lifeTime is. For example, 0.5 s into
        // the fade the alpha is Lerp(1, 0, 0.5) = 0.5.
        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;

            alpa = Mathf.Lerp(firstAlpa, lastAlpa, nowTime / maxTime);
            SetAlpa(alpa);

            yield return null;
        }

        SetAlpa(lastAlpa);

        Push();
    }

    private void SetAlpa(float alpa)
    {
        // The current color is copied first, so only alpha changes and the renderer's tint is
        // kept.
        alpaColor = sr.color;
        alpaColor.a = alpa;
        sr.color = alpaColor;
    }
}
