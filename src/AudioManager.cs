/*
 * The game's sounds: named sources, the AudioSources on the objects under it, by object name.
 * Sound effects play once audio is enabled; FadeOutAll fades every source to silence. (The engine
 * stand-in plays no sound: its sources record what plays.)
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	public float fadeTime = 1f;
	
	protected Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
	bool audioEnabled;
	
	static AudioManager instance;
	
	public static AudioManager GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	public void Initialize(){
		sources.Clear();
		foreach(AudioSource source in GetComponentsInChildren<AudioSource>()){
			sources[source.name] = source;
		}
	}
	
	public void EnableAudio(){
		audioEnabled = true;
	}
	
	public void FadeOutAll(){
		StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut(){
		for(float volume = 1f; volume > 0f; volume -= Time.deltaTime / fadeTime){
			foreach(AudioSource source in sources.Values){
				source.volume = Mathf.Min(source.volume, volume);
			}
			yield return null;
		}
		foreach(AudioSource source in sources.Values){
			source.volume = 0f;
			source.Stop();
		}
	}
	
	public void PlaySoundEffect(string key){
		AudioSource source;
		if(audioEnabled && sources.TryGetValue(key, out source)){
			source.Play();
		}
	}
	
	public void PlaySoundEffect(string key, bool positional, Vector3 position){
		AudioSource source;
		if(positional && sources.TryGetValue(key, out source)){
			source.transform.position = position;
		}
		PlaySoundEffect(key);
	}
}
