/*
 * Fills a cash-shop buy button with the item title, its prices and a click handler that runs the
 * given action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CashItemBuyBtn : MonoBehaviour
{
    public Button button;
    public Text titleText;
    public Text firstPriceText;
    public Text realPriceText;

    private const string firstPriceFormat = "$ {0}";
    private const string realPriceFormat = "<color=green>$</color> {0}";

    private UnityAction onclickFunction;
    
    public void InitBuyBtn(DataCash data, Color initColor, UnityAction onclick)
    {
        titleText.text = data.itemName;
        titleText.color = initColor;

        if(data.sellingItems.Length < 2)
        {
            firstPriceText.gameObject.SetActive(false);
        }
        else
        {
            // With two or more selling items, a first price of 1.5 times the total is shown,
            // truncated to an int. For example, a total of 10 gives 15.
            int firstPrice = (int)(data.totalPrice * 1.5f);
            firstPriceText.text = string.Format(firstPriceFormat, firstPrice.ToString("N0"));
        }

        realPriceText.text = string.Format(realPriceFormat, data.totalPrice.ToString("N0"));

        onclickFunction = onclick;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            onclickFunction();
        });
    }
}
