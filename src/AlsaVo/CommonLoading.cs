/*
 * Shared loading overlay whose canvas starts hidden and is switched by Show and Close; only the
 * first instance to wake registers itself and caches its canvas.
 */
using UnityEngine;

namespace AlsaVo
{
    public class CommonLoading : MonoBehaviour
    {
        private Canvas canvas;
        private static CommonLoading instance;
        public static CommonLoading Instance { get { return instance; } }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                canvas = GetComponent<Canvas>();
                canvas.enabled = false;
            }
        }

        public void Show()
        {
            canvas.enabled = true;
        }

        public void Close()
        {
            canvas.enabled = false;
        }
    }
}
