/*
 * A colour pickup (fire, red, yellow or blue) dug up from the ground. When the player walks onto
 * it the player gains its colour, its effect plays, and it leaves the world; the map is saved.
 */
using UnityEngine;

public class PickupObject : TileBoundObject {
	public PickupType pickupType;
	public PickupEffect pickupEffect;
	
	public override void OnInitialize(){ }
	
	public override bool CanInteract(TileBoundObject tbo){
		return false;
	}
	
	public override void OnReceiveInteractWith(TileBoundObject sourceObject, Vector2 movementDirection){
		if(!(sourceObject is PlayerObject)){
			return;
		}
		switch(pickupType){
			case PickupType.Fire:
				gameMap.hasFire = true;
				break;
			case PickupType.Red:
				gameMap.hasRed = true;
				break;
			case PickupType.Yellow:
				gameMap.hasYellow = true;
				break;
			case PickupType.Blue:
				gameMap.hasBlue = true;
				break;
		}
		if(pickupEffect != null){
			PickupEffect effect = Instantiate(pickupEffect) as PickupEffect;
			effect.transform.position = boundTransform.position;
			effect.Initialize(this, sourceObject);
		}
		StorageMap.RemoveSaveFor(this);
		GetParentTile().RemoveObjectFromWorld();
		StorageMap.SaveEntryFor(gameMap);
	}
	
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
