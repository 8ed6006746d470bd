/*
 * Popup offering a fixed 10 diamonds for watching a rewarded video. A click is accepted once: it
 * plays the outro animation, then shows the video. The video's completion callback grants the
 * diamonds along with an alert and a sound. The countdown text is clamped between 0 and
 * startSecond, and the popup quits when it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RandomAdsReward : MonoBehaviour
{
    [SerializeField] Text secondText;
    [SerializeField] Text btnText;
    [SerializeField] Animator anim;
    int startSecond = 10;

    bool isAlreadyClicked = false;
    bool isAlreadyQuit = false;
    int currentSecond;

    const int showAdsSpent = 10;
    int hash;

    int CurrentSecond
    {
        get { return currentSecond; }
        set
        {
            currentSecond = Mathf.Clamp(value, 0, startSecond);
            secondText.text = string.Format(ConstValue.BtnGoneInSecMsg, currentSecond);
        }
    }

    private void Awake()
    {
        // Recorded here and compared on click; a mismatch bans with the RandomAdsReward type and
        // grants nothing.
        hash = showAdsSpent.GetHashCode();
    }

    void Init()
    {
        CurrentSecond = startSecond;
        btnText.text = string.Format(AlsaVo.Language.Instance.Get("ConstValue", "watchAdsGetDia0"), showAdsSpent);
    }
    void SpendSecond()
    {
        CurrentSecond--;
        if (CurrentSecond == 0)
        {
            OnClickQuit();
        }
    }
    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void OnClickWatchAds()
    {
        if (isAlreadyClicked) return;
        if (showAdsSpent.GetHashCode() != hash)
        {
            BanCheck.Instance.Ban((int)BanType.RandomAdsReward, isSave: true);
            return;
        }

        isAlreadyClicked = true;
        OnClickQuit();
        AlsavoMopubManager.Instance.RvShow(() =>
        {
            // The alert icon is the first treasure item whose value is not above the reward
            // amount.
            DataItem diaItem = PlayerDataSaveManager.Instance.treasureItems.Find(obj => { return obj.addGoodValue <= showAdsSpent; });
            AlertManager.Instance.RewardAlert(string.Format(ConstValue.RewardDiaGivenMsg, showAdsSpent), diaItem);
            TankManager.Instance.AddDia(showAdsSpent, true, false);
            AudioManager.Instance.PlaySfxByIndex((int)SfxClipName.REWARD);
        });
    }
    
	public void OnClickQuit()
    {
        // Prevents the outro from replaying when both the countdown and the click call this.
        if (isAlreadyQuit) return;
        isAlreadyQuit = true;
        anim.Play("RewardAdsDiaOutro");
    }


}
