/*
 * Stand-in for the game's analytics helper: analytics is an outside service that is not rebuilt
 * here; the game only drops its cached instance on restart.
 */
using UnityEngine;

public class GoogleAnalyticsHelper : MonoBehaviour {
	static GoogleAnalyticsHelper instance;
	
	public static void ClearInstance(){
		instance = null;
	}
}
