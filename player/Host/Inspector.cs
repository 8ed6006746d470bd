// The host's stand-in for the Unity inspector: sets a component's serialized fields by name, as a scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Player.Host
{
    public static class Inspector
    {
        /// <summary>
        /// Searches the type and then each base type in turn, because DeclaredOnly lookups only see
        /// fields declared on that exact type, and a private field of a base class is not visible
        /// through the derived type. The first match wins, so a derived field hides a base field of
        /// the same name. MissingFieldException reports the type the search started from.
        /// </summary>
        public static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        /// <summary>Sets a field (any access) by name; a list or array field takes the values as its elements.</summary>
        public static T Set<T>(this T target, string name, object value)
        {
            FieldInfo f = Field(target.GetType(), name);
            // A static field is written with a null target. The value goes through Convert first,
            // so a list literal or a number can fill an array, a List<T> or an enum field.
            f.SetValue(f.IsStatic ? null : (object)target, Convert(value, f.FieldType));
            return target;
        }

        public static object Get(object target, string name)
        {
            FieldInfo f = Field(target.GetType(), name);
            return f.GetValue(f.IsStatic ? null : target);
        }

        public static TValue Get<TValue>(object target, string name)
        {
            // This is a plain cast with no conversion, so asking for a type other than the stored
            // one throws InvalidCastException.
            return (TValue)Get(target, name);
        }

        /// <summary>
        /// Applies its rules in this order: null or an already-fitting value is returned unchanged;
        /// a non-string sequence becomes an array or List&lt;T&gt;, with each element converted
        /// recursively; a number becomes an enum; anything else goes through ChangeType. For
        /// example, new[] { 1, 2 } for a List&lt;float&gt; field gives a new list holding 1f and
        /// 2f.
        /// </summary>
        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            // A string is itself enumerable and is excluded here, so it is never split into
            // characters.
            if (value is IEnumerable items && !(value is string))
            {
                if (type.IsArray)
                {
                    // The items are copied first because the array's length must be known before
                    // Array.CreateInstance.
                    List<object> list = new List<object>();
                    foreach (object item in items)
                    {
                        list.Add(item);
                    }
                    Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        array.SetValue(Convert(list[i], type.GetElementType()), i);
                    }
                    return array;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    Type element = type.GetGenericArguments()[0];
                    foreach (object item in items)
                    {
                        list.Add(Convert(item, element));
                    }
                    return list;
                }
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return System.Convert.ChangeType(value, type);
        }
    }
}
