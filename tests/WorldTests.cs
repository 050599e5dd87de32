// Jobs 15-16: tile-bound objects' life cycle and the map's queries and spawns, in the scene's world.
using System;
using UnityEngine;
using Xunit;

public class WorldTests {
	/// <summary>
	/// Scans every tile and returns the first one whose bound object's name starts with the prefix,
	/// or null if none does.
	/// </summary>
	static GameTile TileOf(string name) {
		GameMap map = Play.Map;
		for (int x = 0; x < map.mapWidth; x++)
			for (int y = 0; y < map.mapHeight; y++)
				if (map.GetTileAt(x, y).HasBoundObject() && map.GetTileAt(x, y).GetBoundObject().name.StartsWith(name)) return map.GetTileAt(x, y);
		return null;
	}

	/// <summary>
	/// Takes a tile's object out and back in the same way the world does. It unbinds it, removes
	/// it, fetches an object by the same ID from the dictionary, adds it at the tile's world
	/// coordinates and binds it again.
	/// </summary>
	static TileBoundObject Respawn(GameTile tile) {
		TileBoundObject old = tile.GetBoundObject();
		int id = old.objectID;
		tile.UnbindObject();
		old.RemoveFromWorld();
		TileBoundObject again = WorldDictionary.GetInstance().GetObjectForID(id);
		int wx, wy;
		Play.Map.MapToWorldCoordinates(tile.x, tile.y, out wx, out wy);
		again.AddToWorld(Play.Map, WorldMap.GetInstance(), id, wx, wy);
		tile.BindObject(again, false);
		return again;
	}

	[Fact]
	public void ObjectsAppearIdleTakeNamesAndColoursAndComeBackFromTheirSave() {
		Play.StartGame();
		GameTile tile = TileOf("Tree");
		TileBoundObject tree = tile.GetBoundObject();
		string name = tree.objectName;
		// A tree's name is one of three fixed choices.
		Assert.Contains(name, new[] { "Old Oak", "Tall Pine", "Weeping Willow" });
		Color[] colors = { Color.red, Color.green, Color.blue, Color.yellow };
		// Colours go to the colourable components in order, so component 1 takes the second
		// colour, green.
		tree.ColorObject(colors, true, true);
		Assert.Equal(Color.green, tree.GetComponent<ColorableEntity>().colorableComponents[1].material.color);

		// Colours and name survive the respawn. The object returns playing "Appear" and is idling
		// a second later.
		TileBoundObject again = Respawn(tile);
		Assert.Equal(colors, again.GetObjectColors());
		Assert.Equal(name, again.objectName);
		Assert.True(again.animationTarget.animation.IsPlaying("Appear"));
		Play.Type("wait 1");
		Assert.True(again.IsIdling());
	}

	[Fact]
	public void ColourProcessorsAndExtraColourablesTakeTheColour() {
		Play.StartGame();
		TileBoundObject tree = TileOf("Tree").GetBoundObject();
		// With pre-processing on, an inverting processor turns red into cyan. The extra colourable
		// added to the tree receives the processed colour too.
		tree.preProcessColor = true;
		tree.colorProcessors = new[] { new TileBoundObject.ColorProcessor { invertColor = true } };
		ColorableEntity extra = tree.GetComponentInChildren<GroundLight>().gameObject.AddComponent<ColorableEntity>();
		extra.colorableComponents = new Renderer[] { extra.gameObject.AddComponent<MeshRenderer>() };
		extra.colorableComponents[0].sharedMaterial = new Material();
		tree.additionalColorable = new[] { extra };
		extra.gameObject.AddComponent<UnwrappableObject>().colorableEntity = extra;
		tree.ColorObject(new[] { Color.red }, false, true);
		Assert.Equal(Color.cyan, tree.GetObjectColor());
		Assert.Equal(Color.cyan, extra.colorableComponents[0].material.color);
	}

	[Fact]
	public void SaveStringsRoundTripAndToleratePartsMissing() {
		Play.StartGame();
		TileBoundObject tree = TileOf("Tree").GetBoundObject();
		tree.ColorObject(new[] { new Color(0.25f, 0.5f, 0.75f, 1f) }, false, true);
		string name = tree.objectName;
		// The save string restores the colour and name after the object has been recoloured black.
		string saved = tree.ToSaveString();
		tree.ColorObject(new[] { Color.black }, false, true);
		tree.FromSaveString(saved);
		Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), tree.GetObjectColor());
		Assert.Equal(name, tree.objectName);

		// An empty string leaves the object uncoloured, and a malformed "~x" leaves the name IDs
		// null instead of throwing.
		tree.FromSaveString("");
		Assert.False(tree.IsColored());
		tree.FromSaveString("~x");
		Assert.Null(tree.objectNameIDs);
	}

	[Fact]
	public void ObjectsFaceLinkCellsReplaceAndUnwrap() {
		Play.StartGame();
		GameMap map = Play.Map;
		TileBoundObject rock = TileOf("Rock").GetBoundObject();
		// Facing +x turns the object to a yaw of 90 degrees.
		rock.FaceDirection(new Vector2(1, 0));
		Assert.Equal(90f, rock.transform.localEulerAngles.y, 3);

		GameTile tile = map.GetNearestFreetile(map.centre_x, map.centre_y);
		GameTile right = map.GetTileAt(tile.x + 1, tile.y);
		// The right-hand tile is freed first, so binding a width-2 object on its left can also
		// occupy it.
		right.UnbindObject();
		TileBoundObject wide = map.SpawnPickupObject(Scene.FirePickupID, tile.x, tile.y, false);
		wide.objectWidth = 2;
		tile.BindObject(wide, false);
		Assert.True(right.IsOccupied());
		Assert.Same(wide, right.GetActiveObject());

		TileBoundObject other = WorldDictionary.GetInstance().GetObjectForID(Scene.RedPickupID);
		// Replacing binds the new object to the tile, frees the second tile the wide object held,
		// and deactivates the old object.
		wide.ReplaceWith(other);
		Assert.Same(other, tile.GetBoundObject());
		Assert.False(right.IsOccupied());
		Assert.False(wide.gameObject.activeSelf);

		GameObject wrapped = new GameObject("Wrapped");
		wrapped.transform.parent = other.transform;
		UnwrappableObject unwrappable = wrapped.AddComponent<UnwrappableObject>();
		// Unwrapping activates children that carry UnwrappableObject, and closing hides them
		// again.
		other.UnwrapObject();
		Assert.True(wrapped.activeSelf);
		other.CloseObject();
		Assert.False(wrapped.activeSelf);
	}

	[Fact]
	public void ObjectsLeavingTheMapSinkAndComeBackWhenTheWorldWraps() {
		Play.StartGame();
		GameMap map = Play.Map;
		GameTile edge = null;
		// Finds the first object in column 0, the one a step right pushes off the map.
		for (int y = 0; y < map.mapHeight && edge == null; y++)
			if (map.GetTileAt(0, y).HasBoundObject()) edge = map.GetTileAt(0, y);
		TileBoundObject leaving = edge.GetBoundObject();
		float height = leaving.transform.position.y;
		int worldX = leaving.world_x, worldY = leaving.world_y;
		Play.Type("RightArrow", "wait 0.45");
		Assert.False(edge.HasBoundObject());
		// Once off the map the object sinks, and after a further second it is deactivated.
		Assert.True(leaving.transform.position.y < height);
		Play.Type("wait 1");
		Assert.False(leaving.gameObject.activeSelf);

		Play.Type("LeftArrow", "wait 1");
		int x, y2;
		// Stepping back left brings the object's world cell into column 0 again, and the tile has
		// an object bound once more.
		map.WorldToMapCoordinates(worldX, worldY, out x, out y2);
		Assert.Equal(0, x);
		Assert.True(map.GetTileAt(x, y2).HasBoundObject());

		int objects = WorldObjects();
		Play.Type("RightArrow 6", "wait 1");
		Assert.True(map.world_x > 10);
		// After six more steps right the world holds one more object than before.
		Assert.Equal(objects + 1, WorldObjects()); // and the fire pickup, dug up at (2, 0) on the way
	}

	/// <summary>
	/// Counts nodes in the 64 by 64 world whose bound object index is above the player's ID.
	/// </summary>
	static int WorldObjects() {
		int count = 0;
		for (int x = 0; x < 64; x++)
			for (int y = 0; y < 64; y++)
				if (WorldMap.GetInstance().GetNodeAt(x, y).boundObjectIndex > Scene.PlayerID) count++;
		return count;
	}

	[Fact]
	public void MapQueriesAndSpawnsFindFreeTilesAndWrapCoordinates() {
		Play.StartGame();
		GameMap map = Play.Map;
		int cx = map.centre_x, cy = map.centre_y, wx, wy, mx, my;
		map.MapToWorldCoordinates(cx - 3, cy - 2, out wx, out wy);
		// Three tiles left and two down from the centre wrap to world cell (61, 62). Converting
		// back returns the same map tile.
		Assert.Equal(new[] { 61, 62 }, new[] { wx, wy });
		map.WorldToMapCoordinates(wx, wy, out mx, out my);
		Assert.Equal(new[] { cx - 3, cy - 2 }, new[] { mx, my });

		// The player's own centre tile, a column off the map and a rock tile are all blocked.
		Assert.False(map.CanMoveTo(cx, cy, Play.Player));
		Assert.False(map.CanMoveTo(-1, cy, Play.Player));
		GameTile rock = TileOf("Rock");
		Assert.False(map.CanMoveTo(rock.x, rock.y, Play.Player));
		Assert.False(map.IsWalkable(rock.x, rock.y, 0, Play.Player));

		GameTile free = map.GetNearestFreetile(cx, cy);
		Assert.False(free.IsOccupied());
		// The nearest free tile to the centre is exactly one tile away.
		Assert.Equal(1f, Vector2.Distance(new Vector2(cx, cy), new Vector2(free.x, free.y)));
		TileBoundObject pickup = map.SpawnPickupObject(Scene.BluePickupID, free.x, free.y);
		// A pickup on a tile does not block movement onto it.
		Assert.True(map.CanMoveTo(free.x, free.y, Play.Player));
		Assert.Same(free, map.GetAdjacentTile(cx, cy, typeof(PickupObject)));
		Assert.Same(free, map.GetRandomGameTile(typeof(PickupObject)));
		Assert.Null(map.GetRandomGameTile(typeof(Critter)));
		// Spawning onto a tile that is already taken places the second pickup on another tile.
		TileBoundObject second = map.SpawnPickupObject(Scene.RedPickupID, free.x, free.y);
		Assert.NotSame(free, second.GetParentTile());
		GameTile reserved = second.GetParentTile();
		reserved.UnbindObject();
		// A reserved tile counts as occupied and blocks movement even with nothing bound to it.
		reserved.reserved = true;
		Assert.True(reserved.IsOccupied());
		Assert.False(map.CanMoveTo(reserved.x, reserved.y, Play.Player));

		map.SpawnCritterAt(free.x, free.y);
		GameTile critter = map.GetRandomGameTile(typeof(Critter));
		Assert.False(map.CanMoveTo(critter.x, critter.y, Play.Player));
		// A critter spawns within two tiles of the point asked for and blocks movement.
		Assert.True(Math.Abs(critter.x - free.x) <= 2 && Math.Abs(critter.y - free.y) <= 2);
		critter.RemoveObjectFromWorld();
		// Spawning at the corner keeps the critter on the map, within one tile of (0, 0).
		map.SpawnCritterAt(0, 0);
		critter = map.GetRandomGameTile(typeof(Critter));
		Assert.True(critter.x <= 1 && critter.y <= 1);

		Assert.False(map.CovenantHasBeenMade() || map.HasDecryptedHistory());
		// The covenant reads as made once the player statistic under COVENANT_KEY is set; history
		// is flagged separately.
		PlayerStatistics.GetInstance().SetValue(map.COVENANT_KEY, 1f);
		map.SetDecryptedHistory();
		Assert.True(map.CovenantHasBeenMade() && map.HasDecryptedHistory());
	}
}
