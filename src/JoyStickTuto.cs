/*
 * A tutorial step that, once enabled, waits until the joystick's alpha rises above zero or the
 * game ends, then moves the tutorial to its next index.
 */
using UnityEngine;
using System.Collections;
using PelranoScripts.UI;

public class JoyStickTuto : FingerGuide
{
  JoystickController controller;

  protected override void OnEnable()
  {
    if(controller == null)
    { 
      controller = FindObjectOfType<JoystickController>();
    }

    if (gameObject.activeInHierarchy)
    {
      StartCoroutine(IeWaitForTouchingJoystick());
    }
  }

  /// <summary>
  /// Overridden with an empty body, so FingerGuide's OnDisable does not run when this step is
  /// disabled.
  /// </summary>
  protected override void OnDisable()
  {
    //Nothing to do
  }

  IEnumerator IeWaitForTouchingJoystick()
  {
    yield return new WaitUntil(() => controller.JoyStickAlpha > 0f || !TankManager.Instance.isOnGame);
    TutorialManager.Instance.StopAndMoveNextIndex();
  }
}
