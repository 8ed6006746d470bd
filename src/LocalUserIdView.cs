/*
 * Shows the local user id in a text field once PlayerDataSaveManager reports that all data is
 * loaded. UpdateView can be called again to refresh it.
 */
using AlsaVo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LocalUserIdView : MonoBehaviour
{
    [SerializeField]
    private Text viewText;

    private IEnumerator Start()
    {
        yield return new WaitUntil(()=>PlayerDataSaveManager.Instance.IsLoadAll == true);
        UpdateView();
    }

    public void UpdateView()
    {
        viewText.text = Init.LocalUserId.ToString();
    }
}
