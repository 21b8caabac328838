// Stand-in for the Unity engine: renderers, materials, lights, cameras and audio. Nothing is drawn or
// heard; each part keeps its state, and the object list shows it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colours = new Dictionary<string, Color> { { "_Color", Color.white } };
		public Vector2 mainTextureOffset;

		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; colours = new Dictionary<string, Color>(source.colours); mainTextureOffset = source.mainTextureOffset; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// Here a property exists only once a colour has been set under its name, with _Color set
		/// from the start, whereas Unity answers from the material's shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return colours.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { Color c; return colours.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public void SetColor(string propertyName, Color value) { colours[propertyName] = value; }
		public override string ToString() { return name + " " + string.Join(" ", colours.Select(p => p.Key + "=" + p.Value)) + " offset " + mainTextureOffset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool ownMaterial;

		// Like Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get { if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
			set { sharedMaterial = value; ownMaterial = true; }
		}

		internal override string State() { return "(" + sharedMaterial + ")"; }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
		internal override string State() { return "(" + color + ", intensity " + intensity.ToString("0.##") + ")"; }
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic;
		public float orthographicSize = 5;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled); }
		}

		internal override string State() { return "(rect " + rect + (orthographic ? ", orthographic size " + orthographicSize.ToString("0.##") : "") + ")"; }
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

	public class AudioSource : Behaviour
	{
		static List<AudioSource> sounding = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1, pitch = 1, time, minVolume, maxVolume = 1, rolloffFactor = 1;
		public bool loop, ignoreListenerVolume, playOnAwake = true;
		public AudioVelocityUpdateMode velocityUpdateMode;
		bool playing, paused;
		AudioClip oneShot;
		float oneShotLeft;

		public bool isPlaying { get { return playing && !paused; } }
		/// <summary>
		/// This stub converts at a fixed 44100 samples a second, where Unity uses the frequency of
		/// the clip being played.
		/// </summary>
		public int timeSamples { get { return (int)(time * 44100); } set { time = value / 44100f; } }

		public void Play() { time = 0; playing = true; paused = false; Track(); }
		public void Stop() { playing = paused = false; time = 0; }
		public void Pause() { paused = playing; }
		public void PlayOneShot(AudioClip shot) { PlayOneShot(shot, 1); }
		/// <summary>
		/// This stub ignores volumeScale, and a new one-shot replaces one still sounding; Unity
		/// scales the shot's volume by volumeScale and lets shots overlap.
		/// </summary>
		public void PlayOneShot(AudioClip shot, float volumeScale) { oneShot = shot; oneShotLeft = shot == null ? 0 : shot.length; Track(); }

		void Track() { if (!sounding.Contains(this)) sounding.Add(this); }

		// Playback moves on with the frames; a clip that is not looped ends after its length.
		internal static void Advance()
		{
			foreach (AudioSource a in sounding.ToList()) {
				if (a.destroyed) { sounding.Remove(a); continue; }
				if (a.isPlaying) {
					a.time += Time.deltaTime * a.pitch;
					if (a.clip != null && a.time >= a.clip.length) {
						if (a.loop) a.time -= a.clip.length; else a.Stop();
					}
				}
				a.oneShotLeft -= Time.deltaTime;
				if (a.oneShotLeft <= 0) a.oneShot = null;
				if (!a.isPlaying && a.oneShot == null) sounding.Remove(a);
			}
		}

		internal override string State()
		{
			return "(clip " + (clip == null ? "none" : clip.name) + (isPlaying ? " playing" : paused ? " paused" : " stopped") + ", volume " + volume.ToString("0.##") + (oneShot != null ? ", one-shot " + oneShot.name : "") + ")";
		}
	}
}
