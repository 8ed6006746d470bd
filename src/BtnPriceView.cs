/*
 * Shows a price on a button label, either as a number formatted by StringNumber or as a string
 * used unchanged.
 */
using UnityEngine;
using UnityEngine.UI;


public class BtnPriceView : MonoBehaviour
{
    [SerializeField] Text priceText;

    public void UpdatePriceView(double price)
    {
        priceText.text = StringNumber.ToStringInt(price, true);
    }

    public void UpdatePriceView(string price)
    {
        priceText.text = price;
    }
}
