// Replacement for MiniJSON's string extension (outside JSON helper): parses JSON text into plain
// objects, handing the parsing to Newtonsoft.Json. Objects become Dictionary<string, object>,
// arrays List<object>, whole numbers long, other numbers double, then string, bool or null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJsonExtensions
{
	public static Dictionary<string, object> dictionaryFromJson(this string json)
	{
		JsonTextReader reader = new JsonTextReader(new StringReader(json));
		reader.DateParseHandling = DateParseHandling.None;
		return (Dictionary<string, object>)ToPlain(JToken.ReadFrom(reader));
	}

	private static object ToPlain(JToken token)
	{
		if (token is JObject)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (JProperty property in ((JObject)token).Properties())
			{
				dict[property.Name] = ToPlain(property.Value);
			}
			return dict;
		}
		if (token is JArray)
		{
			List<object> list = new List<object>();
			foreach (JToken item in (JArray)token)
			{
				list.Add(ToPlain(item));
			}
			return list;
		}
		switch (token.Type)
		{
			case JTokenType.Integer: return token.Value<long>();
			case JTokenType.Float: return token.Value<double>();
			case JTokenType.Null: return null;
			default: return ((JValue)token).Value;
		}
	}
}
