/*
 * Drives the in-game start animation: a trigger advances it, two methods play sound effects, and
 * hiding it restores normal time scale and checks tutorial step 4.
 */
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;

public class StartInGameAnimation : MonoBehaviour
{
    [SerializeField]
    Animator anim;

    const string moveToNextKey = "MoveToNext";

    public void SetActiveFalse()
    {
        Time.timeScale = 1;

        TutorialManager.Instance.CheckTutoIndex(4);
        gameObject.SetActive(false);
    }

    public void MoveToNext()
    {
        anim.SetTrigger(moveToNextKey);
    }
    public void PlayWooshAsFirst()
    {
        AudioManager.Instance.PlaySfxByIndex(24);
    }
    public void PlayWooshAsSecond()
    {
        AudioManager.Instance.PlaySfxByIndex(25);
    }
}
