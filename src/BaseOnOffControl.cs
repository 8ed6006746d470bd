/*
 * Base for a saved on/off toggle whose state lives in PlayerPrefs under saveKey. Each change waits
 * until the subclass's WaitUntil check passes, then stores the value, hands it to the subclass
 * target, and swaps the on and off objects.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseOnOffControl : MonoBehaviour
{
    [SerializeField] string saveKey = string.Empty;
    [SerializeField] GameObject OnObj;
    [SerializeField] GameObject OffObj;

    protected abstract bool WaitUntil { get; }

    protected abstract void SetWithKeyAndValue(bool value);

    private Coroutine setActiveCor;

    void OnEnable()
    {
        // On each enable, the stored value is reapplied so the subclass target and objects match
        // PlayerPrefs.
        SetActive(IsOn);
    }

    public bool IsOn
    {
        get
        {
            // The PlayerPrefs key is saveKey itself, the same in every process; a missing key reads
            // as on (default 1).
            return PlayerPrefs.GetInt(saveKey, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(saveKey, value ? 1 : 0);
        }
    }

    public void UpdateUI()
    {
        OnObj.SetActive(IsOn);
        OffObj.SetActive(!IsOn);
    }

    public void SetActive(bool isOn)
    {
        // Only the latest request survives; a pending one is cancelled before it applies.
        if (setActiveCor != null) StopCoroutine(setActiveCor);
        setActiveCor = StartCoroutine(IeSetActive(isOn));
    }
    IEnumerator IeSetActive(bool isOn)
    {
        yield return new WaitUntil(() => WaitUntil);

        IsOn = isOn;
        SetWithKeyAndValue(isOn);
        UpdateUI();
        setActiveCor = null;
    }

    public void OnClickBtn()
    {
        // IsOn changes only when the coroutine finishes, so two clicks before readiness both
        // request the same toggled value.
        SetActive(!IsOn);
    }
}
