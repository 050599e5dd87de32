/*
 * A plant that springs up as scenery on strongly coloured or black ground and grows to full size
 * over the map's timeforPlantToGrow.
 */
using UnityEngine;

public class Plant : SceneryObject {
	float age;
	
	public override void OnAddToWorld(){
		age = 0f;
		boundTransform.localScale = Vector3.zero;
	}
	
	public override void OnUpdateObject(float deltaTime){
		if(age >= gameMap.timeforPlantToGrow){
			return;
		}
		age += deltaTime;
		boundTransform.localScale = Vector3.one * Mathf.Clamp01(age / gameMap.timeforPlantToGrow);
	}
}
