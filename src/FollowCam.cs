using UnityEngine;

/// <summary>
/// The racers' camera: follows its target from above and behind, turning with the target's up so
/// that the racer stays below it as the track twists.
/// </summary>
public class FollowCam : MonoBehaviour {
	public float height = 6.0f;
	public float distance = 8.0f;
	public float smoothing = 5.0f;

	private Transform target;

	public void SetTarget(Transform newTarget) {
		target = newTarget;
	}

	void Update () {
		if (target == null) {
			return;
		}
		Vector3 wanted = target.position + target.up * height - target.forward * distance;
		transform.position = Vector3.Lerp(transform.position, wanted, Time.deltaTime * smoothing);
		Quaternion look = Quaternion.LookRotation(target.position - transform.position, target.up);
		transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.deltaTime * smoothing);
	}
}
