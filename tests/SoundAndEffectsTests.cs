/*
 * Tests start the game through the Play and Menu helpers, step simulated time in fixed amounts,
 * and then check audio clips, volumes, beep timing, texture scrolling, light flicker, the fade
 * overlay and the log. Each test calls Play.Start first and then uses objects found by name or
 * tag.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundAndEffectsTests
{
	[Fact]
	public void RaceMusicChangesTrackAfterAOneSecondFade()
	{
		Play.Start();
		AudioSource music = GameObject.Find("MusicSystem").audio;
		Menu.Race();
		Play.Seconds(0.4f);
		// At 0.4 seconds into the one-second fade, the old clip is still playing at partial
		// volume.
		Assert.Equal("Track 2", music.clip.name);
		Assert.InRange(music.volume, 0.3f, 0.8f);
		Play.Seconds(0.8f);
		Assert.Equal("Track 1", music.clip.name);
		Assert.Equal(1, music.volume);
		Assert.True(music.isPlaying);
	}

	/// <summary>
	/// Presses "o", then steps 0.02 seconds at a time until the emitter plays, capped at 500; the
	/// count starts at 1.
	/// </summary>
	static int FramesToHear(GameObject emitter)
	{
		Play.Key("o");
		int frames = 1;
		while (!emitter.audio.isPlaying && frames < 500) {
			Play.Seconds(0.02f);
			frames++;
		}
		return frames;
	}

	[Fact]
	public void BeepIsHeardAfterItsTravelTimeWhichGrowsWithDistance()
	{
		Play.Start();
		Menu.Race();
		Play.Seconds(1);
		GameObject emitter = GameObject.Find("Beep Emitter");
		float distance = Vector3.Distance(emitter.transform.position, Camera.main.transform.position);
		int near = FramesToHear(emitter);
		// Expected frames are distance divided by 6.94 units per step (347 times 0.02); for 69.4
		// units that is 10, with 2 frames of slack.
		Assert.InRange(near, distance / (347 * 0.02f), distance / (347 * 0.02f) + 2);

		emitter.transform.position += new Vector3(0, 0, -300);
		emitter.audio.Stop();
		// If the move adds 300 units of distance, that is about 43 more steps of 6.94 units, hence
		// more than 40.
		Assert.True(FramesToHear(emitter) > near + 40);
	}

	[Fact]
	public void FadeScrollFlickerAndTestTriggerRun()
	{
		Play.Start();
		GameObject glow = GameObject.FindWithTag("Embellishment");
		float intensity = glow.light.intensity;
		Play.Seconds(1);
		// The texture scrolls one unit per second in negative x.
		Assert.Equal(-Time.time, glow.renderer.material.mainTextureOffset.x, 0.001);
		Assert.NotEqual(intensity, glow.light.intensity);

		Menu.Race();
		Material fade = GameObject.Find("Fade From Black").renderer.material;
		Assert.Equal(Color.black, fade.color);
		Play.Seconds(1.5f);
		Assert.InRange(fade.color.a, 0.2f, 0.8f);
		Play.Seconds(0.5f);
		// After 2 seconds in total, the overlay object is gone.
		Assert.Null(GameObject.Find("Fade From Black"));

		Play.Seconds(3);
		Input.SetAxis("Vertical", 1);
		Play.Seconds(1);
		Assert.Contains("Something enters", Play.log);
	}
}
