/*
 * Runs races begun from the host lobby: building the level and start line, the countdown, movement
 * and per-segment gravity, and the finish with its times and winner. Racer picks the local or the
 * remote racer by whether its network view is owned by this copy. The last test adds a joined
 * copy, so that both finish times and a single winner must show on both screens.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : IDisposable
{
	Copy other;

	public void Dispose()
	{
		if (other != null) other.Dispose();
		Network.Disconnect();
	}

	static GameObject Racer(bool mine)
	{
		return GameObject.FindGameObjectsWithTag("Untagged").First(g => g.name == "Racer(Clone)" && g.networkView.isMine == mine);
	}

	[Fact]
	public void BeginBuildsTheLevelSpawnsOnTheStartLineCountsDownAndFrees()
	{
		Play.Start();
		Menu.Race();
		// The first level's end piece is expected at this position, and the local racer starts at
		// x 0, z -5.
		Assert.Equal(new Vector3(0, 0, -110), GameObject.Find("End(Clone)").transform.position);
		GameObject racer = Racer(true);
		Assert.Equal(0, racer.transform.position.x, 0.01);
		Assert.Equal(-5, racer.transform.position.z, 0.01);
		// Four start places lie two units apart, centred on x 0; zero players give an empty line.
		Assert.Equal(new[] { -3f, -1f, 1f, 3f }, Menu.Editor.GetStartLine(4).Select(p => p.x));
		Assert.Empty(Menu.Editor.GetStartLine(0));

		// The axis is held from the start, yet the racer must stay at z -5 through the countdown
		// and move only once it ends.
		Input.SetAxis("Vertical", 1);
		Play.Seconds(2.6f);
		Assert.Contains(Play.Gui, l => l.StartsWith("Box \"\" (4"));
		Assert.Equal(-5, racer.transform.position.z, 0.01);
		Play.Seconds(3);
		Assert.True(racer.transform.position.z < -10, "the countdown does not free the racer");
	}

	[Fact]
	public void RacerMovesWithTheAxesAndFallsTowardEachSegmentsFloor()
	{
		Play.Start();
		Menu.Race();
		GameObject racer = Racer(true);
		Play.Seconds(5);
		Input.SetAxis("Vertical", 1);
		Input.Hold("left shift");
		Play.Seconds(1);
		// With left shift held, forward speed settles near 10 units per second along negative z,
		// against 20 once it is released.
		Assert.Equal(-10, racer.rigidbody.velocity.z, 0.5);
		Input.Release("left shift");
		Play.Seconds(1);
		Assert.Equal(-20, racer.rigidbody.velocity.z, 0.5);

		Play.Until(() => racer.transform.position.z < -55, "the racer reaches the turned segment");
		// Past z -55 the gravity direction turns to +x, past z -95 to +y, and the racer must rise
		// above y 0 toward that floor.
		Assert.Equal(1, racer.GetComponent<CustomGravObj>().GetGravDirection().x, 0.01);
		Play.Until(() => racer.transform.position.z < -95, "the racer reaches the upturned segment");
		Assert.Equal(1, racer.GetComponent<CustomGravObj>().GetGravDirection().y, 0.01);
		Assert.True(racer.transform.position.y > 0, "the racer does not fall toward the upturned floor");
		Assert.True(Vector3.Distance(Camera.main.transform.position, racer.transform.position) < 15, "the camera does not follow");
	}

	[Fact]
	public void CrossingTheLineListsTheTimeAndNamesTheWinnerOnce()
	{
		Play.Start();
		Menu.Open("Host Game");
		Play.Click(264, 30);
		Play.Type("Ann");
		Play.Click("Button", "BEGIN");
		GameObject racer = Racer(true);
		Play.Seconds(5);
		Input.SetAxis("Vertical", 1);
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Race Finished. Ann Is the winner!\"")), "the race finishes");
		// The time label follows the typed name and is expected to begin with 6.
		Assert.Contains(Play.Gui, l => l.StartsWith("Label \"Ann: 6."));
		Assert.Equal(99, racer.GetComponent<PhysicsCharacterMotor>().FinishLineCrossed());

		Play.Click("Button", "Exit");
		// Exit sets Engine.quit yet leaves the screen up, so Main Menu can still be clicked, which
		// returns to scene 2 and disconnects.
		Assert.True(Engine.quit);
		Play.Click("Button", "Main Menu");
		Play.Seconds(0.1f);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Contains(Play.Gui, l => l.StartsWith("Label \"Press ESCAPE to begin!\""));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
	}

	[Fact]
	public void WithAJoinedCopyBothSeeBothTimesAndTheFirstToCrossWins()
	{
		Play.Start();
		Menu.Open("Host Game");
		Play.Click(264, 30);
		Play.Type("Ann");
		other = Copy.Joining("joined.txt");
		Play.Until(() => Play.Gui.Count(l => l.StartsWith("Toggle \"\"")) == 2, "the joined copy is listed");
		// The joined copy names its player and readies; the host waits for both ready toggles
		// before BEGIN.
		other.Send("click 264 30", "type Zed", "click 929 738");
		Play.Until(() => Play.Gui.Count(l => l.StartsWith("Toggle \"\" = on")) == 2, "both are ready");
		Play.Click("Button", "BEGIN");
		Play.Until(() => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Racer(Clone)") == 2, "both racers spawn");
		Play.Seconds(5);
		Input.SetAxis("Vertical", 1);
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Ann: ")), "the host finishes");
		// The host finishing alone must not end the race while the joined racer is still out;
		// FinishLineCrossed on that remote racer returns 99 here, as in the test above.
		Assert.DoesNotContain(Play.Gui, l => l.StartsWith("Label \"Race Finished"));
		Assert.Equal(99, Racer(false).GetComponent<PhysicsCharacterMotor>().FinishLineCrossed());

		other.Send("axis Vertical 1");
		// The joined racer only sets off now, so the host, first across, is named winner, and each
		// copy then shows both time labels.
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Race Finished. Ann Is the winner!\"")), "the race finishes");
		Assert.Contains(Play.Gui, l => l.StartsWith("Label \"Zed: "));
		other.Shows("gui", "Label \"Race Finished. Ann Is the winner!\"");
		Assert.Equal(2, other.Ask("gui").Count(l => l.StartsWith("Label \"Ann: ") || l.StartsWith("Label \"Zed: ")));
	}
}
