/*
 * Drives the map editor from the title menu: the level browser's layout and paging, turning,
 * swapping and saving the first segment, wrapping of segment types, and the pathing drones made by
 * the d and m keys. Segments are read from the children of the Segments object and sorted by
 * position, and a helper checks that the pieces join end to end. Each test begins with Play.Start,
 * which gives it a fresh working folder holding the shipped levels, so the saving test writes only
 * to that copy.
 */
using System.IO;
using System.Linq;
using LevelIO;
using UnityEngine;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// Sorting from the highest z down gives the order AssertChained relies on, where index 0 is
	/// the piece joined to the start.
	/// </summary>
	static SegmentDefinition[] Segments()
	{
		return GameObject.Find("Segments").GetComponentsInChildren<SegmentDefinition>().OrderByDescending(s => s.transform.position.z).ToArray();
	}

	/// <summary>
	/// Passes only with no gaps: the first segment sits on the start piece's end join point, each
	/// next segment on its predecessor's join point, and the end piece on the last segment's join
	/// point.
	/// </summary>
	static void AssertChained()
	{
		SegmentDefinition[] segs = Segments();
		Assert.Equal(Vector3.zero, segs[0].transform.position - GameObject.Find("Start(Clone)").GetComponent<StartDefinition>().endJoinPoint.transform.position);
		for (int i = 1; i < segs.Length; i++)
			Assert.Equal(segs[i - 1].endJoinPoint.transform.position, segs[i].transform.position);
		Assert.Equal(segs.Last().endJoinPoint.transform.position, GameObject.Find("End(Clone)").transform.position);
	}

	[Fact]
	public void LevelBrowserOutlinesThePreviewAndStepsThroughTheLevels()
	{
		Play.Start();
		Menu.Open("Map Editor");
		Rect box = Play.Find("Box", "");
		// The preview box's edges as left, top, right and bottom, rounded to whole pixels.
		Assert.Equal(new[] { 338f, 77f, 850f, 691f }, new[] { box.x, box.y, box.x + box.width, box.y + box.height }.Select(v => Mathf.Round(v)));
		foreach (string button in new[] { "Previous Level", "Edit Level", "Next Level" }) {
			Rect r = Play.Find("Button", button);
			// Each paging button must lie wholly above the box and inside its width, with up to 10
			// pixels of overhang allowed on the left.
			Assert.True(r.y + r.height <= box.y && r.x >= box.x - 10 && r.x + r.width <= box.x + box.width);
		}
		Assert.Equal("First Twist", Menu.Previewed.GetName());
		// Previewing must leave no Embellishment-tagged objects under the Segments root.
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Embellishment"), g => g.transform.root.name == "Segments");

		Play.Click("Button", "Next Level");
		Assert.Equal("Corkscrew", Menu.Previewed.GetName());
		Play.Click("Button", "Next Level");
		Assert.Equal("Generated Level", Menu.Previewed.GetName());
		Assert.Equal(2, Menu.Previewed.segments.Count);
		// Paging wraps both ways: Next after the third level shows the first again, and Previous
		// from the first shows the third.
		Play.Click("Button", "Next Level");
		Assert.Equal("First Twist", Menu.Previewed.GetName());
		Play.Click("Button", "Previous Level");
		Assert.Equal("Generated Level", Menu.Previewed.GetName());
		Play.Click("Button", "Previous Level");
		Assert.Equal("Corkscrew", Menu.Previewed.GetName());
		// Paging through the levels must not add a second MapEditor-tagged object.
		Assert.Single(GameObject.FindGameObjectsWithTag("MapEditor"));

		Play.Click("Button", "Back");
		Play.Seconds(0.5f);
		// Find fails the test if Join Game is not drawn once the menu has had half a second to
		// appear.
		Play.Find("Button", "Join Game");
	}

	[Fact]
	public void EditorTurnsSwapsAndSavesSegments()
	{
		Play.Start();
		Menu.Open("Map Editor");
		Play.Click("Button", "Edit Level");
		Play.Seconds(1);
		// Edit Level loads scene 1 with the Prev button drawn disabled.
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains(Play.Gui, l => l.StartsWith("Button \"Prev\"") && l.EndsWith("disabled"));
		Vector3 centre = Segments()[0].GetCentre();
		// After a second the camera rig's parent must be within one unit of the first segment's
		// centre.
		Assert.True(Vector3.Distance(Camera.main.transform.parent.position, centre) < 1, "the camera does not ease to the segment");

		Play.Click("Button", "90");
		// A range rather than exact equality, so rounding in the Euler angle does not fail the
		// test.
		Assert.InRange(Segments()[0].transform.rotation.eulerAngles.z, 90, 90.5f);

		Play.Click("Button", "Next Type");
		Assert.Equal(30, Segments()[0].GetLength(), 0.01);
		// Swapping to a 30-long segment changes where later pieces must sit, and AssertChained
		// checks they still join.
		AssertChained();

		Play.Click("Button", "Save Levels");
		// Loaded back through LevelLoader from this test's working folder, so it reads what Save
		// Levels just wrote.
		Level saved = LevelLoader.LoadLevelSet().GetLevel(0);
		Assert.Equal(64, saved.segments[0].startRotation);
		Assert.Equal(1, saved.segments[0].GetSegmentType());

		Play.Click("Button", "Return to Menu");
		// Return to Menu goes to scene 2.
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void SegmentTypeWrapsAtBothEnds()
	{
		Play.Start();
		Menu.Open("Map Editor");
		Play.Click("Button", "Edit Level");
		Play.Seconds(0.1f);
		// Prev Type from the starting type wraps round to the long segment, and Next Type from
		// there wraps to the short one.
		Play.Click("Button", "Prev Type");
		Assert.Equal("Long Segment(Clone)", Segments()[0].name);
		Play.Click("Button", "Next Type");
		Assert.Equal("Short Segment(Clone)", Segments()[0].name);
	}

	static GameObject[] DroneMarkers(GameObject drone)
	{
		// markersToTravel is private, so it is read by reflection; the cast throws if the field
		// does not hold a GameObject array.
		return (GameObject[])typeof(PathingDrone).GetField("markersToTravel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(drone.GetComponent<PathingDrone>());
	}

	[Fact]
	public void DKeyInTheEditorFliesADroneOverEveryMarker()
	{
		Play.Start();
		Menu.Open("Map Editor");
		Play.Click("Button", "Edit Level");
		Play.Seconds(0.1f);
		Play.Key("d");
		GameObject drone = GameObject.Find("Pathing Drone(Clone)");
		GameObject[] markers = DroneMarkers(drone);
		Assert.Equal(13, markers.Length);
		Play.Seconds(2);
		// After two seconds of flight the drone's forward vector must point mostly along negative
		// z.
		Assert.True(drone.transform.forward.z < -0.8f, "the drone does not face the way it flies");
		Vector3 last = drone.transform.position;
		// Steps at most 250 more frames; last keeps the position from the frame before the drone
		// reference compares equal to null.
		for (int i = 0; i < 250 && drone != null; i++) {
			last = drone.transform.position;
			Engine.Step();
		}
		Assert.True(drone == null, "the drone does not remove itself at the last marker");
		// Ending within 1.1 units of the final marker shows the drone flew the last leg before
		// removing itself.
		Assert.True(Vector3.Distance(last, markers.Last().transform.position) < 1.1f, "the drone does not fly the last leg");
	}

	static GameObject[] Drones()
	{
		// The test takes the last match as the drone made most recently.
		return GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "Pathing Drone(Clone)").ToArray();
	}

	[Fact]
	public void MKeyFliesADroneFromTheNearestMarkerOverAtMostTen()
	{
		Play.Start();
		Menu.Open("Map Editor");
		Play.Key("m");
		// The level's markers in child order, the sequence each drone's marker array is compared
		// with.
		GameObject[] level = GameObject.Find("Segments").GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Marker")).Select(t => t.gameObject).ToArray();
		GameObject nearest = level.OrderBy(m => Vector3.Distance(m.transform.position, Camera.main.transform.position)).First();
		// With the m key the drone starts at the marker nearest the camera.
		Assert.Same(nearest, DroneMarkers(Drones().Last())[0]);

		Menu.Editor.MakePathingDrone(level[1].transform.position);
		// From marker 1 the drone takes it and the nine after it, ten in all; from one unit above
		// marker 8 it takes marker 8 and every one after it, as no more than ten remain.
		Assert.Equal(level.Skip(1).Take(10), DroneMarkers(Drones().Last()));
		Menu.Editor.MakePathingDrone(level[8].transform.position + Vector3.up);
		Assert.Equal(level.Skip(8), DroneMarkers(Drones().Last()));
	}
}
