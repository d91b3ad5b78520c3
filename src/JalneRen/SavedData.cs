using UnityEngine;
using JsonFx.Json;

namespace JalneRen
{
	/// <summary>
	/// One saved entry in PlayerPrefs, kept as plain JSON text under its key.
	/// </summary>
	public class SavedData
	{
		public string decryptedData;

		/// <summary>Null when nothing was saved under the key.</summary>
		public static SavedData Load(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			SavedData savedData = new SavedData();
			savedData.decryptedData = PlayerPrefs.GetString(key);
			return savedData;
		}

		/// <summary>A string is stored as it is; any other object is written as JSON first.</summary>
		public static void Save(object data, string key)
		{
			string text = data as string;
			if (text == null)
			{
				text = JsonWriter.Serialize(data);
			}
			PlayerPrefs.SetString(key, text);
			PlayerPrefs.Save();
		}
	}
}
