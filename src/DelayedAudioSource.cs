using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class DelayedAudioSource : MonoBehaviour {
	
	#region Variables
	private AudioSource myAudio;
	private float speedOfSound = 347.0f;		//the speed of sound at 25 degrees Celcius
	
	public float volume{
		get{
			if(myAudio!=null)
				return myAudio.volume;
			return 1.0f;
		}
		set{
			if(myAudio!=null)
				myAudio.volume = value;
		}
	} // The volume of the audio source (0.0 to 1.0).
	public float pitch{
		get{
			if(myAudio!=null)
				return myAudio.pitch;
			return 1.0f;
		}
		set{
			if(myAudio!=null)
				myAudio.pitch = value;
		}
	} // The pitch of the audio source.
	public float time{
		get{
			if(myAudio!=null)
				return myAudio.time;
			return 0.0f;
		}
		set{
			if(myAudio!=null)
				myAudio.time = value;
		}
	} // Playback position in seconds.
	public int timeSamples{
		get{
			if(myAudio!=null)
				return myAudio.timeSamples;
			return 0;
		}
		set{
			if(myAudio!=null)
				myAudio.timeSamples = value;
		}
	} // Playback position in PCM samples.
	public AudioClip clip{
		get{
			if(myAudio!=null)
				return myAudio.clip;
			// With no source this returns a new AudioClip object, not null.
			return new AudioClip();
		}
		set{
			if(myAudio!=null)
				myAudio.clip = value;
		}
	} // The default Audio Clip to play.
	public bool isPlaying{
		get{
			if(myAudio!=null)
				return myAudio.isPlaying;
			return false;
		}
	} // Is the clip playing right now (Read Only)?
	public bool loop{
		get{
			if(myAudio!=null)
				return myAudio.loop;
			return false;
		}
		set{
			if(myAudio!=null)
				myAudio.loop = value;
		}
	} // Is the audio clip looping?
	public bool ignoreListenerVolume{
		get{
			if(myAudio!=null)
				return myAudio.ignoreListenerVolume;
			return false;
		}
		set{
			if(myAudio!=null)
				myAudio.ignoreListenerVolume = value;
		}
	} // This makes the audio source not take into account the volume of the audio listener.
	public bool playOnAwake{
		get{
			if(myAudio!=null)
				return myAudio.playOnAwake;
			return false;
		}
		set{
			if(myAudio!=null)
				myAudio.playOnAwake = value;
		}
	} // If set to true, the audio source will automatically start playing on awake.
	public float minVolume {
		get {
			return myAudio.minVolume;
		}
		set {
			if(myAudio!=null)
				myAudio.minVolume = value;
		}
	}		//min volume of this delayed audio source
	public float maxVolume {
		get {
			return myAudio.maxVolume;
		}
		set {
			if(myAudio!=null)
				myAudio.maxVolume = value;
		}
	}		//max volume of this delayed audio source
	public float rolloffFactor {
		get {
			return myAudio.rolloffFactor;
		}
		set {
			if(myAudio!=null)
				myAudio.rolloffFactor = value;
		}
	}		//volume rolloff factor of this delayed audio source
	public AudioVelocityUpdateMode velocityUpdateMode{
		get{
			if(myAudio!=null)
				return myAudio.velocityUpdateMode;
			return AudioVelocityUpdateMode.Auto;
		}
		set{
			if(myAudio!=null)
				myAudio.velocityUpdateMode = value;
		}
	} // Controls if, and how, the audio sources Doppler effect should be updated when Time.timeScale changes.
	#endregion
	
	#region MonoBehaviour functions
	//follow MonoBehaviour protocol 
	void Start () {
		// myAudio is only set here. Until Start runs, the wrapper getters return fixed defaults
		// and the setters do nothing. The minVolume, maxVolume and rolloffFactor getters read
		// myAudio directly, so they need Start to have run first.
		myAudio = GetComponent<AudioSource>();		//assign the AudioSource component to a variable
	}
	
	void Update () {
		// The speed is re-read every frame, so 347 only holds until the first Update. Delays
		// already running pick up a change on their next step.
		speedOfSound = SoundControl.speedOfSound;					//take the static value that's set by the sound controller as the speed of sound
	}
	#endregion
	
	#region AudioSource functions
	//AudioSource API
	public void Play() {		//play the audio to the player after a delay
		// Each call starts its own coroutine and nothing cancels an earlier one, so overlapping
		// Play, Stop and Pause calls each fire after their own delay.
		StartCoroutine(DelayPlay());
	}
	
	IEnumerator DelayPlay() {		//the coroutine controlling the delayed start of playing
		// Camera.main stands in for the listener, so a camera tagged MainCamera must exist or this
		// throws.
		float distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get this game object's current distance from the player
		float distanceTraveled = 0.0f;
		// Example: at 347 m/s and a fixed step of 0.02 s, the sound covers 6.94 m per step, so an
		// emitter 100 m away waits 15 steps, about 0.3 s. The gap is measured again each step, so
		// the wait keeps going while the gap grows at least as fast as the sound.
		while (distanceTraveled < distanceFromPlayer) {
			// The yield comes before the check, so even at zero distance the action waits one
			// fixed step.
			yield return new WaitForFixedUpdate();
			distanceTraveled += speedOfSound*Time.fixedDeltaTime;				//push the sound over by the amount of time since the last FixedUpdate multiplied by the speed of sound
			distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get the player's distance from the emitter, so that if either are moving it is taken into account
		}
		myAudio.Play();
	}
	
	public void Stop () {			//stop the audio source
		StartCoroutine(DelayStop());
	}
	
	IEnumerator DelayStop() {		//the coroutine controlling the delayed ending of playing
		float distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get this game object's current distance from the player
		float distanceTraveled = 0.0f;
		while (distanceTraveled < distanceFromPlayer) {
			yield return new WaitForFixedUpdate();
			distanceTraveled += speedOfSound*Time.fixedDeltaTime;				//push the sound over by the amount of time since the last FixedUpdate multiplied by the speed of sound
			distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get the player's distance from the emitter, so that if either are moving it is taken into account
		}
		myAudio.Stop();
	}
	
	public void Pause () {		//pause the audio source
		StartCoroutine(DelayPause());
	}
	
	IEnumerator DelayPause() {		//the coroutine controlling the delayed pausing of playing
		float distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get this game object's current distance from the player
		float distanceTraveled = 0.0f;
		while (distanceTraveled < distanceFromPlayer) {
			yield return new WaitForFixedUpdate();
			distanceTraveled += speedOfSound*Time.fixedDeltaTime;				//push the sound over by the amount of time since the last FixedUpdate multiplied by the speed of sound
			distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get the player's distance from the emitter, so that if either are moving it is taken into account
		}
		myAudio.Pause();
	}
	
	public void PlayOneShot(AudioClip clip) {
		StartCoroutine(DelayPlayOneShot(clip));
	}
	
	IEnumerator DelayPlayOneShot(AudioClip clip) {		//the coroutine controlling the delayed playing of a one-shot clip
		float distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get this game object's current distance from the player
		float distanceTraveled = 0.0f;
		while (distanceTraveled < distanceFromPlayer) {
			yield return new WaitForFixedUpdate();
			distanceTraveled += speedOfSound*Time.fixedDeltaTime;				//push the sound over by the amount of time since the last FixedUpdate multiplied by the speed of sound
			distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get the player's distance from the emitter, so that if either are moving it is taken into account
		}
		myAudio.PlayOneShot(clip);
	}
	
	public void PlayOneShot(AudioClip clip, float volumeScale) {		//as AudioSource's PlayOneShot, uses a delayed clip
		StartCoroutine(DelayPlayOneShot(clip, volumeScale));
	}
	
	IEnumerator DelayPlayOneShot(AudioClip clip, float volumeScale) {		//the coroutine controlling the delayed playing of a one-shot clip
		float distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get this game object's current distance from the player
		float distanceTraveled = 0.0f;
		while (distanceTraveled < distanceFromPlayer) {
			yield return new WaitForFixedUpdate();
			distanceTraveled += speedOfSound*Time.fixedDeltaTime;				//push the sound over by the amount of time since the last FixedUpdate multiplied by the speed of sound
			distanceFromPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);		//get the player's distance from the emitter, so that if either are moving it is taken into account
		}
		myAudio.PlayOneShot(clip, volumeScale);
	}
	#endregion
}
