// The start: does the engine's part for the game. It builds the scenes (Scenes.cs), loads
// "preface", presses the keys that the keys file (or standard input) lists, and runs frames on
// the engine stand-in, printing its log.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		var settings = new Settings();
		string keysFile = null;
		for (int i = 0; i < args.Length; i++) {
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i]) {
			case "--seconds": settings.seconds = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
			case "--seed": settings.seed = int.Parse(value); i++; break;
			case "--prefs": settings.prefs = value; i++; break;
			case "--stat-url": settings.statUrl = value; i++; break;
			case "--update-url": settings.updateUrl = value; i++; break;
			case "--key": settings.key = value; i++; break;
			default: keysFile = args[i]; break;
			}
		}
		// Each line: SECONDS KEY [HOLD], KEY a KeyCode name; # starts a comment.
		foreach (string line in (keysFile == null ? Console.In.ReadToEnd() : File.ReadAllText(keysFile)).Split('\n')) {
			string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			float hold = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0;
			Engine.Press(float.Parse(words[0], CultureInfo.InvariantCulture), (KeyCode)Enum.Parse(typeof(KeyCode), words[1]), hold);
		}
		Engine.echo = true;
		Scenes.Register(settings);
		Engine.LoadLevel("preface");
		Engine.Run(settings.seconds);
		return 0;
	}
}
