// Replacement for RotaryHeart's SerializableDictionaryBase<TKey,TValue>: a real dictionary kept as
// two serializable parallel lists (keys, values) that Unity-style JsonUtility and Instantiate fill;
// the lookup dictionary is built from them lazily, and writes update both.
// Its base, DrawableDictionary, is in src/, so this file is compiled into src/Game.csproj, not Stubs.csproj.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        [NonSerialized] private Dictionary<TKey, TValue> dictionary;
        [NonSerialized] private List<TKey> builtFromKeys;
        [NonSerialized] private List<TValue> builtFromValues;
        [NonSerialized] private int builtKeyCount;
        [NonSerialized] private int builtValueCount;

        /// <summary>
        /// The lookup, rebuilt when the lists were replaced or changed outside this class.
        /// </summary>
        private Dictionary<TKey, TValue> Dictionary
        {
            get
            {
                if (keys == null)
                {
                    keys = new List<TKey>();
                }
                if (values == null)
                {
                    values = new List<TValue>();
                }
                if (dictionary == null || !ReferenceEquals(builtFromKeys, keys) || !ReferenceEquals(builtFromValues, values)
                    || builtKeyCount != keys.Count || builtValueCount != values.Count)
                {
                    dictionary = new Dictionary<TKey, TValue>();
                    for (int i = 0; i < keys.Count; i++)
                    {
                        TKey key = keys[i];
                        if (key != null && !dictionary.ContainsKey(key))
                        {
                            dictionary[key] = i < values.Count ? values[i] : default(TValue);
                        }
                    }
                    MarkBuilt();
                }
                return dictionary;
            }
        }

        private void MarkBuilt()
        {
            builtFromKeys = keys;
            builtFromValues = values;
            builtKeyCount = keys.Count;
            builtValueCount = values.Count;
        }

        public TValue this[TKey key]
        {
            get
            {
                return Dictionary[key];
            }
            set
            {
                var lookup = Dictionary;
                int index = lookup.ContainsKey(key) ? keys.IndexOf(key) : -1;
                if (index < 0)
                {
                    lookup.Add(key, value);
                    while (values.Count < keys.Count)
                    {
                        values.Add(default(TValue));
                    }
                    keys.Add(key);
                    values.Add(value);
                }
                else
                {
                    lookup[key] = value;
                    while (values.Count <= index)
                    {
                        values.Add(default(TValue));
                    }
                    values[index] = value;
                }
                MarkBuilt();
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                return Dictionary.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                return Dictionary.Values;
            }
        }

        public int Count
        {
            get
            {
                return Dictionary.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void Add(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (Dictionary.ContainsKey(key))
            {
                throw new ArgumentException("An item with the same key has already been added: " + key);
            }
            this[key] = value;
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool ContainsKey(TKey key)
        {
            return Dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)Dictionary).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return Dictionary.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            var lookup = Dictionary;
            if (!lookup.Remove(key))
            {
                return false;
            }
            int index = keys.IndexOf(key);
            keys.RemoveAt(index);
            if (index < values.Count)
            {
                values.RemoveAt(index);
            }
            MarkBuilt();
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            keys = new List<TKey>();
            values = new List<TValue>();
            dictionary = null;
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)Dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
