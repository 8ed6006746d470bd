/*
 * Sets the buy button's title from the localized "buy" entry of the popup table when the object
 * wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaBtnPriceView : BtnPriceView
{
    [SerializeField] private Text buyTitleText;

    void Awake()
    {
        buyTitleText.text = AlsaVo.Language.Instance.Get("popup", "buy");
    }
}
