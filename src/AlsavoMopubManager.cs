/*
 * Keeps one instance that handles ad playback. A reward-video request skips the ad and calls the
 * callback directly for players who removed ads. Otherwise it shows a video through
 * MopubController, then counts and logs each show.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 안드로이드 광고 콜백 확인하는방법 https://developers.mopub.com/resources/troubleshooting/clicks-or-closes-not-registering/
/// </summary>
public class AlsavoMopubManager : MonoBehaviour
{
    private static AlsavoMopubManager instance;

    public static AlsavoMopubManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // A second instance destroys its whole object at once, so Instance keeps pointing to the
        // first one created.
        if(instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    public void RvShow(UnityEngine.Events.UnityAction callback)
    {
        if(PlayerNeedToWatchAds.Instance != null && PlayerNeedToWatchAds.Instance.IsPlayerCleanAds)
        {
            callback.Invoke();
            return;
        }

        // With no video ready, the player sees a message for three seconds and the callback is
        // never invoked.
        if(!MopubController.Instance.hasVideo())
        {
            MessageManager.Instance.Open(ConstValue.noMoreAdsMsg, 3.0f);
            return;
        }

        MopubController.Instance.showVideo(new MopubCallback(callback));

        // The count goes up as soon as the video is requested, before any completion callback.
        PlayerDataSaveManager.Instance.PlayerData.AdsShowCount++;
        AlsaVo.User.FirebaseLogEvent(AlsaVo.User.EVENT_TYPE.SHOW_REWARD_VIDEO_ADS, PlayerDataSaveManager.Instance.PlayerData.AdsShowCount);
    }

    public void IsShow()
    {
        MopubController.Instance.showInterstitial();
    }

    public void CallBack()
    {

    }
}
