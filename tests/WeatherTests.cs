// Jobs 17-22: weather that follows the ground, quality levels and camera effects (projectile paint, job 23, is played in PaintTests).
using System.Linq;
using UnityEngine;
using Xunit;

public class WeatherTests {
	/// <summary>
	/// The controller is looked up again on every use, so each test sees the instance from the
	/// scene its own StartGame built.
	/// </summary>
	static WeatherController Weather { get { return Object.FindObjectOfType<WeatherController>(); } }

	static string[] Active() { return Weather.activeEffects.Select(e => e.GetWeatherName()).ToArray(); }

	/// <summary>
	/// First throws if no active effect has that type, so a missing effect fails the test at the
	/// lookup.
	/// </summary>
	static T Effect<T>() where T : WeatherEffect { return Weather.activeEffects.OfType<T>().First(); }

	[Fact]
	public void WeatherBeginsAndEndsWithTheGroundColour() {
		Play.StartGame();
		GameMap map = Play.Map;
		// One step right starts fog, and stepping back starts rain. Rain also switches on the
		// renderer's fog.
		Play.Type("RightArrow", "wait 1");
		Assert.Equal(new[] { "Fog" }, Active());
		Play.Type("LeftArrow", "wait 0.5");
		Assert.Equal(new[] { "Rain" }, Active());
		Assert.True(RenderSettings.fog);

		// Processing the colour already under the player again leaves a single effect and adds no
		// duplicate.
		Weather.ProcessColor(map.GetWorldColorAt(map.world_x, map.world_y), map.GetMeshObject().transform);
		Assert.Single(Active());
		// One step up turns render fog off and brings in fog. By the second step up, fog is the
		// only effect left.
		Play.Type("UpArrow", "wait 0.5");
		Assert.False(RenderSettings.fog);
		Assert.Contains("Fog", Active());
		Play.Type("UpArrow", "wait 0.5");
		Assert.Equal(new[] { "Fog" }, Active());

		// Rain that ends while the player stands still finishes once its particles are gone.
		Weather.ProcessColor(Scene.RainBlue, map.GetMeshObject().transform);
		Play.Type("wait 0.5");
		Weather.ProcessColor(Color.grey, map.GetMeshObject().transform);
		Play.Type("wait 1");
		Assert.DoesNotContain("Rain", Active());
	}

	[Fact]
	public void RainPlaysTheQualitySystemAndDriftsAgainstTheWalk() {
		Play.StartGame();
		GameMap map = Play.Map;
		// This is the same walk as in the test above, which ends standing in rain.
		Play.Type("RightArrow", "wait 1", "LeftArrow", "wait 0.5");
		ParticleWeather rain = Effect<ParticleWeather>();
		// At the starting quality the high-quality particle system plays and the low-quality one
		// stays stopped.
		Assert.True(rain.weatherParticle_highQuality.isPlaying);
		Assert.False(rain.weatherParticle_lowQuality.isPlaying);

		Play.Type("RightArrow", "wait 0.04");
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[rain.weatherParticle.particleCount];
		rain.weatherParticle.GetParticles(particles);
		// While walking right, at least one particle moves sideways at -1 / walkSpeed, against the
		// direction of the walk.
		Assert.Contains(particles, p => p.velocity.x == -1f / Play.Player.walkSpeed);

		// Setting Low swaps which particle system plays. The test restores High because the
		// optimizer is a shared instance, and its level would otherwise carry into other tests.
		PlatformOptimizer.GetInstance().SetToQuality(PlatformOptimizer.QualityLevel.Low);
		Assert.True(rain.weatherParticle_lowQuality.isPlaying);
		Assert.False(rain.weatherParticle_highQuality.isPlaying);
		PlatformOptimizer.GetInstance().SetToQuality(PlatformOptimizer.QualityLevel.High);
	}

	[Fact]
	public void FogDriftsOverACopyOfTheGroundWithOneNoiseTexture() {
		Play.StartGame();
		FogWeather fog = Effect<FogWeather>();
		Texture noise = fog.material.mainTexture;
		// The noise texture is made at the ground texture's width.
		Assert.Equal(Play.Map.GetGroundTexture().width, noise.width);
		Assert.NotNull(fog.GetComponentInChildren<MeshRenderer>());
		float offset = fog.material.mainTextureOffset.x;
		Play.Type("wait 1");
		// The fog's texture offset moves 0.25 along x per second.
		Assert.Equal(offset + 0.25f, fog.material.mainTextureOffset.x, 2);

		Weather.ProcessColor(Scene.RainBlue, Play.Map.GetMeshObject().transform);
		Play.Type("wait 0.1");
		Weather.ProcessColor(Color.grey, Play.Map.GetMeshObject().transform);
		// Fog that starts again after rain reuses the same noise texture object rather than
		// building a new one.
		Assert.Same(noise, Effect<FogWeather>().material.mainTexture);
	}

	[Fact]
	public void HillsBuildAStripColouredByTheTilesAndFollowTheMap() {
		Play.StartGame();
		GameMap map = Play.Map;
		// Tile (0, 0) is painted green, and then the same green is passed to the controller, which
		// brings up the hills effect.
		map.SetColorAt(new Color(0.2f, 0.8f, 0.2f), 0, 0, 0, true);
		Weather.ProcessColor(new Color(0.2f, 0.8f, 0.2f), map.GetMeshObject().transform);
		Play.Type("wait 0.1");
		ProceduralScenery hills = Effect<ProceduralScenery>();
		Assert.Equal(map.GetTileAt(0, 0).position, hills.transform.position);
		Mesh mesh = hills.GetComponent<MeshFilter>().mesh;
		// Each row holds 2 vertices per granularity step across the mapWidth - 1 gaps between
		// tiles. For example, granularity 4 on a 10 by 10 map gives 2 * 4 * 9 * 10 = 720.
		Assert.Equal(2 * hills.granularity * (map.mapWidth - 1) * map.mapHeight, mesh.vertexCount);
		// Held still, the first row's raised vertices climb the curve evenly, across tile edges too.
		hills.updateRate = 0;
		Play.Type("wait 0.1");
		Vector3[] vertices = mesh.vertices;
		// Odd indices are the raised vertices. Stepping by 2 compares each one with the previous
		// raised vertex, and any jump of 0.06 or more, including one at a tile edge, fails the
		// test.
		for (int i = 3; i < 2 * hills.granularity * (map.mapWidth - 1); i += 2)
			Assert.True(Mathf.Abs(vertices[i].y - vertices[i - 2].y) < 0.06f);
		Assert.Equal(1f, hills.colorMapping[0].ColorSetAlpha());
		Assert.Equal(0f, hills.colorMapping[5].ColorSetAlpha());
	}

	[Fact]
	public void QualityLevelsSwapMaterialsGroundAndShadows() {
		Play.StartGame();
		GameMap map = Play.Map;
		Light sun = Object.FindObjectOfType<Light>();
		sun.shadows = LightShadows.Soft;
		// The renderer comes from a random scenery tile's object. Its material name shows which
		// quality variant is in use.
		Renderer bark = map.GetRandomGameTile(typeof(SceneryObject)).GetBoundObject().GetComponentInChildren<MeshRenderer>();
		// Low changes four things at once: it swaps in the low bark material and the low ground
		// material, keeps the ground texture on that material, and turns off the sun's shadows.
		PlatformOptimizer.GetInstance().SetToQuality(PlatformOptimizer.QualityLevel.Low);
		Assert.Equal("Bark Low", bark.sharedMaterial.name);
		Assert.Same(map.lowQuality_material, map.material);
		Assert.Same(map.material, map.GetMeshObject().GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Same(map.GetGroundTexture(), map.material.mainTexture);
		Assert.Equal(LightShadows.None, sun.shadows);
		// Medium already uses the high ground material but a medium bark material.
		PlatformOptimizer.GetInstance().SetToQuality(PlatformOptimizer.QualityLevel.Medium);
		Assert.Equal("Bark Medium", bark.sharedMaterial.name);
		Assert.Same(map.highQuality_material, map.material);
		PlatformOptimizer.GetInstance().SetToQuality(PlatformOptimizer.QualityLevel.High);
		Assert.Equal("Bark High", bark.sharedMaterial.name);
	}

	[Fact]
	public void CameraEffectsPixelateTiltAndAnimateASpriteSheet() {
		Play.StartGame();
		Camera camera = Camera.main;
		// The main camera's projection carries a 0.1 term at row 1, column 2, which shifts the
		// view vertically.
		Assert.Equal(0.1f, camera.projectionMatrix[1, 2]);

		Texture2D frame = new Texture2D(100, 60, TextureFormat.ARGB32, false);
		for (int x = 0; x < 100; x++)
			for (int y = 0; y < 60; y++) frame.SetPixel(x, y, new Color(x / 100f, y / 60f, 0f));
		RenderTexture source = new RenderTexture(100, 60, 0), output = new RenderTexture(100, 60, 0);
		Graphics.Blit(frame, source);
		camera.GetComponent<Pixelate>().newWidth = 12;
		// With newWidth 12 on a 100-pixel frame the block is 8 pixels (100 / 12 truncated). Each
		// output pixel copies its block's lower-left source pixel, so (15, 23) reads (8, 16) and
		// (99, 59) reads (96, 56).
		EngineHost.Render(camera, source, output);
		RenderTexture.active = output;
		Texture2D result = new Texture2D(100, 60, TextureFormat.ARGB32, false);
		result.ReadPixels(new Rect(0, 0, 100, 60), 0, 0);
		Assert.Equal(frame.GetPixel(8, 16), result.GetPixel(15, 23));
		Assert.Equal(frame.GetPixel(96, 56), result.GetPixel(99, 59));

		GameObject sprite = new GameObject("Sprite");
		sprite.SetActive(false);
		FrameAnimation sheet = sprite.AddComponent<FrameAnimation>();
		sheet.targetMaterial = new Material();
		sheet.frameCount = 8;
		sheet.offsetRate = new Vector2(0.25f, 0.25f);
		sprite.SetActive(true);
		// The sheet starts at offset (0, 0.75). After just over half a second it is at (0.25,
		// 0.5), and by 0.81 seconds its texture scale has become zero.
		Assert.Equal(new Vector2(0f, 0.75f), sheet.targetMaterial.mainTextureOffset);
		Play.Type("wait 0.51");
		Assert.Equal(new Vector2(0.25f, 0.5f), sheet.targetMaterial.mainTextureOffset);
		Play.Type("wait 0.3");
		Assert.Equal(Vector2.zero, sheet.targetMaterial.mainTextureScale);
	}
}

/// <summary>
/// Sizes an array to the largest colour index plus one, lets ColorSet fill it, and returns the
/// alpha at the mapping's first index.
/// </summary>
static class ColorMappingAlpha {
	public static float ColorSetAlpha(this ProceduralScenery.ColorMapping mapping) {
		Color[] colors = new Color[mapping.colorIndices.Max() + 1];
		mapping.ColorSet(colors);
		return colors[mapping.colorIndices[0]].a;
	}
}
