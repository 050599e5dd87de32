/*
 * One cell of the visible map. It holds at most one bound object (the object standing on it), a
 * linked object (another cell of a multi-tile object) and any number of scenery objects, and
 * carries them along while the map scrolls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameTile {
	public int x;
	public int y;
	
	public Vector3 position;
	public Vector3 normal;
	public Vector3 fixedPosition;
	public Vector3 fixedNormal;
	public Vector3 transitoryPosition;
	public Vector3 transitoryNormal;
	
	public Color worldColor;
	public bool reserved;
	
	TileBoundObject boundObject;
	TileBoundObject linkedObject;
	List<TileBoundObject> scenery = new List<TileBoundObject>();
	
	public GameTile(Vector3 position, int x, int y){
		this.position = fixedPosition = transitoryPosition = position;
		normal = fixedNormal = transitoryNormal = Vector3.up;
		this.x = x;
		this.y = y;
	}
	
	public TileBoundObject GetScenery(Type type){
		return scenery.Find(s => type.IsInstanceOfType(s));
	}
	
	public bool HasScenery(Type type){
		return GetScenery(type) != null;
	}
	
	public List<TileBoundObject> GetAllScenery(){
		return scenery;
	}
	
	public void AddScenery(TileBoundObject tbo){
		scenery.Add(tbo);
		tbo.BindToTile(this, false);
		tbo.SetPosition(position, normal);
	}
	
	public void AddScenery(List<TileBoundObject> sceneries){
		foreach(TileBoundObject tbo in sceneries){
			AddScenery(tbo);
		}
	}
	
	public void UnbindScenery(){
		foreach(TileBoundObject tbo in scenery){
			tbo.UnbindFromTile(this);
		}
	}
	
	public void ClearScenery(bool destroy){
		if(destroy){
			foreach(TileBoundObject tbo in scenery.ToArray()){
				tbo.RemoveFromWorld();
			}
		}
		scenery.Clear();
	}
	
	public bool HasBoundObject(){
		return boundObject != null;
	}
	
	public TileBoundObject GetBoundObject(){
		return boundObject;
	}
	
	public TileBoundObject GetActiveObject(){
		return boundObject != null ? boundObject : linkedObject;
	}
	
	public bool BindObject(TileBoundObject tbo, bool save){
		if(tbo == null){
			return false;
		}
		if(boundObject != tbo){
			UnbindObject();
		}
		boundObject = tbo;
		tbo.BindToTile(this, save);
		tbo.SetPosition(position, normal);
		return true;
	}
	
	public void UnbindObject(){
		if(boundObject == null){
			return;
		}
		TileBoundObject tbo = boundObject;
		boundObject = null;
		tbo.UnbindFromTile(this);
	}
	
	// The object leaves over the map's border: it sinks out of the world.
	public void ClearBorderObject(){
		TileBoundObject tbo = boundObject;
		UnbindObject();
		tbo.DestroyAtBorder();
	}
	
	public void LinkToObject(TileBoundObject tbo){
		linkedObject = tbo;
	}
	
	public void UnlinkObject(){
		linkedObject = null;
	}
	
	public bool HasLinkedObject(){
		return linkedObject != null;
	}
	
	public bool IsOccupied(){
		return HasBoundObject() || HasLinkedObject() || reserved;
	}
	
	public bool IsReserved(){
		return reserved;
	}
	
	public void SetObjectPosition(Vector3 position, Vector3 normal){
		if(boundObject != null){
			boundObject.SetPosition(position, normal);
		}
	}
	
	// Removes the bound object from the world for good: its world node forgets it and is saved.
	public void RemoveObjectFromWorld(){
		TileBoundObject tbo = boundObject;
		if(tbo == null){
			return;
		}
		GameMap map = GameMap.GetInstance();
		map.SetBoundObjectAt(x, y, null);
		map.SaveNode(this);
		tbo.RemoveFromWorld();
	}
	
	public void UpdateTile(float deltaTime){
		if(boundObject != null){
			boundObject.UpdateObject(deltaTime);
		}
		for(int i = 0; i < scenery.Count; i++){
			scenery[i].UpdateObject(deltaTime);
		}
	}
	
	// The map starts to scroll: the transit starts from where the tile stands now, which is where it
	// rests (the world spindle may have moved it there since it was made).
	public void BeginTransit(int x, int y){
		fixedPosition = transitoryPosition = position;
		fixedNormal = transitoryNormal = normal;
	}
	
	public void UpdateTransit(){
		SetObjectPosition(position, normal);
		foreach(TileBoundObject tbo in scenery){
			tbo.SetPosition(position, normal);
		}
	}
	
	public void EndTransit(){
		position = fixedPosition;
		normal = fixedNormal;
		UpdateTransit();
	}
}
