using UnityEngine;

/// <summary>
/// Drives a racer's rigidbody along the floor of the zone it is in, keeps it upright against that
/// zone's gravity, holds it on the start line until the countdown frees it and reports its finish.
/// </summary>
[RequireComponent (typeof (CustomGravObj))]
public class PhysicsCharacterMotor : CharacterMotor {
	public float maxSpeed = 20.0f;
	public float acceleration = 5.0f;
	public float turnSpeed = 5.0f;

	private CustomGravObj grav;
	private int playerNumber = 99;
	private bool frozen = true;
	private bool finished;

	void Start () {
		grav = GetComponent<CustomGravObj>();
	}

	void SetPlayerNumber(int newNumber) {
		playerNumber = newNumber;
	}

	void UnFreeze() {
		frozen = false;
	}

	void FixedUpdate () {
		if (frozen) {
			rigidbody.velocity = Vector3.zero;
			return;
		}

		// The racer turns until its up points away from the pull of its zone.
		Vector3 down = grav.GetGravDirection();
		if (down != Vector3.zero) {
			Quaternion upright = Quaternion.FromToRotation(transform.up, -down) * transform.rotation;
			transform.rotation = Quaternion.Slerp(transform.rotation, upright, Time.deltaTime * turnSpeed);
		}

		// Only the speed along the floor is steered; the fall toward it is left to gravity.
		Vector3 wanted = transform.TransformDirection(desiredMovementDirection) * maxSpeed;
		wanted -= transform.up * Vector3.Dot(wanted, transform.up);
		Vector3 fall = transform.up * Vector3.Dot(rigidbody.velocity, transform.up);
		rigidbody.velocity = fall + Vector3.Lerp(rigidbody.velocity - fall, wanted, Time.deltaTime * acceleration);
	}

	/// <summary>
	/// Gives this racer's number the first time the copy that owns it crosses the line, and 99, which
	/// the engine ignores, for any other crossing.
	/// </summary>
	public int FinishLineCrossed() {
		if (finished || !networkView.isMine) {
			return 99;
		}
		finished = true;
		return playerNumber;
	}
}
