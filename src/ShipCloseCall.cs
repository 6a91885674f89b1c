/*
 * Tells the ship of a near miss when an Obstacle-tagged collider leaves this trigger.
 */
using UnityEngine;

public class ShipCloseCall : MonoBehaviour {

	public Ship ship;

	void OnTriggerExit2D(Collider2D other){
		if (other.tag == "Obstacle") {
			ship.NearMiss(other.GetComponent<GravityObject>());
		}
		
		
	}
}
