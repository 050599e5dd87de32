/*
 * The start of the game. It builds the scene, runs the frame loop at the game's 50 frames a second
 * and reads one command a line from standard input:
 *   KEY            a key name (Space, RightArrow, F, Z, Escape, ...) held for one frame
 *   KEY SECONDS    a key held for that long
 *   click X Y      a click of the mouse at screen position (X, Y)
 *   wait SECONDS   lets the game run
 *   quit
 * After each command it prints one line of what a player would see; the game's own log lines print
 * as they come. Stored data goes to files in the working folder, or in the folder given with
 * --data DIR, so a second start resumes the saved world.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	public const float FrameTime = 0.02f;

	public static void Main(string[] args) {
		string dataPath = args.Length == 2 && args[0] == "--data" ? args[1] : Directory.GetCurrentDirectory();
		Directory.CreateDirectory(dataPath);
		EngineHost.DataPath = dataPath;
		EngineHost.SceneLoader = Scene.Build;
		Scene.Build();
		Console.WriteLine(Scene.Status());
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			if (!Perform(words)) {
				Console.WriteLine("unknown command: " + line);
				continue;
			}
			Console.WriteLine(Scene.Status());
		}
		Run(FrameTime);
	}

	public static bool Perform(string[] words) {
		KeyCode key;
		if (words[0] == "wait" && words.Length == 2) {
			Run(Seconds(words[1]));
		} else if (words[0] == "click" && words.Length == 3) {
			EngineHost.SetMousePosition(new Vector3(Seconds(words[1]), Seconds(words[2]), 0f));
			EngineHost.MouseDown(0);
			Run(FrameTime);
			EngineHost.MouseUp(0);
			Run(FrameTime);
		} else if (Enum.TryParse(words[0], true, out key) && words.Length <= 2) {
			EngineHost.KeyDown(key);
			Run(words.Length == 2 ? Seconds(words[1]) : FrameTime);
			EngineHost.KeyUp(key);
			Run(FrameTime);
		} else {
			return false;
		}
		return true;
	}

	public static void Run(float seconds) {
		for (float time = 0f; time < seconds - 0.001f; time += FrameTime) {
			EngineHost.Step(FrameTime);
		}
	}

	static float Seconds(string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
