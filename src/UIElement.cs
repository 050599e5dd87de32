/*
 * A hub of the game's interface. It shows and hides with a short transition (or at once), may take
 * clicks inside its screen rectangle, and closes itself after displayTime seconds when that is set.
 */
using UnityEngine;

public class UIElement : MonoBehaviour {
	public enum LayoutState {Inactive, Showing, Active, Hiding}
	
	public LayoutState currentState = LayoutState.Inactive;
	public float transitionTime = 0.25f;
	public float displayTime;
	public Rect screenRect;
	public bool takesInput;
	public string text;
	
	float stateTime;
	
	public void Show(bool immediate){
		if(currentState == LayoutState.Active){
			return;
		}
		currentState = immediate ? LayoutState.Active : LayoutState.Showing;
		stateTime = 0f;
	}
	
	public void Hide(bool immediate){
		if(!IsVisible()){
			return;
		}
		currentState = immediate ? LayoutState.Inactive : LayoutState.Hiding;
		stateTime = 0f;
	}
	
	public bool IsVisible(){
		return currentState != LayoutState.Inactive;
	}
	
	public bool TakesInputAt(Vector3 point){
		return takesInput && IsVisible() && screenRect.Contains(point);
	}
	
	void Update(){
		stateTime += Time.deltaTime;
		if(currentState == LayoutState.Showing && stateTime >= transitionTime){
			currentState = LayoutState.Active;
			stateTime = 0f;
		}else if(currentState == LayoutState.Hiding && stateTime >= transitionTime){
			currentState = LayoutState.Inactive;
		}else if(currentState == LayoutState.Active && displayTime > 0f && stateTime >= displayTime){
			Hide(false);
		}
	}
}
