/*
 * Runs the front-end menu with immediate-mode GUI. Update counts time and opens the menu on
 * Escape, and OnGUI draws either a flashing prompt or the screen picked by currentMenu.
 * Main-screen buttons slide in by lerping on menuTime, and each screen change resets menuTime so
 * the next screen animates too. Hosting starts a server and joining connects a client. Unity's
 * network callbacks then spawn a networked player, give it the engine plus the saved name and
 * colour, and register it with the engine. The preview camera and its GUI outline share one
 * viewport rect set in Start.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour {
	public GameObject editorControl;
	public Camera previewCam;
	public string IPString;

	/// <summary>
	/// Set only in OnConnectedToServer; once true, ConnectClient returns true without trying again.
	/// </summary>
	private bool connected;
	public enum MenuScreen {
		MAIN,
		JOIN,
		HOST,
		EDITOR
	};

	/// <summary>
	/// Loaded from PlayerPrefs in Start and handed to each spawned player through SetInfo.
	/// </summary>
	private string PlayerName = "";
	private Color chatColour = Color.white;


	public GameEngine engine;
	public GameObject player;
	private bool inMenu;
	private bool levelPreview;
	private bool serverUp;
	private MenuScreen currentMenu = MenuScreen.MAIN;
	/// <summary>
	/// Seconds since Escape was pressed or the screen last changed; it drives the button slide-in.
	/// </summary>
	private float menuTime;

	/// <summary>
	/// Normalized camera viewport (origin bottom-left), as fractions of the screen.
	/// </summary>
	private Rect targetPreviewViewportRect = new Rect(0.33f, 0.1f, 0.5f, 0.8f);
	/// <summary>
	/// Computed only in Start, so it matches the screen size at that moment.
	/// </summary>
	private Rect currentPreviewOutlineRect;

    // Use this for initialization
	void Start () {
		editorControl = GameObject.FindWithTag ("MapEditor");
		engine = GameObject.FindWithTag ("Engine").GetComponent<GameEngine>();
		// Both tagged objects must exist when Start runs, and the main camera must carry a
		// FlybyCam, or these lookups fail.
		Camera.main.gameObject.GetComponent<FlybyCam>().Initialise(editorControl.GetComponent<MapEditor>());
		previewCam.rect = targetPreviewViewportRect;
		// The outline is the same viewport in GUI pixels, whose y runs down from the top.
		currentPreviewOutlineRect = new Rect(targetPreviewViewportRect.x * Screen.width, (1 - targetPreviewViewportRect.y - targetPreviewViewportRect.height) * Screen.height,
			targetPreviewViewportRect.width * Screen.width, targetPreviewViewportRect.height * Screen.height);
		
		// PlayerPrefs returns an empty string and 0 for missing keys, which the checks below treat
		// as unsaved.
		string savedName = PlayerPrefs.GetString ("Player Name");
		chatColour.r = PlayerPrefs.GetFloat ("ChatColourR");
		chatColour.g = PlayerPrefs.GetFloat ("ChatColourG");
		chatColour.b = PlayerPrefs.GetFloat ("ChatColourB");
		if(savedName != ""){PlayerName = savedName;}
		// An unsaved colour reads as 0,0,0, so black counts as unset and becomes white; a player
		// can't keep pure black across runs.
		if(chatColour.r == 0 && chatColour.g == 0 && chatColour.b == 0){chatColour = Color.white;}
		Network.useNat = false;
	}

	void Update () {
		menuTime += Time.deltaTime;
		// Escape keeps the current screen and only restarts the slide-in timer.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			inMenu = true;
			menuTime = 0;
		}
	}

	private void StartServer()
	{
		// serverUp is set only by OnServerInitialized, so a running server is never started twice;
		// the port matches the one ConnectClient dials.
		if (!serverUp) {
			Network.InitializeServer(32,25000);
		}
	}
	
	void OnServerInitialized() {
		Debug.Log ("Starting a Server");
		serverUp = true;
		// Network.Instantiate creates the player on every peer. SetEngine must come before
		// SetInfo, because SetInfo reads engine.chatBox and engine.networkView.
		GameObject newPlayer = (GameObject)Network.Instantiate(player, Vector3.zero, Quaternion.identity, 0);
		newPlayer.GetComponent<PlayerScript>().SetEngine(engine);
		newPlayer.GetComponent<PlayerScript>().SetInfo(PlayerName,chatColour);
		engine.AddPlayer(newPlayer);
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		Debug.Log("Clean up after player " + player);
		engine.RemovePlayer(player);
	}
	

	
	void OnConnectedToServer() {
		Debug.Log ("Connected to server");
		connected = true;
		GameObject newPlayer = (GameObject)Network.Instantiate(player, Vector3.zero, Quaternion.identity, 0);
		newPlayer.GetComponent<PlayerScript>().SetEngine(engine);
		newPlayer.GetComponent<PlayerScript>().SetInfo(PlayerName,chatColour);
		engine.AddPlayer(newPlayer);
	}
	
	/// <summary>
	/// Returns true if already connected or if Connect reported no error; the join itself is
	/// confirmed later by OnConnectedToServer.
	/// </summary>
	public bool ConnectClient(string ipAdd)
	{
		if (!connected) {
			NetworkConnectionError result = Network.Connect (ipAdd, 25000);
			if(result != NetworkConnectionError.NoError){
				return false;
			}else{
				return true;
			}
		} else {
			return true;
		}
	}

 	private void DrawMainMenu()
	{


		// Lerp clamps t to 0..1, so with menuTime*2 the button arrives at x=15 after half a
		// second; at 0.25 s, x = -100 + 115*0.5 = -42.5.
		Rect buttonRect = new Rect(Mathf.Lerp(-100,15,menuTime*2), 200, 100, 40);
		if(GUI.Button(buttonRect, "Join Game"))
		{
			currentMenu = MenuScreen.JOIN;
			menuTime = 0;
		}
		
		buttonRect = new Rect(Mathf.Lerp(-100,40,menuTime*2), 260, 100, 40);
		if(GUI.Button(buttonRect, "Host Game"))
		{
			currentMenu = MenuScreen.HOST;
			// The server is started first, then level 0 is built for preview; RequireReceiver logs
			// an error if nothing on editorControl handles the message.
			StartServer();
			editorControl.SendMessage("BuildLevelForPreview", 0, SendMessageOptions.RequireReceiver);
			levelPreview = true;
			menuTime = 0;
		}

		buttonRect = new Rect(Mathf.Lerp(-100,75,menuTime*2), 320, 100, 40);
		if(GUI.Button(buttonRect, "Map Editor"))
		{
			editorControl.SendMessage("BuildLevelForPreview", 0, SendMessageOptions.RequireReceiver);
			levelPreview = true;
			currentMenu = MenuScreen.EDITOR;
			menuTime = 0;
		}
	}

	private void DrawHostMenu()
	{
		//Cycle through the available levels

		Rect buttonRect = new Rect(currentPreviewOutlineRect.x - 10, currentPreviewOutlineRect.y - 40, 100, 30);
		if(GUI.Button(buttonRect, "Previous Level"))
		{
			editorControl.SendMessage("PreviewLast");
			// After stepping the preview, the current level string goes to all other peers so
			// clients show the same level.
			engine.networkView.RPC("NetSetLevel",RPCMode.Others,editorControl.GetComponent<MapEditor>().GetCurrentLevelString());
		}


		
		buttonRect = new Rect(currentPreviewOutlineRect.x + 400, currentPreviewOutlineRect.y - 40, 100, 30);
		if(GUI.Button(buttonRect, "Next Level"))
		{
			editorControl.SendMessage("PreviewNext");
			engine.networkView.RPC("NetSetLevel",RPCMode.Others,editorControl.GetComponent<MapEditor>().GetCurrentLevelString());
		}

	
	}

	private void DrawJoinMenu()
	{
		// The form shows only while disconnected. Once a connection attempt is under way, the
		// screen just turns the preview on; a failed attempt leaves the form up.
		if (Network.peerType == NetworkPeerType.Disconnected) {
			Rect label = new Rect (20, Screen.height / 4, 100, 30);
			GUI.Label (label, "Connect to IP...");

			IPString = GUI.TextField (new Rect (20, Screen.height / 4 + 30, 100, 30), IPString);

			Rect joinButton = new Rect (20, Screen.height / 4 + 70, 100, 30);
			if (GUI.Button (joinButton, "Join")) {
				ConnectClient (IPString);
			}

			Rect backButton = new Rect (20, Screen.height / 4 + 110, 100, 30);
			if (GUI.Button (backButton, "Back")) {
				currentMenu = MenuScreen.MAIN;
				levelPreview = false;
			}
		} else {
			levelPreview = true;
		}
	}

	private void DrawEditMenu()
	{
		//Cycle through the available levels
		
		Rect buttonRect = new Rect(currentPreviewOutlineRect.x - 10, currentPreviewOutlineRect.y - 40, 100, 30);
		if(GUI.Button(buttonRect, "Previous Level"))
		{
			editorControl.SendMessage("PreviewLast");
		}
		
		
		
		buttonRect = new Rect(currentPreviewOutlineRect.x + 400, currentPreviewOutlineRect.y - 40, 100, 30);
		if(GUI.Button(buttonRect, "Next Level"))
		{
			editorControl.SendMessage("PreviewNext");
		}

		Rect backButton = new Rect(20, Screen.height/4 + 110, 100,30);
		if(GUI.Button(backButton, "Back"))
		{
			currentMenu = MenuScreen.MAIN;
			levelPreview = false;
		}

		Rect editButton = new Rect(currentPreviewOutlineRect.x + 250, currentPreviewOutlineRect.y - 40, 100, 30);
		if(GUI.Button(editButton, "Edit Level"))
		{
			// Opens the editor on whichever level the preview is currently showing.
			editorControl.SendMessage("GoToEditorLevel", editorControl.GetComponent<MapEditor>().GetPreviewingIndex());
		}
	}
	
	void OnGUI()
	{
		// Until ESCAPE opens the menu, only the flashing prompt is drawn.
		if (!inMenu) {
			// PingPong swings alpha between 0 and 1 and back every two seconds; contentColor is
			// restored so later controls aren't faded.
			Color flash = new Color(1.0f,1.0f,1.0f,Mathf.PingPong(Time.time,1));
			GUI.contentColor = flash;
			Rect labelRect = new Rect((Screen.width/2 - 70), 15, 140, 30);
			GUI.Label(labelRect, "Press ESCAPE to begin!");
			GUI.contentColor = Color.white;


		} else {
			switch (currentMenu) {
				case MenuScreen.MAIN:
				
					DrawMainMenu();
				break;
				case MenuScreen.HOST:
					DrawHostMenu();
					break;

					case MenuScreen.JOIN:
					DrawJoinMenu();
					break;

				case MenuScreen.EDITOR:
					DrawEditMenu();
				break;
			}


		}

		// The outline and label are drawn over the preview camera's area on any screen while
		// levelPreview is on.
		if (levelPreview) {
			Rect labelRect = new Rect(currentPreviewOutlineRect.x + 150, currentPreviewOutlineRect.y - 40, 100, 30);
			GUI.Label(labelRect, "Level Preview");
			GUI.Box (currentPreviewOutlineRect, "");
		}

	}
	
	
	
	
}
