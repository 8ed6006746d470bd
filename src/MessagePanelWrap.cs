using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message part of an alert: a text that CallbackAlert fills and shows or hides.
/// </summary>
public class MessagePanelWrap : MonoBehaviour
{
    [SerializeField] private Text messageText;

    public void SetMessage(string message)
    {
        messageText.text = message;
    }

    public void SetActiveWrap(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
