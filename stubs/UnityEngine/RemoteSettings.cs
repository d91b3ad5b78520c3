// Stand-in for UnityEngine.RemoteSettings: values come from remote_settings.json (a flat JSON object) in
// the data folder when it exists, else the caller's default; Updated is raised once at start.
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedHandler();

		public static event UpdatedHandler Updated;

		static bool _raised;

		// on the first frame after a handler was added, once per process
		internal static void RaiseUpdatedOnce()
		{
			if (_raised || Updated == null) return;
			_raised = true;
			Updated();
		}

		static bool TryGet(string key, out JsonElement value)
		{
			value = default(JsonElement);
			string path = Path.Combine(Application.persistentDataPath, "remote_settings.json");
			if (!File.Exists(path)) return false;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				if (!doc.RootElement.TryGetProperty(key, out value)) return false;
				value = value.Clone();
				return true;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return TryGet(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement v;
			return TryGet(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			JsonElement v;
			return TryGet(key, out v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : defaultValue;
		}
	}
}
