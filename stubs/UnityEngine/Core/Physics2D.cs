// Stand-in for the Unity engine's 2D physics: Rigidbody2D, Collider2D (circle, box), Collision2D, ContactPoint2D, Physics2D (headless, plain integration and overlap messages).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity, mass = 1, drag, angularDrag = 0.05f, gravityScale = 1;
		/// <summary>
		/// A body with simulated set to false is skipped by Integrate, but its colliders still take
		/// part in overlap messages here. In Unity, such a body's colliders are not simulated.
		/// </summary>
		public bool isKinematic, simulated = true;
		float inertiaValue = -1;
		internal Vector2 force;
		internal float torque;

		public Vector2 position {
			get => transform.position;
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}
		public float rotation {
			get => transform.eulerAngles.z;
			set => transform.rotation = Quaternion.AngleAxis(Mathf.DeltaAngle(rotation, value), Vector3.forward) * transform.rotation;
		}
		public Vector2 worldCenterOfMass => position;
		public float inertia {
			get {
				if (inertiaValue >= 0) return inertiaValue;
				float i = 0;
				foreach (Collider2D c in GetComponents<Collider2D>()) {
					if (c is CircleCollider2D cc) i += 0.5f * mass * cc.radius * cc.radius;
					else if (c is BoxCollider2D bc) i += mass * (bc.size.x * bc.size.x + bc.size.y * bc.size.y) / 12f;
				}
				return i > 0 ? i : mass;
			}
			set => inertiaValue = value;
		}
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f; }
		public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) { if (mode == ForceMode2D.Impulse) angularVelocity += t / inertia * Mathf.Rad2Deg; else torque += t; }
		public void AddForceAtPosition(Vector2 f, Vector2 pos, ForceMode2D mode = ForceMode2D.Force) {
			AddForce(f, mode);
			Vector2 r = pos - worldCenterOfMass;
			AddTorque(r.x * f.y - r.y * f.x, mode);
		}

		internal void Integrate(float dt) {
			if (!isKinematic) {
				velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
				velocity *= 1f / (1f + drag * dt);
				angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			force = Vector2.zero; torque = 0;
			if (velocity != Vector2.zero) position += velocity * dt;
			if (angularVelocity != 0) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
		}
	}

	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody => go.GetComponentInParent<Rigidbody2D>();
		public Bounds bounds {
			get {
				Vector2 c = WorldCenter();
				Vector2 e = WorldExtents();
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(e.x * 2, e.y * 2, 0));
			}
		}
		internal Vector2 WorldCenter() => transform.TransformPoint(offset);
		internal abstract Vector2 WorldExtents();
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal float WorldRadius() { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
		internal override Vector2 WorldExtents() { float r = WorldRadius(); return new Vector2(r, r); }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		// World half sizes along the box's own (rotated) axes.
		internal Vector2 Half() { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f; }
		internal Vector2 AxisX() => ((Vector2)transform.right).normalized;
		internal Vector2 AxisY() => ((Vector2)transform.up).normalized;
		internal override Vector2 WorldExtents() {
			Vector2 h = Half(), ax = AxisX(), ay = AxisY();
			return new Vector2(Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y, Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y);
		}
	}

	public struct ContactPoint2D {
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
	}

	public class Collision2D {
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public Rigidbody2D otherRigidbody { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static readonly List<Collider2D> colliders = new List<Collider2D>();
		static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

		internal static void Register(Component c) {
			if (c is Rigidbody2D b) bodies.Add(b);
			else if (c is Collider2D col) colliders.Add(col);
		}
		internal static void Reset() { bodies.Clear(); colliders.Clear(); touching.Clear(); gravity = new Vector2(0, -9.81f); }

		static bool Live(Collider2D c) => !c.destroyed && c.isEnabled && c.go.activeInHierarchy;

		internal static void Simulate(float dt) {
			bodies.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			foreach (Rigidbody2D b in bodies.ToArray())
				if (!b.destroyed && b.simulated && b.go.activeInHierarchy) b.Integrate(dt);

			// Overlapping colliders only get messages here. Unity resolves contacts, but this stub
			// applies no push or impulse, so bodies pass through each other and velocities are
			// unchanged. A pair is also reported even when both bodies are kinematic, which Unity
			// does not do by default.
			var now = new Dictionary<(Collider2D, Collider2D), bool>();
			var points = new Dictionary<(Collider2D, Collider2D), Vector2>();
			var live = colliders.FindAll(Live);
			var rbs = live.ConvertAll(c => c.attachedRigidbody);
			var boxes = live.ConvertAll(c => c.bounds);
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++) {
					Collider2D a = live[i], b = live[j];
					Rigidbody2D ra = rbs[i], rb = rbs[j];
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					Bounds ba = boxes[i], bb = boxes[j];
					if (ba.min.x > bb.max.x || bb.min.x > ba.max.x || ba.min.y > bb.max.y || bb.min.y > ba.max.y) continue;
					if (!Overlap(a, b, out Vector2 p)) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now[key] = a.isTrigger || b.isTrigger;
					points[key] = p;
				}
			foreach (var kv in now) {
				bool was = touching.ContainsKey(kv.Key);
				if (kv.Value) Trigger(kv.Key.Item1, kv.Key.Item2, was ? "OnTriggerStay2D" : "OnTriggerEnter2D");
				else Collide(kv.Key.Item1, kv.Key.Item2, points[kv.Key], was ? "OnCollisionStay2D" : "OnCollisionEnter2D");
			}
			foreach (var kv in touching)
				if (!now.ContainsKey(kv.Key)) Exit(kv.Key, kv.Value);
			touching = now;
		}

		// Pairs touching a collider that is about to be destroyed end now, while its components still exist.
		internal static void Leave(GameObject g) {
			foreach (var kv in new List<KeyValuePair<(Collider2D, Collider2D), bool>>(touching)) {
				if (!kv.Key.Item1.transform.IsChildOf(g.transform) && !kv.Key.Item2.transform.IsChildOf(g.transform)) continue;
				touching.Remove(kv.Key);
				Exit(kv.Key, kv.Value);
			}
		}

		static void Exit((Collider2D, Collider2D) pair, bool trigger) {
			if (trigger) Trigger(pair.Item1, pair.Item2, "OnTriggerExit2D");
			else Collide(pair.Item1, pair.Item2, (pair.Item1.WorldCenter() + pair.Item2.WorldCenter()) * 0.5f, "OnCollisionExit2D");
		}

		static void Trigger(Collider2D a, Collider2D b, string message) { Send(a, message, b); Send(b, message, a); }
		static void Collide(Collider2D a, Collider2D b, Vector2 p, string message) {
			Send(a, message, MakeCollision(a, b, p));
			Send(b, message, MakeCollision(b, a, p));
		}
		static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 p) {
			Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector2 n = (self.WorldCenter() - other.WorldCenter()).normalized;
			return new Collision2D {
				collider = other, otherCollider = self, rigidbody = ro, otherRigidbody = rs,
				relativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero),
				contacts = new[] { new ContactPoint2D { point = p, normal = n, collider = other, otherCollider = self } }
			};
		}
		// The message goes to the collider's object and to its rigidbody's object when that is another one.
		static void Send(Collider2D self, string message, object arg) {
			if (self.destroyed || self.go == null || self.go.destroyed || !self.go.activeInHierarchy) return;
			Engine.SendMessage(self.go, message, arg);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.go != self.go) Engine.SendMessage(rb.go, message, arg);
		}

		static bool Overlap(Collider2D a, Collider2D b, out Vector2 point) {
			if (a is CircleCollider2D ca && b is CircleCollider2D cb) {
				Vector2 d = cb.WorldCenter() - ca.WorldCenter();
				float r1 = ca.WorldRadius(), r2 = cb.WorldRadius();
				point = ca.WorldCenter() + (d.sqrMagnitude > 0 ? d.normalized * r1 : Vector2.zero);
				return d.sqrMagnitude < (r1 + r2) * (r1 + r2);
			}
			if (a is CircleCollider2D c1 && b is BoxCollider2D b1) return CircleBox(c1, b1, out point);
			if (a is BoxCollider2D b2 && b is CircleCollider2D c2) return CircleBox(c2, b2, out point);
			if (a is BoxCollider2D x && b is BoxCollider2D y) {
				point = Closest(x, y.WorldCenter());
				return !Separated(x, y) && !Separated(y, x);
			}
			point = default;
			return false;
		}
		static Vector2 Closest(BoxCollider2D box, Vector2 p) {
			Vector2 c = box.WorldCenter(), h = box.Half(), ax = box.AxisX(), ay = box.AxisY(), d = p - c;
			return c + ax * Mathf.Clamp(Vector2.Dot(d, ax), -h.x, h.x) + ay * Mathf.Clamp(Vector2.Dot(d, ay), -h.y, h.y);
		}
		static bool CircleBox(CircleCollider2D c, BoxCollider2D b, out Vector2 point) {
			point = Closest(b, c.WorldCenter());
			float r = c.WorldRadius();
			return (point - c.WorldCenter()).sqrMagnitude < r * r;
		}
		// Separating axis test along the first box's two axes.
		static bool Separated(BoxCollider2D a, BoxCollider2D b) {
			Vector2 d = b.WorldCenter() - a.WorldCenter(), ha = a.Half(), hb = b.Half(), bx = b.AxisX(), by = b.AxisY();
			foreach ((Vector2 axis, float h) in new[] { (a.AxisX(), ha.x), (a.AxisY(), ha.y) }) {
				float rb = Mathf.Abs(Vector2.Dot(bx, axis)) * hb.x + Mathf.Abs(Vector2.Dot(by, axis)) * hb.y;
				if (Mathf.Abs(Vector2.Dot(d, axis)) >= h + rb) return true;
			}
			return false;
		}
	}
}
