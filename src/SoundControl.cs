/*
 * Keeps a mute flag in PlayerPrefs under muteKey and applies it to the listed AudioSources and the
 * button sprite. OnEnable restores the saved state, and OnClickBtn toggles it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundControl : MonoBehaviour
{
    [SerializeField] private string muteKey = "key";
    [SerializeField] private Image soundImg;
    [SerializeField] private Sprite unmutedSprite;
    [SerializeField] private Sprite mutedSprite;
    [SerializeField] private AudioSource[] controllingAudioSounds;

    void OnEnable()
    {
        SetSoundsMute(IsMute);
    }

    public bool IsMute
    {
        get
        {
            // An empty key falls back to this object's instance ID. Only the getter does this, and
            // each setter call in this class comes after a getter read.
            if (muteKey.Equals(string.Empty))
            {
                muteKey = GetInstanceID().ToString();
            }
            return PlayerPrefs.GetInt(muteKey, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(muteKey, value ? 1 : 0);
        }
    }

    public void UpdateUI()
    {
        if (soundImg != null)
        {
            soundImg.sprite = IsMute ? mutedSprite : unmutedSprite;
        }
    }

    public void SetSoundsMute(bool isMute)
    {
        IsMute = isMute;

        for (int i = 0; i < controllingAudioSounds.Length; i++)
        {
            controllingAudioSounds[i].mute = isMute;
        }
        UpdateUI();
    }

    public void OnClickBtn()
    {
        SetSoundsMute(!IsMute);
    }
}
