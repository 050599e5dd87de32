/*
 * The interface's map texture hub; the game only drops its cached instance on restart.
 */
using UnityEngine;

public class MapTextureHub : MonoBehaviour {
	static MapTextureHub instance;
	
	public static void ClearInstance(){
		instance = null;
	}
}
