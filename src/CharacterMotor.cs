using UnityEngine;

/// <summary>
/// Base of the racers' motors. The controller sets the wanted movement each frame, in the racer's own
/// space, with a length of 0 to 1.
/// </summary>
public abstract class CharacterMotor : MonoBehaviour {
	public Vector3 desiredMovementDirection;
}
