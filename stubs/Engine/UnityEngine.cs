// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): only what src/ calls, and a frame for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum KeyCode { None, Space, Escape }
	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
	public enum TextAnchor { UpperCenter }

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static bool operator == (Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals (object o) => o is Vector3 v && v == this;
		/// <summary>
		/// Every vector hashes to 0 here, unlike Unity, which hashes the three components.
		/// </summary>
		public override int GetHashCode () => 0;
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0f, 1f);
	}

	public static class Mathf { public static float Abs (float f) => Math.Abs (f); }
	/// <summary>
	/// Fixed at one thirtieth of a second, unlike Unity, where deltaTime is the measured time of
	/// the last frame.
	/// </summary>
	public static class Time { public const float deltaTime = 1f / 30; }
	public static class Debug { public static void Log (object message) => Console.WriteLine (message); }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor, hasQuit;
		public static void Quit () { hasQuit = true; }
	}

	public struct Touch { public Vector2 position; }

	// One pointer, mouse and touch 0 alike; the key pressed in this frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static KeyCode key;
		/// <summary>
		/// The index is ignored and the mouse position is returned, unlike Unity, which throws for
		/// an index not below touchCount.
		/// </summary>
		public static Touch GetTouch (int index) => new Touch { position = new Vector2 (mousePosition.x, mousePosition.y) };
		public static bool GetKey (KeyCode k) => k == key;
		public static bool GetKeyDown (KeyCode k) => k == key;
	}

	public class GameObject
	{
		public static List<GameObject> scene = new List<GameObject> ();
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		public bool activeInHierarchy { get; private set; } = true;

		public GameObject () { AddComponent<Transform> (); scene.Add (this); }
		/// <summary>
		/// Only sets the flag: no parent is consulted and no OnEnable or OnDisable is sent, unlike
		/// Unity.
		/// </summary>
		public void SetActive (bool value) { activeInHierarchy = value; }
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component, new ()
		{
			T c = new T { gameObject = this };
			components.Add (c);
			if (c is Transform t) transform = t;
			return c;
		}

		public void SendMessage (string methodName, object value = null)
		{
			foreach (Component c in components.ToList ()) Call (c, methodName, value);
		}

		internal static void Call (Component c, string methodName, object value = null)
		{
			MethodInfo m = c.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke (c, m.GetParameters ().Length == 0 ? null : new [] { value });
		}
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component { public bool enabled = true; }
	public class Renderer : Behaviour { }
	public class Collider : Behaviour { public Vector3 size; }
	public class Transform : Component { public Vector3 position, localScale = Vector3.one, eulerAngles; }
	public class RectTransform : Transform { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public void StartCoroutine (IEnumerator routine)
		{
			if (routine.MoveNext ()) PlayerLoop.coroutines.Add ((this, routine));
		}
		public void StopAllCoroutines () => PlayerLoop.coroutines.RemoveAll (c => c.owner == this);
	}

	public static class PlayerLoop
	{
		internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)> ();
		public static bool Busy => coroutines.Count > 0;

		public static void Clear () { GameObject.scene.Clear (); coroutines.Clear (); }

		public static void Frame ()
		{
			foreach (MonoBehaviour b in GameObject.scene.SelectMany (g => g.components).OfType<MonoBehaviour> ().ToList ()) {
				if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
				if (!b.started) GameObject.Call (b, "Start");
				b.started = true;
				GameObject.Call (b, "Update");
			}
			foreach (var c in coroutines.ToList ())
				if (!(c.routine.Current is WWW w && !w.isDone) && !c.routine.MoveNext ()) coroutines.Remove (c);
			Input.key = KeyCode.None;
		}
	}

	// Looks straight down; 0.01 units a pixel.
	public class Camera : Behaviour
	{
		const float unitsPerPixel = 0.01f;
		static readonly Vector2 centre = new Vector2 (400, 300);

		/// <summary>
		/// The ray gets only an origin, moved from the camera by the pixel offset, while Unity
		/// projects through the camera's rotation and field of view and also sets a direction.
		/// </summary>
		public Ray ScreenPointToRay (Vector3 p) => new Ray { origin = transform.position + new Vector3 (p.x - centre.x, 0, p.y - centre.y) * unitsPerPixel };

		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 d = p - transform.position;
			return new Vector3 (centre.x + d.x / unitsPerPixel, centre.y + d.z / unitsPerPixel, -d.y);
		}
	}

	public struct Ray { public Vector3 origin; }
	public struct RaycastHit { public Vector3 point; }

	// Colliders are flat boxes, size.x by size.z.
	public static class Physics
	{
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit ();
			bool found = false;
			Vector3 o = ray.origin;
			foreach (GameObject g in GameObject.scene) {
				Collider c = g.GetComponent<Collider> ();
				Vector3 p = g.transform.position;
				float d = o.y - p.y;
				if (c != null && c.enabled && g.activeInHierarchy && (layerMask & 1 << g.layer) != 0 && d >= 0 && d <= maxDistance
					&& Mathf.Abs (o.x - p.x) <= c.size.x / 2 && Mathf.Abs (o.z - p.z) <= c.size.z / 2) {
					maxDistance = d;
					hit.point = new Vector3 (o.x, p.y, o.z);
					found = true;
				}
			}
			return found;
		}
	}

	public class WWW
	{
		public string text = "", error;
		readonly Task task;

		public WWW (string url) { task = Get (url); }
		public bool isDone => task.IsCompleted;

		async Task Get (string url)
		{
			try {
				using HttpClient client = new HttpClient ();
				HttpResponseMessage response = await client.GetAsync (url);
				text = await response.Content.ReadAsStringAsync ();
				if (!response.IsSuccessStatusCode) error = (int) response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour { public string text = ""; }
}
