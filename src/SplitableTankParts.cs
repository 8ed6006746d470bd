/*
 * One tank part that breaks off when EventNeedSplit fires, in the order set by splitIndex. The
 * static splitCount, shared by every instance, chooses the part: only the one whose splitIndex
 * matches splits, refills the tank's HP and raises the count a frame later. Splitting lowers
 * sorting orders, pushes out bullets held by equipped items and hands the part to a
 * SplitAnimation, which later calls PlayFadeInOut. A normal or forced end restores parent, local
 * pose, sorting and count, and marks alpha for reset on the next enable.
 */
using System.Collections;
using UnityEngine;

public class SplitableTankParts : MonoBehaviour
{
    /// <summary>
    /// For parts with splitIndex 0, 1 and 2, the first event splits part 0 and leaves the count at
    /// 1, the second splits part 1, and so on.
    /// </summary>
    public static int splitCount;
    public int splitIndex = 0;
    [SerializeField]
    private SpriteRenderer partsSr;

    [SerializeField]
    private SpriteRenderer shadowSr;

    [SerializeField]
    private SplitAnimation splitPrefab;

    private Transform firstParentTrs;
    private TankSlot[] tankSlots;

    private Vector3 firstPos = Vector3.zero;
    private Quaternion firstRot = Quaternion.identity;

    private bool isNeedInitAlpha;
    private bool isAlreadySplit;
    private bool isStartedSplit;
    private void Start() {
        firstParentTrs = transform.parent;
        firstPos = transform.localPosition;
        firstRot = transform.localRotation;
        // Collected once here; by default only active TankSlot children are found.
        tankSlots = GetComponentsInChildren<TankSlot>();

        EventData initEvent = new EventData(gameObject, arg0 => {
            StopAllCoroutines();
            SetSplit(false);
            splitCount = 0;
            isNeedInitAlpha = true;
            isStartedSplit = false;
            isAlreadySplit = false;
        });

        EventData tankHitEvent = new EventData(gameObject, arg0 => {
            if(isStartedSplit) return;
            if(splitCount == splitIndex) {
                isStartedSplit = true;
                SetSplit(true);
                IngameTank.Instance.SetFullHp();
                // Raising the count a frame later keeps another part from matching the new value
                // during the same event dispatch.
                StartCoroutine(IeUpCount());
            }
        });

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, initEvent);
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, initEvent);
        EventManager.Instance.AddListener(ConstValue.EventNeedSplit, tankHitEvent);
    }

    private IEnumerator IeUpCount() {
        yield return null;
        splitCount++;
    }

    private void OnEnable() {
        if(isNeedInitAlpha) {
            SetPartsAlpha(1);
        }
    }

    private void SetSplit(bool isSplit) {
        if(isSplit) {
            // Order −1 puts the part at −3 and its shadow at −4, below the default 9 restored in
            // the other branch (7 and 6).
            SetAllSortingOrder(-1);
            var splitAnim = Instantiate(splitPrefab, transform.position, Quaternion.identity);
            splitAnim.PlaySplitAnim(this);
            PushBullet();
        } else {
            transform.SetParent(firstParentTrs);
            transform.localPosition = firstPos;
            transform.localRotation = firstRot;
            isAlreadySplit = false;
            SetAllSortingOrder();
        }
    }

    public void PlayFadeInOut(float targetAlpha, float duration, float delay) {
        // Allows one fade per round; SetSplit(false) clears the flag.
        if(isAlreadySplit) return;
        isAlreadySplit = true;
        StartCoroutine(IeFadeOut(targetAlpha, duration, delay));
    }

    private IEnumerator IeFadeOut(float targetAlpha, float duration, float delay) {
        float nowTime = 0;
        float maxTime = duration;

        while(nowTime < delay) {
            nowTime += Time.deltaTime;
            yield return null;
        }

        nowTime = 0;

        // Starts at 1 − targetAlpha, so a target of 0 fades from fully opaque. With smoothTime
        // equal to duration the loop ends short of the target, so the last line snaps to it.
        float nowAlpha = 1 - targetAlpha;
        float endAlpha = targetAlpha;
        float currentAlpha = nowAlpha;

        float refV = 0;

        while(nowTime < maxTime) {
            currentAlpha = Mathf.SmoothDamp(currentAlpha, endAlpha, ref refV, maxTime);
            SetPartsAlpha(currentAlpha);

            nowTime += Time.deltaTime;
            yield return null;
        }

        SetPartsAlpha(endAlpha);
    }

    private void SetPartsAlpha(float a) {
        for(int i = 0; i < tankSlots.Length; i++) {
            if(tankSlots[i].currentItem != null) {
                tankSlots[i].currentItem.SetSrAlpa(a);
            }
        }
        SetAlpha(a);
    }

    private void SetAllSortingOrder(int order = 9) {
        for(int i = 0; i < tankSlots.Length; i++) {
            if(tankSlots[i].currentItem != null) {
                tankSlots[i].currentItem.InitSortingOrder(order);
            }
        }
        SetSortingOrder(order);
    }

    private void SetAlpha(float a) {
        var color = partsSr.color;
        color.a = a;
        partsSr.color = color;

        color = shadowSr.color;
        // Shadow alpha is capped at 0.5: a of 1 gives 0.5, and a of 0.3 stays 0.3.
        color.a = Mathf.Clamp(a, 0, .5f);
        shadowSr.color = color;
    }

    private void SetSortingOrder(int order) {
        partsSr.sortingOrder = order - 2;
        shadowSr.sortingOrder = order - 3;
    }

    private void PushBullet() {
        for(int i = 0; i < tankSlots.Length; i++) {
            if(tankSlots[i].currentItem != null) {
                tankSlots[i].currentItem.PushChildBullet();
                tankSlots[i].currentItem.StopAllCoroutines();
            }
        }
    }
}
