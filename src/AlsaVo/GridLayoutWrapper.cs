/*
 * Lays out the active children of this object as a grid of square cells anchored at its top-left
 * corner, then sets its own height to fit the rows. Inactive children are skipped and take no
 * slot. UpdateView has to be called again after children are added, removed, shown or hidden. The
 * cell side comes from the width that Helper.GetRectWidth works out from the parent chain and the
 * CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;
using RotaryHeart.Lib.SerializableDictionary;
using AlsaVo;

namespace AlsaVo
{
    public class GridLayoutWrapper : MonoBehaviour
    {
        public int cols = 4;
        public float padding = 10f;
        private float cellWidth, cellHeight;

        public void UpdateView()
        {
            RectTransform rt = GetComponent<RectTransform>();

            float width = Helper.GetRectWidth(GetComponentsInParent<RectTransform>(true), GetComponentInParent<CanvasScaler>());
            // The width minus the gaps between columns, split evenly. For example, width 430, cols
            // 4 and padding 10 give (430 - 30) / 4 = 100.
            cellWidth = (width - padding * (cols - 1)) / cols;
            cellHeight = (width - padding * (cols - 1)) / cols;
            Vector2 size = new Vector2(cellWidth, cellHeight);

            int rows;
            int row;
            int col;
            RectTransform item;
            Vector2 pos;
            Vector2 anchor = new Vector2(0, 1);

            int chlidCount = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    chlidCount++;
                }
            }

            // This is an integer ceiling of count / cols: 5 children in 4 columns give 4 / 4 + 1 =
            // 2. With no active children it still gives 1 row.
            rows = (chlidCount - 1) / cols + 1;

            int index = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf == false)
                {
                    continue;
                }

                col = index % cols;
                row = index / cols;
                // Positions are cell centres measured from the top-left anchor, so y grows more
                // negative going down. Index 5 with 100-wide cells and padding 10 lands at (160,
                // -160).
                pos.x = col * cellWidth + cellWidth * 0.5f;
                pos.y = -(row * cellHeight + cellHeight * 0.5f);
                pos.x += padding * col;
                pos.y -= padding * row;
                item = transform.GetChild(i).GetComponent<RectTransform>();
                item.anchorMin = anchor;
                item.anchorMax = anchor;
                item.sizeDelta = size;
                item.anchoredPosition = pos;  
                index++;
            }

            // Only the height changes here; the width keeps whatever value it already had.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, cellHeight * rows + padding * (rows - 1));
        }
    }
}
