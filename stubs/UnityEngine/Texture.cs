// Stand-in for Unity's Texture, Texture2D, RenderTexture, Graphics and Material: textures keep
// real Color pixels (row 0 at the bottom), PNG goes through the Stb packages, Blit copies pixels,
// and a material keeps its colours, textures, offsets and scales by property name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    /// <summary>
    /// Keeps pixels in CPU arrays only, so Apply has nothing to upload and changes show at once.
    /// The Texture2D constructor ignores its format and mipmap arguments.
    /// </summary>
    public class Texture : Object {
        internal int w, h;
        internal Color[] pixels;
        public int width { get { return w; } }
        public int height { get { return h; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        internal Texture(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height) { }

        /// <summary>
        /// Out-of-range coordinates always clamp here, whatever wrapMode is set, while Unity
        /// repeats them when the texture wraps.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * w + x, block, j * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
            for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
        }
        public void Apply() { }

        // Copies the source rectangle of RenderTexture.active to (destX, destY), clipped to both textures.
        public void ReadPixels(Rect source, int destX, int destY) {
            RenderTexture src = RenderTexture.active;
            // With no active RenderTexture, Unity reads from the screen; this stub copies nothing.
            if (src == null) return;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sy >= 0 && sx < src.w && sy < src.h) SetPixel(destX + i, destY + j, src.pixels[sy * src.w + sx]);
                }
        }

        public byte[] EncodeToPNG() {
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) {
                    Color c = pixels[y * w + x];
                    int o = ((h - 1 - y) * w + x) * 4;
                    data[o] = ToByte(c.r); data[o + 1] = ToByte(c.g); data[o + 2] = ToByte(c.b); data[o + 3] = ToByte(c.a);
                }
            MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public bool LoadImage(byte[] data) {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            w = image.Width;
            h = image.Height;
            pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) {
                    int o = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color(image.Data[o] / 255f, image.Data[o + 1] / 255f, image.Data[o + 2] / 255f, image.Data[o + 3] / 255f);
                }
            return true;
        }

        static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255); }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public static class Graphics {
        // Copies source into dest with nearest sampling when the sizes differ.
        public static void Blit(Texture source, RenderTexture dest) {
            // Unity draws to the screen when dest is null; here nothing happens, and sampling is
            // nearest whatever the source's filterMode.
            if (dest == null) return;
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    dest.pixels[y * dest.w + x] = source.pixels[y * source.h / dest.h * source.w + x * source.w / dest.w];
        }
    }

    public class Material : Object {
        Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source) {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return textures.GetValueOrDefault("_MainTex"); } set { textures["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public Color GetColor(string propertyName) { return colors.GetValueOrDefault(propertyName); }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Vector2 GetTextureOffset(string propertyName) { return offsets.GetValueOrDefault(propertyName); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) { return scales.GetValueOrDefault(propertyName, Vector2.one); }
        public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
    }
}
