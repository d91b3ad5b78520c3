// Stand-in for the host engine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption): lays out nothing.
// The host queues button clicks (by label) and text-field edits (by order of the field in one OnGUI pass).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		static readonly List<string> _clicks = new List<string>();
		static readonly Dictionary<int, string> _edits = new Dictionary<int, string>();
		static int _fieldIndex;

		// the texts of the labels and buttons drawn in the last frame
		public static readonly List<string> lastFrameLabels = new List<string>();

		public static void QueueClick(string label) { _clicks.Add(label); }
		public static void QueueEdit(int index, string text) { _edits[index] = text; }

		internal static void BeginFrame()
		{
			_fieldIndex = 0;
			lastFrameLabels.Clear();
		}

		// what nothing drew this frame is dropped
		internal static void EndFrame()
		{
			_clicks.Clear();
			_edits.Clear();
		}

		public static void Label(string text) { lastFrameLabels.Add(text); }

		public static bool Button(string text)
		{
			lastFrameLabels.Add(text);
			return _clicks.Remove(text);
		}

		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			string edit;
			if (_edits.TryGetValue(_fieldIndex++, out edit))
			{
				text = edit.Length > maxLength ? edit.Substring(0, maxLength) : edit;
			}
			return text;
		}

		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
	}
}
