/*
 * Singleton that decides after each game whether to show an ad. On the in-game end event it
 * restarts a coroutine that counts the play. After a two-second realtime wait it shows an ad, but
 * only when ads are not removed, the best stage reaches MinStageLvToShowAds and the play count is
 * a multiple of ShowAdsPerPlayCount. It also wraps the save data's ad-removal and coin-double
 * flags and saves whenever either one is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerNeedToWatchAds : MonoBehaviour
{
    private static PlayerNeedToWatchAds instance;
    public static PlayerNeedToWatchAds Instance { get { return instance; } }

    public int ShowAdsPerPlayCount = 2;
    public int MinStageLvToShowAds = 1;
    Coroutine showAdsCor;
    /// <summary>
    /// Realtime, so the delay still passes while Time.timeScale is 0; the one instance is reused by
    /// every run.
    /// </summary>
    WaitForSecondsRealtime waitForShowAds = new WaitForSecondsRealtime(2f);
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    public bool IsPlayerCleanAds
    {
        get 
        {
            return PlayerDataSaveManager.Instance.PlayerData.IsCleanAds;
        }
        set
        {
            PlayerDataSaveManager.Instance.PlayerData.IsCleanAds = value;
            PlayerDataSaveManager.Instance.Save(isNeedCheckNewPlayer: true);
        }
    }
    public bool IsPlayerCoinDouble
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble;
        }
        set
        {
            PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble = value;
            PlayerDataSaveManager.Instance.Save(isNeedCheckNewPlayer: true);
        }
    }

    /// <summary>
    /// Unlike the two flags above, setting the count does not save. A count of exactly 1 or 2 also
    /// logs the first or second play analytics event.
    /// </summary>
    public int PlayCount
    {
        get
        {
            return PlayerDataSaveManager.Instance.PlayerData.playCount;
        }
        set
        {
            PlayerDataSaveManager.Instance.PlayerData.playCount = value;
            if (value == 1)
            {
                AlsaVo.User.FirebaseLogEvent(AlsaVo.User.EVENT_TYPE.FIRST_PLAY_COMPLETE);
            }
            else if (value == 2)
            {
                AlsaVo.User.FirebaseLogEvent(AlsaVo.User.EVENT_TYPE.SECOND_PLAY_COMPLETE);
            }
        }
    }

    private void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(gameObject, (Component arg0) =>
        {
            PlayerNeedToWatchAdsPlease();
        }));
    }

    IEnumerator IeShowAdsAfterGameover()
    {
        // The count goes up before any check, so plays are counted even for players without ads.
        // With ShowAdsPerPlayCount 2, counts 2, 4 and 6 reach the ad.
        PlayCount++;
        if (IsPlayerCleanAds)
        {
            showAdsCor = null;
            yield break;
        }

        if (PlayerDataSaveManager.Instance.PlayerData.BestStageIndex < MinStageLvToShowAds)
        {
            showAdsCor = null;
            yield break;
        }

        if (PlayCount % ShowAdsPerPlayCount != 0)
        {
            showAdsCor = null;
            yield break;
        }
        // show video ads
        yield return waitForShowAds;
        AlsavoMopubManager.Instance.IsShow();
        showAdsCor = null;
    }

    void PlayerNeedToWatchAdsPlease()
    {
        // A newer game end stops a pending wait, so at most one ad request is in progress.
        if (showAdsCor != null)
        {
            StopCoroutine(showAdsCor);
        }
        showAdsCor = StartCoroutine(IeShowAdsAfterGameover());
    }
}
