/*
 * A plant that springs up as scenery on strongly coloured or black ground and grows to full
 * size over the map's timeforPlantToGrow.
 */
using UnityEngine;

public class Plant : TileBoundObject {
	float age;
	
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
	
	public override void OnAddToWorld(){
		age = 0f;
		boundTransform.localScale = Vector3.zero;
	}
	
	public override void ReplacedObject(TileBoundObject tbo){ }
	
	public override void OnReplaceWith(TileBoundObject tbo){ }
	
	public override void OnBindToTile(GameTile tile){ }
	
	public override void OnUnboundFromTile(GameTile tile){ }
	
	public override void OnRemoveFromWorld(){ }
	
	public override void OnUpdateObject(float deltaTime){
		if(age >= gameMap.timeforPlantToGrow){
			return;
		}
		age += deltaTime;
		boundTransform.localScale = Vector3.one * Mathf.Clamp01(age / gameMap.timeforPlantToGrow);
	}
	
	public override void OnFromSaveString(string saveString){ }
	
	public override string OnToSaveString(){
		return string.Empty;
	}
}
