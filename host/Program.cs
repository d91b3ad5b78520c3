// The example that does the engine's part: it starts BallBlastMain on a GameObject, runs frames,
// feeds touches and shows the screen as text. Commands, one a line, come from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using JalneRen;
using UnityEngine;

static class Program
{
	static Vector2 _touch;

	static void Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data")
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", args[i + 1]);
			else if (args[i] == "--size")
			{
				string[] size = args[i + 1].Split('x');
				Screen.width = int.Parse(size[0]);
				Screen.height = int.Parse(size[1]);
			}
		}

		new GameObject("Main").AddComponent<BallBlastMain>();
		// The first frame starts it, the second is its first full frame.
		Frames(2);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			switch (a[0])
			{
				case "quit": return;
				case "frames": Frames(int.Parse(a[1])); break;
				case "wait": Frames(Seconds(a[1])); break;
				case "down": Touch(FTouchPhase.Began, a); break;
				case "move": Touch(FTouchPhase.Moved, a); break;
				case "up": Touch(FTouchPhase.Ended, a); break;
				case "tap": Touch(FTouchPhase.Began, a); Touch(FTouchPhase.Ended, a); break;
				case "hold": Touch(FTouchPhase.Began, a); Frames(Seconds(a[3])); Touch(FTouchPhase.Ended, a); break;
				case "gui": GUILayout.QueueClick(Rest(line, 1)); Frames(1); break;
				case "field": GUILayout.QueueEdit(int.Parse(a[1]), Rest(line, 2)); Frames(1); break;
				case "away": PlayerLoop.ApplicationPause(true); break;
				case "back": PlayerLoop.ApplicationPause(false); Frames(1); break;
				case "screen": PrintScreen(); break;
				case "sprites": foreach (FStage stage in Futile.stages) PrintSprites(stage, a[1], 1); break;
				case "status":
					Console.WriteLine("state " + (GameStates)BallBlastGame.instance.state + ", score " + Stats.instance.scoreGame
						+ ", coins " + Stats.instance.coinsBalance + ", level " + Stats.instance.currentLevel);
					break;
				default: Console.WriteLine("unknown command: " + a[0]); break;
			}
		}
	}

	// The line after its first n words, spaces inside kept.
	static string Rest(string line, int n)
	{
		string[] parts = line.Trim().Split(' ', n + 1, StringSplitOptions.RemoveEmptyEntries);
		return parts.Length > n ? parts[n] : string.Empty;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static int Seconds(string s) { return (int)Math.Round(Number(s) * 60); }

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			PlayerLoop.RunFrame();
	}

	// Queues the touch (at X Y when given, else where the finger last was) and runs one frame.
	static void Touch(FTouchPhase phase, string[] a)
	{
		if (a.Length >= 3)
			_touch = new Vector2(Number(a[1]), Number(a[2]));
		Futile.touchManager.QueueTouch(phase, _touch);
		Frames(1);
	}

	static void PrintScreen()
	{
		foreach (FStage stage in Futile.stages)
			PrintNode(stage, 1);
		// The tester panel's labels and buttons (the list is empty while no panel is open).
		foreach (string label in GUILayout.lastFrameLabels)
			Console.WriteLine("gui: " + label);
	}

	static void PrintNode(FNode node, float alpha)
	{
		alpha *= node.alpha;
		if (!node.isVisible || alpha <= 0)
			return;
		string text = Text(node);
		FButton button = node as FButton;
		if (button != null)
		{
			// A button shows as one line: its element, the icons and texts inside it.
			List<string> parts = new List<string>();
			Collect(button, button.sprite, 1, parts);
			Console.WriteLine("button " + button.sprite.element.name + " " + string.Join(" ", parts) + Position(button));
			return;
		}
		if (text != null)
			Console.WriteLine("label \"" + text + "\"" + Position(node));
		FContainer container = node as FContainer;
		if (container != null)
			for (int i = 0; i < container.GetChildCount(); i++)
				PrintNode(container.GetChildAt(i), alpha);
	}

	// Every visible sprite of the art element, with its position and own scale.
	static void PrintSprites(FNode node, string element, float alpha)
	{
		alpha *= node.alpha;
		if (!node.isVisible || alpha <= 0)
			return;
		FSprite sprite = node as FSprite;
		if (sprite != null && sprite.element.name == element)
			Console.WriteLine("sprite " + element + Position(node) + string.Format(CultureInfo.InvariantCulture, " scale {0:0.###}", sprite.scale));
		FContainer container = node as FContainer;
		if (container != null)
			for (int i = 0; i < container.GetChildCount(); i++)
				PrintSprites(container.GetChildAt(i), element, alpha);
	}

	static void Collect(FContainer container, FSprite own, float alpha, List<string> parts)
	{
		for (int i = 0; i < container.GetChildCount(); i++)
		{
			FNode node = container.GetChildAt(i);
			if (!node.isVisible || alpha * node.alpha <= 0)
				continue;
			string text = Text(node);
			if (text != null)
				parts.Add("\"" + text + "\"");
			else if (node is FSprite && node != own)
				parts.Add("[" + ((FSprite)node).element.name + "]");
			if (node is FContainer)
				Collect((FContainer)node, own, alpha * node.alpha, parts);
		}
	}

	static string Text(FNode node)
	{
		if (node is FLabel)
			return ((FLabel)node).text;
		if (node is NMLabel)
			return ((NMLabel)node).text;
		return null;
	}

	static string Position(FNode node)
	{
		Vector2 p = node.LocalToGlobal(Vector2.zero);
		return string.Format(CultureInfo.InvariantCulture, " at ({0:0.#}, {1:0.#})", p.x, p.y);
	}
}
