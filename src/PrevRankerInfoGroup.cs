/*
 * Fills three ranker slots with "TopN name" labels from the given names. Slots past the array's
 * length hide both their label and their tank image, and names after the third are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrevRankerInfoGroup : MonoBehaviour
{
    [SerializeField] Text[] prevRankerNameTexts;
    [SerializeField] Image[] tankImgs;
    const string rankNameForm = "Top{0} {1}";

    public void Init(string[] names)
    {
        for (int i = 0; i < 3; i++)
        {
            if (names.Length > i)
            {
                prevRankerNameTexts[i].text = string.Format(rankNameForm, i + 1, names[i]);
            }
            else
            {
                prevRankerNameTexts[i].gameObject.SetActive(false);
                tankImgs[i].gameObject.SetActive(false);
            }
        }
    }
}
