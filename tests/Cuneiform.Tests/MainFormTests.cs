/*
 * Drives the main form through the Window helper inside Window.Run and checks its controls by
 * name. One test checks the defaults of a new window and that changes made in one window show in a
 * second window opened with true. One checks that choosing a 1-bit or a colour TIFF changes the
 * offered output formats and the shown dpi. The last walks through the conditions under which the
 * OCR button is enabled.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Cuneiform.Tests
{
    public class MainFormTests
    {
        private static string[] Items(ComboBox box)
        {
            // The combo boxes hold strings, so Cast<string> fails if any other item type is added.
            return box.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void TheWindowOpensWithItsDefaultsAndASecondStartShowsWhatTheFirstSaved()
        {
            // The first window is disposed before the second opens. Every value changed on it,
            // including the form location, must come back in the second window.
            Window.Run(() =>
            {
                using (Window first = new Window())
                {
                    Assert.True(first.Get<CheckBox>("checkBoxPdf").Checked);
                    Assert.True(first.Get<CheckBox>("checkBoxMakeXml").Checked);
                    Assert.False(first.Get<CheckBox>("checkBoxMakeTxt").Checked);
                    Assert.Equal("English", first.Get<ComboBox>("comboBoxLanguage").Text);
                    Assert.Equal(70, first.Get<NumericUpDown>("numericUpDownQuality").Value);
                    Assert.Equal(3, first.Get<ComboBox>("comboBoxImageResolution").SelectedIndex);
                    Assert.True(first.Get<RadioButton>("radioButtonDispose").Checked);
                    // The OCR button is disabled at start; the third test shows it needs at least
                    // a chosen file and an existing folder.
                    Assert.False(first.Get<Button>("buttonOCR").Enabled);

                    first.Check("checkBoxMakeTxt", true);
                    first.Check("checkBoxMultipage", false);
                    first.Get<ComboBox>("comboBoxLanguage").Text = "German";
                    first.Get<NumericUpDown>("numericUpDownQuality").Value = 55;
                    first.Get<RadioButton>("radioButtonAsk").Checked = true;
                    first.Get<TextBox>("textBoxTitle").Text = "%FILENAME%";
                    first.Get<TextBox>("textBoxDestinationDirectory").Text = "/tmp";
                    first.Form.Location = new Point(40, 30);
                }
                using (Window second = new Window(true))
                {
                    Assert.True(second.Get<CheckBox>("checkBoxMakeTxt").Checked);
                    Assert.False(second.Get<CheckBox>("checkBoxMultipage").Checked);
                    Assert.Equal("German", second.Get<ComboBox>("comboBoxLanguage").Text);
                    Assert.Equal(55, second.Get<NumericUpDown>("numericUpDownQuality").Value);
                    Assert.True(second.Get<RadioButton>("radioButtonAsk").Checked);
                    Assert.Equal("%FILENAME%", second.Get<TextBox>("textBoxTitle").Text);
                    Assert.Equal("/tmp", second.Get<TextBox>("textBoxDestinationDirectory").Text);
                    Assert.Equal(new Point(40, 30), second.Form.Location);
                }
            });
        }

        [Fact]
        public void ChoosingAnImageOffersFormatsByItsColourDepthAndShowsItsDpi()
        {
            string folder = Tools.NewFolder();
            // The two files differ in depth and dpi (1 bit at 200, 24 bit at 300), so the
            // resolution box must show each image's own dpi.
            string bilevel = Images.Tiff(Path.Combine(folder, "bw.tif"), true, 200, Images.Text(PixelFormat.Format24bppRgb, "Hello"));
            string colour = Images.Tiff(Path.Combine(folder, "colour.tif"), false, 300, Images.Text(PixelFormat.Format24bppRgb, "Hello"));
            Window.Run(() =>
            {
                using (Window window = new Window())
                {
                    ComboBox formats = window.Get<ComboBox>("comboBoxImageOutput");
                    TextBox resolution = window.Get<TextBox>("textBoxImageResolution");
                    window.Choose(bilevel);
                    // A 1-bit image offers only the Group 4 TIFF and disables the resolution list;
                    // a colour image offers JPEG and LZW TIFF and enables the quality box.
                    Assert.Equal(new[] { "TIFF - GR4" }, Items(formats));
                    Assert.Equal("200", resolution.Text);
                    Assert.False(window.Get<ComboBox>("comboBoxImageResolution").Enabled);

                    window.Choose(colour);
                    Assert.Equal(new[] { "JPEG", "TIFF - LZW" }, Items(formats));
                    Assert.Equal("300", resolution.Text);
                    Assert.True(window.Get<NumericUpDown>("numericUpDownQuality").Enabled);

                    window.Check("checkBoxPdfA", true);
                    // The same file is chosen again after checkBoxPdfA is checked, so the format
                    // list is rebuilt with the box on; it then offers JPEG alone.
                    window.Choose(colour);
                    Assert.Equal(new[] { "JPEG" }, Items(formats));
                }
            });
        }

        [Fact]
        public void TheOcrButtonNeedsAFileAFolderAnOutputALanguageAndAResolutionFrom20To600()
        {
            string folder = Tools.NewFolder();
            string image = Images.Tiff(Path.Combine(folder, "page.tif"), false, 300, Images.Text(PixelFormat.Format24bppRgb, "Hello"));
            Window.Run(() =>
            {
                using (Window window = new Window())
                {
                    Button ocr = window.Get<Button>("buttonOCR");
                    window.Choose(image);
                    Assert.False(ocr.Enabled);
                    window.PickFolder(folder);
                    Assert.True(ocr.Enabled);

                    // With PDF and XML both off and TXT already off, there is no output, so the
                    // button turns off; turning TXT on enables it again.
                    window.Check("checkBoxPdf", false);
                    window.Check("checkBoxMakeXml", false);
                    Assert.False(ocr.Enabled);
                    window.Check("checkBoxMakeTxt", true);
                    Assert.True(ocr.Enabled);
                    window.Check("checkBoxPdf", true);

                    // With the resolution list at index 4, the typed value counts. 650 and 19
                    // disable the button, while 600 and 20 enable it, so both bounds are
                    // inclusive.
                    window.Get<ComboBox>("comboBoxImageResolution").SelectedIndex = 4;
                    window.Get<TextBox>("textBoxImageResolution").Text = "650";
                    Assert.False(ocr.Enabled);
                    window.Get<TextBox>("textBoxImageResolution").Text = "600";
                    Assert.True(ocr.Enabled);
                    window.Get<TextBox>("textBoxImageResolution").Text = "19";
                    Assert.False(ocr.Enabled);
                    window.Get<TextBox>("textBoxImageResolution").Text = "20";
                    Assert.True(ocr.Enabled);

                    window.Get<ComboBox>("comboBoxLanguage").SelectedIndex = -1;
                    Assert.False(ocr.Enabled);
                    window.Get<ComboBox>("comboBoxLanguage").SelectedIndex = 0;
                    Assert.True(ocr.Enabled);
                    // A folder that does not exist disables the button, as having no folder did.
                    window.PickFolder(Path.Combine(folder, "missing"));
                    Assert.False(ocr.Enabled);
                }
            });
        }
    }
}
