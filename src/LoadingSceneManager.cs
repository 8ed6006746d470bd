/*
 * Two-step scene loading with a progress display. The static LoadScene stores the target scene and
 * a minimum delay, then switches to the AsyncLoading scene, where this component's Start runs the
 * coroutine. The coroutine loads the target in the background with activation held back and eases
 * the bar toward maxRate. It allows activation only once the load is ready and the minimum time
 * has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour
{
    [SerializeField]
    private Image progressBar;
    [SerializeField]
    private Text progressText;
    private float currentRate;
    /// <summary>
    /// The displayed rate eases toward this value, so the bar and the text settle at 40%.
    /// </summary>
    private float maxRate = 0.4f;
    private float currentLoadingTime;

    void UpdateUI(float rate)
    {
        // "P0" formats the rate as a whole percent, so 0.4 shows as 40%.
        progressText.text = rate.ToString("P0");
        progressBar.transform.localScale = new Vector3(rate, progressBar.transform.localScale.y, progressBar.transform.localScale.z);
    }

    private string nextSceneName;

    void Start()
    {
        UpdateUI(0);
        StartCoroutine(LoadScene());
    }

    public static void LoadScene(string sceneName, float minDelay = 0f)
    {
        minLoadingTime = minDelay;
        nextScene = sceneName;
        SceneManager.LoadScene("AsyncLoading");
    }

    IEnumerator LoadScene()
    {
        currentLoadingTime = 0;
        yield return null;
        AsyncOperation op = SceneManager.LoadSceneAsync(nextScene);
        // While activation is held back, progress stops at 0.9 and isDone stays false until
        // activation is allowed.
        op.allowSceneActivation = false;
        while (!op.isDone)
        {
            yield return null;
            currentLoadingTime += Time.deltaTime;
            // Mathf.Lerp clamps its t to 1, so once currentLoadingTime reaches minLoadingTime the
            // rate equals maxRate.
            currentRate = Mathf.Lerp(currentRate, maxRate, currentLoadingTime / minLoadingTime);
            UpdateUI(currentRate);
            if (op.progress >= 0.9f)
            {
                // Holds the switch until the minimum time is met. With minDelay 3 and loading
                // ready after 1 second, this loop runs about 2 more seconds.
                while (currentLoadingTime <= minLoadingTime)
                {
                    currentLoadingTime += Time.deltaTime;
                    currentRate = Mathf.Lerp(currentRate, maxRate, currentLoadingTime / minLoadingTime);
                    UpdateUI(currentRate);
                    yield return null;
                }
                op.allowSceneActivation = true;
            }
        }
    }

    public static string nextScene;
    private static float minLoadingTime = 0f;
    private static bool needLoadingSong = true;

    public static bool IsLoadFromLogo = true;
}
