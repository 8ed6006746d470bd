/*
 * Formats large doubles as short text with a unit suffix. The value is divided by 1000 for
 * English, or by 10000 for any other language, until it falls below that step. The number of
 * divisions picks the suffix, and the result is written with up to three decimals or as a whole
 * number. The language choice is read once from the user setting and cached.
 */
using UnityEngine;

public static class StringNumber
{
    private static readonly string[] numTailsEng = new string[]{"", "k", "m", "b", "t", "p", "e", "z",
            "a", "c", "d", "f", "g", "h", "i"};
    private static readonly string[] numTailsKor = new string[]{
        "", "만", "억", "조", "경", "해", "자", "양",
        "구", "간", "정"};

    private const string numberForm = "{0}{1}";

    private const string floatForm = ".###";
    private const string intForm = "N0";

    private static readonly int[] dividedByK = new int[] { 1000, 10000 };
    private static readonly float[] multiByKRevers = new float[] { 0.001f, 0.0001f };

    private static int index = -1;
    private static int Index
    {
        get
        {
            // Only English picks the thousand-based table; any other language value uses the
            // ten-thousand table.
            if (index == -1) index =
                    (AlsaVo.User.language.Equals(SystemLanguage.English.ToString())) ? 0 : 1;
            return index;
        }
    }

    public static float ToFloat(this double value, out int dividedCnt)
    {
        int dividedCount = 0;

        double newValue = value;

        // For example, 1,234,567 in English is multiplied by 0.001 twice, giving about 1.235 with
        // a count of 2, which picks the suffix m.
        while (newValue >= dividedByK[Index])
        {
            newValue *= multiByKRevers[Index];
            dividedCount++;
        }

        dividedCnt = dividedCount;

        return (float)newValue;
    }
    public static float ToFloat(double value)
    {
        double newValue = value;

        while (newValue >= dividedByK[Index])
        {
            newValue *= multiByKRevers[Index];
        }

        return (float)newValue;
    }
    public static int ToInt(double value)
    {
        return Mathf.RoundToInt(ToFloat(value));
    }

    public static string ToStringInt(double value, out float resultNum, bool needFloat = true)
    {
        int dividedCnt;

        resultNum = ToFloat(value, out dividedCnt);

        return StringNumberFormat(resultNum, dividedCnt, needFloat);
    }
    public static string ToStringInt(this double value, bool needFloat = true)
    {
        int dividedCnt;
        float resultNum;

        resultNum = ToFloat(value, out dividedCnt);

        return StringNumberFormat(resultNum, dividedCnt, needFloat);
    }

    private const string intNumForm = "{0}{1}";
    private const string floatNumForm = "{0}<size=20>{1}</size>{2}";

    public static string StringNumberFormat(float number, int dividedCount, bool needFloat = true)
    {
        string[] numTails = (Index == 0) ? numTailsEng : numTailsKor;
        // Counts past the end of the suffix table are capped at its last entry.
        dividedCount = Mathf.Min(dividedCount, numTails.Length - 1);

        // Rounded to the three shown decimals first, so a fraction of .9995 or more carries into the
        // whole part instead of showing as "1" after it.
        number = needFloat ? Mathf.Round(number * 1000f) / 1000f : number;
        int iNum = Mathf.FloorToInt(number);
        float fNum = number - iNum;

        if (needFloat)
        {
            // The fraction is written through .###, which drops the leading zero, inside a smaller
            // size tag. For example, 1.5 with a count of 1 gives 1, then .5 at size 20, then k.
            return string.Format(floatNumForm, iNum.ToString(), fNum.ToString(floatForm), numTails[dividedCount]);
        }
        else
        {
            return string.Format(numberForm, iNum.ToString(), numTails[dividedCount]);
        }
    }
}
