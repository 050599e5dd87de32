/*
 * Camera image effect that pixelates each frame. It copies the rendered image into a texture in
 * CPU memory, fills each block of x_interval by y_interval pixels with the colour of that block's
 * bottom-left pixel, uploads the result and blits it to the output. The block size is worked out
 * on the first frame, and again whenever the source size changes, from the source width and
 * newWidth. GetAverageColor, GetDominantColor and RationaliseColor are other ways to pick a
 * block's colour.
 */
using UnityEngine;

public class Pixelate : MonoBehaviour {

	public Texture2D texture;
	
	public int newWidth;
	
	Color[] colors;

	public int x_interval;
	public int y_interval;
	
	int x_overshoot;
	int y_overshoot;
	
	Color c;
	
	Vector3 avg = Vector3.zero;
	
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		if(texture == null || texture.width != src.width || texture.height != src.height)
		{
			texture = new Texture2D(src.width, src.height, TextureFormat.ARGB32, false);
			// For example, a 100 by 60 source with newWidth 12 gives square 8-pixel blocks, with
			// an overshoot of 4 on both axes for the narrower last block at each edge.
			x_interval = src.width / newWidth;
			y_interval = x_interval;
			x_overshoot = src.width % x_interval;
			y_overshoot = src.height % y_interval;
		}
		// ReadPixels reads from the active render target, so src must be made active first.
		RenderTexture.active = src;
		texture.ReadPixels(new Rect(0, 0, src.width, src.height), 0, 0);
		ProcessTexture(texture);
		texture.Apply();
		Graphics.Blit(texture, dest);
	}
	
	void Awake () 
	{
		
	}

	Texture2D ProcessTexture(Texture2D texture)
	{
		for(int i = 0; i < texture.width; i += x_interval)
		{
			for(int j = 0; j < texture.height; j += y_interval)
			{
				int w = x_interval;
				int h = y_interval;
				// In the example above, the block that starts at column 96 is cut to 4 pixels
				// wide.
				if(i == texture.width - x_overshoot)
				{
					w = x_overshoot;
				}
				if(j == texture.height - y_overshoot)
				{
					h = y_overshoot;
				}
				colors = new Color[w * h];
				// Blocks never overlap, so filling earlier blocks does not change the pixel read
				// here.
				c = texture.GetPixel(i, j);
				for(int k = 0; k < colors.Length; k++)
				{
					colors[k] = c;
				}
				texture.SetPixels(i, j, w, h, colors);
			}
		}
		return texture;
	}
	
	Color GetAverageColor(Color[] colors)
	{
		avg = Vector3.zero;
		for(int i = 0; i < colors.Length; i++)
		{
			avg.x += colors[i].r;
			avg.y += colors[i].g;
			avg.z += colors[i].b;
		}
		// The mean of each channel; for example, sums of (2, 2, 0) over four pixels give (0.5, 0.5, 0).
		avg = avg / colors.Length;
		return new Color(avg.x, avg.y, avg.z);
	}
	
	Color GetDominantColor(Color[] colors)
	{
		Color modeColor = colors[0];
		// Colours are compared after rounding, so close shades count as one. Each shade is counted
		// with a full pass, and the original pixel of the most frequent shade is returned. Clear
		// matches no rounded shade, whose alpha is 1, so the first pixel's shade is counted too.
		Color currentColor = Color.clear;
		int modeVal = 0;
		for(int i = 0; i < colors.Length; i++)
		{
			Color testColor = RationaliseColor(colors[i]);
			if(testColor == currentColor)
			{
				continue;
			}
			int counterMax = 0;
			for(int j = 0; j < colors.Length; j++)
			{
				Color counterColor = RationaliseColor(colors[j]);
				if(counterColor == testColor)
				{
					counterMax++;
				}
			}
			if(counterMax > modeVal)
			{
				modeVal = counterMax;
				currentColor = testColor;
				modeColor = colors[i];
			}
		}
		return modeColor;
	}
	
	Color RationaliseColor(Color col)
	{
		// Starting from white keeps alpha at 1; each channel rounds to two decimals, so 0.456
		// becomes 0.46.
		Color newCol = Color.white;
		newCol.r = (float)System.Math.Round(col.r, 2);
		newCol.g = (float)System.Math.Round(col.g, 2);
		newCol.b = (float)System.Math.Round(col.b, 2);
		return newCol;
	}
}
