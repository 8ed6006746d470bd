/*
 * Start launches a one-frame coroutine without waiting for it and counts. It then yields on a
 * WaitUntil whose condition is always true and counts again.
 */
using System.Collections;
using UnityEngine;

public class StringTest : MonoBehaviour {
    int count = 0;
    IEnumerator Start()
    {
        StartCoroutine(IeTest0());
        count++;

        yield return new WaitUntil(()=>
        {
            return true;
        });

        count++;
    }

    IEnumerator IeTest0()
    {
        yield return null;
    }

}
