/*
 * Dialogue lines by key. Objects build their names from them: a line is picked once and its index
 * kept, so the same name comes back from a save.
 */
using UnityEngine;
using System;

public class DialogueManager : MonoBehaviour {
	
	[Serializable]
	public class DialogueLine {
		public string key;
		public string dialogueEntry;
	}
	
	public DialogueLine[] lines;
	
	static DialogueManager instance;
	
	public static DialogueManager GetInstance(){
		if(instance == null){
			instance = FindObjectOfType(typeof(DialogueManager)) as DialogueManager;
		}
		return instance;
	}
	
	public static void ClearInstance(){
		instance = null;
	}
	
	DialogueLine[] LinesFor(string key){
		return Array.FindAll(lines, l => l.key == key);
	}
	
	public DialogueLine GetDialogue(IDialogueRecipient recipient){
		DialogueLine[] found = LinesFor(recipient.GetRecipientName());
		return found[UnityEngine.Random.Range(0, found.Length)];
	}
	
	public string GetDialogueEntry(string key, out int id){
		id = UnityEngine.Random.Range(0, LinesFor(key).Length);
		return GetDialogueEntry(key, id);
	}
	
	public string GetDialogueEntry(string key, int id){
		return LinesFor(key)[id].dialogueEntry;
	}
}
