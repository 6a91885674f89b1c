using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulls every gravity object toward itself while a round runs; one that reaches the core
/// explodes. inDanger is set by BlackHoleDangerZone while the local ship is close.
/// </summary>
public class BlackHole : MonoBehaviour {

	private static List<GravityObject> objects = new List<GravityObject>();

	public float pullForce = 6f;
	public float coreRadius = 0.75f;

	[HideInInspector]
	public bool inDanger;

	public static void AddObject(GravityObject obj) {
		if (!objects.Contains(obj)) {
			objects.Add(obj);
		}
	}

	public static void RemoveObject(GravityObject obj) {
		objects.Remove(obj);
	}

	void FixedUpdate() {
		if (Game.State != Game.GameState.Running) {
			return;
		}

		Vector2 center = transform.position;
		foreach (GravityObject obj in objects.ToArray()) {
			if (!obj || !obj.mRigidbody) {
				continue;
			}
			Vector2 offset = center - obj.mRigidbody.position;
			if (offset.magnitude < coreRadius) {
				// Only the owner announces it, so the object explodes once on every client.
				if (obj.photonView.isMine) {
					obj.photonView.RPC("Explode", PhotonTargets.All, -2);
				}
				continue;
			}
			float pull = pullForce * obj.mRigidbody.mass * Mathf.Max(0f, 1f - obj.gravityResistance);
			obj.mRigidbody.AddForce(offset.normalized * pull);
		}
	}
}
