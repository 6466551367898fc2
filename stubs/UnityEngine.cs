// Stand-in for the Unity engine, which is not rebuilt: only what the game's scripts and the other stand-ins call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

// The player loop, which the example and the tests drive.
public static class Engine {
	static readonly List<(MonoBehaviour owner, IEnumerator steps)> routines = new();
	internal static readonly List<Object> doomed = new();

	public static void Frame (float deltaTime) {
		Time.deltaTime = deltaTime;
		foreach (string message in new[] { "Update", "LateUpdate" })
			foreach (GameObject g in GameObject.all.ToArray())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
					if (g.activeInHierarchy) {
						if (!b.started) {
							b.started = true;
							b.Receive("Start", null);
						}
						b.Receive(message, null);
					}
		// A coroutine steps on once its WaitForSeconds has run down; it ends with its owner.
		foreach ((MonoBehaviour owner, IEnumerator steps) r in routines.ToArray())
			if (!r.owner || !(r.steps.Current is WaitForSeconds wait && (wait.seconds -= deltaTime) > 0) && !r.steps.MoveNext()) routines.Remove(r);
		// Only the object and its own components are destroyed; unlike Unity, its children stay.
		foreach (Object o in doomed) {
			o.destroyed = true;
			if (o is Component c) c.gameObject.components.Remove(c);
			else if (GameObject.all.Remove((GameObject) o)) foreach (Component part in ((GameObject) o).components) part.destroyed = true;
		}
		doomed.Clear();
	}

	public static void Clear () {
		GameObject.all.Clear();
		routines.Clear();
	}

	/// <summary>
	/// Routines here step after LateUpdate and stop only when their owner is destroyed. Unity
	/// resumes WaitForSeconds before LateUpdate and also stops coroutines when the object is
	/// deactivated.
	/// </summary>
	internal static void Start (MonoBehaviour owner, IEnumerator steps) {
		if (steps.MoveNext()) routines.Add((owner, steps));
	}
}

public class Object {
	public string name;
	internal bool destroyed;

	public static implicit operator bool (Object exists) => exists != null && !exists.destroyed;

	public static void Destroy (Object obj) => Engine.doomed.Add(obj);

	public static Object Instantiate (Object original) {
		// Copies only the object's own components, field by field, with no children and no
		// remapping of references. Unity clones the whole hierarchy.
		GameObject source = (GameObject) original, copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
		copy.components.Clear();
		foreach (Component c in source.components) copy.Add((Component) c.MemberwiseClone());
		copy.transform = copy.GetComponent<Transform>();
		return copy;
	}

	/// <summary>
	/// The rotation argument is ignored here; Unity applies it.
	/// </summary>
	public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
		GameObject copy = (GameObject) Instantiate(original);
		copy.transform.position = position;
		return copy;
	}
}

public class GameObject : Object {
	internal static readonly List<GameObject> all = new();
	internal readonly List<Component> components = new();
	public string tag = "Untagged";
	public Transform transform;
	bool activeSelf = true;

	public GameObject (string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		all.Add(this);
	}

	public Collider collider => GetComponent<Collider>();
	public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
	public void SetActive (bool value) => activeSelf = value;
	public T AddComponent<T> () where T : Component, new() => (T) Add(new T());
	public T GetComponent<T> () where T : Component => components.OfType<T>().FirstOrDefault();
	public static GameObject Find (string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

	internal Component Add (Component component) {
		component.gameObject = this;
		component.name = name;
		components.Add(component);
		if (component is MonoBehaviour b) {
			b.started = false;
			// Awake runs at once even on an inactive object, unlike Unity, which waits until the
			// object is active.
			b.Receive("Awake", null);
		}
		return component;
	}

	internal bool Below (GameObject root) => this == root || transform.parent && transform.parent.gameObject.Below(root);

	public void SendMessage (string methodName, object value = null) {
		bool received = false;
		foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) received |= b.Receive(methodName, value);
		if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
	}
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public string tag => gameObject.tag;
	public Collider collider => gameObject.collider;
	public T GetComponent<T> () where T : Component => gameObject.GetComponent<T>();
	public void SendMessage (string methodName, object value = null) => gameObject.SendMessage(methodName, value);

	public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component =>
		GameObject.all.Where(g => g.Below(gameObject) && (includeInactive || g.activeInHierarchy)).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class Transform : Component {
	/// <summary>
	/// position is a world position that children do not follow, and forward is a plain field. In
	/// Unity, children move with their parent and setting forward rotates the transform.
	/// </summary>
	public Vector3 position, localScale = Vector3.one, forward = new Vector3(0, 0, 1);
	public Transform parent;
}

public class MonoBehaviour : Component {
	internal bool started;

	public void StartCoroutine (IEnumerator routine) => Engine.Start(this, routine);

	internal bool Receive (string methodName, object value) {
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
		return method != null;
	}
}

// A sphere around its transform's position.
public class Collider : Component {
	public bool enabled = true;
	public float radius = 0.5f;
}

public class Renderer : Component {
	public bool enabled = true;
}

public class AudioSource : Component {
	public AudioClip clip;
	/// <summary>
	/// Logs the clip's name instead of playing it.
	/// </summary>
	public void Play () => Debug.Log(name + " plays " + clip.name);
}

public class AudioClip : Object { }

public class Animator : Component {
	readonly Dictionary<string, bool> parameters = new();
	string state = "Idle";

	public void SetBool (string name, bool value) => parameters[name] = value;
	public bool GetBool (string name) => parameters.GetValueOrDefault(name);
	/// <summary>
	/// Jumps straight to the state named by the trigger and leaves the trigger set. In Unity,
	/// states follow the controller's transitions, which consume the trigger.
	/// </summary>
	public void SetTrigger (string name) {
		parameters[name] = true;
		state = name;
	}
	public void Play (string stateName) => state = stateName;
	public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) => new AnimatorStateInfo { name = state };
}

public struct AnimatorStateInfo {
	internal string name;
	public bool IsName (string name) => this.name == name;
}

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds (float seconds) { this.seconds = seconds; }
}

public struct Vector3 {
	public float x, y, z;

	public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero => default;
	public static Vector3 one => new Vector3(1, 1, 1);
	public float magnitude => Mathf.Sqrt(Dot(this, this));
	public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

	public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
	public static Vector3 operator * (Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion {
	public static Quaternion identity => default;
}

public struct Ray {
	public Vector3 origin;
	public Vector3 direction { get; set => field = value.normalized; }

	public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
}

public struct RaycastHit {
	public Transform transform;
}

public class Collision {
	public Transform transform;
}

public static class Physics {
	public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance) {
		hitInfo = default;
		foreach (GameObject g in GameObject.all) foreach (Collider c in g.components.OfType<Collider>()) {
			Vector3 toCentre = c.transform.position - ray.origin;
			float along = Vector3.Dot(toCentre, ray.direction);
			float inside = c.radius * c.radius - Vector3.Dot(toCentre, toCentre) + along * along;
			float distance = along - Mathf.Sqrt(inside);
			if (g.activeInHierarchy && c.enabled && inside >= 0 && distance >= 0 && distance <= maxDistance) {
				maxDistance = distance;
				hitInfo.transform = c.transform;
			}
		}
		return hitInfo.transform;
	}
}

public struct Color {
	public float r;
	public static Color red => new Color { r = 1 };
}

public static class Gizmos {
	public static Color color;
	public static void DrawRay (Vector3 from, Vector3 direction) { }
}

public static class Mathf {
	public static float Cos (float f) => (float) System.Math.Cos(f);
	public static float Sqrt (float f) => (float) System.Math.Sqrt(f);
}

public static class Random {
	static readonly System.Random random = new System.Random();
	public static int Range (int min, int max) => random.Next(min, max);
}

public static class Time {
	public static float deltaTime;
}

public static class Debug {
	public static void Log (object message) => System.Console.WriteLine(message);
}
