/*
 * Tests the Cuneiform engine wrapper on rendered text. Each recognition test draws known lines
 * with Images.Text, passes the bitmap to Cuneiform.ReadDIB and compares the words, joined by Text,
 * and their rectangles with what was drawn. The other tests drive the engine's lifecycle calls;
 * Done runs in a separate AppDomain because no engine call may follow it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FreeImageAPI;
using Xunit;

namespace Cuneiform.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Words are joined by spaces and lines by "|", and paragraph breaks are dropped, so two
        /// drawn lines give "Hello world|second line" however the engine groups lines into
        /// paragraphs.
        /// </summary>
        internal static string Text(CunPage page)
        {
            return string.Join("|", page.Paragraphs.SelectMany(p => p.Lines).Select(l => string.Join(" ", l.Words.Select(w => w.Text))));
        }

        /// <summary>
        /// ReadDIB must return 0; asserting this first stops the test before a page that was not
        /// filled is used.
        /// </summary>
        private static CunPage Read(Bitmap bmp, Cuneiform.Language language)
        {
            CunPage page;
            Assert.Equal(0, Cuneiform.ReadDIB(bmp, language, false, out page));
            return page;
        }

        /// <summary>
        /// Images.Text converts to the 1-bit format with Clone and sets 300 dpi on the copy, so
        /// both formats should report the same resolution and size.
        /// </summary>
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb)]
        [InlineData(PixelFormat.Format1bppIndexed)]
        public void ReadDibOfABitmapGivesItsWordsWhereTheyStand(PixelFormat format)
        {
            using (Bitmap bmp = Images.Text(format, "Hello world", "second line"))
            {
                CunPage page = Read(bmp, Cuneiform.Language.English);
                Assert.Equal("Hello world|second line", Text(page));
                Assert.Equal(new Size(300, 300), page.Resolution);
                Assert.Equal(bmp.Size, page.PageSize);
                // Lines are drawn from y = 50 and y = 150, 40 pixel text from x = 50.
                CunWord hello = page.Paragraphs[0].Lines[0].Words[0];
                CunWord second = page.Paragraphs.SelectMany(p => p.Lines).ElementAt(1).Words[0];
                // The ranges leave room for where the ink starts inside the 40 pixel em box drawn
                // at x = 50: a few pixels right of and below the drawing point, with the bottom
                // near 50 + 40.
                Assert.InRange(hello.Rect.Left, 50, 58);
                Assert.InRange(hello.Rect.Top, 50, 65);
                Assert.InRange(hello.Rect.Bottom, 80, 95);
                Assert.InRange(second.Rect.Top, 150, 165);
                // The second word must begin right of the first word's right edge, so the words
                // come in reading order and their boxes do not overlap.
                Assert.True(page.Paragraphs[0].Lines[0].Words[1].Rect.Left > hello.Rect.Right);
                Assert.InRange(hello.Confidency, 50, 100);
                // FontIndex points into page.Fonts; a height other than 0 shows the engine filled
                // in a font entry for the word.
                Assert.NotEqual(0, page.Fonts.GetFont(hello.FontIndex).Height);
            }
        }

        [Fact]
        public void ReadDibOfAFreeImageBitmapGivesItsWords()
        {
            // This runs the same recognition through the FreeImage overload: the bitmap is saved
            // as PNG and loaded back with FreeImage.LoadEx.
            string file = Path.Combine(Tools.NewFolder(), "page.png");
            using (Bitmap bmp = Images.Text(PixelFormat.Format24bppRgb, "Hello world"))
                bmp.Save(file, ImageFormat.Png);
            FIBITMAP dib = FreeImage.LoadEx(file);
            CunPage page;
            Assert.Equal(0, Cuneiform.ReadDIB(dib, Cuneiform.Language.English, false, out page));
            // The bitmap is unloaded before the text asserts, so a failing assert there does not
            // leave it loaded.
            FreeImage.Unload(dib);
            Assert.Equal("Hello world", Text(page));
            Assert.InRange(page.Paragraphs[0].Lines[0].Words[0].Rect.Left, 50, 58);
        }

        [Fact]
        public void ReadDibKeepsTheLettersOfTheLanguage()
        {
            // The German and Russian recognisers must return ß, umlauts and Cyrillic letters
            // exactly as drawn.
            using (Bitmap german = Images.Text(PixelFormat.Format24bppRgb, "Größe für Bäume"))
                Assert.Equal("Größe für Bäume", Text(Read(german, Cuneiform.Language.German)));
            using (Bitmap russian = Images.Text(PixelFormat.Format24bppRgb, "Привет мир"))
                Assert.Equal("Привет мир", Text(Read(russian, Cuneiform.Language.Russian)));
        }

        [Fact]
        public void TheEngineAnswersLoadUnloadAndTempDir()
        {
            Assert.True(Cuneiform.IsCuneiformAvailable());
            Assert.True(Cuneiform.LoadEngine());
            string folder = Tools.NewFolder();
            Cuneiform.TempDir = folder;
            Assert.Equal(folder, Cuneiform.TempDir);
            // After UnloadEngine, the read below must still succeed, so recognition has to start
            // the engine again itself.
            Assert.True(Cuneiform.UnloadEngine());
            // Recognition starts the engine again after an unload.
            using (Bitmap bmp = Images.Text(PixelFormat.Format24bppRgb, "again"))
                Assert.Equal("again", Text(Read(bmp, Cuneiform.Language.English)));
        }

        private static void FreeTheEngine()
        {
            // Statics belong to each AppDomain, so the results go back to the test through the
            // domain's data slots "before" and "after".
            AppDomain.CurrentDomain.SetData("before", Cuneiform.IsCuneiformAvailable());
            Cuneiform.Done();
            AppDomain.CurrentDomain.SetData("after", Cuneiform.IsCuneiformAvailable());
        }

        [Fact]
        public void DoneFreesTheEngine()
        {
            // No engine call may follow Done, so it runs in a domain of its own; the library
            // stays loaded for this one.
            AppDomain domain = AppDomain.CreateDomain("done", null, AppDomain.CurrentDomain.SetupInformation);
            // The finally block unloads the domain even when an assert fails.
            try
            {
                domain.DoCallBack(FreeTheEngine);
                // GetData returns object, so the expected value is compared with the boxed bool.
                Assert.Equal(true, domain.GetData("before"));
                Assert.Equal(false, domain.GetData("after"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
