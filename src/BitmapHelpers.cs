/*
 * Copies, blends, compares and resizes raw pixel buffers, working either on RawBitmap views (a
 * size, a stride, a pixel format and a Scan0 pointer) or on GDI+ Bitmaps locked with LockBits.
 * Most rectangle-based routines first trim their rectangles with ClipToBitmap and ClampSize, then
 * walk the rows by stride with unsafe pointers. The Bitmap wrappers lock the bitmap, wrap the
 * locked bits in a RawBitmap, call the matching RawBitmap routine and unlock afterwards. Most
 * pixel loops step by 32-bit ints or 4-byte groups, so they expect 4-byte pixels, while
 * GetBytesPerPixel supplies byte sizes for the rectangle copy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using D3DView;


sealed class BitmapHelpers
{
    /// <summary>
    /// 元画像の全体を転送先の矩形へコピーする。
    /// </summary>
    public static RawBitmap CopyRegion(RawBitmap src, RawBitmap dst, Rectangle dstRect)
    {
        // The source rectangle is the whole source image; CopyClippedRegion then trims it to fit
        // dstRect and the destination.
        Rectangle srcRect = new Rectangle(0, 0, src.Width, src.Height);
        return CopyClippedRegion(src, srcRect, dst, dstRect);
    }

    /// <summary>
    /// 画像の矩形を、はみ出さないように切り詰めて転送先へコピーする。
    /// </summary>
    public static unsafe RawBitmap CopyClippedRegion(RawBitmap src, Rectangle srcRect, RawBitmap dst, Rectangle dstRect)
    {
        // Both rectangles are first trimmed to their own bitmaps, then the source size is shrunk
        // to the destination size, so every copied row and column lies inside both buffers.
        ClipToBitmap(src, ref srcRect);
        ClipToBitmap(dst, ref dstRect);
        ClampSize(ref srcRect, dstRect);

        int pixelSize = GetBytesPerPixel(src.PixelFormat);
        // The destination offset also uses the source pixel size, so rows are copied byte for byte
        // with no format conversion.
        byte* dstPtr = (byte*)dst.Scan0.ToPointer() + (dstRect.Y * dst.Stride + dstRect.X * pixelSize);
        byte* srcPtr = (byte*)src.Scan0.ToPointer() + (srcRect.Y * src.Stride + srcRect.X * pixelSize);
        int lineSize = srcRect.Width * pixelSize;
        // A zero width or an unsupported format (pixel size 0) gives a zero line size, and the
        // destination is returned untouched.
        if (lineSize == 0)
        {
            return dst;
        }
        for (int y = 0; y < srcRect.Height; y++)
        {
            // Each row starts one stride further on in its own buffer, because the two strides may
            // differ.
            Common.MemCpy(dstPtr + y * dst.Stride, srcPtr + y * src.Stride, lineSize);
        }
        return dst;
    }

    public static void ClampSize(ref Rectangle rect, Rectangle limit)
    {
        // Only the size is limited; the position of rect is kept.
        rect.Width = Math.Min(rect.Width, limit.Width);
        rect.Height = Math.Min(rect.Height, limit.Height);
    }

    /// <summary>
    /// Only the right and bottom edges are trimmed: for a bitmap 100 wide, X = 90 and Width = 20
    /// become Width = 10.
    /// </summary>
    public static void ClipToBitmap(RawBitmap bitmap, ref Rectangle rect)
    {
        if (rect.X + rect.Width > bitmap.Width)
        {
            rect.Width = bitmap.Width - rect.X;
        }
        if (rect.Y + rect.Height > bitmap.Height)
        {
            rect.Height = bitmap.Height - rect.Y;
        }
    }

    /// <summary>
    /// 1ピクセルあたりのバイト数を返す。未対応の形式は0。
    /// </summary>
    public static int GetBytesPerPixel(PixelFormat format)
    {
        // Only the three 32-bit formats and 24bppRgb are recognised; any other format returns 0,
        // which makes CopyClippedRegion copy nothing.
        switch (format)
        {
            case PixelFormat.Format24bppRgb:
                return 3;
            case PixelFormat.Format32bppArgb:
                return 4;
            case PixelFormat.Format32bppPArgb:
                return 4;
            case PixelFormat.Format32bppRgb:
                return 4;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 元画像のアルファ値で転送先に合成する。32bppArgb同士のみ対応。
    /// </summary>
    public static unsafe RawBitmap BlendAlpha(RawBitmap src, Rectangle srcRect, RawBitmap dst, Rectangle dstRect)
    {
        ClipToBitmap(src, ref srcRect);
        ClipToBitmap(dst, ref dstRect);
        ClampSize(ref srcRect, dstRect);
        // Both images must be 32bppArgb; any other pairing throws NotSupportedException.
        if (src.PixelFormat == PixelFormat.Format32bppArgb && dst.PixelFormat == PixelFormat.Format32bppArgb)
        {
            int pixelSize = GetBytesPerPixel(src.PixelFormat);
            byte* dstBase = (byte*)dst.Scan0.ToPointer() + (dstRect.Y * dst.Stride + dstRect.X * pixelSize);
            byte* srcBase = (byte*)src.Scan0.ToPointer() + (srcRect.Y * src.Stride + srcRect.X * pixelSize);
            for (int y = 0; y < srcRect.Height; y++)
            {
                byte* s = srcBase + y * src.Stride;
                byte* d = dstBase + y * dst.Stride;
                for (int x = 0; x < srcRect.Width; x++)
                {
                    // The source alpha byte (offset 3 in each pixel) becomes a weight from 0 to 1;
                    // at 128 a destination channel of 200 and a source channel of 0 give about 99.
                    double alpha = s[3] / 255d;
                    // Only the first three bytes of each pixel are mixed; the two increments after
                    // this loop skip the alpha byte, so the destination alpha is left as it was.
                    for (int c = 0; c < 3; c++)
                    {
                        *d = (byte)(*d * (1d - alpha) + *s * alpha);
                        d++;
                        s++;
                    }
                    d++;
                    s++;
                }
            }
        }
        else
        {
            throw new NotSupportedException(Messages.az(786496121));
        }
        return dst;
    }

    /// <summary>
    /// sizeの中に収まる、aspectと同じ縦横比のサイズを求める。
    /// </summary>
    public static Size FitSize(Size size, Size aspect)
    {
        // Equal sizes are returned unchanged without any ratio arithmetic.
        if (size.Equals(aspect))
        {
            return size;
        }
        Size result = new Size(0, 0);
        double ratio = (double)size.Width / size.Height;
        double aspectRatio = (double)aspect.Width / aspect.Height;
        // A box wider than the aspect keeps the full height: a 1920x1080 box with a 4x3 aspect
        // gives 1440x1080; a narrower box keeps the full width instead.
        if (ratio > aspectRatio)
        {
            result.Height = size.Height;
            result.Width = (int)(size.Height * aspectRatio);
        }
        else
        {
            result.Width = size.Width;
            // The other side is cut down by the int cast, so the result never exceeds size.
            result.Height = (int)(size.Width * (1d / aspectRatio));
        }
        return result;
    }


    /// <summary>
    /// 2つの同じサイズの画像の差分を調べる。
    /// </summary>
    /// <param name="bitmap1">１画像目</param>
    /// <param name="bitmap2">２画像目</param>
    /// <param name="target">調査矩形。</param>
    /// <returns>違っている場合、true。同じ場合、false。</returns>
    public static bool BitmapsDiffer(Bitmap bitmap1, Bitmap bitmap2, Rectangle target)
    {
        // Mismatched sizes throw InvalidDataException instead of returning a result.
        if (bitmap1.Size != bitmap2.Size)
        {
            throw new System.IO.InvalidDataException("bitmapのサイズが違います。");
        }
        // The target is trimmed at the bottom and right edges of bitmap1 before locking, because
        // LockBits needs a rectangle inside the bitmap.
        if (target.Y + target.Height > bitmap1.Height)
        {
            target.Height = bitmap1.Height - target.Y;
        }
        if (target.X + target.Width > bitmap1.Width)
        {
            target.Width = bitmap1.Width - target.X;
        }

        // Locking only the target rectangle makes Scan0 point at its top-left pixel, so the loops
        // below start at offset 0.
        var src1 = bitmap1.LockBits(target, ImageLockMode.ReadOnly, bitmap1.PixelFormat);
        var src2 = bitmap2.LockBits(target, ImageLockMode.ReadOnly, bitmap2.PixelFormat);
        unsafe
        {
            int* ptr1 = (int*)src1.Scan0.ToPointer();
            int* ptr2 = (int*)src2.Scan0.ToPointer();
            // Strides are turned into int counts because pixels are compared as whole 32-bit
            // values.
            int stride1 = src1.Stride / 4;
            int stride2 = src2.Stride / 4;
            for (int y = 0; y < target.Height; y++)
            {
                int py1 = y * stride1;
                int py2 = y * stride2;
                for (int x = 0; x < target.Width; x++)
                {
                    if (ptr1[py1 + x] != ptr2[py2 + x])
                    {
                        // Both locks are released before the early return on the first differing
                        // pixel.
                        bitmap1.UnlockBits(src1);
                        bitmap2.UnlockBits(src2);
                        return true;

                    }
                }
            }
        }

        bitmap1.UnlockBits(src1);
        bitmap2.UnlockBits(src2);
        return false;

    }






    /// <summary>
    /// 1ピクセルおきに取り出して半分のサイズに縮小する。
    /// </summary>
    /// <param name="src">変換元のビットマップ</param>
    /// <param name="dst">変換先のビットマップ</param>
    public static unsafe void ShrinkHalf(Bitmap src, Bitmap dst)
    {

        // The whole of both bitmaps is locked; the destination size controls the loop, so the
        // source is expected to be at least twice as wide and high.
        var srcd = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        var dstd = dst.LockBits(new Rectangle(0, 0, dst.Width, dst.Height), ImageLockMode.WriteOnly, dst.PixelFormat);

        int Width = dst.Width;
        int Height = dst.Height;
        int* srcPtr = (int*)srcd.Scan0;
        int* dstPtr = (int*)dstd.Scan0;
        int srcStride = srcd.Stride / 4;
        int dstStride = dstd.Stride / 4;
        // x counts int offsets in the destination up to Height rows; y moves two source rows for
        // each destination row.
        int h = Height * dstStride;
        int srcStride2 = srcStride * 2;
        int x = 0;
        int y = 0;
        while (x < h)
        {
            int w = 0;
            int c = 0;
            while (w < Width)
            {
                // Destination pixel (w, row) takes source pixel (2w, 2row); no averaging is done.
                dstPtr[x + w] = srcPtr[y + c];

                w++;
                c += 2;
            }
            x += dstStride;
            y += srcStride2;
        }
        dst.UnlockBits(dstd);
        src.UnlockBits(srcd);

    }

    public static void CopyBitmapToRaw(Bitmap src, RawBitmap dst)
    {
        // The locked bits are wrapped in a RawBitmap and resampled while still locked, since Scan0
        // is only valid until UnlockBits.
        var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        ResampleNearest(new RawBitmap(data.Width, data.Height, data.Stride, data.PixelFormat, data.Scan0), dst);
        src.UnlockBits(data);
    }

    /// <summary>
    /// 最近傍法で転送先のサイズに拡大縮小する。
    /// </summary>
    public static unsafe void ResampleNearest(RawBitmap src, RawBitmap dst)
    {
        int width = dst.Width;
        int height = dst.Height;
        // The scale is source pixels per destination pixel; a 100-wide source and a 40-wide
        // destination give 2.5.
        double scaleX = (double)src.Width / width;
        double scaleY = (double)src.Height / height;
        int* srcPtr = (int*)src.Scan0.ToPointer();
        int* dstPtr = (int*)dst.Scan0.ToPointer();
        // Source columns are computed once for every destination column and reused on every row;
        // with scale 2.5, column 3 reads source column 7.
        int[] columns = new int[width];
        for (int i = 0; i < width; i++)
        {
            columns[i] = (int)(i * scaleX);
        }
        int srcStride = src.Stride / 4;
        int dstStride = dst.Stride / 4;
        int end = dstStride * height;
        int offset = 0;
        int row = 0;
        // offset walks the destination in int units one stride at a time, so the loop runs exactly
        // height rows.
        while (offset < end)
        {
            int* d = dstPtr + offset;
            // Each destination row reads source row floor(row * scaleY).
            int* s = srcPtr + (int)(row * scaleY) * srcStride;
            for (int x = 0; x < width; x++)
            {
                *d++ = s[columns[x]];
            }
            offset += dstStride;
            row++;
        }
    }

    public static void ResampleBilinearFromBitmap(Bitmap src, RawBitmap dst)
    {
        // Same lock, wrap, resample, unlock order as CopyBitmapToRaw, but with the interpolating
        // resampler.
        var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        ResampleBilinear(new RawBitmap(data.Width, data.Height, data.Stride, data.PixelFormat, data.Scan0), dst);
        src.UnlockBits(data);
    }

    /// <summary>
    /// 隣接ピクセルを補間して転送先のサイズに拡大縮小する。
    /// </summary>
    public static unsafe void ResampleBilinear(RawBitmap src, RawBitmap dst)
    {
        int dstWidth = dst.Width;
        int dstHeight = dst.Height;
        int srcWidth = src.Width;
        int srcHeight = src.Height;
        double scaleX = (double)srcWidth / dstWidth;
        double scaleY = (double)srcHeight / dstHeight;
        int* srcPtr = (int*)src.Scan0.ToPointer();
        int* dstPtr = (int*)dst.Scan0.ToPointer();
        int[] columns = new int[dstWidth];
        for (int i = 0; i < dstWidth; i++)
        {
            columns[i] = (int)(i * scaleX);
        }
        int srcStride = src.Stride / 4;
        int dstStride = dst.Stride / 4;
        for (int y = 0; y < dstHeight; y++)
        {
            int dstRow = y * dstStride;
            int srcY = (int)(y * scaleY);
            int srcRow = srcY * srcStride;
            double fy = y * scaleY;
            for (int x = 0; x < dstWidth; x++)
            {
                double fx = x * scaleX;
                // wy and wx are the weights of the upper and left neighbours: fx = 2.25 gives wx =
                // 0.75, so 75% comes from column 2 and 25% from column 3.
                double wy = 1d - (fy - Math.Floor(fy));
                double wx = 1d - (fx - Math.Floor(fx));
                int pixel = 0;
                // The four channel bytes are written through a byte pointer into a local int,
                // which is then stored as one pixel.
                byte* result = (byte*)&pixel;
                int srcX = columns[x];
                // At the right edge the next column is clamped to the last one, so both horizontal
                // samples are the same pixel.
                int nextX = Math.Min(srcX + 1, srcWidth - 1);
                byte* p1 = (byte*)(srcPtr + srcRow + srcX);
                byte* p2 = (byte*)(srcPtr + srcRow + nextX);
                // On the last source row there is no row below, so only the horizontal
                // interpolation is used.
                if (srcY < srcHeight - 1)
                {
                    byte* p3 = (byte*)(srcPtr + srcRow + srcStride + srcX);
                    byte* p4 = (byte*)(srcPtr + srcRow + srcStride + nextX);
                    for (int c = 0; c < 4; c++)
                    {
                        result[c] = (byte)((p1[c] * wx + p2[c] * (1d - wx)) * wy + (p3[c] * wx + p4[c] * (1d - wx)) * (1d - wy));
                    }
                }
                else
                {
                    for (int c = 0; c < 4; c++)
                    {
                        result[c] = (byte)(p1[c] * wx + p2[c] * (1d - wx));
                    }
                }
                dstPtr[dstRow + x] = pixel;
            }
        }
    }


    /// <summary>
    /// 画像を縮小する。
    /// 
    /// </summary>
    /// <param name="srcPointer">元画像</param>
    /// <param name="dstPointer">縮小する先の画像をおくメインメモリ位置　dstSizeのサイズが必要</param>
    /// <param name="dstSize">縮小したいサイズ</param>
    /// <param name="srcSize">元画像のサイズ</param>
    public static unsafe void AverageBlocks(void* srcPointer, int srcStride, Size srcSize, void* dstPointer, int dstStride, Size dstSize, PixelFormat format)
    {
        int Width = dstSize.Width;
        int Height = dstSize.Height;
        byte* srcPtr = (byte*)srcPointer;
        byte* dstPtr = (byte*)dstPointer;
        // h is the end offset in destination bytes; each output row reads from two source rows
        // further down.
        int h = Height * dstStride;
        int srcStride2 = srcStride * 2;
        int x = 0;
        int y = 0;
        while (x < h)
        {
            // The four pointers address a 2x2 block: two neighbouring 4-byte pixels on this row
            // and the same two on the next row.
            byte* p1 = srcPtr + y;
            byte* p2 = srcPtr + y + 4;
            byte* p3 = srcPtr + y + srcStride;
            byte* p4 = srcPtr + y + 4 + srcStride;

            byte* p = dstPtr + x;

            for (int w = 0; w < Width; w++)
            {
                for (int c = 0; c < 4; c++)
                {
                    *p++ = (byte)((*p1++ >> 2) + (*p2++ >> 2) + (*p3++ >> 2) + (*p4++ >> 2));
                }
                // Each pointer has moved one pixel during the channel loop; adding 4 more skips
                // the second pixel of the pair, so the block moves two pixels to the right.
                p1 += 4;
                p2 += 4;
                p3 += 4;
                p4 += 4;
            }
            x += dstStride;
            y += srcStride2;
        }  
    }

    public static unsafe void CopyEverySecondPixel(void* srcPointer, int srcStride, Size srcSize, void* dstPointer, int dstStride, Size dstSize, PixelFormat format)
    {
        int Width = dstSize.Width;
        int Height = dstSize.Height;
        byte* srcPtr = (byte*)srcPointer;
        byte* dstPtr = (byte*)dstPointer;
        int h = Height * dstStride;
        // Like ShrinkHalf but on raw pointers: one destination row for every two source rows.
        int srcStride2 = srcStride * 2;
        int x = 0;
        int y = 0;
        while (x < h)
        {
            int* p1 = (int*)(srcPtr + y);
            int* p2 = (int*)(dstPtr + x);
            for (int w = 0; w < Width; w++)
            {
              
                *p2++ = *p1++;
                // The extra increment skips every second source pixel.
                p1++;
            }
            x += dstStride;
            y += srcStride2;
        }
    }

    public static unsafe void CopyEveryFourthPixel(void* srcPointer, int srcStride, Size srcSize, void* dstPointer, int dstStride, Size dstSize, PixelFormat format)
    {
        int Width = dstSize.Width;
        int Height = dstSize.Height;
        byte* srcPtr = (byte*)srcPointer;
        byte* dstPtr = (byte*)dstPointer;
        int h = Height * dstStride;
        // Rows are taken every fourth source row, matching the column step below.
        int srcStride4 = srcStride * 4;
        int x = 0;
        int y = 0;
        while (x < h)
        {
            int* p1 = (int*)(srcPtr + y);
            int* p2 = (int*)(dstPtr + x);
            for (int w = 0; w < Width; w++)
            {

                *p2++ = *p1++;
                // After the copy the source pointer moves three more pixels, so each output pixel
                // takes every fourth source pixel.
                p1+=3;
            }
            x += dstStride;
            y += srcStride4;
        }
    }

    public static unsafe bool BlocksDiffer(byte* b1, byte* b2, int stride, Size size, Rectangle target, int pixelSize)
    {

        // The target is trimmed at the bottom and right edges to the given size before any row is
        // compared.
        if (target.Y + target.Height > size.Height)
        {
            target.Height = size.Height - target.Y;
        }
        if (target.X + target.Width > size.Width)
        {
            target.Width = size.Width - target.X;
        }

        // Offsets here are in bytes, so X and the width are multiplied by pixelSize.
        int lineSize = target.Width * pixelSize;
        int height = target.Height;
        int y;
        int top = target.Y;
        int x = target.X * pixelSize;
        int end = stride * (top + height);
        for (y = top * stride; y < end; y += stride)
        {
            byte* q1 = b1 + y + x;
            byte* q2 = b2 + y + x;
            // Each row of the target is compared in one block; the first differing row returns
            // true.
            if (Common.memcmp(q1, q2, lineSize) != 0)
            {
                return true;
            }
        }

        return false;

    }


    public static unsafe bool RowsDiffer(byte* b1, byte* b2, int stride, Size size, Rectangle target, int pixelSize)
    {

        if (target.Y + target.Height > size.Height)
        {
            target.Height = size.Height - target.Y;
        }
        if (target.X + target.Width > size.Width)
        {
            target.Width = size.Width - target.X;
        }

        int w = target.Width;
        int height = target.Height;
        int y, x;
        int top = target.Y;
        x = target.X;
        // Unlike BlocksDiffer, offsets are counted in ints, so X is a pixel index and each pixel
        // is compared as one 32-bit value.
        int intStride = stride / 4;
        int end = intStride * (top + height);
        int* p1 = (int*)b1;
        int* p2 = (int*)b2;
        for (y = top * intStride; y < end; y += intStride)
        {
            int* q1 = p1 + y + x;
            int* q2 = p2 + y + x;
            for (int c = 0; c < w; c++)
            {
                if (*q1++ != *q2++)
                {
                    return true;
                }

            }
        }

        return false;

    }

    /// <summary>
    /// 矩形を拡大縮小して転送先の矩形へコピーする。
    /// 32bppArgb/32bppRgb、24bppRgbから32bppArgbへの変換に対応。
    /// </summary>
    public static unsafe void ScaleRegion(RawBitmap src, Rectangle srcRect, RawBitmap dst, Rectangle dstRect)
    {
        // The scale is taken from the requested rectangles before clipping, so trimming a
        // rectangle does not change the mapping between them.
        double scaleX = (double)srcRect.Width / dstRect.Width;
        double scaleY = (double)srcRect.Height / dstRect.Height;
        ClipToBitmap(src, ref srcRect);
        ClipToBitmap(dst, ref dstRect);

        if ((src.PixelFormat == PixelFormat.Format32bppArgb || src.PixelFormat == PixelFormat.Format32bppRgb)
            && dst.PixelFormat == PixelFormat.Format32bppArgb)
        {
            int srcStride = src.Stride / 4;
            int dstStride = dst.Stride / 4;
            int* srcPtr = (int*)src.Scan0.ToPointer() + (srcRect.Y * srcStride + srcRect.X);
            int* dstPtr = (int*)dst.Scan0.ToPointer() + (dstRect.Y * dstStride + dstRect.X);
            // Equal sizes need no resampling, so each row is copied directly.
            if (srcRect.Width == dstRect.Width && srcRect.Height == dstRect.Height)
            {
                int lineSize = srcRect.Width * 4;
                for (int y = 0; y < srcRect.Height; y++)
                {
                    Common.MemCpy(dstPtr + y * dstStride, srcPtr + y * srcStride, lineSize);
                }
                return;
            }

            int width = dstRect.Width;
            int height = dstRect.Height;
            int[] columns = new int[width];
            for (int i = 0; i < width; i++)
            {
                // Nearest-neighbour column lookup, as in ResampleNearest, but relative to the
                // source rectangle's corner.
                columns[i] = (int)(i * scaleX);
            }
            for (int y = 0; y < height; y++)
            {
                int dstRow = y * dstStride;
                int srcRow = (int)(y * scaleY) * srcStride;
                for (int x = 0; x < width; x++)
                {
                    dstPtr[dstRow + x] = srcPtr[srcRow + columns[x]];
                }
            }
            return;
        }

        // 24-bit source pixels are widened to 32-bit destination pixels with alpha set to 0xFF.
        if (src.PixelFormat == PixelFormat.Format24bppRgb && dst.PixelFormat == PixelFormat.Format32bppArgb)
        {
            byte* srcPtr = (byte*)src.Scan0.ToPointer() + (srcRect.Y * src.Stride + srcRect.X * 3);
            int* dstPtr = (int*)dst.Scan0.ToPointer() + (dstRect.Y * (dst.Stride / 4) + dstRect.X);
            int width = dstRect.Width;
            int height = dstRect.Height;
            int[] steps = new int[width];
            for (int i = 0; i < width; i++)
            {
                // Each entry is the byte distance from the source pixel used for column i - 1 to
                // the one used for column i; with scale 2, steps[1] = 6.
                steps[i] = (int)(i * scaleX) * 3 - (int)((i - 1) * scaleX) * 3;
            }
            for (int y = 0; y < height; y++)
            {
                int* d = dstPtr + y * (dst.Stride / 4);
                byte* s = srcPtr + (int)(y * scaleY) * src.Stride;
                // Every pixel but the last is written and followed by a step to the next source
                // pixel; the last pixel is written after the loop without stepping.
                for (int x = 0; x < width - 1; x++)
                {
                    *d++ = *s + (s[1] << 8) + (s[2] << 16) + (0xFF << 24);
                    s += steps[x + 1];
                }
                *d = *s + (s[1] << 8) + (s[2] << 16) + (0xFF << 24);
            }
        }
    }

    public static unsafe void CopyPixels(RawBitmap src, RawBitmap dst)
    {
        // The whole source buffer (stride times height bytes) is copied in one block, so the
        // destination needs the same layout and at least that many bytes.
        Common.MemCpy(dst.Scan0.ToPointer(), src.Scan0.ToPointer(), src.Stride * src.Height);
    }

    public static unsafe void CopyBitmapPixels(Bitmap src, RawBitmap dst)
    {
        var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
        // Copies the locked bits in one block while the lock is held; the layout must match, as in
        // CopyPixels.
        Common.MemCpy(dst.Scan0.ToPointer(), data.Scan0.ToPointer(), data.Stride * data.Height);
        src.UnlockBits(data);
    }

}
