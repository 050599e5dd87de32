/*
 * One cell of the world: its ground colour, the object standing on it (kept as that object's
 * dictionary id, boundObjectIndex, so it can be saved and spawned again), a buried object (-1 for
 * none) and whether critters may spawn there.
 */
using UnityEngine;

public class WorldNode {
	public int x;
	public int y;
	public Color color;
	public int boundObjectIndex = -1;
	public int buriedObject = -1;
	public bool canSpawnCritter;
	
	public WorldNode(int x, int y, Color color){
		this.x = x;
		this.y = y;
		this.color = color;
	}
	
	public TileBoundObject boundObject {
		set {
			boundObjectIndex = (value == null) ? -1 : value.objectID;
		}
	}
	
	public bool HasBuriedObject(){
		return buriedObject != -1;
	}
	
	public void RemoveBuriedObject(){
		buriedObject = -1;
	}
	
	public bool HasSpawnableObject(){
		return boundObjectIndex != -1;
	}
}
