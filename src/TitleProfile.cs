/*
 * Puts a rank sprite and a nickname on its UI and skips whichever of the image or name panel is
 * not assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleProfile : MonoBehaviour
{
    [SerializeField] private Image rankImg;
    [SerializeField] private NickNamePanel nickNamePanel;

    public void UpdateUI(Sprite rankSprite, string nickName)
    {
        if (rankImg != null)
            rankImg.sprite = rankSprite;

        if (nickNamePanel != null)
            nickNamePanel.SetName(nickName);
    }
}
