// Stand-in for the Unity engine's player loop and serializer (the engine is not here): the host runs frames, loads scenes, makes prefabs, resets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static class Host {
		public static event Action OnReset;
		public static string ActiveScene;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Material> materials = new List<Material>();
		internal static string pendingScene;
		internal static bool inFrame;
		static List<Coroutine> routines = new List<Coroutine>();
		static List<(MonoBehaviour who, MethodInfo m, double at)> invokes = new List<(MonoBehaviour, MethodInfo, double)>();
		static List<(Object o, double at)> doomed = new List<(Object, double)>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> msgs = new Dictionary<(Type, string), MethodInfo>();
		static Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static double fixedTime;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// A GameObject that is an asset: it and everything under it get no messages and stay out of the scene.
		public static GameObject NewPrefab(string name) => new GameObject(name) { asset = true };

		public static void Frame(float deltaTime) {
			inFrame = true;
			try {
				Time.frameCount++;
				Time.unscaledDeltaTime = deltaTime;
				// deltaTime is not capped in this stub, so one long frame runs as many FixedUpdate
				// steps as fit into it; Unity limits deltaTime to Time.maximumDeltaTime, which
				// also bounds the fixed steps of one frame.
				Time.deltaTime = deltaTime * Time.timeScale;
				Time.now += Time.deltaTime;
				List<MonoBehaviour> all = Find(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToList();
				Each(all, b => { if (!b.started) { b.started = true; Call(b, "Start"); } });
				while (fixedTime + Time.fixedDeltaTime <= Time.now + 1e-6) {
					fixedTime += Time.fixedDeltaTime;
					Each(all, b => Call(b, "FixedUpdate"), true);
				}
				// No LateUpdate pass follows Update in this stub, so scripts never get LateUpdate,
				// which Unity calls every frame after Update.
				Each(all, b => Call(b, "Update"), true);
				foreach (Coroutine c in routines.ToArray())
					if (!c.done && c.frame != Time.frameCount && (c.waitFor != null ? c.waitFor.done : Time.now >= c.until - 1e-5)) Step(c);
				routines.RemoveAll(c => c.done);
				for (int i = 0; i < invokes.Count; i++) {
					var v = invokes[i];
					if (v.at > Time.now + 1e-5) continue;
					invokes.RemoveAt(i--);
					if (v.who) v.m.Invoke(v.who, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
				GUILayout.Labels = new List<string>();
				// OnGUI runs once a frame in this stub; Unity calls it at least twice a frame, for
				// its layout and repaint events, and again for input events.
				Each(all, b => Call(b, "OnGUI"), true);
			} finally {
				inFrame = false;
			}
			for (int i = 0; i < doomed.Count; i++) {
				if (doomed[i].at > Time.now + 1e-5) continue;
				Object o = doomed[i].o;
				doomed.RemoveAt(i--);
				Kill(o);
			}
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				Load(s);
			}
		}

		public static void Reset() {
			foreach (GameObject g in objects) {
				g.dead = true;
				foreach (Component c in g.comps) c.dead = true;
			}
			foreach (Material m in materials) m.dead = true;
			objects.Clear(); materials.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); scenes.Clear();
			pendingScene = ActiveScene = null;
			inFrame = false;
			fixedTime = Time.now = 0;
			Time.frameCount = 0;
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Screen.width = 800;
			Screen.height = 480;
			SystemInfo.deviceType = DeviceType.Desktop;
			GUILayout.Labels = new List<string>();
			PlayerPrefs.DeleteAll();
			// A fixed seed makes UnityEngine.Random give the same sequence after every reset in
			// this stub, where Unity seeds it randomly at startup.
			Random.rng = new System.Random(1);
			OnReset?.Invoke();
		}

		internal static void Load(string name) {
			foreach (GameObject g in objects.ToArray())
				if (!g.dead && g.transform.parent == null && !g.keep && !g.asset) Kill(g);
			ActiveScene = name;
			if (scenes.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded: it was not registered");
		}

		// The scripts that run; with started, only those whose Start has run: none gets an update before its Start.
		static void Each(List<MonoBehaviour> all, Action<MonoBehaviour> f, bool started = false) {
			foreach (MonoBehaviour b in all) if (!b.dead && b.en && b.go.Runs && (b.started || !started)) f(b);
		}

		internal static GameObject GO(Object o) => o as GameObject ?? (o as Component)?.go;

		// Live objects of a type in the scene: components of active (or, when asked, inactive) objects, GameObjects, Materials.
		internal static IEnumerable<Object> Find(Type t, bool inactive = false) {
			if (typeof(Material).IsAssignableFrom(t)) return materials.Where(t.IsInstanceOfType).ToList();
			return objects.Where(g => g.Runs || inactive && !g.transform.root.gameObject.asset).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).Where(o => !o.dead && t.IsInstanceOfType(o)).ToList();
		}

		// The message's method: the first found by name from the runtime type down its bases, private ones too.
		internal static MethodInfo Msg(Type t, string name) {
			if (msgs.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type b = t; b != null && m == null; b = b.BaseType) m = b.GetMethod(name, All, null, Type.EmptyTypes, null);
			return msgs[(t, name)] = m;
		}

		static void Call(MonoBehaviour b, string name) {
			MethodInfo m = Msg(b.GetType(), name);
			// Any message whose method returns an IEnumerator runs as a coroutine in this stub;
			// Unity allows this for Start but rejects it for Awake, Update, FixedUpdate and OnGUI.
			if (m != null && m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) b.StartCoroutine(e);
		}

		internal static void AddInvoke(MonoBehaviour b, string name, float t) {
			MethodInfo m = Msg(b.GetType(), name);
			if (m == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
			else invokes.Add((b, m, Time.now + t));
		}

		internal static Component Add(GameObject g, Type t) {
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = g;
			Fill(c, 0);
			g.comps.Add(c);
			if (c is MonoBehaviour b && g.Runs) Wake(b);
			return c;
		}

		// Awake once, then OnEnable when the script is enabled and its object runs.
		static void Wake(MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.en && !b.on && !b.dead && b.go.Runs) {
				b.on = true;
				Call(b, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour b) {
			if (!b.on) return;
			b.on = false;
			Call(b, "OnDisable");
		}

		internal static void Enabled(Behaviour be) {
			if (be is MonoBehaviour b && b.go.Runs) {
				if (b.en) Wake(b);
				else Disable(b);
			}
		}

		internal static void Activation(GameObject g, bool was) {
			if (g.Runs != was) Pass(g, !was);
		}

		static void Pass(GameObject g, bool on) {
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour b && !b.dead) {
					if (on) Wake(b);
					else {
						Disable(b);
						StopAll(b);
					}
				}
			foreach (Transform k in g.transform.kids.ToArray()) if (k.go.active) Pass(k.go, on);
		}

		internal static void Destroy(Object o, float t) {
			if (o == null) return;
			if (inFrame || t > 0f) doomed.Add((o, Time.now + t));
			else Kill(o);
		}

		static void Kill(Object o) {
			if (o == null) return;
			if (o is GameObject g) KillGO(g);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c) {
				Drop(c);
				c.go.comps.Remove(c);
			} else {
				o.dead = true;
				if (o is Material m) materials.Remove(m);
			}
		}

		static void KillGO(GameObject g) {
			if (g.dead) return;
			foreach (Component c in g.comps.ToArray()) Drop(c);
			foreach (Transform k in g.transform.kids.ToArray()) KillGO(k.go);
			g.transform.parent?.kids.Remove(g.transform);
			g.dead = true;
			objects.Remove(g);
		}

		static void Drop(Component c) {
			if (c is MonoBehaviour b) {
				Disable(b);
				StopAll(b);
				invokes.RemoveAll(v => v.who == b);
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.dead = true;
		}

		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e) {
			Coroutine c = new Coroutine { owner = b };
			c.stack.Push(e);
			if (!b.go.Runs) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add(c);
			Step(c);
			return c;
		}

		// Runs a coroutine to its next yield: null, WWW and others wait a frame, WaitForSeconds game time, a Coroutine its end; an IEnumerator runs nested.
		static void Step(Coroutine c) {
			c.frame = Time.frameCount;
			c.waitFor = null;
			c.until = 0;
			while (!c.done) {
				IEnumerator top = c.stack.Peek();
				if (!top.MoveNext()) {
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator n) {
					c.stack.Push(n);
					continue;
				}
				if (y is WaitForSeconds w) c.until = Time.now + w.s;
				else if (y is Coroutine o) c.waitFor = o;
				return;
			}
		}

		internal static void StopAll(MonoBehaviour b) {
			foreach (Coroutine c in routines) if (c.owner == b) c.done = true;
		}

		// Copies a GameObject hierarchy: components made fresh, serialized fields copied, references inside it pointed at the copies.
		internal static T Clone<T>(T original, Vector3? position, Quaternion rotation) where T : Object {
			GameObject src = GO(original);
			// A Material or any other object that is neither a GameObject nor a Component also
			// throws here, where Unity's Instantiate copies it.
			if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = Dup(src, null, map);
			root.name = src.name + "(Clone)";
			if (position != null) {
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> kv in map.ToList())
				if (kv.Key is Component c && !(c is Transform)) {
					foreach (FieldInfo f in Fields(c.GetType())) {
						object v = Copy(f.GetValue(c), map, 0);
						if (v != Skip) f.SetValue(kv.Value, v);
					}
					Fill(kv.Value, 0);
				}
			if (root.Runs) Pass(root, true);
			return (T)map[original];
		}

		static GameObject Dup(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(s.name) { layer = s.layer, tag = s.tag, active = s.active };
			Transform t = g.transform, st = s.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			t.par = parent;
			parent?.kids.Add(t);
			map[s] = g;
			map[st] = t;
			foreach (Component c in s.comps)
				if (!(c is Transform) && !c.dead) {
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = g;
					if (n is Behaviour b) b.en = ((Behaviour)c).en;
					g.comps.Add(n);
					map[c] = n;
				}
			foreach (Transform k in st.kids) Dup(k.go, t, map);
			return g;
		}

		static readonly object Skip = new object();

		static object Copy(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 7) return Skip;
			if (v is Array a && t.GetArrayRank() == 1) {
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e = Copy(a.GetValue(i), map, depth + 1);
					r.SetValue(e == Skip ? null : e, i);
				}
				return r;
			}
			if (IsList(t)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) {
					object x = Copy(e, map, depth + 1);
					l.Add(x == Skip ? null : x);
				}
				return l;
			}
			if (!Serializable(t)) return Skip;
			object n2 = New(t);
			foreach (FieldInfo f in Fields(t)) {
				object x = Copy(f.GetValue(v), map, depth + 1);
				if (x != Skip) f.SetValue(n2, x);
			}
			return n2;
		}

		// As the engine's serializer: a null serialized string, array, list or [Serializable] class field becomes empty or new.
		static void Fill(object o, int depth) {
			Type ot = o.GetType();
			if (ot.Namespace == "UnityEngine" || depth > 7) return;
			foreach (FieldInfo f in Fields(ot)) {
				Type t = f.FieldType;
				if (f.GetValue(o) != null) continue;
				object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : IsList(t) || Serializable(t) ? New(t) : null;
				if (v == null) continue;
				Fill(v, depth + 1);
				f.SetValue(o, v);
			}
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool Serializable(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
			&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

		static object New(Type t) => t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		// Serialized fields down to the engine's base classes: public or [SerializeField] ones (every field of the engine's own components), never static, readonly, [NonSerialized] or delegates.
		static FieldInfo[] Fields(Type t) {
			if (fields.TryGetValue(t, out FieldInfo[] r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(All))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (b.Namespace == "UnityEngine" || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) l.Add(f);
			return fields[t] = l.ToArray();
		}
	}
}
