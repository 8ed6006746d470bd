/*
 * Holds the static game-data tables as serialized arrays and checks at runtime that they still
 * match a digest stored in Resources. ValidCheck computes a fresh HMAC-SHA256 digest over the
 * tables with CreateHash and reads the stored digest with ReadHashFile. On any mismatch, empty
 * value or exception it logs through Kinesis and shows an error through CommonError.
 * CreateHashFile writes the same digest to a file so a stored copy can be regenerated after the
 * data changes.
 */
using System;
using System.IO;
using UnityEngine;
using AlsaVo;
using System.Text;
using System.Security.Cryptography;

#region Objects

public class DataEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the last instance to wake; null before any Awake has run.
    /// </summary>
    static DataEditor instance;
    public static DataEditor Instance
    {
        get { return instance; }
    }

    public DataTankAsItem[] dataTankAsItems;
    public DataWeaponItem[] dataDrones;
    public DataWeaponItem[] dataMainWeapons;
    public DataWeaponItem[] dataSubWeapons;
    public DataWeaponItem[] dataHiddenSlot;
    public DataItem[] dataAds;
    public DataItem[] dataCash;

    public DataItem[] dataCoinInLottery;
    public DataItem[] dataCoinForRank;

    public DataItem[] dataCoinInShop;
    public DataItem[] dataCoinInRoulette;
    public DataPromotionTicket[] dataPromotionTickets;
    public DataRankBattleTicket[] rankBattleTickets;
    public DataStage dataStage;
    public DataStage rankBattleStage;
    public DataIngameItem[] dataIngameItems;
    public DataTrophy[] dataTrophies;

    #region Static Data Editor Functions
    [NonSerialized] public Vector2 scroll = new Vector2();
    [NonSerialized] public string csv;

    /// <summary>
    /// Seventeen section tags, matched by position to the seventeen counters in typeCount.
    /// </summary>
    readonly string[] typeString =
    {"#tank", "#drone", "#mainWeapon", "#subWeapon", "#hiddenSlot",
     "#ads", "#cash", "#coinInLottery", "#coinForRank", "#coinInShop",
     "#coinInRoulette", "#stage", "#promotionTicket", "#ingameItem",
     "rankBattleTicket", "rankBattle", "trophy"};
    /// <summary>
    /// -1 means no section is chosen; Index throws IndexOutOfRangeException until typeIndex is set
    /// to a value from 0 to 16.
    /// </summary>
    int typeIndex = -1;
    readonly int[] typeCount = new int[17];
    int Index { get { return typeCount[typeIndex]; } }
    #endregion

    private void Awake()
    {
        instance = this;
    }

    public void ValidCheck()
    {
        try
        {
            string newHash = CreateHash();
            string hashFile = ReadHashFile();
            // A null from CreateHash or ReadHashFile means that step already failed and logged, so
            // it is treated as a mismatch too.
            if (string.IsNullOrEmpty(newHash) || string.IsNullOrEmpty(hashFile) || newHash != hashFile)
            {                
                Kinesis.PutLog(new Kinesis.LogBase(11516839, "DataEditor.ValidCheck", $"a:{newHash}\n,b:{hashFile}", Kinesis.LogType.error));        
                CommonError.Instance.Show("INVALID DATA", "Memory modulation has been detacted.");
            }
        }
        catch (Exception e)
        {
            Kinesis.PutLog(new Kinesis.LogBase(11516838, "DataEditor.ValidCheck2", $"{e}", Kinesis.LogType.error));
            CommonError.Instance.Show("INVALID DATA", "Memory modulation has been detacted..");
        }        
    }

    #region Hash
    private void CreateHashFile()
    {
        string newHash = CreateHash();
        // Writes to StaticDataHashPath, while ReadHashFile loads from StaticDataResourceHashPath
        // through Resources.
        File.WriteAllText(FileIOManager.StaticDataHashPath, newHash);
    }        

    private string ReadHashFile()
    {
        try
        {
            // If no TextAsset exists at the path, Load returns null and reading .text throws; the
            // catch turns that into a logged null.
            return Resources.Load<TextAsset>(FileIOManager.StaticDataResourceHashPath).text;
        }
        catch (Exception e)
        {
            Kinesis.PutLog(new Kinesis.LogBase(11516841, "ReadHashFile", $"{e}", Kinesis.LogType.error));
            return null;
        }
    }

    private string CreateHash()
    {

        try
        {
            // One HMAC instance keyed with Project.ProjectSecretCodeByte is reused for all sixteen
            // table digests.
            using (var hmac = new HMACSHA256(Project.ProjectSecretCodeByte))
            {
                var hashbuilder = new StringBuilder(300);
                // Tables are appended in a fixed order, so reordering these calls changes the
                // final string and it no longer matches a stored digest. Array types other than
                // DataIngameItem[] go through the DataItem[] overload.
                hashbuilder.Append(HashProcess(dataTankAsItems, hmac));
                hashbuilder.Append(HashProcess(dataDrones, hmac));
                hashbuilder.Append(HashProcess(dataMainWeapons, hmac));
                hashbuilder.Append(HashProcess(dataSubWeapons, hmac));
                hashbuilder.Append(HashProcess(dataHiddenSlot, hmac));
                hashbuilder.Append(HashProcess(dataAds, hmac));
                hashbuilder.Append(HashProcess(dataCash, hmac));
                hashbuilder.Append(HashProcess(dataCoinInLottery, hmac));
                hashbuilder.Append(HashProcess(dataCoinForRank, hmac));
                hashbuilder.Append(HashProcess(dataCoinInShop, hmac));
                hashbuilder.Append(HashProcess(dataCoinInRoulette, hmac));
                hashbuilder.Append(HashProcess(dataPromotionTickets, hmac));                
                hashbuilder.Append(HashProcess(dataStage, hmac));
                hashbuilder.Append(HashProcess(dataIngameItems, hmac));
                hashbuilder.Append(HashProcess(rankBattleTickets, hmac));
                hashbuilder.Append(HashProcess(rankBattleStage, hmac));
                return hashbuilder.ToString();
            }
        }
        catch (Exception e)
        {
            Kinesis.PutLog(new Kinesis.LogBase(11516840, "CreateHash", $"{e}", Kinesis.LogType.error));
            return null;
        }
    }

    /// <summary>
    /// Each item's hash is mixed with the previous result before hashing, so every item affects the
    /// result; an empty array leaves hashvalue null and Convert throws.
    /// </summary>
    private string HashProcess(DataItem[] t, HMACSHA256 hmac)
    {
        byte[] hashvalue = null;
        foreach (DataItem item in t)
            hashvalue = hmac.ComputeHash(BitConverter.GetBytes(item.GetHashCode() ^ (hashvalue == null ? 0 : BitConverter.ToInt32(hashvalue, 0))));

        return Convert.ToBase64String(hashvalue);
    }
    /// <summary>
    /// A stage table is hashed once through DataStage.GetHashCode, which already folds in every
    /// Stage, instead of item by item.
    /// </summary>
    private string HashProcess(DataStage t, HMACSHA256 hmac)
    {
        return Convert.ToBase64String(hmac.ComputeHash(BitConverter.GetBytes(t.GetHashCode())));
    }
    /// <summary>
    /// Chains the same way as the DataItem[] overload: the first four bytes of each digest, read as
    /// an int, are XORed into the next item's hash code before it is hashed. For items a then b the
    /// result is Base64 of H(b ^ int(H(a))).
    /// </summary>
    private string HashProcess(DataIngameItem[] t, HMACSHA256 hmac)
    {
        byte[] hashvalue = null;
        foreach (DataIngameItem item in t)
            hashvalue = hmac.ComputeHash(BitConverter.GetBytes(item.GetHashCode() ^ (hashvalue == null ? 0 : BitConverter.ToInt32(hashvalue, 0))));

        return Convert.ToBase64String(hashvalue);
    }
    #endregion
}
#endregion
