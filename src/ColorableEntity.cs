/*
 * Colours an object's parts: colour i goes to the material of renderer i.
 */
using UnityEngine;

public class ColorableEntity : MonoBehaviour {
	public Renderer[] colorableComponents;
	public bool colorByDefault;
	public Color[] defaultColors;
	public bool hasBeenColored;
	
	public void SetColor(Color[] colors){
		if(colors == null){
			return;
		}
		for(int i = 0; i < colorableComponents.Length && i < colors.Length; i++){
			colorableComponents[i].material.color = colors[i];
		}
		hasBeenColored = true;
	}
}
