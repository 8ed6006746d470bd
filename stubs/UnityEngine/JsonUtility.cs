// Stand-in for the Unity engine: JsonUtility, Unity's field rules handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's rules: only fields, never properties. A field is kept when it is public or has
    /// [SerializeField], is not static, const or readonly, has no [NonSerialized], and its type is
    /// one Unity serializes: a primitive, string, enum (written as its number), Vector2, Vector3,
    /// Quaternion, Color, Color32, Rect, LayerMask, a [Serializable] class or struct of the game's,
    /// or a one-level array or List of these. Everything else (dictionaries, delegates, nullables,
    /// engine object references, other engine types) is left out. Fields are written by their
    /// declared type, base class fields first. The top-level object is written by its fields
    /// whether or not it is [Serializable]. Writing, a null string is "", a null array or list is
    /// [] and a null [Serializable] class is a default-constructed one. Reading, the type's
    /// parameterless constructor runs (any visibility; without one the object is made without a
    /// constructor), unknown keys are ignored, JSON nulls leave the field as it was, lists and
    /// arrays are replaced and nested objects are filled in place. Objects implementing
    /// UnityEngine.ISerializationCallbackReceiver (if some file declares it) get OnBeforeSerialize
    /// before they are written and OnAfterDeserialize after they are read.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// As in Unity, nesting of classes deeper than this is not written.
        /// </summary>
        private const int MaxDepth = 10;

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly UnityContractResolver resolver = new UnityContractResolver();

        /// <summary>
        /// Only these seven engine structs are written as values; IsEngineType drops any other type
        /// this stub declares under UnityEngine. Unity's serializer also handles other engine
        /// structs, such as Vector4, Vector2Int or Bounds.
        /// </summary>
        private static readonly HashSet<Type> engineStructs = new HashSet<Type>
        {
            typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color), typeof(Color32), typeof(Rect), typeof(LayerMask)
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            Type type = obj.GetType();
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                writer.IndentChar = ' ';
                writer.Culture = CultureInfo.InvariantCulture;
                if (IsLeafOrCollection(type))
                {
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                }
                else
                {
                    WriteObject(writer, obj, type, 0);
                }
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (IsUnityObject(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (IsLeafOrCollection(type) || type.IsAbstract || type.IsInterface)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object target = CreateInstance(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            Populate(json, objectToOverwrite);
        }

        private static void Populate(string json, object target)
        {
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    reader.Culture = CultureInfo.InvariantCulture;
                    if (!ReadSkippingComments(reader))
                    {
                        return;
                    }
                    if (reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    CreateSerializer().Populate(reader, target);
                    if (ReadSkippingComments(reader))
                    {
                        throw new JsonReaderException("The document root must not be followed by other values.");
                    }
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            catch (FormatException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            catch (OverflowException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static bool ReadSkippingComments(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    return true;
                }
            }
            return false;
        }

        private static JsonSerializer CreateSerializer()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = resolver,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None,
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                Culture = CultureInfo.InvariantCulture
            };
            return JsonSerializer.Create(settings);
        }

        // ---- writing ----

        private static void WriteObject(JsonWriter writer, object value, Type type, int depth)
        {
            Callback(value, "OnBeforeSerialize");
            writer.WriteStartObject();
            foreach (FieldInfo field in GetFields(type))
            {
                if (depth + 1 > MaxDepth && NeedsDepth(field.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(value), field.FieldType, depth + 1);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(JsonWriter writer, object value, Type declared, int depth)
        {
            if (declared == typeof(string))
            {
                writer.WriteValue((string)value ?? string.Empty);
            }
            else if (declared.IsEnum)
            {
                if (Enum.GetUnderlyingType(declared) == typeof(ulong))
                {
                    writer.WriteValue(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
            }
            else if (declared.IsPrimitive)
            {
                writer.WriteValue(value);
            }
            else if (declared.IsArray || IsList(declared))
            {
                Type element = ElementType(declared);
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? CreateInstance(declared), declared, depth);
            }
        }

        private static bool NeedsDepth(Type type)
        {
            if (type.IsArray || IsList(type))
            {
                type = ElementType(type);
            }
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !engineStructs.Contains(type);
        }

        // ---- the field rules ----

        internal static FieldInfo[] GetFields(Type type)
        {
            return fieldCache.GetOrAdd(type, FindFields);
        }

        private static FieldInfo[] FindFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Add(t);
            }
            chain.Reverse();
            List<FieldInfo> fields = new List<FieldInfo>();
            HashSet<string> names = new HashSet<string>();
            foreach (Type t in chain)
            {
                if (IsEngineType(t) && !engineStructs.Contains(t))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsStatic || field.IsLiteral || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!IsSerializableFieldType(field.FieldType) || !names.Add(field.Name))
                    {
                        continue;
                    }
                    fields.Add(field);
                }
            }
            return fields.ToArray();
        }

        private static bool IsSerializableFieldType(Type type)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum || engineStructs.Contains(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElementType(type.GetElementType());
            }
            if (IsList(type))
            {
                return IsSerializableElementType(type.GetGenericArguments()[0]);
            }
            return IsSerializableClassOrStruct(type);
        }

        private static bool IsSerializableElementType(Type type)
        {
            return !type.IsArray && !IsList(type) && IsSerializableFieldType(type);
        }

        private static bool IsSerializableClassOrStruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.IsPointer || type.IsByRef || type.ContainsGenericParameters)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || IsUnityObject(type) || IsEngineType(type))
            {
                return false;
            }
            if (type.Assembly == typeof(object).Assembly || (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal))))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Declared by the engine stand-in itself (Object, Component, MonoBehaviour and the rest):
        /// their own fields are never written.
        /// </summary>
        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(JsonUtility).Assembly && type.Namespace != null
                && (type.Namespace == "UnityEngine" || type.Namespace.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        private static bool IsUnityObject(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Object")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        /// <summary>
        /// Types that are not written as an object of fields.
        /// </summary>
        internal static bool IsLeafOrCollection(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type == typeof(decimal)
                || type.IsArray || IsList(type) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                || (type.Assembly == typeof(object).Assembly && typeof(IEnumerable).IsAssignableFrom(type));
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor == null)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            try
            {
                return constructor.Invoke(null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        internal static void Callback(object target, string method)
        {
            if (target == null)
            {
                return;
            }
            foreach (Type face in target.GetType().GetInterfaces())
            {
                if (face.FullName == "UnityEngine.ISerializationCallbackReceiver")
                {
                    MethodInfo info = face.GetMethod(method, Type.EmptyTypes);
                    if (info == null)
                    {
                        return;
                    }
                    try
                    {
                        info.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                    }
                    return;
                }
            }
        }

        // ---- reading: Newtonsoft told the same rules ----

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsLeafOrCollection(objectType))
                {
                    return base.CreateContract(objectType);
                }
                return CreateObjectContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.OverrideCreator = null;
                contract.DefaultCreator = () => CreateInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
                contract.ExtensionDataGetter = null;
                contract.ExtensionDataSetter = null;
                contract.OnDeserializedCallbacks.Add((o, context) => Callback(o, "OnAfterDeserialize"));
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                foreach (FieldInfo field in GetFields(type))
                {
                    JsonProperty property = base.CreateProperty(field, MemberSerialization.Fields);
                    bool collection = field.FieldType.IsArray || IsList(field.FieldType);
                    property.PropertyName = field.Name;
                    property.UnderlyingName = field.Name;
                    property.ValueProvider = new FieldValueProvider(field);
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.Required = Required.Default;
                    property.Converter = null;
                    property.ObjectCreationHandling = collection ? ObjectCreationHandling.Replace : ObjectCreationHandling.Reuse;
                    properties.Add(property);
                }
                return properties;
            }
        }

        private sealed class FieldValueProvider : IValueProvider
        {
            private readonly FieldInfo field;

            public FieldValueProvider(FieldInfo field)
            {
                this.field = field;
            }

            public object GetValue(object target)
            {
                return field.GetValue(target);
            }

            public void SetValue(object target, object value)
            {
                field.SetValue(target, value);
            }
        }
    }
}
