/*
 * Flies the object along a chain of marker objects at a steady speed and destroys it after the
 * last one. Initialise must run first with at least two markers. Update then moves along the
 * current leg by a 0..1 fraction and eases the rotation toward the leg's direction.
 */
using UnityEngine;

public class PathingDrone : MonoBehaviour {
	public float flySpeed = 50;
	private GameObject[] markersToTravel;
	private int markersTravelled;
	private bool flying;

	private Vector3 previousLoc;
	private Vector3 nextLoc;
	private Quaternion rotToNext;
	private float thisDistance;
	private float distanceTravelled;
	// Use this for initialization
	void Start () {
	
	}

	public void Initialise(GameObject[] beaconsToTravel)
	{
		markersToTravel = beaconsToTravel;
		previousLoc = markersToTravel [0].transform.position;
		nextLoc = markersToTravel [1].transform.position;
		// Index of the next marker to fetch; the first two are already in use.
		markersTravelled = 2;

		thisDistance = Vector3.Distance (previousLoc, nextLoc);
		rotToNext = Quaternion.LookRotation (nextLoc - previousLoc, Vector3.up);

		flying = true;
	}
	// Update is called once per frame
	void Update () {
		if (flying) {
			// The fraction grows by flySpeed/thisDistance per second, so a 100-unit leg at speed
			// 50 takes 2 s; consecutive markers must not coincide, or the distance is zero.
			distanceTravelled += (Time.deltaTime / thisDistance) * flySpeed;
			transform.position = Vector3.Lerp (previousLoc, nextLoc, distanceTravelled);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotToNext, Time.deltaTime * 2.0f);

			if(distanceTravelled >= 1){
				// Past the last marker there is no next leg, so the drone is removed.
				if(markersTravelled >= markersToTravel.Length){
					Destroy (gameObject);
					return;
				}
				previousLoc = nextLoc;
				nextLoc = markersToTravel[markersTravelled].transform.position;
				rotToNext = Quaternion.LookRotation (nextLoc - previousLoc, Vector3.up);
				thisDistance = Vector3.Distance (previousLoc, nextLoc);
				// Subtracting one carries the overshoot into the new leg, so 1.1 becomes 0.1 and
				// the drone keeps its speed.
				distanceTravelled--;
				markersTravelled++;
			}

		}
	}
}
