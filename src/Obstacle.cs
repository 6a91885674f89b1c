/*
 * When a locally owned gravity object enters this obstacle's trigger, both are exploded on every
 * client by RPC.
 */
using UnityEngine;

public class Obstacle : GravityObject {
	void OnTriggerEnter2D(Collider2D other)
	{
		GravityObject obj = other.GetComponent<GravityObject> ();
		if (obj && obj.photonView.isMine) {
			obj.photonView.RPC("Explode", PhotonTargets.All, photonView.viewID);
			photonView.RPC("Explode", PhotonTargets.All, photonView.viewID);
		}
	}

}
