/*
 * Collects per-weapon damage at game over and shows each weapon's share of the total in a pooled
 * row list. The in-game start event resets the total, reads how many equipped slots will report,
 * hides all rows and empties the collected data. PushGunDmgList must then be called once per slot;
 * the list is sorted and drawn only when the number of reports reaches that slot count. The first
 * row drawn holds the highest damage and gets the best mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GunDamageCalculator : MonoBehaviour
{
    private static GunDamageCalculator instance;

    [SerializeField] private GunDamageList prefab;
    [SerializeField] private RectTransform rootObj;
    [SerializeField] private List<GunDamageList> gunDmgLists;

    private int allEquipedCount;
    private List<GunDmgData> gunDmgDatas;
    private double totalDamage;
    public static GunDamageCalculator Instance => instance;

    [SerializeField] private int poolCount = 25;

    private void Awake()
    {
        // A second instance destroys its own GameObject at once, leaving the first as the shared
        // Instance.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
    }
    private void Start()
    {
        InitList();

        // Each game start clears totals and reads how many slots will report damage.
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (t) =>
        {
            TotalDamage = 0;
            allEquipedCount = TankManager.Instance.GetEquipedAllSlotCount();
            SetActiveFalseAllGunDmgList();

            if (gunDmgDatas == null)
                gunDmgDatas = new List<GunDmgData>();
            else
                gunDmgDatas.Clear();
        }));

    }

    private void InitList()
    {
        // Builds poolCount hidden rows under rootObj, added after any rows already assigned in the
        // inspector.
        for (int i = 0; i < poolCount; i++)
        {
            GunDamageList gunDmgList = Instantiate(prefab, rootObj.transform);
            gunDmgLists.Add(gunDmgList);
            gunDmgList.SetActive(false);
        }
    }

    public void PushGunDmgList(DataItem itemData, double damage)
    {
        // Needs the list created by the start event, so this must not run before a game has
        // started.
        gunDmgDatas.Add(new GunDmgData(itemData, damage));
        TotalDamage += damage;

        // Uses ==, so reports beyond the slot count do not redraw.
        if (allEquipedCount == gunDmgDatas.Count)
        {
            GameOverUIManager.Instance.UpdateTotalDamageUI(TotalDamage);
            gunDmgDatas.Sort(Compare);

            // Each row is budgeted 220 pixels. With 5 rows (1100) on a 1080-wide screen, the pivot
            // moves to the corner so the list lays out from its edge; on a wider screen it stays
            // centered.
            if (Screen.width <= gunDmgDatas.Count * 220)
            {
                rootObj.pivot = Vector2.zero;
            }
            else
            {
                rootObj.pivot = Vector2.one * 0.5f;
            }

            for (int i = 0; i < gunDmgDatas.Count; i++)
            {
                GunDmgData data = gunDmgDatas[i];
                PushBtnToRoot(i, data.dataItem, data.damage, i == 0);
            }
        }
        GC.Collect();
    }

    /// <summary>
    /// Reverses GunDmgData.Compare so that sorting puts the largest damage first.
    /// </summary>
    private int Compare(GunDmgData x, GunDmgData y)
    {
        return y.Compare(x);
    }

    private double TotalDamage
    {
        get => totalDamage;
        set
        {
            // Clamps positive infinity from repeated additions back to double.MaxValue.
            totalDamage = Math.Min(value, double.MaxValue);
        }
    }

    private void PushBtnToRoot(int index, DataItem itemData, double damage, bool IsBest)
    {
        // The index comes from the sorted position and picks a pooled row directly, so there must
        // be at least as many rows as reports.
        GunDamageList gunDmgList = gunDmgLists[index];
        gunDmgList.SetActive(true);
        // Share of the total; for example, 300 of 1200 gives 0.25.
        gunDmgList.UpdateUI(itemData, (float)(damage / TotalDamage), IsBest);
    }

    private void SetActiveFalseAllGunDmgList()
    {
        for (int i = 0; i < gunDmgLists.Count; i++)
        {
            gunDmgLists[i].SetActive(false);
        }
    }

}

public class GunDmgData
{
    public DataItem dataItem;
    public double damage;

    public GunDmgData(DataItem dataItem, double damage)
    {
        this.dataItem = dataItem;
        this.damage = damage;
    }

    /// <summary>
    /// Orders by damage ascending: the result is negative when this entry deals less than target.
    /// </summary>
    public int Compare(GunDmgData target)
    {
        return damage.CompareTo(target.damage);
    }
}
