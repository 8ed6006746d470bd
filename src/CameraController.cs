/*
 * A singleton camera rig that eases the orthographic size between a zoomed-in and a zoomed-out
 * size. It also plays a shake animation, and it glides or snaps the rig's position. Zooms use
 * unscaled time, so they still run at timeScale 0, while moves use scaled time. Every zoom call
 * cancels all coroutines on this component, including a move in progress.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
    private static CameraController instance;

    public Camera targetCamera;

    [Space]
    [SerializeField] float zoomInTime = 1;
    [Space]
    [SerializeField] float zoomInSize = 1;

    [SerializeField] float zoomOutTime = 0.5f;
    [SerializeField] float zoomOutSize = 5;

    [SerializeField] Vector3 firstPos = new Vector3(0, 0, -10);

    [SerializeField] Animator anim;

    public static CameraController Instance { get { return CameraController.instance; } }

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        CameraController.instance = this;
    }

    void OnValidate()
    {
        if(anim == null)
        {
            anim = GetComponent<Animator>();
        }
    }

    public void ZoomIn()
    {
        // Also stops any MoveTo in progress, leaving the camera where it was.
        StopAllCoroutines();
        StartCoroutine(IeZoomInOut(true));
    }

    public void ZoomOut(UnityEngine.Events.UnityAction callback = null)
    {
        StopAllCoroutines();
        StartCoroutine(IeZoomInOut(false, callback));
    }

    IEnumerator IeZoomInOut(bool isZoomIn, UnityEngine.Events.UnityAction callback = null)
    {
        float nowTime = 0;

        float zoomTime = isZoomIn ? zoomInTime : zoomOutTime;
        // The start size is the opposite end, not the current size, so an interrupted zoom jumps
        // first; e.g. zooming in midway through a zoom-out restarts from zoomOutSize.
        float nowSize = !isZoomIn ? zoomInSize : zoomOutSize;
        float finishSize = isZoomIn ? zoomInSize : zoomOutSize;

        while(nowTime < zoomTime)
        {
            nowTime += Time.unscaledDeltaTime;
            // Each frame lerps from the previous frame's size with a growing t, so the change is
            // fast at first and reaches the finish when t hits 1; e.g. t = 0.5 covers half the
            // remaining gap.
            nowSize = Mathf.Lerp(nowSize, finishSize, nowTime / zoomTime);

            targetCamera.orthographicSize = nowSize;
            yield return null;
        }

        // With zoomTime 0 the loop is skipped and this line sets the size directly.
        targetCamera.orthographicSize = finishSize;

        // The callback runs only after a full zoom; a zoom that interrupts it drops the callback.
        if (callback != null) callback();
    }

    Coroutine shakeEffectCor;

    public void ShakeEffect(float offset = 1)
    {
        // offset scales the Animator's speed, and that speed stays set for later animations.
        anim.Play("Shake");
        anim.speed = offset;
    }

    IEnumerator IeShakeEffect(float offset)
    {
        float nowTime = 0;
        float shakeTime = 0.5f;

        float moveDis = 0.025f;

        while(nowTime < shakeTime)
        {
            nowTime += Time.deltaTime;

            transform.position = transform.position + (Vector3)Random.insideUnitCircle * moveDis * offset;
            yield return null;
        }

        transform.position = firstPos;
        shakeEffectCor = null;
    }

    Coroutine moveCor;

    public void MoveTo(Vector3 pos)
    {
        if (moveCor != null) StopCoroutine(moveCor);
        moveCor = StartCoroutine(IeMoveTo(pos));
    }

    IEnumerator IeMoveTo(Vector3 pos)
    {
        float nowTime = 0;
        float maxTime = 0.5f;
        
        while (nowTime < maxTime)
        {
            nowTime += Time.deltaTime;
            // Same easing as the zoom; a new MoveTo restarts the half-second from the current
            // position.
            transform.position = Vector3.Lerp(transform.position, pos, nowTime / maxTime);

            yield return null;
        }

        transform.position = pos;
        moveCor = null;
    }

    public void MoveToFirstPos()
    {
        MoveTo(firstPos);
    }

    public void MoveToFirstPosRN()
    {
        // Places the camera at once without stopping a running move, which keeps lerping.
        transform.position = firstPos;
    }
}
