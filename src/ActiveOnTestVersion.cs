/*
 * Turns its object off on each enable unless the application version string exactly equals
 * testVersion.
 */
using System;
using UnityEngine;

/// <summary>
/// 테스트 버전일때만 활성화
/// </summary>
public class ActiveOnTestVersion : MonoBehaviour
{
    public string testVersion = "";
    private void OnEnable()
    {
        if (!Application.version.Equals(testVersion))
        {
            this.gameObject.SetActive(false);
        }
    }
}
