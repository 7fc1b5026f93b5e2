// Stand-in for the Unity engine, which can't run here. It holds only the members that the scripts in
// src/ call, and Host, with which the example (example/) builds scenes, runs frames and switches scenes.
// No renderer, physics engine or device: objects are points, a frame is a fixed step of time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// Copies the original's object with its children and components (field values copied), places
		/// it with no parent and wakes it at once. Returns the copy's component of the original's type.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var source = original as GameObject ?? ((Component)original).gameObject;
			var copy = Copy (source, null);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Wake (copy);
			return original is GameObject ? copy : copy.GetComponent (original.GetType ());
		}

		static GameObject Copy (GameObject source, Transform parent) {
			var copy = new GameObject (source.name);
			copy.active = source.active;
			copy.transform.parent = parent;
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (var component in source.components)
				if (!(component is Transform))
					copy.Attach (component.Clone ());
			foreach (var child in source.transform.children)
				Copy (child.gameObject, copy.transform);
			return copy;
		}
	}

	public class GameObject : Object {
		internal bool active = true;
		internal readonly List<Component> components = new List<Component> ();
		public readonly Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Host.objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>An object that comes to be active in the hierarchy wakes its scripts and its children's.</summary>
		public void SetActive (bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Host.Wake (this);
		}

		public T GetComponent<T> () {
			foreach (var component in components)
				if (component is T found)
					return found;
			return default (T);
		}

		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }

		internal Component GetComponent (Type type) { return components.Find (type.IsInstanceOfType); }

		public T AddComponent<T> () where T : Component, new () { return (T)Attach (new T ()); }

		internal Component Attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			return component;
		}
	}

	public class Component : Object {
		public string tag = "Untagged";
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		internal virtual Component Clone () { return (Component)MemberwiseClone (); }
	}

	public class Behaviour : Component { }

	/// <summary>A script: Host calls its private methods Awake, OnEnable, Start, Update and LateUpdate by name.</summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		/// <summary>Runs the routine to its first yield now; Host goes on with it each frame.</summary>
		public void StartCoroutine (IEnumerator routine) {
			var running = new Routine { owner = this, body = routine };
			Host.routines.Add (running);
			Host.Step (running);
		}

		public void StopCoroutine (IEnumerator routine) { Host.routines.RemoveAll (r => r.body == routine); }

		/// <summary>Stops only routines started by name, and nothing starts one by name here.</summary>
		public void StopCoroutine (string methodName) { }

		internal override Component Clone () {
			var copy = (MonoBehaviour)base.Clone ();
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		public float wait;
	}

	public class Transform : Component {
		Transform up;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Transform parent {
			get { return up; }
			set {
				if (up != null)
					up.children.Remove (this);
				up = value;
				if (value != null)
					value.children.Add (this);
			}
		}

		/// <summary>The local z axis turned by the rotation.</summary>
		public Vector3 forward {
			get {
				var q = rotation;
				return new Vector3 (2 * (q.x * q.z + q.w * q.y), 2 * (q.y * q.z - q.w * q.x), 1 - 2 * (q.x * q.x + q.y * q.y));
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }
		public Transform FindChild (string name) { return children.Find (child => child.gameObject.name == name); }
	}

	public class Collider : Component { }

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color (1, 0, 0, 1); } }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
	}

	public static class Physics {
		public static Collider[] OverlapSphere (Vector3 position, float radius) {
			return Host.Colliders ().Where (c => (c.transform.position - position).magnitude <= radius).ToArray ();
		}

		/// <summary>Colliders are points here: the ray hits the nearest one that lies within half a unit of it.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default (RaycastHit);
			var direction = ray.direction * (1 / ray.direction.magnitude);
			foreach (var c in Host.Colliders ()) {
				var to = c.transform.position - ray.origin;
				float along = to.x * direction.x + to.y * direction.y + to.z * direction.z;
				var point = ray.origin + direction * along;
				if (along >= 0 && along <= maxDistance && (c.transform.position - point).magnitude <= 0.5f) {
					maxDistance = along;
					hitInfo = new RaycastHit { collider = c, point = point };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public static class Mathf {
		public static float Clamp01 (float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
	}

	public static class Random {
		static readonly System.Random source = new System.Random ();
		/// <summary>From min up to, and not with, max.</summary>
		public static int Range (int min, int max) { return source.Next (min, max); }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static bool GetKey (KeyCode key) { return Host.keys.Contains (key); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application {
		/// <summary>A desktop player: the scripts' Android-only lines are skipped.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void Quit () { Host.quitting = true; }
		public static void OpenURL (string url) { Console.WriteLine ("Opens " + url); }
	}

	public static class Screen {
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	/// <summary>Kept in memory for the run; a missing key reads as 0 or "".</summary>
	public static class PlayerPrefs {
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object> ();
		public static int GetInt (string key) { return values.TryGetValue (key, out var value) && value is int number ? number : 0; }
		public static string GetString (string key) { return values.TryGetValue (key, out var value) && value is string text ? text : ""; }
		public static void SetInt (string key, int value) { values [key] = value; }
		public static void SetString (string key, string value) { values [key] = value; }
		public static bool HasKey (string key) { return values.ContainsKey (key); }
	}

	public static class QualitySettings {
		static int level;
		public static void SetQualityLevel (int index) { level = index; }
		public static int GetQualityLevel () { return level; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		/// <summary>Draws nothing: there is no renderer.</summary>
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public void PlayOneShot (AudioClip clip) { Console.WriteLine ("Plays " + clip.name); }
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>A scene loading: progress rises each frame and holds at 0.9 until activation is allowed.</summary>
	public class AsyncOperation {
		internal string scene;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public class HideInInspector : Attribute { }

	/// <summary>
	/// The player's loop, for the example: a builder per scene name, the current scene's objects, and
	/// frames of a fixed step. Only objects active in the hierarchy get messages and are found by Physics.
	/// </summary>
	public static class Host {
		public const float step = 0.02f;
		public static string scene { get; private set; }
		public static bool quitting { get; internal set; }
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Routine> routines = new List<Routine> ();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		internal static string pending;
		internal static AsyncOperation loading;
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		static bool live;

		public static void Register (string scene, Action build) { builders [scene] = build; }

		/// <summary>A new run: nothing stored, normal time, and the first scene.</summary>
		public static void Start (string firstScene) {
			PlayerPrefs.values.Clear ();
			Time.timeScale = 1f;
			quitting = false;
			Switch (firstScene);
		}

		/// <summary>Holds the key down for the next frame.</summary>
		public static void Hold (KeyCode key) { keys.Add (key); }

		public static List<GameObject> active { get { return objects.Where (o => o.activeInHierarchy).ToList (); } }

		/// <summary>
		/// Start for new scripts, Update, coroutines, LateUpdate; then a scene asked for replaces this one.
		/// Returns whether it did.
		/// </summary>
		public static bool Frame () {
			Time.deltaTime = step * Time.timeScale;
			var running = routines.ToList ();
			var scripts = active.SelectMany (o => o.GetComponents<MonoBehaviour> ()).ToList ();
			foreach (var script in scripts)
				if (!script.started && script.gameObject.activeInHierarchy) {
					script.started = true;
					Send (script, "Start");
				}
			foreach (var script in scripts)
				if (script.gameObject.activeInHierarchy)
					Send (script, "Update");
			foreach (var routine in running)
				if (routines.Contains (routine)) {
					if (!routine.owner.gameObject.activeInHierarchy)
						routines.Remove (routine);
					else if ((routine.wait -= Time.deltaTime) <= 0)
						Step (routine);
				}
			foreach (var script in scripts)
				if (script.gameObject.activeInHierarchy)
					Send (script, "LateUpdate");
			keys.Clear ();
			if (loading != null) {
				if (loading.allowSceneActivation && loading.progress == 0.9f) {
					loading.progress = 1f;
					loading.isDone = true;
					pending = loading.scene;
				} else {
					loading.progress = Math.Min (loading.progress + 0.3f, 0.9f);
				}
			}
			if (pending == null)
				return false;
			Switch (pending);
			return true;
		}

		static void Switch (string name) {
			live = false;
			objects.Clear ();
			routines.Clear ();
			loading = null;
			pending = null;
			scene = name;
			if (builders.TryGetValue (name, out var build))
				build ();
			live = true;
			foreach (var o in active)
				foreach (var script in o.GetComponents<MonoBehaviour> ())
					if (!script.awoken)
						Enable (script);
		}

		internal static void Wake (GameObject o) {
			if (!live || !o.activeInHierarchy)
				return;
			foreach (var script in o.GetComponents<MonoBehaviour> ())
				Enable (script);
			foreach (var child in o.transform.children.ToList ())
				Wake (child.gameObject);
		}

		static void Enable (MonoBehaviour script) {
			if (!script.awoken) {
				script.awoken = true;
				Send (script, "Awake");
			}
			Send (script, "OnEnable");
		}

		/// <summary>As in Unity, a script's exception is logged and the game goes on.</summary>
		static void Send (MonoBehaviour script, string message) {
			var method = script.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				method?.Invoke (script, null);
			} catch (TargetInvocationException e) {
				Console.WriteLine (script.GetType ().Name + "." + message + ": " + e.InnerException.Message);
			}
		}

		internal static void Step (Routine routine) {
			if (routine.body.MoveNext ())
				routine.wait = routine.body.Current is WaitForSeconds pause ? pause.seconds : 0f;
			else
				routines.Remove (routine);
		}

		internal static IEnumerable<Collider> Colliders () { return active.SelectMany (o => o.GetComponents<Collider> ()); }
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour { }

	public class Image : Behaviour {
		public Color color = new Color (1, 1, 1, 1);
	}
}

namespace UnityEngine.SceneManagement {

	/// <summary>A scene asked for replaces the current one after the frame.</summary>
	public static class SceneManager {
		public static void LoadScene (string sceneName) { Host.pending = sceneName; }

		public static AsyncOperation LoadSceneAsync (string sceneName) {
			return Host.loading = new AsyncOperation { scene = sceneName };
		}
	}
}
