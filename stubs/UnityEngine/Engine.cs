// Stand-in for the Unity engine: the player loop. It loads scenes that the start registers,
// runs frames on simulated time at a fixed step, calls the scripts' messages the way the engine
// does, and writes what a player would see or hear to a text log. This class is the stand-in's
// own; Unity has no such type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static float step = 1f / 60;
		public static float now;
		public static string prefsPath = "prefs.json";
		public static bool echo;
		public static bool quit;
		public static List<string> log = new List<string>();
		public static List<string> layers = new List<string> { "Default" };

		internal static float time;
		internal static int frame;
		internal static int building;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> assets = new List<Object>();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static HashSet<int> ignored = new HashSet<int>();
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static AsyncOperation loading;
		static List<Tuple<float, KeyCode, bool>> keys = new List<Tuple<float, KeyCode, bool>>();
		static List<Tuple<string, Action>> scenes = new List<Tuple<string, Action>>();
		static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();
		static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		/// <summary>Registers a scene's builder by name; the order of first registration gives the level index.</summary>
		public static void AddScene(string name, Action build) {
			int i = scenes.FindIndex(s => s.Item1 == name);
			if (i < 0) scenes.Add(Tuple.Create(name, build)); else scenes[i] = Tuple.Create(name, build);
		}

		/// <summary>
		/// The key goes down on the first frame at or after the time (seconds since the start) and
		/// up after hold seconds, at the earliest on the next frame.
		/// </summary>
		public static void Press(float at, KeyCode key, float hold = 0) {
			keys.Add(Tuple.Create(at, key, true));
			keys.Add(Tuple.Create(at + hold, key, false));
			keys = keys.OrderBy(k => k.Item1).ToList();
		}

		/// <summary>
		/// Destroys the objects of the scene before, but those kept on load, builds the named one,
		/// wakes its objects in creation order and tells the kept ones.
		/// </summary>
		public static void LoadLevel(string name) {
			var kept = objects.Where(g => !g.destroyed && g.transform.parent == null && g.keep).SelectMany(g => g.Tree()).ToList();
			foreach (var g in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keep).ToList()) Object.Destroy(g);
			int first = objects.Count, level = scenes.FindIndex(s => s.Item1 == name);
			building++;
			scenes[level].Item2();
			building--;
			Log("scene " + name + " loaded");
			foreach (var g in objects.Skip(first).ToList()) Refresh(g, false);
			foreach (var g in kept) Send(g, "OnLevelWasLoaded", level, false);
		}

		/// <summary>Runs frames for the given seconds, or until the game quits.</summary>
		public static void Run(float seconds) {
			for (float end = now + seconds - step * 0.5f; now < end && !quit;) Frame();
		}

		public static void Frame() {
			System.Threading.Tasks.Task.WaitAll(WWW.pending.ToArray(), 10000);
			WWW.pending.Clear();
			frame++;
			now += step;
			time += step * Time.timeScale;
			down.Clear();
			up.Clear();
			while (keys.Count > 0 && keys[0].Item1 <= now + 1e-4f && (keys[0].Item3 || !down.Contains(keys[0].Item2))) {
				var k = keys[0];
				keys.RemoveAt(0);
				if (k.Item3 ? held.Add(k.Item2) : held.Remove(k.Item2)) (k.Item3 ? down : up).Add(k.Item2);
			}
			Event.current = new Event { type = down.Count > 0 ? EventType.KeyDown : up.Count > 0 ? EventType.KeyUp : EventType.Repaint, keyCode = down.Concat(up).FirstOrDefault() };
			Physics();
			foreach (var b in behaviours.ToList()) {
				if (b.live && !b.started) {
					b.started = true;
					var r = Call(b, "Start", null, false) as IEnumerator;
					if (r != null) StartCoroutine(b, r, null);
				}
			}
			foreach (var b in behaviours.Where(b => b.live && b.started).ToList()) {
				if (b.live) Call(b, "Update", null, false);
			}
			for (Tuple<MonoBehaviour, string, float> i; (i = invokes.Where(v => v.Item3 <= time).OrderBy(v => v.Item3).FirstOrDefault()) != null;) {
				invokes.Remove(i);
				if (!i.Item1.destroyed) Call(i.Item1, i.Item2, null, true);
			}
			foreach (var b in behaviours.ToList()) {
				foreach (var c in b.routines.ToList()) {
					if (!c.stopped && frame >= c.wakeFrame && time >= c.wakeTime && (c.www == null || c.www.isDone)) Step(c);
				}
				b.routines.RemoveAll(c => c.stopped);
			}
			foreach (var b in behaviours.Where(b => b.live).ToList()) Call(b, "OnGUI", null, false);
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(g => g.destroyed);
			invokes.RemoveAll(i => i.Item1.destroyed);
			if (loading != null && (loading.progress += 0.1f) >= 0.99f) {
				var op = loading;
				loading = null;
				LoadLevel(op.scene);
				op.progress = 1;
				op.isDone = true;
			}
			if (Application.quitting && !quit) {
				foreach (var b in behaviours.Where(b => b.live).ToList()) Call(b, "OnApplicationQuit", null, false);
				Log("quit");
				Application.quitting = false;
				quit = true;
			}
		}

		static void Physics() {
			foreach (var body in objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic).ToList()) {
				body.velocity = new Vector2(body.velocity.x, body.velocity.y - 9.81f * body.gravityScale * Time.deltaTime);
				body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				body.transform.Rotate(Vector3.forward, body.angularVelocity * Time.deltaTime);
			}
			var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<CircleCollider2D>()).Where(c => c.on).ToList();
			touching.RemoveWhere(p => !live.Contains(p.Item1) || !live.Contains(p.Item2));
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					CircleCollider2D a = live[i], b = live[j];
					// A hit handled earlier this frame may have turned either one off.
					if (!a.on || !b.on || a.gameObject == b.gameObject || ignored.Contains(a.gameObject.layer * 32 + b.gameObject.layer)) continue;
					var pair = Tuple.Create((Collider2D)a, (Collider2D)b);
					Vector3 d = a.transform.position - b.transform.position;
					if (new Vector2(d.x, d.y).magnitude >= a.worldRadius + b.worldRadius) {
						touching.Remove(pair);
					} else if (touching.Add(pair)) {
						Send(a.gameObject, "OnTriggerEnter2D", b, false);
						Send(b.gameObject, "OnTriggerEnter2D", a, false);
					}
				}
			}
		}

		internal static void Log(string line) {
			if (building > 0) return;
			line = string.Format("{0,7:0.00} {1}", now, line);
			log.Add(line);
			if (echo) Console.WriteLine(line);
		}

		/// <summary>A text set on a TextMesh or GUIText: logged when it changes.</summary>
		internal static string Text(Component c, string old, string value) {
			if (old != value) Log(c.name + " text \"" + value + "\"");
			return value;
		}

		/// <summary>After a change of activeSelf or parent: logs show or hide, then wakes, enables or disables.</summary>
		internal static void Changed(GameObject go, bool before) {
			if (go.destroyed) return;
			if (go.activeInHierarchy != before && go.hideFlags == HideFlags.None) Log((before ? "hide " : "show ") + go.name);
			Refresh(go, true);
		}

		/// <summary>
		/// Awake once and OnEnable when a behaviour becomes active in the hierarchy; OnDisable and
		/// its coroutines stopped when it stops being active or is destroyed.
		/// </summary>
		internal static void Refresh(GameObject go, bool deep) {
			if (building > 0) return;
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) {
				if (b.enabled && !b.destroyed && go.activeInHierarchy) {
					if (!b.awoken) {
						b.awoken = true;
						Call(b, "Awake", null, false);
					}
					if (b.live || !go.activeInHierarchy) continue;
					b.live = true;
					Call(b, "OnEnable", null, false);
				} else if (b.live) {
					b.live = false;
					b.StopAllCoroutines();
					Call(b, "OnDisable", null, false);
				}
			}
			if (deep) foreach (var t in go.transform.children.ToList()) Refresh(t.gameObject, true);
		}

		internal static MethodInfo Find(Type type, string name) {
			var key = Tuple.Create(type, name);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				}
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a script's method by name, private ones too, with the value when it takes one.</summary>
		internal static object Call(MonoBehaviour b, string name, object value, bool require) {
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) {
				if (require) throw new MissingMethodException(b.GetType().Name, name);
				return null;
			}
			return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { value } : null, null);
		}

		internal static void Send(GameObject go, string name, object value, bool require) {
			var targets = go.components.OfType<MonoBehaviour>().Where(b => Find(b.GetType(), name) != null).ToList();
			if (targets.Count == 0 && require) Log("error: no receiver for " + name + " on " + go.name);
			foreach (var b in targets) Call(b, name, value, false);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name) {
			var c = new Coroutine { routine = routine, name = name };
			if (!b.gameObject.activeInHierarchy) {
				Log("error: coroutine " + name + " not started, " + b.name + " is inactive");
				return c;
			}
			b.routines.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
		static void Step(Coroutine c) {
			if (!c.routine.MoveNext()) {
				c.stopped = true;
				return;
			}
			object y = c.routine.Current;
			c.wakeFrame = frame + 1;
			c.wakeTime = y is WaitForSeconds ? time + ((WaitForSeconds)y).seconds : 0;
			c.www = y as WWW;
		}
	}
}
