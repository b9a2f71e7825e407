// Stand-in for the Unity engine and the iTween add-on: not Unity. It holds only the members that the scripts in
// src/ call, doing what Unity does for them, and Engine, through which the host program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityEngine {
	// what the host program drives: the level's objects and behaviours, and the frames
	public static class Engine {
		public static Action<string> build;
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static string next;

		// a coroutine still waits for its request, or to be resumed once it is answered
		public static bool Busy => behaviours.Any(b => b.routines.Count > 0);

		public static void Load(string level) {
			objects.Clear();
			behaviours.Clear();
			next = null;
			Application.loadedLevelName = level;
			build(level);
		}

		public static void Frame() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started) {
					b.started = true;
					Call(b, "Start");
				}
				Call(b, "Update");
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) b.Resume();
			GUI.drawn.Clear();
			GUI.fields = 0;
			foreach (MonoBehaviour b in behaviours.ToArray()) Call(b, "OnGUI");
			Input.touches = new Touch[0];
			Input.keys.Clear();
			GUI.typed.Clear();
			if (next != null) Load(next);
		}

		// the scripts' methods are private: Unity calls them by name
		static void Call(MonoBehaviour b, string name) {
			b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}
	}

	public class MonoBehaviour {
		internal bool started;
		internal List<IEnumerator> routines = new List<IEnumerator>();

		public MonoBehaviour() { Engine.behaviours.Add(this); }

		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) routines.Add(routine);
		}

		// a coroutine that waits for a request goes on in the first frame after it is answered
		internal void Resume() {
			routines.RemoveAll(r => !(r.Current is WWW www && !www.isDone) && !r.MoveNext());
		}

		public static void print(object message) { Console.WriteLine(message); }
	}

	public class GameObject {
		public string name;
		public Transform transform = new Transform();
		public Renderer renderer = new Renderer();
		public Collider collider;

		public GameObject(string name) {
			this.name = name;
			collider = new Collider { gameObject = this };
			Engine.objects.Add(this);
		}

		public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
	}

	public class Transform { public Vector3 position, localScale = new Vector3(1, 1, 1); }
	public class Renderer { public Material material = new Material(); }
	public class Material { public Color color = Color.white; }
	public class Collider { public GameObject gameObject; }
	public class Font { }

	public record struct Vector3(float x, float y, float z) { public static readonly Vector3 zero; }
	public record struct Color(float r, float g, float b) {
		public static readonly Color white = new Color(1, 1, 1), green = new Color(0, 1, 0), red = new Color(1, 0, 0);
	}
	public struct Quaternion { public static readonly Quaternion identity; }
	public struct Matrix4x4 {
		public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => new Matrix4x4();
	}
	public record struct Rect(float x, float y, float width, float height);

	public class GUIStyle {
		public int fontSize;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
	}
	public class GUIStyleState { public Color textColor; }
	public static class Screen { public static int width = 320, height = 480; }

	public static class GUI {
		public static Matrix4x4 matrix;
		public static List<string> drawn = new List<string>();
		// what the player typed this frame into the n-th text field that the frame draws, from 1
		public static Dictionary<int, string> typed = new Dictionary<int, string>();
		internal static int fields;

		public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(text); }

		public static string TextField(Rect position, string text, GUIStyle style) {
			if (typed.TryGetValue(++fields, out string input)) text = input;
			drawn.Add("[" + text + "]");
			return text;
		}
	}

	// kept for as long as the program runs
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static string GetString(string key) => prefs.TryGetValue(key, out object value) && value is string s ? s : "";
		public static int GetInt(string key) => prefs.TryGetValue(key, out object value) && value is int i ? i : 0;
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application {
		public static string loadedLevelName;
		// the level changes at the end of the frame
		public static void LoadLevel(string name) { Engine.next = name; }
		// stands in for the phone's browser
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Ended }
	public struct Touch {
		public TouchPhase phase;
		public Vector3 position;
	}

	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static int touchCount => touches.Length;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
	}

	public struct Ray { public Vector3 origin; }
	public struct RaycastHit { public Collider collider; }

	// the stand-in camera looks along z: a point on the screen is the world's x and y
	public class Camera {
		public static Camera main = new Camera();
		public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = position };
	}

	public static class Physics {
		// the hit is the object at the ray's x and y nearest the camera
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			GameObject nearest = Engine.objects.Where(o => o.transform.position.x == ray.origin.x && o.transform.position.y == ray.origin.y)
				.OrderBy(o => o.transform.position.z).FirstOrDefault();
			hit = new RaycastHit { collider = nearest?.collider };
			return nearest != null;
		}
	}

	// the device: on Wi-Fi unless the setting DEVICE_WIFI is "no"
	public enum iPhoneNetworkReachability { ReachableViaCarrierDataNetwork, ReachableViaWiFiNetwork }
	public static class iPhoneSettings {
		public static iPhoneNetworkReachability internetReachability => Environment.GetEnvironmentVariable("DEVICE_WIFI") == "no"
			? iPhoneNetworkReachability.ReachableViaCarrierDataNetwork : iPhoneNetworkReachability.ReachableViaWiFiNetwork;
	}

	// android.os.Build.SERIAL is the setting DEVICE_SERIAL; unset, the read throws, as off an Android device
	public class AndroidJavaObject {
		public AndroidJavaObject(string className) { }
		public T GetStatic<T>(string fieldName) =>
			(T)(object)(Environment.GetEnvironmentVariable("DEVICE_SERIAL") ?? throw new InvalidOperationException("not an Android device"));
	}

	public class WWWForm {
		internal Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
	}

	// a real HTTP POST of the form; HttpClient takes the standard http_proxy setting
	public class WWW {
		public string text, error;
		readonly Task sending;

		public WWW(string url, WWWForm form) { sending = Post(url, form); }

		public bool isDone => sending.IsCompleted;

		async Task Post(string url, WWWForm form) {
			try {
				HttpResponseMessage answer = await new HttpClient().PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await answer.Content.ReadAsStringAsync();
				if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}
}

// the add-on's MoveTo puts the object at its target; the glide is not drawn
public static class iTween {
	public static void MoveTo(GameObject target, Vector3 position, float time) { target.transform.position = position; }
}
