/*
 * A saved toggle for damage effects. It waits until the damage UI manager instance exists, using
 * Unity's object-to-bool check, then writes the value into that manager's effect flag.
 */
using UnityEngine;

public class DamageEffectControl : BaseOnOffControl
{
    protected override bool WaitUntil
    {
        get
        {
            return DamageUiManager.Instance;
        }
    }

    protected override void SetWithKeyAndValue(bool value)
    {
        DamageUiManager.Instance.IsNeedToShowDamageEffect = value;
    }
}
