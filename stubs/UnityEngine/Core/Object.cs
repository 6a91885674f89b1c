// Stand-in for the Unity engine's Object, Component, Behaviour, MonoBehaviour and GameObject (headless, for running the game's scripts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine {
	public class Object {
		static int lastId;
		int id = Interlocked.Increment(ref lastId);
		string objName = "";
		internal bool destroyed;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => objName;
		internal virtual void SetName(string value) => objName = value;
		public int GetInstanceID() => id;
		internal void NewId() => id = Interlocked.Increment(ref lastId);

		/// <summary>
		/// The null checks are `o is null` and `destroyed`. The `destroyed` flag is set only by
		/// code outside this class.
		/// </summary>
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }

		public static Object Instantiate(Object original) => Engine.Clone(original, null, false, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, false, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindAll(type, true)) return o; return null; }
		public static T[] FindObjectsOfType<T>() where T : Object { var l = new List<T>(); foreach (Object o in Engine.FindAll(typeof(T), false)) l.Add((T)o); return l.ToArray(); }
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public string tag { get => go.tag; set => go.tag = value; }
		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
		public bool CompareTag(string t) => go.CompareTag(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;
		public bool enabled {
			get => isEnabled;
			set { if (isEnabled == value) return; isEnabled = value; Engine.OnEnabledChanged(this); }
		}
		public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = ScriptMethods.Find(GetType(), methodName, value == null ? 0 : 1) ?? ScriptMethods.Find(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = m.GetParameters().Length == 0 ? m.Invoke(this, null) : m.Invoke(this, new[] { value });
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Engine.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true, asset;
		/// <summary>
		/// Any int is accepted here. Unity only allows layers 0 to 31 and reports an error for
		/// other values.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here and CompareTag only compares text. Unity throws when a tag
		/// that is not defined is assigned, and reports an error when one is compared.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, (Type[])null) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			tr = new Transform { go = this };
			comps.Add(tr);
			Engine.allObjects.Add(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, Transform transform) {
			this.name = name;
			tr = transform; tr.go = this;
			comps.Add(tr);
		}

		public GameObject gameObject => this;
		public Transform transform => tr;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && !asset && !destroyed && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy);
		internal bool isAssetTree { get { for (Transform t = tr; t != null; t = t.parentTr) if (t.go.asset) return true; return false; } }

		public void SetActive(bool value) {
			if (selfActive == value || destroyed) return;
			selfActive = value;
			Engine.RefreshTree(this);
		}
		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return tr;
			if (type == typeof(RectTransform)) {
				if (!(tr is RectTransform)) { var rt = new RectTransform(); rt.TakeOver(tr); comps[comps.IndexOf(tr)] = rt; tr = rt; }
				return tr;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			// A type that is not a concrete Component fails here with an exception from Activator
			// or the cast. Unity logs an error instead and returns null. No check against
			// [DisallowMultipleComponent] is made either.
			var c = (Component)Activator.CreateInstance(type, true);
			// As the engine's serializer does, a serialized field of a [Serializable] class is never null.
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.FieldType.IsClass && f.FieldType.IsSerializable && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !(f.FieldType.Namespace ?? "").StartsWith("System") && !f.FieldType.IsArray && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
			c.go = this;
			comps.Add(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in comps) if (c is T t && !c.destroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (c is T t && !c.destroyed) l.Add(t); return l.ToArray(); }
		public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c); return l.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { var l = GetComponentsInChildren<T>(includeInactive); return l.Length > 0 ? l[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); CollectChildren(this, includeInactive, l); return l.ToArray(); }
		static void CollectChildren<T>(GameObject g, bool includeInactive, List<T> l) {
			if (!includeInactive && !g.activeInHierarchy && !g.isAssetTree) return;
			foreach (Component c in g.comps) if (c is T t && !c.destroyed) l.Add(t);
			foreach (Transform ch in g.tr.children.ToArray()) CollectChildren(ch.go, includeInactive, l);
		}
		/// <summary>
		/// This walks up through parents whether or not they are active, unlike Unity, whose
		/// GetComponentInParent only returns components on active objects.
		/// </summary>
		public T GetComponentInParent<T>() { for (Transform t = tr; t != null; t = t.parentTr) { T c = t.go.GetComponent<T>(); if (c != null) return c; } return default; }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
	}
}
