using UnityEngine;


[RequireComponent (typeof (DelayedAudioSource))]
public class PlayBeep : MonoBehaviour {
	private DelayedAudioSource AudioController;
	// Use this for initialization
	void Start () {
		AudioController = GetComponent<DelayedAudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown ("o")) {
			AudioController.Play();
		}
	}
}
