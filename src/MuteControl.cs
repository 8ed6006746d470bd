/*
 * Toggle for one sound channel whose muted state is kept in PlayerPrefs under muteKey as 1 or 0,
 * unmuted by default. Enabling the object or clicking goes through SetSoundsMute, which cancels
 * any pending request. It then starts a coroutine that waits for the AudioManager to exist and
 * finish loading before it stores the state, applies it and refreshes the on/off objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;
using Random = UnityEngine.Random;

public class MuteControl : MonoBehaviour
{
    [SerializeField]
    GameObject soundOnObj;
    [SerializeField]
    GameObject soundOffObj;

    [SerializeField] int muteKey;

    Coroutine setMuteCor = null;

    private void OnEnable()
    {
        SetSoundsMute(IsMute);
    }

    public bool IsMute
    {
        set
        {
            PlayerPrefs.SetInt(muteKey.ToString(), value ? 1 : 0);
        }
        get
        {
            return PlayerPrefs.GetInt(muteKey.ToString(), 0) == 1;
        }
    }

    public void UpdateUI()
    {
        soundOnObj.SetActive(!IsMute);
        soundOffObj.SetActive(IsMute);
    }

    public void SetSoundsMute(bool isMute)
    {
        if(setMuteCor != null)
        {
            StopCoroutine(setMuteCor);
        }
        setMuteCor = StartCoroutine(IeSetSoundMute(isMute));
    }

    IEnumerator IeSetSoundMute(bool isMute)
    {
        yield return new WaitUntil(() => AudioManager.Instance);
        yield return new WaitUntil(() => AudioManager.Instance.isAllLoad);
        IsMute = isMute;
        AudioManager.Instance.SetMuteWithKey(muteKey, isMute);
        UpdateUI();
        setMuteCor = null;
    }

    public void OnClickBtn()
    {
        SetSoundsMute(!IsMute);
    }
}
