/*
 * Holds a flat pixel array with its width and height so pixels can be looked up by coordinate.
 */
using UnityEngine;

    internal class BitString 
	{
		public int val;
		public int len;
	}
	
    public class BitmapData 
	{
		public BitmapData(Color[] _pixels, int _width, int _height)
		{
			height=_height;
			width=_width;
			pixels=_pixels;
		}
		
		public BitmapData(Texture2D texture) 
		{
			height = texture.height;
			width = texture.width;
			pixels = texture.GetPixels();
		}

		public Color getPixelColor(int x, int y)
		{	
			
			// Out-of-range coordinates are clamped to the nearest edge; e.g. (-3, height + 2)
			// reads pixel (0, height - 1).
			if(x >= width)x = width -1;
			if(y >= height)y = height -1;
			if(x<0)x=0;
			if(y<0)y=0;
				
			return pixels[y*width+x];		
		}

		
		public int height;
		public int width;
		private Color[] pixels;
		
		
	}
