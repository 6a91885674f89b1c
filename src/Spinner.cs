using UnityEngine;

public class Spinner : MonoBehaviour {
	public Vector3 rotation;
	public float speed;

	private Transform mTransform;

	// Use this for initialization
	void Start () {
		mTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Rotation is degrees per second per unit of speed in local space, e.g. (0,90,0) at speed
		// 2 gives 180°/s about y.
		mTransform.Rotate(rotation*speed*Time.deltaTime);
	}
}
