/*
 * Plays or stops the attached AudioSource each time this component is enabled, using a mute flag
 * stored in PlayerPrefs under muteKey: 1 means muted, 0 or a missing key means not muted.
 */
using UnityEngine;

public class PlayBgm : MonoBehaviour
{
    [SerializeField] string muteKey = "1";
    [SerializeField] AudioSource targetAs;

    public bool IsMute
    {
        get
        {
            // An empty key is replaced by this object's instance ID as a string.
            if (muteKey.Equals(string.Empty))
            {
                muteKey = GetInstanceID().ToString();
            }
            return PlayerPrefs.GetInt(muteKey, 0) == 1;
        }
        set
        {
            if (muteKey.Equals(string.Empty))
            {
                muteKey = GetInstanceID().ToString();
            }
            PlayerPrefs.SetInt(muteKey, value ? 1 : 0);
        }
    }

    private void OnEnable()
    {
        if (!IsMute)
        {
            targetAs.Play();
        }
        else
        {
            targetAs.Stop();
        }
    }
}
