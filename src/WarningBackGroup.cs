using System.Collections;
using UnityEngine;

/// <summary>
/// The red warning backgrounds along the screen edges, one per side, shown for a while when
/// enemies or a boss come in from that side.
/// </summary>
public class WarningBackGroup : MonoBehaviour
{
    /// <summary>
    /// Screen side. The order is fixed by EnemyPatternSpawner, which casts its wave direction
    /// 0..3 (top, bottom, right, left) to it.
    /// </summary>
    public enum EViewDir
    {
        TOP,
        BOTTOM,
        RIGHT,
        LEFT
    }

    /// <summary>
    /// One background per side, in EViewDir order.
    /// </summary>
    [SerializeField] private GameObject[] warningBackObjs;

    private Coroutine[] hideCors = new Coroutine[4];

    /// <summary>
    /// Shows the side's background for the given seconds of scaled time. Showing a side again
    /// restarts its timer; sides run independently.
    /// </summary>
    public void ShowWarningBack(EViewDir dir, float seconds)
    {
        int index = (int)dir;
        if (hideCors[index] != null)
        {
            StopCoroutine(hideCors[index]);
        }
        warningBackObjs[index].SetActive(true);
        hideCors[index] = StartCoroutine(IeHideInSec(index, seconds));
    }

    private IEnumerator IeHideInSec(int index, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        warningBackObjs[index].SetActive(false);
        hideCors[index] = null;
    }
}
