/*
 * An object that walks the map (the player, critters, tiny things). Others cannot move onto it.
 * It stands where its tile puts it, turned to the tile's normal.
 */
using UnityEngine;
using DopplerInteractive.TidyTileMapper.Utilities.Pathing;

public abstract class PathingEntity : TileBoundObject, IPathingEntity {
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
