/*
 * Shared yes/no dialog: Show stores one callback and opens the canvas, and each button reports
 * true or false to that callback before hiding. Only the first instance to wake registers itself
 * and caches its canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace AlsaVo
{
    public class Confirm : MonoBehaviour
    {
        [SerializeField] private Text textTitle;
        [SerializeField] private Text textMessage;
        [SerializeField] private GameObject btnCancel;

        /// <summary>
        /// Static and not cleared by Close, so it holds the last callback until the next Show
        /// replaces it.
        /// </summary>
        private static UnityAction<bool> confirmEvent;
        private static Confirm instance;
        public static Confirm Instance { get { return instance; } }

        private Canvas canvas;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;

                canvas = GetComponent<Canvas>();
                canvas.enabled = false;
            }
        }

        public void Show(string title, string message, UnityAction<bool> callback, bool isNeedCancel = true)
        {
            confirmEvent = callback;
            textTitle.text = title;
            textMessage.text = message;
            // Passing false hides the cancel button, leaving only the path that reports true.
            btnCancel.SetActive(isNeedCancel);
            canvas.enabled = true;
        }

        public void Close()
        {
            canvas.enabled = false;
        }

        public void OnClickConfirm()
        {
            // The callback runs before Close, so a Show called from inside it is hidden again
            // straight away.
            if (confirmEvent != null) confirmEvent(true);
            Close();
        }

        public void OnClickCancel()
        {
            if (confirmEvent != null) confirmEvent(false);
            Close();
        }
    }
}
