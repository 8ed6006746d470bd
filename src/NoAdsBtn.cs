/*
 * Singleton no-ads purchase button. A second instance destroys its own object in Awake. Start
 * hides the button once saved data has loaded and IsCleanAds is set, and clicks start an IAP
 * purchase.
 */
using System.Collections;
using UnityEngine;

public class NoAdsBtn : MonoBehaviour {
    private static NoAdsBtn instance;
    public static NoAdsBtn Instance => instance;

    private void Awake() {
        if(instance) {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    private IEnumerator Start() {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        gameObject.SetActive(!PlayerDataSaveManager.Instance.PlayerData.IsCleanAds);
    }

    public void OnClickBuyBtn() {
        IAPManager.Instance.BuyProductID("madtank_noads");
    }
}
