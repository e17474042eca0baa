// Stand-in for the SimpleJSON library, written for this project from how its code calls it:
// JSON.Parse, the JSONNode string and int indexers, Count, ToString and the implicit conversions.
// It is not the original library; the parsing is done by System.Text.Json.
#nullable disable

using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        /// <summary>
        /// Parses JSON text into a tree of nodes. Text that is not JSON throws a JsonException.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text, Options))
            {
                return JSONNode.From(document.RootElement);
            }
        }
    }

    /// <summary>
    /// One JSON value. A missing key or index gives a node that reads as null, 0, false, with Count 0,
    /// and whose own keys and indexes are missing too.
    /// </summary>
    public class JSONNode
    {
        private enum Kind
        {
            Missing,
            Null,
            String,
            Number,
            Bool,
            Array,
            Object
        }

        private static readonly JSONNode MissingNode = new JSONNode(Kind.Missing, null);

        private readonly Kind _kind;
        // The text of a string, number or bool; numbers keep their text from the source.
        private readonly string _value;
        private readonly List<JSONNode> _items;
        private readonly OrderedDictionary<string, JSONNode> _members;

        private JSONNode(Kind kind, string value)
        {
            _kind = kind;
            _value = value;
            if (kind == Kind.Array)
            {
                _items = new List<JSONNode>();
            }
            else if (kind == Kind.Object)
            {
                _members = new OrderedDictionary<string, JSONNode>();
            }
        }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var node = new JSONNode(Kind.Object, null);
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated key keeps its first place and its last value.
                        node._members[property.Name] = From(property.Value);
                    }
                    return node;
                case JsonValueKind.Array:
                    var array = new JSONNode(Kind.Array, null);
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array._items.Add(From(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONNode(Kind.String, element.GetString());
                case JsonValueKind.Number:
                    return new JSONNode(Kind.Number, element.GetRawText());
                case JsonValueKind.True:
                    return new JSONNode(Kind.Bool, "true");
                case JsonValueKind.False:
                    return new JSONNode(Kind.Bool, "false");
                default:
                    return new JSONNode(Kind.Null, null);
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JSONNode value;
                if (_members != null && key != null && _members.TryGetValue(key, out value))
                {
                    return value;
                }
                return MissingNode;
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (_items != null && index >= 0 && index < _items.Count)
                {
                    return _items[index];
                }
                return MissingNode;
            }
        }

        /// <summary>
        /// Number of items of an array or members of an object; 0 for anything else.
        /// </summary>
        public int Count
        {
            get
            {
                if (_items != null)
                {
                    return _items.Count;
                }
                return _members != null ? _members.Count : 0;
            }
        }

        /// <summary>
        /// Compact JSON text of this node; a missing node gives "null".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            Write(builder);
            return builder.ToString();
        }

        private void Write(StringBuilder builder)
        {
            switch (_kind)
            {
                case Kind.String:
                    WriteString(builder, _value);
                    break;
                case Kind.Number:
                case Kind.Bool:
                    builder.Append(_value);
                    break;
                case Kind.Array:
                    builder.Append('[');
                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(',');
                        }
                        _items[i].Write(builder);
                    }
                    builder.Append(']');
                    break;
                case Kind.Object:
                    builder.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, JSONNode> member in _members)
                    {
                        if (!first)
                        {
                            builder.Append(',');
                        }
                        first = false;
                        WriteString(builder, member.Key);
                        builder.Append(':');
                        member.Value.Write(builder);
                    }
                    builder.Append('}');
                    break;
                default:
                    builder.Append("null");
                    break;
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        // Strings that hold a number read as that number, as in SimpleJSON; anything else reads as 0.
        private static double ToNumber(JSONNode node)
        {
            double number;
            if (node is null || (node._kind != Kind.Number && node._kind != Kind.String))
            {
                return 0;
            }
            return double.TryParse(node._value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        /// <summary>
        /// The text of a string, number or bool, the JSON text of an array or object, and null for a
        /// JSON null or a missing node.
        /// </summary>
        public static implicit operator string(JSONNode node)
        {
            if (node is null)
            {
                return null;
            }
            switch (node._kind)
            {
                case Kind.String:
                case Kind.Number:
                case Kind.Bool:
                    return node._value;
                case Kind.Array:
                case Kind.Object:
                    return node.ToString();
                default:
                    return null;
            }
        }

        public static implicit operator int(JSONNode node)
        {
            return (int)ToNumber(node);
        }

        public static implicit operator double(JSONNode node)
        {
            return ToNumber(node);
        }

        /// <summary>
        /// True for true, "true" or a nonzero number; false otherwise.
        /// </summary>
        public static implicit operator bool(JSONNode node)
        {
            bool flag;
            string text = node;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }
            return ToNumber(node) != 0;
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONNode(value == null ? Kind.Null : Kind.String, value);
        }

        public static implicit operator JSONNode(int value)
        {
            return new JSONNode(Kind.Number, value.ToString(CultureInfo.InvariantCulture));
        }

        public static implicit operator JSONNode(double value)
        {
            // JSON has no NaN or infinity, so those become null.
            if (!double.IsFinite(value))
            {
                return new JSONNode(Kind.Null, null);
            }
            return new JSONNode(Kind.Number, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static implicit operator JSONNode(bool value)
        {
            return new JSONNode(Kind.Bool, value ? "true" : "false");
        }
    }
}
