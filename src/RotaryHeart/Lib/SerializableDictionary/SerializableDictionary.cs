/*
 * Support types for drawing dictionaries: two field-only attributes, a ScriptableObject of asset
 * references, an empty serializable list type and the abstract base that holds them. None has
 * behaviour beyond storing values.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    /// <summary>
    /// A marker with no data; a field may carry it at most once.
    /// </summary>
    [AttributeUsageAttribute ( AttributeTargets.Field, Inherited = true, AllowMultiple = false )]
    public class DrawKeyAsPropertyAttribute : Attribute
    {
        public DrawKeyAsPropertyAttribute ()
        {
        }
    }

    [AttributeUsageAttribute ( AttributeTargets.Field, Inherited = true, AllowMultiple = false )]
    public class IDAttribute : Attribute
    {
        /// <summary>
        /// Set only by the constructor and read back through Id.
        /// </summary>
        private string _id;

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public IDAttribute ( string id )
        {
            _id = id;
        }
    }

    public class RequiredReferences : ScriptableObject
    {
        [SerializeField] private GameObject _gameObject;
        [SerializeField] private Material _material;
        [SerializeField] private AudioClip _audioClip;
    }

    [Serializable]
    public class ReorderableList
    {
    }

    //================================================================
    // Draw dictionary in inspector
    //================================================================
    public abstract class DrawableDictionary
    {
        /// <summary>
        /// Hidden from the default inspector view.
        /// </summary>
        [HideInInspector] public ReorderableList reorderableList;
        [HideInInspector] public RequiredReferences reqReferences;
        public bool isExpanded;
    }
}
