// A plain stand-in for the Unity engine, which is not here: only the members that the game's
// scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
	public virtual string name { get; set; }

	/// <summary>
	/// Only null is false here, whereas in Unity a destroyed object is false too.
	/// </summary>
	public static implicit operator bool (Object o) => o != null;

	public static Object Instantiate (Object o) {
		// A cloned GameObject here is a new empty object with just a Transform, whereas Unity
		// copies its components and children.
		var copy = o is GameObject ? new GameObject (o.name) : (Object)o.MemberwiseClone ();
		copy.name += "(Clone)";
		return copy;
	}

	/// <summary>
	/// Removal here is immediate and leaves the object's children in the scene; Unity destroys at
	/// the end of the frame, together with the children.
	/// </summary>
	public static void Destroy (Object o) => GameObject.scene.Remove (o as GameObject);
}

public class GameObject : Object {
	public static List<GameObject> scene = new ();
	List<Component> components = new ();
	public Transform transform;
	public string tag = "Untagged";
	public bool activeSelf = true;

	public GameObject () => transform = AddComponent<Transform> ();

	public GameObject (string name) : this () {
		this.name = name;
		scene.Add (this);
	}

	public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public static GameObject Find (string name) => scene.Find (g => g.name == name && g.activeInHierarchy);

	public void SetActive (bool value) => activeSelf = value;

	public T AddComponent<T> () where T : Component, new() {
		var c = new T { gameObject = this };
		components.Add (c);
		return c;
	}

	public Component GetComponent (Type type) => components.Find (type.IsInstanceOfType);
	public T[] GetComponentsInChildren<T> () => components.OfType<T> ().Concat (transform.children.SelectMany (t => t.gameObject.GetComponentsInChildren<T> ())).ToArray ();

	public void SendMessage (string method, object value = null) {
		foreach (var c in components.ToArray ())
			c.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (c, value == null ? null : new[] { value });
	}
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public Rigidbody rigidbody => (Rigidbody)gameObject.GetComponent (typeof (Rigidbody));
	public Renderer renderer => (Renderer)gameObject.GetComponent (typeof (Renderer));
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal static List<(IEnumerator routine, float at)> waiting = new ();

	public void StartCoroutine (IEnumerator routine) => Resume (routine);

	internal static void Resume (IEnumerator routine) {
		if (routine.MoveNext ())
			waiting.Add ((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
	}
}

public class Transform : Component {
	/// <summary>
	/// Each position is stored on its own and does not move with the parent, unlike Unity's world
	/// position.
	/// </summary>
	public Vector3 position, localEulerAngles, localScale = new (1, 1, 1);
	public Transform parent;
	internal List<Transform> children = new ();

	public Transform root => parent == null ? this : parent.root;
	public Vector3 up => TransformDirection (Vector3.up);
	public Transform GetChild (int index) => children[index];

	public void SetParent (Transform p) {
		parent?.children.Remove (this);
		parent = p;
		p?.children.Add (this);
	}

	// Rotates by the Euler angles: z, then x, then y.
	public Vector3 TransformDirection (Vector3 v) {
		var r = localEulerAngles * (MathF.PI / 180);
		(v.x, v.y) = Turn (v.x, v.y, r.z);
		(v.y, v.z) = Turn (v.y, v.z, r.x);
		(v.z, v.x) = Turn (v.z, v.x, r.y);
		return v;
	}

	static (float, float) Turn (float a, float b, float r) => (a * MathF.Cos (r) - b * MathF.Sin (r), a * MathF.Sin (r) + b * MathF.Cos (r));
}

public struct Vector3 {
	public float x, y, z;
	public static readonly Vector3 zero = new (), up = new (0, 1, 0), forward = new (0, 0, 1);

	public Vector3 (float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public float this[int i] => i == 0 ? x : i == 1 ? y : z;

	public static Vector3 operator + (Vector3 a, Vector3 b) => new (a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator - (Vector3 a, Vector3 b) => new (a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator * (Vector3 a, float f) => new (a.x * f, a.y * f, a.z * f);
	public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * t;
	public override string ToString () => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

public static class Time {
	public static float time, deltaTime = 0.02f;
}

public static class Application {
	public static int loadedLevel;
	public static Action<int> builder;

	public static void LoadLevel (int level) {
		GameObject.scene.Clear ();
		MonoBehaviour.waiting.Clear ();
		loadedLevel = level;
		builder (level);
	}

	public static void Frame () {
		Time.time += Time.deltaTime;
		// Update and LateUpdate reach every component here, disabled ones included, which Unity
		// skips.
		SendToActive ("Update");
		foreach (var w in MonoBehaviour.waiting.ToArray ())
			if (w.at <= Time.time && MonoBehaviour.waiting.Remove (w))
				MonoBehaviour.Resume (w.routine);
		SendToActive ("LateUpdate");
	}

	static void SendToActive (string method) {
		foreach (var g in GameObject.scene.ToArray ())
			if (g.activeInHierarchy)
				g.SendMessage (method);
	}
}

public static class Physics {
	// The nearest enabled Collider box (position ± localScale / 2) that the ray enters from outside.
	public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
		hit = default;
		foreach (var g in GameObject.scene)
			if (g.activeInHierarchy && g.GetComponent (typeof (Collider)) is Collider { enabled: true }) {
				var low = g.transform.position - g.transform.localScale * 0.5f - origin;
				float near = 0, far = maxDistance;
				for (int i = 0; i < 3; i++) {
					float a = low[i] / direction[i], b = (low[i] + g.transform.localScale[i]) / direction[i];
					near = Math.Max (near, Math.Min (a, b));
					far = Math.Min (far, Math.Max (a, b));
				}
				if (near > 0 && near <= far) {
					maxDistance = near;
					hit.transform = g.transform;
				}
			}
		return hit.transform != null;
	}
}

public static class Resources {
	public static Object Load (string path, Type type) {
		var root = AppContext.BaseDirectory + "Resources/";
		if (!Directory.EnumerateFiles (root, "*", SearchOption.AllDirectories).Any (f => Path.ChangeExtension (f, null) == root + path))
			return null;
		// The result is a fresh instance named after the file, not the file's content that Unity
		// would load.
		var o = (Object)Activator.CreateInstance (type);
		o.name = Path.GetFileName (path);
		return o;
	}
}

public static class PlayerPrefs {
	static Dictionary<string, int> ints = new ();
	public static int GetInt (string key, int defaultValue = 0) => ints.TryGetValue (key, out var v) ? v : defaultValue;
	public static void SetInt (string key, int value) => ints[key] = value;
}

public static class Debug {
	public static void DrawRay (Vector3 start, Vector3 direction) { }
}

public class WaitForSeconds {
	public float seconds;
	public WaitForSeconds (float seconds) => this.seconds = seconds;
}

public class Collider : Behaviour {
	public bool isTrigger;
}

public class WheelCollider : Collider { }

public class Rigidbody : Component {
	public bool isKinematic;
	public RigidbodyConstraints constraints;
}

public enum RigidbodyConstraints { None, FreezeAll }

public class Renderer : Component {
	public Material material;
}

public class Material : Object {
	public Shader shader;
	public Texture mainTexture;
	public Material (Shader shader) => this.shader = shader;
}

public class Shader : Object {
	/// <summary>
	/// An unknown name still gives a Shader here, where Unity returns null.
	/// </summary>
	public static Shader Find (string name) => new () { name = name };
}

public class Texture : Object { }

public class AudioSource : Behaviour {
	public bool isPlaying;
	public void Play () => isPlaying = true;
}

public class Collision {
	public GameObject gameObject;
}

public struct RaycastHit {
	public Transform transform;
}
