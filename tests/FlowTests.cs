// Jobs 1-4 and 9-11 through the start: phases, new game, walking, resuming, cinematics, restart, UI input.
using UnityEngine;
using Xunit;

public class FlowTests {
	[Fact]
	public void StartsToTitleThenNewGameWalksAndResumes() {
		// Start returns the data folder it made, and the folder is kept so that the second Start
		// below reopens the same save.
		string data = Play.Start();
		Assert.Equal(GameController.GamePhase.Initializing, Play.Controller.currentGamePhase);
		// Each string is one command for Program.Perform, and after four seconds of waiting the
		// phase has moved from Initializing to Title.
		Play.Type("wait 4");
		Assert.Equal(GameController.GamePhase.Title, Play.Controller.currentGamePhase);
		Play.Type("Space");
		Assert.Equal(GameController.GamePhase.Introduction, Play.Controller.currentGamePhase);
		Play.Type("wait 3");
		Assert.Equal(GameController.GamePhase.Game, Play.Controller.currentGamePhase);
		Play.Type("RightArrow", "wait 1");
		Assert.Equal(1, Play.Map.world_x);
		GameMap map = Play.Map;
		// The top row of the map is checked against the centre tile: it must sit more than half a
		// unit lower, and its normal must lean toward +z by more than 0.2.
		GameTile centre = map.GetTileAt(map.centre_x, map.centre_y), top = map.GetTileAt(map.centre_x, map.mapHeight - 1);
		Assert.True(top.position.y < centre.position.y - 0.5f);
		Assert.True(top.normal.z > 0.2f);
		Assert.Equal(90f, Play.Player.shadowNormal.eulerAngles.y, 3);
		// A rock on the tile just above the player blocks the next step up, so world_y stays 0,
		// yet the shadow still turns to 0 degrees.
		map.SetBoundObjectAt(map.centre_x, map.centre_y + 1, WorldDictionary.GetInstance().GetObjectForID(Scene.RockID));
		Play.Type("UpArrow", "wait 1");
		Assert.Equal(0, map.world_y);
		Assert.Equal(0f, Play.Player.shadowNormal.eulerAngles.y, 3);

		// This reuses the same data folder. After Title and Space the game is in the Game phase at
		// once, with no three-second introduction, and the saved x of 1 is back.
		Play.Start(data);
		Play.Type("wait 4", "Space");
		Assert.Equal(GameController.GamePhase.Game, Play.Controller.currentGamePhase);
		Assert.Equal(1, Play.Map.world_x);
	}

	[Fact]
	public void CinematicsLockInputAndEndInGame() {
		Play.StartGame();
		GameController game = Play.Controller;
		Cinematic cinematic = Object.FindObjectOfType<Cinematic>();
		game.BeginCinematic(cinematic);
		Assert.Equal(GameController.GamePhase.Cinematic, game.currentGamePhase);
		Assert.True(game.CinematicInProgress());
		// The step right during the cinematic is ignored, and within two seconds the cinematic has
		// run out and the phase is Game again.
		Play.Type("RightArrow", "wait 2");
		Assert.Equal(0, Play.Map.world_x);
		Assert.Equal(GameController.GamePhase.Game, game.currentGamePhase);

		// Ending a cinematic at once also returns to Game, and input works again: the next step
		// right moves to x 1.
		game.BeginCinematic(cinematic);
		game.EndCurrentCinematic();
		Assert.Equal(GameController.GamePhase.Game, game.currentGamePhase);
		Play.Type("RightArrow", "wait 1");
		Assert.Equal(1, Play.Map.world_x);
	}

	[Fact]
	public void GameOverInputRestartsIntoAFreshWorld() {
		Play.StartGame();
		Play.Type("RightArrow", "wait 1");
		Play.Controller.SetState(GameController.GamePhase.GameOver);
		Assert.True(Play.Named<UIElement>("GameOver").IsVisible());
		Play.Type("Space");
		Assert.Equal(GameController.GamePhase.Restarting, Play.Controller.currentGamePhase);
		// A second later the restart has landed in Initializing with a new map at the origin, so
		// the earlier step to x 1 is gone.
		Play.Type("wait 1");

		Assert.Equal(GameController.GamePhase.Initializing, Play.Controller.currentGamePhase);
		Assert.Equal(0, Play.Map.world_x);
		Assert.True(Play.Map.IsNewMap());

		Play.Controller.SetState(GameController.GamePhase.Restarting);
		Play.Controller.SetState(GameController.GamePhase.Title);
		Assert.Equal(GameController.GamePhase.Title, Play.Controller.currentGamePhase);
	}

	[Fact]
	public void ClicksTheInterfaceTakesAreNoMovesAndSpecialInputReachesTheHubs() {
		Play.StartGame();
		// The first click is no move and world_x stays 0. The second click is a move and steps
		// right to x 1.
		Play.Type("click 512 450", "wait 1");
		Assert.Equal(0, Play.Map.world_x);
		Play.Type("click 1000 288", "wait 1");
		Assert.Equal(1, Play.Map.world_x);

		UIElement achievements = Play.Named<UIElement>("Achievements");
		Play.Type("JoystickButton7", "wait 0.5");
		Assert.True(achievements.IsVisible());
		Assert.Contains("World_Color", achievements.text);
		Play.Type("Escape", "wait 0.5");
		Assert.False(achievements.IsVisible());

		Play.Controller.LockInput();
		Play.Type("RightArrow", "wait 1");
		Assert.Equal(1, Play.Map.world_x);
	}

	[Fact]
	public void RemovingAShakingObjectShakesTheCameraUntilItIsGone() {
		Play.StartGame();
		// A random scenery tile supplies the object to remove. The test turns on its shake and
		// uses the Appear clip as the removal animation.
		GameTile tile = Play.Map.GetRandomGameTile(typeof(SceneryObject));
		TileBoundObject tree = tile.GetBoundObject();
		tree.shakeOnRemove = true;
		tree.anim_RemoveFromWorld = "Appear";
		Camera camera = Camera.main;
		tree.RemoveViaAnimation();
		Play.Type("wait 0.2");
		Assert.True(camera.animation.isPlaying);
		Assert.True(camera.audio.volume > 0f);
		// Two seconds later the camera's animation and sound have stopped, and the object is gone
		// from both the tile and the world node under it.
		Play.Type("wait 2");
		Assert.False(camera.animation.isPlaying);
		Assert.False(camera.audio.isPlaying);
		Assert.False(tile.HasBoundObject());
		Assert.False(Play.Map.GetNodeForGameCoord(tile.x, tile.y).HasSpawnableObject());
	}

	[Fact]
	public void TheSkyFillsTheViewAndFadesToNewColours() {
		Play.StartGame();
		GameController game = Play.Controller;
		Assert.True(game.skyPlane.transform.localScale.x > 10f);
		Renderer sky = game.skyPlane.colorableComponents[0];
		game.SetSkyColors(new[] { Color.red, Color.red, Color.red });
		Play.Type("wait 0.1");
		Assert.Equal(Color.red, sky.material.color);
		Color[] blue = { Color.blue, Color.blue, Color.blue };
		game.SetSkyColors(blue);
		// One second into the fade from red to blue, both red and blue are above 0.2. After 1.5 s
		// more the colour is exactly blue.
		Play.Type("wait 1");
		Assert.True(sky.material.color.r > 0.2f && sky.material.color.b > 0.2f);
		Play.Type("wait 1.5");
		Assert.Equal(Color.blue, sky.material.color);
		// A fade that is turned mid-way leaves the caller's earlier palette as it was.
		game.SetSkyColors(new[] { Color.green, Color.green, Color.green });
		Play.Type("wait 1");
		game.SetSkyColors(new[] { Color.red, Color.red, Color.red });
		Assert.Equal(Color.blue, blue[0]);
	}

	[Fact]
	public void EveningLightsTheGroundLightsAndChangesTheAmbience() {
		Play.StartGame();
		TimeSystem time = TimeSystem.GetInstance();
		// The offset is 19 minus the current hour, so the current hour plus the offset is 19; at 8
		// o'clock the offset is 11.
		time.hourOffset = 19 - System.DateTime.Now.Hour;
		Play.Type("wait 0.1");
		GroundLight light = Play.Map.GetRandomGameTile(typeof(SceneryObject)).GetBoundObject().groundLight;
		Assert.True(light.lightSource.enabled);
		Assert.Equal("Color_Evening", ((CaS_AudioManager)AudioManager.GetInstance()).currentAmbience);
		Assert.True(Play.Named<AudioSource>("Color_Evening").isPlaying);
	}
}
