// Replacement for SimpleJSON: JSON nodes whose parsing and writing are handed to System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    // A node holding text. A missing key reads as a node that compares equal to null, with Value "".
    public class JSONNode
    {
        static readonly JSONNode s_missing = new JSONNode("");

        string m_value;

        protected JSONNode(string value)
        {
            m_value = value ?? "";
        }

        protected static JSONNode Missing { get { return s_missing; } }

        public virtual string Value
        {
            get { return m_value; }
            set { if (!ReferenceEquals(this, s_missing)) m_value = value ?? ""; }
        }

        public virtual JSONNode this[string key]
        {
            get { return s_missing; }
            // Empty here, so node["a"]["b"] = x with no "a" stores nothing; SimpleJSON's
            // placeholder for a missing key adds a new object under "a" in its parent.
            set { }
        }

        public float AsFloat
        {
            get { float f; return float.TryParse(Value, out f) ? f : 0; }
        }

        public bool AsBool
        {
            get { bool b; return bool.TryParse(Value, out b) && b; }
        }

        public virtual void Add(string key, JSONNode node)
        {
        }

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, this);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        protected virtual void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStringValue(m_value);
        }

        protected static void Write(Utf8JsonWriter writer, JSONNode node)
        {
            if (IsNull(node))
                writer.WriteNullValue();
            else
                node.WriteTo(writer);
        }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass c = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        c.Add(p.Name, From(p.Value));
                    return c;
                case JsonValueKind.String:
                    return new JSONNode(e.GetString());
                case JsonValueKind.Null:
                    return s_missing;
                default:
                    // Arrays, numbers and booleans are kept here as their raw text in a plain
                    // node, so an array reads back as one string and is written as a quoted
                    // string; SimpleJSON builds a JSONArray for arrays.
                    return new JSONNode(e.GetRawText());
            }
        }

        static bool IsNull(JSONNode node)
        {
            return ReferenceEquals(node, null) || ReferenceEquals(node, s_missing);
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONNode(s);
        }

        public static bool operator ==(JSONNode a, JSONNode b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, JSONNode b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return (obj == null || obj is JSONNode) && this == (JSONNode)obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    // A JSON object: keys in the order they were added. Its Value is "" and setting it is ignored.
    public class JSONClass : JSONNode
    {
        readonly List<string> m_keys = new List<string>();
        readonly Dictionary<string, JSONNode> m_items = new Dictionary<string, JSONNode>();

        public JSONClass() : base("")
        {
        }

        public override string Value
        {
            get { return ""; }
            set { }
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                if (key != null && m_items.TryGetValue(key, out node) && !ReferenceEquals(node, null))
                    return node;
                return Missing;
            }
            set { Add(key, value); }
        }

        public override void Add(string key, JSONNode node)
        {
            if (key == null)
                return;
            if (!m_items.ContainsKey(key))
                m_keys.Add(key);
            m_items[key] = node;
        }

        protected override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (string key in m_keys)
            {
                writer.WritePropertyName(key);
                Write(writer, m_items[key]);
            }
            writer.WriteEndObject();
        }
    }

    public static class JSON
    {
        // The root node of the text, or null when the text is not JSON.
        public static JSONNode Parse(string text)
        {
            // Malformed text gives null here, while SimpleJSON's parser throws on unbalanced
            // brackets or quotes.
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    return JSONNode.From(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
