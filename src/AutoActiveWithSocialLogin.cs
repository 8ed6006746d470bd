/*
 * One second after start, and again after each resume from pause, shows one object group and hides
 * the other by Play Games authentication state. When signed out it clears both saved platform user
 * ids, and then it refreshes the tutorial guide objects.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using PelranoScripts.UI;

public class AutoActiveWithSocialLogin : MonoBehaviour
{
    [SerializeField] GameObject[] showWhenLogin;
    [SerializeField] GameObject[] showWhenLogout;

    bool IsLogin
    {
        get
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }
    }

    void Start()
    {
        UpdateLoginState();
    }

    public void UpdateLoginState()
    {
        // Coroutines already pending are not stopped, so two quick calls each apply the state
        // after their own delay.
        StartCoroutine(IeUpdateLoginStateAfterDelay());
    }
    IEnumerator IeUpdateLoginStateAfterDelay()
    {
        // Realtime wait, so a timeScale of 0 does not stall the update.
        yield return new WaitForSecondsRealtime(1);
       

        if (showWhenLogin != null)
        {
            for (int i = 0; i < showWhenLogin.Length; i++)
            {
                showWhenLogin[i].SetActive(IsLogin);
            }
        }
        if (showWhenLogout != null)
        {
            for (int i = 0; i < showWhenLogout.Length; i++)
            {
                showWhenLogout[i].SetActive(!IsLogin);
            }
        }

        if (!IsLogin)
        {
            AlsaVo.User.data.google_play_game_uid = null;
            AlsaVo.User.data.game_center_uid = null;
        }

        TutorialManager.Instance.UpdateGuideObj();

    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            UpdateLoginState();
        }
    }
}
