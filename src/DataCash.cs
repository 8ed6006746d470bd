/*
 * Data asset extending a weapon item with the items it sells and its pricing values.
 */
using System;
using UnityEngine;

[Serializable, CreateAssetMenu(menuName = "Data/CashItem")]
public class DataCash : DataWeaponItem
{
    [Space(20)][Header("------CashItem Set-------")]
    public DataWeaponItem[] sellingItems;
    public int totalPrice = 1000;
    public int levelUpCount = 5;
}
