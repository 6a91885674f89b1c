/*
 * Explodes the locally owned ship on every client, passing -1 as the id, whenever it enters or
 * stays in this trigger. The collider is switched on by GameStart and off by GameOver, so the
 * boundary does nothing outside a match.
 */
using UnityEngine;

public class ShipBoundary : MonoBehaviour 
{
	Collider2D mCollider;

	void Awake () {
		Game.Subscribe (Game.MessageType.GameStart, OnGameStart);
		Game.Subscribe (Game.MessageType.GameOver, OnGameEnd);

		mCollider = GetComponent<Collider2D> ();
		mCollider.enabled = false;
	}

	private void OnGameStart(Game.GameMessage message){
		mCollider.enabled = true;
	}

	private void OnGameEnd(Game.GameMessage message){
		mCollider.enabled = false;
	}

	void OnTriggerEnter2D(Collider2D other){
		Ship ship = other.GetComponent<Ship> ();
		if (ship && ship.photonView.isMine) {
			ship.photonView.RPC ("Explode", PhotonTargets.All, -1);
		}
	}

	void OnTriggerStay2D(Collider2D other){
		Ship ship = other.GetComponent<Ship> ();
		if (ship && ship.photonView.isMine) {
			ship.photonView.RPC ("Explode", PhotonTargets.All, -1);
		}
	}
}
