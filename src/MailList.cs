/*
 * One inbox row. Init writes the mail's title, message, date, icon and count (shown as "x 5" for
 * 5), binds the button to receive this mail through the parent Mail, and shows the row.
 */
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;
using UnityEngine.Events;

public class MailList : MonoBehaviour
{

    public Text textTitle;
    public Text textMessage;
    public Text textCount;
    public Text textDate;
    public Image imageIcon;
    public ButtonBase button;

    public UnityAction action;

    private Mail mail;
    private int mailId;

    void Awake()
    {
        // Found among the parents in Awake, so the row must sit under the Mail window.
        mail = GetComponentInParent<Mail>();
    }

    public void Init(int mailId, string title, string message, string date, int count, Sprite icon)
    {
        this.mailId = mailId;
        this.textTitle.text = title;
        this.textMessage.text = message;
        this.textCount.text = "x " + count;
        this.textDate.text = date;
        imageIcon.sprite = icon;

        // The lambda captures this call's mailId, so a reused row receives the mail it was last
        // filled with.
        button.SetClickAction(() => mail.OnClickReceive(mailId, this));

        gameObject.SetActive(true);
    }
}
