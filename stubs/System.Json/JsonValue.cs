// Stand-in for Xamarin's System.Json (JsonValue, JsonPrimitive, JsonObject, JsonArray), built on System.Text.Json; not the real library.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace System.Json
{
    /// <summary>A parsed JSON value. JSON null is a null reference, never a JsonValue.</summary>
    public abstract class JsonValue
    {
        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public virtual int Count => throw new InvalidOperationException("This JSON value has no children.");
        public virtual JsonValue this[string key] => throw new InvalidOperationException("This JSON value is not an object.");
        public virtual JsonValue this[int index] => throw new InvalidOperationException("This JSON value is not an array.");

        public static JsonValue Parse(string jsonString)
        {
            using var doc = JsonDocument.Parse(jsonString);
            return FromElement(doc.RootElement);
        }

        static JsonValue FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var p in e.EnumerateObject())
                        obj.Add(p.Name, FromElement(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JsonArray();
                    foreach (var item in e.EnumerateArray())
                        arr.Add(FromElement(item));
                    return arr;
                case JsonValueKind.String: return new JsonPrimitive(e.GetString());
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False: return new JsonPrimitive(e.GetRawText(), false);
                default: return null;
            }
        }

        /// <summary>Compact JSON text, e.g. "\"05:3\"", 12, [12,15,40], {"k":1}.</summary>
        public abstract override string ToString();

        internal static string Quote(string s) => JsonSerializer.Serialize(s, Relaxed);
        internal static string Text(JsonValue v) => v == null ? "null" : v.ToString();

        public static implicit operator JsonValue(string value) => value == null ? null : new JsonPrimitive(value);

        /// <summary>A string's value unquoted; a number's or boolean's JSON text.</summary>
        public static explicit operator string(JsonValue value)
        {
            if (value == null) return null;
            if (value is JsonPrimitive p) return p.Value;
            throw new InvalidCastException("Only a JSON string, number or boolean converts to string.");
        }

        public static explicit operator int(JsonValue value)
        {
            if (value is not JsonPrimitive p) throw new InvalidCastException("Only a JSON number or string converts to int.");
            if (int.TryParse(p.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)) return n;
            return Convert.ToInt32(double.Parse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>A string, number or boolean.</summary>
    public class JsonPrimitive : JsonValue
    {
        readonly bool isString;

        /// <summary>The string's value, or the JSON text of a number or boolean.</summary>
        internal string Value { get; }

        internal JsonPrimitive(string text, bool isString) { Value = text; this.isString = isString; }
        public JsonPrimitive(string value) : this(value ?? throw new ArgumentNullException(nameof(value)), true) { }

        public override string ToString() => isString ? Quote(Value) : Value;
    }

    /// <summary>A JSON object; keys keep the order they were added in.</summary>
    public class JsonObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
    {
        readonly Dictionary<string, JsonValue> map = new Dictionary<string, JsonValue>();

        public override int Count => map.Count;
        public ICollection<string> Keys => map.Keys;
        public override JsonValue this[string key] => map[key];

        /// <summary>
        /// A repeated key replaces the earlier value here, while System.Json's JsonObject.Add
        /// throws ArgumentException for a key already present.
        /// </summary>
        public void Add(string key, JsonValue value) => map[key] = value;
        public bool ContainsKey(string key) => map.ContainsKey(key);
        public bool TryGetValue(string key, out JsonValue value) => map.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() => map.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "{" + string.Join(",", map.Select(kv => Quote(kv.Key) + ":" + Text(kv.Value))) + "}";
    }

    /// <summary>A JSON array.</summary>
    public class JsonArray : JsonValue, IEnumerable<JsonValue>
    {
        readonly List<JsonValue> items = new List<JsonValue>();

        public override int Count => items.Count;
        public override JsonValue this[int index] => items[index];

        public void Add(JsonValue value) => items.Add(value);

        public IEnumerator<JsonValue> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "[" + string.Join(",", items.Select(Text)) + "]";
    }
}
