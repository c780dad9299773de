/*
 * Tests CuneiformHelper.ProcessFile from input file to written output. Each test draws text into a
 * bitmap and saves it as a PNG, a JPEG, a TIFF, or a PDF built with img2pdf or iTextSharp. It then
 * runs a helper set up by Helper and checks the written files with the PDF command-line programs
 * behind Tools. Output names come from the input's base name: page.png gives page.pdf, page.txt
 * and page.xml. A PDF input instead gives a file ending in "ocr out - word coordinates - with
 * overlay.pdf". TXT and XML output carry a licence message in place of the recognised text, yet
 * the PDF text layers still hold the drawn words.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using iTextSharp.text.pdf;
using Xunit;

namespace Cuneiform.Tests
{
    public class ProcessFileTests
    {
        /// <summary>
        /// Draws the lines into a 24-bit bitmap, saves it in the given format under the given name
        /// and returns the full path; the bitmap is disposed as soon as it is saved.
        /// </summary>
        private static string Save(string folder, string name, ImageFormat format, params string[] lines)
        {
            string file = Path.Combine(folder, name);
            using (Bitmap bmp = Images.Text(PixelFormat.Format24bppRgb, lines))
                bmp.Save(file, format);
            return file;
        }

        /// <summary>
        /// Every helper made here recognises English and writes into destination; callers set any
        /// further options before calling ProcessFile.
        /// </summary>
        private static CuneiformHelper Helper(string destination, CuneiformHelper.OutputType output)
        {
            CuneiformHelper helper = new CuneiformHelper();
            helper.DestinationDirectory = destination;
            helper.OutputFormat = output;
            helper.Language = Cuneiform.Language.English;
            return helper;
        }

        [Theory]
        [InlineData("page.png")]
        [InlineData("page.jpg")]
        public void AnImageBecomesASearchablePdf(string name)
        {
            string folder = Tools.NewFolder();
            // The extension picks the encoder, so "page.png" is saved as PNG and "page.jpg" as
            // JPEG, and both cases must give the same PDF.
            string image = Save(folder, name, name.EndsWith("png") ? ImageFormat.Png : ImageFormat.Jpeg, "Hello world", "second line");
            string output = Tools.NewFolder();
            Helper(output, CuneiformHelper.OutputType.Pdf).ProcessFile(image);

            // The PDF takes the image's base name, so "page.jpg" also gives page.pdf.
            string pdf = Path.Combine(output, "page.pdf");
            // The two drawn lines come back in one text layer, separated only by white space.
            Assert.Matches(@"^Hello world\s+second line$", Tools.PdfText(pdf).Trim());
            // System.Drawing writes no resolution into PNG and JPEG files, so FreeImage reads 72 dpi.
            Assert.Matches(@"Page size: +1200 x 350 pts", Tools.PdfInfo(pdf));
            // The page image, 1200 by 350 pixels, lies over the text.
            Assert.Matches(@"1 +0 image +1200 +350 ", Tools.Run("pdfimages", "-list \"" + pdf + "\""));
        }

        [Fact]
        public void TxtAndXmlBesideThePdfCarryTheLicenceMessage()
        {
            string folder = Tools.NewFolder();
            string image = Save(folder, "page.png", ImageFormat.Png, "Hello world");
            // The destination is the image's own folder, so page.txt, page.xml and page.pdf are
            // all written beside page.png.
            CuneiformHelper helper = Helper(folder, CuneiformHelper.OutputType.Pdf);
            helper.MakeTxt = true;
            helper.MakeXml = true;
            helper.ProcessFile(image);

            // The page is framed by "page 1" and "endpage 1" lines around the licence message.
            Assert.Equal(new[] { "page 1", "Not available without license!", "endpage 1" }, File.ReadAllLines(Path.Combine(folder, "page.txt")));
            Assert.Contains("<License OCR=\"Not available without license!\" />", File.ReadAllText(Path.Combine(folder, "page.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "page.pdf")));
        }

        [Fact]
        public void ProcessRectangleWithoutLicenceAnswersTheTrialMessage()
        {
            using (Bitmap bmp = Images.Text(PixelFormat.Format24bppRgb, "Hello"))
                Assert.Equal("Not available without license.", new CuneiformHelper().ProcessRectangle(bmp, Cuneiform.Language.English));
        }

        /// <summary>
        /// A PDF whose two pages are JPEG images of text at 300 dpi, made with img2pdf.
        /// </summary>
        private static string TwoPagePdf(string folder)
        {
            string first = Save(folder, "one.jpg", ImageFormat.Jpeg, "First page");
            string second = Save(folder, "two.jpg", ImageFormat.Jpeg, "Second page");
            string pdf = Path.Combine(folder, "scan.pdf");
            // --imgsize gives each page the image's size at 300 dpi: 1200 pixels are 4 inches, or
            // 288 points, and 250 pixels are 0.8333 inches, or 60 points.
            Tools.Run("img2pdf", "--imgsize 4inx0.8333in -o \"" + pdf + "\" \"" + first + "\" \"" + second + "\"");
            return pdf;
        }

        [Fact]
        public void APdfGetsTheRecognisedWordsUnderItsPages()
        {
            string folder = Tools.NewFolder();
            string pdf = TwoPagePdf(folder);
            string output = Tools.NewFolder();
            // img2pdf writes decimal points ("287.9885 0 0 59.9976 0.0000 0.0000 cm"), which a
            // German culture must not read as thousands separators.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Helper(output, CuneiformHelper.OutputType.Pdf).ProcessFile(pdf);
            }
            finally
            {
                // Restored in finally, so a ProcessFile that throws cannot leave later tests on
                // this thread running under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // A PDF input is not written as scan.pdf but under this name, built from the input's
            // base name.
            string result = Path.Combine(output, "scanocr out - word coordinates - with overlay.pdf");
            Assert.Equal("First page", Tools.PdfText(result, 1).Trim());
            Assert.Equal("Second page", Tools.PdfText(result, 2).Trim());
            // The text lies where the 300 dpi image shows it: 50 pixels from the left is 12 points.
            Assert.InRange(Tools.WordBoxes(result, 2, "Second")[0][0], 11, 14);
            // The result keeps both pages of the source.
            Assert.Matches(@"Pages: +2\n", Tools.PdfInfo(result));
            // The XML is written into the output folder under the source's base name.
            Assert.Contains("License", File.ReadAllText(Path.Combine(output, "scan.xml")));
        }

        [Fact]
        public void ASearchablePdfWrittenByProcessFileIsRecognisedAgain()
        {
            // Its page holds text operators before the image, and the image is drawn on one line:
            // "q 1200 0 0 350 0 0 cm /img0 Do Q".
            string folder = Tools.NewFolder();
            string image = Save(folder, "page.png", ImageFormat.Png, "Hello world");
            // The first run writes page.pdf into the image's folder; the second run reads that PDF
            // and writes to a fresh folder.
            Helper(folder, CuneiformHelper.OutputType.Pdf).ProcessFile(image);
            string output = Tools.NewFolder();
            Helper(output, CuneiformHelper.OutputType.Pdf).ProcessFile(Path.Combine(folder, "page.pdf"));

            string result = Path.Combine(output, "pageocr out - word coordinates - with overlay.pdf");
            // The page has both text layers, and the new one lies on the old: pdftotext -bbox takes
            // the two as one word.
            Assert.Equal(new[] { "Hello world", "Hello world" }, Tools.Run("pdftotext", "-raw \"" + result + "\" -").Trim().Split('\n'));
            // Only one box for "world" is found on page 1, so the old and new text layers must lie
            // exactly on top of each other.
            Assert.Single(Tools.WordBoxes(result, 1, "world"));
        }

        /// <summary>
        /// Two pages of 288 by 60 points written with iTextSharp: plain text with no image, then
        /// the 1200 by 250 pixel image of "Second page", drawn after a quarter turn and its undoing.
        /// </summary>
        private static string CoverAndTurnedImagePdf(string folder)
        {
            string jpeg = Save(folder, "two.jpg", ImageFormat.Jpeg, "Second page");
            string pdf = Path.Combine(folder, "cover.pdf");
            // The page is 288 by 60 points with no margins, the same size that TwoPagePdf's pages
            // get.
            iTextSharp.text.Document document = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(288, 60), 0, 0, 0, 0);
            using (FileStream stream = File.Create(pdf))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                PdfContentByte content = writer.DirectContent;
                content.BeginText();
                content.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false), 20);
                // Places "Cover" in 20-point Helvetica, 12 points from the left and 30 from the
                // bottom, as text with no image behind it.
                content.SetTextMatrix(12, 30);
                content.ShowText("Cover");
                content.EndText();
                document.NewPage();
                // The second matrix undoes the first, so the image below is drawn under the
                // identity transform, filling the 288 by 60 point page.
                content.ConcatCtm(0, 1, -1, 0, 0, 0);
                content.ConcatCtm(0, -1, 1, 0, 0, 0);
                content.AddImage(iTextSharp.text.Image.GetInstance(File.ReadAllBytes(jpeg)), 288, 0, 0, 60, 0, 0);
                document.Close();
            }
            return pdf;
        }

        [Fact]
        public void APageWithoutAnImageKeepsItsPlaceAndATurnedImageItsSize()
        {
            string folder = Tools.NewFolder();
            string pdf = CoverAndTurnedImagePdf(folder);
            // The result goes beside the source PDF, in the same folder.
            Helper(folder, CuneiformHelper.OutputType.Pdf).ProcessFile(pdf);

            string result = Path.Combine(folder, "coverocr out - word coordinates - with overlay.pdf");
            // The text-only page keeps its place as page 1 and keeps its own text, so page 2 is
            // still the image page.
            Assert.Equal("Cover", Tools.PdfText(result, 1).Trim());
            Assert.Equal("Second page", Tools.PdfText(result, 2).Trim());
            // pdftotext measures yMin from the top, so a value from 0 to 30 puts the top of
            // "Second" in the upper half of the 60-point page.
            Assert.InRange(Tools.WordBoxes(result, 2, "Second")[0][1], 0, 30);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void APdfToTxtWritesAPageBlockForEachPage(bool multiPage)
        {
            string folder = Tools.NewFolder();
            string pdf = TwoPagePdf(folder);
            CuneiformHelper helper = Helper(folder, CuneiformHelper.OutputType.Txt);
            // MultiPage takes both values, and the expected TXT is the same either way: one file
            // holding a block for each page.
            helper.MultiPage = multiPage;
            helper.ProcessFile(pdf);

            Assert.Equal(new[] { "page 1", "Not available without license!", "endpage 1", "page 2", "Not available without license!", "endpage 2" },
                File.ReadAllLines(Path.Combine(folder, "scan.txt")));
        }

        private static string TwoPageTiff(string folder)
        {
            // Two pages at 300 dpi in one TIFF, "Page one" and "Page two", each a single drawn
            // line.
            return Images.Tiff(Path.Combine(folder, "scan.tif"), false, 300,
                Images.Text(PixelFormat.Format24bppRgb, "Page one"), Images.Text(PixelFormat.Format24bppRgb, "Page two"));
        }

        [Fact]
        public void ATiffWithoutOcrBecomesAPdfOfItsPageImages()
        {
            string folder = Tools.NewFolder();
            string tiff = TwoPageTiff(folder);
            CuneiformHelper helper = Helper(folder, CuneiformHelper.OutputType.Pdf);
            // With OCR off no text layer is made, which the empty PdfText check below relies on.
            helper.EnableOcr = false;
            helper.ProcessFile(tiff);

            string pdf = Path.Combine(folder, "scan.pdf");
            Assert.Matches(@"Pages: +2\n", Tools.PdfInfo(pdf));
            // The pages are rescaled to the default output resolution of 200 dpi.
            Assert.Matches(@"2 +1 image +800 +166 ", Tools.Run("pdfimages", "-list \"" + pdf + "\""));
            Assert.Equal("", Tools.PdfText(pdf).Trim());
        }

        [Fact]
        public void ACancelFromAStatusHandlerWithNoCancelSubscriberEndsTheRun()
        {
            string folder = Tools.NewFolder();
            string tiff = TwoPageTiff(folder);
            CuneiformHelper helper = Helper(folder, CuneiformHelper.OutputType.Pdf);
            // The handler cancels at the first status event and at every later one; nothing is
            // subscribed to a cancel event of the helper.
            helper.StatusEvent += (o, e) => e.Cancel = true;

            // A cancelled run returns null and leaves no PDF behind.
            Assert.Null(helper.ProcessFile(tiff));
            Assert.False(File.Exists(Path.Combine(folder, "scan.pdf")));
        }
    }
}
