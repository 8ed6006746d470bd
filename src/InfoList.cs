/*
 * Base for a titled value row. The title and icon are set once through Iint, while UpdateValue
 * rewrites the value text from GetValueString, which subclasses override; the base returns "0".
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoList : MonoBehaviour
{
    [SerializeField] protected Text titleText;
    [SerializeField] protected Text valueText;
    [SerializeField] protected Image titleIcon;
    [SerializeField] private bool IsNeedRest;
    /// <summary>
    /// Editor hook: ticking IsNeedRest rebinds the three fields from a fixed child layout, where
    /// the first child holds the title and value texts and the second child holds the icon. It then
    /// clears the flag, so it runs once per tick.
    /// </summary>
    protected void OnValidate()
    {
        if (IsNeedRest)
        {
            titleText = transform.GetChild(0).GetChild(0).GetComponent<Text>();
            valueText = transform.GetChild(0).GetChild(1).GetComponent<Text>();
            titleIcon = transform.GetChild(1).GetComponent<Image>();
            IsNeedRest = false;
        }
    }

    public void Iint(string title, string value, Sprite titleIcon)
    {
        titleText.text = title;
        valueText.text = value;
        this.titleIcon.sprite = titleIcon;
    }

    public virtual void UpdateValue(PlayerSaveData playerData = null)
    {
        valueText.text = GetValueString(playerData);
    }
    protected virtual string GetValueString(PlayerSaveData playerData = null)
    {
        return 0.ToString();
    }
}
