// Jobs 25-28: the utilities as the game's other scripts call them, with their comments' examples.
using System;
using UnityEngine;
using Xunit;

public class UtilityTests {
	/// <summary>
	/// Each call resets the engine host and makes a new WorldMap of the given size. Later calls
	/// replace the world, which is how the direction checks below switch from a 10 by 10 world to a
	/// 64 by 32 one partway through.
	/// </summary>
	static void World(int width, int height) {
		EngineHost.Reset();
		WorldMap world = new GameObject("World").AddComponent<WorldMap>();
		world.worldWidth = width;
		world.worldHeight = height;
	}

	/// <summary>
	/// Textures are written as base64 text and read back at their own size, and text that is not
	/// valid base64 is rejected.
	/// </summary>
	[Fact]
	public void TexturesTravelAsBase64PngAtTheirOwnSize() {
		World(64, 64);
		Texture2D texture = TextureUtilities.GetNewTexture(3, 2);
		Assert.Equal(FilterMode.Point, texture.filterMode);
		Assert.Equal(TextureWrapMode.Repeat, texture.wrapMode);
		texture.SetPixel(2, 1, new Color(1f, 0f, 0.2f, 1f));
		string text = TextureUtilities.TextureToString(texture);
		// The decoded bytes must open with the four-byte PNG signature, so the string carries a
		// PNG file and not raw pixel data.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Convert.FromBase64String(text)[..4]);

		Texture2D back = TextureUtilities.StringToTexture(text);
		Assert.Equal(new[] { 3, 2 }, new[] { back.width, back.height });
		// The colour is compared within 0.01 rather than exactly, so small rounding in the stored
		// channels during the PNG round trip still passes.
		Assert.True(ColorUtilities.ApproximatelyEqual(new Color(1f, 0f, 0.2f), back.GetPixel(2, 1), 0.01f));
		Assert.Throws<FormatException>(() => TextureUtilities.StringToTexture("not base64!"));
	}

	[Fact]
	public void MapUtilitiesDirectionsWrapFadesAndNumbers() {
		World(10, 10);
		// North is +y here: NorthWest is (-1, 1), and None gives the zero vector.
		Assert.Equal(new Vector2(-1f, 1f), MapUtilities.DirectionToVector(CardinalDirection.NorthWest));
		Assert.Equal(Vector2.zero, MapUtilities.DirectionToVector(CardinalDirection.None));
		Assert.Equal("SouthEast", MapUtilities.DirectionToString(CardinalDirection.SouthEast));
		// Direction is taken along the shorter way round the wrapping world. On a width of 10,
		// going from x 1 to x 9 is +8, which is more than half the width, so it wraps to -2 and
		// reads West.
		Assert.Equal(CardinalDirection.West, MapUtilities.DirectionBetweenPoints(new Vector2(1, 5), new Vector2(9, 5)));
		Assert.Equal(CardinalDirection.East, MapUtilities.DirectionBetweenPoints(new Vector2(9, 5), new Vector2(1, 5)));
		Assert.Equal(CardinalDirection.South, MapUtilities.DirectionBetweenPoints(new Vector2(5, 1), new Vector2(5, 9)));
		// Equal points give a zero offset, and that falls in the East sector.
		Assert.Equal(CardinalDirection.East, MapUtilities.DirectionBetweenPoints(new Vector2(3, 3), new Vector2(3, 3)));
		World(64, 32);
		// On 64 by 32, dx = 44 wraps to -20 and dy = 12 stays, because it is under half of 32. The
		// angle is about 149 degrees, which is NorthWest, the same as the unwrapped offset on the
		// next line.
		Assert.Equal(CardinalDirection.NorthWest, MapUtilities.DirectionBetweenPoints(new Vector2(19, 10), new Vector2(63, 22)));
		Assert.Equal(CardinalDirection.NorthWest, MapUtilities.DirectionBetweenPoints(new Vector2(40, 10), new Vector2(20, 22)));
		// dx = -40 wraps to +24 and dy = 12, about 27 degrees, so NorthEast. On the next line dy =
		// 18 wraps to -14 with dx = 8, about -60 degrees, so SouthEast.
		Assert.Equal(CardinalDirection.NorthEast, MapUtilities.DirectionBetweenPoints(new Vector2(60, 10), new Vector2(20, 22)));
		Assert.Equal(CardinalDirection.SouthEast, MapUtilities.DirectionBetweenPoints(new Vector2(10, 12), new Vector2(18, 30)));
		// The points sit exactly on the 22.5-degree sector edges. At -157.5 the result is West and
		// at -112.5 it is SouthWest, so an exact edge on the negative side goes to the
		// neighbouring sector with the more negative centre.
		float edge = -(float)Math.Tan(Math.PI / 8);
		Assert.Equal(-157.5f, MapUtilities.AngleBetween(Vector2.zero, new Vector2(-1f, edge)));
		Assert.Equal(CardinalDirection.West, MapUtilities.DirectionBetweenPoints(Vector2.zero, new Vector2(-1f, edge)));
		Assert.Equal(-112.5f, MapUtilities.AngleBetween(Vector2.zero, new Vector2(edge, -1f)));
		Assert.Equal(CardinalDirection.SouthWest, MapUtilities.DirectionBetweenPoints(Vector2.zero, new Vector2(edge, -1f)));

		// WrapNumber folds any integer into 0 up to the modulus minus one. For example, 7 gives 2,
		// -3 gives 2 and -5 gives 0.
		Assert.Equal(2, MapUtilities.WrapNumber(7, 5));
		Assert.Equal(2, MapUtilities.WrapNumber(-3, 5));
		Assert.Equal(0, MapUtilities.WrapNumber(-5, 5));
		Assert.Equal(4, MapUtilities.WrapNumber(4, 5));
		float alpha;
		// The point is at distance 5, inside radius 9, and alpha comes out as 0.5. At distance 11,
		// outside the radius, alpha goes negative.
		Assert.True(MapUtilities.IsWithinRadius(Vector3.zero, new Vector3(3, 0, 4), 9, out alpha));
		Assert.Equal(0.5f, alpha);
		Assert.False(MapUtilities.IsWithinRadius(Vector3.zero, new Vector3(11, 0, 0), 9, out alpha));
		Assert.True(alpha < 0f);
		// The angle is in degrees from +x toward +y: 2 units at 90 degrees from (1, 1) reaches (1,
		// 3).
		Vector2 point = MapUtilities.GetPointAlongLine(new Vector2(1, 1), 2, 90);
		Assert.Equal(1f, point.x, 4);
		Assert.Equal(3f, point.y, 4);
		// The result is the first point minus the second: (3, 1) - (1, 2) = (2, -1).
		Assert.Equal(new Vector2(2, -1), MapUtilities.GetDirectionBetween(new Vector2(3, 1), new Vector2(1, 2)));
		// The result is the power of two at or above the input, and never below 2. So 5 gives 8,
		// 32 stays 32, and 1 gives 2.
		Assert.Equal(8, MapUtilities.GetNearestPowerOfTwo(5));
		Assert.Equal(2, MapUtilities.GetNearestPowerOfTwo(1));
		Assert.Equal(32, MapUtilities.GetNearestPowerOfTwo(32));
		float mB, kB;
		// The 512 characters count as 1024 bytes, two per character. That gives kB = 1024 / 1024 =
		// 1 and mB = 1024 / 1024000. A null string gives zero.
		MapUtilities.GetStringSize(new string('a', 512), out mB, out kB);
		Assert.Equal(1f, kB);
		Assert.Equal(1024f / 1024000f, mB);
		MapUtilities.GetStringSize(null, out mB, out kB);
		Assert.Equal(0f, kB);
		Assert.Equal(1, MapUtilities.BoolToInt(true));
		Assert.True(MapUtilities.IntToBool(1));
		// Only 1 reads as true; 2 does not.
		Assert.False(MapUtilities.IntToBool(2));
	}

	[Fact]
	public void TangentsFollowTheUvsAndMarkMirroredOnes() {
		// Two triangles share the same positions and up normals. The second one mirrors u, so its
		// u runs toward -x.
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 0, 1), Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
		mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up, Vector3.up, Vector3.up };
		mesh.uv = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1), Vector2.zero, new Vector2(-1, 0), new Vector2(0, 1) };
		mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
		TangentSolver.calculateMeshTangents(mesh);
		// The unmirrored triangle gets tangent +x with w = -1. The mirrored one gets -x with w =
		// +1, so w carries the handedness.
		Assert.Equal(new Vector4(1, 0, 0, -1), mesh.tangents[0]);
		Assert.Equal(new Vector4(-1, 0, 0, 1), mesh.tangents[3]);
	}

	[Fact]
	public void BitmapBytesAndArraysKeepTheirBounds() {
		Texture2D texture = new Texture2D(4, 3, TextureFormat.ARGB32, false);
		texture.SetPixel(0, 2, Color.red);
		BitmapData bitmap = new BitmapData(texture);
		// Out-of-range coordinates clamp to the edges of the 4 by 3 bitmap: (-3, 5) reads (0, 2),
		// and (9, -1) reads (3, 0).
		Assert.Equal(Color.red, bitmap.getPixelColor(-3, 3 + 2));
		Assert.Equal(texture.GetPixel(3, 0), bitmap.getPixelColor(9, -1));

		ByteArray bytes = new ByteArray();
		bytes.writeByte(7);
		bytes.writeByte(200);
		// GetAllBytes returns only what has been written, keeps 200 as an unsigned byte, and grows
		// with later writes.
		Assert.Equal(new byte[] { 7, 200 }, bytes.GetAllBytes());
		bytes.writeByte(1);
		Assert.Equal(new byte[] { 7, 200, 1 }, bytes.GetAllBytes());

		// The grid is 3 wide and 2 high. A write outside it is ignored, and reads outside it
		// return null instead of throwing.
		IndexedMultiArray<string> cells = new IndexedMultiArray<string>(3, 2);
		cells.SetItemAt(2, 1, "corner");
		cells.SetItemAt(3, 0, "outside");
		Assert.Equal("corner", cells.GetItemAt(2, 1));
		Assert.Null(cells.GetItemAt(3, 0));
		Assert.Null(cells.GetItemAt(-1, 1));
		Assert.Null(cells.GetItemAt(0, 2));
	}
}
