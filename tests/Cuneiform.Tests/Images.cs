using System.Drawing;
using System.Drawing.Imaging;

namespace Cuneiform.Tests
{
    /// <summary>
    /// Pages of text rendered with System.Drawing at 300 dpi, one line every 100 pixels from 50.
    /// </summary>
    internal static class Images
    {
        internal static Bitmap Text(PixelFormat format, params string[] lines)
        {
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
            Bitmap converted = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), format);
            converted.SetResolution(300, 300);
            bmp.Dispose();
            return converted;
        }
    }
}
