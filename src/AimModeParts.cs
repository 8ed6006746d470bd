/*
 * Moves its object between a resting local position and an aim position as rounds start and end.
 * Start caches the transform and starting local position. It then registers listeners: game start
 * eases toward aimPos after a 0.5 s delay over about 1 s, while a normal or forced end snaps back.
 * Ticking the inspector flag captures the current local position as aimPos.
 */
using System.Collections;
using UnityEngine;

public class AimModeParts : MonoBehaviour {
    /// <summary>
    /// Hides the inherited transform member and stays null until Start, so neither SetPosition
    /// overload works before Start runs.
    /// </summary>
    private Transform transform;

    private Vector3 firstPos = Vector3.zero;

    [SerializeField]
    private Vector3 aimPos = Vector3.zero;

    [SerializeField]
    private bool isNeedSetAimPos;

    private void OnValidate() {
        if (isNeedSetAimPos) {
            aimPos = GetComponent<Transform>().localPosition;
            isNeedSetAimPos = false;
        }
    }
    private void Start() {
        transform = GetComponent<Transform>();
        firstPos = transform.localPosition;
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, arg0 => {
            SetPosition(aimPos, 1, .5f);
        }));

        EventData setFirstData = new EventData(gameObject, arg0 => {
            SetPosition(firstPos);
        });

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, setFirstData);
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, setFirstData);
    }

    public void SetPosition(Vector3 pos) {
        transform.localPosition = pos;
    }

    private Coroutine posCor;
    /// <summary>
    /// Stops any running ease first so only one coroutine writes the position at a time.
    /// </summary>
    public void SetPosition(Vector3 endPos, float duration, float delay) {
        if (posCor != null) {
            StopCoroutine(posCor);
        }

        posCor = StartCoroutine(IeSetPos(endPos, duration, delay));
    }

    private IEnumerator IeSetPos(Vector3 endPos, float duration, float delay) {
        float nowTime = 0;
        float maxTime = delay;

        Vector3 refV = Vector3.zero;

        while(nowTime < maxTime) {
            nowTime += Time.deltaTime;
            yield return null;
        }

        nowTime = 0;
        maxTime = duration;
        // Runs for 1.5 × duration with a smoothTime of 0.85 × duration, for example 1.5 s at 0.85
        // s when duration is 1. SmoothDamp may still be short of endPos then, so the next line
        // snaps onto it.
        while(nowTime < maxTime * 1.5f) {
            SetPosition(Vector3.SmoothDamp(transform.localPosition, endPos, ref refV, duration * .85f));

            nowTime += Time.deltaTime;
            yield return null;
        }
        SetPosition(endPos);
        posCor = null;
    }
}
