/*
 * The player's lyre: it records the colour notes played in a row and plays each note's sound
 * (noteSounds[note]). A sequence is in progress until no note has come for sequenceTimeout seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequentialInput : MonoBehaviour {
	public static SequentialInput instance;
	
	public string[] noteSounds;
	public float sequenceTimeout = 1f;
	
	List<int> notes = new List<int>();
	float timeSinceNote;
	
	void Awake(){
		instance = this;
	}
	
	void Update(){
		timeSinceNote += Time.deltaTime;
		if(timeSinceNote >= sequenceTimeout){
			notes.Clear();
		}
	}
	
	public void AddInput(int input){
		notes.Add(input);
		timeSinceNote = 0f;
		AudioManager.GetInstance().PlaySoundEffect(noteSounds[input]);
	}
	
	public bool IsInProgress(){
		return notes.Count > 0;
	}
}
