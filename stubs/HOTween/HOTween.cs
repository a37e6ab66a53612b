// Stand-in for the HOTween tween library (HOTween is not here): tweens of fields and properties found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
	/// <summary>
	/// Only three ease types exist here, of HOTween's many.
	/// </summary>
	public enum EaseType { Linear, EaseOutCubic, EaseInOutCubic }
	public enum PathType { Linear }

	/// Makes tweens and advances them each engine frame on scaled time.
	public static class HOTween {
		internal static readonly List<Tweener> tweens = new List<Tweener>();
		static GameObject driver;

		static HOTween() {
			Host.OnReset += tweens.Clear;
		}

		public static Tweener To(object target, float duration, TweenParms parms) {
			return Add(new Tweener(target, duration, parms, false));
		}

		public static Tweener To(object target, float duration, string propName, object value) {
			return To(target, duration, new TweenParms().Prop(propName, value));
		}

		public static Tweener From(object target, float duration, TweenParms parms) {
			return Add(new Tweener(target, duration, parms, true));
		}

		public static Tweener From(object target, float duration, string propName, object value) {
			return From(target, duration, new TweenParms().Prop(propName, value));
		}

		static Tweener Add(Tweener tween) {
			if (driver == null) {
				driver = new GameObject("HOTween");
				driver.AddComponent<HOTweenDriver>();
				UnityEngine.Object.DontDestroyOnLoad(driver);
			}
			tweens.Add(tween);
			return tween;
		}
	}

	/// The hidden object whose Update advances the tweens.
	class HOTweenDriver : MonoBehaviour {
		void Update() {
			foreach (Tweener tween in HOTween.tweens.ToArray()) {
				tween.Step(Time.deltaTime);
			}
		}
	}

	/// A Vector3 path through points, walked at even speed along its length.
	public class PlugVector3Path {
		readonly Vector3[] points;
		readonly float length;

		/// <summary>
		/// pathType is ignored, so the points are always joined by straight segments, unlike
		/// HOTween, where PathType.Curved gives a curve through them.
		/// </summary>
		public PlugVector3Path(Vector3[] points, PathType pathType) {
			this.points = points;
			for (int i = 1; i < points.Length; i++) {
				length += Vector3.Distance(points[i - 1], points[i]);
			}
		}

		public Vector3 Eval(float t) {
			float d = t * length;
			for (int i = 1; i < points.Length; i++) {
				float seg = Vector3.Distance(points[i - 1], points[i]);
				if (d <= seg && seg > 0f) {
					return Vector3.Lerp(points[i - 1], points[i], d / seg);
				}
				d -= seg;
			}
			return points[points.Length - 1];
		}
	}

	/// A tween's settings, chained.
	public class TweenParms {
		internal readonly List<Tweener.PropTween> props = new List<Tweener.PropTween>();
		internal EaseType ease = EaseType.EaseOutCubic; // the default ease here
		internal Action<TweenEvent> onComplete;
		internal bool autoKill = true;
		internal int loops = 1;

		public TweenParms Prop(string name, object value, bool relative = false) {
			props.Add(new Tweener.PropTween { name = name, value = value, relative = relative });
			return this;
		}

		public TweenParms Ease(EaseType easeType) {
			ease = easeType;
			return this;
		}

		public TweenParms OnComplete(Action<TweenEvent> handler) {
			onComplete = handler;
			return this;
		}

		public TweenParms AutoKill(bool autoKill) {
			this.autoKill = autoKill;
			return this;
		}

		/// Times to play; -1 for ever.
		public TweenParms Loops(int loops) {
			this.loops = loops;
			return this;
		}
	}

	/// One running tween of a target's float, Vector3 or Color members.
	public class Tweener {
		internal class PropTween {
			public string name;
			public object value;
			public bool relative;
			public object start, end;
			public Func<object> get;
			public Action<object> set;
		}

		readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		readonly bool isFrom;
		float elapsed;
		int loopsDone;
		bool killed;

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom) {
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			this.isFrom = isFrom;
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			foreach (PropTween p in parms.props) {
				PropertyInfo pi = target.GetType().GetProperty(p.name, flags);
				FieldInfo fi = pi == null ? target.GetType().GetField(p.name, flags) : null;
				if (pi == null && fi == null) {
					throw new ArgumentException("No field or property " + p.name + " on " + target.GetType().Name);
				}
				p.get = () => pi != null ? pi.GetValue(target) : fi.GetValue(target);
				p.set = v => { if (pi != null) pi.SetValue(target, v); else fi.SetValue(target, v); };
				object current = p.get();
				object given = p.relative ? Add(current, p.value) : p.value;
				p.start = isFrom ? given : current;
				p.end = isFrom ? current : given;
			}
			Apply(0f);
		}

		/// Plays again from the start, unless killed (by Kill, or by AutoKill on finishing).
		public void Restart() {
			if (killed) {
				return;
			}
			elapsed = 0f;
			loopsDone = 0;
			Apply(0f);
			if (!HOTween.tweens.Contains(this)) {
				HOTween.tweens.Add(this);
			}
		}

		public void Kill() {
			killed = true;
			HOTween.tweens.Remove(this);
		}

		internal void Step(float dt) {
			if (target is UnityEngine.Object o && o == null) {
				Kill();
				return;
			}
			elapsed += dt;
			if (elapsed < duration) {
				Apply(elapsed / duration);
				return;
			}
			loopsDone++;
			if (parms.loops < 0 || loopsDone < parms.loops) {
				elapsed = duration > 0f ? elapsed % duration : 0f;
				Apply(elapsed / Math.Max(duration, 1e-6f));
				return;
			}
			Apply(1f);
			// Without AutoKill a finished tween stays at its end, ready for Restart.
			HOTween.tweens.Remove(this);
			killed = parms.autoKill;
			// The handler gets an empty TweenEvent that carries neither the tween nor its parms,
			// unlike HOTween's.
			parms.onComplete?.Invoke(new TweenEvent());
		}

		void Apply(float t) {
			t = Ease(parms.ease, t);
			// Members of any other type, such as int, Vector2 or Quaternion, are left unchanged,
			// unlike HOTween, whose plugins tween those too.
			foreach (PropTween p in parms.props) {
				if (p.value is PlugVector3Path path) {
					p.set(path.Eval(t));
				} else if (p.start is float a) {
					p.set(a + ((float)p.end - a) * t);
				} else if (p.start is Vector3 v) {
					p.set(v + ((Vector3)p.end - v) * t);
				} else if (p.start is Color c) {
					Color e = (Color)p.end;
					p.set(new Color(c.r + (e.r - c.r) * t, c.g + (e.g - c.g) * t, c.b + (e.b - c.b) * t, c.a + (e.a - c.a) * t));
				}
			}
		}

		static object Add(object a, object b) {
			if (a is float f) return f + (float)b;
			if (a is Vector3 v) return v + (Vector3)b;
			return (Color)a + (Color)b;
		}

		static float Ease(EaseType ease, float t) {
			switch (ease) {
				case EaseType.EaseOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
				default: return t;
			}
		}
	}
}

namespace Holoville.HOTween.Core {
	/// What an OnComplete handler receives.
	public class TweenEvent {
	}
}
