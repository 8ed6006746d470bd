/*
 * One result row showing a weapon's rank icon and image group, its damage share as a percentage,
 * and an optional best marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunDamageList : MonoBehaviour
{
    [SerializeField] private Image imageRankIcon;
    [SerializeField] private ImageGroupInSlot imageGroup;
    [SerializeField] private Text dmgRateText;
    [SerializeField] private GameObject bestMarkObj;
    public void UpdateUI(DataItem itemData, float dmgRate, bool IsBest = false)
    {
        imageRankIcon.sprite = ColorSetting.GetRankSprite(itemData.grade);
        imageGroup.UpdateUI(itemData);
        // P1 gives one decimal place with the culture's percent sign, so 0.256 shows as 25.6
        // percent.
        dmgRateText.text = dmgRate.ToString("P1");
        SetActiveBestMark(IsBest);
    }
    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetActiveBestMark(bool IsBestMarkOn)
    {
        bestMarkObj.SetActive(IsBestMarkOn);
    }
}
