/*
 * The game's audio manager. Besides the sound effects it keeps one ambience playing, chosen by
 * whether the ground under the player is coloured and by the time of day: the source named e.g.
 * "Grey_Day" or "Color_Evening".
 */
using UnityEngine;

public class CaS_AudioManager : AudioManager {
	public string currentAmbience;
	
	public void ProcessGroundColor(Color groundColor){
		ProcessGroundColor(groundColor, TimeSystem.GetInstance().GetTimeOfDay());
	}
	
	public void ProcessGroundColor(Color groundColor, TimeOfDay timeOfDay){
		string ambience = (ColorUtilities.IsGreyscale(groundColor) ? "Grey_" : "Color_") + timeOfDay;
		if(ambience == currentAmbience){
			return;
		}
		AudioSource source;
		if(currentAmbience != null && sources.TryGetValue(currentAmbience, out source)){
			source.Stop();
		}
		currentAmbience = ambience;
		if(sources.TryGetValue(ambience, out source)){
			source.Play();
		}
	}
}
