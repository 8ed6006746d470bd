/*
 * A toggle for the fixed-joystick setting, stored in PlayerPrefs. Each click flips the stored flag
 * and refreshes two indicator objects so that exactly one of them is shown.
 */
using UnityEngine;
using UnityEngine.Events;

public class JoyStickControl : MonoBehaviour
{
  [SerializeField] private GameObject soundOnObj;
  [SerializeField] private GameObject soundOffObj;

  const string joystickFixKey = "joystickFixKey";

  void OnEnable()
  {
    UpdateUI();
  }

  public static bool IsFix
  {
    // Stored as 1 for true and 0 for false. With no saved key, the default 0 reads as false.
    get { return PlayerPrefs.GetInt(joystickFixKey, 0) == 1; }
    set { PlayerPrefs.SetInt(joystickFixKey, value ? 1 : 0); }
  }

  public void UpdateUI()
  {
    soundOnObj.SetActive(!IsFix);
    soundOffObj.SetActive(IsFix);
  }

  public void OnClickBtn()
  {
    IsFix = !IsFix;
    UpdateUI();
  }
}
