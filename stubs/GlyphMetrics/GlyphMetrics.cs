// Stand-in for the GlyphMetrics library, which no registry serves: measures one glyph of a font
// at a resolution with System.Drawing, by drawing it and reading where its ink lies.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace GlyphMetrics
{
    public class GlyphMetrics
    {
        /// <summary>
        /// The glyph's ink: Width is its height above the baseline, Height its whole height, in
        /// pixels at the resolution. A glyph without ink, such as a space, gives 0 by 0.
        /// </summary>
        public SizeF GetMinMax(char c, Font font, float dpiX, float dpiY)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                bmp.SetResolution(dpiX, dpiY);
                int size;
                float ascent;
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    float lineHeight = font.GetHeight(graphics);
                    ascent = lineHeight * font.FontFamily.GetCellAscent(font.Style) / font.FontFamily.GetLineSpacing(font.Style);
                    size = (int)Math.Ceiling(lineHeight * 2) + 4;
                }
                using (Bitmap glyph = new Bitmap(size, size, PixelFormat.Format24bppRgb))
                {
                    glyph.SetResolution(dpiX, dpiY);
                    float baseline = size / 4 + ascent;
                    using (Graphics graphics = Graphics.FromImage(glyph))
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawString(c.ToString(), font, Brushes.Black, size / 4, size / 4, StringFormat.GenericTypographic);
                    }
                    int top = -1, bottom = -1;
                    for (int y = 0; y < size; y++)
                    {
                        for (int x = 0; x < size; x++)
                        {
                            if (glyph.GetPixel(x, y).R < 128)
                            {
                                if (top < 0)
                                    top = y;
                                bottom = y;
                                break;
                            }
                        }
                    }
                    if (top < 0)
                        return SizeF.Empty;
                    return new SizeF(baseline - top, bottom - top + 1);
                }
            }
        }

        /// <summary>
        /// The glyph's advance in pixels at the resolution.
        /// </summary>
        public float GetWidth(char c, Font font, float dpiX, float dpiY)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                bmp.SetResolution(dpiX, dpiY);
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    StringFormat format = new StringFormat(StringFormat.GenericTypographic);
                    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    return graphics.MeasureString(c.ToString(), font, PointF.Empty, format).Width;
                }
            }
        }
    }
}
