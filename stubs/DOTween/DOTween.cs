// Stand-in for the tween library's public API (DOTween, DOVirtual, Tween, Sequence and their settings), stepped by the headless engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening {
	public enum Ease {
		Unset, Linear,
		InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	// Base of every tween: delay, loops, callbacks and the flags the manager steps by.
	public abstract class Tween {
		internal object id, target;
		internal Ease ease = Ease.OutQuad;
		internal float delay, waited, duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool autoKill = true, started, complete, killed;
		internal Sequence sequence;
		internal TweenCallback onUpdate, onComplete;

		internal abstract void Startup();
		internal abstract void Advance(float dt);
		// Jumps to the end values and runs the callbacks.
		internal abstract void Complete();

		// Counts the delay down; true once started, with dt reduced to the time left after the delay.
		internal bool Begin(ref float dt) {
			if (started) return true;
			waited += dt;
			if (waited < delay) return false;
			dt = waited - delay;
			started = true;
			Startup();
			return true;
		}

		internal void Finish() {
			if (complete) return;
			complete = true;
			TweenManager.Call(onComplete);
			if (autoKill) killed = true;
		}

		// Engine objects match by reference (destroyed ones compare equal to each other), other ids by Equals.
		internal bool Matches(object targetOrId) {
			return targetOrId != null && (Same(target, targetOrId) || Same(id, targetOrId));
		}

		static bool Same(object a, object b) {
			return a is UnityEngine.Object ? ReferenceEquals(a, b) : Equals(a, b);
		}
	}

	// A tween of one value: eased progress per loop, applied by the typed subclass.
	public abstract class Tweener : Tween {
		internal float time;
		internal int loop;

		internal abstract void Set(float easedProgress);
		internal abstract void Shift();

		void Apply() {
			float p = duration > 0f ? Math.Min(time / duration, 1f) : 1f;
			if (loopType == LoopType.Yoyo && (loop & 1) == 1) p = 1f - p;
			Set(EaseCurves.Evaluate(ease, p));
		}

		internal override void Advance(float dt) {
			if (!Begin(ref dt)) return;
			time += dt;
			int last = loops < 0 ? int.MaxValue : Math.Max(loops, 1) - 1;
			while (duration > 0f && time >= duration && loop < last) {
				time -= duration;
				loop++;
				if (loopType == LoopType.Incremental) Shift();
			}
			if (time >= duration) {
				Complete();
				return;
			}
			Apply();
			TweenManager.Call(onUpdate);
		}

		internal override void Complete() {
			if (!started) {
				started = true;
				Startup();
			}
			for (int last = Math.Max(loops, 1) - 1; loops > 0 && loop < last; ) {
				loop++;
				if (loopType == LoopType.Incremental) Shift();
			}
			time = duration;
			Apply();
			TweenManager.Call(onUpdate);
			Finish();
		}
	}

	// Nested tweens played on one timeline; each gets the part of the sequence's time that falls after its position.
	// The sequence's own ease and loops are not applied.
	public sealed class Sequence : Tween {
		readonly List<Tween> items = new List<Tween>();
		readonly List<float> at = new List<float>();
		float elapsed;

		internal void Add(Tween t, float position) {
			t.sequence = this;
			if (t.loops < 0) t.loops = 1;
			items.Add(t);
			at.Add(position);
			duration = Math.Max(duration, position + t.delay + t.duration * Math.Max(t.loops, 1));
		}

		internal override void Startup() {}

		internal override void Advance(float dt) {
			if (!Begin(ref dt)) return;
			float from = elapsed;
			elapsed += dt;
			bool done = true;
			for (int i = 0; i < items.Count; i++) {
				Tween t = items[i];
				if (t.complete || t.killed) continue;
				if (TweenManager.TargetGone(t)) {
					t.killed = true;
					continue;
				}
				if (elapsed >= at[i]) t.Advance(elapsed - Math.Max(at[i], from));
				if (!t.complete && !t.killed) done = false;
			}
			TweenManager.Call(onUpdate);
			if (done) Finish();
		}

		internal override void Complete() {
			started = true;
			foreach (Tween t in items) {
				if (!t.complete && !t.killed && !TweenManager.TargetGone(t)) t.Complete();
			}
			TweenManager.Call(onUpdate);
			Finish();
		}
	}

	public static class DOTween {
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
			return TweenManager.Create(getter, setter, endValue, duration, Lerp.Int, null);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
			return TweenManager.Create(getter, setter, endValue, duration, Lerp.Color, null);
		}

		public static Sequence Sequence() {
			Sequence s = new Sequence();
			TweenManager.Add(s);
			return s;
		}

		// Kills the tweens whose target or id is targetOrId (completing them first if asked); returns how many.
		public static int Kill(object targetOrId, bool complete = false) {
			int n = 0;
			foreach (Tween t in TweenManager.Active()) {
				if (!t.Matches(targetOrId)) continue;
				if (complete && !t.complete) t.Complete();
				t.killed = true;
				n++;
			}
			return n;
		}

		// Sends the tweens whose target or id is targetOrId to their end values and runs OnComplete; returns how many.
		public static int Complete(object targetOrId) {
			int n = 0;
			foreach (Tween t in TweenManager.Active()) {
				if (t.complete || t.killed || !t.Matches(targetOrId)) continue;
				t.Complete();
				n++;
			}
			return n;
		}
	}

	public static class DOVirtual {
		public static Tweener Int(int from, int to, float duration, TweenCallback<int> onVirtualUpdate) {
			return TweenManager.Create(() => from, x => {
				try {
					onVirtualUpdate(x);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}, to, duration, Lerp.Int, null);
		}
	}

	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		// loops -1 repeats forever.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		// Tweens play from creation on; Play only hands the tween back.
		public static T Play<T>(this T t) where T : Tween { return t; }

		public static Sequence Append(this Sequence s, Tween t) {
			s.Add(t, s.duration);
			return s;
		}
	}

	// Editor-made tween components: plain components here.
	public class DOTweenVisualManager : MonoBehaviour {}

	public class DOTweenAnimation : MonoBehaviour {
		public void DOPlay() {}
		public void DORewind() {}
	}
}
