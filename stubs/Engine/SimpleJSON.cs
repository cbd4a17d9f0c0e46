// Stand-in for the SimpleJSON library, written on Newtonsoft.Json. Kept semantics the scripts rely
// on: Parse gives null for text that isn't JSON; a missing key reads as Value "", AsInt 0, Count 0;
// JSON null reads as Value "null"; a node converts to string implicitly.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                using JsonTextReader reader = new JsonTextReader(new StringReader(aJSON ?? string.Empty)) {
                    FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None };
                JToken token = JToken.ReadFrom(reader);
                return reader.Read() ? null : new JSONNode(token);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey]
        {
            get { return new JSONNode(token is JObject o ? o[aKey] : null); }
        }

        public JSONNode this[int aIndex]
        {
            get { return new JSONNode(token is JArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); }
        }

        public int Count { get { return token is JContainer c && !(token is JProperty) ? c.Count : 0; } }

        public string Value
        {
            get
            {
                if (token == null || token is JContainer) return string.Empty;
                JValue v = (JValue)token;
                if (v.Type == JTokenType.Null) return "null";
                if (v.Type == JTokenType.Boolean) return (bool)v.Value ? "true" : "false";
                return System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        public int AsInt { get { return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0; } }
        public double AsDouble { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0; } }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public override string ToString() { return token == null ? string.Empty : token.ToString(Formatting.None); }
    }
}
