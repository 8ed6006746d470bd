/*
 * A panel with a message text: sets the shown message and toggles the panel's own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockPanel : MonoBehaviour
{
    [SerializeField] private Text messageText;

    public void SetMessage(string message)
    {
        messageText.text = message;
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
