/*
 * A singleton coin-doubling purchase button. Once data has loaded it hides itself if the doubling
 * is already owned, and a click starts the in-app purchase of its product id.
 */
using UnityEngine;
using System.Collections;

public class CoinDoubleBtn : MonoBehaviour
{
    private static CoinDoubleBtn instance;

    public static CoinDoubleBtn Instance { get { return CoinDoubleBtn.instance; } }

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        CoinDoubleBtn.instance = this;
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
        // Checked once after load; a later purchase does not hide the button from here.
        gameObject.SetActive(!PlayerDataSaveManager.Instance.PlayerData.IsCoinDouble);
    }

    public void OnClickBuyBtn()
    {
        IAPManager.Instance.BuyProductID("madtank_coin_double");
    }
}
