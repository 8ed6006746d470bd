/*
 * Shows one sprite from a chosen group on a SpriteRenderer: SetIndex picks the group and
 * SetSpriteByFrame picks the frame within it, so a group change appears only after the next frame
 * call.
 */
using System;
using UnityEngine;

public class SpriteByIndex : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer controlSr;

    public int currentIndex;

    [SerializeField]
    private SpriteGroup[] spriteGroups;

    public bool isNeedSetSpriteWhenInit;
    public int initFrame;


    [Space(20)]
    public bool isNeedSetAuto;

    private void Awake()
    {
        if (controlSr == null)
        {
            controlSr = GetComponent<SpriteRenderer>();
            if (controlSr == null)
            {
                controlSr = GetComponentInChildren<SpriteRenderer>();
            }
        }
    }

    private void OnValidate()
    {
        if (isNeedSetAuto)
        {
            if (controlSr == null)
            {
                controlSr = GetComponent<SpriteRenderer>();
                if (controlSr == null)
                {
                    controlSr = GetComponentInChildren<SpriteRenderer>();
                }
            }

            // Replaces any existing groups with three empty ones numbered 0 to 2, then clears the
            // flag so this runs once per tick of the box.
            spriteGroups = new SpriteGroup[3];
            for (int i = 0; i < spriteGroups.Length; i++)
            {
                spriteGroups[i] = new SpriteGroup();
                spriteGroups[i].index = i;
            }

            isNeedSetAuto = false;
        }
    }

    public void SetIndex(int index)
    {
        currentIndex = index;
    }

    public void SetSpriteByFrame(int frame)
    {
        controlSr.sprite = GetSpriteByFrame(currentIndex,frame);
    }
    public void SetSpriteWithInitFrame()
    {
        SetSpriteByFrame(initFrame);
    }

    public Sprite GetSpriteByFrame(int index, int frame)
    {
        // Returns null when the group or frame is out of range, for example index 3 with three
        // groups; lookup uses the array position, not the group's own index field.
        if (spriteGroups == null || spriteGroups.Length <= index || spriteGroups[index].sprites.Length <= frame)
            return null;
        return spriteGroups[index].sprites[frame];
    }

}

[Serializable]
public class SpriteGroup
{
    public int index;
    public Sprite[] sprites;
}
