using UnityEngine;

public class PlatformCharacterController : MonoBehaviour {	
	private CharacterMotor motor;
	public bool defaultIsWalk;

	public GameObject camController;
	public GameObject camTarget;
	public float walkMultiplier = 0.5f;

	// use this for initialization
	void Start () {
		motor = GetComponent (typeof(CharacterMotor)) as CharacterMotor;
		if (motor == null) {
			Debug.Log ("Motor is null!!");
		}
		
		// The player running the game config creates the camera when it instantiates
		// the relevant player objects.
		if (networkView.isMine) {
			// Only the owning client spawns a camera, placed ten units above the player.
			GameObject newCam = Instantiate(camController, transform.position + Vector3.up * 10, transform.rotation) as GameObject;
			newCam.SendMessage("SetTarget", transform);
		}
	}

	// update is called once per frame
	void Update () {
		// Get the input vector from keyboard or analog stick
		UpdateMovement ();
	}
	
	void UpdateMovement ()
	{	
		Vector3 motionVector = new Vector3 (Input.GetAxis ("Horizontal"), Input.GetAxis ("Vertical"), 0);
		
		 
		
		// Movement Vector is used on a scale of 0 to 1 for acceleration.
		if (motionVector.magnitude > 1)
		{
			motionVector = motionVector.normalized;
		}
		
		// Squaring the magnitude gives finer control near rest: a stick at 0.5 yields 0.25. A zero
		// vector stays zero.
		motionVector = motionVector.normalized * Mathf.Pow(motionVector.magnitude , 2);
		
		// Transform the vector according to the camera rotation.
		motionVector = Camera.main.transform.rotation * motionVector;
		
		// Now to correct the direction of the vector so that left and right are correctly transformed too.
		Quaternion rotationCorrection = Quaternion.FromToRotation(Camera.main.transform.forward * -1, transform.up);
		
		motionVector = rotationCorrection * motionVector;
	
		// at the moment: y axis is up so we need this thing to handle rotation. (rotate around up axis)
		motionVector = Quaternion.Inverse (transform.rotation) * motionVector;
		

		//Walking
		if (walkMultiplier != 1) {
			// The comparison acts as an exclusive or, so holding shift flips the default: when
			// defaultIsWalk is set, shift makes the player run.
			if ((Input.GetKey ("left shift") || Input.GetKey ("right shift")) != defaultIsWalk) {
				motionVector *= walkMultiplier;
			}
		}
		
		motor.desiredMovementDirection = motionVector;
	}
}
