/*
 * Picks a sprite for the SpriteRenderer from one of several sprite lists, using currentFrameRate
 * as a 0–1 position within the chosen list.
 */
using UnityEngine;

public class SpriteImporter : MonoBehaviour {
    [SerializeField]
    private SpritesData[] spritesDatas;
    [SerializeField]
    private SpriteRenderer sr;
    private int CurrentIndex => Mathf.Clamp(currentIndex, 0, spritesDatas.Length - 1);
    [Range(0f, 1f)]
    public float currentFrameRate;
    private int currentFrame => Mathf.FloorToInt(spritesDatas[currentIndex].sprites.Length * currentFrameRate);
    public int currentIndex;

    void OnValidate()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
    }

    public void SetCurrentIndex(int index)
    {
        currentIndex = Mathf.Clamp(index, 0, spritesDatas.Length - 1);
    }

    public void GetCurrentSprite()
    {
        // With 10 sprites, rate 0.5 gives frame 5 and index 4. Rate 0 clamps to index 0, and rate
        // 1 gives index 9.
        int useIndex = Mathf.Clamp(currentFrame - 1, 0 ,spritesDatas[currentIndex].sprites.Length - 1);
        sr.sprite = spritesDatas[currentIndex].sprites[useIndex];
    }


    public void DoAnimation()
    {

    }
}

[System.Serializable]
public class SpritesData
{
    public int index;
    public Sprite[] sprites;
}
