/*
 * Popup offering ten diamonds for watching a rewarded ad. Its outro animation plays once,
 * triggered by a ten-second real-time timeout, by opening the offer alert, or by accepting it. The
 * reward is granted only inside the ad's completion callback, after a check that the reward
 * constant still hashes to the value stored in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using AlsaVo;

public class GetDiaWithAds : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private Canvas canvas;
    private bool isAlreadyClicked;
    private bool isAlreadyQuit;
    private const int RewardDia = 10;
    /// <summary>
    /// Hash of RewardDia taken in Awake; OnClickWatchAds compares against it before paying out.
    /// </summary>
    private int hash;

    public void OnClickGetDia()
    {
        AlertManager.Instance.CallbackAlert(Language.Instance.Get("ConstValue", "surpriseAds") +
            "\n" + string.Format(Language.Instance.Get("ConstValue", "watchAdsGetDia0"), RewardDia),
            Language.Instance.Get("ConstValue", "watchAds"), OnClickWatchAds,
            Language.Instance.Get("overwrite", "cancel"));
        // The popup plays its outro as soon as the alert opens; the alert's watch button still
        // reaches OnClickWatchAds.
        OnClickQuit();
    }

    private void Awake()
    {
        hash = RewardDia.GetHashCode();
        canvas.worldCamera = CameraController.Instance.targetCamera;
    }

    private IEnumerator Start()
    {
        // Real-time wait, so the ten seconds pass even while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(10f);
        OnClickQuit();
    }

    public void Destroy()
    {
        // This binds to Unity's static Object.Destroy(Object), not to this parameterless method.
        Destroy(gameObject);
    }

    public void OnClickWatchAds()
    {
        if (isAlreadyClicked == true) return;
        // A mismatch reports a ban and grants nothing.
        if (RewardDia.GetHashCode() != hash)
        {
            BanCheck.Instance.Ban((int)BanPos.kill, true);
            return;
        }

        isAlreadyClicked = true;
        OnClickQuit();
        AlsavoMopubManager.Instance.RvShow(() =>
        {

            // Find returns the first treasure item whose value is at most ten, or null when none
            // qualifies. It only supplies the alert icon.
            DataItem iconItem = PlayerDataSaveManager.Instance.treasureItems.Find((obj) => { return obj.addGoodValue <= RewardDia; });
            AlertManager.Instance.RewardAlert(string.Format(ConstValue.RewardDiaGivenMsg, RewardDia), iconItem);

            TankManager.Instance.AddDia(RewardDia);
            AudioManager.Instance.PlaySfxByIndex((int)SfxList.BuyItem);
        });
    }

    public void OnClickQuit()
    {
        // Guards the outro so the timeout and both click paths can call this freely.
        if (isAlreadyQuit == true) return;
        isAlreadyQuit = true;
        anim.Play("RandomDiaOutro");
    }
}
