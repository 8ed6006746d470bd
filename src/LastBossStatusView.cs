using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD line that tells the state of the last boss (almost mad, mad) in that state's color.
/// </summary>
public class LastBossStatusView : MonoBehaviour
{
    [SerializeField] private Text statusText;

    public void Set(Color color, string message)
    {
        statusText.color = color;
        statusText.text = message;
        gameObject.SetActive(true);
    }
}
