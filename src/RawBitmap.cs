/*
 * Immutable description of pixel memory that lives elsewhere: size, bytes per row, format and the
 * address of the first row.
 */
using System;
using System.Drawing.Imaging;

namespace D3DView
{
    /// <summary>
    /// メモリ上のピクセル配列を指す。メモリは持ち主が管理する。
    /// </summary>
    public sealed class RawBitmap
    {
        public RawBitmap(int width, int height, int stride, PixelFormat pixelFormat, IntPtr scan0)
        {
            Width = width;
            Height = height;
            // Stride is in bytes per row and may be larger than width times bytes per pixel, as
            // with the padded 24bpp row in the tests.
            Stride = stride;
            PixelFormat = pixelFormat;
            Scan0 = scan0;
        }

        public int Width { get; }
        public int Height { get; }
        public int Stride { get; }
        public PixelFormat PixelFormat { get; }
        public IntPtr Scan0 { get; }
    }
}
