/*
 * Tests CuneiformHelper's output writers on a page built by hand, so no recognition is involved.
 * TwoWords gives a 1200 by 600 pixel page at 300 dpi with one line holding "Hi" and "мир". The PDF
 * tests save the document that XmlToPdfWord creates and check it with Tools and pdftoppm. The text
 * test checks what XmlToTxtWord writes without a licence, and the last test checks SharpenImage on
 * a 5 by 5 bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using PdfDocument = PdfNET.PdfDocument;

namespace Cuneiform.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Each character is a 60 by 40 box at y = 100: "Hi" spans x 100 to 220 and "мир" spans 300
        /// to 480. Both words share the one font entry whose index page.Fonts.Add returns.
        /// </summary>
        private static CunPage TwoWords()
        {
            CunPage page = new CunPage(new Size(300, 300), Point.Empty, new Size(1200, 600), 0, 0);
            CunWord hello = new CunWord();
            hello.Add(new CunChar(new Rectangle(100, 100, 60, 40), "H", 90));
            hello.Add(new CunChar(new Rectangle(160, 100, 60, 40), "i", 90));
            CunWord world = new CunWord();
            world.Add(new CunChar(new Rectangle(300, 100, 60, 40), "м", 90));
            world.Add(new CunChar(new Rectangle(360, 100, 60, 40), "и", 90));
            world.Add(new CunChar(new Rectangle(420, 100, 60, 40), "р", 90));
            hello.FontIndex = world.FontIndex = page.Fonts.Add(new CunFont("Arial", 40, false, false, false, false));
            CunLine line = new CunLine();
            line.Add(hello);
            line.Add(world);
            CunParagraph paragraph = new CunParagraph();
            paragraph.Add(line);
            page.Add(paragraph);
            return page;
        }

        [Fact]
        public void XmlToPdfWordWritesThePageSizedByItsDpiWithTheWordsInOrder()
        {
            string pdf = Path.Combine(Tools.NewFolder(), "words.pdf");
            PdfDocument doc = null;
            // doc is passed as null by ref, and the test calls Save on it next, so the call must
            // create the document.
            new CuneiformHelper().XmlToPdfWord(TwoWords(), null, 0, ref doc, 1, 300, 300);
            doc.Save(pdf);

            // 1200 by 600 pixels at 300 dpi is 4 by 2 inches: 288 by 144 points.
            Assert.Matches(@"Page size: +288 x 144 pts", Tools.PdfInfo(pdf));
            // The extracted text must keep the word order and the Cyrillic letters, with one space
            // between the words.
            Assert.Equal("Hi мир", Tools.PdfText(pdf).Trim());
        }

        [Fact]
        public void XmlToPdfWordWithAnImageCoversThePageWithIt()
        {
            string folder = Tools.NewFolder();
            string image = Path.Combine(folder, "page.jpg");
            using (Bitmap bmp = new Bitmap(1200, 600))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                bmp.Save(image, ImageFormat.Jpeg);
            }
            string pdf = Path.Combine(folder, "words.pdf");
            PdfDocument doc = null;
            new CuneiformHelper().XmlToPdfWord(TwoWords(), image, 0, ref doc, 1, 300, 300);
            doc.Save(pdf);

            // At 20 dpi the 4 by 2 inch page renders as 80 by 40 pixels, so the expected size also
            // checks the page size.
            Tools.Run("pdftoppm", "-r 20 -png \"" + pdf + "\" \"" + Path.Combine(folder, "shot") + "\"");
            using (Bitmap shot = new Bitmap(Path.Combine(folder, "shot-1.png")))
            {
                Assert.Equal(new Size(80, 40), shot.Size);
                // (1, 1) and (78, 38) are near opposite corners. (10, 8) lies inside the box of
                // "Hi": x 100 to 220 and y 100 to 140 at 300 dpi become about 6.7 to 14.7 and 6.7
                // to 9.3 at 20 dpi. So the image must show there, with no text painted over it.
                foreach (Point p in new[] { new Point(1, 1), new Point(78, 38), new Point(10, 8) })
                    Assert.True(shot.GetPixel(p.X, p.Y).R > 200 && shot.GetPixel(p.X, p.Y).G < 60);
            }
            // The text must still be extractable even though it is not visible over the image.
            Assert.Equal("Hi мир", Tools.PdfText(pdf).Trim());
        }

        [Fact]
        public void XmlToTxtWordWithoutLicenceWritesTheTrialMessageInThePageBlock()
        {
            TextWriter tw = new StringWriter();
            new CuneiformHelper().XmlToTxtWord(TwoWords(), ref tw, 1);
            // Replacing NewLine with "|" puts the whole output in one string: the page marker, the
            // message and the end marker each end with a line break, and the words themselves are
            // not written.
            Assert.Equal("page 1|Not available without license!|endpage 1|", tw.ToString().Replace(tw.NewLine, "|"));
        }

        [Fact]
        public void SharpenImageSharpensACopyAndLeavesTheInput()
        {
            using (Bitmap input = new Bitmap(5, 5, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < 5; x++)
                    for (int y = 0; y < 5; y++)
                        input.SetPixel(x, y, Color.FromArgb(180, 180, 180));
                input.SetPixel(2, 2, Color.FromArgb(200, 200, 200));
                using (Bitmap sharpened = CuneiformHelper.SharpenImage(input))
                {
                    Assert.Equal(255, sharpened.GetPixel(2, 2).R);
                    // A flat neighbourhood keeps its value; next to the bright pixel it drops.
                    Assert.Equal(180, sharpened.GetPixel(0, 0).R);
                    // 160 is the flat 180 minus the centre pixel's excess of 20; at the centre the
                    // same step pushes the value past 255, so it clips.
                    Assert.Equal(160, sharpened.GetPixel(2, 1).R);
                }
                // SharpenImage returns a new bitmap, disposed on its own, and the input keeps its
                // bright pixel of 200.
                Assert.Equal(200, input.GetPixel(2, 2).R);
            }
        }
    }
}
