/*
 * Keeps one persistent instance that loads the LanguageInfo asset from Resources and looks texts
 * up by the current User.language, then by tag, then by id.
 */
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

namespace AlsaVo
{
    public class Language : MonoBehaviour
    {
        public const string path = "Assets/AlsaVo/Resources/Language.asset";

        private static Language instance;
        public static Language Instance { get { return instance; } }

        private LanguageInfo data;


        public string Get(string tag, string id)
        {
            return data.languages[User.language][tag][id];
        }


        private void Awake()
        {
            // A later copy stays alive but unused, because only the first instance loads data.
            if (instance == null)
            {
                instance = this;
                data = Resources.Load<LanguageInfo>("Language");
                DontDestroyOnLoad(this.gameObject);
            }
        }
    }
}
