// Stand-in for the host engine's Time, Screen, Debug, Application and Handheld.
using System;
using System.IO;

namespace UnityEngine
{
	// advances by a fixed step of 1/60 s after every PlayerLoop frame
	public static class Time
	{
		const float Step = 1f / 60f;

		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float deltaTime { get { return Step; } }
		public static float smoothDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get { return Step; } }

		internal static void Advance() { time += Step; }
	}

	public static class Screen
	{
		// set by the host
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
	}

	public static class Application
	{
		public static string productName { get { return "JalneRen"; } }

		// GAME_DATA_DIR when set, else a folder under the user's local application data; made if missing
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "jalneren");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}

	public static class Handheld
	{
		// how many times the game asked to vibrate
		public static int vibrations;

		public static void Vibrate()
		{
			vibrations++;
			Console.Out.WriteLine("Vibrate");
		}
	}
}
