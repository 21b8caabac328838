/*
 * Trigger volume that hands its physics settings to each CustomGravObj that enters, and can aim
 * gravity along a pointer object's up axis every frame.
 */
using UnityEngine;


[RequireComponent (typeof (Collider))]
public class PhysicsZone : MonoBehaviour {
	public PhysicsInfo.PhysicsSystem phys;
	public GameObject gravityPointer;

	// Use this for initialization
	void Start () {
		// Forced to a trigger so objects pass through and OnTriggerEnter fires.
		collider.isTrigger = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (gravityPointer != null) {
			phys.gravDirection = gravityPointer.transform.up;
				}
	}

	void OnTriggerEnter(Collider other)
	{
		CustomGravObj customPhysObject = other.GetComponent<CustomGravObj>();
		if (customPhysObject != null) {
			customPhysObject.phys = phys;
		}
	}
}
