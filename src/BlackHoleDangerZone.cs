/*
 * Raises the black hole's inDanger flag while the locally owned ship is inside this trigger and
 * clears it when that ship leaves.
 */
using UnityEngine;

public class BlackHoleDangerZone : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Player") {

			Ship ship = other.GetComponent<Ship> ();
			if (ship.isMine) {
				Game.Instance.blackHole.inDanger = true;
			}
		}

	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "Player") {
			Ship ship = other.GetComponent<Ship> ();
			if (ship.isMine) {
				Game.Instance.blackHole.inDanger = false;
			}
		}
	}
}
