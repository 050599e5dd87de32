/*
 * The unwrapped form of an object, shown while it unwraps, opens or closes, with its own
 * colourable parts. Each action plays its animation when it has one, then calls back.
 */
using UnityEngine;
using System.Collections;

public class UnwrappableObject : MonoBehaviour {
	public ColorableEntity colorableEntity;
	public string anim_Unwrap;
	public string anim_Open;
	public string anim_Close;
	
	public void UnwrapObject(OnEventCompleted onCompleted){
		StartCoroutine(PlayAndCallBack(anim_Unwrap, onCompleted));
	}
	
	public void OpenObject(OnEventCompleted onCompleted){
		StartCoroutine(PlayAndCallBack(anim_Open, onCompleted));
	}
	
	public void CloseObject(OnEventCompleted onCompleted){
		StartCoroutine(PlayAndCallBack(anim_Close, onCompleted));
	}
	
	IEnumerator PlayAndCallBack(string clip, OnEventCompleted onCompleted){
		if(animation != null && !string.IsNullOrEmpty(clip)){
			animation.Play(clip);
			while(animation.IsPlaying(clip)){
				yield return null;
			}
		}
		onCompleted();
	}
}
