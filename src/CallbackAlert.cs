/*
 * Sets up a reusable alert popup in three forms: a single action button; an action plus a close
 * button; and an input field with two buttons that pass the typed text to their callbacks. Each
 * form picks the message or the input panel, then SetPriceBtn decides whether the action uses the
 * plain button or a priced button showing a diamond cost. Listeners are cleared before new ones
 * are added, since the same buttons are reused across calls, and a button with an empty name is
 * hidden. With auto close on, a click runs the callback first and then closes the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CallbackAlert: BaseAlert
{
    [SerializeField] private Button backBtn;
    [SerializeField] private Button callBackBtn;
    [SerializeField] private Button priceBtn;
    [SerializeField] private Text callbackBtnText;

    [Space]
    [SerializeField] private Button closeBtn;
    [SerializeField] private Text closeBtnText;

    [SerializeField]
    private MessagePanelWrap messagePanel;
    [SerializeField]
    private InputFieldPanelWrap inputFieldPanel;

    /// <summary>
    /// A price of zero or less uses the plain action button. A price of, e.g., 50 shows the priced
    /// button instead, with the button name as its text.
    /// </summary>
    public virtual void InitAlert(string message, string callbackBtnName, UnityAction callback, bool needAutoCloseWhenClick = true, int price = -1) {
        // The close button of an earlier two-button use is hidden; the two-button version shows
        // it again after this setup.
        closeBtn.gameObject.SetActive(false);
        SetMessagePanel(false);

        messagePanel.SetMessage(message);

        Button btnToSetText = SetPriceBtn(price, callbackBtnName);
        if (!string.IsNullOrEmpty(callbackBtnName))
        {
            // Clearing first keeps callbacks from earlier uses of this popup from firing on the
            // same click.
            btnToSetText.onClick.RemoveAllListeners();
            btnToSetText.onClick.AddListener(() =>
            {
                if (callback != null) callback();
                if(needAutoCloseWhenClick)CloseAlert();
            });
        }
        else btnToSetText.gameObject.SetActive(false);
    }
    /// <summary>
    /// Two-button version. It does the single-action setup for the message and action button, then
    /// sets up the close button; an empty close name hides it.
    /// </summary>
    public virtual void InitAlert(string message, string callbackBtnName, UnityAction callback, string clostBtnName, UnityAction callbackForCloseBtn, bool needAutoCloseWhenClick = true, int price = -1, bool isNeedBackBtn = false) {
        backBtn.gameObject.SetActive(isNeedBackBtn);
        // Hidden here, but SetPriceBtn, called inside the single-action setup, shows it again when
        // the price is above zero.
        priceBtn.gameObject.SetActive(false);

        InitAlert(message, callbackBtnName, callback, needAutoCloseWhenClick, price);
        if (!string.IsNullOrEmpty(clostBtnName))
        {
            closeBtn.gameObject.SetActive(true);

            closeBtnText.text = clostBtnName;
            closeBtn.onClick.RemoveAllListeners();
            closeBtn.onClick.AddListener(() =>
            {
                if (callbackForCloseBtn != null) callbackForCloseBtn();
                if (needAutoCloseWhenClick) CloseAlert();
            });
        }
        else closeBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// The back button is always hidden in this form. The input text is reset to empty so that an
    /// earlier entry is not carried over.
    /// </summary>
    public virtual void InitAlert(string message, string placeHolderMessage, string callbackBtnName, int price, UnityAction<string> callback, string clostBtnName, UnityAction<string> callbackForCloseBtn, bool needAutoCloseWhenClick = true)
    {
        backBtn.gameObject.SetActive(false);

        SetMessagePanel(true);

        inputFieldPanel.SetMessage(message);
        inputFieldPanel.SetPlaceHolder(placeHolderMessage);
        inputFieldPanel.SetInputString(string.Empty);

        Button btnToSetText = SetPriceBtn(price, callbackBtnName);
        if (!string.IsNullOrEmpty(callbackBtnName))
        {
            btnToSetText.onClick.RemoveAllListeners();
            btnToSetText.onClick.AddListener(() =>
            {
                if (callback != null) callback(inputFieldPanel.GetInputString());
                if (needAutoCloseWhenClick) CloseAlert();
            });
        }
        else
        {
            btnToSetText.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(clostBtnName))
        {
            closeBtn.gameObject.SetActive(true);
            closeBtnText.text = clostBtnName;
            closeBtn.onClick.RemoveAllListeners();
            closeBtn.onClick.AddListener(() =>
            {
                if (callbackForCloseBtn != null) callbackForCloseBtn(inputFieldPanel.GetInputString());
                if (needAutoCloseWhenClick) CloseAlert();
            });
        }
        else
        {
            closeBtn.gameObject.SetActive(false);
        }
    }

    private void SetMessagePanel(bool isNeedInputField) {
        // Exactly one of the two panels is active: the message panel, or the input panel when an
        // input field is needed.
        messagePanel.SetActiveWrap(!isNeedInputField);
        inputFieldPanel.SetActiveWrap(isNeedInputField);
    }

    /// <summary>
    /// Returns the button it made visible, so the caller attaches its listener to the one the user
    /// can press.
    /// </summary>
    private Button SetPriceBtn(int price, string msg) {
        if (price <= 0)
        {
            callBackBtn.gameObject.SetActive(true);
            priceBtn.gameObject.SetActive(false);
            callbackBtnText.text = msg;

            return callBackBtn;
        }
        else {
            // The GoodsView on the priced button shows the price in diamonds, with the button name
            // as its text.
            GoodsView goodsview = priceBtn.GetComponent<GoodsView>();
            callBackBtn.gameObject.SetActive(false);
            priceBtn.gameObject.SetActive(true);
            goodsview.SetView(price, BuyType.Dia, false);
            goodsview.SetText(msg);

            return priceBtn;
        }
    }
}
