/*
 * Drives the rigidbody with a custom gravity acceleration taken each frame from a PhysicsSystem's
 * direction and strength, skipped while useGravity is false.
 */
using UnityEngine;
using PhysicsInfo;

[RequireComponent(typeof(Rigidbody))]
public class CustomGravObj : MonoBehaviour {
	public PhysicsSystem phys = new PhysicsSystem();
	public float originalDrag;
	public bool useGravity = true;
	Vector3 currentGrav = Vector3.up * -9.81f;
	Vector3 gravDirection = Vector3.up;
	
	void Start(){
		// Built-in gravity is turned off so only this component's force pulls the body.
		rigidbody.useGravity = false;
		originalDrag = rigidbody.drag;
	}
	
	// Update is called once per frame
	void Update () {
		currentGrav = phys.gravDirection * phys.gravPower;
		gravDirection = phys.gravDirection;

		if(useGravity != false)
			rigidbody.AddForce(currentGrav, ForceMode.Acceleration);
	}
	
	public Vector3 GetGravDirection(){
		return gravDirection;
	}
}
