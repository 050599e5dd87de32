/*
 * Colour rules shared by the map, the objects and the weather: greyscale, strength and black
 * tests, comparisons, brightening, darkening, variation and inversion, and a text form of a colour
 * for save strings (it uses none of TileBoundObject's delimiters).
 */
using UnityEngine;
using System.Globalization;

public static class ColorUtilities {
	const float greyTolerance = 0.02f;
	const float blackTolerance = 0.05f;
	
	public static bool IsGreyscale(Color c){
		return Mathf.Abs(c.r - c.g) <= greyTolerance && Mathf.Abs(c.g - c.b) <= greyTolerance && Mathf.Abs(c.r - c.b) <= greyTolerance;
	}
	
	public static bool ApproximatelyEqual(Color a, Color b, float threshold){
		return Mathf.Abs(a.r - b.r) <= threshold && Mathf.Abs(a.g - b.g) <= threshold && Mathf.Abs(a.b - b.b) <= threshold;
	}
	
	public static Color BrightenColor(Color c, float amount){
		Color bright = Color.Lerp(c, Color.white, amount);
		bright.a = c.a;
		return bright;
	}
	
	public static Color DarkenColor(Color c, float amount){
		Color dark = Color.Lerp(c, Color.black, amount);
		dark.a = c.a;
		return dark;
	}
	
	// The same offset goes to every channel, so a grey stays grey; brightenOnly draws it from
	// 0 to amount instead of -amount to amount.
	public static Color VaryColor(Color c, float amount, bool brightenOnly){
		float offset = Random.Range(brightenOnly ? 0f : -amount, amount);
		return new Color(Mathf.Clamp01(c.r + offset), Mathf.Clamp01(c.g + offset), Mathf.Clamp01(c.b + offset), c.a);
	}
	
	public static Color FlipColor(Color c){
		return new Color(1 - c.r, 1 - c.g, 1 - c.b, c.a);
	}
	
	// Strong means saturated: (max - min) / max of the channels is at least the threshold.
	public static bool IsStrong(Color c, float threshold){
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		return max > 0 && (max - min) / max >= threshold;
	}
	
	public static bool IsBlack(Color c){
		return c.r <= blackTolerance && c.g <= blackTolerance && c.b <= blackTolerance;
	}
	
	public static string ColorToString(Color c){
		return string.Join(",", c.r.ToString(CultureInfo.InvariantCulture), c.g.ToString(CultureInfo.InvariantCulture),
			c.b.ToString(CultureInfo.InvariantCulture), c.a.ToString(CultureInfo.InvariantCulture));
	}
	
	public static Color StringToColor(string s){
		string[] parts = s.Split(',');
		return new Color(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture),
			float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
	}
}
