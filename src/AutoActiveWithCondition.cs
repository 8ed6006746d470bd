/*
 * Shows or hides one target object once saved player data has loaded, using a condition that
 * subclasses may override. The base condition is always true, so the base class only ever
 * activates the target.
 */
using UnityEngine;
using System.Collections;

public class AutoActiveWithCondition : MonoBehaviour
{
    [SerializeField] GameObject targetObj;

    protected virtual IEnumerator Start()
    {
        // Start is a coroutine here: it waits frame by frame until IsLoadAll is true before the
        // first evaluation of Condition.
        yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);

        OnItit();
    }

    public bool IsActive
    {
        get
        {
            return targetObj.activeInHierarchy;
        }
    }

    public void SetActive(bool isActive)
    {
        targetObj.SetActive(isActive); 
    }

    public void SetActiveByCondition()
    {
        SetActive(Condition);
    }

    protected virtual bool Condition
    {
        get
        {
            return true;
        }
    }

    protected virtual void OnItit()
    {
        SetActiveByCondition();
    }
}
