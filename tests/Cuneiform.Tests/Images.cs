/*
 * Builds test images. Text draws each line in black Liberation Sans on a white bitmap sized to the
 * number of lines, and optionally converts it to another pixel format. Tiff writes bitmaps byte by
 * byte as a little-endian TIFF. Each page is one uncompressed strip followed by its pixel data,
 * its out-of-line values and its directory, and each directory's offset is patched into the field
 * before it, so the pages form a chain.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Cuneiform.Tests
{
    /// <summary>
    /// Pages of text rendered with System.Drawing at 300 dpi, one line every 100 pixels from 50.
    /// </summary>
    internal static class Images
    {
        internal static Bitmap Text(PixelFormat format, params string[] lines)
        {
            // For two lines the bitmap is 1200 by 350: the lines start at y = 50 and 150, with 100
            // pixels left below the last. It is always drawn at 24 bit because Graphics.FromImage
            // cannot draw into indexed formats.
            Bitmap bmp = new Bitmap(1200, 150 + 100 * lines.Length, PixelFormat.Format24bppRgb);
            bmp.SetResolution(300, 300);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font("Liberation Sans", 40, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 50, 50 + 100 * i);
            }
            if (format == PixelFormat.Format24bppRgb)
                return bmp;
            // Converts with Clone and sets 300 dpi on the copy to match the 24-bit case. The
            // source is then disposed, so the caller owns only the returned bitmap.
            Bitmap converted = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), format);
            converted.SetResolution(300, 300);
            bmp.Dispose();
            return converted;
        }

        /// <summary>
        /// Writes the pages as one uncompressed TIFF: 1 bit per pixel (black below 128) or 24 bit
        /// RGB, at the given dpi. System.Drawing under Mono writes neither 1 bit nor several pages.
        /// </summary>
        internal static string Tiff(string file, bool bilevel, int dpi, params Bitmap[] pages)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // "II" marks little-endian byte order and 42 identifies TIFF. The next 4 bytes
                // hold the first directory's offset; they are written as 0 and patched later.
                w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                // nextIfd is the position of the pointer to patch with the next directory's
                // offset; after the last page its 0 stays and ends the chain.
                long nextIfd = w.BaseStream.Position;
                w.Write(0);
                foreach (Bitmap page in pages)
                {
                    long data = w.BaseStream.Position;
                    for (int y = 0; y < page.Height; y++)
                    {
                        // Each row starts on a byte. Bilevel packs 8 pixels per byte, rounded up,
                        // so 1200 pixels take 150 bytes; RGB takes 3 bytes per pixel, 3600.
                        byte[] row = new byte[bilevel ? (page.Width + 7) / 8 : page.Width * 3];
                        for (int x = 0; x < page.Width; x++)
                        {
                            Color c = page.GetPixel(x, y);
                            if (!bilevel)
                            {
                                row[3 * x] = c.R;
                                row[3 * x + 1] = c.G;
                                row[3 * x + 2] = c.B;
                            }
                            else if (c.R < 128)
                                row[x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                        w.Write(row);
                    }
                    // The whole page is one strip, as RowsPerStrip equals the height, so this is
                    // its byte count.
                    long count = w.BaseStream.Position - data;
                    long bits = w.BaseStream.Position;
                    // Three BitsPerSample shorts do not fit the 4-byte value field, so they are
                    // written here and the entry holds their offset. For bilevel the single value
                    // 1 is stored inline, and these bytes go unused.
                    w.Write(new short[] { 8, 8, 8 }.SelectMany(System.BitConverter.GetBytes).ToArray());
                    long resolution = w.BaseStream.Position;
                    // The resolution is the rational dpi/1. The X and Y entries both point to
                    // these 8 bytes, and ResolutionUnit 2 means inch.
                    w.Write(dpi);
                    w.Write(1);
                    long ifd = w.BaseStream.Position;
                    // The writer seeks back to patch the previous pointer with this directory's
                    // offset, then returns to the end.
                    w.BaseStream.Position = nextIfd;
                    w.Write((int)ifd);
                    w.BaseStream.Position = ifd;
                    // Each entry is tag, type (3 SHORT, 4 LONG, 5 RATIONAL), count, and value or
                    // offset, in ascending tag order as TIFF requires. Compression 1 is none. A
                    // SHORT value written as a 4-byte little-endian int lands in the field's first
                    // two bytes, where TIFF reads it.
                    int[][] entries = {
                        new[] { 256, 4, 1, page.Width }, new[] { 257, 4, 1, page.Height },
                        new[] { 258, 3, bilevel ? 1 : 3, bilevel ? 1 : (int)bits }, new[] { 259, 3, 1, 1 },
                        new[] { 262, 3, 1, bilevel ? 0 : 2 }, new[] { 273, 4, 1, (int)data },
                        new[] { 277, 3, 1, bilevel ? 1 : 3 }, new[] { 278, 4, 1, page.Height },
                        new[] { 279, 4, 1, (int)count }, new[] { 282, 5, 1, (int)resolution },
                        new[] { 283, 5, 1, (int)resolution }, new[] { 296, 3, 1, 2 } };
                    w.Write((short)entries.Length);
                    foreach (int[] e in entries)
                    {
                        w.Write((short)e[0]);
                        w.Write((short)e[1]);
                        w.Write(e[2]);
                        w.Write(e[3]);
                    }
                    // The next-directory field follows the entries; it is written as 0 and patched
                    // if another page follows.
                    nextIfd = w.BaseStream.Position;
                    w.Write(0);
                }
            }
            return file;
        }
    }
}
