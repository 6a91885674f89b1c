// Stand-in for the Unity engine's Transform and RectTransform (headless, for running the game's scripts).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 position {
			get => parentTr == null ? localPos : parentTr.TransformPoint(localPos);
			set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentTr == null ? localRot : parentTr.rotation * localRot;
			set => localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTr == null ? v : parentTr.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTr != null) p = parentTr.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
		}

		public Transform parent { get => parentTr; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentTr || (p != null && p.IsChildOf(this))) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (go != null && !go.destroyed) Engine.RefreshTree(go);
		}
		internal void SetParentRaw(Transform p) { parentTr?.children.Remove(this); parentTr = p; p?.children.Add(this); }
		/// <summary>
		/// A root gives 0 here, and SetSiblingIndex leaves roots where they are. Unity instead
		/// gives and reorders a root's index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentTr == null ? 0 : parentTr.children.IndexOf(this);
		public void SetSiblingIndex(int index) {
			if (parentTr == null) return;
			var l = parentTr.children; l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// Used when a RectTransform replaces a plain Transform (AddComponent<RectTransform>).
		internal void TakeOver(Transform old) {
			go = old.go; localPos = old.localPos; localRot = old.localRot; localScl = old.localScl;
			parentTr = old.parentTr;
			if (parentTr != null) parentTr.children[parentTr.children.IndexOf(old)] = this;
			foreach (Transform c in old.children) { c.parentTr = this; children.Add(c); }
			old.children.Clear(); old.parentTr = null; old.destroyed = true;
		}
		internal virtual void CopyValues(Transform src) { localPos = src.localPos; localRot = src.localRot; localScl = src.localScl; }
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);

		public Rect rect {
			get {
				Vector2 size = sizeDelta;
				if (parentTr is RectTransform p) size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
		// The local position of the anchor reference point inside the parent's rect.
		Vector2 AnchorReference() {
			if (!(parentTr is RectTransform p)) return Vector2.zero;
			Rect pr = p.rect;
			Vector2 a = new Vector2(Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x), Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y));
			return pr.min + Vector2.Scale(pr.size, a);
		}
		public Vector2 anchoredPosition {
			get => (Vector2)localPosition - AnchorReference();
			set { Vector2 v = value + AnchorReference(); localPosition = new Vector3(v.x, v.y, localPosition.z); }
		}
		internal override void CopyValues(Transform src) {
			base.CopyValues(src);
			if (src is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
		}
	}
}
