// Stand-in for the Unity engine's script runtime: lifecycle calls, messages, Invoke, coroutines, Destroy and Instantiate (headless).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	// Lifecycle and message methods of a script type, found by reflection (public or private, in the class or a base class).
	internal sealed class ScriptMethods {
		static readonly ConcurrentDictionary<Type, ScriptMethods> cache = new ConcurrentDictionary<Type, ScriptMethods>();
		static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> byName = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
		public MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDestroy,
			OnTriggerEnter2D, OnTriggerStay2D, OnTriggerExit2D, OnCollisionEnter2D, OnCollisionStay2D, OnCollisionExit2D;

		public static ScriptMethods For(Type t) => cache.GetOrAdd(t, type => {
			var m = new ScriptMethods();
			foreach (FieldInfo f in typeof(ScriptMethods).GetFields()) f.SetValue(m, Find(type, f.Name, f.Name.Contains("2D") ? 1 : 0));
			return m;
		});
		public static MethodInfo Find(Type type, string name, int argc) => byName.GetOrAdd((type, name, argc), k => {
			for (Type t = k.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (mi.Name == k.Item2 && mi.GetParameters().Length == k.Item3 && !mi.IsGenericMethodDefinition) return mi;
			return null;
		});
	}

	internal static class Engine {
		internal static readonly List<GameObject> allObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
		internal static bool inEndOfFrame;

		sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double time; public float rate; }

		// ---- calls ----
		internal static object Call(MonoBehaviour mb, MethodInfo m, object arg = null) {
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
			catch (Exception e) { Debug.LogException(e, mb); }
			return null;
		}
		internal static void Safe(Action a) { try { a(); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); } catch (Exception e) { Debug.LogException(e); } }

		internal static bool SendMessage(GameObject g, string name, object value) {
			bool any = false;
			foreach (Component c in g.comps.ToArray()) {
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				Type t = mb.GetType();
				MethodInfo m = value != null ? ScriptMethods.Find(t, name, 1) ?? ScriptMethods.Find(t, name, 0) : ScriptMethods.Find(t, name, 0) ?? ScriptMethods.Find(t, name, 1);
				if (m == null) continue;
				any = true;
				Call(mb, m, value);
			}
			return any;
		}

		internal static IEnumerable<Transform> Subtree(Transform root) {
			yield return root;
			foreach (Transform c in root.children.ToArray()) foreach (Transform t in Subtree(c)) yield return t;
		}

		// ---- lifecycle ----
		internal static void OnComponentAdded(Component c) {
			Register(c);
			if (c is MonoBehaviour mb) Refresh(mb);
		}
		static void Register(Component c) {
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			Physics2D.Register(c);
		}
		internal static void OnEnabledChanged(Behaviour b) {
			if (b is MonoBehaviour mb) Refresh(mb);
			// An audio source set to play on awake starts when it is enabled.
			if (b is AudioSource a && a.isEnabled && a.playOnAwake) a.Play();
		}
		internal static void RefreshTree(GameObject g) {
			foreach (Transform t in Subtree(g.tr))
				foreach (Component c in t.go.comps.ToArray())
					if (c is MonoBehaviour mb) Refresh(mb);
		}
		static void Refresh(MonoBehaviour mb) {
			if (mb.destroyed || mb.go == null || mb.go.destroyed) return;
			bool active = mb.go.activeInHierarchy;
			if (active && !mb.awoken) {
				mb.awoken = true;
				Call(mb, ScriptMethods.For(mb.GetType()).Awake);
				if (mb.destroyed) return;
				active = mb.go.activeInHierarchy;
			}
			bool shouldLive = active && mb.isEnabled && mb.awoken;
			if (shouldLive && !mb.live) { mb.live = true; Call(mb, ScriptMethods.For(mb.GetType()).OnEnable); }
			else if (!shouldLive && mb.live) { mb.live = false; Call(mb, ScriptMethods.For(mb.GetType()).OnDisable); }
			if (!mb.go.activeInHierarchy) StopCoroutines(mb, null);
		}
		static bool EnsureStarted(MonoBehaviour mb) {
			if (mb.destroyed || !mb.live) return false;
			if (!mb.started) {
				mb.started = true;
				if (Call(mb, ScriptMethods.For(mb.GetType()).Start) is IEnumerator e) StartCoroutine(mb, e, "Start");
			}
			return mb.live && !mb.destroyed;
		}
		internal static void RunStarts() { foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.started) EnsureStarted(mb); }
		internal static void RunPhase(Func<ScriptMethods, MethodInfo> pick) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (!mb.live || mb.destroyed) continue;
				MethodInfo m = pick(ScriptMethods.For(mb.GetType()));
				if (m != null && EnsureStarted(mb)) Call(mb, m);
			}
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Time.t + t));
		internal static void RunDestroyQueue() {
			for (int pass = 0; pass < 10; pass++) {
				var due = destroyQueue.FindAll(d => Time.Reached(d.time));
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(d => Time.Reached(d.time));
				foreach (var d in due) DestroyNow(d.obj);
			}
			allObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}
		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				var all = new List<GameObject>();
				foreach (Transform t in Subtree(g.tr)) all.Add(t.go);
				foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
				foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, ScriptMethods.For(mb.GetType()).OnDestroy);
				Physics2D.Leave(g);
				foreach (GameObject x in all) { foreach (Component c in x.comps) c.destroyed = true; x.destroyed = true; }
				g.tr.SetParentRaw(null);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) {
					Disable(mb);
					if (mb.awoken) Call(mb, ScriptMethods.For(mb.GetType()).OnDestroy);
				}
				c.destroyed = true;
				c.go?.comps.Remove(c);
			} else o.destroyed = true;
		}
		static void Disable(MonoBehaviour mb) {
			if (mb.live) { mb.live = false; Call(mb, ScriptMethods.For(mb.GetType()).OnDisable); }
			StopCoroutines(mb, null);
			CancelInvoke(mb, null);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) {
			if (rate == 0) { Debug.LogError("InvokeRepeating: repeat rate must be greater than 0."); return; }
			invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.t + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
		internal static void RunInvokes() {
			foreach (InvokeEntry i in invokes.ToArray()) {
				for (int n = 0; n < 100 && Time.Reached(i.time) && invokes.Contains(i); n++) {
					if (i.mb.destroyed) { invokes.Remove(i); break; }
					if (i.rate < 0) invokes.Remove(i); else i.time += i.rate;
					MethodInfo m = ScriptMethods.Find(i.mb.GetType(), i.name, 0);
					if (m == null) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
					else Call(i.mb, m);
				}
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!mb.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match) {
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)mb && (match == null || match(c))) { c.done = true; coroutines.Remove(c); }
		}
		static void Advance(Coroutine co) {
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) { Finish(co); return; } continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.waitFrame = Time.frameCount;
				co.waitInEnd = inEndOfFrame;
				if (y is WaitForSeconds w) co.waitUntil = Time.t + w.seconds;
				return;
			}
		}
		// Coroutines waiting on this one go on at once, in the same frame.
		static void Finish(Coroutine co) {
			co.done = true;
			coroutines.Remove(co);
			foreach (Coroutine w in coroutines.ToArray())
				if (w.wait == co && !w.done && !w.owner.destroyed && w.owner.go.activeInHierarchy) Advance(w);
		}
		static bool Ready(Coroutine co, bool endPhase) {
			object y = co.wait;
			if (y is WaitForEndOfFrame) return endPhase && (Time.frameCount > co.waitFrame || !co.waitInEnd);
			if (endPhase) return false;
			switch (y) {
				case WaitForSeconds _: return Time.frameCount > co.waitFrame && Time.Reached(co.waitUntil);
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return Time.frameCount > co.waitFrame;
			}
		}
		internal static void RunCoroutines(bool endPhase) {
			inEndOfFrame = endPhase;
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, endPhase)) Advance(co);
			}
			inEndOfFrame = false;
		}

		// ---- find ----
		internal static IEnumerable<Object> FindAll(Type type, bool firstOnly) {
			foreach (GameObject g in allObjects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- instantiate ----
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null) {
				// MemberwiseClone copies a non-GameObject Object shallowly, so the copy's arrays,
				// lists and other reference fields are the original's own objects; Unity makes
				// such a copy through serialization, so its fields get objects of their own.
				var copy = (Object)memberwiseClone.Invoke(original, null);
				copy.NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = CopyTree(src, null, map, pairs);
			foreach (var (a, b) in pairs) CopyFields(a, b, map);
			root.name = src.name + "(Clone)";
			if (parent != null) {
				root.tr.SetParentRaw(parent);
				if (worldStays) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
			}
			if (setPose) { root.tr.position = pos; root.tr.rotation = rot; }
			foreach (Transform t in Subtree(root.tr)) {
				allObjects.Add(t.go);
				foreach (Component c in t.go.comps) Register(c);
			}
			RefreshTree(root);
			return original is Component ? (Object)map[original] : root;
		}
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
			var g = new GameObject(src.name, src.tr is RectTransform ? new RectTransform() : new Transform());
			g.tr.CopyValues(src.tr);
			g.layer = src.layer; g.tag = src.tag; g.selfActive = src.selfActive;
			map[src] = g; map[src.tr] = g.tr;
			if (parent != null) g.tr.SetParentRaw(parent);
			foreach (Component c in src.comps) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in src.tr.children) CopyTree(ch.go, g.tr, map, pairs);
			return g;
		}
		/// <summary>
		/// Every instance field that is not readonly is copied, including private fields without
		/// [SerializeField] and [NonSerialized] fields; Unity's Instantiate copies only serialized
		/// fields and leaves the rest at the values the constructor gives.
		/// </summary>
		static void CopyFields(object a, object b, Dictionary<object, object> map, int depth = 0) {
			for (Type t = a.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && CopyValue(f.GetValue(a), map, depth, out object v)) f.SetValue(b, v);
			if (a is Behaviour ba) ((Behaviour)b).isEnabled = ba.isEnabled;
		}
		// Gives the value for the copy; false keeps the copy's own (constructor) value, as for types the engine does not serialize.
		static bool CopyValue(object v, Dictionary<object, object> map, int depth, out object result) {
			result = v;
			if (v == null || v is string) return true;
			if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			Type vt = v.GetType();
			if (vt.IsValueType) return true;
			if (depth > 8 || v is Delegate) return false;
			if (v is Array arr) {
				var na = (Array)arr.Clone();
				if (!vt.GetElementType().IsValueType)
					for (int i = 0; i < na.Length; i++) if (CopyValue(arr.GetValue(i), map, depth + 1, out object e)) na.SetValue(e, i);
				result = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1, out object ne) ? ne : e);
				result = nl;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.Namespace?.StartsWith("System") != true) {
				result = memberwiseClone.Invoke(v, null);
				CopyFields(v, result, map, depth + 1);
				return true;
			}
			return false;
		}

		// ---- frame and reset ----
		internal static void DestroyAll() {
			// Objects made by OnDisable/OnDestroy during the teardown go too.
			for (int pass = 0; pass < 5 && allObjects.Exists(g => !g.destroyed); pass++) {
				foreach (GameObject g in allObjects.ToArray()) if (!g.destroyed && g.tr.parentTr == null) DestroyNow(g);
				foreach (GameObject g in allObjects.ToArray()) if (!g.destroyed) DestroyNow(g);
			}
			allObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
		}
	}
}
