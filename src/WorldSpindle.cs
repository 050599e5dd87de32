/*
 * Bends the flat map onto a cylinder of the given radius whose axis runs along x below the map's
 * centre, so the ground curves away towards the top and bottom of the view, and gives the
 * surface normal there.
 */
using UnityEngine;

public class WorldSpindle : MonoBehaviour {
	public float radius = 40f;
	
	Vector3 centre;
	
	static WorldSpindle instance;
	
	public static WorldSpindle GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(WorldSpindle)) as WorldSpindle;
		}
		return instance;
	}
	
	public void Initialize(){
		centre = GameMap.GetInstance().GetCentrePosition();
	}
	
	public Vector3 GetAdjustedPosition(Vector3 position, out Vector3 normal){
		float angle = (position.z - centre.z) / radius;
		normal = new Vector3(0f, Mathf.Cos(angle), Mathf.Sin(angle));
		Vector3 axis = new Vector3(position.x, centre.y - radius, centre.z);
		return axis + normal * (radius + position.y - centre.y);
	}
}
