/*
 * Stores per-stage balance values in a ScriptableObject list that is filled row by row from parsed
 * text. Each Stage turns ten string fields into numbers. Both classes override GetHashCode so that
 * DataEditor can fold the whole table into one integer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Objects
[System.Serializable, CreateAssetMenu(menuName = "Data/StageDatas")]
public class DataStage : ScriptableObject
{
    public List<Stage> stage_datas;


    public override int GetHashCode()
    {
        // XOR makes the result independent of stage order; a null list yields the seed alone.
        int hashcode = 23843235;
        if (stage_datas != null)
        {
            for (int i = 0; i < stage_datas.Count; i++)
            {
                hashcode ^= stage_datas[i].GetHashCode();
            }
        }
        return hashcode;
    }

    public Stage GetStageData(int index)
    {
        // The index is a zero-based position in the list, not Stage.index; an out-of-range value
        // throws ArgumentOutOfRangeException.
        return stage_datas[index];
    }

    public void SetStageData(string[] data)
    {
        // Appends without replacing, so ClearAllDatas must run first when the whole table is
        // reloaded.
        stage_datas.Add(new Stage(data));
    }

    public void ClearAllDatas()
    {
        stage_datas.Clear();
    }

    public int GetStageCount { get { return stage_datas.Count; } }
}

[System.Serializable]
public class Stage
{
    public int index;
    public double base_hp;
    public double base_power;
    public double base_rewardCoin;
    public double base_rewardScore;

    public int boss_Index;
    public double boss_Hp;
    public double boss_Dmg;
    public double boss_RewardScore;
    public double boss_RewardCoin;

    public override int GetHashCode()
    {
        // All ten fields are XORed into the seed.
        int hashcode = 23843235;
        hashcode ^= index;
        hashcode ^= base_hp.GetHashCode();
        hashcode ^= base_power.GetHashCode();
        hashcode ^= base_rewardCoin.GetHashCode();
        hashcode ^= base_rewardScore.GetHashCode();

        hashcode ^= boss_Index;
        hashcode ^= boss_Hp.GetHashCode();
        hashcode ^= boss_Dmg.GetHashCode();
        hashcode ^= boss_RewardScore.GetHashCode();
        hashcode ^= boss_RewardCoin.GetHashCode();

        return hashcode;
    }

    /// <summary>
    /// Expects at least ten entries in column order; fewer throws IndexOutOfRangeException.
    /// </summary>
    public Stage(string[] words)
    {
        // The || chain stops at the first field that fails to parse, so that field and every later
        // one stay 0 and only an error is logged. Numbers are parsed with the current culture.
        if (!int.TryParse(words[0], out index) || !double.TryParse(words[1], out base_hp) ||
            !double.TryParse(words[2], out base_power) || !double.TryParse(words[3], out base_rewardCoin) ||
            !double.TryParse(words[4], out base_rewardScore) || !int.TryParse(words[5], out boss_Index) ||
            !double.TryParse(words[6], out boss_Hp) || !double.TryParse(words[7], out boss_Dmg) ||
            !double.TryParse(words[8], out boss_RewardScore) || !double.TryParse(words[9], out boss_RewardCoin))
        {
            Debug.LogError("Parsing Error");
        }
    }
}
#endregion
