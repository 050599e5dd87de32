/*
 * The game's save store: the text of each saveable thing (ToSaveString, only while IsSaveable)
 * under its key, kept in PreviewLabs.PlayerPrefs so that a restart's DeleteAll wipes it. Entries
 * read are cached until ClearInstance.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StorageMap {
	
	public class Vector2Comparer : IEqualityComparer<Vector2> {
		public bool Equals(Vector2 a, Vector2 b){
			return a.x == b.x && a.y == b.y;
		}
		
		public int GetHashCode(Vector2 v){
			return v.x.GetHashCode() * 31 + v.y.GetHashCode();
		}
	}
	
	static Dictionary<string, string> entries = new Dictionary<string, string>();
	
	public static void ClearInstance(){
		entries.Clear();
	}
	
	public static bool HasEntryFor(ISaveable saveable){
		return saveable.IsSaveable() && GetEntryFor(saveable) != null;
	}
	
	public static string GetEntryFor(ISaveable saveable){
		string key = saveable.GetKey();
		string entry;
		if(!entries.TryGetValue(key, out entry)){
			entry = PreviewLabs.PlayerPrefs.GetString(key);
			entries[key] = entry;
		}
		return entry;
	}
	
	public static void SaveEntryFor(ISaveable saveable){
		if(!saveable.IsSaveable()){
			return;
		}
		string key = saveable.GetKey();
		entries[key] = saveable.ToSaveString();
		PreviewLabs.PlayerPrefs.SetString(key, entries[key]);
	}
	
	public static void RemoveSaveFor(ISaveable saveable){
		string key = saveable.GetKey();
		entries[key] = null;
		PreviewLabs.PlayerPrefs.DeleteKey(key);
	}
}
