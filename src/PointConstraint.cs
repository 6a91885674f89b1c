/*
 * Each frame moves this object to the target's world position plus offset and leaves its rotation
 * alone. Nothing happens while there is no target.
 */
using UnityEngine;

public class PointConstraint : MonoBehaviour {
	public UnityEngine.Vector3 offset;
	public UnityEngine.Transform target;
	private Transform mTransform;

	private void Awake()
	{
		mTransform = transform;
	}

	private void Update()
	{
        if(!target) { return; } 
		mTransform.position = target.position + offset;
	}
}
