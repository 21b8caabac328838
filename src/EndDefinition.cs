using UnityEngine;

public class EndDefinition : MonoBehaviour {
	public GameObject[] pathingMarkers;			//the marker game objects that attract the AI to particular targets in the map
	public GameObject finishLine;				//the game object that the player must pass through to get to the end
	private bool inALevel = false;				//whether or not this is being displayed via the level controller
	
	private Transform startPosition;
	private float rotation;
	void Start () {
	
	}
	
	void Update () {
		// Once either setter has been called, the object is snapped to startPosition every frame
		// and follows it if it moves. SetPosition must have been called by then.
		if (inALevel == true) {
			transform.position = startPosition.position;
			// Only the Z rotation is kept; X and Y are always zero.
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
		}
	}
	
	public void SetRotation(float newRot) {
		rotation = newRot;
		inALevel = true;
	}
	
	public void SetPosition(Transform newPosition) {
		startPosition = newPosition;
		inALevel = true;
	}
}
