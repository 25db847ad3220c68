// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D): a surface of X8R8G8B8 pixels that
// can be locked or saved as an image; written from this project's callers (see README, stubs/).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
    public struct SurfaceDescription
    {
        public Format Format { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Pixels are 4 bytes each (blue, green, red, unused), rows top to bottom without padding.
    /// </summary>
    public class Surface : IDisposable
    {
        internal readonly byte[] Bits;
        internal readonly int Width;
        internal readonly int Height;
        private GCHandle pin;

        internal Surface(byte[] bits, int width, int height)
        {
            Bits = bits;
            Width = width;
            Height = height;
        }

        public SurfaceDescription Description
        {
            get
            {
                SurfaceDescription d = new SurfaceDescription();
                d.Format = Format.X8R8G8B8;
                d.Width = Width;
                d.Height = Height;
                return d;
            }
        }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Pins the pixels until UnlockRectangle; the stream starts at the rectangle's top-left
        /// pixel and pitch is the byte length of one surface row.
        /// </summary>
        public unsafe GraphicsStream LockRectangle(Rectangle rect, LockFlags flags, out int pitch)
        {
            pitch = Width * 4;
            pin = GCHandle.Alloc(Bits, GCHandleType.Pinned);
            int offset = rect.Y * pitch + rect.X * 4;
            byte* start = (byte*)pin.AddrOfPinnedObject() + offset;
            return new GraphicsStream(start, Bits.Length - offset, (flags & LockFlags.ReadOnly) == 0);
        }

        public void UnlockRectangle()
        {
            pin.Free();
        }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    public static class SurfaceLoader
    {
        /// <summary>
        /// The surface as an image file: Bmp and Dib give a BMP file, Jpg a JPEG, Png a PNG.
        /// </summary>
        public static GraphicsStream SaveToStream(ImageFileFormat destFormat, Surface srcSurface)
        {
            ImageFormat format = ImageFormat.Bmp;
            if (destFormat == ImageFileFormat.Jpg) format = ImageFormat.Jpeg;
            else if (destFormat == ImageFileFormat.Png) format = ImageFormat.Png;

            GCHandle pin = GCHandle.Alloc(srcSurface.Bits, GCHandleType.Pinned);
            try
            {
                using (Bitmap image = new Bitmap(srcSurface.Width, srcSurface.Height, srcSurface.Width * 4, PixelFormat.Format32bppRgb, pin.AddrOfPinnedObject()))
                using (MemoryStream file = new MemoryStream())
                {
                    image.Save(file, format);
                    return new GraphicsStream(file.ToArray());
                }
            }
            finally
            {
                pin.Free();
            }
        }
    }
}
