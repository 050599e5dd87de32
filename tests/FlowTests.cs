// Jobs 1-4 and 9-11 through the start: phases, new game, walking, resuming, cinematics, restart, UI input.
using UnityEngine;
using Xunit;

public class FlowTests {
	[Fact]
	public void StartsToTitleThenNewGameWalksAndResumes() {
		string data = Play.Start();
		Assert.Equal(GameController.GamePhase.Initializing, Play.Controller.currentGamePhase);
		Play.Type("wait 4");
		Assert.Equal(GameController.GamePhase.Title, Play.Controller.currentGamePhase);
		Play.Type("Space");
		Assert.Equal(GameController.GamePhase.Introduction, Play.Controller.currentGamePhase);
		Play.Type("wait 3");
		Assert.Equal(GameController.GamePhase.Game, Play.Controller.currentGamePhase);
		Play.Type("RightArrow", "wait 1");
		Assert.Equal(1, Play.Map.world_x);

		Play.Start(data);
		Play.Type("wait 4", "Space");
		Assert.Equal(GameController.GamePhase.Game, Play.Controller.currentGamePhase);
		Assert.Equal(1, Play.Map.world_x);
	}
}
