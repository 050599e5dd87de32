/*
 * The game's interface layout: its hubs (init screen, title, input help, welcome message, game
 * over, achievements, map indicator, cinematic bars) and the input that reaches them.
 */
using UnityEngine;

/// <summary>
/// Holds the hubs and sends screen input and the special buttons to them. Initialize must run
/// first, because the hub list and the instance are only set there.
/// </summary>
public class CaS_UILayout : MonoBehaviour {
	public enum SpecialInput {BackButton, StartButton}
	
	public UIElement initializationHub;
	public UIElement titleHub;
	public UIElement inputHelpHub;
	public UIElement welcomeHub;
	public UIElement gameOverHub;
	public UIElement achievementHub;
	public UIElement mapIndicator;
	public UIElement cinematicHub;
	
	/// <summary>
	/// Filled by Initialize from the fields as they stand at that moment; HideAll and ProcessInput
	/// go over it.
	/// </summary>
	UIElement[] hubs;
	
	static CaS_UILayout instance;
	
	public static void ClearInstance(){
		instance = null;
	}
	
	public void Initialize(){
		instance = this;
		// The array copies the field values, so a hub assigned after Initialize is not seen by
		// HideAll or ProcessInput.
		hubs = new UIElement[] {initializationHub, titleHub, inputHelpHub, welcomeHub, gameOverHub, achievementHub, mapIndicator, cinematicHub};
	}
	
	public void HideAll(){
		HideAll(true);
	}
	
	public void HideAll(bool immediate){
		foreach(UIElement hub in hubs){
			hub.Hide(immediate);
		}
	}
	
	public void ShowInitializationScreen(){
		ShowInitializationScreen(true);
	}
	
	public void ShowInitializationScreen(bool immediate){
		initializationHub.Show(immediate);
	}
	
	public void HideInitializationScreen(){
		initializationHub.Hide(false);
	}
	
	public void InitializeAchievements(){
		achievementHub.text = string.Empty;
		// Writes one line per pickup type, for example "Fire: " followed by that statistic's
		// value, keyed by the type's name.
		foreach(PickupType type in System.Enum.GetValues(typeof(PickupType))){
			achievementHub.text += type + ": " + PlayerStatistics.GetInstance().GetValue(type.ToString()) + "\n";
		}
	}
	
	public void ShowTitle(){
		titleHub.Show(false);
		mapIndicator.Show(false);
	}
	
	public void HideTitle(){
		titleHub.Hide(false);
	}
	
	public void ShowGameOverHub(){
		gameOverHub.Show(false);
	}
	
	public void ShowInputHelpHub(){
		inputHelpHub.Show(false);
	}
	
	public void ShowWelcomeMessage(){
		welcomeHub.Show(false);
	}
	
	public void HideAchievementHub(){
		achievementHub.Hide(false);
	}
	
	public void BeginCinematic(){
		cinematicHub.Show(false);
	}
	
	public void EndCinematic(){
		cinematicHub.Hide(false);
	}
	
	// The game-over hub restarts the game; a message hub closes.
	public void HandleInput(Vector3 inputPosition){
		// Checked in order, and one input acts on at most one hub: game over takes priority over
		// the welcome and help hubs.
		if(gameOverHub.IsVisible()){
			GameController.GetInstance().SetState(GameController.GamePhase.Restarting);
		}else if(welcomeHub.IsVisible()){
			welcomeHub.Hide(false);
		}else if(inputHelpHub.IsVisible()){
			inputHelpHub.Hide(false);
		}
	}
	
	// True when the point falls on a visible hub that takes clicks.
	public bool ProcessInput(Vector3 inputPosition){
		// True as soon as any hub in the list takes input at that point.
		return System.Array.Exists(hubs, hub => hub.TakesInputAt(inputPosition));
	}
	
	public void HandleSpecialInput(SpecialInput input){
		if(input == SpecialInput.BackButton){
			HideAchievementHub();
		}else{
			InitializeAchievements();
			achievementHub.Show(false);
		}
	}
}
