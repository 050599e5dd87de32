/*
 * A light under an object, lit in the object's colour in the evening.
 */
using UnityEngine;

public class GroundLight : MonoBehaviour {
	public Light lightSource;
	
	public void EnableLight(Color c){
		lightSource.enabled = true;
		SetColor(c);
	}
	
	public void DisableLight(){
		lightSource.enabled = false;
	}
	
	public void SetColor(Color c){
		lightSource.color = c;
	}
}
