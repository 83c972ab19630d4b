// Stands in for Prime31's core: Json (handed on to Newtonsoft.Json), P31Error, HTTPVerb.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }

	public class P31Error
	{
		public string message;
		public P31Error(string message) { this.message = message; }
	}

	// A decoded JSON object; ToString() prints it as JSON.
	class JsonObject : Dictionary<string, object>
	{
		public override string ToString() => JsonConvert.SerializeObject(this);
	}

	public static class Json
	{
		public static string encode(object obj) => JsonConvert.SerializeObject(obj);

		// Objects -> JsonObject, arrays -> List<object>, integers -> long, other numbers -> double,
		// strings stay strings (no dates); invalid JSON -> null.
		public static object decode(string json)
		{
			try
			{
				var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
				return Convert(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JToken token)
		{
			switch (token)
			{
				case JObject o:
					var d = new JsonObject();
					foreach (var p in o.Properties())
						d[p.Name] = Convert(p.Value);
					return d;
				case JArray a:
					var l = new List<object>();
					foreach (var item in a)
						l.Add(Convert(item));
					return l;
				default:
					return ((JValue)token).Value;
			}
		}

		// Maps a decoded result onto T's members by name.
		public static T decodeObject<T>(object jsonObject) => JToken.FromObject(jsonObject).ToObject<T>();
	}
}
