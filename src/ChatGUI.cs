using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The lobby's chat box. A message sent here reaches every peer and shows there under the sender's
/// name and colour, as set by SetPrefs. It hides once the race starts.
/// </summary>
public class ChatGUI : MonoBehaviour {
	private HelperClasses.ChatInfo prefs = new HelperClasses.ChatInfo { name = "", colour = Color.white };
	private List<HelperClasses.ChatInfo> senders = new List<HelperClasses.ChatInfo>();
	private List<string> messages = new List<string>();
	private string message = "";
	private bool inLobby = true;

	void Start () {
		DontDestroyOnLoad(this);
	}

	public void SetPrefs(HelperClasses.ChatInfo newPrefs) {
		prefs = newPrefs;
	}

	public void LeaveLobby() {
		inLobby = false;
	}

	[RPC]
	void NetChat(string sender, float r, float g, float b, string text) {
		senders.Add(new HelperClasses.ChatInfo { name = sender, colour = new Color(r, g, b) });
		messages.Add(text);
	}

	void OnGUI () {
		if (!inLobby || Network.peerType == NetworkPeerType.Disconnected) {
			return;
		}
		Rect box = new Rect(20, Screen.height - 230, 300, 210);
		GUI.Box(box, "");

		// Only the newest eight messages fit in the box.
		int first = Mathf.Max(0, messages.Count - 8);
		for (int i = first; i < messages.Count; i++) {
			GUI.color = senders[i].colour;
			GUI.Label(new Rect(box.x + 10, box.y + 10 + (i - first) * 20, 280, 20), senders[i].name + ": " + messages[i]);
		}
		GUI.color = Color.white;

		message = GUI.TextField(new Rect(box.x + 10, box.y + 175, 200, 25), message);
		if (GUI.Button(new Rect(box.x + 220, box.y + 175, 70, 25), "Send") && message != "") {
			networkView.RPC("NetChat", RPCMode.All, prefs.name, prefs.colour.r, prefs.colour.g, prefs.colour.b, message);
			message = "";
		}
	}
}
