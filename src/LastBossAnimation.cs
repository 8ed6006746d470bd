/*
 * Enabling this object pauses the game at timeScale 0 and shows its parent. SetActiveParentFalse
 * restores timeScale 1 and hides the parent, and SkipAnim fires the animator's Skip trigger.
 */
using UnityEngine;

public class LastBossAnimation : MonoBehaviour
{
    Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        SetActiveParentTrue();
    }

    void SetActiveParent(bool IsActive)
    {
        if (IsActive)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        // Parent visibility and timeScale always change together, so hiding the parent also
        // resumes time.
        transform.parent.gameObject.SetActive(IsActive);
    }

    public void SetActiveParentFalse()
    {
        SetActiveParent(false);
    }

    public void SetActiveParentTrue()
    {
        SetActiveParent(true);
    }

    public void SkipAnim()
    {
        anim.SetTrigger("Skip");
    }
}
