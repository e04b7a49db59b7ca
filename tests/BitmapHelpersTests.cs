/*
 * xUnit tests for BitmapHelpers. Pixels are either uint arrays pinned with fixed and wrapped in
 * RawBitmap, or GDI+ bitmaps filled through SetPixel. Each test compares the results word by word.
 * On a little-endian machine, each uint in a 32bpp ARGB array reads as 0xAARRGGBB.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using D3DView;
using Xunit;

public unsafe class BitmapHelpersTests
{
    // 配列の上に幅width、1行width画素のRawBitmapを作る。
    static RawBitmap Raw(uint* pixels, int width, int height, PixelFormat format = PixelFormat.Format32bppArgb)
    {
        // The stride is width * 4 whatever the format, so rows keep the uint layout even for the
        // 16bpp and 24bpp cases.
        return new RawBitmap(width, height, width * 4, format, (IntPtr)pixels);
    }

    static Bitmap MakeBitmap(int width, int height, params uint[] pixels)
    {
        var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        for (int i = 0; i < pixels.Length; i++)
        {
            // Fills in row-major order: index i lands at column i % width, row i / width.
            bitmap.SetPixel(i % width, i / width, Color.FromArgb((int)pixels[i]));
        }
        return bitmap;
    }

    [Fact]
    public void CopyRegionAndClippedRegion()
    {
        uint[] src = { 1, 2, 3, 4 };
        uint[] dst = new uint[9];
        fixed (uint* s = src, d = dst)
        {
            // The 2x2 source fills the lower-right corner of the 3x3 target, at indices 4, 5, 7
            // and 8.
            BitmapHelpers.CopyRegion(Raw(s, 2, 2), Raw(d, 3, 3), new Rectangle(1, 1, 2, 2));
            Assert.Equal(new uint[] { 0, 0, 0, 0, 1, 2, 0, 3, 4 }, dst);

            // 元も先もはみ出す矩形は両方の画像に収まるよう切り詰められる。
            Array.Clear(dst, 0, 9);
            // The source rectangle is cut to 1x2 at column 1 and the target rectangle to 1x2 at
            // column 2, so source values 2 and 4 land at indices 5 and 8.
            BitmapHelpers.CopyClippedRegion(Raw(s, 2, 2), new Rectangle(1, 0, 5, 5), Raw(d, 3, 3), new Rectangle(2, 1, 5, 5));
            Assert.Equal(new uint[] { 0, 0, 0, 0, 0, 2, 0, 0, 4 }, dst);

            // 未対応の形式は0バイト/画素となり、何もコピーしない。
            Array.Clear(dst, 0, 9);
            Assert.Equal(0, BitmapHelpers.GetBytesPerPixel(PixelFormat.Format16bppRgb565));
            // The rectangle 3x3 is larger than the 2x2 source, but nothing is written either way.
            BitmapHelpers.CopyRegion(Raw(s, 2, 2, PixelFormat.Format16bppRgb565), Raw(d, 3, 3), new Rectangle(0, 0, 3, 3));
            Assert.Equal(new uint[9], dst);
        }
    }

    [Fact]
    public void BlendAlphaMixesByTheSourceAlpha()
    {
        // The first source pixel has alpha 0x80 (128); the second has alpha 0 and leaves its
        // target pixel unchanged.
        uint[] src = { 0x80C8C8C8, 0x00C8C8C8 };
        uint[] dst = { 0xFF646464, 0xFF646464 };
        fixed (uint* s = src, d = dst)
        {
            BitmapHelpers.BlendAlpha(Raw(s, 2, 1), new Rectangle(0, 0, 2, 1), Raw(d, 2, 1), new Rectangle(0, 0, 2, 1));
            // 100 * (1 - 128/255) + 200 * 128/255 = 150.2
            Assert.Equal(new uint[] { 0xFF969696, 0xFF646464 }, dst);

            // A 24bpp source has no alpha channel, and the test expects NotSupportedException for
            // it.
            RawBitmap rgb = Raw(s, 2, 1, PixelFormat.Format24bppRgb);
            RawBitmap argb = Raw(d, 2, 1);
            Assert.Throws<NotSupportedException>(() => BitmapHelpers.BlendAlpha(rgb, new Rectangle(0, 0, 2, 1), argb, new Rectangle(0, 0, 2, 1)));
        }
    }

    [Fact]
    public void FitSizeKeepsTheAspectRatio()
    {
        // 300x100 scaled by 0.3 fits 90x90 as 90x30.
        Assert.Equal(new Size(90, 30), BitmapHelpers.FitSize(new Size(90, 90), new Size(300, 100)));
        // Height limits 4x3 in a 200x50 box: 50/3 * 4 = 66.7, kept as 66.
        Assert.Equal(new Size(66, 50), BitmapHelpers.FitSize(new Size(200, 50), new Size(4, 3)));
        Assert.Equal(new Size(7, 5), BitmapHelpers.FitSize(new Size(7, 5), new Size(7, 5)));
    }

    [Fact]
    public void BitmapsDifferInsideTheTargetOnly()
    {
        // 部分矩形のLockBitsごとに新しいBitmapを使う(libgdiplusは解除時に原点へ書き戻すことがある)。
        Func<Bitmap> first = () => MakeBitmap(4, 4, new uint[16]);
        Func<Bitmap> second = () => { var b = first(); b.SetPixel(3, 3, Color.White); return b; };
        // The only differing pixel, (3,3), lies outside columns 0 to 2.
        Assert.False(BitmapHelpers.BitmapsDiffer(first(), second(), new Rectangle(0, 0, 3, 4)));
        // The rectangle overhangs the 4x4 bitmaps but still covers (3,3).
        Assert.True(BitmapHelpers.BitmapsDiffer(first(), second(), new Rectangle(2, 2, 5, 5)));

        // Bitmaps of different sizes (4x4 and 4x3) are expected to throw InvalidDataException.
        Assert.Throws<InvalidDataException>(() => BitmapHelpers.BitmapsDiffer(first(), new Bitmap(4, 3), new Rectangle(0, 0, 1, 1)));
    }

    [Fact]
    public void ShrinkHalfTakesEveryOtherPixel()
    {
        var src = MakeBitmap(4, 2, 0xFF000001, 0xFF000002, 0xFF000003, 0xFF000004, 0xFF000005, 0xFF000006, 0xFF000007, 0xFF000008);
        var dst = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
        // The expected pixels are source (0,0) and (2,0), the even columns of the first row.
        BitmapHelpers.ShrinkHalf(src, dst);
        Assert.Equal(0xFF000001, (uint)dst.GetPixel(0, 0).ToArgb());
        Assert.Equal(0xFF000003, (uint)dst.GetPixel(1, 0).ToArgb());
    }

    [Fact]
    public void CopyBitmapToRawResamplesNearest()
    {
        var src = MakeBitmap(2, 2, 0xFF000001, 0xFF000002, 0xFF000003, 0xFF000004);
        uint[] dst = new uint[16];
        fixed (uint* d = dst)
        {
            // Each source pixel of the 2x2 image becomes a 2x2 block of the 4x4 target.
            BitmapHelpers.CopyBitmapToRaw(src, Raw(d, 4, 4));
        }
        Assert.Equal(new uint[]
        {
            0xFF000001, 0xFF000001, 0xFF000002, 0xFF000002,
            0xFF000001, 0xFF000001, 0xFF000002, 0xFF000002,
            0xFF000003, 0xFF000003, 0xFF000004, 0xFF000004,
            0xFF000003, 0xFF000003, 0xFF000004, 0xFF000004,
        }, dst);
    }

    [Fact]
    public void ResampleBilinearInterpolates()
    {
        // 同じサイズならそのままの画像になる。
        uint[] image = { 0xFF000000, 0xFF000001, 0xFF000002, 0xFF000010, 0xFF000011, 0xFF000012 };
        var src = MakeBitmap(3, 2, image);
        uint[] same = new uint[6];
        fixed (uint* d = same)
        {
            BitmapHelpers.ResampleBilinearFromBitmap(src, Raw(d, 3, 2));
        }
        Assert.Equal(image, same);

        // 2画素を4画素へ: 間は平均、右端の外(ここでは0xFF)とは混ぜない。
        uint[] row = { 0x00000000, 0x80808080, 0xFFFFFFFF };
        uint[] wide = new uint[4];
        fixed (uint* s = row, d = wide)
        {
            BitmapHelpers.ResampleBilinear(Raw(s, 2, 1), Raw(d, 4, 1));
        }
        // The values fit source positions 0, 0.5, 1 and 1.5, with the last one held at the edge
        // value 0x80.
        Assert.Equal(new uint[] { 0x00000000, 0x40404040, 0x80808080, 0x80808080 }, wide);
    }

    [Fact]
    public void AverageBlocksAveragesTwoByTwo()
    {
        uint[] src = { 0x04040404, 0x08080808, 0xFFFFFFFF, 0xFFFFFFFF, 0x0C0C0C0C, 0x10101010, 0xFFFFFFFF, 0xFFFFFFFF };
        uint[] dst = new uint[2];
        fixed (uint* s = src, d = dst)
        {
            // Strides are 16 and 8 bytes. In the right block 0xFF / 4 = 63, and 63 * 4 = 0xFC, so
            // the low bits are lost.
            BitmapHelpers.AverageBlocks(s, 16, new Size(4, 2), d, 8, new Size(2, 1), PixelFormat.Format32bppArgb);
        }
        // 各値を4で割ってから足す: 1+2+3+4 = 0x0A、63*4 = 0xFC。
        Assert.Equal(new uint[] { 0x0A0A0A0A, 0xFCFCFCFC }, dst);
    }

    [Fact]
    public void CopyEverySecondAndFourthPixel()
    {
        uint[] src = new uint[32];
        for (uint i = 0; i < 32; i++)
        {
            src[i] = i;
        }
        uint[] half = new uint[8];
        uint[] quarter = new uint[2];
        fixed (uint* s = src, h = half, q = quarter)
        {
            // The source values equal their index in an 8x4 grid. Halving keeps even columns of
            // rows 0 and 2, giving 0, 2, 4, 6, 16, 18, 20, 22; quartering keeps columns 0 and 4 of
            // row 0.
            BitmapHelpers.CopyEverySecondPixel(s, 32, new Size(8, 4), h, 16, new Size(4, 2), PixelFormat.Format32bppArgb);
            BitmapHelpers.CopyEveryFourthPixel(s, 32, new Size(8, 4), q, 8, new Size(2, 1), PixelFormat.Format32bppArgb);
        }
        Assert.Equal(new uint[] { 0, 2, 4, 6, 16, 18, 20, 22 }, half);
        Assert.Equal(new uint[] { 0, 4 }, quarter);
    }

    [Fact]
    public void BlocksAndRowsDifferInsideTheTargetOnly()
    {
        uint[] a = new uint[16];
        uint[] b = new uint[16];
        b[15] = 1;
        fixed (uint* p = a, q = b)
        {
            var size = new Size(4, 4);
            // Arguments are byte pointers, a 16-byte stride and 4 bytes per pixel; b differs only
            // at pixel (3,3).
            Assert.False(BitmapHelpers.BlocksDiffer((byte*)p, (byte*)q, 16, size, new Rectangle(0, 0, 3, 4), 4));
            Assert.True(BitmapHelpers.BlocksDiffer((byte*)p, (byte*)q, 16, size, new Rectangle(2, 2, 5, 5), 4));
            Assert.False(BitmapHelpers.RowsDiffer((byte*)p, (byte*)q, 16, size, new Rectangle(0, 0, 3, 4), 4));
            Assert.True(BitmapHelpers.RowsDiffer((byte*)p, (byte*)q, 16, size, new Rectangle(2, 2, 5, 5), 4));
        }
    }

    [Fact]
    public void ScaleRegionCopiesIntoTheDestinationRectangle()
    {
        uint[] src = { 1, 2, 3, 4 };
        uint[] dst = new uint[9];
        fixed (uint* s = src, d = dst)
        {
            // With equal sizes, scaling acts as a plain copy into (1,1).
            BitmapHelpers.ScaleRegion(Raw(s, 2, 2), new Rectangle(0, 0, 2, 2), Raw(d, 3, 3), new Rectangle(1, 1, 2, 2));
        }
        Assert.Equal(new uint[] { 0, 0, 0, 0, 1, 2, 0, 3, 4 }, dst);

        // 拡大: 4x4の(2,2,2,2)を6x6の(1,1,4,4)へ。
        uint[] big = new uint[16];
        for (uint i = 0; i < 16; i++)
        {
            big[i] = i;
        }
        uint[] scaled = new uint[36];
        fixed (uint* s = big, d = scaled)
        {
            // Source values 10, 11, 14 and 15 are each doubled into 2x2 blocks inside the border.
            BitmapHelpers.ScaleRegion(Raw(s, 4, 4), new Rectangle(2, 2, 2, 2), Raw(d, 6, 6), new Rectangle(1, 1, 4, 4));
        }
        Assert.Equal(new uint[]
        {
            0, 0, 0, 0, 0, 0,
            0, 10, 10, 11, 11, 0,
            0, 10, 10, 11, 11, 0,
            0, 14, 14, 15, 15, 0,
            0, 14, 14, 15, 15, 0,
            0, 0, 0, 0, 0, 0,
        }, scaled);

        // 24bppRgbの2画素を32bppArgbの4画素へ。アルファは不透明になる。
        byte[] rgb = { 0x11, 0x11, 0x11, 0x22, 0x22, 0x22, 0x33, 0 };
        uint[] argb = new uint[4];
        fixed (byte* s = rgb)
        fixed (uint* d = argb)
        {
            // The stride of 8 bytes pads the 6 bytes of two BGR pixels; 0x33 lies past the row
            // width and is not copied.
            BitmapHelpers.ScaleRegion(new RawBitmap(2, 1, 8, PixelFormat.Format24bppRgb, (IntPtr)s), new Rectangle(0, 0, 2, 1), Raw(d, 4, 1), new Rectangle(0, 0, 4, 1));
        }
        Assert.Equal(new uint[] { 0xFF111111, 0xFF111111, 0xFF222222, 0xFF222222 }, argb);
    }

    [Fact]
    public void CopyPixelsAndBitmapPixels()
    {
        uint[] src = { 1, 2, 3, 4 };
        uint[] dst = new uint[4];
        uint[] fromBitmap = new uint[4];
        fixed (uint* s = src, d = dst, f = fromBitmap)
        {
            BitmapHelpers.CopyPixels(Raw(s, 2, 2), Raw(d, 2, 2));
            // Reads a GDI+ bitmap of the same size into raw memory.
            BitmapHelpers.CopyBitmapPixels(MakeBitmap(2, 2, 0xFF000001, 0xFF000002, 0xFF000003, 0xFF000004), Raw(f, 2, 2));
        }
        Assert.Equal(src, dst);
        Assert.Equal(new uint[] { 0xFF000001, 0xFF000002, 0xFF000003, 0xFF000004 }, fromBitmap);
    }
}
