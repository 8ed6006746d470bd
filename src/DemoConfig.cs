/*
 * Editor-creatable static data asset holding an id, a level and a list of monsters. Each monster
 * carries per-level hit point and damage values, serialized so Unity can edit them.
 */
using UnityEngine;
using System.Collections.Generic;
using AlsaVo;

[System.Serializable]
[CreateAssetMenu(fileName = "Config", menuName = "AlsaVo/StaticData/Create Config")]
public class DemoConfig : StaticDataBase
{
    public int id;
    public int level;

    public DemoMonster[] monsters;
}

[System.Serializable]
public class DemoMonster
{
    public string name;
    public float[] hpByLevel;
    public List<int> damageByLevel;
}
