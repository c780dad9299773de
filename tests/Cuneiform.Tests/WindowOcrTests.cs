/*
 * Drives the main window through Window and checks what the settings chosen there do to the files
 * written. Each test builds a 300 dpi TIFF or a PNG of drawn text. Ocr then runs one session on
 * the shared UI thread: it opens a new window with its saved settings removed, gives it the image
 * and destination, applies the test's settings, clicks the OCR button and pumps messages until the
 * run ends. The checks on the output then run on the test thread with the PDF tools. Window.Run
 * rethrows there any exception raised inside a session.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CuneiformOCR;
using Xunit;

namespace Cuneiform.Tests
{
    public class WindowOcrTests
    {
        /// <summary>
        /// A 24 bit TIFF at 300 dpi with one page for each text; an empty text makes a blank page.
        /// </summary>
        private static string Scan(string folder, params string[] pages)
        {
            return Images.Tiff(Path.Combine(folder, "scan.tif"), false, 300,
                pages.Select(p => p == "" ? Images.Text(PixelFormat.Format24bppRgb) : Images.Text(PixelFormat.Format24bppRgb, p)).ToArray());
        }

        /// <summary>
        /// Settings are applied after the image and folder are chosen, so they override what
        /// choosing the image put into the controls, such as the image output format; the window is
        /// disposed even when a step throws.
        /// </summary>
        private static void Ocr(string image, string destination, Action<Window> settings, Action<ProcessingPane> whileRunning = null)
        {
            Window.Run(() =>
            {
                using (Window window = new Window())
                {
                    window.Choose(image);
                    window.PickFolder(destination);
                    settings(window);
                    window.Process(whileRunning);
                }
            });
        }

        [Fact]
        public void APngBecomesAPdfWhileThePaneShowsStatusAndProgress()
        {
            string folder = Tools.NewFolder();
            string image = Path.Combine(folder, "letter.png");
            using (var bmp = Images.Text(PixelFormat.Format24bppRgb, "Hello world"))
                bmp.Save(image, ImageFormat.Png);
            List<string> statuses = new List<string>();
            int progress = 0;
            // The callback runs at every pump turn while a pane exists, so statuses gathers each
            // label text seen and progress keeps the highest value reached.
            Ocr(image, folder, w => { }, pane =>
            {
                statuses.Add(pane.labelProcessing.Text);
                progress = Math.Max(progress, pane.progressBarProcessing.Value);
            });
            // The label names the file by its base name, without ".png".
            Assert.Contains("Processing file letter", statuses);
            // Progress must have reached the full 100 at some turn.
            Assert.Equal(100, progress);
            // With the image's own folder as destination, the PDF is letter.pdf beside letter.png.
            Assert.Equal("Hello world", Tools.PdfText(Path.Combine(folder, "letter.pdf")).Trim());
        }

        [Fact]
        public void AMultipageTiffBecomesOnePdfOrOnePdfAPage()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one", "Page two", "Page three");
            // With default settings all three pages go into one scan.pdf.
            Ocr(image, folder, w => { });
            string pdf = Path.Combine(folder, "scan.pdf");
            Assert.Equal(new[] { "Page one", "Page two", "Page three" }, new[] { 1, 2, 3 }.Select(p => Tools.PdfText(pdf, p).Trim()));

            string single = Tools.NewFolder();
            // Unchecking multipage writes one PDF a page, numbered with four digits from 1:
            // scan_0001.pdf to scan_0003.pdf.
            Ocr(image, single, w => w.Check("checkBoxMultipage", false));
            Assert.Equal(new[] { "Page one", "Page two", "Page three" }, new[] { 1, 2, 3 }.Select(p => Tools.PdfText(Path.Combine(single, "scan_000" + p + ".pdf")).Trim()));
            Assert.False(File.Exists(Path.Combine(single, "scan.pdf")));
        }

        [Fact]
        public void RemoveBlankPagesLeavesThemOutOfThePdf()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one", "", "Page three");
            // The middle page is blank, so two of the three pages remain.
            Ocr(image, folder, w => w.Check("checkBoxRemoveBlank", true));
            string pdf = Path.Combine(folder, "scan.pdf");
            Assert.Matches(@"Pages: +2\n", Tools.PdfInfo(pdf));
            // "Page three" moves up to second place.
            Assert.Equal("Page three", Tools.PdfText(pdf, 2).Trim());
        }

        [Fact]
        public void PdfAGetsItsMetadataWithThePlaceholdersExpanded()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one");
            Ocr(image, folder, w =>
            {
                w.Check("checkBoxPdfA", true);
                // %FILENAME% expands to the base name "scan" and %DATE% to today's date as
                // yyyy.MM.dd, which the checks below rebuild with DateTime.Now.
                w.Get<TextBox>("textBoxTitle").Text = "%FILENAME% %DATE%";
                w.Get<TextBox>("textBoxAuthor").Text = "Tester";
            });
            string pdf = Path.Combine(folder, "scan.pdf");
            string info = Tools.PdfInfo(pdf);
            Assert.Contains("Title:           scan " + DateTime.Now.ToString("yyyy.MM.dd"), info);
            Assert.Contains("Author:          Tester", info);
            // pdfinfo -meta prints the XMP metadata, where both the PDF/A part 1 identification
            // and the expanded title must appear.
            string xmp = Tools.Run("pdfinfo", "-meta \"" + pdf + "\"");
            Assert.Contains("<pdfaid:part>1</pdfaid:part>", xmp);
            Assert.Contains("scan " + DateTime.Now.ToString("yyyy.MM.dd"), xmp);
            Assert.Equal("Page one", Tools.PdfText(pdf).Trim());
        }

        [Fact]
        public void XmlAloneMakesNoPdfAWhenThePdfABoxWasLeftChecked()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one");
            Ocr(image, folder, w =>
            {
                w.Check("checkBoxPdfA", true);
                // PDF output is off while the PDF/A box stays checked; the run must still write
                // the XML.
                w.Check("checkBoxPdf", false);
            });
            Assert.Contains("<License OCR=\"Not available without license!\" />", File.ReadAllText(Path.Combine(folder, "scan.xml")));
            // Run reads only standard output, so this holds whether scan.pdf is missing or written
            // without PDF/A identification.
            Assert.DoesNotContain("pdfaid", Tools.Run("pdfinfo", "-meta \"" + Path.Combine(folder, "scan.pdf") + "\""));
        }

        [Fact]
        public void TxtAloneAndXmlCarryTheLicenceMessage()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one", "Page two");
            Ocr(image, folder, w =>
            {
                // Only text output is asked for, so the run writes TXT and XML but no scan.pdf.
                w.Check("checkBoxPdf", false);
                w.Check("checkBoxMakeTxt", true);
            });
            Assert.Equal(new[] { "page 1", "Not available without license!", "endpage 1", "page 2", "Not available without license!", "endpage 2" },
                File.ReadAllLines(Path.Combine(folder, "scan.txt")));
            Assert.Contains("<License OCR=\"Not available without license!\" />", File.ReadAllText(Path.Combine(folder, "scan.xml")));
            Assert.False(File.Exists(Path.Combine(folder, "scan.pdf")));
        }

        [Theory]
        [InlineData("radioButtonDispose", false)]
        [InlineData("radioButtonKeep", true)]
        [InlineData("radioButtonAsk", true)]
        public void CancelDeletesOrKeepsThePagesWritten(string choice, bool kept)
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one", "Page two", "Page three");
            bool cancelled = false;
            // The timer is made inside the settings callback, on the UI thread, so its ticks are
            // handled while Process pumps messages there.
            Timer answer = null;
            Ocr(image, folder, w =>
            {
                w.Check("checkBoxMultipage", false);
                w.Get<RadioButton>(choice).Checked = true;
                // Answers "Yes, keep them" when the pane asks.
                answer = new Timer { Interval = 50 };
                answer.Tick += (s, e) =>
                {
                    // Every 50 ms it searches all open forms and clicks any button reading "Yes"
                    // once the access-key ampersand is removed, so "&Yes" matches too.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        foreach (Button button in form.Controls.OfType<Button>())
                            if (button.Text.Replace("&", "") == "Yes")
                                button.PerformClick();
                };
                answer.Start();
            }, pane =>
            {
                // The pane's only button is clicked at the first turn that shows a pane, and never
                // again.
                if (!cancelled)
                    pane.Controls.OfType<Button>().Single().PerformClick();
                cancelled = true;
            });
            // Disposed after the session, which stops any further ticks.
            answer.Dispose();
            // Dispose deletes the pages written before the cancel, Keep leaves them, and Ask
            // leaves them because the timer answers Yes.
            Assert.Equal(kept, File.Exists(Path.Combine(folder, "scan_0001.pdf")));
            // Whatever the choice, the cancel comes before the third page is written.
            Assert.False(File.Exists(Path.Combine(folder, "scan_0003.pdf")));
        }

        [Fact]
        public void SilentProcessingShowsNoPane()
        {
            string folder = Tools.NewFolder();
            string image = Scan(folder, "Page one");
            bool paneSeen = false;
            // With silent processing no pane is shown, so the callback never runs, yet the PDF is
            // still written.
            Ocr(image, folder, w => w.Check("checkBoxEnableSilentProcessing", true), pane => paneSeen = true);
            Assert.False(paneSeen);
            Assert.Equal("Page one", Tools.PdfText(Path.Combine(folder, "scan.pdf")).Trim());
        }

        [Fact]
        public void LanguageQualityAndResolutionReachTheOutput()
        {
            string folder = Tools.NewFolder();
            string image = Images.Tiff(Path.Combine(folder, "scan.tif"), false, 300, Images.Text(PixelFormat.Format24bppRgb, "Größe für Bäume"));
            Action<Window, int> settings = (w, quality) =>
            {
                w.Get<ComboBox>("comboBoxLanguage").Text = "German";
                // Index 4, together with 150 typed into the box, sets the output resolution
                // checked below.
                w.Get<ComboBox>("comboBoxImageResolution").SelectedIndex = 4;
                w.Get<TextBox>("textBoxImageResolution").Text = "150";
                // Quality is the only setting that differs between the two runs.
                w.Get<NumericUpDown>("numericUpDownQuality").Value = quality;
            };
            Ocr(image, folder, w => settings(w, 95));
            string pdf = Path.Combine(folder, "scan.pdf");
            // The German language setting brings back the umlauts and the ß.
            Assert.Equal("Größe für Bäume", Tools.PdfText(pdf).Trim());
            // 1200 by 250 pixels at 300 dpi become 600 by 125 at 150 dpi, on a page of the same size.
            Assert.Matches(@"1 +0 image +600 +125 ", Tools.Run("pdfimages", "-list \"" + pdf + "\""));
            // The page keeps the source's size: 1200 pixels at 300 dpi are 4 inches, or 288
            // points, and 250 pixels are 60 points.
            Assert.Matches(@"Page size: +288 x 60 pts", Tools.PdfInfo(pdf));
            long fine = new FileInfo(pdf).Length;

            // The second run overwrites scan.pdf in the same folder, so its length is compared
            // with the first run's.
            Ocr(image, folder, w => settings(w, 10));
            Assert.True(new FileInfo(pdf).Length < fine);
        }

        [Fact]
        public void TheImageFormatChosenIsThePageImageOfThePdf()
        {
            string folder = Tools.NewFolder();
            string bilevel = Images.Tiff(Path.Combine(folder, "bw.tif"), true, 300, Images.Text(PixelFormat.Format24bppRgb, "Page one"));
            // The assertion runs inside the session, after the bilevel TIFF is chosen, so it
            // checks the format the window picked without help.
            Ocr(bilevel, folder, w => Assert.Equal("TIFF - GR4", w.Get<ComboBox>("comboBoxImageOutput").Text));
            // The page image keeps 1200 by 250 pixels as one gray component of 1 bit,
            // CCITT-encoded.
            Assert.Matches(@"1 +0 image +1200 +250 +gray +1 +1 +ccitt", Tools.Run("pdfimages", "-list \"" + Path.Combine(folder, "bw.pdf") + "\""));
            Assert.Equal("Page one", Tools.PdfText(Path.Combine(folder, "bw.pdf")).Trim());

            string colour = Scan(folder, "Page one");
            // Overrides the picked format for the colour scan.
            Ocr(colour, folder, w => w.Get<ComboBox>("comboBoxImageOutput").Text = "TIFF - LZW");
            // LZW gives an RGB image of 3 components at 8 bits, which pdfimages lists under the
            // encoding "image" rather than ccitt.
            Assert.Matches(@"1 +0 image +1200 +250 +rgb +3 +8 +image", Tools.Run("pdfimages", "-list \"" + Path.Combine(folder, "scan.pdf") + "\""));
            Assert.Equal("Page one", Tools.PdfText(Path.Combine(folder, "scan.pdf")).Trim());
        }
    }
}
