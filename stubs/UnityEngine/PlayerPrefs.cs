// Stand-in for UnityEngine.PlayerPrefs: string values kept in playerprefs.json in the data folder
// (Application.persistentDataPath), written on every change so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string _path;
		static Dictionary<string, string> _values;

		// reloads when the data folder changes
		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (_values == null || path != _path)
				{
					_path = path;
					_values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void Save()
		{
			Dictionary<string, string> values = Values;
			File.WriteAllText(_path, JsonSerializer.Serialize(values));
		}
	}
}
