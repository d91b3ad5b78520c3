using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>One line of the host's screen output: a label or a button, at stage coordinates.</summary>
public class Item
{
	public string kind, text;
	public float x, y;

	public override string ToString() { return kind + " " + text + " at (" + x + ", " + y + ")"; }
}

/// <summary>
/// Drives the host program the way a player would: a command a line on its input, its output
/// read back. By default the host runs as its own process on a fresh data folder, so every session
/// starts with fresh game singletons; a session can also run the host inside the test process
/// (once per process, for switches only a test's own call may set).
/// </summary>
public sealed class Session : IDisposable
{
	public const float HalfWidth = 320, HalfHeight = 568;
	const string Marker = "frames 0";

	public readonly string dir;
	public readonly StringBuilder log = new StringBuilder();
	readonly BlockingCollection<string> _output = new BlockingCollection<string>();
	readonly Process _process;
	readonly BlockingCollection<string> _input;
	readonly Thread _thread;
	TextReader _oldIn;
	TextWriter _oldOut;

	public Session(string dataDir = null, bool inProcess = false)
	{
		dir = dataDir ?? NewDataDir();
		if (inProcess)
		{
			_input = new BlockingCollection<string>();
			_oldIn = Console.In;
			_oldOut = Console.Out;
			Console.SetIn(new QueueReader(_input));
			Console.SetOut(new LineWriter(_output));
			MethodInfo main = Assembly.Load("Host").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			_thread = new Thread(() =>
			{
				try { main.Invoke(null, new object[] { new[] { "--data", dir } }); }
				catch (Exception e) { _output.Add("host failed: " + e); }
				_output.CompleteAdding();
			});
			_thread.Start();
			return;
		}
		ProcessStartInfo info = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(dir);
		_process = Process.Start(info);
		_process.OutputDataReceived += (s, e) => { if (e.Data != null) _output.Add(e.Data); else _output.CompleteAdding(); };
		_process.ErrorDataReceived += (s, e) => { if (e.Data != null) _output.Add("stderr: " + e.Data); };
		_process.BeginOutputReadLine();
		_process.BeginErrorReadLine();
	}

	// Every data folder of this test run, removed when the run ends.
	static readonly string _root = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));

	static Session()
	{
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(_root, true); } catch (Exception) { } };
	}

	public static string NewDataDir()
	{
		return Directory.CreateDirectory(Path.Combine(_root, Guid.NewGuid().ToString("N"))).FullName;
	}

	/// <summary>Runs the commands (one a line) and returns what they printed.</summary>
	public string Do(string commands)
	{
		foreach (string line in commands.Split('\n'))
			Send(line.Trim());
		Send(Marker);
		StringBuilder result = new StringBuilder();
		string outLine;
		while (_output.TryTake(out outLine, TimeSpan.FromSeconds(120)))
		{
			if (outLine == "> " + Marker)
				return result.ToString();
			result.AppendLine(outLine);
			log.AppendLine(outLine);
		}
		throw new Exception("the host stopped answering; its output:\n" + Tail(log.ToString()));
	}

	void Send(string line)
	{
		if (_input != null)
			_input.Add(line);
		else
			_process.StandardInput.WriteLine(line);
	}

	/// <summary>The visible labels and buttons, in draw order (the front-most last).</summary>
	public List<Item> Screen()
	{
		List<Item> items = new List<Item>();
		Regex rx = new Regex(@"^(label|button) (.*) at \((-?[\d.]+), (-?[\d.]+)\)$");
		foreach (string line in Do("screen").Split('\n'))
		{
			Match m = rx.Match(line.TrimEnd('\r'));
			if (!m.Success)
				continue;
			string text = m.Groups[2].Value.Trim();
			if (m.Groups[1].Value == "label")
				text = text.Substring(1, text.Length - 2);
			items.Add(new Item { kind = m.Groups[1].Value, text = text,
				x = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), y = float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) });
		}
		return items;
	}

	public static bool OnScreen(Item item)
	{
		return Math.Abs(item.x) <= HalfWidth && Math.Abs(item.y) <= HalfHeight;
	}

	/// <summary>The front-most button whose line holds the given part (a badge, an element or "text").</summary>
	public Item Button(string part)
	{
		List<Item> screen = Screen();
		Item item = screen.LastOrDefault(i => i.kind == "button" && i.text.Contains(part));
		Assert.True(item != null, "no button with " + part + " on the screen:\n" + string.Join("\n", screen));
		return item;
	}

	/// <summary>Whether a visible label shows this text, on the screen.</summary>
	public bool Shows(string text)
	{
		return Screen().Any(i => i.kind == "label" && i.text == text && OnScreen(i));
	}

	/// <summary>Taps the item as a finger would; a player can only touch what is on the screen.</summary>
	public string Tap(Item item)
	{
		Assert.True(OnScreen(item), "off the screen, a player cannot touch it: " + item);
		return Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}\nwait 0.5", item.x, item.y));
	}

	public string TapButton(string part) { return Tap(Button(part)); }

	/// <summary>The host's status line: state, score, coins, level.</summary>
	public (string state, long score, long coins, int level) Status()
	{
		Match m = Regex.Match(Do("status"), @"state (\w+), score (-?\d+), coins (-?\d+), level (\d+)");
		Assert.True(m.Success, "no status line");
		return (m.Groups[1].Value, long.Parse(m.Groups[2].Value), long.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value));
	}

	/// <summary>Waits in steps of game time until the condition holds; false when it never did.</summary>
	public bool WaitUntil(Func<bool> condition, float seconds, float step = 0.5f, string each = null)
	{
		for (float t = 0; t < seconds; t += step)
		{
			if (condition())
				return true;
			Do((each != null ? each + "\n" : "") + "wait " + step.ToString(CultureInfo.InvariantCulture));
		}
		return condition();
	}

	/// <summary>
	/// Holds the finger down on the lower half, firing, and sweeps the cannon from side to side
	/// (picking up coins and power-ups) until the status meets the condition; false when it never
	/// did. With again, a finished round is tapped away and a new one started, as a player would.
	/// </summary>
	public bool Play(Func<(string state, long score, long coins, int level), bool> until, float seconds = 180, bool again = false, float step = 1, float sweep = 250)
	{
		Do("down 0 -400");
		for (int i = 0; i * step < seconds; i++)
		{
			// to and fro, 4 seconds a round trip
			float x = sweep * (1 - 4 * Math.Abs((i * step / 4) % 1 - 0.5f));
			Do(string.Format(CultureInfo.InvariantCulture, "move {0} -400\nwait {1}", x, step));
			var status = Status();
			if (until(status))
				return true;
			if (again && (status.state == "Over" || status.state == "Idle" || status.state == "Playing_Done"))
			{
				// Tap the result away; close a dialog (a theme unlocked) with its OK.
				Do("up\nwait 2");
				Item ok = Screen().LastOrDefault(i => i.kind == "button" && i.text.EndsWith("\"OK\""));
				if (ok != null)
					Tap(ok);
				Do("tap 0 -400\nwait 1\ndown 0 -400");
			}
		}
		return false;
	}

	/// <summary>Plays until a ball hits the cannon; answers the state that follows.</summary>
	public string PlayUntilHit()
	{
		Play(status => status.state != "Playing");
		return Status().state;
	}

	/// <summary>A saved value: the JSON stored under the key in the PlayerPrefs file.</summary>
	public static JsonNode Saved(string dir, string key)
	{
		JsonNode prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "playerprefs.json")));
		return JsonNode.Parse((string)prefs[key]);
	}

	/// <summary>Writes a value (an object written as JSON) under the key in the PlayerPrefs file.</summary>
	public static void Save(string dir, string key, object value)
	{
		string path = Path.Combine(dir, "playerprefs.json");
		JsonObject prefs = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
		prefs[key] = value as string ?? JsonSerializer.Serialize(value);
		File.WriteAllText(path, prefs.ToJsonString());
	}

	/// <summary>A date as the game stores it (local time, whole seconds).</summary>
	public static object Date(DateTime d)
	{
		return new { y = d.Year, m = d.Month, d = d.Day, hh = d.Hour, mm = d.Minute, ss = d.Second };
	}

	static string Tail(string s) { return s.Length > 4000 ? s.Substring(s.Length - 4000) : s; }

	public void Dispose()
	{
		// GAME_TEST_LOG names a folder that gets each session's output (to look into a failure).
		string logDir = Environment.GetEnvironmentVariable("GAME_TEST_LOG");
		if (logDir != null)
			File.WriteAllText(Path.Combine(logDir, Guid.NewGuid().ToString("N") + ".log"), new StackTrace() + "\n" + log);
		try
		{
			Send("quit");
			if (_process != null && !_process.WaitForExit(10000))
				_process.Kill();
			if (_thread != null)
				_thread.Join(10000);
		}
		catch (Exception) { }
		if (_oldIn != null)
		{
			Console.SetIn(_oldIn);
			Console.SetOut(_oldOut);
		}
	}

	class QueueReader : TextReader
	{
		readonly BlockingCollection<string> _lines;
		public QueueReader(BlockingCollection<string> lines) { _lines = lines; }
		public override string ReadLine() { return _lines.Take(); }
	}

	class LineWriter : TextWriter
	{
		readonly BlockingCollection<string> _lines;
		readonly StringBuilder _line = new StringBuilder();
		public LineWriter(BlockingCollection<string> lines) { _lines = lines; }
		public override Encoding Encoding { get { return Encoding.UTF8; } }
		public override void Write(char c)
		{
			if (c == '\n')
			{
				_lines.Add(_line.ToString().TrimEnd('\r'));
				_line.Clear();
			}
			else
				_line.Append(c);
		}
	}
}
