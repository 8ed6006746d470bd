/*
 * Serves as the central registry and entry point for modal alert panels. Start indexes the
 * serialized BaseAlert panels by their alertType. Each public show method looks a panel up,
 * activates its GameObject, feeds it content through InitAlert and calls OpenAlert. Msg, Goods and
 * Reward go through OpenAlertByType, which skips them during a game and closes other open alerts
 * first, while the Callback, Info and Ads methods open their panel directly. The block panel is a
 * separate overlay toggled by GameObject activity, and other code reads IsAnyAlertOn and calls
 * MakeSureOtehrAlertOff to close alerts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlertManager : MonoBehaviour
{
    /// <summary>
    /// Keys the panel registry: each BaseAlert declares its own value in alertType, and the show
    /// methods look panels up by these values.
    /// </summary>
    public enum EAlertType
    {
        Msg,
        Goods,
        Reward,
        Ads,
        Callback,
        Info,
        Etc
    }

    static AlertManager instance;

    [SerializeField]
    BaseAlert[] alertPanels;

    [SerializeField]
    BlockPanel blockPanel;

    public static AlertManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Keeps the first instance as the singleton; a later copy destroys its whole GameObject at
    /// once and returns before it can replace the static reference.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject); return;
        }
        instance = this;
    }

    /// <summary>
    /// Registers every serialized panel under its own alertType; two panels with the same type make
    /// Dictionary.Add throw, so each type may appear once. It then closes any panel whose canvas
    /// was left enabled in the scene.
    /// </summary>
    private void Start()
    {
        if (alertObjByTypeDic == null)
        {
            alertObjByTypeDic = new Dictionary<EAlertType, BaseAlert>();
        }

        for (int i = 0; i < alertPanels.Length; i++)
        {
            alertObjByTypeDic.Add(alertPanels[i].alertType, alertPanels[i]);
        }

        MakeSureOtehrAlertOff();
    }

    public void SetBlockPanelActive(bool isActive)
    {
        blockPanel.gameObject.SetActive(isActive);
    }
    public void SetBlockPanelMsg(string msg)
    {
        blockPanel.SetMessage(msg);
    }

    /// <summary>
    /// Uses activeInHierarchy, so this also reads false when the block panel is active itself but a
    /// parent is inactive.
    /// </summary>
    public bool IsBlckPanelOn
    {
        get
        {
            return blockPanel.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Filled only in Start, so calls made before Start see an empty registry. A missing type makes
    /// the direct indexer lookups throw KeyNotFoundException, while OpenAlertByType checks
    /// ContainsKey and skips it.
    /// </summary>
    Dictionary<EAlertType, BaseAlert> alertObjByTypeDic = new Dictionary<EAlertType, BaseAlert>();


    /// <summary>
    /// Closes every panel whose canvas is enabled; CloseAlert returns without effect on a panel
    /// that is still scaling, so such a panel stays open.
    /// </summary>
    public void MakeSureOtehrAlertOff()
    {
        foreach (var kv in alertObjByTypeDic)
        {
            if (alertObjByTypeDic[kv.Key].IsAlertOn)
            {
                alertObjByTypeDic[kv.Key].CloseAlert();
            }
        }
    }

    public bool IsAnyAlertOn
    {
        get
        {
            foreach (var kv in alertObjByTypeDic)
            {
                if (alertObjByTypeDic[kv.Key].IsAlertOn)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Shows a pending AlsaVo.Init.Message once as a Msg alert and then clears it, so a second call
    /// shows nothing until a new message is set.
    /// </summary>
    public void CheckMessage()
    {
        if (!string.IsNullOrEmpty(AlsaVo.Init.Message))
        {
            MsgAlert(AlsaVo.Init.Message);
            AlsaVo.Init.Message = string.Empty;
            return;
        }
    }

    public void CallbackAlert(string message, string callbackBtnName, UnityEngine.Events.UnityAction callback)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        // Bypasses OpenAlertByType, so this alert opens even during a game and leaves other open
        // alerts as they are. The panel registered under Callback must be a CallbackAlert, or the
        // as-cast yields null and the next line throws.
        CallbackAlert cbAlert = alertObjByTypeDic[EAlertType.Callback] as CallbackAlert;
        cbAlert.gameObject.SetActive(true);
        cbAlert.InitAlert(message, callbackBtnName, callback);
        cbAlert.OpenAlert();
    }

    public void CallbackAlert(string message, string callbackBtnName, UnityEngine.Events.UnityAction callback, string closeBtnName, UnityEngine.Events.UnityAction callbackForCloseBtn = null, bool needAutoCloseWhenClicked = true, int price = -1, bool isNeedBackBtn = false)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        CallbackAlert cbAlert = alertObjByTypeDic[EAlertType.Callback] as CallbackAlert;
        cbAlert.gameObject.SetActive(true);
        cbAlert.InitAlert(message, callbackBtnName, callback, closeBtnName, callbackForCloseBtn, needAutoCloseWhenClicked, price, isNeedBackBtn);
        cbAlert.OpenAlert();
    }

    /// <summary>
    /// Overload whose callbacks receive a string and which takes placeholder text; all arguments
    /// pass straight to the matching CallbackAlert.InitAlert overload.
    /// </summary>
    public void CallbackAlert(string message, string placeHolderText, string callbackBtnName, int price, UnityEngine.Events.UnityAction<string> callback, string closeBtnName, UnityEngine.Events.UnityAction<string> callbackForCloseBtn = null, bool needAutoCloseWhenClicked = true)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        CallbackAlert cbAlert = alertObjByTypeDic[EAlertType.Callback] as CallbackAlert;
        cbAlert.gameObject.SetActive(true);
        cbAlert.InitAlert(message, placeHolderText, callbackBtnName, price, callback, closeBtnName, callbackForCloseBtn, needAutoCloseWhenClicked);
        cbAlert.OpenAlert();
    }

    /// <summary>
    /// Goes through OpenAlertByType, so a Msg alert is dropped silently while TankManager reports a
    /// running game.
    /// </summary>
    public void MsgAlert(string message)
    {
        OpenAlertByType(message, EAlertType.Msg, null);
    }

    public void InfoAlert(string message, InfoAlert.EPosVer verType, InfoAlert.EPosHor horType, RectTransform targetRect, bool IsOverLay = false)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        InfoAlert infoAlert = alertObjByTypeDic[EAlertType.Info] as InfoAlert;
        infoAlert.gameObject.SetActive(true);
        infoAlert.InitAlert(message, verType, horType, targetRect, IsOverLay);
        infoAlert.OpenAlert();
    }

    public void InfoAlert(string message, InfoAlert.EPosVer verType, InfoAlert.EPosHor horType, RectTransform targetRect, UnityEngine.Events.UnityAction callback, bool IsOverLay = false)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        InfoAlert infoAlert = alertObjByTypeDic[EAlertType.Info] as InfoAlert;
        infoAlert.gameObject.SetActive(true);
        infoAlert.InitAlert(message, verType, horType, targetRect, callback, IsOverLay);
        infoAlert.OpenAlert();
    }

    public void GoodsAlert(string message, DataItem dataItem)
    {
        OpenAlertByType(message, EAlertType.Goods, dataItem);
    }

    public void RewardAlert(string message, DataItem dataItem)
    {
        OpenAlertByType(message, EAlertType.Reward, dataItem);
    }

    public void AdsAlert(string message, UnityEngine.Events.UnityAction callback)
    {
        AudioManager.Instance.PlaySfxByIndex(10);

        AdsAlrt cbAlert = alertObjByTypeDic[EAlertType.Ads] as AdsAlrt;
        cbAlert.gameObject.SetActive(true);
        cbAlert.InitAlert(message, callback);
        cbAlert.OpenAlert();
    }

    /// <summary>
    /// Steps run in a fixed order: the in-game check returns before any sound plays, then all open
    /// alerts close so only this one shows, then the panel is activated before InitAlert and
    /// finally scaled open. An unregistered type still plays the sound and closes the other alerts,
    /// but opens nothing.
    /// </summary>
    private void OpenAlertByType(string message, EAlertType eAlertType, DataItem dataItem = null)
    {
        if (TankManager.Instance.isOnGame)
        {
            return;
        }

        AudioManager.Instance.PlaySfxByIndex(10);

        MakeSureOtehrAlertOff();

        if (alertObjByTypeDic.ContainsKey(eAlertType))
        {
            BaseAlert baseAlert = alertObjByTypeDic[eAlertType];
            baseAlert.gameObject.SetActive(true);
            baseAlert.InitAlert(message, dataItem);
            baseAlert.OpenAlert();
        }
    }
}
