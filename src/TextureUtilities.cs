/*
 * Creates point-filtered, repeating ARGB32 textures and converts textures to and from base64 text
 * that holds PNG bytes.
 */
using UnityEngine;
using System;

public class TextureUtilities 
{
	public static Texture2D GetNewTexture(int width, int height)
	{
		Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.filterMode = FilterMode.Point;
		tex.wrapMode = TextureWrapMode.Repeat;
		return tex;
	}
	
	private static string rep = "*";
	
	private static string DelimitString(string str)
	{
		// Replaces every semicolon with rep; UndelimitString does the reverse.
		return str.Replace(";", rep);
	}
	
	private static string UndelimitString(string str)
	{
		return str.Replace(rep, ";");
	}
	
	public static Texture2D StringToTexture(string str)
	{
		// Text that is not valid base64 throws here, before any texture is made.
		byte[] convertedTexture = Convert.FromBase64String(str);
		Texture2D tex = GetNewTexture(WorldMap.GetInstance().worldWidth, WorldMap.GetInstance().worldHeight);
		// The texture starts at world-map size, but LoadImage resizes it to the decoded image's
		// size.
		tex.LoadImage(convertedTexture);
		return tex;
	}
	
	public static string TextureToString(Texture2D texture)
	{
		byte[] textureBytes = texture.EncodeToPNG();
		string str = Convert.ToBase64String(textureBytes);
		return str;
	}
}
