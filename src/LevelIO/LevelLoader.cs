/*
 * Saves and loads racing levels as XML. SaveLevelSet writes the index of level file names to one
 * file and then writes each modified Level to its own file. LoadLevelSet reads that index back and
 * fills the level list by reading each named file in order. LevelToString and LevelFromString
 * carry a single Level as Base64-encoded XML text. The XmlSerializer works from public fields and
 * parameterless constructors, not from the ISerializable members.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Runtime.Serialization;

namespace LevelIO
{
	public static class LevelLoader
	{
		/// <summary>
		/// A relative path, so it is resolved against the process's working directory.
		/// </summary>
		public static string filename = "levels.xml";
		
		
		/// <summary>
		/// The index is written first. Level files use GetName() plus ".lvl", the same name
		/// AddLevel records, so LoadLevelSet can find them again.
		/// </summary>
		public static void SaveLevelSet(LevelSet levels) {
			XmlSerializer serializer = new XmlSerializer(typeof(LevelSet));
			var stream = new StreamWriter(filename);
			serializer.Serialize(stream, levels);
			stream.Close();
				
			foreach(Level level in levels.levels) {
				// Only levels flagged as modified are written. A new Level or one given ForceSave
				// has the flag; a loaded one does not.
				if(!level.IsModified())
					continue;
				
				var levelStream = new StreamWriter(level.GetName()+".lvl");
				XmlSerializer levelSerializer = new XmlSerializer(typeof(Level));
				
				levelSerializer.Serialize(levelStream, level);
				
				levelStream.Close();
			}
		}
		
		/// <summary>
		/// FileMode.Open throws if the index or any listed level file is missing. Levels come back
		/// in the order their names appear in levelFileNames.
		/// </summary>
		public static LevelSet LoadLevelSet() {
			LevelSet loadedLevels;
			
			var levelSetXML = new XmlSerializer(typeof(LevelSet));
			using (var levelSet = new FileStream(filename, FileMode.Open)) {
				loadedLevels = levelSetXML.Deserialize(levelSet) as LevelSet;
			}
			
			List<string> fileNames = loadedLevels.levelFileNames;
			List<Level> levels = new List<Level>();
			foreach(string levelFile in fileNames) {
				Level loadedLevel;
			
				using (var levelStream = new FileStream(levelFile, FileMode.Open)) {
					XmlSerializer levelSerializer = new XmlSerializer(typeof(Level));
					loadedLevel = levelSerializer.Deserialize(levelStream) as Level;
				}
				
				levels.Add(loadedLevel);
			}
			
			loadedLevels.levels = levels;
			
			return loadedLevels;
		}
		
		/// <summary>
		/// Expects Base64 text of serialized XML, as produced by LevelToString. Text that is not
		/// valid Base64 throws FormatException.
		/// </summary>
		public static Level LevelFromString(string XMLLevel) {
			Level loadedLevel;
			
			var levelStream = new MemoryStream(Convert.FromBase64String(XMLLevel));

			XmlSerializer levelSerializer = new XmlSerializer(typeof(Level));
			XmlReaderSettings settings = new XmlReaderSettings();
			// With no resolver, the reader does not fetch external resources while parsing.
			settings.XmlResolver = null;
			XmlReader reader = XmlReader.Create(levelStream, settings);
			loadedLevel = (Level)levelSerializer.Deserialize(reader);
			
			reader.Close();
			levelStream.Close();
			
			return loadedLevel;
		}
		
		public static string LevelToString(Level currentLevel) {
			var levelStream = new MemoryStream();
			
			XmlSerializer levelSerializer = new XmlSerializer(typeof(Level));
			
			levelSerializer.Serialize(levelStream, currentLevel);
			
			return Convert.ToBase64String(levelStream.ToArray());
		}
	}
	
	[Serializable]
	public class LevelSet : ISerializable
	{
		/// <summary>
		/// Ignored by XmlSerializer, so only the file names reach levels.xml and LoadLevelSet
		/// rebuilds this list.
		/// </summary>
		[XmlIgnore] public List<Level> levels = new List<Level>();
		public List<string> levelFileNames = new List<string>();


		public LevelSet() {
		}
		
		/// <summary>
		/// Keeps levels and levelFileNames in step, since saving and loading rely on the names
		/// matching.
		/// </summary>
		public void AddLevel(Level newLevel) {
			levels.Add(newLevel);
			levelFileNames.Add(newLevel.GetName()+".lvl");
		}
		
		public void RemoveLevel(Level levelToRemove) {
			levels.Remove(levelToRemove);
			levelFileNames.Remove(levelToRemove.GetName()+".lvl");
		}
		
		public Level GetLevel(int index) {
			return levels[index];
		}
		
		/// <summary>
		/// Used only by formatters that honour ISerializable. It stores file names alone.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
			info.AddValue("levels", levelFileNames);
		}
	}
	
	[Serializable]
	public class Level : ISerializable
	{
		public int levelVersion;
		public string levelName;
		public int startPiece;
		public int endPiece;
		public List<LevelSegment> segments = new List<LevelSegment>();
		public int trackNumber;
		/// <summary>
		/// Private, so XmlSerializer skips it and deserialized levels start unmodified.
		/// </summary>
		bool modified;
		
		public Level(SerializationInfo info, StreamingContext ctxt)
		{
			// Reading through this constructor gives a version one higher than the stored value.
			levelVersion = (int)info.GetValue("Version", typeof(int))+1;
			levelName = (string)info.GetValue("Name", typeof(string));
			startPiece = (int)info.GetValue("StartPiece", typeof(int));
			endPiece = (int)info.GetValue("EndPiece", typeof(int));
			trackNumber = (int)info.GetValue("TrackNumber", typeof(int));
			segments = (List<LevelSegment>)info.GetValue("Segments", typeof(List<LevelSegment>));
		}

		public Level()
		{
		}
		
		public Level(string newName) {
			trackNumber = 2;
			
			levelVersion = 0;
			levelName = newName;
			startPiece = 0;
			endPiece = 0;
			modified = true;
		}
		
		public void ForceSave() {
			modified = true;
		}
		
		public int GetVersion() {
			return levelVersion;
		}
		
		public string GetName() {
			return levelName;
		}
		
		public int GetStart() {
			return startPiece;
		}
		
		public int GetEnd() {
			return endPiece;
		}
		
		public List<LevelSegment> GetSegments() {
			return segments;
		}
		
		public bool IsModified() {
			return modified;
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Version", levelVersion);
			info.AddValue("Name", levelName);
			info.AddValue("StartPiece", startPiece);
			info.AddValue("EndPiece", endPiece);
			info.AddValue("Segments", segments);
			info.AddValue("TrackNumber", trackNumber);
		}
	}
	
	[Serializable]
	public class LevelSegment : ISerializable
	{
		public int startRotation;
		public int segmentType;
		
		public LevelSegment(int type, float rotation) {
			SetRotation(rotation);
			segmentType = type;
		}

		public LevelSegment()
		{
		}
		
		public LevelSegment(SerializationInfo info, StreamingContext ctxt)
		{
			startRotation = (int)info.GetValue("rotation", typeof(int));
			segmentType = (int)info.GetValue("type", typeof(int));
		}
		
		public int GetSegmentType() { return segmentType; }
		
		/// <summary>
		/// Packs the angle into 0–255. For example, 90° gives 90/360*255 = 63.75, which rounds to
		/// 64. Values outside 0–360 are clamped first.
		/// </summary>
		public void SetRotation(float rotation) {
			rotation = Mathf.Clamp(rotation, 0f, 360f);
			rotation /= 360f;
			rotation *= 255f;
			
			int angleByte = Mathf.RoundToInt(rotation);
			
			startRotation = angleByte;
		}
		
		public void SetType(int newType) {
			segmentType = newType;
		}
		
		/// <summary>
		/// The reverse of SetRotation, so values come back only to about 1.4° steps: 64 gives
		/// 64/255*360 ≈ 90.35°.
		/// </summary>
		public float GetRotation() {
			float rotation = startRotation;
			
			rotation /= 255f;
			rotation *= 360f;

			return rotation;
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			//type, rotation
			info.AddValue("rotation", startRotation);
			info.AddValue("type", segmentType);
		}
	}
}
