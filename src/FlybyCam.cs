/*
 * Flies the camera along a chain of flyby points supplied by a MapEditor: Initialise fetches the
 * first two points and starts flying, and Update eases position and rotation toward the current
 * segment, fetching the next point once it ends.
 */
using UnityEngine;

public class FlybyCam : MonoBehaviour {
	private MapEditor pathGenerator;
	private bool flying = false;
	
	public float flySpeed = 10.0f;
	
	private Vector3 previousLoc;
	private Vector3 nextLoc;
	private float thisDistance;
	private float distanceTravelled;
	
	private Quaternion midRot = Quaternion.identity;
	
	void Start () {
		
	}
	
	void Update () {
		if (flying) {
			// Progress is a 0 to 1 fraction of the segment; dividing by its length keeps speed
			// near flySpeed units per second, so a 20 unit segment at 10 takes 2 seconds.
			distanceTravelled += ((Time.deltaTime/thisDistance)*flySpeed);
			Vector3 pos = Vector3.Lerp(previousLoc, nextLoc, distanceTravelled);
			transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime*4.0f);
			
			Vector3 relativePos = nextLoc-previousLoc;
			Quaternion rotation;
			Vector3 wobble = new Vector3(Mathf.Sin(Time.time/3.0f), Mathf.Cos(Time.time/3.0f), 0.0f);
			rotation = Quaternion.LookRotation(relativePos, wobble+transform.up);
			
			// Two chained slerps smooth the turn twice, damping sudden heading changes at segment
			// corners.
			midRot = Quaternion.Slerp(midRot, rotation, Time.deltaTime*2.0f);
			transform.rotation = Quaternion.Slerp(transform.rotation, midRot, Time.deltaTime*2.0f);
			
			if (distanceTravelled >= 1.0f) {
				previousLoc = nextLoc;
				nextLoc = pathGenerator.GetNextFlybyPoint().position;
				thisDistance = Vector3.Distance(previousLoc, nextLoc);
				// Subtracting 1 rather than zeroing carries the overshoot into the new segment.
				distanceTravelled -= 1.0f;
			}
		}
	}
	
	public void Initialise(MapEditor newGen) {
		pathGenerator = newGen;
		pathGenerator.StartRandomFlyby();
		
		previousLoc = pathGenerator.GetNextFlybyPoint().position;
		nextLoc = pathGenerator.GetNextFlybyPoint().position;
		thisDistance = Vector3.Distance(previousLoc, nextLoc);
		
		flying = true;
	}
}
