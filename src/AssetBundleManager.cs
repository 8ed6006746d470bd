using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Singleton that downloads every bundle in bundleNames at startup and loads the "Play" scene once
/// that pass has finished.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    private static AssetBundleManager instance;
    public static AssetBundleManager Instance { get { return instance; } }

    [SerializeField] private bool isNeedCacheClear;

    public string serverPath = "http://bundles.example/verTest/Bundle/";
    public const string saveLocalPath = "/Users/devuser/Downloads/Unity/BundleAsset/MadTank/";

    //어드레서블 도입후 리소스 패치 번들 이름.
    public string[] bundleNames;

    //서버에서 모든 리소스를 가져오면 전체 데이터를 가진다.
    public List<BundleData> bundleDatas;

    private string currentBundeBasePath = "assets/";

    private bool isLoadAll = false;

    /// <summary>
    /// 번들의 이름과 로드된 번들 자체로 구성된다.
    /// </summary>
    private Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();
    private Dictionary<string, List<GameObject>> gameObjDic = new Dictionary<string, List<GameObject>>();

    private const string prefabFormat = ".prefab";

    private void Awake()
    {
        // A later copy destroys itself at once and returns, so only the first instance survives
        // scene loads and starts the download.
        if (AssetBundleManager.instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        LoadAllBundleFromServer();
    }

    IEnumerator Start()
    {
        // isLoadAll is set even when some downloads failed, so "Play" can open with bundles
        // missing from bundleDic.
        yield return new WaitUntil(() => isLoadAll);
        SceneManager.LoadScene("Play");
    }

    /// <summary>
    /// 서버에서 모든 번들을 받아 와서 bundleDatas에 넣었다.
    /// </summary>
    void LoadAllBundleData() {

        //서버에서 받아온 모든 번들이 적용된 BundleDic의 각 번들의 모든 리소스를
        //새로운 BundleData에 넣어서 bundleDatas에 넣는다.

        for (int i = 0; i < bundleNames.Length; ++i) {
            BundleData bundleData = new BundleData();
            bundleData.bundleName = bundleNames[i];
            bundleData.data = new List<String>();

            //번들번호
            int bundleIndex = i;

            // Bundles that failed to download are skipped, so bundleDatas can hold fewer entries
            // than bundleNames.
            if (!bundleDic.ContainsKey(bundleNames[bundleIndex]))
            {
                continue;
            }

            foreach (String assetName in bundleDic[bundleNames[bundleIndex]].GetAllAssetNames()) {
                //Where: 번들 자체의 이름
                //What: 리소스이름
                //리소스 이름만 추출해서 담자.
                int sepInxAssetName = assetName.LastIndexOf("/");
                // Splits at the last slash, e.g. "assets/prefabs/tank.prefab" gives base path
                // "assets/prefabs/" and file name "tank.prefab".
                currentBundeBasePath = assetName.Remove(sepInxAssetName + 1);

                //리소스의 이름.
                String fileName = assetName.Replace(currentBundeBasePath, String.Empty);

                bundleData.data.Add(fileName);
            }

            bundleDatas.Add(bundleData);
        }
    }

    void LoadPrefabByName(string prefabName, string bundleName)
    {
        CreateManagedObjByName(prefabName, bundleName, null);
    }

    void LoadAllBundleFromServer()
    {
        if (isNeedCacheClear)
        {
            // Cached copies are cleared before any request is sent, so the downloads below cannot
            // be served from the old cache.
            for (int i = 0; i < bundleNames.Length; ++i)
            {
                Caching.ClearAllCachedVersions(bundleNames[i]);
            }
        }

        StartCoroutine(IeLoadAllBundleFromServer());
    }

    IEnumerator IeLoadAllBundleFromServer() {

        //번들을 돌면서 모든 번들을 BundleDic에 등록시킨다.
        for (int i = 0; i < bundleNames.Length; ++i) 
        {
            // Bundles download one after another, each finishing before the next starts.
            yield return StartCoroutine(IeLoadBundleFromServer(bundleNames[i]));
        }

        //어드레서블 에셋 번들 리소스 패치 번들 전부 로드 된 후
        //다시 for loop를 돌면서 bundleDatas에 넣었다.
        LoadAllBundleData();

        System.GC.Collect();

        isLoadAll = true;
    }
    
    IEnumerator IeLoadBundleFromServer(string bundleName)
    {
        UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(serverPath + bundleName);
        yield return request.SendWebRequest();

        // A network or HTTP error leaves the bundle unregistered with nothing logged, and loading
        // goes on with the next name.
        if (!request.isNetworkError && !request.isHttpError)
        {
            var bundle = DownloadHandlerAssetBundle.GetContent(request);

            // When a name repeats in bundleNames, the first loaded bundle is kept.
            if (!bundleDic.ContainsKey(bundleName))
            {
                bundleDic.Add(bundleName, bundle);
            }
        }

        // Disposing frees the request only; the bundle taken from GetContent stays loaded in
        // bundleDic.
        request.Dispose();
    }

    /// <summary>
    /// Bundle 에서 Object를 뽑아낸다.
    /// 번들의 이름을 안다는 전제하에
    /// </summary>
    public T GetResourceByName<T>(string rscName, string bundleName) where T : UnityEngine.Object
    {
        T result = default(T);

        // Gives null when the bundle is not loaded; LoadAsset also gives null when the asset is
        // not found.
        if (bundleDic.ContainsKey(bundleName))
        {
            result = bundleDic[bundleName].LoadAsset<T>(rscName);
        }

        return result;
    }

    /// <summary>
    /// 인게임에서 사용하는 모든 오브젝트는 풀링응 위해 겟으로 받아온 T 리소스를
    /// 게임오브젝트 리스트로 형태를 바꿔 딕셔너리에 저장한다.
    /// 생성요청 때 마다 딕셔너리에 있는 정보인지 확인해서 true인지를 파악한다.
    /// 
    /// 1. 딕셔너리에 키로 등록된 리소스인지를 비교.
    /// </summary>
    /// <param name="rscName">.prefab의 이름</param>
    /// <param name="parent">parent Object에 할당한다.</param>
    public GameObject CreateManagedObjByName(string rscName, string bundleName, Transform parent)
    {
        // The pool is keyed by rscName alone, so equal names from different bundles share one
        // list.
        if (gameObjDic.TryGetValue(rscName, out List<GameObject> _resource))
        {
            // An object counts as returned to the pool once its owner deactivates it; the first
            // inactive one is reused.
            var hideObj = _resource.Find(t => !t.activeSelf);

            if (hideObj != null)
            {
                hideObj.SetActive(true);
                hideObj.transform.SetParent(parent);

                return hideObj;
            }
        }

        // TryGetValue leaves _resource null only when the key is absent, so a list is created once
        // per name.
        if (_resource == null)
        {
            _resource = new List<GameObject>();
            gameObjDic.Add(rscName, _resource);
        }

        var newObj = CreateUnmanagedObjByName(rscName, bundleName, parent);

        _resource.Add(newObj);

        return newObj;
    }

    public GameObject CreateUnmanagedObjByName(string rscName, string bundleName, Transform parent)
    {
        // The asset must exist in a loaded bundle, because Instantiate rejects a null original.
        return Instantiate(GetResourceByName<GameObject>(rscName, bundleName), parent);
    }

    /// <summary>
    /// - 동적으로 assetBundleAnotherDependency 로드하기.
    /// </summary>
    void InitDependency() {

        //멘페스트에 의존성 있는 번들이 있으면 그것도 로드함.
        //의존성 번들은 붙어있지 않음.
        var mainAssetBundle = AssetBundle.LoadFromFile("manifestFilePath");
        var assetBundleManifest = mainAssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

        var currentBundleDependencyBundles = assetBundleManifest.GetAllDependencies("assetBundle");
        foreach (var dependencyBundle in currentBundleDependencyBundles) {
            AssetBundle.LoadFromFile(Path.Combine("assetBundlePath", dependencyBundle));
        }
    }
}

/// <summary>
/// 번들과 해당 번들에있는 리소스 정보를 담는 클래스
/// 원래 리소스는 이름 만 가져와야됨.
/// </summary>
[Serializable]
public class BundleData
{
    [Header("Bundle Name")]
    public string bundleName;

    [Header("Data In Bundle")]
    public List<string> data;
}
