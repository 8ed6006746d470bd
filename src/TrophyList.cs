/*
 * Fills one trophy row with a title, a sprite and an obtained count. Each setter returns the row
 * so calls chain, and Init uses that to fill all three in one expression.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyList : MonoBehaviour
{
    [SerializeField] Text rankText;
    [SerializeField] Image trophyImg;
    [SerializeField] Text amountText;

    public TrophyList SetRankText(string rankStr)
    {
        rankText.text = rankStr;
        return this;
    }

    public TrophyList SetTrophyImg(Sprite sprite)
    {
        trophyImg.sprite = sprite;
        return this;
    }
    
    public TrophyList SetAmountText(string amountStr)
    {
        amountText.text = amountStr;
        return this;
    }

    public TrophyList Init(DataTrophy dataTrophy, ObtainTrophy obtainTrophy)
    {
        // The title and sprite come from the trophy definition and the count from the player's
        // obtained record. Both arguments are dereferenced, so neither may be null.
        return SetRankText(dataTrophy.TitleStr).SetTrophyImg(dataTrophy.trophySprite).SetAmountText(obtainTrophy.obtainCount.ToString());
    }


}
