using UnityEngine;

/// <summary>
/// Coordinates lobby, countdown and race results. The server holds the player list and mirrors it
/// to clients through RPCs, rewriting each client's copy in full on every change.
/// </summary>
public class GameEngine : MonoBehaviour {
	public ChatGUI chatBox;
	private Vector2 playerListScrollPos = Vector2.zero;
	public MusicSystem music;

	private PlayerScript[] players = new PlayerScript[0];
	private bool gameStarted = false;
	
	public NetworkViewID viewID;

	private string currentXMLLevel = "";

		public MapEditor editorControl;
		private int generatedSegments = 6;

		
		public GUIStyle one, two, three;
		private float[] finishTimes;
		private int finishedPlayers;
		private float countdown;
		private bool timingRace;
		private bool raceFinished;
		private float raceTime;
		private PlayerScript winner;

	void Start () {
		viewID = networkView.viewID;
		// Kept alive across scene loads so the player list and level string carry into the race
		// scene.
		DontDestroyOnLoad(this);
		Application.LoadLevel(2);
	}

	void Update () {
		if (gameStarted) {
			countdown -= Time.deltaTime;
			if (countdown <= 0 && !timingRace) {
				// Only the host frees the racers, but every copy runs its own race clock.
				for (int i = 0; Network.isServer && i < players.Length; i++) {
						players[i].UnFreezeDude();
				}
				// Set once so the unfreeze above runs a single time. raceTime then counts up for
				// the rest of the race.
				timingRace = true;
			}
			if (timingRace) {
					raceTime += Time.deltaTime;
			}
		}
	}

	//Returns 999 if the player is not in the list
	public int GetPlayerIndex(PlayerScript input) {
		for(int i = 0; i < players.Length; i++) {
			if(input == players[i]) {
				return i;
			}
		}
		
		return 999;
	}

	
	
	//Method called by clients when a new player has loaded in
	//and they want to tell the server about it
	public void AddPlayer(GameObject newPlayer) {
		NetworkViewID id = newPlayer.networkView.viewID;
		
		//If this is being called locally, just do its thing
		if(Network.isServer) {
			AddPlayerServer(id);
		}
		else {
			networkView.RPC("AddPlayerServer", RPCMode.Server, id);
		}
	}
	
	//Method called when a player leaves the game
	public void RemovePlayer(NetworkPlayer leavingPlayer) {
		//Remove on the server
			
		//Make a new list of players
		//Only a connection that registered a player has an entry to remove
		if(Network.isServer && System.Array.Exists(players, p => p.networkView.owner == leavingPlayer)) {
			PlayerScript[] newPlayers = new PlayerScript[players.Length-1];
			
			//Tell all clients to make a new list with the appropriate number of entries
			networkView.RPC("SetNumPlayers", RPCMode.Others, newPlayers.Length);
			
			bool pastLeaving = false;
			
			//Copy across the list without the player
			for(int i = 0; i < players.Length; i++) {
				if(players[i].networkView.owner == leavingPlayer) {
					pastLeaving = true;
					players[i].KillPlayer();
				}
				else {
					// Entries after the leaving player move down one slot. With four players and
					// index 1 leaving, 0 stays 0, 2 becomes 1 and 3 becomes 2.
					int newIndex = pastLeaving ? i-1 : i;
					newPlayers[newIndex] = players[i];
					
					networkView.RPC("SetPlayerAtIndex", RPCMode.Others, newPlayers[newIndex].networkView.viewID, newIndex);
				}
			}
			
			//Actually replace the player list here, before the local refresh below reads it
			players = newPlayers;
			
			//Make all clients update their information
			networkView.RPC("UpdateAllPlayers", RPCMode.All);
		}
	}
	
	//Method actually run on server when a player is added
	[RPC]
	void AddPlayerServer(NetworkViewID id) {
		Debug.Log("Adding a player");
		Debug.Log(id.owner);
		PlayerScript newPlayerScript = NetworkView.Find(id).GetComponent<PlayerScript>();
		Debug.Log("New player owned by " + newPlayerScript.networkView.owner);
		
		//Make a new list of players
		PlayerScript[] newPlayers = new PlayerScript[players.Length + 1];
		
		//Tell all clients to make a new list with the appropriate number of entries
		networkView.RPC("SetNumPlayers", RPCMode.Others, newPlayers.Length);
		
		//Copy across the list and add the new player
		for(int i = 0; i < newPlayers.Length; i++) {
			//Add the other references to the player
			if(i == newPlayers.Length-1) {
				newPlayers[i] = newPlayerScript;
				// playerNumber always equals the player's index in the list. A new player takes
				// the last slot.
				newPlayerScript.playerNumber = i;
				Debug.Log("Adding Player number " + i);
			}
			else {
				newPlayers[i] = players[i];
			}
			
			// Every slot is resent, not just the new one, because SetNumPlayers above has replaced
			// the clients' array with empty entries.
			networkView.RPC("SetPlayerAtIndex", RPCMode.Others, newPlayers[i].networkView.viewID, i);
		}
		
		//Actually replace the player list here, before the local refresh below reads it
		players = newPlayers;
		
		//Make all clients update their information
		networkView.RPC("UpdateAllPlayers", RPCMode.All);
	}
	
	//Method run everywhere to refresh each player's information
	[RPC]
	void UpdateAllPlayers() {
		for(int i = 0; i < players.Length; i++) {
			players[i].UpdateInfo(networkView.viewID);
		}
	}
	
	//Method actually run on client to set the number of players
	[RPC]
	void SetNumPlayers(int num) {
		if(num < 0) {
			return;
		}
		// The new array holds nulls until SetPlayerAtIndex fills each slot.
		players = new PlayerScript[num];
		
		Debug.Log("There are now " + num + " players.");
	}
	
	//Method actually run on client to setup a player at a position
	[RPC]
	void SetPlayerAtIndex(NetworkViewID id, int index) {
		if(index < 0 || index >= players.Length) {
			return;
		}
		PlayerScript newPlayerScript = NetworkView.Find(id).GetComponent<PlayerScript>();
		
		//Add the other references to the player
		newPlayerScript.playerNumber = index;
		players[index] = newPlayerScript;
		
		Debug.Log("There is now a player at index " + index + ".");
		Debug.Log("The player's number is " + newPlayerScript.playerNumber + ".");
	}
	
	public Color GetPlayerColour(int playerIndex) {
		return players[playerIndex].playerColour;
	}
	
	private void RequestGameStart () {
		bool allReady = true;
		for (int i = 0; i < players.Length; i++)
		{
			if(!players[i].GetReady()) {
				allReady = false;
			}
		}
		if(allReady) {
			Network.maxConnections = -1;
			networkView.RPC("StartGame", RPCMode.All);
			for (int i = 0; i < players.Length; i++) {
				players[i].Begin();
			}
		}
	}
	
	[RPC]
	void StartGame () {
		gameStarted = true;
		// Five seconds until Update unfreezes the racers. OnGUI animates only the last 3.25 of
		// them.
		countdown = 5;
		chatBox.LeaveLobby();
		currentXMLLevel = editorControl.GetCurrentLevelString();
		// Sized from the players at start. Every entry begins at zero, meaning not finished.
		finishTimes = new float[players.Length];
				
		Application.LoadLevel(3);
		Screen.lockCursor = true;
	}

	float LabelSlider(bool displayLabel, Rect screenRect, float sliderValue, float sliderMaxValue, string labelText, GUIStyle slider, GUIStyle thumb) {
		// <- Push the Slider to the end of the Label
		if (displayLabel)
			GUI.Label(screenRect, labelText);
		// The slider takes the next slot to the right whether or not the label is drawn, so rows
		// stay aligned.
		screenRect.x += screenRect.width;
		sliderValue = GUI.HorizontalSlider(screenRect, sliderValue, 0.0f, sliderMaxValue, slider, thumb);
		return sliderValue;
	}
	
	
	void OnGUI () {
		if(!(Network.peerType == NetworkPeerType.Disconnected) && !gameStarted) {
			if(Network.isServer) {
				Rect r0 = new Rect(Screen.width - 170, Screen.height - 50, 150, 40);
				if(GUI.Button(r0, "BEGIN")) {
					RequestGameStart();
				}
				Rect r = new Rect(50, Screen.height/4, 150, 30);
				// The slider returns a float from 1 to 32. The cast truncates, so 31.9 gives 31.
				Network.maxConnections = (int)(GUI.HorizontalSlider(r, Network.maxConnections, 1.0f, 32.0f));
				Rect r2 = new Rect(20, Screen.height/4, 30, 20);
				GUI.Label(r2, Network.maxConnections.ToString());

				if(editorControl.isGenerating()) {
					Rect r4 = new Rect(Screen.width - (300), 700, 100, 30);
					if(GUI.Button(r4, "Generate(" + generatedSegments + ")")) {
						editorControl.GenerateLevel(generatedSegments, "A NEW CHALLENGER");
						currentXMLLevel = editorControl.GetCurrentLevelString();
						// Sent to others only, since the host already holds the generated level.
						networkView.RPC("NetSetLevel", RPCMode.Others, currentXMLLevel);
					}
					
					Rect minus = new Rect(Screen.width - (350), 700, 30, 30);
					// Keeps at least one segment.
					if(GUI.Button(minus, "-") && generatedSegments > 1) {
								generatedSegments -= 1;
					}
					
					Rect plus = new Rect(Screen.width - (180), 700, 30, 30);
					if(GUI.Button(plus, "+")) {
							generatedSegments += 1;
					}
				}

			}
			
			Rect r5 = new Rect(20, 20, Screen.width/5-40, Screen.height/4-40);
			GUI.Box(r5, "");

			// Content height grows 30 pixels per player so the list scrolls once it outgrows the
			// box.
			playerListScrollPos = GUI.BeginScrollView(new Rect(20, 20, Screen.width/5-40, Screen.height/4-40),playerListScrollPos, new Rect(0, 0, Screen.width/5-40, players.Length*30));
			for(int i = 0; i < players.Length; i++) {
				GUI.color = players[i].playerColour;
				Rect r2 = new Rect(10, 10+i*30, Screen.width/5-60, 30);
				GUI.Label(r2,  players[i].playerName);
				GUI.color = new Color(1.0f, 1.0f, 0f, 1.0f);
				// Only the locally owned player's toggle changes a ready state. The others are
				// drawn but their result is discarded.
				if(players[i].networkView.isMine) {
					players[i].ReadyUp(GUI.Toggle(new Rect(Screen.width/5-65, 15 + i*30, 20, 20), players[i].GetReady(), ""));
				}
				else {
					GUI.Toggle(new Rect(Screen.width/5-65, 15 + i*30, 20, 20), players[i].GetReady(), "");
				}
			}
			GUI.EndScrollView();
			
			GUI.color = Color.white;
		}
		
		
		if(gameStarted) {
			float size = 0f;
			float opacity = 0f;
			// Each 0.25 second pulse maps its slice of the countdown to a 0 to 1 factor. At
			// countdown 3.125 the factor is 0.5, giving a box 1.15 times the screen at opacity
			// 0.5.
			if (countdown < 3.25 && countdown > 3) {
				size = Mathf.Lerp(.3f, 2, (countdown-3) * 4);
				opacity = Mathf.Lerp(1, 0, (countdown-3) * 4);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", three);
			}
			else if (countdown <= 3 && countdown > 2.25) {
				size = Mathf.Lerp(.2f, .3f, (countdown-2.25f) * 1);
				opacity = Mathf.Lerp(1, 1, (countdown-2.25f) * 1);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", three);
			}
			else if (countdown <= 2.25 && countdown > 2) {
				size = Mathf.Lerp(.3f, 2, (countdown-2) * 4);
				opacity = Mathf.Lerp(1, 0, (countdown-2) * 4);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", two);
				// A second box grows from 0 to 0.2 of the screen under the fading one, so the next
				// number appears while the old one expands.
				size = Mathf.Lerp(0, .2f, (countdown-2) * 4);
				opacity = Mathf.Lerp(0, 1, (countdown-2) * 4);
				counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color b = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = b;
				GUI.Box(counter, "", three);
			}
			else if (countdown <= 2 && countdown > 1.25) {
				size = Mathf.Lerp(.2f, .3f, (countdown-1.25f) * 1);
				opacity = Mathf.Lerp(1, 1, (countdown-1.25f) * 1);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", two);
			}
			else if (countdown <= 1.25 && countdown > 1) {
				size = Mathf.Lerp(.3f, 2, (countdown-1) * 4);
				opacity = Mathf.Lerp(1, 0, (countdown-1) * 4);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", one);
				size = Mathf.Lerp(0, .2f, (countdown-1) * 4);
				opacity = Mathf.Lerp(0, 1, (countdown-1) * 4);
				counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color b = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = b;
				GUI.Box(counter, "", two);
			}
			else if (countdown <= 1 && countdown > .25) {
				size = Mathf.Lerp(.2f, .3f, (countdown-.25f) * 1);
				opacity = Mathf.Lerp(1, 1, (countdown-.25f) * 1);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", one);
			}
			else if (countdown <= .25) {
				size = Mathf.Lerp(0, .2f, (countdown)* 4);
				opacity = Mathf.Lerp(0, 1, (countdown) * 4);
				Rect counter = new Rect(Screen.width/2 - Screen.width*(size/2), Screen.height/2 - Screen.height*(size/2), Screen.width * size, Screen.height * size);
				Color c = new Color (0, 0, 1, opacity);
					GUI.backgroundColor = c;
				GUI.Box(counter, "", one);
			}
			Rect r = new Rect(20, 20, 100, 20);
			GUI.Label(r, "Finished Players:");
			
			// j starts at 2 so the first time is drawn at y = 60, below the heading. Only finished
			// players take a row.
			for(int i = 0, j = 2; i < finishTimes.Length && i < players.Length; i ++) {
				if (finishTimes[i] != 0) {
					GUI.contentColor = players[i].playerColour;
					Rect r2 = new Rect(20, 30 * j, 100, 20);
					// Rounds to two decimals: 12.3456 becomes 1234.56, then 1235, then 12.35.
					GUI.Label(r2, players[i].playerName + ": " + Mathf.Round(finishTimes[i] * 100)/100 + " seconds");
					j++;
					GUI.contentColor = Color.white;
				}
			}
			
			if (raceFinished) {
				GUI.backgroundColor = Color.white;

				Rect r1 = new Rect(Screen.width/2 - Screen.width/6, Screen.height/2 - Screen.height/8, Screen.width/3, Screen.height/4);
				GUI.Box(r1, "");
				Rect r2 = new Rect(Screen.width/2 - 100, Screen.height/2 - 40, 200, 30);
				GUI.Label(r2, "Race Finished. " + winner.playerName + " Is the winner!");
				Rect r3 = new Rect(Screen.width/2 - 120, Screen.height/2, 100, 30);
				if (GUI.Button(r3, "Main Menu")) {
					ResetGame();
				}
				Rect r4 = new Rect(Screen.width/2 + 20, Screen.height/2, 100, 30);
				if (GUI.Button(r4, "Exit")) {
					Application.Quit();
				}
			}
		}
	}

	void ResetGame() {
		//change the level back to 0 (start screen level)
		//destroy all the objects that hang around
		//so they don't mess up anything
		//and close the connection
		Network.Disconnect();
		
		Destroy(music.gameObject);
		Destroy(chatBox.gameObject);
		Destroy(editorControl.gameObject);
		
	
		Application.LoadLevel(0);
		// This object was kept across loads by DontDestroyOnLoad, so it has to be removed
		// explicitly here.
		Destroy(gameObject);
		
	}

	[RPC]
	void NetSetLevel(string XMLLevel) {
		editorControl.SendMessage("SetLevelFromString", XMLLevel);
		currentXMLLevel = XMLLevel;
	}

	public void RegisterFinish(int finishedNumber) {
		// Finish numbers of 50 or more are not broadcast.
		if (finishedNumber < 50) {
			networkView.RPC("NetFinish", RPCMode.All, finishedNumber);
		}
	}
	void OnPlayerConnected(NetworkPlayer player) {
		Debug.Log("Player connected from " + player.ipAddress + ":" + player.port);
		//Send the new player the level!
		networkView.RPC("NetSetLevel", player, editorControl.GetCurrentLevelString());
	}

	[RPC]
	void NetFinish(int finishedNumber) {
		// finishTimes stays null until StartGame, and the player list can change after it was
		// sized, so both lengths bound the index.
		if (finishTimes == null || finishedNumber < 0 || finishedNumber >= finishTimes.Length || finishedNumber >= players.Length) {
			return;
		}
		// A zero time marks a player who has not finished. Repeat reports for the same player are
		// ignored and the first time is kept.
		if (finishTimes[finishedNumber] == 0) {
			// Each peer stamps its own raceTime, so the same finish can show slightly different
			// times on different machines.
			finishTimes[finishedNumber] = raceTime;
			if (finishedPlayers == 0) {
				winner = players[finishedNumber];
			}
			finishedPlayers ++;
			if (finishedPlayers == players.Length) {
				RaceFinish();
			}
			Debug.Log(finishedNumber);
		}
	}

	private void RaceFinish() {
		raceFinished = true;
		Screen.lockCursor = false;
	}

	void OnLevelWasLoaded(int levelIndex) {
		//If we're in the GameScene, we want to build the level model
		if(levelIndex == 3) {
			// Built from the string captured in StartGame, which runs on every peer.
			editorControl.BuildLevel(this.currentXMLLevel);
			editorControl.PlayLevelMusic();
			
			if(Network.isServer) {
				// Only the host spawns racers, one start position per player, in list order.
				Vector3[] startPositions = editorControl.GetStartLine(players.Length);
				for(int i = 0; i < players.Length; i++) {
					players[i].spawnDude(startPositions[i]);
				}
			}
			
		}
	}

	
}
