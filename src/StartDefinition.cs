using UnityEngine;


/// <summary>
/// Start segment holding spawn bounds, its join point and drone markers.
/// </summary>
public class StartDefinition : MonoBehaviour {
	public GameObject spawnStart;
	public GameObject spawnEnd;
	public GameObject endJoinPoint;
	public GameObject[] pathingMarkers;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

}
