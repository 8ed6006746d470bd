/*
 * Drops skid marks from a pool as its transform moves. While the tracking loop runs, each frame
 * adds the distance moved since the previous frame to an accumulator. Each time the total passes
 * distanceToMake, a mark is popped and placed at the transform. The loop starts on the in-game
 * start event only if DamageUiManager reports that damage effects are shown, and the game end and
 * forced end events stop it.
 */
using System.Collections;
using UnityEngine;

public class SkidMarkMaker : GenericObjectPool<SkidMark>
{
    [SerializeField] private Transform transform;

    [SerializeField] private float delayToMake = 1f;
    [SerializeField] private float distanceToMake = 0.1f;

    private float moveDistance = 0f;
    private float MoveDistance
    {
        get { return moveDistance; }
        // Only one step is subtracted per set, so one large jump makes at most one mark and
        // carries the rest over. For example, with distanceToMake 0.1, adding 0.25 makes one mark
        // and leaves 0.15.
        set { moveDistance = value;
            if (moveDistance > distanceToMake)
            {
                moveDistance -= distanceToMake;
                CreateSkidMark();
            }
        }
    }

    private void OnValidate()
    {
        if (transform == null)
            transform = GetComponent<Transform>();
    }
    void Start()
    {
        // All coroutines are stopped first, so a repeated start event never leaves two tracking
        // loops adding distance at once.
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, poster => { StopAllCoroutines();
            if (DamageUiManager.Instance.IsNeedToShowDamageEffect)
                StartCoroutine(IeMakeSkidMark());

        }));
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, poster => { StopAllCoroutines(); }));
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(gameObject, poster => { StopAllCoroutines(); }));
    }

    /// <summary>
    /// Starts at the maker's position when the loop starts, so only movement from there counts.
    /// </summary>
    Vector3 lastPos = Vector3.zero;
    IEnumerator IeMakeSkidMark()
    {
        // The first frame adds zero, so any jump made before the loop starts makes no mark.
        lastPos = transform.position;
        while (true)
        {
            MoveDistance += (transform.position - lastPos).magnitude;
            lastPos = transform.position;
            yield return null;
        }
    }

    public void CreateSkidMark()
    {
        // Each mark stays opaque for two seconds and then fades for one more.
        Pop().Init(transform, 2f);
    }

    public void SetPosition(Vector3 position)
    {
        transform.localPosition = position;
    }
}
