/*
 * Runs the game as a phase state machine on a Unity component. Awake sets camera culling and the
 * frame rate, initializes shared singletons and the UI, then enters Initializing; Update
 * dispatches on the current phase and then advances the world. SetState always runs EndState for
 * the old phase before BeginState for the new one. Cinematics switch the phase and return it to
 * Game when they complete. During play, UpdateInput fills the shared moving and moveDirection
 * fields, UpdateWorld turns them into player moves, and UpdateGround clears them once the player
 * stops.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {
	
	public enum GamePhase {None, Initializing, Title, Introduction, Game, Cinematic,Final_Cinematic, GameOver, Post_GameOver, Restarting};
	/// <summary>
	/// Set by UpdateInput and consumed by UpdateWorld while in Game; SetMoving clears moving.
	/// </summary>
	private bool moving = false;
	private Vector2 moveDirection = Vector2.zero;
	
	public GameMap gameMap;
	public WorldMap worldMap;
	public PlayerObject player;
	
	public GamePhase currentGamePhase = GamePhase.None;
	
	public ColorableEntity skyPlane;
	/// <summary>
	/// Extra depth added beyond the top-left tile's distance from the camera when placing the sky
	/// plane.
	/// </summary>
	public float skyOffset;
	
	private Cinematic currentCinematic = null;
	
	private CaS_UILayout uiLayout;
	
	private bool inputLock = false;

	public Cinematic openingCinematic;
	
	public string buildID = "Steam_";
	
	private string _playerID = "";
	/// <summary>
	/// Set by any of the three storage callbacks; Update then counts titleDelayTime up to 3 seconds
	/// before showing the title.
	/// </summary>
	private bool delayingTitle = false;
	private float titleDelayTime = 0.0f;
	
	/// <summary>
	/// Once the UI takes a mouse press, world input stays blocked until the button is released.
	/// </summary>
	private bool requiresMouseUp = false;
	
	/// <summary>
	/// Reset at the start of each Update. If a cinematic completes and switches to Game within a
	/// frame, both UpdateCinematic and UpdateInput reach ProcessSpecialInput, and this flag keeps
	/// the buttons from being handled twice.
	/// </summary>
	private bool hasCapturedSpecialInput = false;
	
	/// <summary>
	/// Set by a Command key press; it keeps the movement code in UpdateInput running even when the
	/// player cannot move. SetMoving clears it.
	/// </summary>
	private bool autofire = false;
	
	/// <summary>
	/// Unprojects the screen corners at the given depth and uses the world width they span. Height
	/// follows the screen aspect, so at 1920x1080 a width of 20 gives a height of 11.25.
	/// </summary>
	void SetSkyPlaneSize(float depth){
		Vector3 bottomLeft = gameMap.gameCamera.ScreenToWorldPoint(new Vector3(0,0,depth));
		Vector3 topRight = gameMap.gameCamera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,depth));
		float width = Mathf.Abs(topRight.x - bottomLeft.x);
		float height = ((float)Screen.height/Screen.width) * width;
		skyPlane.transform.localScale = new Vector3(width,height,1);
	}
	
	/// <summary>
	/// Measures the distance from the camera to the tile at column 0 of the last row and pushes the
	/// sky skyOffset beyond it. The plane is resized afterwards because its size depends on that
	/// depth.
	/// </summary>
	void PlaceSky(){
		GameTile tile = gameMap.GetTileAt(0, gameMap.mapHeight-1);
		float distYFromCam = Vector3.Distance(gameMap.gameCamera.transform.position, tile.position);
		
		Vector3 skyPosition = skyPlane.transform.localPosition;
		skyPosition.z = distYFromCam + skyOffset;
		skyPlane.transform.localPosition = skyPosition;
		
		SetSkyPlaneSize(skyPosition.z);
	}
	
	public void SetSkyColors(Color[] colors){
		TransitionManager.TransitionTo(colors);
	}
	
	public void LockInput(){
		inputLock = true;
	}
	
	public void UnlockInput(){
		inputLock = false;
	}
	
	public bool RequiresMouseUp(){
		return requiresMouseUp;
	}
	
	public void BeginCinematic(Cinematic cinematic){
		BeginCinematic(player, cinematic, GamePhase.Cinematic, null);
	}
	
	/// <summary>
	/// With a null cinematic the caller's callback runs at once and the phase is left unchanged.
	/// Otherwise the phase is switched first, so EndState of the previous phase runs before the
	/// cinematic starts. The caller's callback is added alongside OnCinematicCompleted.
	/// </summary>
	public void BeginCinematic(TileBoundObject cinematicHost, 
							   Cinematic cinematic, 
							   GamePhase gamePhase,
							   OnEventCompleted onCinematicCompleted){
		if(cinematic == null){
			if(onCinematicCompleted != null){
				onCinematicCompleted();
			}
			return;
		}
		
		SetState(gamePhase);
		currentCinematic = cinematic;
		currentCinematic.BeginCinematic(cinematicHost, this, uiLayout, OnCinematicCompleted);
		
		currentCinematic.AddCompletionDelegate(onCinematicCompleted);
		
		uiLayout.BeginCinematic();
	}
	
	/// <summary>
	/// The phase is not changed here.
	/// </summary>
	public void EndCurrentCinematic(){
		if(currentCinematic != null){
			currentCinematic.EndCinematic();
		}
		uiLayout.EndCinematic();
	}
	
	/// <summary>
	/// Always returns to Game, including after the Introduction, whose EndState then shows the
	/// input help and welcome message.
	/// </summary>
	void OnCinematicCompleted(){
		currentCinematic = null;
		SetState(GamePhase.Game);
	}
	
	/// <summary>
	/// Requesting the current phase again is a no-op, so neither EndState nor BeginState reruns.
	/// </summary>
	public void SetState(GamePhase newPhase){
		if(newPhase == currentGamePhase){
			return;
		}
		
		EndState(currentGamePhase);
		
		currentGamePhase = newPhase;
		
		BeginState(currentGamePhase);
	}
	
	/// <summary>
	/// True only when the key exists with value 1. Update sets it to 1 just before reloading the
	/// level, and EndState sets it back to 0 when Initializing ends.
	/// </summary>
	public bool CreateFreshMap()
	{
		if (PlayerPrefs.HasKey("FM") && PlayerPrefs.GetInt("FM") == 1)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The parameter shadows the field of the same name. By the time SetState calls this method,
	/// the field already holds the new phase.
	/// </summary>
	public void BeginState(GamePhase currentGamePhase){
		switch(currentGamePhase){
			case GamePhase.None:
				break;
			case GamePhase.Initializing:
				uiLayout.ShowInitializationScreen();
				
				// Storage starts asynchronously. Success, timeout and failure all only set
				// delayingTitle, so the title appears in every case.
				PreviewLabs.PlayerPrefs.Initialize(new OnEventCompleted(OnStorageInitialized),
													   new OnEventCompleted(OnStorageTimeout),
													   new OnRequestCompleted(OnStorageFailedToInitialize));
				
				TimeSystem.GetInstance().Initialize();
				CreateWorld();
				PlaceSky();
				AudioManager.GetInstance().EnableAudio();
				break;
			case GamePhase.Title:
				TinyThingManager.GetInstance().FindAllTinyThings();
				uiLayout.ShowTitle();
				gameMap.ProcessTimeChange();
				gameMap.PlaceCamera();
				break;
			case GamePhase.Introduction:
				uiLayout.mapIndicator.Hide(true);
				// The phase is already Introduction at this point, so the SetState inside
				// BeginCinematic returns early and only the cinematic starts.
				BeginCinematic(player, openingCinematic, GamePhase.Introduction, null); 
				break;
			case GamePhase.Game:
				break;
			case GamePhase.Cinematic:
				break;
			case GamePhase.Final_Cinematic:
				break;
			case GamePhase.GameOver:
				uiLayout.ShowGameOverHub();
				break;
			case GamePhase.Post_GameOver:
				break;
			case GamePhase.Restarting:
				Debug.Log("Setting restart state");
				// Starts the fade only if the initialization screen is not already active. Update
				// polls for that screen to become active before wiping and reloading.
				if(uiLayout.initializationHub.currentState != UIElement.LayoutState.Active){
					AudioManager.GetInstance().FadeOutAll();
					uiLayout.HideAll(false);
					uiLayout.ShowInitializationScreen(false);
				}
				
				break;
		}
	}
	
	/// <summary>
	/// Called just before the level reloads, so each GetInstance in the new scene finds fresh
	/// objects instead of cached ones from the old scene.
	/// </summary>
	public void ClearStaticReferences(){
		AudioManager.ClearInstance();
		DialogueManager.ClearInstance();
		WorldDictionary.ClearInstance();
		GameController.ClearInstance();
		StorageMap.ClearInstance();
		GameMap.ClearInstance();
		WorldMap.ClearInstance();
		PlayerStatistics.ClearInstance();
		TimeSystem.ClearInstance();
		CaS_UILayout.ClearInstance();
		MapTextureHub.ClearInstance();
		PlatformOptimizer.ClearInstance();
		WWWRequestHandler.ClearInstance();
		ColorTracker.Instance.Reset();
		GoogleAnalyticsHelper.ClearInstance();
	}
	
	public void EndState(GamePhase currentGamePhase){
		switch(currentGamePhase){
			case GamePhase.None:
				break;
			case GamePhase.Initializing:
                // Clearing the flag means the next launch loads the existing world unless a
                // restart sets it again.
                PlayerPrefs.SetInt("FM", 0);
				uiLayout.HideInitializationScreen();
				uiLayout.InitializeAchievements();
				break;
			case GamePhase.Title:
				uiLayout.HideTitle();
				break;
			case GamePhase.Introduction:
				uiLayout.ShowInputHelpHub();
				uiLayout.ShowWelcomeMessage();
				break;
			case GamePhase.Game:
				break;
			case GamePhase.Cinematic:
				break;
			case GamePhase.Final_Cinematic:
				break;
			case GamePhase.GameOver:
				break;
			case GamePhase.Post_GameOver:
				break;
			case GamePhase.Restarting:
				// Clearing the ID makes the playerID getter build a new one. Title setup then runs
				// directly, before SetState enters the requested phase.
				_playerID = "";
				BeginState(GamePhase.Title);
				break;
		}
	}
	
	public string playerID{
		get{
			if(string.IsNullOrEmpty(_playerID)){
				// The default buildID already ends in an underscore, so the generated ID has two
				// underscores in a row.
				_playerID = buildID + "_" + Encryption.GetGUID();
				
			}
			return _playerID;
		}
	}
	
	/// <summary>
	/// Falls back to components on the same GameObject when the fields are unassigned. The world is
	/// built fresh when none exists or when CreateFreshMap is true. The player can only be fetched
	/// after gameMap is initialized.
	/// </summary>
	void CreateWorld(){
		if(gameMap == null){
			gameMap = GetComponent<GameMap>();
		}
		if(worldMap == null){
			worldMap = GetComponent<WorldMap>();	
		}
		bool isExisting = gameMap.HasExistingWorld();
        
        if (this.CreateFreshMap())
            isExisting = false;
		
		worldMap.Initialize(!isExisting);
		
		gameMap.Initialize(worldMap);
		
		player = gameMap.GetPlayer();
	}
	
	void Awake () {
		// One entry per Unity layer. Only layer 13 gets a culling distance of 27.5; the others
		// stay 0, which means the far clip plane.
		float[] distances = new float[32]; // Layers.
		distances[13] = 27.5f;
		Camera.main.layerCullSpherical = true;
		Camera.main.layerCullDistances = distances;
        Application.targetFrameRate = 50;

		DopplerInteractive.TidyTileMapper.Utilities.AssetPool.EnablePooling();
		DopplerInteractive.TidyTileMapper.Utilities.AssetPool.EnableAssetExpiry(5.0f);
		
		PlatformOptimizer.GetInstance ().InitializeQualityLevel ();
		AudioManager.GetInstance().Initialize();
		
		// The UI must be found and initialized here, because BeginState for Initializing uses it
		// immediately.
		uiLayout = GameObject.FindObjectOfType(typeof(CaS_UILayout)) as CaS_UILayout;
		
		uiLayout.Initialize();
		uiLayout.HideAll();
		
		PlayerStatistics.GetInstance().Initialize();	
		WorldDictionary.GetInstance().Initialize();
		
		SetState(GamePhase.Initializing);
	}
	
	void Start(){
		// Runs after every Awake, placing the sky again.
		PlaceSky();
	}
	
	public void OnStorageInitialized(){
		delayingTitle = true;
	}
	
	public void OnStorageTimeout(){
		delayingTitle = true;
	}
	
	public void OnStorageFailedToInitialize(string failMessage){
		delayingTitle = true;
	}
	
	/// <summary>
	/// In Initializing, if no storage callback has set delayingTitle by that frame, Title begins
	/// immediately. Otherwise, frames under 1.5 s return early and skip the pool and world updates,
	/// and at 3 s the timer resets and Title begins. For example, the world is skipped at 1.0 s,
	/// updated at 2.0 s, and Title begins at 3.0 s.
	/// </summary>
	void Update () {
		hasCapturedSpecialInput = false;
		switch(currentGamePhase){
			case GamePhase.None:
				break;
			case GamePhase.Initializing:
			
				if(delayingTitle){
					titleDelayTime += Time.deltaTime;
					if(titleDelayTime >= 3.0f){
						titleDelayTime = 0.0f;
						delayingTitle = false;
						SetState(GamePhase.Title);
						
					}
					
					if(titleDelayTime < 1.5f){
						return;	
					}
				}else{
					SetState(GamePhase.Title);
				}
			
				break;
			case GamePhase.Title:
				UpdateTitle();
				break;
			case GamePhase.Introduction:
				UpdateCinematic(Time.deltaTime);
				break;
			case GamePhase.Game:
				break;
			case GamePhase.Cinematic:
				UpdateCinematic(Time.deltaTime);
				break;
			case GamePhase.Final_Cinematic:
				UpdateCinematic(Time.deltaTime);
				break;
			case GamePhase.GameOver:
				UpdateGameOverHub (Time.deltaTime);
				break;
			case GamePhase.Post_GameOver:
				break;
			case GamePhase.Restarting:
				
				// Waits until the initialization screen fully covers the view. It then empties the
				// pools, wipes saved data, flags a fresh map, clears singletons and reloads the
				// scene, returning so nothing updates in the old scene.
				if(uiLayout.initializationHub.currentState == UIElement.LayoutState.Active){
					DopplerInteractive.TidyTileMapper.Utilities.AssetPool.ClearPools();
					
					PreviewLabs.PlayerPrefs.DeleteAll();
                    PlayerPrefs.SetInt("FM", 1);
                    
					
					ClearStaticReferences();
					Application.LoadLevel(Application.loadedLevel);
                    
					
					return;
				}
				break;
		}
		
		// Reached every frame except for the early returns above.
		DopplerInteractive.TidyTileMapper.Utilities.AssetPool.UpdatePool(Time.deltaTime);
		UpdateWorld(Time.deltaTime);
	}
	
	void UpdateGameOverHub(float deltaTime){
		if(ProcessUI(Input.mousePosition)){
			return;	
		}
		
		// Mouse triggers on press, while Space and joystick trigger on release.
		if(Input.GetMouseButtonDown(0)
			|| Input.GetKeyUp(KeyCode.Space)
			|| AnyJoystickButtonUp()){
			uiLayout.HandleInput(Input.mousePosition);
		}
	}
	
	void UpdateCinematic(float deltaTime){
		ProcessSpecialInput();
		
		if(ProcessUI(Input.mousePosition)){
			return;	
		}
		
		if(currentCinematic != null){
			currentCinematic.UpdateCinematic(Time.deltaTime);	
		}
		
		if(Input.GetMouseButtonDown(0)
			|| Input.GetKeyUp(KeyCode.Space)
			|| AnyJoystickButtonUp()){
			uiLayout.HandleInput(Input.mousePosition);
		}
	}
	
	/// <summary>
	/// Each colour maps to a fixed joystick button and fires on the frame it is pressed.
	/// </summary>
	bool JoystickRedDown()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton1);
	}
	
	bool JoystickYellowDown()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton3);
	}
	
	bool JoystickBlueDown()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton2);
	}
	
	bool JoystickGreenDown()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton0);
	}
	
	bool JoystickStartButtonUp ()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton7);
	}
	
	bool JoystickBackButtonUp()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton6);
	}
	
	/// <summary>
	/// Buttons 6 and 7, used for back and start, are left out, so they do not count as a confirm.
	/// </summary>
	bool AnyJoystickButtonUp()
	{
		return Input.GetKeyUp(KeyCode.JoystickButton0)||
			Input.GetKeyUp(KeyCode.JoystickButton1)||
			Input.GetKeyUp(KeyCode.JoystickButton2)||
			Input.GetKeyUp(KeyCode.JoystickButton3)||
			Input.GetKeyUp(KeyCode.JoystickButton4)||	
			Input.GetKeyUp(KeyCode.JoystickButton5)||
			Input.GetKeyUp(KeyCode.JoystickButton8)||
			Input.GetKeyUp(KeyCode.JoystickButton9)||
			Input.GetKeyUp(KeyCode.JoystickButton10)||
			Input.GetKeyUp(KeyCode.JoystickButton11)||
			Input.GetKeyUp(KeyCode.JoystickButton12)||
			Input.GetKeyUp(KeyCode.JoystickButton13)||
			Input.GetKeyUp(KeyCode.JoystickButton14)||
			Input.GetKeyUp(KeyCode.JoystickButton15)||
			Input.GetKeyUp(KeyCode.JoystickButton16)||	
			Input.GetKeyUp(KeyCode.JoystickButton17)||
			Input.GetKeyUp(KeyCode.JoystickButton18)||
			Input.GetKeyUp(KeyCode.JoystickButton19);
	}
	
	/// <summary>
	/// The first release advances to Introduction for a new map, or straight to Game otherwise.
	/// </summary>
	void UpdateTitle(){
		if(ProcessUI(Input.mousePosition)){
			return;	
		}
		
		if(Input.GetMouseButtonUp(0)
			|| Input.GetKeyUp(KeyCode.Space)
			|| AnyJoystickButtonUp()){
			uiLayout.HandleInput(Input.mousePosition);
			if(gameMap.IsNewMap()){
				SetState(GamePhase.Introduction);
			}else{
				SetState(GamePhase.Game);
			}
		}
		
	}
	
	/// <summary>
	/// While the achievement hub is visible, the map, ground and tiny things are paused and no move
	/// is started. Input is still read so Escape can close the hub.
	/// </summary>
	void UpdateWorld(float deltaTime){
		if(uiLayout.achievementHub.IsVisible() == false){
			gameMap.UpdateMap(deltaTime);
			UpdateGround(deltaTime);
			TinyThingManager.GetInstance().UpdateTinyThings(deltaTime);
		}
		
		if(currentGamePhase == GamePhase.Game){
			UpdateInput();
			if(uiLayout.achievementHub.IsVisible() == false){
				if(moving){
					player.BeginMove(moveDirection);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true while the UI owns the mouse. A press the UI takes sets requiresMouseUp, so
	/// later frames of the same hold also return true until release. For example, a drag that
	/// starts on a button never steers the player.
	/// </summary>
	bool ProcessUI(Vector2 mousePosition){
		if(!Input.GetMouseButton(0)){
			requiresMouseUp = false;
		}
		if(Input.GetMouseButton(0) && uiLayout.ProcessInput(Input.mousePosition)){
			requiresMouseUp = true;
			return true;
		}
		
		if(requiresMouseUp){
			return true;	
		}
		
		return false;
	}
	
	void ProcessSpecialInput(){
		if(hasCapturedSpecialInput){
			return;	
		}
		
		hasCapturedSpecialInput = true;
		
		if(JoystickBackButtonUp()){
			uiLayout.HandleSpecialInput(CaS_UILayout.SpecialInput.BackButton);
		}
		
		if(JoystickStartButtonUp()){
			uiLayout.HandleSpecialInput(CaS_UILayout.SpecialInput.StartButton);
		}
		
		
	}
	
	/// <summary>
	/// Escape and the special buttons are handled before ProcessUI, so they work even when the UI
	/// holds the mouse.
	/// </summary>
	void UpdateInput(){
		if(inputLock){
			return;	
		}
		
		if(Input.GetKeyDown(KeyCode.LeftCommand) || Input.GetKeyDown(KeyCode.RightCommand)){
			autofire = true;
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)
				&& uiLayout.achievementHub.IsVisible()){
					uiLayout.HideAchievementHub();
		}
			
		ProcessSpecialInput();
		
		if(ProcessUI(Input.mousePosition)){
			return;	
		}
		
		if(player.CanMove() && !CinematicInProgress()){
			
			if(player.HasFire())
			{
				if(Input.GetKeyUp(KeyCode.F) || JoystickGreenDown())
				{
					if(!player.lyreInput.IsInProgress())
					{
					TriggerFire();
					}
				}
			}
			
			if(player.HasBlue()){
				if(Input.GetKeyUp(KeyCode.Z) || JoystickBlueDown()){
					// Blue, yellow and red send inputs 2, 0 and 1 to SequentialInput.
					SequentialInput.instance.AddInput(2);
				}
			}

			if(player.HasYellow()){
				if(Input.GetKeyUp(KeyCode.X)|| JoystickYellowDown()){
					SequentialInput.instance.AddInput(0);
				}
			}

			if(player.HasRed()){
				if(Input.GetKeyUp(KeyCode.C) || JoystickRedDown()){
					SequentialInput.instance.AddInput(1);
				}
			}
		}
		
		// Movement is read only when the player can move, unless autofire is on.
		if(player.CanMove() == false && autofire == false){
			return;
		}
		
		float horizontalVal = Input.GetAxis("Horizontal");
		float verticalVal = Input.GetAxis("Vertical");
		// The dominant axis wins, and ties go vertical. For example, h=0.6 and v=-0.3 gives right,
		// while h=0.5 and v=0.5 gives up.
		bool horizontalMoveCheck = (Mathf.Abs(horizontalVal) > Mathf.Abs(verticalVal));
		
		if(horizontalVal > 0 && horizontalMoveCheck){
			moving = true;
			moveDirection = new Vector2(1,0);
		}else if(horizontalVal < 0 && horizontalMoveCheck){
			moving = true;
			moveDirection = new Vector2(-1,0);
		}
		
		if(verticalVal < 0 && !horizontalMoveCheck){
			moving = true;
			moveDirection = new Vector2(0,-1);
		}else if(verticalVal > 0 && !horizontalMoveCheck){
			moving = true;
			moveDirection = new Vector2(0,1);
		}else if(autofire){
			SetMoving(false);
		}
		
		// Mouse steering applies only when no key set a move. Direction comes from the offset to
		// the screen centre. For example, at 1920x1080 a click at (1500,600) gives diffY=60 and
		// diffX=540, so the player moves right.
		if(moving == false && Input.GetMouseButton(0)){
			moving = true;
			float diffY = Input.mousePosition.y - Screen.height*0.5f;
			float diffX = Input.mousePosition.x - Screen.width*0.5f;
			
			float yDiffAbs = Mathf.Abs(diffY);
			float xDiffAbs = Mathf.Abs(diffX);
			
			if(diffY > 0){
				if(yDiffAbs > xDiffAbs){
					moveDirection = new Vector2(0,1);
				}else{
					if(diffX > 0){
						moveDirection = new Vector2(1,0);
					}else{
						moveDirection = new Vector2(-1,0);
					}
				}
			}else{
				if(yDiffAbs > xDiffAbs){
					moveDirection = new Vector2(0,-1);
				}else{
					if(diffX > 0){
						moveDirection = new Vector2(1,0);
					}else{
						moveDirection = new Vector2(-1,0);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fire takes the colour at the player's tile with alpha forced to 1, and is placed there only
	/// when the node can spread onto that tile.
	/// </summary>
	public void TriggerFire(){
		int fireNodeID = 37;
		AudioManager.GetInstance().PlaySoundEffect("Fire");
		
		Color col = GameMap.GetInstance().GetGameColorAt(player.game_x,player.game_y);
		
		WorldDictionary.DictionaryEntry entry = WorldDictionary.GetInstance().GetEntryFor(fireNodeID);
		FloodFillNode flood = entry.tileObject as FloodFillNode;
		col.a =1;
		flood.floodColor = col;
		 
		 if(flood != null && flood.CanSpreadTo(gameMap.GetTileAt(player.game_x,player.game_y),col)){
			TileBoundObject placed = GameMap.GetInstance().AddSceneryAt(player.game_x,player.game_y,fireNodeID);
			
			FloodFillNode placedNode = placed as FloodFillNode;
			placedNode.InitializeFloodFillNode(col);
		}
		
	
		
	}
	
	/// <summary>
	/// Counts nested shake requests. Only the first request starts the animation, and only the
	/// return to zero stops it.
	/// </summary>
	private int shakeRequests = 0;
	
	public void ShakeCamera()
	{
		shakeRequests++;

		if (shakeRequests == 1)
		{
			Camera camera = GameMap.GetInstance().gameCamera;
			camera.animation[camera.animation.clip.name].normalizedSpeed = 2f;
			camera.animation.Play();
			
			if (!isFading)
				StartCoroutine(FadeShake());
		}
	}
	
	private bool isFading = false;
	private float fadeTime = 0.5f;
	
	/// <summary>
	/// Fades the camera audio in over fadeTime, holds it while the shake animation plays, then
	/// fades it out. For example, 0.25 s into the fade-in the volume is 0.5. isFading keeps a
	/// second coroutine from starting.
	/// </summary>
	IEnumerator FadeShake()
	{
		Camera camera = GameMap.GetInstance().gameCamera;
		
		camera.audio.Play();
		isFading = true;
		float time = 0.0f;
		while (time < fadeTime)
		{
			time += Time.deltaTime;
			float t = time / fadeTime;
			camera.audio.volume = t;
			yield return new WaitForEndOfFrame();
		}
		
		while (camera.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		time = 0.0f;
		while (time < fadeTime)
		{
			time += Time.deltaTime;
			float t = time / fadeTime;
			camera.audio.volume = (1 - t);
			yield return new WaitForEndOfFrame();
		}
		isFading = false;
		
		camera.audio.Stop();
	}
	
	public void StopCameraShake()
	{
		shakeRequests--;
		if (shakeRequests == 0)
		{
			Camera camera = GameMap.GetInstance().gameCamera;
			// Rewinds to the first frame and samples it, so the camera is back at its rest pose
			// before the animation stops.
			camera.animation[camera.animation.clip.name].normalizedTime = 0;
			camera.animation.Sample();
			camera.animation.Stop();
		}
	}
	
	/// <summary>
	/// Clearing autofire here means any stop also ends autofire.
	/// </summary>
	void SetMoving(bool moving){
		autofire = false;
		this.moving = moving;
	} 
	
	/// <summary>
	/// Clears the move intent when the player is idle or finishes moving during this update, so a
	/// single key press moves only once.
	/// </summary>
	void UpdateGround(float deltaTime){
		
		if(player.IsMoving()){
			player.UpdateMovement(deltaTime);
			
			if(player.IsMoving() == false){
				SetMoving(false);
			}	
		}else{
			SetMoving(false);
		}
		
	}
	
	public bool IsFirstPlay()
	{
		return GameMap.GetInstance().IsNewMap();
	}
	
	//MARK: static stuff
	static GameController instance = null;
	/// <summary>
	/// Forces the next GetInstance to search the scene again.
	/// </summary>
	public static void ClearInstance(){
		instance = null;
	}
	
	public bool CinematicInProgress(){
		return 	currentGamePhase == GamePhase.Introduction ||
				currentGamePhase == GamePhase.Cinematic ||
				currentGamePhase == GamePhase.Final_Cinematic;
	}
	
	/// <summary>
	/// Searches the scene once and caches the result until ClearInstance is called.
	/// </summary>
	public static GameController GetInstance(){
		if(instance == null){
			instance = GameObject.FindObjectOfType(typeof(GameController)) as GameController;
		}
		return instance;
	}
}
