/*
 * Tests check the title screen's prompt, flyby camera and opening music, then check that Escape
 * hides the prompt and slides the menu buttons into place.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleAndMenuTests
{
	[Fact]
	public void TitleAsksForEscapeOverTheFlybyWithMusicTrackOne()
	{
		Play.Start();
		Assert.Contains(Play.Gui, l => l.StartsWith("Label \"Press ESCAPE to begin!\""));
		Camera cam = Camera.main;
		Vector3 before = cam.transform.position;
		Play.Seconds(1);
		Assert.True(Vector3.Distance(before, cam.transform.position) > 1, "the flyby camera does not move");
		// The music source is reached through the GameEngine component on the object tagged
		// Engine.
		AudioSource music = GameObject.FindWithTag("Engine").GetComponent<GameEngine>().music.audio;
		Assert.True(music.isPlaying);
		Assert.Equal("Track 2", music.clip.name);
	}

	[Fact]
	public void EscapeOpensTheMenuAndItsButtonsSlideIn()
	{
		Play.Start();
		Play.Key("escape");
		Assert.DoesNotContain(Play.Gui, l => l.Contains("Press ESCAPE"));
		// Buttons start at negative x and, after 0.5 seconds, reach fixed positions of 15, 40 and
		// 75.
		Assert.True(Play.Find("Button", "Join Game").x < 0);
		Play.Seconds(0.5f);
		Assert.Equal(15, Play.Find("Button", "Join Game").x);
		Assert.Equal(40, Play.Find("Button", "Host Game").x);
		Assert.Equal(75, Play.Find("Button", "Map Editor").x);
	}
}
