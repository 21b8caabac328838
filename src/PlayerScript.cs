/*
 * Represents one networked participant in the lobby and race. It holds the name, colour and ready
 * state, and keeps the copies on other peers in step by sending UpdatePlayerInfo whenever they
 * change. Calls made on a copy this peer doesn't own are sent by RPC to the owner, which spawns or
 * commands its own racer object. SetEngine must run before SetInfo or the GUI, since both read
 * engine. Before the race begins, the owner sees a name field, colour sliders and, on clients, a
 * ready toggle.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {

	public GameObject actualPlayer;
	/// <summary>
	/// Set only on the owning peer by spawnDude or NetSpawn; UnFreezeDude depends on it.
	/// </summary>
	private GameObject myDude;
	public Color playerColour;
	public string playerName;
	private bool gameStarted;
	private float finishTime;
	private bool finished;
	private bool ready;

	private GameEngine engine;
	public int playerNumber;




	public GUIStyle rtfuToggle;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this);
	}



	public void Finish(float raceTime){
		finished = true;
		finishTime = raceTime;
	}




	public void spawnDude(Vector3 spawnPoint)
	{
		if (networkView.isMine) {
			// The racer spawns facing -z in group 1 and is told its player number.
			myDude = (GameObject)Network.Instantiate (actualPlayer, spawnPoint, Quaternion.LookRotation (-Vector3.forward, Vector3.up), 1);
			myDude.SendMessage ("SetPlayerNumber", playerNumber);
		} else {
			// A non-owner asks the owner to spawn, so the racer belongs to that player's peer.
			networkView.RPC("NetSpawn",networkView.owner,spawnPoint);
		}
	}
	
	[RPC]
	private void NetSpawn(Vector3 point)
	{
		myDude = (GameObject)Network.Instantiate (actualPlayer, point, Quaternion.LookRotation (-Vector3.forward, Vector3.up), 1);
		myDude.SendMessage ("SetPlayerNumber", playerNumber);
	}

	public void UnFreezeDude()
	{
		if (networkView.isMine) {
			myDude.SendMessage ("UnFreeze");
		} else {
			networkView.RPC("NetUnfreeze",networkView.owner);
		}
	}
	[RPC]
	private void NetUnfreeze()
	{
		myDude.SendMessage ("UnFreeze");
	}

	void Update () {

		if (networkView.isMine) {
			if (Network.isServer) {
				// The host has no ready toggle, so its own player always counts as ready.
				ready = true;
			}
		}
	}

	public void KillPlayer(){
		// RPCMode.All includes the sender, so every peer destroys its copy.
		networkView.RPC ("DisablePlayer", RPCMode.All);
	}

	[RPC]
	private void DisablePlayer()
	{
		Debug.Log ("Goodbye");
		Destroy (gameObject);
	}


	public bool GetReady(){
		return ready;
	}

	public void ReadyUp(bool readynow){
		ready = readynow;
		networkView.RPC ("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engine.viewID);
	}




	public void Begin() {
		networkView.RPC ("netBegin", RPCMode.All);
	}

	[RPC]
	private void netBegin() {
		gameStarted = true;
	}






	public void SetEngine(GameEngine newEngine)
	{
		engine = newEngine;
		NetworkViewID engineID = engine.networkView.viewID;
		// Other peers get the engine's view ID and look the engine up themselves.
		networkView.RPC("SetAllEngines",RPCMode.Others, engineID);
	}
	
	[RPC]
	private void SetAllEngines(NetworkViewID id)
	{
		engine = NetworkView.Find(id).GetComponent<GameEngine>();
	}
	public void UpdateInfo(NetworkViewID engineID)
	{
		if (networkView.isMine) {
			// Only the owner updates its chat settings and broadcasts; SaveSettings makes its own
			// ownership check.
			engine.chatBox.SetPrefs (new HelperClasses.ChatInfo { name = playerName, colour = playerColour });
			networkView.RPC ("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engineID);
		}
		SaveSettings ();
	}

	[RPC]
	private void UpdatePlayerInfo(float r, float g, float b, string newName, bool newReady, NetworkViewID engineID)
	{
		// Only r, g and b travel, so received colours always have full alpha.
		playerColour = new Color(r, g, b);
		playerName = newName;
		ready = newReady;
		engine = NetworkView.Find(engineID).GetComponent<GameEngine>();
	}

	public void SaveSettings(){
		if (networkView.isMine) {
			// Same keys MenuScript reads at start, so saved settings come back on the next run.
			PlayerPrefs.SetString ("Player Name", playerName);
			PlayerPrefs.SetFloat ("ChatColourR", playerColour.r);
			PlayerPrefs.SetFloat ("ChatColourG", playerColour.g);
			PlayerPrefs.SetFloat ("ChatColourB", playerColour.b);
		}
	}
	
	/// <summary>
	/// Called right after SetEngine when a player is spawned; it pushes the name and colour to chat
	/// and to the other peers.
	/// </summary>
	public void SetInfo(string newName, Color newColour)
	{
		playerName = newName;
		playerColour = newColour;
		engine.chatBox.SetPrefs (new HelperClasses.ChatInfo { name = playerName, colour = playerColour });
		networkView.RPC ("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engine.networkView.viewID );
	}



	private Color RGBLabelSlider(Rect screenRect,Color rgb)
	{
		// The three sliders stack 20 px apart, each ranging up to 1.
		rgb.r = CompoundControls.LabelSlider(screenRect, rgb.r,1.0f,"Red");
		screenRect.y += 20;
		rgb.g = CompoundControls.LabelSlider(screenRect, rgb.g,1.0f,"Green");
		screenRect.y += 20;
		rgb.b = CompoundControls.LabelSlider(screenRect, rgb.b,1.0f,"Blue");
		return rgb;
	}
	
	void OnGUI()
	{

		if (networkView.isMine) {
			if(!gameStarted)
			{
				// On a 1280-wide screen, integer division gives x = 256+10 = 266 and width =
				// 128*3-20 = 364.
				Rect groupRect = new Rect(Screen.width/5 + 10,15, Screen.width/10 * 3 - 20, 300);
				GUI.BeginGroup(groupRect);
				Rect NAMEBOX = new Rect(0,0,100,30);
				playerName = GUI.TextField(NAMEBOX,playerName);

				Rect SAVEBUT = new Rect(120,0,100,30);
				if(GUI.Button(SAVEBUT, "Save Settings"))
				{
					this.UpdateInfo(engine.viewID);
				}

				Rect LABELBOX = new Rect(0,40,Screen.width/10 * 3 - 20,100);
				GUI.Box(LABELBOX,"");

				Rect LABELTEXT = new Rect(15,45,200,20);
				GUI.Label(LABELTEXT,"Set Player colour");


				// Tints the sliders with the chosen colour; it is reset after the group.
				GUI.color = playerColour;
				Rect COLBOX = new Rect(15, 65, (Screen.width/10 * 1.3f), 20);
				playerColour = RGBLabelSlider(COLBOX,playerColour);



				GUI.EndGroup();

				GUI.color = Color.white;


				if (!Network.isServer) {
					Rect READYTOGGLE = new Rect(Screen.width - 170, Screen.height - 50, 150, 40);
					ready = GUI.Toggle (READYTOGGLE, ready, "READY", rtfuToggle);
				}


				// GUI.changed is set by any edit this frame, so name, colour and ready changes are
				// sent at once, while PlayerPrefs are written only by the save button.
				if (GUI.changed) {
					engine.chatBox.SetPrefs (new HelperClasses.ChatInfo { name = playerName, colour = playerColour });
					networkView.RPC ("UpdatePlayerInfo", RPCMode.Others, playerColour.r, playerColour.g, playerColour.b, playerName, ready, engine.viewID);
				}
			}
			GUI.color = Color.white;
		}
	}
}
