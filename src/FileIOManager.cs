/*
 * Saves and loads the player's save data and a running stage-clear record, storing each JSON with
 * an HMAC-SHA256 tag so that data whose tag no longer matches is rejected on load. Player data
 * lives in PlayerPrefs, with files under persistentDataPath as a fallback source, and is synced
 * with the server through AlsaVo User requests. LoadData chooses between the server and the local
 * copy, and LoadServer races the server reply against a 15-second timer so the caller's callback
 * is delivered once. Stage-clear results are updated locally while their tag matches, posted to
 * the server, and cleared once the server accepts them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using AlsaVo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class FileIOManager : MonoBehaviour
{
    private static FileIOManager instance;
    public static FileIOManager Instance
    {
        get
        {
            // Created on demand on a new GameObject; AddComponent runs Awake straight away, and
            // Awake assigns instance before this line finishes.
            if (instance == null)
            {
                instance = new GameObject("FileIOManager").AddComponent<FileIOManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        // Any later instance removes only this component and keeps the existing one.
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    /*********************************************************************/

    const string userDataName = "udn";
    const string userDataNameHash = "udnh";
    const string staticDataHashName = "sdhn";

    const string fileExtensionDat = ".dat";
    const string fileExtensionTxt = ".txt";

    static string userDataNamePath;
    public static string UserDataPath
    {
        get
        {
            if (userDataNamePath == null)
            {
                // Built once from persistentDataPath and cached in a static field.
                userDataNamePath = Path.Combine(Application.persistentDataPath, userDataName + fileExtensionDat);
            }
            return userDataNamePath;
        }
    }

    static string userDataNameHashPath;
    public static string UserDataHashPath
    {
        get
        {
            if (userDataNameHashPath == null)
            {
                userDataNameHashPath = Path.Combine(Application.persistentDataPath, userDataNameHash + fileExtensionDat);
            }
            return userDataNameHashPath;
        }
    }

    static string staticDataHashNamePath;
    public static string StaticDataHashPath
    {
        get
        {
            if (staticDataHashNamePath == null)
            {
                // Path relative to the project, inside a Resources folder.
                staticDataHashNamePath = "Assets/Item/data/Resources/" + staticDataHashName + fileExtensionTxt;
            }
            return staticDataHashNamePath;
        }
    }

    //리소스 관련은 Resources 를 포함하는 경로를 모두 제외시켜준다.
    static string staticDataHashResourcesNamePath;
    public static string StaticDataResourceHashPath
    {
        get
        {
            if (staticDataHashResourcesNamePath == null)
            {
                // Besides leaving out the folder, the extension is dropped, as Resources.Load
                // paths require.
                staticDataHashResourcesNamePath = staticDataHashName;
            }
            return staticDataHashResourcesNamePath;
        }
    }

    const string userDataJson = "userData";
    const string userDataHash = "userDataHash";
    string UserDataJsonString
    {
        // PlayerPrefs returns string.Empty for a key that was never written, and LoadPrefsOrFile
        // treats that as no PlayerPrefs copy.
        get { return PlayerPrefs.GetString(userDataJson, string.Empty); }
        set { PlayerPrefs.SetString(userDataJson, value); }
    }

    string UserDataHashString
    {
        get { return PlayerPrefs.GetString(userDataHash, string.Empty); }
        set { PlayerPrefs.SetString(userDataHash, value); }
    }

    const string stageClearDataKey = "scdKey";
    const string stageClearDataHashKey = "hscdKey";

    SaveStageClearData localSavedStageClearData;
    public SaveStageClearData LocalSavedStageClearData
    {
        get
        {
            // Loaded lazily on first access and kept in the field afterwards.
            if (localSavedStageClearData == null)
            {
                SaveStageClearData data = null;
                string json = PlayerPrefs.GetString(stageClearDataKey, string.Empty);

                if (string.IsNullOrEmpty(json))
                {
                    // When nothing is stored, a new record is created and only its tag is saved,
                    // so the next SaveStageClear finds a matching tag.
                    data = new SaveStageClearData();
                    LocalSavedStageClearDataHash = CreateHashOfStageClearData(data);
                }
                else
                {
                    data = JsonUtility.FromJson<SaveStageClearData>(json);
                }

                localSavedStageClearData = data;
            }

            return localSavedStageClearData;
        }
        private set
        {
            localSavedStageClearData = value;
            // Writes the JSON to PlayerPrefs without flushing; callers call PlayerPrefs.Save
            // afterwards.
            PlayerPrefs.SetString(stageClearDataKey, value.ToJson());
        }
    }

    private string CreateHashOfStageClearData(SaveStageClearData data)
    {
        using (HMACSHA256 hmac = new HMACSHA256(Project.ProjectSecretCodeByte))
        {
            // The tag covers only the four bytes of data.GetHashCode(), keyed with
            // Project.ProjectSecretCodeByte and then Base64-encoded.
            string dataHash = Convert.ToBase64String(hmac.ComputeHash(BitConverter.GetBytes(data.GetHashCode())));

            // In SaveStageClear and PostStageClearData, an empty tag never counts as a match.
            if (string.IsNullOrEmpty(dataHash))
            {
                CommonError.Instance.Show("SAVE ERROR", "Data Save Fail. Please contact the development team.");
                return string.Empty;
            }

            return dataHash;
        }
    }

    private string LocalSavedStageClearDataHash
    {
        get { return PlayerPrefs.GetString(stageClearDataHashKey, ""); }
        set { PlayerPrefs.SetString(stageClearDataHashKey, value); }
    }

    public void SaveStageClear(double rewardCoin, int rewardDia, double bestScore, int bestStage, int zombieKillCount, int playCount, UnityAction callback = null)
    {
        // Reading the property here also forces the lazy load, so the field used in the else
        // branch below is filled in.
        string hashBeforeUpdate = CreateHashOfStageClearData(LocalSavedStageClearData);

        // When the current tag equals the stored one, AddData is applied to the stored record; a
        // missing, empty or different tag sends it through SetData instead.
        if (
            !string.IsNullOrEmpty(hashBeforeUpdate)
            && !string.IsNullOrEmpty(LocalSavedStageClearDataHash)
            && string.Equals(hashBeforeUpdate, LocalSavedStageClearDataHash)
        )
        {
            LocalSavedStageClearData = LocalSavedStageClearData.AddData(rewardCoin, rewardDia,
                                                    bestScore, bestStage,
                                                    zombieKillCount, playCount
                                                    );
        }
        else
        {
            LocalSavedStageClearData = localSavedStageClearData.SetData(rewardCoin, rewardDia,
                                                    bestScore, bestStage,
                                                    zombieKillCount, playCount
                                                    );
        }

        // The tag is recomputed after the change and flushed together with the data, so the stored
        // pair stays consistent.
        LocalSavedStageClearDataHash = CreateHashOfStageClearData(LocalSavedStageClearData);
        PlayerPrefs.Save();

        // No tag check is needed here, because the tag was just rewritten.
        PostStageClearData(false);
    }

    public void PostStageClearData(bool isNeedHashCheck)
    {
        // With the check on, a record whose tag is empty or differs from the stored one is not
        // sent.
        if (isNeedHashCheck)
        {
            string hash = CreateHashOfStageClearData(LocalSavedStageClearData);

            if (
                string.IsNullOrEmpty(hash)
                || string.IsNullOrEmpty(LocalSavedStageClearDataHash)
                || !string.Equals(hash, LocalSavedStageClearDataHash)
            )
            {
                return;
            }
        }

        // A reply with no transport error and no error flag clears the local record; the player
        // data save runs whatever the outcome.
        User.SaveStageClear(LocalSavedStageClearData, (Response res) =>
        {
            if (res.error == null && res.json != null && !res.json.isError)
            {
                ResetStageClearData();
            }

            PlayerDataSaveManager.Instance.Save(true, true);
        });
    }

    public void ResetStageClearData()
    {
        // The tag is rewritten after the reset so the cleared record still passes later tag
        // checks.
        LocalSavedStageClearData = LocalSavedStageClearData.ResetData();

        LocalSavedStageClearDataHash = CreateHashOfStageClearData(LocalSavedStageClearData);
        PlayerPrefs.Save();
    }

    public void SaveRoulette(int rewardDia, bool isAdsRoulette)
    {
        User.SaveRoulette(rewardDia, isAdsRoulette, (Response res) =>
        {
            if (res.error == null && res.json != null && !res.json.isError)
            {

            }
        });
    }

    public void NewSaveRoulette(int rewardDia, bool isAdsRoulette, long nextRouletteTime, long nextRouletteAdsTime)
    {
        User.NewRouletteSave(rewardDia, isAdsRoulette, nextRouletteTime, nextRouletteAdsTime, (Response res) =>
        {
            if (res.error == null && res.json != null && !res.json.isError)
            {

            }
        });
    }

    /// <summary>
    /// 플레이어 데이터 저장
    /// </summary>
    /// <param name="data"></param>
    public void SaveData(PlayerSaveData data, UnityAction callback = null, bool isOnlyLocalSave = false)
    {
        if (data == null) { return; }
        // Stamped before the tag is computed.
        data.clientVersion = Application.version;

        string hash = null;

        try
        {
            using (HMACSHA256 hmac = new HMACSHA256(Project.ProjectSecretCodeByte))
            {
                // Same tag scheme as the stage-clear record: an HMAC over the bytes of
                // GetHashCode.
                hash = Convert.ToBase64String(hmac.ComputeHash(BitConverter.GetBytes(data.GetHashCode())));
            }

            // A local-only save writes the JSON and tag to PlayerPrefs and calls the callback at
            // once.
            if (isOnlyLocalSave)
            {
                UserDataJsonString = JsonUtility.ToJson(data);
                UserDataHashString = hash;

                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                // A server save sends the JSON and writes the local copy only after a reply with
                // no error; a null reply returns without calling the callback, and any other reply
                // calls it before the error checks.
                User.LocalSave(JsonUtility.ToJson(data), (Response result) =>
                {
                    if (result == null)
                    {
                        return;
                    }

                    if (callback != null)
                    {
                        callback();
                    }

                    if (result.error == null)
                    {
                        if (result.json != null && !result.json.isError)
                        {
                            // A successful server save also clears the stage-clear record.
                            ResetStageClearData();

                            UserDataJsonString = JsonUtility.ToJson(data);
                            UserDataHashString = hash;
                        }
                    }
                });
            }
            // Flushes right after the request is sent, so values written later in the reply
            // handler are not covered by this call.
            PlayerPrefs.Save();
        
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            CommonError.Instance.Show("SAVE ERROR", "Data saving failed. Please contact the development team.");
            // Failures are logged, shown to the player and sent to Kinesis; the method does not
            // rethrow.
            Kinesis.PutLog(new Kinesis.LogBase(3417087, "LOAD_ERROR", e.ToString(), Kinesis.LogType.error));
        }
    }

    Coroutine loadCor;
    bool isLoadedAlready;
    
    /// <summary>
    /// Whichever finishes first, the 15-second timer or the server reply, sets isLoadedAlready and
    /// delivers the data; the other then does nothing. isLoadedAlready is only ever set to true, so
    /// this delivers at most once for each component.
    /// </summary>
    void LoadServer(UnityAction<PlayerSaveData> callback)
    {
        loadCor = StartCoroutine(IeCheckTime(15f, () => 
        {
            if (!isLoadedAlready)
            {
                callback(LoadPrefsOrFile());
                isLoadedAlready = true;
            }
        }));

        AlsaVo.User.LocalLoad((AlsaVo.Response result, int serverId) =>
        {            
            if (isLoadedAlready)
            {
                return;
            }

            if (loadCor != null)
            {
                // Stopping the timer keeps it from also calling back with local data.
                StopCoroutine(loadCor);
            }

            isLoadedAlready = true;

            if (result == null)
            {
                callback(LoadPrefsOrFile());
                return;
            }
            
            //네트워크 연결 됨
            if (result != null && result.resultText != "not_connected_network")
            {
                // A null reply, an offline reply, an empty message or a parse exception all fall
                // back to the local copy.
                if (result.json != null && !string.IsNullOrEmpty(result.json.message))
                {
                    PlayerSaveData serverData = null;
                    try
                    {
                        serverData = JsonUtility.FromJson<PlayerSaveData>(result.json.message);

                        if (!string.IsNullOrEmpty(serverData.message))
                        {
                            Init.Message = serverData.message;
                        }
                        
                        // A serverId of -1 falls back to local data, although any server message
                        // has already been stored above.
                        if (serverId == -1)
                        {
                            callback(LoadPrefsOrFile());
                        }
                        else if (Init.LocalUserId > 0 && serverId != Init.LocalUserId)//현재 저장된 계정과 로그인한 계정이 다른 경우 덮어쓰기 여부 선택
                        {
                            // The server copy goes to RequestOverwirte, while the caller gets the
                            // local data for now.
                            PlayerDataSaveManager.Instance.RequestOverwirte(serverData);
                            callback(LoadPrefsOrFile());
                        }
                        else
                        {
                            // Only on this path does the server id become the local user id and
                            // the server data reach the caller.
                            Init.LocalUserId = serverId;
                        
                            if (serverData != null)
                            {
                                callback(serverData);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        callback(LoadPrefsOrFile());
                    }
                }
                else
                {
                    callback(LoadPrefsOrFile());
                }
            }
            else
            {
                callback(LoadPrefsOrFile());
            }
        });
    }

    /// <summary>
    /// Counts scaled deltaTime, so the wait stretches when the time scale is lowered and never ends
    /// at 0; with checkTime 15 the callback fires once just over 15 s have built up.
    /// </summary>
    IEnumerator IeCheckTime(float checkTime, UnityAction callback)
    {
        float nowTime = 0;

        while(nowTime <= checkTime)
        {
            nowTime += Time.deltaTime;
            yield return null;
        }
    
        callback();
        // Cleared after the callback, so a later server reply does not try to stop a finished
        // coroutine.
        loadCor = null;
    }

    PlayerSaveData LoadPrefsOrFile()
    {
        string beforeSaveHash = string.Empty;
        string json = string.Empty;

        // PlayerPrefs takes priority; the files are read only when PlayerPrefs holds no JSON.
        if (UserDataJsonString != string.Empty)
        {
            beforeSaveHash = UserDataHashString;
            json = UserDataJsonString;
        }
      
        else if(File.Exists(UserDataPath))
        {  
            try 
            {      
                beforeSaveHash = File.ReadAllText(UserDataHashPath);
                json = File.ReadAllText(UserDataPath);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                CommonError.Instance.Show("LOAD ERROR", "Data loading failed. Please contact the development team.");
                Kinesis.PutLog(new Kinesis.LogBase(3417086, "LOAD_ERROR", e.ToString(), Kinesis.LogType.error));
                // Callers get null here, just as they do when no save exists.
                return null;
            }
        }
        else
        {
            return null;
        }

        PlayerSaveData result = JsonUtility.FromJson<PlayerSaveData>(json);

        if (result != null)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Project.ProjectSecretCodeByte))
            {
                // The tag is recomputed from the loaded object; a missing stored tag or any
                // difference rejects the data with an error popup.
                string hash = Convert.ToBase64String(hmac.ComputeHash(BitConverter.GetBytes(result.GetHashCode())));
            
                if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(beforeSaveHash) || !(beforeSaveHash == hash))
                {
                    CommonError.Instance.Show("LOAD ERROR", "Data loading failed. Please contact the development team.");
                    return null;
                }
            }
        }
            return result;
    }

    public void LoadData(UnityAction<PlayerSaveData> callback)
    {
        if (Init.IsConnectedInternet)
        {
            // Goes to the server only for a known account: a positive local user id, or a Google
            // Play Games or Game Center id.
            if (Init.LocalUserId > 0
                || !string.IsNullOrEmpty(User.data.google_play_game_uid)
                || !string.IsNullOrEmpty(User.data.game_center_uid))
            {
                // Pending stage-clear results are posted first, with the tag check, before the
                // load.
                if (LocalSavedStageClearData.IsNeedUpdateToDB)
                {
                    PostStageClearData(true);
                }

                LoadServer(callback);
            }
            else
            {
                callback(LoadPrefsOrFile());
            }
        }
        else
        {
            callback(LoadPrefsOrFile());
        }
    }

    /// <summary>
    /// Reports through callback codes: 0 for an empty message, 1 for "USED", 2 for "INVALID", 3 for
    /// any other message, 4 for no usable reply, and 5 when nothing is sent because
    /// Init.HasBeenUnconnected is set.
    /// </summary>
    public void ChangeName(int localUserId, string nickName, int leftDia, UnityAction<int> callback)
    {
        if (!Init.HasBeenUnconnected)
        {
            User.RequestChangeName(localUserId, nickName, leftDia, (Response result) =>
            {
                if (result != null && result.resultText != "not_connected_network" && result.json != null)
                {
                    string stateMessage = result.json.message;

                    if (string.IsNullOrEmpty(stateMessage))
                    {
                        callback(0);
                    }
                    else if (string.Equals(stateMessage, "USED"))
                    {
                        callback(1);
                    }
                    else if (string.Equals(stateMessage, "INVALID"))
                    {
                        callback(2);
                    }
                    else
                    {
                        callback(3);
                    }
                }
                else
                {
                    //no network
                    callback(4);
                }
            }
);
        }
        else
        {
            callback(5);
        }
    }

    public void NewData(PlayerSaveData data, UnityAction callback)
    {
        // When Init.HasBeenUnconnected is set, no request is made and the callback runs at once.
        if (!Init.HasBeenUnconnected)
        {
            User.LocalNew(data, (Response result) =>
            {
                if (result != null)
                {
                    if (result.resultText != "not_connected_network")
                    {
                        if (result.json != null)
                        {
                            // The callback runs only when the reply carries a non-empty message;
                            // any other reply leaves it uncalled.
                            if (!string.IsNullOrEmpty(result.json.message))
                            {
                                callback();
                            }
                        }
                    }
                }
            }
);
        }
        else
        {
            //no network
            callback();
        }
    }

    /// <summary>
    /// Sends fromId and toId to the server; the callback runs only on a reply with a non-empty
    /// message, and nothing is sent or called when Init.HasBeenUnconnected is set.
    /// </summary>
    public void OverWriteData(int fromId, int toId, UnityAction callback)
    {
        if (!Init.HasBeenUnconnected)
        {
            User.LocalOverwrite(fromId, toId, (Response result) =>
            {
                if (result != null)
                {
                    if (result.resultText != "not_connected_network")
                    {
                        if (result.json != null)
                        {
                            if (!string.IsNullOrEmpty(result.json.message))
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            }
                        }
                    }
                }
            }
);
        }
    }
}
