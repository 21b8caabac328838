/*
 * Builds, previews and edits track levels by instantiating start, segment and end prefabs and
 * chaining each one onto the previous piece's end join point; it also runs an endless random flyby
 * of segments. A level comes from the loaded level set, an XML string or random generation and
 * passes through BuildLevel, which fills entireLevel, startDef, segmentDefs and endDef; the
 * preview, editor, drone and start-line methods all read those fields afterwards. Edit mode is
 * entered by loading scene 1, whose OnLevelWasLoaded builds the chosen level. Update and OnGUI
 * route input by the editingLevel and previewing flags.
 */
using UnityEngine;
using LevelIO;
using System.Collections.Generic;

public class MapEditor : MonoBehaviour
{
	
	/// <summary>
	/// Prefab tables indexed by the piece numbers stored in a level (startPiece, segmentType,
	/// endPiece), so a stored number must be below the matching array's length.
	/// </summary>
	public GameObject[] segmentTypes,
		startTypes, endTypes;
	
	public GameObject  pathingDrone;
	
	public Material previewMat;
	public Camera previewCam;
	public MusicSystem musicControl;
	
	GameObject entireLevel;
	
	/// <summary>
	/// Index into both segmentDefs and currentLevel.segments; the two arrays are kept parallel, one
	/// scene object per stored segment.
	/// </summary>
	int  editingSegment;
	SegmentDefinition[] segmentDefs;
	
	EndDefinition endDef;
	StartDefinition startDef;
	
	/// <summary>
	/// The flyby keeps at most three live stages: the one just left, the one being flown and one
	/// ready ahead.
	/// </summary>
	SegmentDefinition prevFlybyStage, currentFlybyStage, nextFlybyStage;
	int flybyPoint;
	GameObject dummyStartPos;
	
	GameObject pathingBeacons;
	
	int editThisLevel;
	
	bool inEditor, editingLevel, generatingFly, previewing, generatingLevel;
	float currentAngle;
	
	int previewingLevelIndex;
	
	LevelIO.Level currentLevel;
	LevelIO.LevelSet levels;
	


	void  Start ()
	{
		// Keeps this component alive across scene loads, which GoToEditorLevel relies on: it sets
		// editThisLevel before scene 1 loads, and OnLevelWasLoaded reads it afterwards.
		DontDestroyOnLoad(this);
		levels = LevelIO.LevelLoader.LoadLevelSet ();

	}
	

	public bool isGenerating() {
		return generatingLevel;
	}

	void  GoToEditorLevel (int levelNumber)
	{
		
		Application.LoadLevel(1);
		
		inEditor = true;
		editThisLevel = levelNumber;
	}
	
	/// <summary>
	/// Seeds the flyby with two random segments at random rotations from 0 to 359 (the integer
	/// Random.Range excludes its maximum). The current segment sits at this object's transform and
	/// the next one sits at the current segment's end join point.
	/// </summary>
	public void  StartRandomFlyby ()
	{
		
		dummyStartPos = new GameObject("DummyStart");
		
		GameObject seg = ((GameObject)Instantiate (segmentTypes [Random.Range (0, segmentTypes.Length)], Vector3.zero, Quaternion.identity));
		
		currentFlybyStage = seg.GetComponent<SegmentDefinition>();

		currentFlybyStage.Link ( new LevelSegment ( 0, Random.Range ( 0, 360) ));

		currentFlybyStage.SetPosition (transform);
		
		GameObject nextSeg = ((GameObject)Instantiate (segmentTypes [Random.Range (0, segmentTypes.Length)], Vector3.zero, Quaternion.identity));
 
		nextFlybyStage = nextSeg.GetComponent<SegmentDefinition>();

		nextFlybyStage.Link ( new LevelSegment ( 0, Random.Range (0, 360) ) );

		nextFlybyStage.SetPosition (currentFlybyStage.endJoinPoint.transform);
		
		flybyPoint = 0;
		
		generatingFly = true;
	}
	
	
	/// <summary>
	/// flybyPoint counts markers of the current stage already handed out. With 3 markers, calls
	/// return markers 0, 1 and 2. On the fourth call 3 is not below 3, so the stages shift, a new
	/// random stage is appended ahead, and marker 0 of the new current stage is returned.
	/// </summary>
	public Transform GetNextFlybyPoint ()
	{
	 if (!generatingFly)
		{
			return transform;
		}
		
		if (flybyPoint < currentFlybyStage.pathingMarkers.Length)
		{
			flybyPoint++;
			return currentFlybyStage.pathingMarkers[flybyPoint-1].transform;
		}
		else
		{
			bool deStart = false;
			GameObject dStart = null;
			
			// On the first shift there is no previous stage yet, so nothing is destroyed;
			// afterwards the stage two steps behind is removed.
			if (prevFlybyStage != null)
			{
				dummyStartPos.transform.position = prevFlybyStage.endJoinPoint.transform.position;
				dStart = prevFlybyStage.gameObject;
				deStart = true;
			}
			
			prevFlybyStage = currentFlybyStage;
			
			currentFlybyStage = nextFlybyStage;
			
			GameObject nextSeg = ((GameObject)Instantiate (segmentTypes [Random.Range (0, segmentTypes.Length)], Vector3.zero, Quaternion.identity));
	 
			nextFlybyStage = nextSeg.GetComponent<SegmentDefinition>();
			
			nextFlybyStage.Link ( new LevelSegment ( 0, Random.Range (0, 360) ) );

			nextFlybyStage.SetPosition(currentFlybyStage.endJoinPoint.transform);
			
			// Set to 1, not 0, because marker 0 is returned below; the next call continues at
			// marker 1. Each stage needs at least one pathing marker.
			flybyPoint = 1;

			if (deStart)
			{
				Destroy (dStart);
				
				prevFlybyStage.SetPosition (dummyStartPos.transform);
			}
			
			return currentFlybyStage.pathingMarkers[0].transform;
		}
	}
	
	
	public void  BuildLevel (int levelIndex)
	{
	
		LevelIO.Level currentLevel = levels.GetLevel(levelIndex);
		
		BuildLevel(currentLevel);
	}
	
	public void  BuildLevel (string XMLString)
	{
		
		BuildLevel(LevelLoader.LevelFromString (XMLString));
		
	}
	
	
	/// <summary>
	/// Creates a fresh "Segments" root and does not remove any earlier one, so callers destroy
	/// entireLevel first. With zero segments, joinPoint stays at the start piece's end join point
	/// and the end piece attaches directly to the start.
	/// </summary>
	public void  BuildLevel (LevelIO.Level buildThis)
	{
		
		previewing = false;
				
		entireLevel = new GameObject("Segments");
		
		currentLevel = buildThis;
		
		
		GameObject initGO = ((GameObject)Instantiate (startTypes [currentLevel.startPiece], Vector3.zero, Quaternion.identity));
 
				startDef = initGO.GetComponent<StartDefinition>();
				
				initGO.transform.parent = entireLevel.transform;
				
				segmentDefs = new SegmentDefinition[currentLevel.segments.Count];
				
				// Tracks the latest end join point, which is where the end piece is placed after
				// the loop.
				Transform joinPoint = startDef.endJoinPoint.transform;
				
				for (int loop = 0; loop < currentLevel.segments.Count; loop ++)
				{
					GameObject tempGo;
					
					tempGo = ((GameObject)Instantiate (segmentTypes [currentLevel.segments[loop].segmentType], Vector3.zero, Quaternion.identity));
				
					tempGo.transform.parent = entireLevel.transform;
					
					segmentDefs[loop] = tempGo.GetComponent<SegmentDefinition>();
					
					segmentDefs[loop].Link(currentLevel.segments[loop]);

					if (loop == 0)
					{
						segmentDefs[loop].SetPosition(startDef.endJoinPoint.transform);
					}
					else
					{
						segmentDefs[loop].SetPosition(segmentDefs[loop-1].endJoinPoint.transform);
					}
								
					joinPoint = segmentDefs[loop].endJoinPoint.transform;
				}
		
				GameObject endGO = ((GameObject)Instantiate (endTypes [currentLevel.endPiece], Vector3.zero, Quaternion.identity));
		
				endGO.transform.parent = entireLevel.transform;
		
		
		
				endDef = endGO.GetComponent<EndDefinition>();
				
				
				endDef.SetPosition(joinPoint);
				
				pathingBeacons = new GameObject("Beacons");
				// The drones go with the level they fly over.
				pathingBeacons.transform.parent = entireLevel.transform;
	}
		
	/// <summary>
	/// The parsed level is appended to the set, so its index is Count - 1 and it is previewed at
	/// once.
	/// </summary>
	private void  SetLevelFromString (string levelString)
	{
		
		currentLevel = LevelLoader.LevelFromString (levelString);
		
		levels.AddLevel (currentLevel);
		
		BuildLevelForPreview(levels.levels.Count - 1);

	}
	
	
	/// <summary>
	/// Reads segments[0] through ChangeEditingSegment, so the level needs at least one segment.
	/// </summary>
	void  BuildLevelForEditing (int levelIndex)
	{
		
		BuildLevel (levelIndex);
		
		editingLevel = true;
		previewing = false;
		
		currentLevel.ForceSave();
		
		ChangeEditingSegment(0);
	}
	
	public string GetCurrentLevelString ()
	{
	
		return LevelLoader.LevelToString (currentLevel);
	}
	
	private void DeleteCurrentLevel ()
	{
		Destroy(entireLevel);
	}
	
	/// <summary>
	/// Builds a level of length random segments, each with a random type and a rotation from 0 to
	/// 359. The music track is drawn from musicControl.tracks. It is shown through the preview
	/// builder rather than stored in the level set.
	/// </summary>
	public void GenerateLevel (int length, string name)
	{
		
		Destroy (entireLevel);
		
		int startPiece = Random.Range (0, startTypes.Length);
		
		int endPiece = Random.Range (0, endTypes.Length);
		LevelIO.Level generatedLevel = new LevelIO.Level(name);
		
		generatedLevel.trackNumber = Random.Range (0, musicControl.tracks.Length);
		
		Debug.Log (generatedLevel.trackNumber);
		generatedLevel.startPiece = startPiece;
		generatedLevel.endPiece = endPiece;
		
		for (int i = 0; i < length; i++)
		{
			generatedLevel.segments.Add(new LevelIO.LevelSegment(Random.Range(0, segmentTypes.Length), Random.Range (0,360)));
		}
		
		BuildLevelForPreview (generatedLevel);
	}
	
	/// <summary>
	/// Steps backwards through stored levels with a generated two-segment level between the ends.
	/// With 3 stored levels: index 0 goes to a generated level, and the next press goes to index 2.
	/// PreviewNext mirrors this at the last index.
	/// </summary>
	private void PreviewLast ()
	{
		if (generatingLevel)
		{
			BuildLevelForPreview (levels.levels.Count - 1);
			generatingLevel = false;
		}
		else
		{
			if (previewingLevelIndex == 0)
			{
				DeleteCurrentLevel();
				
				GenerateLevel (2, "Generated Level");
				
				generatingLevel = true;
			}
			else
			{
				BuildLevelForPreview (previewingLevelIndex - 1);
			}
		}
	}
	
	private void PreviewNext ()
	{
		if (generatingLevel)
		{
			BuildLevelForPreview (0);
			generatingLevel = false;
		}
		else
		{
			if (previewingLevelIndex == levels.levels.Count - 1)
			{
				DeleteCurrentLevel();
				
				GenerateLevel (2, "Generated Level");
				
				generatingLevel = true;
			}
			else
			{
				BuildLevelForPreview (previewingLevelIndex + 1);
			}
		}
	}
	
	public int GetPreviewingIndex ()
	{
		return previewingLevelIndex;
	}
	
	/// <summary>
	/// Destroys the old root only while previewing, since BuildLevel always makes a new one.
	/// Embellishments are removed only when their root is this level's root, because entireLevel
	/// has no parent. Every renderer gets previewMat and every object moves to layer 8. The index
	/// is recorded for PreviewLast and PreviewNext.
	/// </summary>
	private void BuildLevelForPreview (int levelIndex)
	{
		
		if (previewing)
		{
		Destroy(entireLevel);
		}
		BuildLevel(levelIndex);
		
		GameObject[] embellishments = GameObject.FindGameObjectsWithTag("Embellishment");
		for (int i = 0; i < embellishments.Length; i++)
		{
			GameObject g = embellishments[i];
			
			if (g.transform.root == entireLevel.transform)
			{
				Destroy (g);
			}
		}
		
		Renderer[] rends = entireLevel.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer r in rends)
		{
			r.material = previewMat;
		}
		
		Transform[] trans = entireLevel.GetComponentsInChildren<Transform>();
		
		foreach (Transform t in trans)
		{
			t.gameObject.layer = 8;	
		}
		
		previewingLevelIndex = levelIndex;
		previewing = true;
	}
	
	/// <summary>
	/// Same as the index overload, except previewingLevelIndex is left unchanged, so stepping
	/// afterwards continues from the last stored index shown.
	/// </summary>
	void  BuildLevelForPreview (LevelIO.Level previewThis)
	{

		if (previewing)
		{
		Destroy(entireLevel);
		}
		BuildLevel(previewThis);
		
		GameObject[] embellishments = GameObject.FindGameObjectsWithTag("Embellishment");
		for (int i = 0; i < embellishments.Length; i++)
		{
			GameObject g = embellishments[i];
			
			if (g.transform.root == entireLevel.transform)
			{
				Destroy (g);
			}
		}
		
		Renderer[] rends = entireLevel.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer r in rends)
		{
			r.material = previewMat;
		}
		
		Transform[] trans = entireLevel.GetComponentsInChildren<Transform>();
		
		foreach (Transform t in trans)
		{
			t.gameObject.layer = 8;	
		}
		
		previewing = true;
	}
	
	/// <summary>
	/// Collects markers in track order (start, then segments, then end) and finds the one nearest
	/// to location. Ties keep the earlier marker because the test is strict. The drone gets up to
	/// 10 markers from there: with 25 markers and the nearest at 20, droneCount is min(10, 5) = 5,
	/// giving markers 20 to 24.
	/// </summary>
	public void  MakePathingDrone (Vector3 location)
	{
		
		
		
		Transform closest = startDef.pathingMarkers[0].transform;
		float closestDist = Vector3.Distance (startDef.pathingMarkers[0].transform.position, location);
		int closestIndex = 0;
		
		List<GameObject> allMarkers = new List<GameObject>();
		
		
		foreach (GameObject o in startDef.pathingMarkers)
		{
			allMarkers.Add (o);
		}
		
		foreach (SegmentDefinition def in segmentDefs)
		{
			foreach (GameObject o in def.pathingMarkers)
			{
				allMarkers.Add (o);
			}
		}
		
		foreach (GameObject o in endDef.pathingMarkers)
		{
			allMarkers.Add (o);
		}
		
		
		for (int i = 0; i < allMarkers.Count; i++)
		{
			float dist = Vector3.Distance (allMarkers[i].transform.position, location);
			
			if (dist < closestDist)
			{
				closest = allMarkers[i].transform;
				closestDist = dist;
				closestIndex = i;
			}
		}
		
		GameObject[] allMarkersAsArray = allMarkers.ToArray ();
		
		
		
		int droneCount = Mathf.Min (10, allMarkersAsArray.Length - closestIndex);
		
		GameObject[] droneMarkers = new GameObject[droneCount];
		
		for (int i = 0; i < droneCount; i++)
		{
		
		droneMarkers[i] = allMarkersAsArray[i + closestIndex];

	}
		
		// The drone starts on its first marker and receives the marker array through SendMessage
		// "Initialise".
		GameObject drone = ((GameObject)Instantiate (pathingDrone, droneMarkers[0].transform.position, 
							Quaternion .identity));
		
		drone.SendMessage ("Initialise", droneMarkers);
		
		drone.transform.parent = pathingBeacons.transform;
	}
	
	/// <summary>
	/// Gives one drone every marker of the whole track, in start, segment, end order.
	/// </summary>
	public void MakePathingDrone ()
	{
		List<GameObject> allMarkers = new List<GameObject>();
		
		
		foreach (GameObject o in startDef.pathingMarkers)
		{
			allMarkers.Add (o);
		}
		
		foreach (SegmentDefinition def in segmentDefs)
		{
			foreach (GameObject o in def.pathingMarkers)
			{
				allMarkers.Add (o);
			}
		}
		
		foreach (GameObject o in endDef.pathingMarkers)
		{
			allMarkers.Add (o);
		}
		
		GameObject[] allMarkersAsArray = allMarkers.ToArray ();
		
		

		GameObject drone = ((GameObject)Instantiate (pathingDrone, Vector3.zero, 
							Quaternion .identity));
		
		drone.SendMessage ("Initialise", allMarkersAsArray);
		
		drone.transform.parent = pathingBeacons.transform;
	}

	
	
	/// <summary>
	/// Both drone keys need a built level, since they read startDef, segmentDefs and endDef.
	/// </summary>
	void  Update ()
	{
		if (Input.GetKeyDown(KeyCode.D) && editingLevel)
		{
			MakePathingDrone ();
		}
		
		if (Input.GetKeyDown(KeyCode.M) && !editingLevel)
		{
			Debug.Log ("Pathing");
			MakePathingDrone (Camera.main.transform.position);
		}
		
		if (editingLevel)
		{
			UpdateEditor();
		}
		
		if (previewing)
		{
			UpdatePreview ();
		}

	}
	
	/// <summary>
	/// Each frame the camera eases toward the segment: orthographic size toward length/1.5 (a
	/// length of 30 gives 20) and its parent toward the segment centre, at a rate of deltaTime*5.
	/// currentAngle is written into the level data every frame, so GUI angle changes reach the
	/// stored segment.
	/// </summary>
	void  UpdateEditor ()
	{
		
		float segLength = segmentDefs[editingSegment].GetLength();
				
		Camera.main.orthographicSize = Mathf.Lerp (Camera.main.orthographicSize, segLength/1.5f, Time.deltaTime * 5);
		
		Camera.main.transform.parent.position = Vector3.Lerp (Camera.main.transform.parent.position, segmentDefs[editingSegment].GetCentre(),
			Time.deltaTime * 5);

		
		currentLevel.segments[editingSegment].SetRotation ( currentAngle );
	
	}
	
	void  UpdatePreview ()
	{
	if (entireLevel == null)
	{
		return;
	}
	
	// The camera parent sits midway between the start and end pieces, and the camera sits dist/1.3
	// back along local x. Start and end 130 apart put it at -100. The parent then spins 60 degrees
	// per second about z, with a small per-frame x tilt of sin(time).
	float dist = Vector3.Distance (endDef.transform.position, startDef.transform.position);
		
	
	
	Vector3 mid = Vector3.Lerp (endDef.transform.position, startDef.transform.position, 0.5f);	
		
	Vector3 camPos = new Vector3 (- dist / 1.3f, 0, 0);
	
	previewCam.transform.localPosition = camPos;
	
	previewCam.transform.parent.position = mid;
		
	previewCam.transform.parent.Rotate (Mathf.Sin (Time.time), 0, 60 * Time.deltaTime);
			
	}
	
	/// <summary>
	/// currentAngle is loaded from the new segment before switching. Otherwise the next
	/// UpdateEditor would write the old segment's angle onto it.
	/// </summary>
	void  ChangeEditingSegment (int newSegment)
	{
		
		currentAngle = currentLevel.segments[newSegment].GetRotation();
		editingSegment = newSegment;
		
	
	}
	
	/// <summary>
	/// Wraps the type index. With 4 types, 3 up becomes 4 and then 0, and 0 down becomes -1 and
	/// then 3. The old object is replaced and linked to the same data, attached after the previous
	/// piece, and then only the following piece (the next segment or the end) is moved to the new
	/// end join point.
	/// </summary>
	void  ChangeSegmentType (bool up)
	{
		
		int nextType = currentLevel.segments[editingSegment].GetSegmentType();
		
		if (up)
		{
			nextType ++;
		}
		else
		{
			nextType --;
		}
		
		if (nextType < 0)
		{
			nextType = segmentTypes.Length - 1;
		}
		
		if (nextType == segmentTypes.Length)
		{
			nextType = 0;
		}


		Destroy (segmentDefs[editingSegment].gameObject);
		
		GameObject tempGo;
		tempGo = ((GameObject)Instantiate (segmentTypes [nextType], Vector3.zero, Quaternion.identity));
			
		tempGo.transform.parent = entireLevel.transform;
		
		segmentDefs[editingSegment] = tempGo.GetComponent<SegmentDefinition>();
		
		segmentDefs[editingSegment].Link(currentLevel.segments[editingSegment]);

		if (editingSegment == 0)
		{
			segmentDefs[editingSegment].SetPosition(startDef.endJoinPoint.transform);
		}
		else
		{
			segmentDefs[editingSegment].SetPosition(segmentDefs[editingSegment-1].endJoinPoint.transform);
		}
		
		if (editingSegment == segmentDefs.Length - 1)
		{
			endDef.SetPosition(segmentDefs[editingSegment].endJoinPoint.transform);
		}
		else
		{
			segmentDefs[editingSegment + 1].SetPosition(segmentDefs[editingSegment].endJoinPoint.transform);
		}
		
		
		// Existing drones are cleared because their markers may belong to the destroyed segment.
		Transform[] pathingDroneBeacons = pathingBeacons.GetComponentsInChildren<Transform>();
		
		
		foreach (Transform t in pathingDroneBeacons)
		{
			// GetComponentsInChildren includes the Beacons root itself; skipping it keeps the
			// container for later drones.
			if (t == pathingBeacons.transform) continue;
			
			Destroy (t.gameObject);
		}

		
		// The type reaches the level data only after the scene object is rebuilt.
		currentLevel.segments[editingSegment].SetType ( nextType );

	}
	
	void  OnGUI ()
	{
		if (editingLevel)
		{
			
		
		// Panel anchored 325 pixels above the bottom edge. The slider and the preset buttons only
		// set currentAngle, which UpdateEditor copies into the segment.
		Rect menu = new Rect (25, Screen.height - 325, 400, 300);
		
		GUI.BeginGroup(menu);
	
		
		currentAngle = GUI.HorizontalSlider(new Rect (20, 0, 200, 20), 
			currentAngle, 0.0f, 360.0f);
			
		if (GUI.Button(new Rect (0,15, 40, 20), "0"))
		{
			currentAngle = 0;
		}
		
		if (GUI.Button(new Rect (50,15, 40, 20), "90"))
		{
			currentAngle = 90;
		}
		
		if (GUI.Button(new Rect (100,15, 40, 20), "180"))
		{
			currentAngle = 180;
		}
		
		if (GUI.Button(new Rect (150,15, 40, 20), "270"))
		{
			currentAngle = 270;
		}
			
		// GUI.enabled greys out Prev on the first segment and Next on the last, and it is reset to
		// true after each button so the later buttons stay active.
		if (editingSegment == 0)
			GUI.enabled = false;
		
		if (GUI.Button(new Rect (0, 50, 40, 20), "Prev"))
		{
				ChangeEditingSegment(editingSegment - 1);
		}
		
		GUI.enabled = true;
		
		if (editingSegment == segmentDefs.Length - 1)
			GUI.enabled = false;
		
		if (GUI.Button(new Rect (100,50, 40, 20), "Next"))
		{
			ChangeEditingSegment(editingSegment + 1);
		}
		
		GUI.enabled = true;
		
		if (GUI.Button(new Rect (100,100, 80, 40), "Next Type"))
		{
			ChangeSegmentType(true);
		}
		
		if (GUI.Button(new Rect (0,100, 80, 40), "Prev Type"))
		{
			ChangeSegmentType (false);
		}
		
		if (GUI.Button(new Rect (200,60, 100, 30), "Save Levels"))
		{
			LevelIO.LevelLoader.SaveLevelSet( levels );
		}
		
		if (GUI.Button(new Rect (200, 100, 100, 60), "Return to Menu"))
		{
			Application.LoadLevel (2);
			editingLevel = false;
		}
		
		

		GUI.EndGroup();
		}
	}
	
	/// <summary>
	/// Places points at the centres of equal slices between spawnStart and spawnEnd. For 4
	/// locations, inc is 0.25 and the fractions are 0.125, 0.375, 0.625 and 0.875. With 0 locations
	/// the loop never runs and an empty array is returned.
	/// </summary>
	public Vector3[] GetStartLine (int locations)
	{
		Vector3[] locs = new Vector3[locations];
		
		float inc = 1f/locations;
		
		float pc = inc / 2f;
		
		for (int loop = 0; loop < locations; loop ++)
		{
			locs [loop] = Vector3.Lerp (startDef.spawnStart.transform.position, startDef.spawnEnd.transform.position,
				pc);
				
			pc += inc;
		}
		
		return locs;
		
	}
	
		/// <summary>
		/// Scene 2 supplies the camera tagged PreviewCam. Scene 1 is the editor scene entered from
		/// GoToEditorLevel, and it builds editThisLevel.
		/// </summary>
		void OnLevelWasLoaded(int levelIndex)
	{
		if (levelIndex == 2)
		{
		previewCam = GameObject.FindWithTag("PreviewCam").camera;
		}
		if (levelIndex == 1)
		{
			BuildLevelForEditing (editThisLevel);	
		}
	}
	
	/// <summary>
	/// Needs currentLevel set by a build or by SetLevelFromString.
	/// </summary>
	public void PlayLevelMusic ()
	{
		musicControl.ChangeTrack ( currentLevel.trackNumber );
	}
}
