// Jobs 5-8 and 23: painting the ground (by the projectiles in play), picking up, fire and colour notes, as the scene joins them.
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintTests {
	static readonly Color red = new Color(0.9f, 0.1f, 0.1f);

	[Fact]
	public void PaintingColoursNodesGrowsPlantsDigsUpPickupsAndScores() {
		Play.StartGame();
		GameMap map = Play.Map;
		int x, y;
		// Painting works in map coordinates, so world cell (2, 0) is converted first.
		map.WorldToMapCoordinates(2, 0, out x, out y);
		map.SetColorAt(red, x, y, 2, true);

		Assert.False(ColorUtilities.IsGreyscale(map.GetWorldColorAt(2, 0)));
		// The ground texture pixel for that map cell carries the same colour as the world node.
		Assert.Equal(map.GetWorldColorAt(2, 0), map.GetGroundTexture().GetPixel(x, y));
		Assert.True(map.GetTileAt(x, y).HasScenery(typeof(Plant)));
		// Painting the cell also digs up the fire pickup buried there.
		Assert.Equal(PickupType.Fire, ((PickupObject)map.GetTileAt(x, y).GetBoundObject()).pickupType);
		Assert.True(WorldMap.GetInstance().GetMappingForType(PickupType.World_Color).score > 0);

		GameTile treeTile = map.GetRandomGameTile(typeof(SceneryObject));
		map.SetColorAt(red, treeTile.x, treeTile.y, 0, true);
		Assert.True(treeTile.GetBoundObject().IsColored());
	}

	[Fact]
	public void GreyPaintLeavesGreyGroundAlone() {
		Play.StartGame();
		GameMap map = Play.Map;
		Color before = map.GetWorldColorAt(0, 1);
		// White is greyscale, so SetColorAt returns 0 and the node keeps its colour.
		Assert.Equal(0, map.SetColorAt(Color.white, map.centre_x, map.centre_y + 1, 0, true));
		Assert.Equal(before, map.GetWorldColorAt(0, 1));
	}

	// The README's typed sequence: the projectiles paint the ground under the player and the rain
	// follows it; walking over the fire and red points digs their pickups up beside the player.
	[Fact]
	public void PlayPaintsTheGroundDigsUpPickupsAndSpreadsFireAndNotes() {
		Play.StartGame();
		GameMap map = Play.Map;
		Assert.Equal(Scene.RainBlue, map.GetWorldColorAt(0, 0));
		Play.Type("RightArrow", "wait 1", "LeftArrow", "wait 1");
		// Single also checks that rain is the only active weather effect.
		Assert.Equal("Rain", Object.FindObjectOfType<WeatherController>().activeEffects.Single().GetWeatherName());

		Play.Type("RightArrow", "wait 1", "RightArrow", "wait 1");
		Assert.False(WorldMap.GetInstance().GetNodeAt(2, 0).HasBuriedObject());
		// The fire pickup dug up at (2, 0) lies one tile left of the player and one tile below.
		Assert.Equal(PickupType.Fire, ((PickupObject)map.GetTileAt(map.centre_x - 1, map.centre_y - 1).GetBoundObject()).pickupType);
		Play.Type("LeftArrow", "wait 1", "DownArrow");
		Assert.True(Play.Player.HasFire());
		Assert.NotNull(Object.FindObjectOfType(typeof(AnimateAndDestroy)));
		// The map's save entry ends with the fire, yellow, red and blue flags, in the order
		// FromSaveString reads them in RuleTests, and only fire is set.
		Assert.EndsWith(",1,0,0,0", StorageMap.GetEntryFor(map));
		Play.Type("wait 2");
		Assert.Null(Object.FindObjectOfType(typeof(AnimateAndDestroy)));

		// With fire, F turns the grey tile to the right of the player into colour.
		Assert.True(ColorUtilities.IsGreyscale(map.GetGameColorAt(map.centre_x + 1, map.centre_y)));
		Play.Type("F", "wait 2");
		Assert.False(ColorUtilities.IsGreyscale(map.GetGameColorAt(map.centre_x + 1, map.centre_y)));

		Play.Type("UpArrow", "wait 1", "UpArrow", "wait 1", "UpArrow", "wait 1", "UpArrow", "wait 1", "UpArrow", "wait 1", "LeftArrow", "wait 1", "C");
		Assert.True(Play.Player.HasRed());
		Assert.True(Play.Player.lyreInput.IsInProgress());
	}

	[Fact]
	public void FireSpreadsTheGroundColourOverTheMapUpToTheFillRate() {
		Play.StartGame();
		GameMap map = Play.Map;
		map.hasFire = true;
		// With the fill rate at 30, exactly 30 tiles get a fire node, and at least that many are
		// coloured.
		map.MAX_FILL_RATE = 30;
		Play.Type("F");

		int coloured = 0, nodes = 0;
		for (int x = 0; x < map.mapWidth; x++) {
			for (int y = 0; y < map.mapHeight; y++) {
				if (!ColorUtilities.IsGreyscale(map.GetGameColorAt(x, y))) coloured++;
				if (map.GetTileAt(x, y).HasScenery(typeof(FireNode))) nodes++;
			}
		}
		Assert.Equal(30, nodes);
		Assert.True(coloured >= 30);
		Assert.True(map.GetTileAt(map.centre_x + 1, map.centre_y).HasScenery(typeof(FireNode)));
	}

	[Fact]
	public void NotesNeedTheirColourPlayTheirSoundAndHoldBackFire() {
		Play.StartGame();
		GameMap map = Play.Map;
		AudioSource blue = Play.Named<AudioSource>("Note_Blue");
		// Without the blue colour, Z starts no note.
		Play.Type("Z");
		Assert.False(Play.Player.lyreInput.IsInProgress());

		map.hasBlue = map.hasFire = true;
		Play.Type("Z");
		Assert.True(Play.Player.lyreInput.IsInProgress());
		Assert.True(blue.isPlaying);
		// Fire is held back while the note plays: F puts no fire node on the player's tile.
		Play.Type("F");
		Assert.False(map.GetTileAt(map.centre_x, map.centre_y).HasScenery(typeof(FireNode)));
		Play.Type("wait 1.5");
		Assert.False(Play.Player.lyreInput.IsInProgress());
	}
}
