using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// 해당 언어일때만 오브젝트 활성화
/// </summary>
public class ActiveByLanguage : MonoBehaviour
{
    // 사용할 언어의 index
    [SerializeField]
    private SystemLanguage useLanguage;

    /// <summary>
    /// Language 설정이 초기화 될때까지 대기
    /// </summary>
    /// <returns></returns>
    private IEnumerator Start()
    {
        // 언어 초기화 대기
        yield return new WaitUntil(()=>PlayerDataSaveManager.Instance.IsLoadAll);
        SetActvieByLanguage(AlsaVo.User.language);
    }

    private void SetActvieByLanguage(string language)
    {
        // Compares with the enum name, e.g. Korean; the match is exact and case-sensitive, so any
        // other spelling hides the object.
        this.gameObject.SetActive(language.Equals(useLanguage.ToString()));
    }
}
