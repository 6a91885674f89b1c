// Stand-in for the tween library's core: getter/setter delegates, the typed tweener, the per-frame manager, ease curves and value plugins.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening.Core {
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	// Tweens one value of type T from the getter's value at start to the end value.
	internal sealed class TweenerCore<T> : Tweener {
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		T start, end;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp) {
			this.getter = getter;
			this.setter = setter;
			this.end = end;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal override void Startup() { start = getter(); }
		internal override void Set(float easedProgress) { setter(lerp(start, end, easedProgress)); }

		// Incremental loops: the next loop goes on from the end by the same change.
		internal override void Shift() {
			T s = start;
			start = end;
			end = lerp(s, end, 2f);
		}
	}

	// Holds the playing tweens and advances them once per engine frame.
	internal static class TweenManager {
		static readonly List<Tween> tweens = new List<Tween>();

		static TweenManager() {
			Host.Updating += Step;
			Host.Resetting += () => {
				foreach (Tween t in tweens) t.killed = true;
				tweens.Clear();
			};
		}

		internal static void Add(Tween t) { tweens.Add(t); }

		internal static Tweener Create<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, object target) {
			Tweener t = new TweenerCore<T>(getter, setter, end, duration, lerp);
			t.target = target;
			Add(t);
			return t;
		}

		// The top-level tweens not killed yet, as a copy safe against callbacks that add or kill tweens.
		internal static List<Tween> Active() {
			return tweens.FindAll(t => !t.killed && t.sequence == null);
		}

		internal static bool TargetGone(Tween t) {
			return t.target is UnityEngine.Object o && o == null;
		}

		internal static void Call(TweenCallback callback) {
			if (callback == null) return;
			try {
				callback();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		static void Step() {
			float dt = Time.deltaTime;
			// Tweens made during this step (in callbacks) are past count and start on the next step.
			for (int count = tweens.Count, i = 0; i < count && i < tweens.Count; i++) {
				Tween t = tweens[i];
				if (t.killed || t.complete || t.sequence != null) continue;
				if (TargetGone(t)) {
					t.killed = true;
					continue;
				}
				try {
					t.Advance(dt);
				} catch (Exception e) {
					Debug.LogException(e);
					t.killed = true;
				}
			}
			tweens.RemoveAll(t => t.killed || t.sequence != null);
		}
	}
}

namespace DG.Tweening.Core.Easing {
	// Ease curves on progress 0..1; Unset and unknown eases use OutQuad.
	public static class EaseCurves {
		public static float Evaluate(Ease ease, float t) {
			if (ease == Ease.Linear) return t;
			if (ease < Ease.InSine || ease > Ease.InOutBounce) ease = Ease.OutQuad;
			int family = (ease - Ease.InSine) / 3;
			switch ((ease - Ease.InSine) % 3) {
				case 0: return In(family, t);
				case 1: return 1f - In(family, 1f - t);
				default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
			}
		}

		// The "In" curve of each family in enum order: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
		static float In(int family, float t) {
			switch (family) {
				case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
				case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
				case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
				case 7: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
				case 8: return t * t * (2.70158f * t - 1.70158f);
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t) {
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}

namespace DG.Tweening.Plugins {
	// Unclamped interpolation for each tweened value type (eases such as OutBack overshoot).
	internal static class Lerp {
		internal static readonly Func<int, int, float, int> Int = (a, b, e) => (int)Math.Round(a + (b - a) * (double)e, MidpointRounding.AwayFromZero);
		internal static readonly Func<float, float, float, float> Float = Mathf.LerpUnclamped;
		internal static readonly Func<Vector2, Vector2, float, Vector2> Vector2 = (a, b, e) => UnityEngine.Vector3.LerpUnclamped(a, b, e);
		internal static readonly Func<Vector3, Vector3, float, Vector3> Vector3 = UnityEngine.Vector3.LerpUnclamped;
		internal static readonly Func<Color, Color, float, Color> Color = (a, b, e) => new UnityEngine.Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		// Rotations take the shortest way and stop at the ends.
		internal static readonly Func<Quaternion, Quaternion, float, Quaternion> Rotation = (a, b, e) => Quaternion.Lerp(a, b, e);
	}
}

namespace DG.Tweening.Plugins.Options {
	// Nothing here is used; the type keeps the namespace that the scripts import.
	internal struct NoOptions {}
}
