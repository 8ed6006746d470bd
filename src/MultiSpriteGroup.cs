/*
 * Forwards a frame index to each SpriteByIndex group whose object is active in the hierarchy; a
 * null array does nothing.
 */
using UnityEngine;

public class MultiSpriteGroup : MonoBehaviour
{
    [SerializeField] private SpriteByIndex[] controllingSpriteGroups;

    public void SetSpriteByFrame(int frame)
    {
        if(controllingSpriteGroups != null)
        {
            for (int i=0; i<controllingSpriteGroups.Length; i++)
            {
                if (controllingSpriteGroups[i].gameObject.activeInHierarchy)
                    controllingSpriteGroups[i].SetSpriteByFrame(frame);
            }
        }
    }
}
