/*
 * Enforces a stored ban at launch. Start waits until player data has loaded, then calls Ban with
 * default arguments, which only checks the saved ban_code.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BanCheck : MonoBehaviour
{
    static BanCheck instance;

    public static BanCheck Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(this.gameObject); return;
        }
        instance = this;
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        Ban();
    }

    /// <summary>
    /// With isSave it first writes and saves the code. Any code above 0, saved or newly set, loads
    /// the Ban scene after one second.
    /// </summary>
    public void Ban(int bancode = 0, bool isSave = false)
    {
        if (isSave)
        {
            PlayerDataSaveManager.Instance.PlayerData.ban_code = bancode;
            PlayerDataSaveManager.Instance.Save();
        }

        if (PlayerDataSaveManager.Instance.PlayerData.ban_code > 0)
        {
            // Invoke calls by method name, so the string must match LoadBanScene exactly.
            Invoke("LoadBanScene", 1);
        }
    }

    void LoadBanScene()
    {
        SceneManager.LoadScene("Ban");
    }
}
