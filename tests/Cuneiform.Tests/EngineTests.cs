using System.Drawing;
using System.Linq;
using Xunit;

namespace Cuneiform.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ReadDibOfA24BppBitmapReadsItsLines()
        {
            using (Bitmap bmp = Images.Text(System.Drawing.Imaging.PixelFormat.Format24bppRgb, "Hello world", "second line"))
            {
                CunPage page;
                Assert.Equal(0, Cuneiform.ReadDIB(bmp, Cuneiform.Language.English, false, out page));
                string text = string.Join("|", page.Paragraphs.SelectMany(p => p.Lines).Select(l => string.Join(" ", l.Words.Select(w => w.Text))));
                Assert.Equal("Hello world|second line", text);
            }
        }
    }
}
