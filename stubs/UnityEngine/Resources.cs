// Stand-in for UnityEngine.Resources and TextAsset: loads the text files under the output's Resources/ folder.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public static class Resources
	{
		static readonly string[] Extensions = { ".json", ".txt", ".bytes", "" };

		// path is relative to Resources/ and has no extension; null when there is no such file
		public static Object Load(string path, Type type)
		{
			if (type != typeof(TextAsset)) return null;
			foreach (string ext in Extensions)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		public static void UnloadAsset(Object asset) { }
	}
}
