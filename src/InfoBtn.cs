/*
 * Holds an info message and a placement for one button, and on click asks AlertManager to show an
 * InfoAlert anchored to this button's own RectTransform. The message comes from the inspector,
 * from the language table in Start when a localize flag is set, or from InitMessage. InitType
 * replaces the placement.
 */
using UnityEngine;
using UnityEngine.Events;

public class InfoBtn : MonoBehaviour
{
    #region 레퍼런스
    [SerializeField]
    private bool isOverlay;
    [SerializeField]
    private RectTransform rectTrs;
    [SerializeField]
    private bool isNeedLocalizeInit;
    [SerializeField]
    private bool isInvalidLocalize;
    public InfoAlert.EPosVer verType;
    public InfoAlert.EPosHor horType;
    [SerializeField]
    protected string infoString = "정보 창입니다";
    [Space(10)]
    [SerializeField]
    private string localTag = "infoGuide";
    [SerializeField]
    private string localKey = "";
    #endregion
    #region 초기화
    protected virtual void Start()
    {
        // With a localize flag on, the inspector text is replaced by the localized entry on start;
        // InitMessage after Start can override it again.
        if (isNeedLocalizeInit)
        {
            infoString = AlsaVo.Language.Instance.Get(localTag, localKey);
        }
        if (isInvalidLocalize)
        {
            infoString = AlsaVo.Language.Instance.Get(localTag, localKey);
        }
    }

    public void InitType(InfoAlert.EPosVer verType, InfoAlert.EPosHor horType)
    {
        this.verType = verType;
        this.horType = horType;
    }

    public void InitMessage(string infoString)
    {
        this.infoString = infoString;
    }
    #endregion
    #region 기능
    public void OnClickInfoBtn()
    {
        // isOverlay must match the canvas this rect lives on, since InfoAlert uses it to choose
        // between screen and world conversion.
        AlertManager.Instance.InfoAlert(infoString, verType, horType, rectTrs, isOverlay);
    }

    public void OnClickInfoBtn(UnityAction callbackAfterInfoAlert)
    {
        AlertManager.Instance.InfoAlert(infoString, verType, horType, rectTrs, callbackAfterInfoAlert, isOverlay);
    }
    #endregion
}
