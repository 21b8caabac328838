/*
 * Plays tracks on the object's AudioSource and fades between them. ChangeTrack only flags the
 * change; Update lowers the volume by one per second until silent, then swaps the clip and
 * restores full volume.
 */
using UnityEngine;

public class MusicSystem : MonoBehaviour {

	public Track[] tracks;
	/// <summary>
	/// Playback starts at index 1, so tracks needs at least two entries.
	/// </summary>
	private int currentTrack = 1;
	private int nextTrack = 2;
	private bool changingTrack;
	private bool stopping;
	[System.Serializable]
	public class Track{
		public AudioClip clip;
		public float BPM = 120;
		public string trackName = "";
		public string artist = "";
	};


	// Use this for initialization
	void Start () {
		// Keeps the music playing across scene loads.
		DontDestroyOnLoad(this);
		audio.clip = tracks[currentTrack].clip;
		audio.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		if (changingTrack) {
			// From full volume the fade takes about one second.
			audio.volume -= Time.deltaTime;
			if(audio.volume <= 0){
				audio.volume = 1;
				currentTrack = nextTrack;
				changingTrack = false;
				
				Debug.Log ("Changed Track");
				audio.clip = tracks[currentTrack].clip;
				audio.Play ();
			}
		} else if (stopping){
			audio.volume -= Time.deltaTime;
			if(audio.volume <= 0){
				audio.volume = 1;
				audio.Stop ();
				stopping = false;
			}
		}
	}


	public void ChangeTrack(int newTrack)
	{
		changingTrack = true;
		nextTrack = newTrack;
	}


	
}
