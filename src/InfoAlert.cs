/*
 * Shows a short info bubble next to a UI element. Each InitAlert overload sets the text and pins
 * the alert's anchors to the target's viewport position. It also picks a pivot from the requested
 * vertical and horizontal side and turns on the matching root object out of six. Awake must run
 * first, because it fills the two-level lookup from the six serialized roots that
 * SetActiveRootByHorBer walks. Closing goes through the BaseAlert hook CallbackAfterSizeZero,
 * which hides the canvas group and then runs the callback stored by the overload that takes one.
 */
using AlsaVo;
using System.Collections.Generic;
using UnityEngine;

public class InfoAlert : BaseAlert
{
    [System.Serializable]
    public enum EPosVer
    {
        TOP, BOT
    }
    [System.Serializable]
    public enum EPosHor
    {
        LEFT, MID, RIGHT
    }
    #region 레퍼런스
    /// <summary>
    /// Maps the vertical side, then the horizontal side, to the root object for that combination.
    /// It is filled once in Awake, so all six serialized roots must be assigned before it is used.
    /// </summary>
    private Dictionary<EPosVer, Dictionary<EPosHor, GameObject>> rootsDic = new Dictionary<EPosVer, Dictionary<EPosHor, GameObject>>();

    private Camera mainCamera;
    [SerializeField]
    private GameObject TL;
    [SerializeField]
    private GameObject TM;
    [SerializeField]
    private GameObject TR;
    [SerializeField]
    private GameObject BL;
    [SerializeField]
    private GameObject BM;
    [SerializeField]
    private GameObject BR;
    [SerializeField]
    private CanvasGroup cg;
    [SerializeField]
    private float offsetX = 100;
    [SerializeField]
    private float offsetY = 50;
    /// <summary>
    /// Runs once after the alert closes. The overload without a callback sets it to null, so a
    /// callback from an earlier alert cannot fire again.
    /// </summary>
    private UnityEngine.Events.UnityAction callbackAfterClose;
    #endregion
    #region 초기화
    private void Awake()
    {
        // Cached once and used by every coordinate conversion helper below.
        mainCamera = Camera.main;
        rootsDic.Add(InfoAlert.EPosVer.TOP, new Dictionary<InfoAlert.EPosHor, GameObject>());
        rootsDic[InfoAlert.EPosVer.TOP].Add(InfoAlert.EPosHor.LEFT, TL);
        rootsDic[InfoAlert.EPosVer.TOP].Add(InfoAlert.EPosHor.MID, TM);
        rootsDic[InfoAlert.EPosVer.TOP].Add(InfoAlert.EPosHor.RIGHT, TR);
        rootsDic.Add(InfoAlert.EPosVer.BOT, new Dictionary<InfoAlert.EPosHor, GameObject>());
        rootsDic[InfoAlert.EPosVer.BOT].Add(InfoAlert.EPosHor.LEFT, BL);
        rootsDic[InfoAlert.EPosVer.BOT].Add(InfoAlert.EPosHor.MID, BM);
        rootsDic[InfoAlert.EPosVer.BOT].Add(InfoAlert.EPosHor.RIGHT, BR);
    }
    public virtual void InitAlert(string message, InfoAlert.EPosVer verType, InfoAlert.EPosHor horType, RectTransform targeRect, bool IsOverLay = false)
    {
        // alertText and rectTrs come from BaseAlert. SetPos reads the target's position at this
        // moment, so the alert stays where the target was when it opened and does not follow later
        // moves.
        this.alertText.text = message;
        SetPos(verType, horType, targeRect, IsOverLay);
        SetActiveRootByHorBer(verType, horType);
        // Alpha is restored here because CallbackAfterSizeZero leaves it at 0 when the alert
        // closes.
        cg.alpha = 1;
        callbackAfterClose = null;
    }
    protected override void CallbackAfterSizeZero()
    {
        // Alpha goes to 0 before the base close logic and the callback run, and each InitAlert
        // overload sets it back to 1.
        cg.alpha = 0;
        base.CallbackAfterSizeZero();
        // Only the overload with onclickFunction leaves a non-null callback here.
        if(callbackAfterClose != null)
        {
            callbackAfterClose();
        }
    }
    public virtual void InitAlert(string message, InfoAlert.EPosVer verType, InfoAlert.EPosHor horType, RectTransform targeRect, UnityEngine.Events.UnityAction onclickFunction, bool IsOverLay = false)
    {
        this.alertText.text = message;
        SetPos(verType, horType, targeRect, IsOverLay);
        SetActiveRootByHorBer(verType, horType);
        cg.alpha = 1;
        this.callbackAfterClose = onclickFunction;
    }
    #endregion
    #region 기능
    private void SetPos(InfoAlert.EPosVer verType, InfoAlert.EPosHor horType, RectTransform targetRect, bool IsOverLay)
    {
        Vector2 targetViewportPos;
        Vector2 targetAnchorMax = Vector2.zero;
        Vector2 targetAnchorMin = Vector2.zero;
        Vector2 targetAnchorPivot = Vector2.zero;
        // An overlay canvas places its elements in screen pixels, so the position is converted
        // from screen space. Otherwise it is treated as a world position and projected through the
        // main camera. Both paths give viewport coordinates from 0 to 1; on a 1920x1080 screen,
        // pixel (960, 270) becomes (0.5, 0.25).
        if (IsOverLay)
        {
            targetViewportPos = ScreeenToView(targetRect.transform.position);
        }
        else
        {
            targetViewportPos = WorldToView(targetRect.transform.position);
        }
        targetAnchorMax.y = targetViewportPos.y;
        targetAnchorMin.y = targetViewportPos.y;
        // Both anchors collapse onto one point, so the alert does not stretch and sits at the
        // target's viewport position. For example, (0.5, 0.25) anchors it at mid-width, a quarter
        // of the way up the canvas.
        targetAnchorMax = targetAnchorMin = targetViewportPos;

        // A pivot outside the rect moves its body off the anchored position. A y of 1.1 puts the
        // pivot just past the top edge, so the rect hangs below the target with a gap of a tenth
        // of its height. A y of -0.1 mirrors this above the target.
        switch (verType)
        {
            case InfoAlert.EPosVer.TOP:
                targetAnchorPivot.y = 1.1f;
                //정보출력을 맨위에 출력
                break;
            case InfoAlert.EPosVer.BOT:
                targetAnchorPivot.y = -0.1f;
                //정보출력을 맨아래에 출력
                break;
        }
        // Horizontally the pivot stays inside the rect. A value of 0.1 lets the body extend mostly
        // to the right of the point, 0.9 mostly to the left, and 0.5 centres it.
        switch (horType)
        {
            case InfoAlert.EPosHor.LEFT:
                targetAnchorPivot.x = 0.1f;
                //정보출력을 맨왼쪽에 출력
                break;
            case InfoAlert.EPosHor.RIGHT:
                targetAnchorPivot.x = 0.9f;
                //정보출력을 맨오른쪽에 출력
                break;
            case InfoAlert.EPosHor.MID:
                targetAnchorPivot.x = 0.5f;
                //정보출력을 중앙에 출력
                break;
        }
        this.rectTrs.anchorMax = targetAnchorMax;
        this.rectTrs.anchorMin = targetAnchorMin;
        this.rectTrs.pivot = targetAnchorPivot;
    }
    #endregion
    #region 유틸
    // 월드 좌표를 스크린 좌표로 변환
    Vector2 WorldToScreen(Vector2 worldPos)
    {
        return mainCamera.WorldToScreenPoint(worldPos);
    }

    // 월드 좌표를 뷰포트 좌표로 변환
    Vector2 WorldToView(Vector2 worldPos)
    {
        return mainCamera.WorldToViewportPoint(worldPos);
    }
    // 스크린 좌표를 뷰포트 좌표로 변환
    Vector2 ScreeenToView(Vector2 screenPos)
    {
        return mainCamera.ScreenToViewportPoint(screenPos);
    }
    #endregion
    #region 렌더링
    /// <summary>
    /// Turns on only the root whose vertical and horizontal keys both match and turns off the other
    /// five, so exactly one root is active after each call.
    /// </summary>
    private void SetActiveRootByHorBer(EPosVer verType, EPosHor horType)
    {
        foreach(KeyValuePair<EPosVer, Dictionary<EPosHor, GameObject>> kvp in rootsDic)
        {
            EPosVer targetKey = kvp.Key;
            if(targetKey.Equals(verType))
            {
                //해당되지 않은 가운데 오브젝트들은 제외시킨다
                foreach(KeyValuePair<EPosHor, GameObject> kvp2 in this.rootsDic[kvp.Key])
                {
                    if(kvp2.Key.Equals(horType))
                    {
                        this.rootsDic[kvp.Key][kvp2.Key].SetActive(true);
                    }
                    else
                    {
                        this.rootsDic[kvp.Key][kvp2.Key].SetActive(false);
                    }
                }
            }
            else
            {
                // Every root on the other vertical side is turned off, whatever its horizontal
                // key.
                foreach (KeyValuePair<EPosHor, GameObject> kvp2 in this.rootsDic[kvp.Key])
                {
                    this.rootsDic[kvp.Key][kvp2.Key].SetActive(false);
                }
            }
        }
    }

    #endregion
}
