/*
 * Estimates UI sizes in canvas units from the screen size and a CanvasScaler's reference
 * resolution and match weight, without reading the live canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlsaVo
{
    public static class Helper
    {

        /// <summary>
        /// A weighted geometric mean of the height and width ratios: a match of 1 uses only height
        /// / reference.y, and a match of 0 uses only width / reference.x.
        /// </summary>
        public static float GetCanvasScale(int width, int height, Vector2 scalerReferenceResolution, float scalerMatchWidthOrHeight)
        {
            return Mathf.Pow(height / scalerReferenceResolution.y, scalerMatchWidthOrHeight) * Mathf.Pow(width / scalerReferenceResolution.x, 1 - scalerMatchWidthOrHeight);
        }

        /// <summary>
        /// c1 keeps the reference height and c2 keeps the reference width, each widened or narrowed
        /// to the screen's aspect, and match blends between them.
        /// </summary>
        public static Vector2 GetCanvasSize(Vector2 scalerReferenceResolution, float scalerMatchWidthOrHeight)
        {
            Vector2 c1;
            Vector2 c2;

            c1.y = scalerReferenceResolution.y;
            c1.x = Screen.width * (c1.y / Screen.height);

            c2.x = scalerReferenceResolution.x;
            c2.y = Screen.height * (c2.x / Screen.width);

            return Vector2.Lerp(c2, c1, scalerMatchWidthOrHeight);
        }

        /// <summary>
        /// The rects must be ordered from this object up to the root, as GetComponentsInParent
        /// returns them. The last one is taken as the canvas and skipped. Each level inward then
        /// scales the width by its anchor span and adds its sizeDelta.x.
        /// </summary>
        public static float GetRectWidth(RectTransform[] rects, CanvasScaler cs)
        {
            float canvasWidth = Helper.GetCanvasSize(cs.referenceResolution, cs.matchWidthOrHeight).x;
            for (int i = rects.Length - 2; i >= 0; i--)
            {
                canvasWidth *= rects[i].anchorMax.x - rects[i].anchorMin.x;
                canvasWidth += rects[i].sizeDelta.x;
            }

            return canvasWidth;
        }
    }
}
