/*
 * Base for physics bodies that register with BlackHole while enabled, caching their Rigidbody2D
 * and Transform in Awake. The Explode RPC spawns an optional explosion effect at the body's
 * position and destroys the object, which also unregisters it through OnDisable. Touching a
 * Player-tagged collider spawns an optional contact effect at the first contact point.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class GravityObject : Photon.PunBehaviour{

	public GameObject shipContactPrefab;
	public GameObject explosionPrefab;

	public float explosionForce;
	public float pushAwayForce;
	public float gravityResistance;

	[HideInInspector]	public Rigidbody2D mRigidbody;
	[HideInInspector]	public Transform mTransform;

	protected virtual void Awake () {
		mRigidbody = GetComponent<Rigidbody2D> ();
		mTransform = transform;
	}

	protected virtual void OnEnable(){
		BlackHole.AddObject (this);
	}

	protected virtual void OnDisable(){
		BlackHole.RemoveObject (this);
	}

	protected virtual void OnRecycled(){}
	protected virtual void OnReset(){}

	[PunRPC]
	public virtual void Explode(int id){
		if(explosionPrefab){
			Recycler.Instantiate(explosionPrefab, mRigidbody.position, Quaternion.identity);
		}
		Destroy (gameObject);
	}

	protected virtual void OnCollisionEnter2D(Collision2D coll){
		if (coll.collider.tag == "Player") {
			if(shipContactPrefab){
				Recycler.Instantiate(shipContactPrefab, coll.contacts[0].point, Quaternion.identity);
			}
		}

	}
}
