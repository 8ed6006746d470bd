/*
 * Roulette slot whose highlight always reads false and ignores writes, with helpers to reorder it
 * among its siblings.
 */
using UnityEngine;

public class RouletteRewardSlot : RouletteSlot
{
	public override bool IsHighLighted
	{
        get { return false; }
        set { }
	}

    public virtual void InitSlot(bool IsEmpty, DataItem dataItem = null)
    {
        if (dataItem != null)
        {
            this.dataItem = dataItem;
        }
    }

	public void UpdateRewardSlot(DataItem dataItem)
    {
        // 0 doesn't convert to bool, so this call resolves to RouletteSlot.InitSlot(int,
        // DataItem), setting index 0 and refreshing the text and images.
        InitSlot(0, dataItem);
    }

    public void SetSiblingIndex(int index)
    {
        this.transform.SetSiblingIndex(index);
    }

    public void SetLastSibling()
    {
        this.transform.SetAsLastSibling();
    }

    public int GetSibilingIndex()
    {
        return this.transform.GetSiblingIndex();
    }
}
