// Stand-in for the Unity engine's object model (the engine is not here): Object with fake null, GameObject, components, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		string _name;
		internal bool dead;
		public virtual string name { get => _name; set => _name = value; }
		static bool Null(Object o) => ReferenceEquals(o, null) || o.dead;
		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) => Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Null(o);
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public static void Destroy(Object o) => Host.Destroy(o, 0f);
		public static void DontDestroyOnLoad(Object o) => Host.GO(o).transform.root.gameObject.keep = true;
		public static Object[] FindObjectsOfType(Type t, bool includeInactive = false) => Host.Find(t, includeInactive).ToArray();
		public static T[] FindObjectsOfType<T>() where T : Object => Host.Find(typeof(T)).Cast<T>().ToArray();
		public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, Quaternion.identity);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone(original, position, rotation);
	}

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool active = true, keep, asset;
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform { go = this };
			comps.Add(transform);
			Host.objects.Add(this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		// Alive, active and in the scene (not part of a prefab asset): gets messages.
		internal bool Runs => !dead && activeInHierarchy && !transform.root.gameObject.asset;
		public void SetActive(bool value) {
			bool was = Runs;
			active = value;
			Host.Activation(this, was);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => Host.Add(this, t);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) => comps.Find(c => !c.dead && t.IsInstanceOfType(c));
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() {
			List<T> l = new List<T>();
			Collect(l);
			return l.ToArray();
		}
		void Collect<T>(List<T> l) {
			if (!activeInHierarchy) return;
			foreach (Component c in comps) if (c is T x && !c.dead) l.Add(x);
			foreach (Transform k in transform.kids) k.gameObject.Collect(l);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component {
		internal bool en = true;
		public bool enabled {
			get => en;
			set { if (en != value) { en = value; Host.Enabled(this); } }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, on;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
		public void StopAllCoroutines() => Host.StopAll(this);
		// Calls the named method of this script (found as messages are) after t seconds of game time.
		public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
	}

	public class Transform : Component {
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Transform parent { get => par; set => SetParent(value); }
		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (ReferenceEquals(p, par)) return;
			Vector3 pos = position, s = lossyScale;
			Quaternion r = rotation;
			bool was = go.Runs;
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = r;
				localScale = p == null ? s : Div(s, p.lossyScale);
			}
			Host.Activation(go, was);
		}
		public Transform root => par == null ? this : par.root;
		public Vector3 position {
			get => par == null ? localPosition : par.TransformPoint(localPosition);
			set => localPosition = par == null ? value : par.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => par == null ? localRotation : par.rotation * localRotation;
			set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 lossyScale => par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 w = localPosition + localRotation * Vector3.Scale(localScale, p);
			return par == null ? w : par.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 w) {
			Vector3 p = par == null ? w : par.InverseTransformPoint(w);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public int childCount => kids.Count;
		public Transform GetChild(int i) => kids[i];
		// A direct child by name, or a path of names split by '/'.
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) if ((t = t.kids.Find(k => k.name == part)) == null) return null;
			return t;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal double until;
		internal Coroutine waitFor;
		internal bool done;
		internal int frame;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
