// Replacement for JsonFx.Json (outside JSON library): the reader, writer, their settings and type
// converters, handing the work to Newtonsoft.Json. As with JsonFx, public fields and properties are
// written and read, enums as their names, and a type converter turns its type into a plain
// name/value object and back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	/// <summary>Maps one type to a name/value object for JSON and back.</summary>
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);
		public abstract Dictionary<string, object> WriteJson(Type type, object value);
		public abstract object ReadJson(Type type, Dictionary<string, object> value);
	}

	public class JsonReaderSettings
	{
		internal List<JsonConverter> converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			converters.Add(converter);
		}
	}

	public class JsonWriterSettings
	{
		internal List<JsonConverter> converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			converters.Add(converter);
		}
	}

	public class JsonReader
	{
		private string _input;
		private JsonReaderSettings _settings;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			_input = input;
			_settings = settings;
		}

		public static T Deserialize<T>(string input)
		{
			return new JsonReader(input, new JsonReaderSettings()).Deserialize<T>();
		}

		public T Deserialize<T>()
		{
			return NJ.JsonConvert.DeserializeObject<T>(_input, JsonFxSerializer.Settings(_settings.converters));
		}
	}

	public class JsonWriter
	{
		private TextWriter _output;
		private JsonWriterSettings _settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			_output = new StringWriter(output);
			_settings = settings;
		}

		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			new JsonWriter(sb, new JsonWriterSettings()).Write(value);
			return sb.ToString();
		}

		public void Write(object value)
		{
			_output.Write(NJ.JsonConvert.SerializeObject(value, JsonFxSerializer.Settings(_settings.converters)));
			_output.Flush();
		}
	}

	/// <summary>Newtonsoft settings that behave like JsonFx: fresh values replace field defaults.</summary>
	static class JsonFxSerializer
	{
		public static NJ.JsonSerializerSettings Settings(List<JsonConverter> converters)
		{
			NJ.JsonSerializerSettings settings = new NJ.JsonSerializerSettings();
			settings.ObjectCreationHandling = NJ.ObjectCreationHandling.Replace;
			settings.DateParseHandling = NJ.DateParseHandling.None;
			settings.Converters.Add(new StringEnumConverter());
			foreach (JsonConverter converter in converters)
			{
				settings.Converters.Add(new ConverterBridge(converter));
			}
			return settings;
		}
	}

	/// <summary>Runs a JsonFx type converter inside Newtonsoft.</summary>
	class ConverterBridge : NJ.JsonConverter
	{
		private JsonConverter _converter;

		public ConverterBridge(JsonConverter converter)
		{
			_converter = converter;
		}

		public override bool CanConvert(Type objectType)
		{
			return _converter.CanConvert(objectType);
		}

		public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
		{
			serializer.Serialize(writer, _converter.WriteJson(value.GetType(), value));
		}

		public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
		{
			JObject obj = JObject.Load(reader);
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (JProperty property in obj.Properties())
			{
				values[property.Name] = property.Value is JValue ? ((JValue)property.Value).Value : property.Value;
			}
			return _converter.ReadJson(objectType, values);
		}
	}
}
