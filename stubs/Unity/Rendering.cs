// Stand-in for Unity's renderer pieces (UnityEngine): textures are plain pixel buffers, JPEG and PNG
// are really decoded and encoded (System.Drawing), and a camera draws nothing, so captures are blank.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGBA32 }
    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        // Row 0 is the bottom row, as in Unity.
        internal Color[] pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }

        protected void Allocate(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return pixels[Mathf.ClampIndex(y, height) * width + Mathf.ClampIndex(x, width)]; }
        /// <summary>
        /// Does nothing in this stub, since SetPixel already writes the buffer that reads use; in
        /// Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active render texture this throws a NullReferenceException, whereas Unity
            // reads from the screen when RenderTexture.active is null.
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, from.pixels[Mathf.ClampIndex((int)source.y + y, from.height) * from.width + Mathf.ClampIndex((int)source.x + x, from.width)]);
        }

        public bool LoadImage(byte[] data)
        {
            // Data that System.Drawing cannot decode throws from the Bitmap constructor here,
            // whereas Unity's LoadImage returns false.
            using (var bitmap = new Bitmap(new MemoryStream(data)))
            {
                Allocate(bitmap.Width, bitmap.Height);
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var bgra = new byte[bits.Stride * height];
                Marshal.Copy(bits.Scan0, bgra, 0, bgra.Length);
                bitmap.UnlockBits(bits);
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int i = (height - 1 - y) * bits.Stride + x * 4;
                        pixels[y * width + x] = new Color(bgra[i + 2] / 255f, bgra[i + 1] / 255f, bgra[i] / 255f, bgra[i + 3] / 255f);
                    }
            }
            return true;
        }

        public byte[] EncodeToJPG()
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                var bgr = new byte[bits.Stride * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[y * width + x];
                        int i = (height - 1 - y) * bits.Stride + x * 3;
                        bgr[i] = (byte)(c.b * 255); bgr[i + 1] = (byte)(c.g * 255); bgr[i + 2] = (byte)(c.r * 255);
                    }
                Marshal.Copy(bgr, 0, bits.Scan0, bgr.Length);
                bitmap.UnlockBits(bits);
                var stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public bool Create() { return true; }
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source into the destination, scaled to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
        }
    }

    public class Sprite : Object { }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public RenderTexture targetTexture { get; set; }

        public Camera() { cameras.Add(this); }

        /// <summary>The first camera made that is still alive.</summary>
        public static Camera main
        {
            // No tag is checked here; Unity returns only a camera tagged MainCamera.
            get { cameras.RemoveAll(c => !c); return cameras.Count > 0 ? cameras[0] : null; }
        }

        /// <summary>
        /// Returns the position unchanged; Unity projects it into pixel coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }
}
