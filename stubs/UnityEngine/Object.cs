// Stand-in for the Unity engine: objects, the hierarchy and the script base classes. What the
// engine does with them each frame is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum HideFlags { None = 0, HideInHierarchy = 1 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object {
		internal bool destroyed;
		public HideFlags hideFlags;
		public virtual string name { get; set; }

		public Object() {
			if (!(this is GameObject || this is Component)) Engine.assets.Add(this);
		}

		// A destroyed object compares equal to null and converts to false, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void DontDestroyOnLoad(Object o) { ((o as Component)?.gameObject ?? (GameObject)o).keep = true; }

		/// <summary>
		/// Destruction takes effect at once here: the object, and for a GameObject its whole tree
		/// and their components, compare equal to null as soon as this returns, and the root is
		/// unparented. Unity waits until after the current update loop.
		/// </summary>
		public static void Destroy(Object o) {
			GameObject go = o as GameObject;
			if (go == null) { o.destroyed = true; return; }
			var tree = go.Tree().ToList();
			foreach (var g in tree) {
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			foreach (var g in tree) Engine.Refresh(g, false);
			go.transform.parent = null;
		}

		/// <summary>
		/// Clones the whole tree; references that the clone's scripts hold into the tree point at
		/// the clones, and the clone wakes before this returns.
		/// </summary>
		public static Object Instantiate(Object original) {
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var made = new List<GameObject>();
			Engine.building++;
			GameObject root = Clone(go, null, map, made);
			root.transform.localPosition = go.transform.position;
			root.transform.localRotation = go.transform.rotation;
			foreach (var mb in map.Values.OfType<MonoBehaviour>()) {
				foreach (var f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					object v = f.GetValue(mb);
					Array a = v as Array;
					if (a != null) {
						a = (Array)a.Clone();
						for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
						f.SetValue(mb, a);
					} else {
						// A List or other non-array field is remapped as one reference, so the
						// clone shares the original's list object. Unity gives the clone its own
						// copy of a serialized list.
						f.SetValue(mb, Remap(v, map));
					}
				}
			}
			Engine.building--;
			if (root.active) Engine.Log("show " + root.name);
			foreach (var g in made) Engine.Refresh(g, false);
			return map[original];
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			Object o = v as Object, n;
			return o is object && map.TryGetValue(o, out n) ? n : v;
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made) {
			var dst = new GameObject(src.name + (parent == null ? "(Clone)" : "")) { layer = src.layer, tag = src.tag, active = src.active };
			made.Add(dst);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) {
				dst.transform._parent = parent;
				parent.children.Add(dst.transform);
			}
			foreach (var c in src.components.Where(c => !(c is Transform))) {
				Component k;
				if (c is MonoBehaviour) {
					k = (Component)Activator.CreateInstance(c.GetType());
					// Only public instance fields are copied onto the new script, so private
					// fields, even those Unity would copy because they are marked SerializeField,
					// start at their initial values in the clone.
					foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(k, f.GetValue(c));
				} else {
					k = (Component)c.MemberwiseClone();
				}
				dst.Attach(k);
				map[c] = k;
			}
			foreach (var t in src.transform.children.ToList()) Clone(t.gameObject, dst.transform, map, made);
			return dst;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name, params Type[] types) {
			this.name = name;
			Engine.objects.Add(this);
			transform = new Transform();
			Attach(transform);
			foreach (var t in types) AddComponent(t);
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)c);
		}

		internal IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.ToList().SelectMany(t => t.gameObject.Tree()));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(r.type) == null) AddComponent(r.type);
			}
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Engine.Refresh(this, false);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			Engine.Changed(this, before);
		}

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			Engine.Send(this, method, value, options == SendMessageOptions.RequireReceiver);
		}

		/// <summary>
		/// The options argument is ignored and no receiver is ever required. Unity, given
		/// RequireReceiver, reports an error when nothing in the tree handles the message.
		/// </summary>
		public void BroadcastMessage(string method, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (var g in Tree().Where(g => g.activeInHierarchy).ToList()) Engine.Send(g, method, null, false);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>() {
			return gameObject.Tree().Where(g => g == gameObject || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public void SendMessage(string method, object value = null) { gameObject.SendMessage(method, value); }
	}

	public class Transform : Component {
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
			set { localPosition = _parent == null ? value : Vector3.Divide(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent {
			get { return _parent; }
			set {
				if (ReferenceEquals(_parent, value)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool before = gameObject.activeInHierarchy;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				localScale = value == null ? s : Vector3.Divide(s, value.lossyScale);
				Engine.Changed(gameObject, before);
			}
		}

		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class YieldInstruction {
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal string name;
		internal bool stopped;
		internal int wakeFrame;
		internal float wakeTime;
		internal WWW www;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, live, started;
		internal List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string method, object value = null) {
			return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, method, value, true), method);
		}

		public void StopCoroutine(string method) {
			foreach (var c in routines.Where(c => c.name == method)) c.stopped = true;
		}

		public void StopAllCoroutines() {
			foreach (var c in routines) c.stopped = true;
		}

		public void Invoke(string method, float time) { Engine.invokes.Add(Tuple.Create(this, method, Time.time + time)); }
		public void CancelInvoke(string method) { Engine.invokes.RemoveAll(i => i.Item1 == this && i.Item2 == method); }
		public bool IsInvoking(string method) { return Engine.invokes.Any(i => i.Item1 == this && i.Item2 == method); }
	}
}
