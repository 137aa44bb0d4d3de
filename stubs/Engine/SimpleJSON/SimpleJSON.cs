// Stand-in for the SimpleJSON reader: the calls the scripts make, handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        // Null for a key that is not there.
        internal JsonElement? element;

        public static JSONNode Parse(string text)
        {
            return new JSONNode { element = JsonDocument.Parse(text).RootElement.Clone() };
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement value;
                if (element.HasValue && element.Value.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out value))
                    return new JSONNode { element = value };
                return new JSONNode();
            }
        }

        public string Value
        {
            get
            {
                if (!element.HasValue || element.Value.ValueKind == JsonValueKind.Null)
                    return string.Empty;
                return element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
            }
        }

        public int AsInt
        {
            get
            {
                double value;
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)value : 0;
            }
        }

        public JSONArray AsArray
        {
            get { return element.HasValue && element.Value.ValueKind == JsonValueKind.Array ? new JSONArray { element = element } : null; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null || !node.element.HasValue ? null : node.Value;
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        public IEnumerator<JSONNode> GetEnumerator()
        {
            return element.Value.EnumerateArray().Select(e => new JSONNode { element = e }).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
