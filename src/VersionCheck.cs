/*
 * On Awake, writes the application's version into the assigned text, and does nothing when none is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionCheck : MonoBehaviour
{
    [SerializeField] Text versionText;

    private void Awake()
    {
        if (versionText != null)
            versionText.text = Application.version;
    }
}
