/*
 * Shared error popup: Show fills both texts, freezes scaled game time and reveals the canvas, and
 * the confirm button sends the player back to the logo scene. Only the first instance to wake
 * registers itself and caches its canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace AlsaVo
{
    public class CommonError : MonoBehaviour
    {
        [SerializeField] Text textTitle;
        [SerializeField] Text textMessage;

        private Canvas canvas;

        private static CommonError instance;
        public static CommonError Instance { get { return instance; } }

        private static bool isErrorShow = false;
        public static bool IsErrorShow { get { return isErrorShow; } }

        private void Awake()
        {
            if(instance == null)
            {
                instance = this;

                canvas = GetComponent<Canvas>();
                canvas.enabled = false;
            }
        }

        public void Show(string title, string message)
        {
            isErrorShow = true;
            Time.timeScale = 0f;
            textTitle.text = title;
            textMessage.text = message;
            canvas.enabled = true;
        }

        public void Close()
        {
            Time.timeScale = 1f;
            canvas.enabled = false;
        }

        public void OnClickConfirm()
        {
            // LoadScene takes effect on a later frame, so Close still runs here and restores the
            // time scale before the new scene starts.
            SceneManager.LoadScene(Init.Const.sceneAlsaVoLogo);
            Close();
        }
    }
}
