// The rules the game's classes carry: colours, the store and its round trips, the asset pool.
using System.IO;
using DopplerInteractive.TidyTileMapper.Utilities;
using UnityEngine;
using Xunit;

public class RuleTests {
	[Fact]
	public void ColourRules() {
		// Channels 0.01 apart count as grey, while channels 0.1 apart do not.
		Assert.True(ColorUtilities.IsGreyscale(new Color(0.5f, 0.51f, 0.5f)));
		Assert.False(ColorUtilities.IsGreyscale(new Color(0.5f, 0.6f, 0.5f)));
		Assert.True(ColorUtilities.IsStrong(new Color(0.9f, 0.2f, 0.1f), 0.4f));
		Assert.False(ColorUtilities.IsStrong(new Color(0.6f, 0.5f, 0.5f), 0.4f));
		Assert.False(ColorUtilities.IsStrong(Color.black, 0.4f));
		Assert.True(ColorUtilities.IsBlack(new Color(0.02f, 0.02f, 0.02f)));
		Assert.True(ColorUtilities.ApproximatelyEqual(Color.red, new Color(0.8f, 0.1f, 0.1f), 0.2f));
		Assert.False(ColorUtilities.ApproximatelyEqual(Color.red, new Color(0.8f, 0.3f, 0.1f), 0.2f));
		// Brightening by 0.5 moves each channel halfway to 1, so 0 becomes 0.5, and keeps alpha.
		// Darkening by 0.5 halves each channel.
		Assert.Equal(new Color(1f, 0.5f, 0.5f, 0.3f), ColorUtilities.BrightenColor(new Color(1f, 0f, 0f, 0.3f), 0.5f));
		Assert.Equal(new Color(0.5f, 0f, 0f, 1f), ColorUtilities.DarkenColor(Color.red, 0.5f));
		Assert.Equal(Color.cyan, ColorUtilities.FlipColor(Color.red));
		// Varying a grey with true keeps it grey, and from 0.5 it stays within 0.5 to 0.7.
		Color grey = ColorUtilities.VaryColor(new Color(0.5f, 0.5f, 0.5f), 0.2f, true);
		Assert.True(ColorUtilities.IsGreyscale(grey) && grey.r >= 0.5f && grey.r <= 0.7f);
		Color odd = new Color(0.123456f, 0.5f, 1f, 0.25f);
		// The string form uses none of these three characters and turns back into exactly the same
		// colour.
		string text = ColorUtilities.ColorToString(odd);
		Assert.DoesNotContain('|', text);
		Assert.DoesNotContain('~', text);
		Assert.DoesNotContain('^', text);
		Assert.Equal(odd, ColorUtilities.StringToColor(text));
	}

	[Fact]
	public void TheStoreKeepsEntriesAcrossStartsAndReportsAFileItCannotRead() {
		string data = Play.StartGame();
		GameMap map = Play.Map;
		PlayerStatistics.GetInstance().SetValue("Steps", 12.5f);
		StorageMap.RemoveSaveFor(map);
		Assert.False(StorageMap.HasEntryFor(map));
		StorageMap.SaveEntryFor(map);

		// Clearing the store and reinitialising the statistics reads them back from disk. This
		// gives the saved 12.5, 0 for a key never set, and the origin map entry with no colours.
		StorageMap.ClearInstance();
		PlayerStatistics.GetInstance().Initialize();
		Assert.Equal(12.5f, PlayerStatistics.GetInstance().GetValue("Steps"));
		Assert.Equal(0f, PlayerStatistics.GetInstance().GetValue("Unset"));
		Assert.Equal("0,0,0,0,0,0", StorageMap.GetEntryFor(map));

		// A corrupt PreviewLabs.json makes Initialize report through its failure callback.
		File.WriteAllText(Path.Combine(data, "PreviewLabs.json"), "{ not json");
		string failure = null;
		PreviewLabs.PlayerPrefs.Initialize(() => { }, () => { }, reason => failure = reason);
		Assert.NotNull(failure);
	}

	[Fact]
	public void AMalformedMapSaveStartsAtTheOrigin() {
		Play.StartGame();
		GameMap map = Play.Map;
		// A field that is not a number leaves the map at the origin. Two fields set only the
		// position, and six fields also set the fire, yellow, red and blue flags in that order.
		map.FromSaveString("5,x,1,1,1,1");
		Assert.Equal(0, map.world_x);
		map.FromSaveString("3,4");
		Assert.Equal(new[] { 3, 4 }, new[] { map.world_x, map.world_y });
		Assert.False(map.hasFire);
		map.FromSaveString("3,4,1,0,1,0");
		Assert.True(map.hasFire && map.hasYellow && !map.hasRed && !map.hasBlue);
	}

	[Fact]
	public void TheWorldComesBackFromItsSaveWithItsColoursAndObjects() {
		string data = Play.StartGame();
		// A tenth of a second after painting, the colour of world node (0, 0) is taken for
		// comparison after the restart on the same folder.
		Play.Map.SetColorAt(new Color(0.2f, 0.3f, 0.9f), Play.Map.centre_x, Play.Map.centre_y, 1, true);
		Play.Type("wait 0.1");
		WorldNode before = WorldMap.GetInstance().GetNodeAt(5, 7);
		Color painted = WorldMap.GetInstance().GetNodeAt(0, 0).color;

		Play.Start(data);
		WorldMap world = WorldMap.GetInstance();
		Assert.True(ColorUtilities.ApproximatelyEqual(painted, world.GetNodeAt(0, 0).color, 0.01f));
		Assert.Equal(before.boundObjectIndex, world.GetNodeAt(5, 7).boundObjectIndex);
		Assert.Equal(Scene.FirePickupID, world.GetNodeAt(2, 0).buriedObject);
		// Node (-1, -1) is the same object as node (63, 63), so the world wraps at 64 on each
		// axis.
		Assert.Same(world.GetNodeAt(63, 63), world.GetNodeAt(-1, -1));
	}

	[Fact]
	public void TheAssetPoolReusesHandedBackCopiesAndExpiresIdleOnes() {
		Play.StartGame();
		GameObject template = WorldDictionary.GetInstance().GetEntryFor(Scene.RockID).tileObject.gameObject;
		GameObject first = AssetPool.Instantiate(template);
		AssetPool.Destroy(first);
		Assert.False(first.activeSelf);
		// A handed-back copy is deactivated, and the next Instantiate of the same template gives
		// it out again.
		Assert.Same(first, AssetPool.Instantiate(template));

		AssetPool.Destroy(first);
		// After 4 s idle it still exists, and after one more second it has been destroyed.
		AssetPool.UpdatePool(4f);
		Assert.True(first != null);
		AssetPool.UpdatePool(1f);
		Assert.True(first == null);

		GameObject stranger = new GameObject("Not pooled");
		// An object the pool never made is destroyed outright.
		AssetPool.Destroy(stranger);
		Assert.True(stranger == null);
	}
}
