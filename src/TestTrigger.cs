using UnityEngine;

/// <summary>
/// Logs every object entering the trigger.
/// </summary>
public class TestTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	void OnTriggerEnter(Collider hit)
	{
		Debug.Log ("Something enters");
	}
}
