/*
 * Tests for Search_Image: each test builds a picture pixel by pixel with colours tied to the
 * coordinates, cuts out parts with Clone, and checks the points and rectangles that search,
 * searchBitmap and autoSearchBitmap return for found, missing and slightly changed parts.
 */
using System.Diagnostics;
using System.Drawing;
using BitmapDetector2;
using Xunit;

public class SearchImageTests
{
    // Every pixel has its own colour, so a cut-out fits in one place only.
    static Bitmap Picture(int width, int height)
    {
        Bitmap b = new Bitmap(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                b.SetPixel(x, y, Color.FromArgb(x * 7 % 256, y * 11 % 256, x * y % 256));
        return b;
    }

    static Bitmap Cut(Bitmap b, Rectangle r)
    {
        // Cloning in the source's own pixel format keeps the bytes unchanged, so a cut-out matches
        // at tolerance 0.
        return b.Clone(r, b.PixelFormat);
    }

    [Fact]
    public void SearchGivesTopLeftOfSmallPictureInEitherOrder()
    {
        Bitmap big = Picture(40, 30);
        Bitmap small = Cut(big, new Rectangle(13, 6, 5, 4));
        int tol = 0;

        Assert.Equal(new Point(13, 6), Search_Image.search(ref big, ref small, ref tol));
        Assert.Equal(new Point(13, 6), Search_Image.point);
        // Swapping the arguments gives the same point, so search is expected to work out which
        // picture is the smaller one.
        Assert.Equal(new Point(13, 6), Search_Image.search(ref small, ref big, ref tol));

        // The copies search makes are released, so repeated calls don't pile up memory.
        big = new Bitmap(1000, 1000);
        small = new Bitmap(1, 1);
        long before = Process.GetCurrentProcess().WorkingSet64;
        for (int i = 0; i < 50; i++) Search_Image.search(ref big, ref small, ref tol);
        // A 1000×1000 picture in the default 32-bit format is about 4 MB, so keeping one copy per
        // call would pass the 100 MiB bound well before 50 calls.
        Assert.True(Process.GetCurrentProcess().WorkingSet64 - before < 100L << 20);
    }

    // Middle; last row and column; odd width, whose rows are padded.
    [Theory]
    [InlineData(40, 30, 13, 6)]
    [InlineData(40, 30, 35, 26)]
    [InlineData(13, 9, 8, 5)]
    public void SearchBitmapGivesMatchedRectangle(int width, int height, int x, int y)
    {
        Bitmap big = Picture(width, height);
        Rectangle part = new Rectangle(x, y, 5, 4);
        Bitmap small = Cut(big, part);

        Assert.Equal(part, Search_Image.searchBitmap(small, big, 0));
        Assert.Equal(part, Search_Image.autoSearchBitmap(small, big, 0));
    }

    [Fact]
    public void NoMatchGivesOriginAndEmptyRectangle()
    {
        Bitmap big = Picture(40, 30);
        Bitmap small = new Bitmap(3, 3);
        // No pixel of the 40×30 picture has red 1, because x * 7 % 256 is never 1 for any x below
        // 40.
        using (Graphics g = Graphics.FromImage(small)) g.Clear(Color.FromArgb(1, 1, 1));
        int tol = 0;

        Assert.Equal(Point.Empty, Search_Image.search(ref big, ref small, ref tol));
        Assert.Equal(Rectangle.Empty, Search_Image.searchBitmap(small, big, 0));
    }

    [Fact]
    public void ToleranceZeroIsExactAndOneLetsEveryBytePass()
    {
        Bitmap big = Picture(40, 30);
        Bitmap small = Cut(big, new Rectangle(13, 6, 5, 4));
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 5; x++)
            {
                Color c = small.GetPixel(x, y);
                // Pixel (13, 6) has red 91 in the picture but 92 here, so every red byte is off by
                // exactly one.
                small.SetPixel(x, y, Color.FromArgb((c.R + 1) % 256, c.G, c.B));
            }

        Assert.Equal(Rectangle.Empty, Search_Image.searchBitmap(small, big, 0));
        // With tolerance 1 every byte passes, so the first place tried, the origin, is the
        // expected result.
        Assert.Equal(new Rectangle(0, 0, 5, 4), Search_Image.searchBitmap(small, big, 1));
    }
}
