/*
 * A singleton that walks the player through numbered tutorials, with progress kept in the saved
 * player data. After the save has loaded, it shows tutorial 0 if that is the saved index and
 * updates the guide objects. PlayTuto shows the tutorial canvas, passes the index to the animator
 * and sets the localized guide text. StopCurrentTuto hides the current tutorial object, advances
 * the saved index, and then shows whichever of tutorials 1 to 3 is now current. Other code calls
 * CheckTutoIndex with a step number, so that a step plays only when the saved index equals it.
 */
namespace PelranoScripts.UI
{
    using AlsaVo;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialManager : MonoBehaviour
    {
        private static TutorialManager instance;
        public static TutorialManager Instance { get { return instance; } }
        private int tutorialIndex;
        public int TutorialIndex
        {
            // Reads and writes the saved player data directly, so progress lives with the save.
            // The setter clamps negative values to 0.
            get { return PlayerDataSaveManager.Instance.PlayerData.tutorialIndex;}
            set { PlayerDataSaveManager.Instance.PlayerData.tutorialIndex = Mathf.Clamp(value, 0, int.MaxValue); }
        }

        private const string animKey = "Tuto";
        private const string animIndex = "TutoIndex";
        [SerializeField] private Animator anim;
        [SerializeField] private Canvas tutoCanvas;
        [SerializeField] private GameObject[] tutoObjs;
        [SerializeField] private Text guidText;
        [SerializeField] private GameObject connectionGuideObj;
        [SerializeField] private GameObject socialGuideObj;

        private const string tutoKey = "tutoMsg";
        private void Awake()
        {
            if (instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                instance = this;
            }

        }
        private System.Collections.IEnumerator Start()
        {
            // Waits for the save to load, because TutorialIndex reads player data.
            yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
            CheckTutoIndex(0);
            UpdateGuideObj();
        }
        public void StartTutorialFromFirst()
        {
            TutorialIndex = 0;
            PlayTuto(TutorialIndex);
        }
        public void UpdateGuideObj()
        {
            // The connection guide follows Init.HasBeenUnconnected. The social guide shows only
            // when the connection guide is not active in the hierarchy and the user has neither a
            // Google Play Games id nor a Game Center id.
            connectionGuideObj.SetActive(Init.HasBeenUnconnected);
            socialGuideObj.SetActive(connectionGuideObj.activeInHierarchy == false && string.IsNullOrEmpty(User.data.google_play_game_uid) && string.IsNullOrEmpty(User.data.game_center_uid));
        }
        public bool CheckTutoIndex(int checkIndex)
        {
            // A step at or past the number of tutorial objects never plays.
            if (checkIndex >= tutoObjs.Length)
            {
                return false;
            }
            // Plays only on an exact match. With a saved index of 2, CheckTutoIndex(3) returns
            // false and shows nothing.
            if (checkIndex == TutorialIndex)
            {
                PlayTuto(checkIndex);
                return true;
            }
            return false;
        }
        public void PlayTuto(int index)
        {
            SetActiveTutoCanvas(true);
            // The animator integer selects which tutorial animation runs.
            anim.SetInteger(animIndex, index);
            SetGuideTextByIndex(index);
        }

        public void StopCurrentTuto()
        {
            StopAndMoveNextIndex();

            // After advancing, tries steps 1, 2 and 3 in turn and stops at the first one that
            // plays. For example, finishing step 1 raises the index to 2, so the check for 1 fails
            // and the check for 2 plays. Finishing step 3 or later shows nothing here.
            if (!CheckTutoIndex(1))
            {
                if (!CheckTutoIndex(2))
                {
                    CheckTutoIndex(3);
                }
            }
        }
        public void StopAndMoveNextIndex()
        {
            // Does nothing unless the tutorial canvas is showing. Because the canvas is hidden
            // below, a second call in a row does not advance the index again.
            if (IsTutoPanelOn)
            {
                // Protects the array access. At or past the last object, the index stays
                // unchanged.
                if (TutorialIndex >= tutoObjs.Length)
                {
                    return;
                }
                tutoObjs[TutorialIndex].SetActive(false);
                SetActiveTutoCanvas(false);
                TutorialIndex++;
            }
        }
        private void SetActiveTutoCanvas(bool isActive)
        {
            tutoCanvas.gameObject.SetActive(isActive);
        }
        /// <summary>
        /// Requires both the Canvas component to be enabled and its object to be active in the
        /// hierarchy. SetActiveTutoCanvas toggles only the object.
        /// </summary>
        public bool IsTutoPanelOn { get { return tutoCanvas.enabled && tutoCanvas.gameObject.activeInHierarchy; } }

        public void SetGuideTextByIndex(int index)
        {
            string msg = string.Empty;
            // An index outside 0 to 9 leaves the guide text empty. Step 3 also logs a
            // tutorial-complete event to Firebase every time its text is set.
            switch (index)
            {
                case 0:
                    msg = Language.Instance.Get(tutoKey, "dragTuto");
                    break;
                case 1:
                    msg = Language.Instance.Get(tutoKey, "trashTuto");
                    break;
                case 2:
                    msg = Language.Instance.Get(tutoKey, "autoTuto");
                    break;
                case 3:
                    msg = Language.Instance.Get(tutoKey, "startGameTuto");
                    User.FirebaseLogEvent(User.EVENT_TYPE.TUTORIAL_COMPLETE, 0); 
                    break;
                case 4:
                    msg = Language.Instance.Get(tutoKey, "joystickTuto");
                    break;
                case 5:
                    msg = Language.Instance.Get(tutoKey, "gotoShopTuto");
                    break;
                case 6:
                    msg = Language.Instance.Get(tutoKey, "gotoLottery");
                    break;
                case 7:
                    msg = Language.Instance.Get(tutoKey, "doLottery");
                    break;
                case 8:
                    msg = Language.Instance.Get(tutoKey, "doPromotingTank");
                    break;
                case 9:
                    msg = Language.Instance.Get(tutoKey, "touchRank");
                    break;
            }
            guidText.text = msg;
        }
    }
}
