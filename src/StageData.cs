/*
 * One row of the stage table: ten tab-separated integer columns parsed in field order, plus a
 * range check on the four combat values.
 */
using UnityEngine;

[System.Serializable]
public class StageData
{
    public int index;
    public int base_hp;
    public int base_power;

    public int base_rewardCoin;
    public int base_rewardScore;

    public int boss_Index;
    public int boss_Hp;
    public int boss_Dmg;

    public int boss_RewardScore;
    public int boss_RewardCoin;

    public StageData(string[] words)
    {
        // The && chain stops at the first bad column; that field and all later ones stay 0, and an
        // empty line fails on the first column.
        bool isValid = int.TryParse(words[0], out index)
            && int.TryParse(words[1], out base_hp)
            && int.TryParse(words[2], out base_power)
            && int.TryParse(words[3], out base_rewardCoin)
            && int.TryParse(words[4], out base_rewardScore)
            && int.TryParse(words[5], out boss_Index)
            && int.TryParse(words[6], out boss_Hp)
            && int.TryParse(words[7], out boss_Dmg)
            && int.TryParse(words[8], out boss_RewardScore)
            && int.TryParse(words[9], out boss_RewardCoin);

        if(!isValid)           
            Debug.LogError("Parsing Error");
    }

    public void ValidCheck()
    {
        // A row that failed to parse has zeros here, so it also fails this check.
        if(base_hp < 10 || base_power< 10 || boss_Hp < 1000 || boss_Dmg< 100)
        {
            AlsaVo.CommonError.Instance.Show("INVALID DATA", "Memory modulation has been detacted.");
        }
    }
}
