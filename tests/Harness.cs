// Runs the game the way the start joins it: the scenes that example/ builds, keys pressed
// through the engine stand-in's input, frames on simulated time, a fresh prefs file each time.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	public static Settings Settings(string url = "http://localhost:9") {
		return new Settings { statUrl = url, updateUrl = url, seed = 1, prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json") };
	}

	public static Settings Load(string scene = "play", Settings settings = null) {
		OneShotSound.ClearAll();
		settings = settings ?? Settings();
		Engine.quit = false;
		Engine.log.Clear();
		Scenes.Register(settings);
		Engine.LoadLevel(scene);
		Engine.Run(0.1f);
		return settings;
	}

	public static void Key(KeyCode key, float hold = 0, float after = 0.1f) {
		Engine.Press(Engine.now, key, hold);
		Engine.Run(hold + after);
	}

	/// <summary>OK on start, then the fade and the bird's entry.</summary>
	public static void StartRound() {
		Key(KeyCode.Return, 0, 2);
	}

	/// <summary>Puts a pooled copy of the template on the bird and runs a frame for the trigger.</summary>
	public static T Hit<T>(T template) where T : Component {
		T o = ObjectPool.Allocate(template);
		o.transform.position = Global.it.bird.transform.position;
		Engine.Run(0.02f);
		return o;
	}

	public static bool Logged(string text) {
		return Engine.log.Any(l => l.Contains(text));
	}

	public static int Score() {
		return int.Parse(Global.it.scoreHint.text.Substring(3));
	}

	public static object Call(string method, params object[] args) {
		return typeof(Global).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Global.it, args);
	}

	public static FieldInfo Field(string name) {
		return typeof(Global).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
	}

	public static int FreePort() {
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static Cover Cover { get { return Global.it.cover.GetComponent<Cover>(); } }
}
