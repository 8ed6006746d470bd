/*
 * Fills the attached Text with a localized string chosen by tag and id keys, either once in Awake
 * or later through SetTextId.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlsaVo
{
    [RequireComponent(typeof(Text))]
    public class LocalTextComponent : MonoBehaviour
    {
        /// <summary>
        /// An index of -1 marks an unselected tag or id. The lookup itself uses the key strings;
        /// the indexes only decide whether it runs.
        /// </summary>
        [HideInInspector] public int selectedTagIndex = -1;
        [HideInInspector] public int selectedIdIndex = -1;
        [HideInInspector] public string selectedTagKey;
        [HideInInspector] public string selectedIdKey;

        private Text linkedText;
        public Text LinkedText
        {
            get
            {
                if (linkedText == null)
                {
                    linkedText = GetComponent<Text>();
                }

                return linkedText;
            }
        }

        protected void Awake()
        {
            // If no Language instance exists yet when Awake runs, the text keeps whatever it
            // already had.
            if (Language.Instance != null)
            {
                if (selectedTagIndex < 0 || selectedIdIndex < 0)
                {
                    Debug.LogError(name + "의 tag와 id를 선택해주세요.");
                    return;
                }
                LinkedText.text = Language.Instance.Get(selectedTagKey, selectedIdKey);
            }
        }

        public void SetTextId(string tag, string textId)
        {
            LinkedText.text = Language.Instance.Get(tag, textId);
        }
    }
}
