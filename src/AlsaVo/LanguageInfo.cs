/*
 * Asset data for Language: a three-level table that maps a language to tags, each tag to ids, and
 * each id to the displayed string.
 */
using System;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;

namespace AlsaVo
{
    public class LanguageInfo : ScriptableObject
    {
        [SerializeField, ID("languages")] public Languages languages = new Languages();
    }


    [Serializable]
    public class Languages : SerializableDictionaryBase<string, LanguageTags> { }

    [Serializable]
    public class LanguageTags : SerializableDictionaryBase<string, LanguageTexts> { }

    [Serializable]
    public class LanguageTexts : SerializableDictionaryBase<string, string> { }
}
