// A plain stand-in for the Unity engine: only the members that the game's scripts call, each doing
// the plain real thing, and one frame loop (Engine) that does the player's part. Nothing is rendered
// and there is no GUI layout: the GUI only lists what it would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Unity's == counts vectors a tiny distance apart as equal, but this stub compares each
		/// coordinate exactly.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) {
			return a.x == b.x && a.y == b.y && a.z == b.z;
		}

		public static bool operator != (Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return other is Vector3 && this == (Vector3)other;
		}

		public override int GetHashCode () {
			return x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode ();
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Math.Max (0, Math.Min (1, t));
			return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public override string ToString () {
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Quaternion {
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public enum TextAnchor { UpperLeft, MiddleCenter }

	public static class Screen {
		public static int width = 960;
		public static int height = 640;
	}

	public static class Time {
		/// <summary>
		/// Every frame lasts a fixed tenth of a second here, whereas Unity measures the real time
		/// of the last frame.
		/// </summary>
		public static float deltaTime = 0.1f;
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.Error.WriteLine (message);
		}
	}

	public class Object {
		public string name;

		public static Object Instantiate (Object original) {
			// Unity copies the original's field values and names the copy with "(Clone)" added,
			// but this stub keeps the name and adds fresh components.
			GameObject copy = new GameObject (original.name);
			foreach (Component component in ((GameObject)original).components)
				if (!(component is Transform))
					copy.AddComponent (component.GetType ());
			return copy;
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = (GameObject)Instantiate (original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy (Object obj) {
			// The object is removed at once here, whereas Unity destroys an object only after the
			// current frame's updates.
			Engine.scene.Remove ((GameObject)obj);
		}

		public static Object[] FindObjectsOfType (Type type) {
			List<Object> found = new List<Object> ();
			foreach (GameObject obj in Engine.scene) {
				if (type == typeof (GameObject))
					found.Add (obj);
				foreach (Component component in obj.components)
					if (type.IsInstanceOfType (component))
						found.Add (component);
			}
			return found.ToArray ();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.scene.Add (this);
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component component in components)
				if (component is T)
					return (T)component;
			return null;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type) {
			Component component = (Component)Activator.CreateInstance (type);
			component.gameObject = this;
			components.Add (component);
			// Unity also calls OnEnable right after Awake when a component is added, but this stub
			// calls only Awake.
			Engine.Call (component, "Awake");
			return component;
		}

		public void SendMessage (string methodName) {
			// A method that no component has is skipped silently here, while Unity's SendMessage
			// logs an error by default.
			foreach (Component component in components.ToArray ())
				Engine.Call (component, methodName);
		}

		public void SendMessage (string methodName, object value) {
			foreach (Component component in components.ToArray ())
				Engine.Call (component, methodName, value);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Transform parent;
	}

	public class Behaviour : Component {
		private bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (value != isEnabled) {
					isEnabled = value;
					Engine.Call (this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine coroutine = new Coroutine ();
			coroutine.routine = routine;
			Engine.routines.Add (coroutine);
			Engine.Step (coroutine);
			return coroutine;
		}
	}

	public class Camera : Behaviour {
		public static Camera mainCamera {
			get {
				Object[] cameras = FindObjectsOfType (typeof (Camera));
				if (cameras.Length > 0)
					return (Camera)cameras[0];
				// Unity gives null when there is no main camera, but this stub makes one.
				return new GameObject ("Main Camera").AddComponent<Camera> ();
			}
		}

		// The camera looks straight down on the x-z plane, one unit a pixel, centred on the screen.
		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 eye = transform.position;
			return new Vector3 (position.x - eye.x + Screen.width / 2, position.z - eye.z + Screen.height / 2, eye.y - position.y);
		}
	}

	public class Texture2D : Object {
		public Texture2D (int width, int height) {
		}
	}

	public static class Resources {
		// The prefab is kept out of the scene and carries the game's component named like it, if any.
		public static Object Load (string path) {
			GameObject prefab = new GameObject (path);
			Engine.scene.Remove (prefab);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type type = assembly.GetType (path);
				if (type != null && type.IsSubclassOf (typeof (Component)))
					prefab.AddComponent (type);
			}
			return prefab;
		}
	}

	public class GUIStyle {
		public TextAnchor alignment;

		public static implicit operator GUIStyle (string styleName) {
			// Unity looks the name up in the current skin, but this stub gives a blank style for
			// any name.
			return new GUIStyle ();
		}
	}

	public class GUISkin {
		public GUIStyle box = new GUIStyle ();
		public GUIStyle button = new GUIStyle ();
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin ();

		public static bool Button (Rect position, string text, GUIStyle style) {
			return GUILayout.Button (text, style);
		}

		public static void DrawTexture (Rect position, Texture2D image) {
		}
	}

	public static class GUILayout {
		public static void BeginArea (Rect screenRect) {
		}

		public static void EndArea () {
		}

		public static void BeginVertical () {
		}

		public static void EndVertical () {
		}

		public static void BeginHorizontal () {
		}

		public static void EndHorizontal () {
		}

		public static void FlexibleSpace () {
		}

		public static void Space (float pixels) {
		}

		public static void Box (string text) {
			Engine.shown.Add (text);
		}

		public static bool Button (string text, GUIStyle style) {
			Engine.shown.Add ("[" + text + "]");
			// Unlike Unity, which reports a mouse click, this button reports a press when the
			// host's press text starts its label.
			return Engine.press != string.Empty && text.StartsWith (Engine.press);
		}
	}

	public static class GUILayoutUtility {
		public static Rect GetRect (float width, float height) {
			return new Rect (0, 0, width, height);
		}
	}

	public class WWW {
		public string text = string.Empty;
		public string error;

		// Posts at once and waits for the reply.
		public WWW (string url, byte[] postData) {
			try {
				using (HttpClient client = new HttpClient ()) {
					HttpResponseMessage reply = client.PostAsync (url, new ByteArrayContent (postData)).Result;
					reply.EnsureSuccessStatusCode ();
					text = reply.Content.ReadAsStringAsync ().Result;
				}
			} catch (Exception e) {
				error = e.GetBaseException ().Message;
			}
		}
	}

	// The player's frame loop, which the example and the tests drive.
	public static class Engine {
		public static List<GameObject> scene = new List<GameObject> ();
		// What the host pressed on the GUI for the next frame, and what the last frame's GUI showed.
		public static string press = string.Empty;
		public static List<string> shown = new List<string> ();
		internal static List<Coroutine> routines = new List<Coroutine> ();

		public static void Frame () {
			Coroutine[] running = routines.ToArray ();
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType (typeof (MonoBehaviour)))
				if (behaviour.enabled) {
					if (!behaviour.started) {
						behaviour.started = true;
						Call (behaviour, "Start");
					}
					Call (behaviour, "Update");
				}
			foreach (Coroutine coroutine in running)
				Step (coroutine);
			shown.Clear ();
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType (typeof (MonoBehaviour)))
				if (behaviour.enabled)
					Call (behaviour, "OnGUI");
			press = string.Empty;
		}

		// A coroutine that yielded another waits until that one is done; anything else waits a frame.
		// One that finishes lets the one waiting on it go on in the same frame, as Unity does.
		internal static void Step (Coroutine coroutine) {
			if (coroutine.done || (coroutine.waitFor != null && !coroutine.waitFor.done))
				return;
			coroutine.done = !coroutine.routine.MoveNext ();
			coroutine.waitFor = coroutine.done ? null : coroutine.routine.Current as Coroutine;
			if (coroutine.done) {
				routines.Remove (coroutine);
				foreach (Coroutine waiting in routines.ToArray ())
					if (waiting.waitFor == coroutine)
						Step (waiting);
			}
		}

		internal static void Call (object target, string methodName, params object[] args) {
			MethodInfo method = target.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke (target, args.Length == 0 ? null : args);
		}
	}
}
