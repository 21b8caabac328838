/*
 * Tests the networked lobby, mostly against a second copy of the program run through Copy and
 * driven by typed commands. The host runs in this process, and the other copy's screen is read
 * through Ask and Shows. Waits go through Play.Until, so both copies step in real time. Dispose
 * stops the other copy and disconnects, so the next test starts with no session.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LobbyTests : IDisposable
{
	Copy other;

	public void Dispose()
	{
		if (other != null) other.Dispose();
		Network.Disconnect();
	}

	/// <summary>
	/// These tests count one unlabeled toggle per listed player.
	/// </summary>
	static int Listed { get { return Play.Gui.Count(l => l.StartsWith("Toggle \"\"")); } }

	static void Host()
	{
		Play.Start();
		Menu.Open("Host Game");
	}

	[Fact]
	public void HostGameOpensTheLobbyAndSendsTheChosenLevelToJoinedCopies()
	{
		Host();
		Assert.True(Network.isServer);
		Assert.Equal(1, Listed);
		// Adding the host refreshes its own entry, which saves its settings.
		Assert.Equal(1, PlayerPrefs.GetFloat("ChatColourR"));
		Play.Find("Button", "BEGIN");
		Rect slider = Play.Find("Slider", "");
		// Clicks 9.5/31 of the way along the slider, which must set maxConnections to 10.
		Play.Click(slider.x + slider.width * 9.5f / 31, slider.y + 5);
		Assert.Equal(10, Network.maxConnections);

		other = Copy.Joining("joined.txt");
		Play.Until(() => Listed == 2, "the joined copy is listed");
		Play.Click("Button", "Next Level");
		// Paging on the host must reach the joined copy, which then shows the next level's end
		// piece at this position.
		other.Shows("objects", "End(Clone) [Untagged] at (0, 0, -140)");
		Play.Click("Button", "Next Level");
		Play.Click("Button", "+");
		// After generating a seven-segment level, the joined copy must place its end piece where
		// the host's is.
		Play.Click("Button", "Generate(7)");
		Play.Seconds(0.1f);
		Assert.Equal(7, Menu.Previewed.segments.Count);
		other.Shows("objects", "End(Clone) [Untagged] at " + GameObject.Find("End(Clone)").transform.position);
	}

	[Fact]
	public void JoinGameConnectsToTheTypedAddressAndPreviewsTheHostsLevel()
	{
		Play.Start();
		Menu.Open("Join Game");
		Play.Click("Button", "Back");
		Play.Seconds(0.5f);
		Play.Click("Button", "Join Game");
		Play.Click("TextField", "");
		Play.Type("127.0.0.1");

		other = new Copy("host.txt");
		// The other copy opens the host menu by its own typed clicks while this copy waits on the
		// join form with the address typed.
		other.Send("key escape", "wait 0.6", "click 90 280");
		// Until the other copy hosts, a join is refused and the form stays up.
		Play.Until(() => {
			if (Play.Gui.Any(l => l.StartsWith("Button \"Join\""))) Play.Click("Button", "Join");
			return Listed == 2;
		}, "both players are listed");
		Assert.True(Network.isClient);
		Assert.Equal("First Twist", Menu.Previewed.GetName());
	}

	[Fact]
	public void LobbyShowsNamesColoursReadyAndChatOnEveryCopyAndKeepsSettings()
	{
		Host();
		// Clicks the name field and types a name; the other copy sends the same click to name its
		// player.
		Play.Click(264, 30);
		Play.Type("Ann");
		other = Copy.Joining("joined.txt");
		Play.Until(() => Listed == 2, "the joined copy is listed");

		Play.Click("Button", "BEGIN");
		Assert.Equal(2, Application.loadedLevel);

		// The joined copy sets its name, picks a colour, readies and sends a chat line; the waits
		// below check each on the host.
		other.Send("click 264 30", "type Zed", "click 400 90", "click 384 30", "click 929 738", "click 130 725", "type hi", "click 275 725");
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Zed\"") && l.Contains("RGBA(0.29, 1, 1, 1)")), "the name and colour show");
		Play.Until(() => Play.Gui.Count(l => l.StartsWith("Toggle \"\" = on")) == 2, "both show ready");
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Zed: hi\"")), "the joined copy's message shows");
		Play.Click(130, 725);
		Play.Type("hello");
		Play.Click("Button", "Send");
		other.Shows("gui", "Label \"Ann: hello\"");

		other.Dispose();
		Play.Until(() => Listed == 1, "the joined copy leaves");
		// Rejoining with the same prefs file must bring back the saved name and colour, on the
		// host and on the joined copy's own screen.
		other = Copy.Joining("joined.txt");
		Play.Until(() => Play.Gui.Any(l => l.StartsWith("Label \"Zed\"") && l.Contains("RGBA(0.29, 1, 1, 1)")), "the saved name and colour come back");
		Play.Until(() => other.Ask("gui").Any(l => l.StartsWith("Label \"Zed\"") && l.EndsWith("RGBA(0.29, 1, 1, 1)")), "the joined copy shows its own saved colour");
	}

	[Fact]
	public void AQuittingCopyDropsOutOfEveryList()
	{
		Host();
		other = Copy.Joining("joined.txt");
		Play.Until(() => Listed == 2, "the joined copy is listed");
		// A connection that drops before it registers a player leaves every list as it is.
		new System.Net.Sockets.TcpClient("127.0.0.1", 25000).Close();
		Play.Until(() => Play.log.Contains("Clean up after player 2"), "the dropped connection is cleaned up");
		other.Send("wait 0.3");
		// After the cleanup the joined copy must still list two players.
		Assert.Equal(2, other.Ask("gui").Count(l => l.StartsWith("Toggle \"\"")));
		other.Send("quit");
		Play.Until(() => Listed == 1, "the quitting copy is dropped");
		// Only the host's player object must remain.
		Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Player(Clone)");
	}

	[Fact]
	public void PlayerListIgnoresOutOfRangeIndexesAndNegativeCounts()
	{
		Host();
		GameEngine engine = GameObject.FindWithTag("Engine").GetComponent<GameEngine>();
		NetworkViewID id = GameObject.Find("Player(Clone)").networkView.viewID;
		// SetPlayerAtIndex and SetNumPlayers are private, so they are called by reflection.
		Func<string, object[], object> call = (name, args) => typeof(GameEngine).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(engine, args);
		// An index past the single entry, a negative index and a negative count must all be
		// ignored: one entry stays listed and the host keeps index 0.
		call("SetPlayerAtIndex", new object[] { id, 1 });
		call("SetPlayerAtIndex", new object[] { id, -1 });
		call("SetNumPlayers", new object[] { -1 });
		Play.Seconds(0.04f);
		Assert.Equal(1, Listed);
		Assert.Equal(0, engine.GetPlayerIndex(GameObject.Find("Player(Clone)").GetComponent<PlayerScript>()));
	}
}
