/*
 * Holds fixed UI colors for shop, lottery and quest states, and loads rank sprites on demand.
 */
using UnityEngine;

public static class ColorSetting
{
    public static Color weaponBackgroundColor= new Color32(185, 154, 94, 255);

    private static Sprite[] spriteRankArray = null;

    public static Sprite GetRankSprite(int gradeIndex)
    {
        if(spriteRankArray == null)
        {
            // Loaded from Resources on the first request and cached for the rest of the run.
            // gradeIndex must lie within the loaded array.
            spriteRankArray = Resources.LoadAll<Sprite>("rankpack");
        }

        return spriteRankArray[gradeIndex];
    }

    public static Color GetColorByPrice(double price)
    {
        return Color.white;
    }

    /// <summary>
    /// Takes channels in the 0-255 range and scales them to Unity's 0-1 range. For example, 255
    /// gives 1 and 82 gives about 0.32.
    /// </summary>
    private static Color GetColorByRGB(float r, float g, float b)
    {
        return new Color(r / 255f, g / 255f, b / 255f);
    }

    public static Color GetBuyAbleColor(bool isAbleToBuy)
    {
        if (!isAbleToBuy) return GetColorByRGB(82, 82, 82);
        return GetColorByRGB(241, 220, 62);
    }

    public static Color GetBuyAbleTextColor(bool isAbleToBuy)
    {
        if (!isAbleToBuy) return Color.red;
        return Color.white;
    }

    public static Color GetFreeGoodsColor(bool isAbleToGet)
    {
        if (!isAbleToGet) return Color.gray;
        return GetColorByRGB(255, 135, 0);
    }

    public static Color GetLotteryItemColor()
    {
        return GetColorByRGB(255, 255, 56);
    }


    public static Color GetQuestRewardColor(bool isAbleToGet)
    {
        if (!isAbleToGet) return GetColorByRGB(58, 58, 58);
        return GetColorByRGB(119, 37, 255);
    }

    public static Color GetQuestFreeReward(bool isAbleToGet)
    {
        if (!isAbleToGet) return GetColorByRGB(58, 58, 58);
        return GetColorByRGB(255, 221, 0);
    }
}
