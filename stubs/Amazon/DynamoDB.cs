// Server replacement for AWS for Unity's DynamoDB client (Amazon.DynamoDBv2, .DataModel,
// .DocumentModel): tables of Documents kept in memory (DynamoDBStandIn.Tables), keyed by the hash
// key attribute; the callbacks run on a later frame with Exception null on success.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Amazon.DynamoDBv2
{
    public interface IAmazonDynamoDB
    {
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        /// <summary>
        /// The credentials and region are ignored and nothing is sent, whereas the SDK's client
        /// signs each request with the credentials and sends it to the region's endpoint.
        /// </summary>
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }
    }

    public class AmazonDynamoDBResult<T>
    {
        public AmazonDynamoDBResult(T result, Exception exception, object state)
        {
            Result = result;
            Exception = exception;
            State = state;
        }

        public T Result { get; private set; }

        public Exception Exception { get; private set; }

        public object State { get; private set; }
    }

    public delegate void AmazonDynamoDBCallback<T>(AmazonDynamoDBResult<T> result);

    /// <summary>
    /// The stand-in's tables, for the host and tests.
    /// </summary>
    public static class DynamoDBStandIn
    {
        /// <summary>
        /// Table name -> hash key value -> stored document. A table appears when it is first loaded
        /// or written.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, Document>> Tables = new Dictionary<string, Dictionary<string, Document>>();

        /// <summary>
        /// Table name -> name of its hash key attribute. A table not listed here takes the first
        /// attribute of each document put into it as the hash key.
        /// </summary>
        public static readonly Dictionary<string, string> HashKeyNames = new Dictionary<string, string>();

        internal static Dictionary<string, Document> GetTable(string tableName)
        {
            Dictionary<string, Document> table;
            if (!Tables.TryGetValue(tableName, out table))
            {
                table = new Dictionary<string, Document>();
                Tables[tableName] = table;
            }
            return table;
        }
    }
}

namespace Amazon.DynamoDBv2.DataModel
{
    public class DynamoDBContext
    {
        /// <summary>
        /// The client is ignored in this stub, whereas the SDK's context uses it for its
        /// object-persistence calls.
        /// </summary>
        public DynamoDBContext(IAmazonDynamoDB client)
        {
        }
    }
}

namespace Amazon.DynamoDBv2.DocumentModel
{
    public abstract class DynamoDBEntry
    {
        internal abstract JToken ToJToken();

        internal static DynamoDBEntry FromJToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return Document.FromJObject((JObject)token);
                case JTokenType.Array:
                    var list = new DynamoDBList();
                    foreach (var item in (JArray)token)
                    {
                        list.Entries.Add(FromJToken(item));
                    }
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new Primitive(token.ToString(Formatting.None), true);
                case JTokenType.Boolean:
                    return new DynamoDBBool((bool)token);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return new DynamoDBNull();
                default:
                    return new Primitive((string)token);
            }
        }
    }

    /// <summary>
    /// Only two kinds exist here; the SDK's enum also has Binary.
    /// </summary>
    public enum DynamoDBEntryType
    {
        String,
        Numeric
    }

    /// <summary>
    /// A string or a number (kept as its text).
    /// </summary>
    public class Primitive : DynamoDBEntry
    {
        public Primitive(string value) : this(value, false)
        {
        }

        public Primitive(string value, bool saveAsNumeric)
        {
            Value = value;
            Type = saveAsNumeric ? DynamoDBEntryType.Numeric : DynamoDBEntryType.String;
        }

        public string Value { get; private set; }

        public DynamoDBEntryType Type { get; private set; }

        public static implicit operator Primitive(string value)
        {
            return value == null ? null : new Primitive(value);
        }

        internal override JToken ToJToken()
        {
            if (Type == DynamoDBEntryType.Numeric)
            {
                long integer;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                {
                    return new JValue(integer);
                }
                return new JValue(double.Parse(Value, NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            return new JValue(Value);
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class DynamoDBBool : DynamoDBEntry
    {
        public DynamoDBBool(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }

        internal override JToken ToJToken()
        {
            return new JValue(Value);
        }
    }

    public class DynamoDBNull : DynamoDBEntry
    {
        internal override JToken ToJToken()
        {
            return JValue.CreateNull();
        }
    }

    public class DynamoDBList : DynamoDBEntry
    {
        public List<DynamoDBEntry> Entries { get; private set; } = new List<DynamoDBEntry>();

        internal override JToken ToJToken()
        {
            var array = new JArray();
            foreach (var entry in Entries)
            {
                array.Add(entry == null ? JValue.CreateNull() : entry.ToJToken());
            }
            return array;
        }
    }

    /// <summary>
    /// A map of attribute name to entry, in the order the attributes were added.
    /// </summary>
    public class Document : DynamoDBEntry
    {
        private readonly OrderedDictionary<string, DynamoDBEntry> attributes = new OrderedDictionary<string, DynamoDBEntry>();

        public DynamoDBEntry this[string key]
        {
            get
            {
                return attributes[key];
            }
            set
            {
                attributes[key] = value;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return attributes.Keys;
            }
        }

        public bool ContainsKey(string key)
        {
            return attributes.ContainsKey(key);
        }

        public static Document FromJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return FromJObject(JObject.Load(reader));
            }
        }

        internal static Document FromJObject(JObject jObject)
        {
            var document = new Document();
            foreach (var property in jObject.Properties())
            {
                document.attributes[property.Name] = FromJToken(property.Value);
            }
            return document;
        }

        public string ToJson()
        {
            return ToJToken().ToString(Formatting.None);
        }

        internal override JToken ToJToken()
        {
            var jObject = new JObject();
            foreach (var attribute in attributes)
            {
                jObject[attribute.Key] = attribute.Value == null ? JValue.CreateNull() : attribute.Value.ToJToken();
            }
            return jObject;
        }

        internal Document Copy()
        {
            return FromJObject((JObject)ToJToken());
        }
    }

    public class Table
    {
        private Table(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }

        /// <summary>
        /// A table name not seen before gets an empty in-memory table here, and asyncOptions is
        /// ignored; the SDK describes the table on the service and answers an error when it does
        /// not exist.
        /// </summary>
        public static void LoadTableAsync(IAmazonDynamoDB ddbClient, string tableName, AmazonDynamoDBCallback<Table> callback, AsyncOptions asyncOptions = null)
        {
            Exception exception = null;
            Table table = null;
            if (string.IsNullOrEmpty(tableName))
            {
                exception = new ArgumentException("tableName is required");
            }
            else
            {
                DynamoDBStandIn.GetTable(tableName);
                table = new Table(tableName);
            }
            Answer(callback, table, exception);
        }

        /// <summary>
        /// Answers a copy of the stored document, or null when there is none.
        /// </summary>
        public void GetItemAsync(Primitive hashKey, AmazonDynamoDBCallback<Document> callback, AsyncOptions asyncOptions = null)
        {
            Document found = null;
            Exception exception = null;
            if (hashKey == null)
            {
                exception = new ArgumentException("hashKey is required");
            }
            else
            {
                Document stored;
                // Items are keyed only by the key's text, so a numeric key 5 and a string key "5"
                // name one item here, while DynamoDB keeps them apart by type.
                if (DynamoDBStandIn.GetTable(TableName).TryGetValue(hashKey.Value, out stored))
                {
                    found = stored.Copy();
                }
            }
            Answer(callback, found, exception);
        }

        /// <summary>
        /// Stores a copy of the document under the value of its hash key attribute; answers null.
        /// </summary>
        public void PutItemAsync(Document doc, AmazonDynamoDBCallback<Document> callback, AsyncOptions asyncOptions = null)
        {
            Exception exception = null;
            string key = doc == null ? null : HashKeyOf(doc);
            if (key == null)
            {
                exception = new ArgumentException("The document has no hash key attribute");
            }
            else
            {
                DynamoDBStandIn.GetTable(TableName)[key] = doc.Copy();
            }
            Answer(callback, (Document)null, exception);
        }

        /// <summary>
        /// With no entry in HashKeyNames, the first attribute added is taken as the key here; the
        /// SDK's table knows its key from the schema it loaded.
        /// </summary>
        private string HashKeyOf(Document doc)
        {
            string keyName;
            if (!DynamoDBStandIn.HashKeyNames.TryGetValue(TableName, out keyName))
            {
                keyName = null;
                foreach (var name in doc.Keys)
                {
                    keyName = name;
                    break;
                }
            }
            if (keyName == null || !doc.ContainsKey(keyName))
            {
                return null;
            }
            var primitive = doc[keyName] as Primitive;
            return primitive == null ? null : primitive.Value;
        }

        private static void Answer<T>(AmazonDynamoDBCallback<T> callback, T result, Exception exception)
        {
            AwsStandInRunner.Later(() =>
            {
                if (callback != null)
                {
                    // State is always null here, while the SDK passes on the State of the
                    // AsyncOptions given.
                    callback(new AmazonDynamoDBResult<T>(result, exception, null));
                }
            });
        }
    }
}
