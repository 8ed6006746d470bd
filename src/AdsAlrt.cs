/*
 * Alert with a watch-ads button: pressing it closes the alert, shows a rewarded video, and runs
 * the callback from the video's completion handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AdsAlrt : BaseAlert
{
    [SerializeField]
    private Button watchAdsBtn;

    public virtual void InitAlert(string message, UnityAction callback)
    {
        alertText.text = message;
        // Listeners are cleared first so that reusing the alert does not stack callbacks from
        // earlier calls.
        watchAdsBtn.onClick.RemoveAllListeners();
        watchAdsBtn.onClick.AddListener(() =>
        {  
            CloseAlert();
            AlsavoMopubManager.Instance.RvShow(
                ()=> {
                    callback();
                });
        });

        
    }
}
