/*
 * Finds the scene's tiny things and updates them each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class TinyThingManager {
	static TinyThingManager instance;
	
	List<TinyThing> tinyThings = new List<TinyThing>();
	
	public static TinyThingManager GetInstance(){
		if(instance == null){
			instance = new TinyThingManager();
		}
		return instance;
	}
	
	/// <summary>
	/// Takes every TinyThing in the scene at this call; ones made later are not updated until it
	/// runs again.
	/// </summary>
	public void FindAllTinyThings(){
		tinyThings = new List<TinyThing>(Object.FindObjectsOfType(typeof(TinyThing)) as TinyThing[]);
	}
	
	public void UpdateTinyThings(float deltaTime){
		// Destroyed objects compare equal to null in Unity, so they are dropped first.
		tinyThings.RemoveAll(t => t == null);
		foreach(TinyThing tinyThing in tinyThings){
			tinyThing.UpdateObject(deltaTime);
		}
	}
}
