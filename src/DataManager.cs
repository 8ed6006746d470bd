/*
 * Loads the tab-separated stage table once at startup and serves rows by index: Awake reads
 * stagedata from the asset bundle manager when one exists, else from Resources, and builds one
 * StageData per line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{
    private static DataManager instance;
    public static DataManager Instance
    {
        get
        {
            return instance;
        }
    }

    private List<StageData> stage_datas;
    
    public StageData GetStageData(int index)
    {
        return stage_datas[index];
    }

    public int GetStageCount()
    {
        return stage_datas.Count;
    }

    public void ValidCheck()
    {
        for (int i = 0; i < stage_datas.Count; i++)
        {
            stage_datas[i].ValidCheck();
        }
    }

    void Awake()
    {
        // A second instance destroys only this component, leaving the first as the shared
        // Instance.
        if (instance)
        {
            Destroy(this);
            return;
        }

        instance = this;

        stage_datas = new List<StageData>();

        TextAsset t_txt;

        if(AssetBundleManager.Instance)
        {
            t_txt = AssetBundleManager.Instance.GetResourceByName<TextAsset>("stagedata.txt", "text");
        }
        else
        {
            t_txt = Resources.Load<TextAsset>("text/stagedata");
        }

        // Every line becomes a row, so an empty trailing line still yields a StageData whose parse
        // fails.
        string[] t_line = t_txt.text.Split('\n');

        for (int i = 0; i < t_line.Length; i++)
        {
            stage_datas.Add(new StageData(t_line[i].Split('\t')));
        }
    }
}
