using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Cuneiform.Tests
{
    public class ProcessFileTests
    {
        private static string Save(string folder, string name, ImageFormat format, params string[] lines)
        {
            string file = Path.Combine(folder, name);
            using (Bitmap bmp = Images.Text(PixelFormat.Format24bppRgb, lines))
                bmp.Save(file, format);
            return file;
        }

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
            string image = Save(folder, name, name.EndsWith("png") ? ImageFormat.Png : ImageFormat.Jpeg, "Hello world", "second line");
            string output = Tools.NewFolder();
            Helper(output, CuneiformHelper.OutputType.Pdf).ProcessFile(image);

            string pdf = Path.Combine(output, "page.pdf");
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
            CuneiformHelper helper = Helper(folder, CuneiformHelper.OutputType.Pdf);
            helper.MakeTxt = true;
            helper.MakeXml = true;
            helper.ProcessFile(image);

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
            Tools.Run("img2pdf", "--imgsize 4inx0.8333in -o \"" + pdf + "\" \"" + first + "\" \"" + second + "\"");
            return pdf;
        }

        [Fact]
        public void APdfGetsTheRecognisedWordsUnderItsPages()
        {
            string folder = Tools.NewFolder();
            string pdf = TwoPagePdf(folder);
            string output = Tools.NewFolder();
            Helper(output, CuneiformHelper.OutputType.Pdf).ProcessFile(pdf);

            string result = Path.Combine(output, "scanocr out - word coordinates - with overlay.pdf");
            Assert.Equal("First page", Tools.PdfText(result, 1).Trim());
            Assert.Equal("Second page", Tools.PdfText(result, 2).Trim());
            Assert.Matches(@"Pages: +2\n", Tools.PdfInfo(result));
            Assert.Contains("License", File.ReadAllText(Path.Combine(output, "scan.xml")));
        }

        [Fact]
        public void APdfToTxtWritesAPageBlockForEachPage()
        {
            string folder = Tools.NewFolder();
            string pdf = TwoPagePdf(folder);
            Helper(folder, CuneiformHelper.OutputType.Txt).ProcessFile(pdf);

            Assert.Equal(new[] { "page 1", "Not available without license!", "endpage 1", "page 2", "Not available without license!", "endpage 2" },
                File.ReadAllLines(Path.Combine(folder, "scan.txt")));
        }
    }
}
