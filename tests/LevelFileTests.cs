/*
 * Checks that a level set survives saving to disk and loading back, and that one level survives
 * its network string, comparing name, track number and each segment's type and start rotation.
 */
using System.IO;
using LevelIO;
using Xunit;

public class LevelFileTests
{
	static Level Sample()
	{
		Level level = new Level("Test Run");
		level.trackNumber = 1;
		level.segments.Add(new LevelSegment(2, 90));
		level.segments.Add(new LevelSegment(0, 0));
		return level;
	}

	static void AssertSame(Level expected, Level actual)
	{
		Assert.Equal(expected.GetName(), actual.GetName());
		Assert.Equal(expected.trackNumber, actual.trackNumber);
		Assert.Equal(expected.segments.Count, actual.segments.Count);
		for (int i = 0; i < expected.segments.Count; i++) {
			Assert.Equal(expected.segments[i].GetSegmentType(), actual.segments[i].GetSegmentType());
			Assert.Equal(expected.segments[i].startRotation, actual.segments[i].startRotation);
		}
	}

	[Fact]
	public void LevelSetIsSavedAndLoadedBack()
	{
		Play.Folder();
		LevelSet set = new LevelSet();
		set.AddLevel(Sample());
		LevelLoader.SaveLevelSet(set);
		// Each level is also written to its own file named after the level.
		Assert.True(File.Exists("Test Run.lvl"));

		LevelSet loaded = LevelLoader.LoadLevelSet();
		// Opening the level list with FileShare.None throws if loading left a handle open on it.
		new FileStream(LevelLoader.filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
		Assert.Single(loaded.levels);
		AssertSame(Sample(), loaded.GetLevel(0));
	}

	[Fact]
	public void LevelGoesThroughItsNetworkString()
	{
		// Needs no working folder, as the round trip stays in memory.
		AssertSame(Sample(), LevelLoader.LevelFromString(LevelLoader.LevelToString(Sample())));
	}
}
