/*
 * A pooled guide sprite that marks an attack area and returns itself to its pool when done. The
 * two-point Init stretches the local Y scale to 2.1 times the distance between the points over
 * about 0.35 s, then waits delayToPush seconds before pushing. The position-and-duration Init only
 * places it and pushes after the duration. Setters return this so calls can be chained. SetPool
 * has to run before any push, because Push hands the object to the stored pool.
 */
using System.Collections;
using UnityEngine;

public class AttackAreaGuide : MonoBehaviour, IPoolableObj
{
    private Transform transform;
    [SerializeField] private Animator anim;
    [SerializeField] private SpriteRenderer sr;

    private Coroutine setTargetCor;
    private const string animBounceKey = "AttackAreaBounce";
    private GenericObjectPool<AttackAreaGuide> pool;

    void Awake()
    {
        // Cached in Awake for use by the scale, position and direction setters.
        transform = GetComponent<Transform>();
    }

    public AttackAreaGuide Init(Vector3 fromPos, Vector3 targetPos, float delayToPush)
    {
        if (setTargetCor != null)
        {
            // Also stops the push delay that the earlier target coroutine started and waits on.
            StopAllCoroutines();
        }

        // Coroutines cannot start on an inactive object, so it goes straight back to the pool.
        if (!gameObject.activeInHierarchy)
        {
            Push();
            return this;
        }

        // Keeping the handle tells a later Init that a stretch or delay is still running and must
        // be stopped.
        setTargetCor = StartCoroutine(IeSetTarget(fromPos, targetPos, delayToPush));
        return this;
    }

    public AttackAreaGuide PlayBounce()
    {
        anim.Play(animBounceKey);
        return this;
    }

    public AttackAreaGuide Init(Vector3 position, float duration)
    {
        if (!gameObject.activeInHierarchy)
        {
            Push();
            return this;
        }

        SetPosition(position);
        StartCoroutine(IePushInSec(duration));
        return this;
    }

    private IEnumerator IeSetTarget(Vector3 fromPos, Vector3 targetPos, float delayToPush)
    {
        Vector3 dir = targetPos - fromPos;
        float targetLength = dir.magnitude;

        // Only Y grows and X is kept. For example, from (0,0,0) to (0,3,0) the length is 3, so the
        // target Y is 6.3.
        Vector3 targetScale = new Vector3(transform.localScale.x, targetLength * 2.1f, 1f);
        Vector3 refV = Vector3.zero;
        float nowTime = 0f;
        float maxTime = 0.35f;

        // The guide starts collapsed to zero height so it visibly grows toward the target.
        transform.localScale = new Vector3(transform.localScale.x, 0f, 1f);

        while (nowTime < maxTime)
        {
            // The smooth time equals the loop length, so the damping has not reached the target
            // when the loop ends.
            transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref refV, maxTime);
            nowTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact target that the damping fell short of.
        transform.localScale = targetScale;

        // The push delay only starts counting after the growth has finished.
        yield return StartCoroutine(IePushInSec(delayToPush));

        setTargetCor = null;
    }

    private IEnumerator IePushInSec(float delay)
    {
        float nowTime = 0f;
        // Counts scaled frame time, so it stalls while timeScale is 0. A delay of 0 or less pushes
        // at once without yielding.
        while (nowTime < delay)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
        Push();
    }

    public void SetPool(Component pool)
    {
        // The as-cast leaves pool null if the component is a pool of another type.
        this.pool = pool as GenericObjectPool<AttackAreaGuide>;
    }

    public void Push(float delay = 0f)
    {
        //Pool에 넣을때는 방향을 초기화
        SetDirection(Vector3.zero);

        pool.Push(this);
    }

    public AttackAreaGuide SetColor(Color color)
    {
        sr.color = color;
        return this;
    }

    public AttackAreaGuide SetScale(Vector3 Scale)
    {
        transform.localScale = Scale;
        return this;
    }

    public AttackAreaGuide SetParent(Transform parent)
    {
        transform.SetParent(parent);

        // Local offsets are reset only when there is a parent, which snaps the guide to the
        // parent's origin and orientation.
        if (parent != null)
        {                                           
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            transform.localPosition = Vector3.zero;
        }

        return this;
    }

    public AttackAreaGuide SetPosition(Vector3 pos)
    {
        transform.position = pos;
        return this;
    }

    public AttackAreaGuide SetDirection(Vector3 dir)
    {
        transform.up = dir;
        return this;
    }
}
