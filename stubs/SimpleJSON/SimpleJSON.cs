// Stand-in for the SimpleJSON library (not on NuGet), with only the members BrewerUI calls.
// Parsing and writing are handed to Newtonsoft.Json: each node wraps a JToken.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Date-like strings stay strings, so (string) gives back the text as sent.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
            {
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        internal readonly JToken Token;

        internal JSONNode(JToken token)
        {
            Token = token;
        }

        /// <summary>
        /// JSON null and a missing value both become null.
        /// </summary>
        internal static JSONNode Wrap(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            if (token is JObject)
                return new JSONObject((JObject)token);
            if (token is JArray)
                return new JSONArray((JArray)token);
            return new JSONNode(token);
        }

        /// <summary>
        /// Gives null for a missing key or a node that is no object. Setting null writes JSON null.
        /// </summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JObject obj = Token as JObject;
                return obj == null ? null : Wrap(obj[aKey]);
            }
            set { ((JObject)Token)[aKey] = value == null ? JValue.CreateNull() : value.Token; }
        }

        public JSONObject AsObject => this as JSONObject;

        public JSONArray AsArray => this as JSONArray;

        public long AsLong => (long)Token;

        public static explicit operator string(JSONNode aNode)
        {
            return aNode == null ? null : (string)aNode.Token;
        }

        public static implicit operator JSONNode(string aValue)
        {
            return aValue == null ? null : new JSONNode(new JValue(aValue));
        }

        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JObject())
        {
        }

        internal JSONObject(JObject token) : base(token)
        {
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JArray token) : base(token)
        {
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return Token.Select(Wrap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
