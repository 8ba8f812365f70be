// Stand-in for Org.Json of Mono.Android: a real JSON object (System.Text.Json inside).
using System.Text.Json.Nodes;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonObject _json;
        private JSONObject(JsonObject json) { _json = json; }
        public JSONObject() : this(new JsonObject()) { }
        public JSONObject(string json) : this(Parse(json)) { }

        private static JsonObject Parse(string json)
        {
            try { return JsonNode.Parse(json) as JsonObject ?? throw new JSONException("Not a JSON object: " + json); }
            catch (System.Text.Json.JsonException e) { throw new JSONException(e.Message); }
        }

        public bool Has(string name) => _json.ContainsKey(name);

        private JsonNode Get(string name) =>
            _json.TryGetPropertyValue(name, out var value) && value != null ? value : throw new JSONException($"No value for {name}");

        /// <summary>The value as a string, as Java's JSONObject converts numbers and booleans.</summary>
        public string GetString(string name)
        {
            var value = Get(name);
            return value is JsonValue v && v.TryGetValue<string>(out var s) ? s : value.ToJsonString();
        }

        public JSONObject GetJSONObject(string name) =>
            Get(name) is JsonObject o ? new JSONObject(o) : throw new JSONException($"Value at {name} is not a JSONObject");

        /// <summary>
        /// A null value is stored as a JSON null here, so Has still answers true; Android's
        /// JSONObject removes the name instead.
        /// </summary>
        public JSONObject Put(string name, string value) { _json[name] = value; return this; }
        public JSONObject Put(string name, JSONObject value) { _json[name] = value?._json.DeepClone(); return this; }

        public override string ToString() => _json.ToJsonString();
    }
}
