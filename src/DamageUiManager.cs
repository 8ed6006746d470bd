/*
 * Shows floating damage numbers and text through the pooled damageUI object, each kind switched on
 * or off by its own setting stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;


public class DamageUiManager : MonoBehaviour
{
    #region FieldValue
    static DamageUiManager instance;
    #endregion
    #region property
    public static DamageUiManager Instance
    {
        get
        {
            // Resolved lazily by a scene search on first use; stays null if no DamageUiManager
            // exists in the scene.
            if (instance == null)
            {
                instance = FindObjectOfType<DamageUiManager>();
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }
    #endregion
    #region UnityMehtods
    private void Awake()
    {
        // Awake never assigns instance, so a duplicate is destroyed only when Instance was already
        // resolved to another object.
        if (instance != null && !instance.Equals(this))
        {
            DestroyImmediate(gameObject);
            return;
        }
    }
    #endregion

    public bool IsNeedToShowDamageNumber
    {
        // A missing key reads as 1, so damage numbers show until the player turns them off.
        get { return PlayerPrefs.GetInt("ShowDmgUI", 1) == 1; }
        set { PlayerPrefs.SetInt("ShowDmgUI", value ? 1 : 0); }
    }
    public bool IsNeedToShowDamageEffect
    {
        get { return PlayerPrefs.GetInt("ShowDmgEffect", 1) == 1; }
        set { PlayerPrefs.SetInt("ShowDmgEffect", value ? 1 : 0); }
    }
    public void ShowDamageUI(double damage, Vector3 pos)
    {
        if (!IsNeedToShowDamageNumber)
            return;

        NewObjectPoolManager.Instance.damageUI.Init(damage, pos);
    }
    /// <summary>
    /// Text messages are gated by the damage-effect setting, not the damage-number one.
    /// </summary>
    internal void ShowTextUI(string slowMsg, Vector3 position)
    {
        if (!IsNeedToShowDamageEffect)
            return;

        NewObjectPoolManager.Instance.damageUI.Init(slowMsg, position);
    }
}
