// Stand-in for the Unity engine: the built-in components and assets that the scripts use. Setters
// that a player would notice (a renderer on or off, a sprite, a text, a sound) write to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Renderer : Component {
		bool _enabled = true;
		public string sortingLayerName;
		public int sortingOrder;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled != value) Engine.Log(name + " renderer " + (value ? "on" : "off"));
				_enabled = value;
			}
		}

		/// <summary>
		/// This returns a zero-size box at the object's position, while Unity's Renderer.bounds
		/// encloses the rendered geometry; only SpriteRenderer overrides it here.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer {
	}

	public class ParticleSystemRenderer : Renderer {
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component {
	}

	public class SpriteRenderer : Renderer {
		Sprite _sprite;
		public Color color = Color.white;

		public Sprite sprite {
			get { return _sprite; }
			set {
				if (!ReferenceEquals(_sprite, value)) Engine.Log(name + " sprite " + (value == null ? "none" : value.name));
				_sprite = value;
			}
		}

		public override Bounds bounds {
			get {
				if (_sprite == null) return base.bounds;
				Vector3 s = transform.lossyScale;
				s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				return new Bounds(transform.position + Vector3.Scale(_sprite.bounds.center, s), Vector3.Scale(_sprite.bounds.size, s));
			}
		}
	}

	public class Texture2D : Object {
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture;
		Rect rect;
		Vector2 pivot;
		float pixelsPerUnit;

		public Bounds bounds {
			get {
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
				return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y), size);
			}
		}

		/// <summary>The pivot is a fraction of the rect; a created sprite is named after its texture and size.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
			return new Sprite {
				texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit,
				name = string.Format("{0} {1:0}x{2:0}", texture.name, rect.width, rect.height)
			};
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component {
		string _text;
		public Color color = Color.white;

		public string text {
			get { return _text; }
			set { _text = Engine.Text(this, _text, value); }
		}
	}

	public class GUIText : Behaviour {
		string _text;

		public string text {
			get { return _text; }
			set { _text = Engine.Text(this, _text, value); }
		}
	}

	public class Animator : Behaviour {
		public void Play(string state) { Engine.Log(name + " animates " + state); }
	}

	public class AudioClip : Object {
		public float length { get; private set; }

		/// <summary>
		/// Only the name and length are kept, and channels and stream are ignored; Unity also holds
		/// the clip's sample data.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>The speakers are the log: what is played, paused and stopped.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		bool playing;

		public void Play() {
			playing = true;
			Engine.Log(name + " plays " + (clip == null ? "nothing" : clip.name));
		}

		public void Pause() {
			if (playing) Engine.Log(name + " paused");
			playing = false;
		}

		public void Stop() {
			if (playing) Engine.Log(name + " stopped");
			playing = false;
		}
	}

	public class Rigidbody2D : Component {
		public bool isKinematic;
		public float gravityScale = 1;
		public Vector2 velocity;
		public float angularVelocity;
	}

	public class Collider2D : Behaviour {
		internal bool on { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal float worldRadius { get { return radius * Math.Abs(transform.lossyScale.x); } }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public float aspect = 16f / 9;

		/// <summary>
		/// Picks the first camera found on any active object, in creation order. Unity picks the
		/// first enabled camera tagged MainCamera, and this stub checks neither the tag nor whether
		/// the camera is enabled.
		/// </summary>
		public static Camera main {
			get { return Engine.objects.Where(g => g.activeInHierarchy && !g.destroyed).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public static class Physics2D {
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) {
			foreach (int k in new[] { a * 32 + b, b * 32 + a }) {
				if (ignore) Engine.ignored.Add(k); else Engine.ignored.Remove(k);
			}
		}
	}

	public static class LayerMask {
		public static int NameToLayer(string name) { return Engine.layers.IndexOf(name); }
	}
}
