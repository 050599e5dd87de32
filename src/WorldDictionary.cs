/*
 * The catalogue of the world's objects: each entry has an id, a kind and a template object. Live
 * objects are copies of the templates, taken from the asset pool and handed back to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DopplerInteractive.TidyTileMapper.Utilities;

public class WorldDictionary : MonoBehaviour {
	
	public enum EntryType {Player, Critter, Scenery, Plant, Pickup, Flood}
	
	[Serializable]
	public class DictionaryEntry {
		public int id;
		public EntryType type;
		public TileBoundObject tileObject;
	}
	
	public DictionaryEntry[] entries;
	
	Dictionary<int, DictionaryEntry> index = new Dictionary<int, DictionaryEntry>();
	
	static WorldDictionary instance;
	
	public static WorldDictionary GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(WorldDictionary)) as WorldDictionary;
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	public void Initialize(){
		index.Clear();
		foreach(DictionaryEntry entry in entries){
			entry.tileObject.objectID = entry.id;
			index[entry.id] = entry;
		}
	}
	
	public DictionaryEntry GetEntryFor(int id){
		DictionaryEntry entry;
		index.TryGetValue(id, out entry);
		return entry;
	}
	
	public TileBoundObject GetObjectForID(int id){
		DictionaryEntry entry = GetEntryFor(id);
		if(entry == null){
			return null;
		}
		TileBoundObject tbo = AssetPool.Instantiate(entry.tileObject.gameObject).GetComponent<TileBoundObject>();
		tbo.objectID = id;
		return tbo;
	}
	
	// No second copy is made where the tile at (g_x, g_y) already holds a live copy of the entry.
	public TileBoundObject GetObjectForID(int id, int g_x, int g_y){
		DictionaryEntry entry = GetEntryFor(id);
		GameTile tile = GameMap.GetInstance().GetTileAt(g_x, g_y);
		if(entry == null || (tile != null && tile.HasBoundObject() && tile.GetBoundObject().objectID == id && tile.GetBoundObject() != entry.tileObject)){
			return null;
		}
		return GetObjectForID(id);
	}
	
	// Returns a template of that type; value (0 to 1) picks among several.
	public TileBoundObject GetSpawnForType(EntryType type, float value){
		DictionaryEntry[] found = Array.FindAll(entries, e => e.type == type);
		if(found.Length == 0){
			return null;
		}
		return found[Mathf.Min((int)(value * found.Length), found.Length - 1)].tileObject;
	}
	
	public void DestroyObject(TileBoundObject tbo){
		tbo.CleanObject();
		AssetPool.Destroy(tbo.gameObject);
	}
}
