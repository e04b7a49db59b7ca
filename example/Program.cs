/*
 * Shrinks or enlarges an image file so that it fits inside a width-by-height box without changing
 * its aspect ratio, and saves the result as PNG. The source is first cloned into 32bpp ARGB. The
 * output bitmap's memory is locked and wrapped in a RawBitmap so the bilinear resampler can write
 * straight into it. Unlocking then makes the pixels part of the bitmap before it is saved.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using D3DView;

/// <summary>
/// 使い方: Example.exe IN.png OUT.png WIDTH HEIGHT
/// INを縦横比を保ってWIDTHxHEIGHTに収まるよう補間で縮小・拡大し、OUTへPNGで保存する。
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.Error.WriteLine("usage: Example.exe IN.png OUT.png WIDTH HEIGHT");
            return 1;
        }
        // Both the loaded image and its 32bpp ARGB clone are disposed when the block ends.
        using (var image = new Bitmap(args[0]))
        using (var src = image.Clone(new Rectangle(Point.Empty, image.Size), PixelFormat.Format32bppArgb))
        {
            // For example, a 90x90 box and a 300x100 image give 90x30; int.Parse throws on
            // non-numeric sizes.
            Size size = BitmapHelpers.FitSize(new Size(int.Parse(args[2]), int.Parse(args[3])), image.Size);
            using (var output = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                var data = output.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                BitmapHelpers.ResampleBilinearFromBitmap(src, new RawBitmap(data.Width, data.Height, data.Stride, data.PixelFormat, data.Scan0));
                // Scan0 inside the RawBitmap is only valid while the bits are locked, so
                // resampling must finish before this call.
                output.UnlockBits(data);
                output.Save(args[1], ImageFormat.Png);
            }
            Console.WriteLine("{0}x{1} -> {2}x{3}", image.Width, image.Height, size.Width, size.Height);
        }
        return 0;
    }
}
