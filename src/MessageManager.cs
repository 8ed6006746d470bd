using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene singleton for toasts: a panel with one line of text, shown for some seconds and then
/// hidden. A new message replaces the one showing and restarts the timer.
/// </summary>
public class MessageManager : MonoBehaviour
{
    private static MessageManager instance;
    public static MessageManager Instance
    {
        get { return instance; }
    }

    [SerializeField] private GameObject messagePanelObj;
    [SerializeField] private Text messageText;

    private Coroutine closeCor;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    public void Open(string message, float seconds)
    {
        messageText.text = message;
        messagePanelObj.SetActive(true);

        if (closeCor != null)
        {
            StopCoroutine(closeCor);
        }
        closeCor = StartCoroutine(IeCloseInSec(seconds));
    }

    /// <summary>
    /// Real time, so a toast shown while the game is paused still goes away.
    /// </summary>
    private IEnumerator IeCloseInSec(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        messagePanelObj.SetActive(false);
        closeCor = null;
    }
}
