using UnityEngine;


//This script links to the LevelSegment class. It allows
// the definition of a track segment to be equal to a 3D object in the scene. 
public class SegmentDefinition : MonoBehaviour {

	public GameObject endJoinPoint;
	public GameObject[] pathingMarkers;


	private bool inALevel;
	private Transform startPosition;
	private LevelIO.LevelSegment trackThis;

	// Use this for initialization
	void Start () {


	}
	
	// Update is called once per frame
	void Update () {
		if (inALevel) {
			transform.position = startPosition.position;
			transform.rotation = Quaternion.Euler (0, 0, trackThis.GetRotation ());
		}
	}
	
	/// <summary>
	/// Length is measured only along Z, as an absolute value.
	/// </summary>
	public float GetLength(){
		float length = (transform.position - endJoinPoint.transform.position).z;
		return Mathf.Abs(length);
	}

	public Vector3 GetCentre()
	{
		Vector3 centre = Vector3.Lerp (transform.position, endJoinPoint.transform.position, 0.5f);


		return centre;
	}


	//Sets the LevelSegmentobject that this Gameobject will track (move, rotate etc)
	public void Link(LevelIO.LevelSegment newSeg){
		trackThis = newSeg;
	}

	//Sets the position in the world that the game object will position itself following the lead of the linked object
	public void SetPosition(Transform newPosition){
		startPosition = newPosition;
		inALevel = true;
	}
}
