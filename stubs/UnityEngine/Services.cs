// Stand-in for the Unity engine: time, input, GUI, saved preferences, web requests, the
// application and the device, as far as the scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>Simulated time: the engine adds one fixed step a frame, scaled by timeScale.</summary>
	public static class Time {
		public static float timeScale = 1;
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.step * timeScale; } }
	}

	public static class Screen {
		public static int width = 1280, height = 720;
		public static bool showCursor = true;
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public static class Input {
		public static bool GetKey(KeyCode key) { return Engine.held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Engine.up.Contains(key); }
	}

	public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7 }

	public class Event {
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
	}

	public static class GUI {
		public static Color color;
	}

	public static class GUILayout {
		static string last;

		public static void Label(string text) {
			if (text != last) Engine.Log("label \"" + text + "\"");
			last = text;
		}
	}

	/// <summary>Saved in a JSON file at Engine.prefsPath.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, string> data;
		static string loadedFrom;

		static Dictionary<string, string> Data {
			get {
				if (loadedFrom != Engine.prefsPath) {
					loadedFrom = Engine.prefsPath;
					data = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string>();
				}
				return data;
			}
		}

		public static string GetString(string key, string defaultValue = "") {
			string v;
			return Data.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { Data[key] = value; }
		public static void Save() { File.WriteAllText(loadedFrom, JsonSerializer.Serialize(Data)); }
	}

	/// <summary>
	/// A real HTTP request in the background: a POST of the bytes, or a GET without them. The next
	/// frame waits for it, so that simulated time does not outrun the network.
	/// </summary>
	public class WWW {
		static readonly HttpClient http = new HttpClient();
		internal static List<Task> pending = new List<Task>();
		volatile bool done;
		public string text, error;
		public bool isDone { get { return done; } }

		public WWW(string url, byte[] postData = null) {
			Engine.Log((postData == null ? "GET " : "POST ") + url + (postData == null ? "" : " (" + postData.Length + " bytes)"));
			pending.Add(Send(url, postData));
		}

		async Task Send(string url, byte[] postData) {
			try {
				var r = postData == null ? await http.GetAsync(url) : await http.PostAsync(url, new ByteArrayContent(postData));
				text = await r.Content.ReadAsStringAsync();
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}
	}

	public class AsyncOperation : YieldInstruction {
		internal string scene;
		public float progress;
		public bool isDone;
	}

	public static class Application {
		internal static bool quitting;

		/// <summary>The run ends after this frame.</summary>
		public static void Quit() { quitting = true; }
		public static void OpenURL(string url) { Engine.Log("open URL " + url); }

		/// <summary>Progress grows a tenth each frame; the scene is built after the frame that completes it.</summary>
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.loading = new AsyncOperation { scene = name }; }
	}

	public class ResourceRequest : AsyncOperation {
		internal Type type;
		internal int frame;
		public new bool isDone { get { return Engine.frame > frame; } }
		public Object asset { get { return isDone ? Engine.assets.FirstOrDefault(a => type.IsInstanceOfType(a) && a.name == scene && !a.destroyed) : null; } }
	}

	/// <summary>Finds, by name, an asset that the scenes made, from the next frame on.</summary>
	public static class Resources {
		public static ResourceRequest LoadAsync<T>(string path) where T : Object {
			return new ResourceRequest { scene = path, type = typeof(T), frame = Engine.frame };
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
	}

	/// <summary>There is no Java VM here: making one throws.</summary>
	public class AndroidJavaObject {
		public AndroidJavaObject(string className) { throw new NotSupportedException("no Java VM for " + className); }
		public T Call<T>(string method, params object[] args) { throw new NotSupportedException(); }
		public T GetStatic<T>(string field) { throw new NotSupportedException(); }
		public T CallStatic<T>(string method, params object[] args) { throw new NotSupportedException(); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
