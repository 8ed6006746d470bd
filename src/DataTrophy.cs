/*
 * Trophy definition asset with a localized title and dia reward text, plus a serializable pair
 * that records how many times a trophy index was obtained.
 */
using UnityEngine;
using UnityEngine.UI;
using AlsaVo;

[System.Serializable]
[CreateAssetMenu(menuName = "Data/Trophy")]
public class DataTrophy : ScriptableObject {

    private const string rewardDiaForm = "{0}\t{1} {2}";
    private const string trophyTag = "trophy";

    public string TitleStr {
        get { return Language.Instance.Get(trophyTag, titleKey); }
    }

    /// <summary>
    /// Joins the title, a tab, the localized dia word, a space and the amount; with rewardDia 50
    /// the text ends in the dia word followed by 50.
    /// </summary>
    public string RewardDiaStr
    {
        get
        {
            return string.Format(rewardDiaForm, TitleStr, Language.Instance.Get("itemType", "dia"), rewardDia);
        }
    }

    public int index;

    public string titleKey = string.Empty;
    public Sprite trophySprite;
    public Sprite medalSprite;
    public int rewardDia;

}

[System.Serializable]
public class ObtainTrophy {
    public int trophyIndex;
    public int obtainCount;

    public ObtainTrophy(int trophyIndex, int obtainCount) {
        this.trophyIndex = trophyIndex;
        this.obtainCount = obtainCount;
    }
}
