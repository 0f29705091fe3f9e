/*
 * Builds test images: an uncompressed 24-bit BMP for uploads, and a reader that gets a JPEG's
 * width and height from its frame segment.
 */
namespace Kbase.Tests;

static class Picture
{
    /// <summary>A 24-bit BMP of the given size, a colour gradient.</summary>
    public static byte[] Bmp(int w, int h)
    {
        // BMP rows are padded to a multiple of 4 bytes: a width of 5 needs 15 bytes, rounded up to
        // 16. 54 is the size of the two headers.
        int row = (w * 3 + 3) & ~3, size = 54 + row * h;
        var b = new byte[size];
        b[0] = (byte)'B'; b[1] = (byte)'M';
        BitConverter.GetBytes(size).CopyTo(b, 2);
        BitConverter.GetBytes(54).CopyTo(b, 10);
        BitConverter.GetBytes(40).CopyTo(b, 14);
        BitConverter.GetBytes(w).CopyTo(b, 18);
        BitConverter.GetBytes(h).CopyTo(b, 22);
        BitConverter.GetBytes((short)1).CopyTo(b, 26);
        BitConverter.GetBytes((short)24).CopyTo(b, 28);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int o = 54 + y * row + x * 3;
                // Pixels are stored blue, green, red; the byte casts wrap x and y above 255.
                b[o] = (byte)x; b[o + 1] = (byte)y; b[o + 2] = 128;
            }
        return b;
    }

    /// <summary>Width and height from a JPEG's SOF marker.</summary>
    public static (int, int) JpegSize(byte[] j)
    {
        Assert.True(j[0] == 0xFF && j[1] == 0xD8, "not a JPEG");
        for (int i = 2; i + 9 < j.Length;)
        {
            // A segment is a marker pair followed by a two-byte big-endian length. In a frame
            // segment, height comes before width, so the tuple is built width first.
            int marker = j[i + 1], len = j[i + 2] << 8 | j[i + 3];
            if (marker is >= 0xC0 and <= 0xC3) return (j[i + 7] << 8 | j[i + 8], j[i + 5] << 8 | j[i + 6]);
            i += 2 + len;
        }
        return (0, 0);
    }
}
