/*
 * A timed cinematic. It locks the controller's input while it runs; when its duration has passed,
 * or it is ended early, it unlocks input, lowers the cinematic bars and calls every completion
 * delegate.
 */
using UnityEngine;

public class Cinematic : MonoBehaviour {
	public float duration = 3f;
	
	GameController controller;
	CaS_UILayout uiLayout;
	OnEventCompleted onCompleted;
	float elapsed;
	bool running;
	
	public void BeginCinematic(TileBoundObject host, GameController controller, CaS_UILayout uiLayout, OnEventCompleted onCompleted){
		this.controller = controller;
		this.uiLayout = uiLayout;
		this.onCompleted = onCompleted;
		elapsed = 0f;
		running = true;
		controller.LockInput();
	}
	
	public void AddCompletionDelegate(OnEventCompleted onCompleted){
		this.onCompleted += onCompleted;
	}
	
	public void UpdateCinematic(float deltaTime){
		if(!running){
			return;
		}
		elapsed += deltaTime;
		if(elapsed >= duration){
			EndCinematic();
		}
	}
	
	public void EndCinematic(){
		if(!running){
			return;
		}
		running = false;
		controller.UnlockInput();
		uiLayout.EndCinematic();
		OnEventCompleted completed = onCompleted;
		onCompleted = null;
		if(completed != null){
			completed();
		}
	}
}
