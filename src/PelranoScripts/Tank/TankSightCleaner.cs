/*
 * During gameplay, fades a UI canvas group toward cleanAlpha while the tank is above the target
 * rect's position plus offsetY. Once the tank is back below that line, it eases the group back
 * toward full opacity.
 */
namespace PelranoScripts.Tank
{
    using UnityEngine;

    public class TankSightCleaner : MonoBehaviour
    {
        [SerializeField] private float offsetY = -0.5f;
        [SerializeField] private float cleanAlpha = 0.25f;
        private float firstAlpha = 1f;
        [SerializeField] private float fadeSpeed = 2f;
        [SerializeField] private RectTransform targetRectTrs;
        [SerializeField] private CanvasGroup targetCg;

        private void Update()
        {
            if (TankManager.Instance.isOnGame == false)
            {
                return;
            }

            Vector2 tankPos = TankManager.Instance.transform.position;
            if (tankPos.y > targetRectTrs.position.y + offsetY)
            {
                // Lerp closes a deltaTime*fadeSpeed fraction of the remaining gap each frame. At
                // 60 fps and a speed of 2, that is about 3% per frame, so alpha approaches but
                // never exactly reaches the target.
                targetCg.alpha = Mathf.Lerp(targetCg.alpha, cleanAlpha, Time.deltaTime * fadeSpeed);
            }
            else
            {
                if (targetCg.alpha < 1)
                {
                    targetCg.alpha = Mathf.Lerp(targetCg.alpha, firstAlpha, Time.deltaTime * fadeSpeed);
                }
            }
        }
    }
}
