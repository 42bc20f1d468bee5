// Stand-in for the Unity engine: only the members the scripts call, plus Engine, which the host uses
// to fill the scenes and run frames. It draws nothing; rotations are ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public const float frame = 0.02f;
		public static List<(string name, Action build)> scenes = new List<(string, Action)> ();
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<(MonoBehaviour script, string method, float at)> invokes = new List<(MonoBehaviour, string, float)> ();
		internal static List<IEnumerator> routines = new List<IEnumerator> ();
		internal static int next = -1;
		static bool loading;

		public static void Frame (){
			if (next >= 0) {
				foreach (var old in objects) {
					// Old objects are only turned off, so they get OnDisable but never OnDestroy,
					// whereas Unity destroys them.
					old.activeSelf = false;
				}
				Refresh ();
				objects.Clear ();
				invokes.Clear ();
				routines.Clear ();
				Application.loadedLevel = next;
				next = -1;
				loading = true;
				scenes [Application.loadedLevel].build ();
				loading = false;
				Refresh ();
			}
			Time.deltaTime = frame * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += frame;
			// Bodies only drift by velocity. Unlike Unity, there is no gravity and no collision or
			// trigger detection.
			foreach (var body in Object.FindObjectsOfType<Rigidbody> ()) {
				body.transform.position += body.velocity * Time.deltaTime;
			}
			// Start runs before any Update, also for what another Start brought into play.
			MonoBehaviour[] fresh;
			while ((fresh = Object.FindObjectsOfType<MonoBehaviour> ().Where (s => !s.started).ToArray ()).Length > 0) {
				foreach (var script in fresh) {
					script.started = true;
					script.Call ("Start");
				}
			}
			foreach (var script in Object.FindObjectsOfType<MonoBehaviour> ()) {
				if (script.gameObject.activeInHierarchy) script.Call ("Update");
			}
			foreach (var call in invokes.Where (i => i.at <= Time.time).ToList ()) {
				invokes.Remove (call);
				call.script.Call (call.method);
			}
			foreach (var routine in routines.ToList ()) {
				// Only WaitForSecondsRealtime holds a routine back; any other yielded value
				// resumes it on the next frame. A routine also keeps running after its object is
				// turned off, whereas Unity stops it.
				if (routine.Current is WaitForSecondsRealtime wait && wait.until > Time.realtimeSinceStartup) continue;
				if (!routine.MoveNext ()) routines.Remove (routine);
			}
		}

		// Awake then OnEnable for scripts that came into play, OnDisable for those that left it.
		internal static void Refresh (){
			// Unlike Unity, Awake and OnEnable do not run inside AddComponent but at the next
			// Refresh. During a scene build, they run only after the whole scene exists.
			if (loading) return;
			foreach (var script in All<MonoBehaviour> ().ToList ()) {
				var on = script.gameObject.activeInHierarchy;
				if (on == script.on) continue;
				script.on = on;
				if (on && !script.awake) {
					script.awake = true;
					script.Call ("Awake");
				}
				script.Call (on ? "OnEnable" : "OnDisable");
			}
		}

		internal static IEnumerable<T> All<T> (){
			return objects.ToList ().SelectMany (o => o.components.OfType<T> ());
		}
	}

	public class Object {
		public string name;

		public static T[] FindObjectsOfType<T> () where T : Component {
			// Results keep creation order, which the host and tests index on; Unity promises no
			// order.
			return Engine.All<T> ().Where (c => c.gameObject.activeInHierarchy).ToArray ();
		}

		public static T FindObjectOfType<T> () where T : Component {
			return FindObjectsOfType<T> ().FirstOrDefault ();
		}

		// Copies the object with its children and components; references into the original point into the copy.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation){
			var map = new Dictionary<object, object> ();
			var copy = Copy ((GameObject)original, null, map);
			foreach (var component in map.Values.OfType<Component> ()) {
				foreach (var field in component.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					var value = field.GetValue (component);
					if (value != null && map.ContainsKey (value)) field.SetValue (component, map [value]);
				}
			}
			copy.transform.position = position;
			Engine.Refresh ();
			return copy;
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<object, object> map){
			var copy = new GameObject (parent == null ? original.name + "(Clone)" : original.name);
			copy.tag = original.tag;
			copy.activeSelf = original.activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			map [original] = copy;
			map [original.transform] = copy.transform;
			foreach (var component in original.components.Where (c => !(c is Transform))) {
				// This is a shallow copy: a list or array field is shared between original and
				// clone, whereas Unity gives the clone its own copy of serialized ones.
				var clone = (Component)component.MemberwiseClone ();
				clone.gameObject = copy;
				if (clone is MonoBehaviour script) script.on = script.awake = script.started = false;
				copy.components.Add (clone);
				map [component] = clone;
			}
			foreach (var child in original.transform.children) {
				Copy (child.gameObject, copy.transform, map);
			}
			return copy;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name){
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> (){
			return components.OfType<T> ().FirstOrDefault ();
		}

		public void SetActive (bool value){
			activeSelf = value;
			Engine.Refresh ();
		}

		public bool CompareTag (string tag){
			return this.tag == tag;
		}

		public void SendMessage (string method, object value){
			foreach (var script in components.OfType<MonoBehaviour> ().ToList ()) {
				script.Call (method, value);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> (){
			return gameObject.GetComponent<T> ();
		}

		public bool CompareTag (string tag){
			return gameObject.CompareTag (tag);
		}
	}

	public class MonoBehaviour : Component {
		const BindingFlags methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal bool on, awake, started;

		public void Invoke (string method, float time){
			if (GetType ().GetMethod (method, methods) == null) {
				Debug.Log ("Trying to Invoke method: " + GetType ().Name + "." + method + " couldn't be called.");
				return;
			}
			Engine.invokes.Add ((this, method, Time.time + time));
		}

		public void StartCoroutine (IEnumerator routine){
			if (routine.MoveNext ()) Engine.routines.Add (routine);
		}

		internal void Call (string method, params object[] args){
			GetType ().GetMethod (method, methods)?.Invoke (this, args);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;

		public Transform parent {
			get { return parentTransform; }
			set {
				var world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = world;
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value + parent.position * -1; }
		}

		public Transform GetChild (int index){
			return children [index];
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Collider : Component {
	}

	public class AudioSource : Component {
	}

	public class ParticleSystem : Component {
		public int emitted;

		public void Emit (int count){
			emitted += count;
		}
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint {
		public Collider thisCollider;
	}

	public class Texture : Object {
	}

	public class Material {
		public Color color;
		public Texture mainTexture;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b){ return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator * (Vector3 a, float f){ return new Vector3 (a.x * f, a.y * f, a.z * f); }
	}

	public struct Quaternion {
		public static Quaternion Euler (float x, float y, float z){ return new Quaternion (); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator + (Color x, Color y){ return new Color (x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator * (Color c, float f){ return new Color (c.r * f, c.g * f, c.b * f, c.a * f); }

		public static Color Lerp (Color x, Color y, float t){
			t = Math.Clamp (t, 0f, 1f);
			return x * (1 - t) + y * t;
		}

		public static Color HSVToRGB (float h, float s, float v){
			h = h % 1 * 6;
			int i = (int)h;
			float f = h - i;
			var c = new [] { v, v * (1 - s * f), v * (1 - s), v * (1 - s), v * (1 - s * (1 - f)), v };
			return new Color (c [i], c [(i + 4) % 6], c [(i + 2) % 6]);
		}

		public override string ToString (){
			return FormattableString.Invariant ($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
		}
	}

	public static class PlayerPrefs {
		public const string path = "PlayerPrefs.txt";

		/// <summary>
		/// The file is read on every call and SetInt writes it at once, so edits made to it between
		/// calls take effect. Unity keeps prefs in memory instead.
		/// </summary>
		static Dictionary<string, int> Load (){
			var prefs = new Dictionary<string, int> ();
			foreach (var line in File.Exists (path) ? File.ReadAllLines (path) : new string[0]) {
				var pair = line.Split ('=');
				if (pair.Length == 2) prefs [pair [0].Trim ()] = int.Parse (pair [1]);
			}
			return prefs;
		}

		public static int GetInt (string key, int defaultValue = 0){
			return Load ().TryGetValue (key, out var value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value){
			var prefs = Load ();
			prefs [key] = value;
			File.WriteAllLines (path, prefs.Select (p => p.Key + "=" + p.Value));
		}
	}

	public static class Time {
		public static float timeScale = 1, deltaTime, time, realtimeSinceStartup;
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static int Range (int min, int max){ return random.Next (min, max); }
		public static float value { get { return (float)random.NextDouble (); } }
	}

	public static class Debug {
		public static void Log (object message){
			Console.WriteLine (message);
		}
	}

	public static class Application {
		public static int loadedLevel;

		public static void LoadLevel (int index){
			Engine.next = index;
		}

		public static void OpenURL (string url){
			Debug.Log ("OpenURL: " + url);
		}
	}

	public static class RenderSettings {
		public static Color fogColor;
	}

	public class WaitForSecondsRealtime {
		public float until;

		public WaitForSecondsRealtime (float seconds){
			until = Time.realtimeSinceStartup + seconds;
		}
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header){ }
	}

	public class SpaceAttribute : Attribute {
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class Image : Component {
		public Color color;
	}

	public class Slider : Component {
		/// <summary>
		/// Value is not clamped to minValue and maxValue here, whereas Unity's Slider clamps it.
		/// </summary>
		public float minValue, maxValue, value;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene (string name){
			// An unknown name gives index -1, which loads nothing and logs nothing; Unity logs an
			// error.
			Application.LoadLevel (Engine.scenes.FindIndex (s => s.name == name));
		}
	}
}
