/*
 * Reads and writes per-device user records in a DynamoDB table through Cognito credentials. Awake
 * builds the client. LoadTableAsync must succeed before GetUserDataAsync or UpdateAsync run; until
 * then they log an error and return without invoking their callbacks. Records pass through
 * JsonUtility JSON on the way in and out. Callbacks never fire when an SDK call reports an
 * exception.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using UnityEngine;

public class DynamoDBHelper : MonoBehaviour
{
    private static DynamoDBHelper instance;
    public static DynamoDBHelper Instance { get { return instance; } }

    private const string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";
    private readonly RegionEndpoint regionEndPoint = RegionEndpoint.APNortheast2;
    private const string tableName = "MadtankUser";

    private IAmazonDynamoDB ddbClient;
    private AWSCredentials credentials;
    private DynamoDBContext context;
    private Table table;
    
    private void Awake()
    {
        // A later instance simply replaces the stored one; no duplicate is destroyed.
        instance = this;

        // Hooks the SDK into this GameObject and routes its HTTP traffic through UnityWebRequest.
        UnityInitializer.AttachToGameObject(gameObject);
        AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

        credentials = new CognitoAWSCredentials(IdentityPoolId, regionEndPoint);
        ddbClient = new AmazonDynamoDBClient(credentials, regionEndPoint);
        context = new DynamoDBContext(ddbClient);
    }

    public void GetUserDataAsync<T>(UnityEngine.Events.UnityAction<T> callback) where T : class
    {
        if (!IsCanOperation())
            return;

        // The device's unique identifier is the item key. When no item exists the Result is null,
        // so the callback receives null.
        table.GetItemAsync(SystemInfo.deviceUniqueIdentifier, (documentResult) =>
        {
            if (documentResult.Exception != null)
            {
                Debug.LogError(documentResult.Exception);
                return;
            }

            T data = null;

            if (documentResult.Result != null)
                data = JsonUtility.FromJson<T>(documentResult.Result.ToJson());

            callback.Invoke(data);
        });
    }

    public void LoadTableAsync(UnityEngine.Events.UnityAction callback)
    {
        Table.LoadTableAsync(ddbClient, tableName, (loadTableResult) =>
        {
            if (loadTableResult.Exception != null)
            {
                // Resetting to null on failure makes later reads and writes refuse to run.
                table = null;
                Debug.LogError(loadTableResult.Exception);
                return;
            }

            table = loadTableResult.Result;

            callback();
        });
    }

    public void UpdateAsync<T>(T data, UnityEngine.Events.UnityAction callback)
    {
        if (!IsCanOperation())
            return;

        // Only fields that JsonUtility serializes end up in the stored item.
        var doc = Document.FromJson(JsonUtility.ToJson(data));

        // PutItem replaces any existing item with the same key as a whole.
        table.PutItemAsync(doc, (documentResult) =>
        {
            if (documentResult.Exception != null)
            {
                Debug.LogError(documentResult.Exception);
                return;
            }

            callback.Invoke();
        });
    }

    bool IsCanOperation()
    {
        if (table == null)
        {
            Debug.LogError("Need LoadTableAsync");
            return false;
        }

        return true;
    }
}
