/*
 * Scenery. Trees, rocks and the like stand on their tile, block the way and take colour from the
 * ground painted around them; plants and markers are placed among a tile's scenery.
 */
using UnityEngine;

public class SceneryObject : TileBoundObject {
	public override void OnInitialize(){ }
	
	public override bool CanInteract(TileBoundObject tbo){
		return false;
	}
	
	public override void OnReceiveInteractWith(TileBoundObject sourceObject, Vector2 movementDirection){ }
	
	public override void OnPerformInteractionWith(TileBoundObject targetObject, Vector2 movementDirection){ }
	
	public override void OnSetPosition(Vector3 position, Vector3 normal){
		boundTransform.position = position;
		SetUpNormal(normal);
	}
	
	public override void OnAddToWorld(){ }
	
	// Takes the replaced object's place on its tile.
	public override void ReplacedObject(TileBoundObject tbo){
		gameMap.SetBoundObjectAt(tbo.game_x, tbo.game_y, this);
	}
	
	public override void OnReplaceWith(TileBoundObject tbo){ }
	
	public override void OnBindToTile(GameTile tile){ }
	
	public override void OnUnboundFromTile(GameTile tile){ }
	
	public override void OnRemoveFromWorld(){ }
	
	public override void OnUpdateObject(float deltaTime){ }
	
	public override void OnFromSaveString(string saveString){ }
	
	public override string OnToSaveString(){
		return string.Empty;
	}
}
