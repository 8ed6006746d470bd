// Ad stand-in for the MoPub wrapper (MopubController, MopubCallback): a video is always there; a shown
// video ends on a later frame and calls the reward; interstitials are only counted.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// What to do when a rewarded video ends: the game passes its reward action.
/// </summary>
public class MopubCallback
{
    private readonly UnityAction reward;

    public MopubCallback(UnityAction reward)
    {
        this.reward = reward;
    }

    internal void Reward()
    {
        if (reward != null)
        {
            reward.Invoke();
        }
    }
}

public class MopubController
{
    private static MopubController instance;

    /// <summary>
    /// Rewarded videos shown so far (counted when shown).
    /// </summary>
    public static int VideosShown = 0;

    /// <summary>
    /// Interstitials shown so far.
    /// </summary>
    public static int InterstitialsShown = 0;

    public static MopubController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MopubController();
            }
            return instance;
        }
    }

    private MopubController()
    {
    }

    public bool hasVideo()
    {
        return true;
    }

    /// <summary>
    /// The video "ends" on a later frame, and then the callback's reward runs.
    /// </summary>
    public void showVideo(MopubCallback callback)
    {
        VideosShown++;
        MopubStandInRunner.Later(callback);
    }

    public void showInterstitial()
    {
        InterstitialsShown++;
    }
}

/// <summary>
/// Hidden helper that ends shown videos on a later frame.
/// </summary>
internal class MopubStandInRunner : MonoBehaviour
{
    private static MopubStandInRunner runner;

    internal static void Later(MopubCallback callback)
    {
        if (runner == null)
        {
            var go = new GameObject("[MoPub stand-in]");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<MopubStandInRunner>();
        }
        runner.StartCoroutine(EndVideo(callback));
    }

    private static IEnumerator EndVideo(MopubCallback callback)
    {
        yield return null;
        if (callback != null)
        {
            callback.Reward();
        }
    }
}
