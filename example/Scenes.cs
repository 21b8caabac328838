// The example program's scenes and prefabs, built in code as the Unity editor would hold them, with
// blank placeholder art: plain boxes, flat materials and silent clips.
using UnityEngine;

/// <summary>
/// Holds the prefabs as static fields that the scene builders below read, so Register has to run
/// before any scene is built; Program calls it just before Engine.Start(0).
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Prefab arrays that Boot hands to the MapEditor, built by Segment, StartPiece and EndPiece.
	/// </summary>
	public static GameObject[] segmentTypes, startTypes, endTypes;
	public static GameObject pathingDrone, player, racer, racerCamera;
	public static Material previewMat;

	/// <summary>Builds the prefabs and gives the engine the four scenes.</summary>
	public static void Register()
	{
		// A light blue at half alpha (0.5), passed to the MapEditor as its preview material.
		previewMat = Flat("Preview", new Color(0.3f, 0.8f, 1f, 0.5f));
		// Lengths 20, 30 and 40 give 2, 3 and 4 pathing markers, because Segment uses one marker
		// per 10 units of length.
		segmentTypes = new[] { Segment("Short Segment", 20), Segment("Segment", 30), Segment("Long Segment", 40) };
		startTypes = new[] { StartPiece() };
		endTypes = new[] { EndPiece() };

		pathingDrone = new GameObject("Pathing Drone");
		Paint(pathingDrone, new Color(1, 0, 0));
		pathingDrone.AddComponent<PathingDrone>();
		// Asset comes only after the components are added, because it marks the whole hierarchy as
		// a prefab and removes it from the live objects, so these scripts never get Start or
		// Update here.
		Engine.Asset(pathingDrone);

		// Built before the racer, whose PlatformCharacterController is given this prefab as its
		// camController.
		racerCamera = new GameObject("Racer Camera");
		racerCamera.tag = "MainCamera";
		racerCamera.AddComponent<Camera>();
		racerCamera.AddComponent<FollowCam>();
		Engine.Asset(racerCamera);

		racer = new GameObject("Racer");
		Paint(racer, Color.white);
		racer.AddComponent<BoxCollider>();
		racer.AddComponent<NetworkView>();
		racer.AddComponent<PhysicsCharacterMotor>();
		racer.AddComponent<PlatformCharacterController>().camController = racerCamera;
		Engine.Asset(racer);

		player = new GameObject("Player");
		player.AddComponent<NetworkView>();
		PlayerScript script = player.AddComponent<PlayerScript>();
		// Points at the racer prefab itself, not at a copy in any scene.
		script.actualPlayer = racer;
		script.rtfuToggle = new GUIStyle { name = "Ready Toggle" };
		Engine.Asset(player);

		// The indices are the ones Application.LoadLevel takes; Program starts with scene 0, and a
		// builder runs again each time its scene is loaded.
		Engine.AddScene(0, Boot);
		Engine.AddScene(1, Editor);
		Engine.AddScene(2, Menu);
		Engine.AddScene(3, Race);
	}

	// 0: what lives for the whole run.
	static void Boot()
	{
		GameObject musicObject = new GameObject("MusicSystem");
		musicObject.AddComponent<AudioSource>().loop = true;
		MusicSystem music = musicObject.AddComponent<MusicSystem>();
		// Three placeholder tracks, each a 180-second silent clip named Track 1 to Track 3.
		music.tracks = new MusicSystem.Track[3];
		for (int i = 0; i < music.tracks.Length; i++)
			music.tracks[i] = new MusicSystem.Track { clip = new AudioClip("Track " + (i + 1), 180), trackName = "Track " + (i + 1) };

		GameObject editorObject = new GameObject("MapEditor");
		editorObject.tag = "MapEditor";
		MapEditor editor = editorObject.AddComponent<MapEditor>();
		// The MapEditor gets every prefab array, the pathing drone, the preview material and the
		// music system from this method; nothing else in this file sets them.
		editor.segmentTypes = segmentTypes;
		editor.startTypes = startTypes;
		editor.endTypes = endTypes;
		editor.pathingDrone = pathingDrone;
		editor.previewMat = previewMat;
		editor.musicControl = music;

		GameObject chatObject = new GameObject("ChatBox");
		// ChatGUI sends its messages with networkView.RPC, so it needs a NetworkView on the same
		// object; it keeps itself across loads by calling DontDestroyOnLoad in Start.
		chatObject.AddComponent<NetworkView>();
		ChatGUI chat = chatObject.AddComponent<ChatGUI>();

		GameObject engineObject = new GameObject("GameEngine");
		engineObject.tag = "Engine";
		engineObject.AddComponent<NetworkView>();
		// GameEngine is wired to the chat box, music and editor made above, so those objects must
		// exist before these assignments.
		GameEngine engine = engineObject.AddComponent<GameEngine>();
		engine.chatBox = chat;
		engine.music = music;
		engine.editorControl = editor;
		// Each of the three styles carries only a name, since GUIStyle has no other field here.
		engine.one = new GUIStyle { name = "1" };
		engine.two = new GUIStyle { name = "2" };
		engine.three = new GUIStyle { name = "3" };
	}

	// 1: the level editor's orthographic camera, moved by its parent.
	static void Editor()
	{
		GameObject rig = new GameObject("Editor Camera Rig");
		// Placed 60 units along -x from the rig and then turned to look along +x, so the
		// orthographic camera faces back toward the rig's origin and moves with the rig.
		GameObject cam = Child("Main Camera", rig, new Vector3(-60, 0, 0));
		cam.tag = "MainCamera";
		cam.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
		cam.AddComponent<Camera>().orthographic = true;
	}

	// 2: the title and menus over the flyby, with the level preview camera.
	static void Menu()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<FlybyCam>();

		GameObject rig = new GameObject("Preview Rig");
		GameObject preview = Child("Preview Camera", rig, Vector3.zero);
		preview.tag = "PreviewCam";
		preview.AddComponent<Camera>();

		MenuScript menu = new GameObject("Menu").AddComponent<MenuScript>();
		// Reads the Camera through preview.camera, so the Camera must be added before this line.
		menu.previewCam = preview.camera;
		menu.player = player;
		menu.IPString = "";
	}

	// 3: the race, beside the track that GameEngine builds.
	static void Race()
	{
		GameObject fade = new GameObject("Fade From Black");
		// A new black flat material is made each time the scene is built.
		fade.AddComponent<Renderer>().sharedMaterial = Flat("Black", Color.black);
		fade.AddComponent<FadeFromBlack>();

		GameObject beep = new GameObject("Beep Emitter");
		beep.transform.position = new Vector3(0, 0, -150);
		beep.AddComponent<AudioSource>().clip = new AudioClip("Beep", 0.5f);
		beep.AddComponent<PlayBeep>();

		GameObject trigger = new GameObject("Test Trigger");
		// With its 10 by 2 by 1 box, the trigger spans x -5 to 5 and y -5 to -3. That is the full
		// floor width, rising 2 from a piece's floor top at y -5, if that piece sits unturned at
		// the origin.
		trigger.transform.position = new Vector3(0, -4, -12);
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(10, 2, 1);
		trigger.AddComponent<TestTrigger>();
	}

	// A piece of tube track running from its origin toward -z: a floor 5 below the axis, a gravity zone
	// that pulls toward that floor (so turning the piece turns its gravity), and pathing markers.
	static GameObject Piece(string name, float length, int markers, out GameObject[] markerObjects)
	{
		GameObject root = new GameObject(name);
		GameObject floor = Child("Floor", root, new Vector3(0, -5.5f, -length / 2));
		floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, length);
		Paint(floor, new Color(0.5f, 0.5f, 0.5f));

		GameObject zone = Child("Gravity Zone", root, new Vector3(0, 0, -length / 2));
		zone.AddComponent<BoxCollider>().size = new Vector3(10, 10, length);
		PhysicsZone physics = zone.AddComponent<PhysicsZone>();
		physics.phys = new PhysicsInfo.PhysicsSystem { gravDirection = -Vector3.up, gravPower = 20 };
		physics.gravityPointer = Child("Gravity Pointer", zone, Vector3.zero);
		// The 180° roll about z turns the pointer's up to -y, the same way as gravDirection.
		physics.gravityPointer.transform.localRotation = Quaternion.Euler(0, 0, 180);

		// Returned through out so that each caller can hand the markers to its own definition
		// component.
		markerObjects = new GameObject[markers];
		for (int i = 0; i < markers; i++)
			markerObjects[i] = Child("Marker " + i, root, new Vector3(0, -2, -length * (i + 0.5f) / markers));
		return root;
	}

	static GameObject Segment(string name, float length)
	{
		GameObject[] markers;
		// The cast truncates, so a length of 25 would give 2 markers.
		GameObject root = Piece(name, length, (int)(length / 10), out markers);
		SegmentDefinition def = root.AddComponent<SegmentDefinition>();
		def.pathingMarkers = markers;
		// Sits on the tube's axis at the far end of the floor, z -length.
		def.endJoinPoint = Child("End Join Point", root, new Vector3(0, 0, -length));

		GameObject glow = Child("Glow", root, new Vector3(0, 4.5f, -length / 2));
		glow.tag = "Embellishment";
		// The glow strip sits just under the zone's top at y 5. Paint gave it its own material, so
		// setting _TintColor here tints only this segment's glow.
		Paint(glow, Color.white).sharedMaterial.SetColor("_TintColor", new Color(0.2f, 0.6f, 1f));
		glow.AddComponent<PanTexture>();
		return Engine.Asset(root);
	}

	static GameObject StartPiece()
	{
		GameObject[] markers;
		GameObject root = Piece("Start", 20, 2, out markers);
		StartDefinition def = root.AddComponent<StartDefinition>();
		def.pathingMarkers = markers;
		def.spawnStart = Child("Spawn Start", root, new Vector3(-4, -4, -5));
		def.spawnEnd = Child("Spawn End", root, new Vector3(4, -4, -5));
		def.endJoinPoint = Child("End Join Point", root, new Vector3(0, 0, -20));
		return Engine.Asset(root);
	}

	static GameObject EndPiece()
	{
		GameObject[] markers;
		GameObject root = Piece("End", 20, 2, out markers);
		EndDefinition def = root.AddComponent<EndDefinition>();
		def.pathingMarkers = markers;
		// The line is halfway along the 20-unit piece, between the markers at z -5 and -15.
		def.finishLine = Child("Finish Line", root, new Vector3(0, 0, -10));
		BoxCollider line = def.finishLine.AddComponent<BoxCollider>();
		line.isTrigger = true;
		// At 10 by 10, the box covers the zone's whole cross-section, so a racer anywhere in the
		// tube passes through it.
		line.size = new Vector3(10, 10, 1);
		def.finishLine.AddComponent<FinishLine>();
		Paint(def.finishLine, Color.white);
		return Engine.Asset(root);
	}

	static GameObject Child(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		// Set after the parent, so the position is taken in the parent's space.
		g.transform.localPosition = localPosition;
		return g;
	}

	static Renderer Paint(GameObject g, Color colour)
	{
		Renderer r = g.AddComponent<Renderer>();
		// Each call makes a new material named after the object, so a change through one
		// renderer's sharedMaterial leaves the others unchanged.
		r.sharedMaterial = Flat(g.name, colour);
		return r;
	}

	static Material Flat(string name, Color colour)
	{
		Material m = new Material(name);
		m.color = colour;
		return m;
	}
}
