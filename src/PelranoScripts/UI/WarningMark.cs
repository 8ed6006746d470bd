/*
 * A pooled mark that plays a sound, moves to the given position and returns itself to its pool two
 * seconds after each Init.
 */
namespace PelranoScripts.UI
{
    using System.Collections;
    using UnityEngine;

    public class WarningMark : PoolableObject
    {
        private float delayToPush=2;
        WaitForSeconds waitForPush;

        private void Awake()
        {
            // Built once and reused for every Init, so changing delayToPush after Awake has no
            // effect.
            waitForPush = new WaitForSeconds(delayToPush);
        }
        public void Init(Vector3 showPos)
        {
            AudioManager.Instance.PlaySfxByIndex(14);
            transform.position = showPos;
            StartCoroutine(IePushItSelf());
        }
        private IEnumerator IePushItSelf()
        {
            yield return waitForPush;
            Push();
        }
    }
}
