/*
 * Drives a loading bar that creeps forward on its own and jumps ahead when callers report
 * progress. Each time the panel is shown it hides the start button, shows the bar and starts from
 * firstRate. UpdateRate only moves the bar forward and restarts the creeping coroutine. Finish
 * shows 100%, hides the panel and may start the title music.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DataLoadingPanel : MonoBehaviour
{
    [SerializeField] private GameObject rateGroup = null;
    [SerializeField] private Text rateText = null;
    [SerializeField] private Image rateImg = null;
    [SerializeField] private GameObject tapToStartObj = null;

    [SerializeField] private float maxTime = 15f;
    float firstRate = 0.4f;

    Coroutine rateCor = null;
    float currentRate = 0f;

    private void OnEnable()
    {
        SetActiveTapToStartBtn(false);
        SetActiveRateObj(true);
        // Clears any coroutine and rate left over from the previous time the panel was shown.
        StopAllCoroutines();
        currentRate = 0f;
        UpdateRate(firstRate);
    }

    public void UpdateRate(float rate)
    {
        // Unity cannot start a coroutine on an inactive object, so calls made while the panel is
        // hidden are dropped.
        if (!gameObject.activeInHierarchy)
            return;

        // A reported rate below what the bar already shows is ignored, so the bar never moves
        // backward.
        if (rate < currentRate)
            return;

        currentRate = rate;
        if (rateCor != null)
            StopCoroutine(rateCor);
        rateCor = StartCoroutine(IeUpdateRate());
    }

    IEnumerator IeUpdateRate()
    {
        // Adds 1/maxTime per second and stops at 0.98, leaving the last step to Finish. With
        // maxTime 15, creeping from 0.4 to 0.98 takes about 8.7 seconds.
        while (gameObject.activeInHierarchy && currentRate < 0.98f)
        {
            currentRate += Time.deltaTime / maxTime;
            UpdateUI(currentRate);
            yield return null;
        }
    }

    private void UpdateUI(float rate)
    {
        // P0 formats a whole percentage with no decimals, so 0.4 shows as forty percent.
        rateText.text = rate.ToString("P0");
        // The bar fills through its x scale alone; y and z are kept.
        rateImg.transform.localScale = new Vector3(rate, rateImg.transform.localScale.y, rateImg.transform.localScale.z);
    }

    public void Finish()
    {
        StopAllCoroutines();
        StartCoroutine(IeFinish());
        PlayBgm playBgm = tapToStartObj.GetComponent<PlayBgm>();
        // Music starts only when an AudioManager exists, the start button carries a PlayBgm, and
        // that PlayBgm is not muted.
        if (AudioManager.Instance && playBgm != null && !playBgm.IsMute)
        {
            AudioManager.Instance.PlayBgmByIndex(0);
        }
    }

    public void SetActiveTapToStartBtn(bool isActive)
    {
        tapToStartObj.SetActive(isActive);
    }

    public void SetActiveRateObj(bool isActive)
    {
        rateGroup.SetActive(isActive);
    }

    IEnumerator IeFinish()
    {
        yield return new WaitForSeconds(0.1f);
        UpdateUI(1f);
        yield return new WaitForSeconds(0.1f);
        gameObject.SetActive(false);
    }

}
