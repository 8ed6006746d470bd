/*
 * Roulette slot that shows an item's name and images and marks selection with a highlight object.
 * InitSlot stores the index and item, writes the name when IsNeedShoInfoText is set, then
 * refreshes the images and clears the highlight. Select and UnSelect only switch that highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteSlot : MonoBehaviour
{
    [SerializeField] Text infoText;
    [SerializeField] ImageGroupInSlot imageGroup;
    [SerializeField] GameObject highlighObj;
    public bool IsNeedShoInfoText = true;

    public int index = 0;
    public DataItem dataItem;

    public virtual bool IsHighLighted
    {
        get
        {
            return highlighObj.activeInHierarchy;
        }

        set
        {
            highlighObj.SetActive(value);
        }
    }

    public virtual void InitSlot(int index, DataItem dataItem)
    {
        this.index = index;
        this.dataItem = dataItem;
        if (IsNeedShoInfoText)
        {
            infoText.text = dataItem.itemName;
        }

        UpdateUI();
    }

    protected virtual void UpdateUI()
    {
        imageGroup.UpdateUI(dataItem);

        IsHighLighted = false;
    }

    public void Select()
    {
        IsHighLighted = true;
    }

    public void UnSelect()
    {
        IsHighLighted = false;
    }
}
