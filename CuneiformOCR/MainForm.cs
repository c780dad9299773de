/*
 * Collects OCR settings in a Windows Forms dialog, keeps them in a per-user registry subkey
 * between sessions, and runs one CuneiformHelper job at a time on a BackgroundWorker. The settings
 * are read on Load and written back on FormClosing. Almost every control change calls
 * UpdateControls, which recomputes which controls are enabled, fills in the resolution text and
 * decides whether the Process button may be used. AnalyzeImage inspects the chosen image with
 * FreeImage to pick the image output formats offered and to record the image's own resolution.
 * buttonOCR_Click copies the settings into a new helper and starts the worker. The helper's
 * progress and status events are marshalled to the UI thread, and a pending cancel request travels
 * back to the helper through their Cancel flag; when the worker completes, the pane is closed and
 * the result may be opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Cuneiform;
using System.IO;
using Microsoft.Win32;
using FreeImageAPI;
using System.Diagnostics;
using System.Globalization;

namespace CuneiformOCR
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Progress pane for the current run. It is null in silent mode and between runs, so
        /// Progress and Status only act on it when it exists.
        /// </summary>
        ProcessingPane pp;
        /// <summary>
        /// A single worker, created once in the constructor, that is reused for every run.
        /// </summary>
        BackgroundWorker bw;
        /// <summary>
        /// A new helper is created for each run, and bw_RunWorkerCompleted reads its OutputFormat
        /// after the run ends.
        /// </summary>
        CuneiformHelper cun;
        /// <summary>
        /// Set by the pane's cancel button and cleared at the start of each run. It is polled on
        /// every progress and status callback.
        /// </summary>
        bool ocrCancelled;
        /// <summary>
        /// The X resolution of the last analyzed image. UpdateControls shows it when the "Original"
        /// preset (index 3) is chosen, and it stays 200 until an image has been read.
        /// </summary>
        int originalResolution = 200;
        /// <summary>
        /// Restores the saved window position before the controls are built. The designer sets
        /// StartPosition to Manual, which is what makes this Location take effect.
        /// </summary>
        public MainForm()
        {
            RegistryKey key = null;
            try
            {
                // CreateSubKey opens the subkey, or creates it when missing, so a first run gets
                // an empty key and the defaults below.
                key = Registry.CurrentUser.CreateSubKey("Software\\GalviVel\\iOCR Sample");

                // The defaults are half the primary screen's width and height, so on a 1920×1080
                // screen a first run opens at (960, 540). The cast to int relies on FormClosing
                // having stored these values as integers.
                int xPosition = (int)key.GetValue("xPosition", Screen.PrimaryScreen.Bounds.Width / 2);
                int yPosition = (int)key.GetValue("yPosition", Screen.PrimaryScreen.Bounds.Height / 2);

                this.Location = new Point(xPosition, yPosition);
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }
            // Controls are created only here, after Location has been set.
            InitializeComponent();
            InitializeBackgroundWorker();
        }
        private void InitializeBackgroundWorker()
        {
            bw = new BackgroundWorker();
            // This must be true, because cun_CancelEvent calls CancelAsync, and BackgroundWorker
            // throws if cancellation is not supported.
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
        }

        /// <summary>
        /// The helper raises this on the worker thread. Invoke is synchronous, so any e.Cancel set
        /// by Status on the UI thread is already in e when the helper continues.
        /// </summary>
        void cun_statusEvent(object o, CuneiformHelper.StatusHandlerEventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new StatusDelegate(Status), e);
                return;
            }
            Status(e);
        }

        /// <summary>
        /// Runs on the UI thread. Besides showing progress, it passes the user's cancel request
        /// back to the helper through e.Cancel.
        /// </summary>
        private void Progress(CuneiformHelper.ProgressHandlerEventArgs e)
        {
            if (pp != null)
            {
                // Setting Value throws if e.Progress lies outside the bar's Minimum to Maximum
                // range.
                pp.progressBarProcessing.Value = e.Progress;
                pp.Update();
                if (ocrCancelled)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Called through Invoke from bw_DoWork once ProcessFile has returned normally.
        /// </summary>
        private void Finished()
        {
            BringToFront();
        }

        private void Status(CuneiformHelper.StatusHandlerEventArgs e)
        {
            if (pp != null)
            {
                pp.labelProcessing.Text = e.Status;
                pp.Update();
                if (ocrCancelled)
                    e.Cancel = true;
            }

        }

        /// <summary>
        /// The same marshalling pattern as cun_statusEvent, but for progress values.
        /// </summary>
        void cun_progressEvent(object o, CuneiformHelper.ProgressHandlerEventArgs e)
        {
            if (InvokeRequired)
            {
                this.Invoke(new ProgressDelegate(Progress), e);
                return;
            }
            Progress(e);
        }

        /// <summary>
        /// Runs on the UI thread. The pane that buttonOCR_Click opened, if any, is closed. An
        /// exception thrown by ProcessFile arrives here as e.Error.
        /// </summary>
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (pp != null)
            {
                pp.Hide();
                pp.Dispose();
                pp = null;
            }

            Cursor = Cursors.Default;
            buttonOCR.Enabled = true;

            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                if (checkBoxMultipage.Checked && checkBoxLaunchViewer.Checked)
                {
                    // Builds the expected output path from the destination folder and the image's
                    // base name. For example, destination C:\out and image C:\scans\page.tif give
                    // C:\out\page, to which ".pdf" or ".txt" is appended.
                    string outputFile = Path.Combine(textBoxDestinationDirectory.Text, Path.GetFileNameWithoutExtension(textBoxFilePath.Text));
                    if (cun.OutputFormat == CuneiformHelper.OutputType.Pdf
                        || cun.OutputFormat == CuneiformHelper.OutputType.PdfA)
                    {
                        // The file is opened only if it exists; Process.Start then hands it to the
                        // shell's default viewer.
                        if (File.Exists(outputFile + ".pdf"))
                            Process.Start(outputFile + ".pdf");
                    }
                    else if (cun.OutputFormat == CuneiformHelper.OutputType.Txt
                        && File.Exists(outputFile + ".txt"))
                    {
                        Process.Start(outputFile + ".txt");
                    }
                }
            }
            
        }

        /// <summary>
        /// Runs on a thread-pool thread. The image path comes in as e.Argument from RunWorkerAsync.
        /// If ProcessFile throws, Finished is skipped and the exception reaches
        /// bw_RunWorkerCompleted as e.Error.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            cun.ProcessFile((string)e.Argument);
            if (InvokeRequired)
            {
                this.Invoke(new FinishedDelegate(Finished));
                return;
            }
            Finished();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Each assignment below that changes a checkbox, index or text raises that control's
            // event, so UpdateControls runs many times during loading.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\GalviVel\\iOCR Sample"))
            {
                textBoxFilePath.Text = (string)key.GetValue("filePath", "");
                // This runs before the saved checkbox states are restored. The PDF/A box still
                // holds its designer default (unchecked), so the image format list is built as for
                // a non-PDF/A run.
                AnalyzeImage(textBoxFilePath.Text);
                // Booleans are stored as the strings "True" and "False", and bool.Parse accepts
                // either case.
                checkBoxPdf.Checked = bool.Parse((string)key.GetValue("checkPdf", "true"));
                checkBoxPdfA.Checked = bool.Parse((string)key.GetValue("checkPdfA", "false"));
                checkBoxMakeTxt.Checked = bool.Parse((string)key.GetValue("checkTxt", "false"));
                checkBoxMakeXml.Checked = bool.Parse((string)key.GetValue("checkXml", "true"));
                // The list is sorted, so the default index 5 is "English" (Bulgar, Croatian,
                // Czech, Danish, Dutch, English).
                comboBoxLanguage.SelectedIndex = (int)key.GetValue("language", 5);
                numericUpDownQuality.Value = (int)key.GetValue("jpegQuality", 70);
                // The default index 3 is the "Original" preset, which shows originalResolution.
                comboBoxImageResolution.SelectedIndex = (int)key.GetValue("resolutionIndex", 3);
                // For presets 0 to 3, the TextChanged handler's UpdateControls overwrites this
                // text again, so the saved custom value survives only when index 4 (Custom) is
                // selected.
                textBoxImageResolution.Text = (string)key.GetValue("customResolution", "");
                textBoxDestinationDirectory.Text = (string)key.GetValue("destinationDirectory", "");

                if (comboBoxImageOutput.Items.Count > 0)
                    comboBoxImageOutput.SelectedIndex = (int)key.GetValue("imageOutputFormat", 0);

                checkBoxMultipage.Checked = bool.Parse((string)key.GetValue("multiPage", "true"));
                checkBoxRemoveBlank.Checked = bool.Parse((string)key.GetValue("removeBlank", "false"));

                textBoxTitle.Text = (string)key.GetValue("titleMetadata", "");
                textBoxAuthor.Text = (string)key.GetValue("authorMetadata", "");
                textBoxSubject.Text = (string)key.GetValue("subjectMetadata", "");
                textBoxKeywords.Text = (string)key.GetValue("keywordsMetadata", "");

                // Any stored value other than "Dispose" or "Ask" selects Keep.
                string radioButtonSetting = (string)key.GetValue("cancelSettings", "Dispose");

                if (radioButtonSetting == "Dispose")
                    radioButtonDispose.Checked = true;
                else if (radioButtonSetting == "Ask")
                    radioButtonAsk.Checked = true;
                else radioButtonKeep.Checked = true;

                checkBoxLaunchViewer.Checked = bool.Parse((string)key.GetValue("launchDefaultViewer",
                    "false"));

                checkBoxEnableSilentProcessing.Checked = bool.Parse((string)key.GetValue("silentProcessing",
                    "false"));
            }

            toolTipFilePath.SetToolTip(textBoxFilePath, textBoxFilePath.Text);
            toolTipFolderPath.SetToolTip(textBoxDestinationDirectory, textBoxDestinationDirectory.Text);
            // UpdateControls sets this same property again just below.
            if (File.Exists(textBoxFilePath.Text))
                comboBoxImageOutput.Enabled = checkBoxPdf.Checked;

            UpdateControls();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfiledialog = new OpenFileDialog();
            openfiledialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // A single filter entry covering BMP, JPEG, TIFF and PNG files.
            openfiledialog.Filter = "Images(*.BMP;*.JPG;*.JPEG;*.TIF;*.TIFF;*.PNG)|*.BMP;*.JPG;*.JPEG;*.TIF;*.TIFF;*.PNG";
            openfiledialog.FilterIndex = 1;
            openfiledialog.RestoreDirectory = true;

            if (openfiledialog.ShowDialog() == DialogResult.OK)
            {
                string imagePath = openfiledialog.FileName;
                textBoxFilePath.Text = imagePath;
                toolTipFilePath.SetToolTip(textBoxFilePath, textBoxFilePath.Text);
                AnalyzeImage(imagePath);
            }

            // Runs even when the dialog is cancelled, re-evaluating the controls for the unchanged
            // path.
            UpdateControls();


        }

        /// <summary>
        /// Rebuilds the image output choices from the image's bit depth and records its horizontal
        /// resolution. A path that does not exist falls back to offering JPEG and TIFF-LZW with
        /// nothing selected.
        /// </summary>
        private void AnalyzeImage(string imagePath)
        {
            if (File.Exists(imagePath))
            {
                // Starts as an empty handle so the finally block has a value to pass to UnloadEx,
                // even if LoadEx throws.
                FIBITMAP dib = new FIBITMAP();
                try
                {
                    dib = FreeImage.LoadEx(imagePath);
                    int bpp = (int)FreeImage.GetBPP(dib);
                    comboBoxImageOutput.Items.Clear();
                    // Images below 4 bits per pixel, such as 1-bit scans, are offered only CCITT
                    // Group 4 TIFF. buttonOCR_Click maps that choice to TIFF_CCITTFAX4.
                    if (bpp < 4)
                    {
                        comboBoxImageOutput.Items.Add("TIFF - GR4");
                        comboBoxImageOutput.SelectedIndex = 0;
                    }
                    else
                    {
                        comboBoxImageOutput.Items.Add("JPEG");
                        // TIFF-LZW is left out while PDF/A is checked, so in that case JPEG is the
                        // only colour choice.
                        if (!checkBoxPdfA.Checked)
                            comboBoxImageOutput.Items.Add("TIFF - LZW");
                        comboBoxImageOutput.SelectedIndex = 0;
                        
                    }
                    if (checkBoxPdf.Checked)
                        comboBoxImageOutput.Enabled = true;

                    // For example, a 300 dpi scan sets originalResolution to 300, which the
                    // Original preset then shows.
                    originalResolution = (int)FreeImage.GetResolutionX(dib);

                }
                finally
                {
                    // UnloadEx frees the bitmap and resets the handle. A file beside the image
                    // with the same base name and a .ficache extension is then deleted if one
                    // exists.
                    FreeImage.UnloadEx(ref dib);
                    if (File.Exists(Path.GetDirectoryName(imagePath)
                        + @"\" + Path.GetFileNameWithoutExtension(imagePath)+ ".ficache"))
                        File.Delete(Path.GetDirectoryName(imagePath)
                        + @"\" + Path.GetFileNameWithoutExtension(imagePath)+ ".ficache");
                }
            }
            else
            {
                comboBoxImageOutput.Items.Clear();
                comboBoxImageOutput.Items.Add("JPEG");
                comboBoxImageOutput.Items.Add("TIFF - LZW");
                
            }
            UpdateControls();
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        private bool CheckInterval(int v, int min, int max)
        {
            return (v >= min && v <= max);
        }

        /// <summary>
        /// Derives every dependent control state from the current inputs and enables the Process
        /// button only when all checks pass. It can be re-entered, because setting SelectedIndex or
        /// Text below raises events that call it again.
        /// </summary>
        private void UpdateControls()
        {
            bool enableOCR = true;

            if (!File.Exists(textBoxFilePath.Text))
                enableOCR = false;

            if (!Directory.Exists(textBoxDestinationDirectory.Text))
                enableOCR = false;

            // At least one output (PDF, XML or TXT) must be chosen.
            if (!checkBoxPdf.Checked && !checkBoxMakeXml.Checked && !checkBoxMakeTxt.Checked)
                enableOCR = false;

            if (comboBoxLanguage.SelectedIndex<0)
                enableOCR = false;

            labelJpeg.Enabled = 
            numericUpDownQuality.Enabled = 
                comboBoxImageOutput.Text == "JPEG";

            // A G4 TIFF is always written at the image's own resolution, so the resolution choice
            // is locked to the Original preset.
            if (comboBoxImageOutput.Text == "TIFF - GR4")
            {
                labelImageRes.Enabled = false;
                comboBoxImageResolution.Enabled = false;
                comboBoxImageResolution.SelectedIndex = 3;
            }
            else
            {
                labelImageRes.Enabled = checkBoxPdf.Checked;
                comboBoxImageResolution.Enabled = checkBoxPdf.Checked;
            }
            
            // Presets map to fixed resolutions: 0 is 100, 1 is 200, 2 is 300 and 3 is the image's
            // own resolution. Index 4 (Custom) keeps whatever the user typed.
            if  (comboBoxImageResolution.SelectedIndex == 3)
                textBoxImageResolution.Text = originalResolution.ToString();

            if (comboBoxImageResolution.SelectedIndex == 0)
                textBoxImageResolution.Text = "100";

            if (comboBoxImageResolution.SelectedIndex == 1)
                textBoxImageResolution.Text = "200";

            if (comboBoxImageResolution.SelectedIndex == 2)
                textBoxImageResolution.Text = "300";

            checkBoxPdfA.Enabled = checkBoxPdf.Checked;

            checkBoxMultipage.Enabled = checkBoxPdf.Checked;

            // The metadata fields can be edited only when both PDF and PDF/A are checked.
            labelTitle.Enabled
                = labelAuthor.Enabled
                = labelSubject.Enabled
                = labelKeywords.Enabled
                = textBoxTitle.Enabled
                = textBoxAuthor.Enabled
                = textBoxSubject.Enabled
                = textBoxKeywords.Enabled = 
                buttonTitle.Enabled
                = buttonAuthor.Enabled
                = buttonSubject.Enabled
                = buttonKeywords.Enabled = checkBoxPdf.Checked && checkBoxPdfA.Checked;

            comboBoxImageOutput.Enabled = checkBoxPdf.Checked;
            labelImageOutput.Enabled = checkBoxPdf.Checked;

            textBoxImageResolution.Enabled = comboBoxImageResolution.SelectedIndex == 4 && checkBoxPdf.Checked;

            // Text that cannot be parsed leaves this at 0, which falls outside 20 to 600 and
            // disables processing.
            int intImageRes = 0;
            try
            {
                intImageRes = int.Parse(textBoxImageResolution.Text);
            }
            catch
            { }
            // The resolution is checked even when PDF is unchecked. For example, "650" or "abc"
            // disables the button, while "20" and "600" are accepted.
            if (!CheckInterval(intImageRes, 20, 600))
                enableOCR = false;
            buttonOCR.Enabled = enableOCR;
        }

        /// <summary>
        /// Expands the placeholders offered by the metadata context menu. Replace is
        /// case-sensitive, so only the exact upper-case tokens are substituted.
        /// </summary>
        private string ReplaceVariables(string input)
        {
            string temp = input.Replace("%WSNAME%", Environment.MachineName);
            temp = temp.Replace("%NTUSER%", Environment.UserName);
            // The date is written as year.month.day, for example 2024.03.07. The time has no
            // separators, so 14:05:09 becomes "140509".
            temp = temp.Replace("%DATE%", DateTime.Now.ToString("yyyy.MM.dd", CultureInfo.InstalledUICulture));
            temp = temp.Replace("%TIME%", DateTime.Now.ToString("HHmmss", CultureInfo.InstalledUICulture));
            // %FILENAME% is the selected image's name without folder or extension.
            temp = temp.Replace("%FILENAME%", 
                Path.GetFileNameWithoutExtension(textBoxFilePath.Text));
            return temp;   
        }

        private void buttonOCR_Click(object sender, EventArgs e)
        {
            // Clears any cancel request left over from a previous run.
            ocrCancelled = false;
            Cursor = Cursors.WaitCursor;
            buttonOCR.Enabled = false;
            if (!checkBoxEnableSilentProcessing.Checked)
            {
                pp = new ProcessingPane();
                pp.CancelEvent += new EventHandler(pp_CancelEvent);
                Point dialogPoint = Location;
                // Centres the pane over the form. For example, a form 500 wide and a pane 300 wide
                // give an X offset of 100.
                pp.Location = new Point(dialogPoint.X + (Width - pp.Width) / 2, dialogPoint.Y + (Height - pp.Height) / 2);
                pp.Show(this);
            }
            try
            {
                Cuneiform.Cuneiform.TempDir = Path.GetTempPath();

                // Each run gets a fresh helper, so handlers are never attached twice to the same
                // instance.
                cun = new CuneiformHelper();
                cun.CancelEvent += new EventHandler(cun_CancelEvent);

                cun.ProgressEvent += new CuneiformHelper.ProgressHandler(cun_progressEvent);
                cun.StatusEvent += new CuneiformHelper.StatusHandler(cun_statusEvent);
                // PDF/A takes precedence over plain PDF, and counts only while PDF is checked. TXT
                // becomes the main output only when PDF is off; otherwise it is produced as an
                // extra file.
                if (checkBoxPdf.Checked && checkBoxPdfA.Checked)
                    cun.OutputFormat = CuneiformHelper.OutputType.PdfA;
                else if (checkBoxPdf.Checked)
                    cun.OutputFormat = CuneiformHelper.OutputType.Pdf;
                // Without PDF, TXT becomes the main output format. With PDF, TXT is only an extra
                // file.
                if (checkBoxMakeTxt.Checked)
                    if (!checkBoxPdf.Checked)
                        cun.OutputFormat = CuneiformHelper.OutputType.Txt;
                    else
                        cun.MakeTxt = true;
                if (checkBoxMakeXml.Checked)
                    cun.MakeXml = true;
                // Enum.Parse needs each list entry's text to match a Language member name exactly,
                // for example "English" maps to Language.English.
                if (comboBoxLanguage.SelectedIndex >= 0)
                    cun.Language = (Cuneiform.Cuneiform.Language)Enum.Parse(typeof(Cuneiform.Cuneiform.Language), comboBoxLanguage.Text);
                cun.JpegQuality = (int)numericUpDownQuality.Value;
                cun.DestinationDirectory = textBoxDestinationDirectory.Text;
                // Maps the chosen image format onto the helper's format, compression and depth
                // settings: G4 TIFF uses depth 8, while LZW TIFF and JPEG use depth 24.
                if (comboBoxImageOutput.SelectedIndex >= 0)
                {
                    if (comboBoxImageOutput.Text.Equals("TIFF - GR4"))
                    {
                        cun.ImageOutputFormat = CuneiformHelper.CustomOutputFormat.Tiff;
                        cun.CustomImageCompression = CuneiformHelper.CustomCompression.TIFF_CCITTFAX4;
                        cun.CustomDepth = 8;
                    }
                    else if (comboBoxImageOutput.Text.Equals("TIFF - LZW"))
                    {
                        cun.ImageOutputFormat = CuneiformHelper.CustomOutputFormat.Tiff;
                        cun.CustomImageCompression = CuneiformHelper.CustomCompression.TIFF_LZW;
                        cun.CustomDepth = 24;
                    }
                    else if (comboBoxImageOutput.Text.Equals("JPEG"))
                    {
                        cun.ImageOutputFormat = CuneiformHelper.CustomOutputFormat.Jpeg;
                        cun.CustomDepth = 24;
                    }
                }
                try
                {
                    // UpdateControls keeps the button disabled unless this text parses to a value
                    // from 20 to 600, so the 200 fallback applies only to text that cannot be
                    // parsed.
                    cun.OutputDpi = int.Parse(textBoxImageResolution.Text);
                }
                catch
                {
                    cun.OutputDpi = 200;
                }
                // These final assignments set MakeTxt and MakeXml equal to their checkboxes,
                // whatever was assigned to them above.
                cun.MakeTxt = checkBoxMakeTxt.Checked;
                cun.MakeXml = checkBoxMakeXml.Checked;
                cun.MultiPage = checkBoxMultipage.Checked;
                cun.RemoveBlank = checkBoxRemoveBlank.Checked;
                cun.EnableOcr = true;
                // Metadata is passed only if at least one field is non-empty. The array always
                // holds four entries in the order title, author, subject, keywords, with
                // placeholders already expanded.
                if (textBoxTitle.Text != ""
                    || textBoxAuthor.Text != ""
                    || textBoxSubject.Text != ""
                    || textBoxKeywords.Text != "")
                {
                    List<string> meta = new List<string>();
                    meta.Add(ReplaceVariables(textBoxTitle.Text));
                    meta.Add(ReplaceVariables(textBoxAuthor.Text));
                    meta.Add(ReplaceVariables(textBoxSubject.Text));
                    meta.Add(ReplaceVariables(textBoxKeywords.Text));
                    cun.PDFAMetadata = meta.ToArray();
                }
                // The path reaches bw_DoWork as e.Argument. RunWorkerAsync throws while the worker
                // is busy, but the Process button stays disabled until the worker completes.
                bw.RunWorkerAsync(textBoxFilePath.Text);
            }
            catch (Exception exc)
            {
                // The worker did not start, so its completion is not coming: the run ends here
                // as a failed run does, which sets the form back and shows the error.
                bw_RunWorkerCompleted(bw, new RunWorkerCompletedEventArgs(null, exc, false));
            }

        }

        /// <summary>
        /// Raised by the helper when it acts on a cancel request. It sets the helper's Keep flag
        /// from the "After Cancel" option and then asks the worker to cancel.
        /// </summary>
        void cun_CancelEvent(object sender, EventArgs e)
        {
            if (radioButtonAsk.Checked)
            {
                // In Ask mode the pane asks the user, and the pane's Keep answer is copied to the
                // helper.
                pp.AskCancel();
                ((CuneiformHelper)sender).Keep = pp.Keep;
                if (pp.Keep)
                    pp.ChangeText("Saving..");
            }
            else if (radioButtonDispose.Checked)
                ((CuneiformHelper)sender).Keep = false;
            else
            {
                // Keep mode always keeps the processed pages and shows a saving message.
                pp.ChangeText("Saving..");
                ((CuneiformHelper)sender).Keep = true;
            }

            bw.CancelAsync();
        }

        void pp_CancelEvent(object sender, EventArgs e)
        {
            // The flag only takes effect at the next Progress or Status callback, which sets
            // e.Cancel for the helper.
            ocrCancelled = true;
        }

        private void buttonBrowseFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            fbd.Description = "Output folder";
            // Browsing starts at the computer root, and the user can create a new folder from the
            // dialog.
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                textBoxDestinationDirectory.Text = fbd.SelectedPath;
                toolTipFolderPath.SetToolTip(textBoxDestinationDirectory, textBoxDestinationDirectory.Text);
            }
            UpdateControls();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Booleans are written as strings and indexes and coordinates as integers, matching
            // the parses and casts in MainForm_Load and the constructor.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\GalviVel\\iOCR Sample"))
            {
                key.SetValue("filePath", textBoxFilePath.Text);
                key.SetValue("checkPdf", checkBoxPdf.Checked.ToString());
                key.SetValue("checkPdfA", checkBoxPdfA.Checked.ToString());
                key.SetValue("checkTxt", checkBoxMakeTxt.Checked.ToString());
                key.SetValue("checkXml", checkBoxMakeXml.Checked.ToString());
                key.SetValue("language", comboBoxLanguage.SelectedIndex);
                key.SetValue("jpegQuality", (int)numericUpDownQuality.Value);
                key.SetValue("destinationDirectory", textBoxDestinationDirectory.Text);
                key.SetValue("imageOutputFormat", comboBoxImageOutput.SelectedIndex);
                key.SetValue("multiPage", checkBoxMultipage.Checked.ToString());
                key.SetValue("removeBlank", checkBoxRemoveBlank.Checked.ToString());
                key.SetValue("titleMetadata", textBoxTitle.Text);
                key.SetValue("authorMetadata", textBoxAuthor.Text);
                key.SetValue("subjectMetadata", textBoxSubject.Text);
                key.SetValue("keywordsMetadata", textBoxKeywords.Text);
                // Dispose is the default. Keep and Ask override it when checked, matching the
                // three choices MainForm_Load restores.
                string radioButtonSetting = "Dispose";
                if (radioButtonKeep.Checked)
                    radioButtonSetting = "Keep";
                if (radioButtonAsk.Checked)
                    radioButtonSetting = "Ask";
                key.SetValue("cancelSettings", radioButtonSetting);
                key.SetValue("launchDefaultViewer", checkBoxLaunchViewer.Checked.ToString());
                key.SetValue("silentProcessing", checkBoxEnableSilentProcessing.Checked.ToString());
                // Read back as integers by the constructor on the next start.
                key.SetValue("xPosition", this.Location.X);
                key.SetValue("yPosition", this.Location.Y);
                key.SetValue("resolutionIndex", comboBoxImageResolution.SelectedIndex);
                key.SetValue("customResolution", textBoxImageResolution.Text);
            }

        }

        private void checkBoxPdf_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxMakeTxt_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void checkBoxPdfA_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// The menu's Tag records which text box should receive the placeholder. The menu opens
        /// just below the button.
        /// </summary>
        private void buttonTitle_Click(object sender, EventArgs e)
        {
            contextMenuStripPDFA.Tag = textBoxTitle;
            contextMenuStripPDFA.Show(buttonTitle, 0, buttonTitle.Height);
        }

        private void buttonAuthor_Click(object sender, EventArgs e)
        {
            contextMenuStripPDFA.Tag = textBoxAuthor;
            // All four buttons are 22 high in the designer, so buttonTitle.Height places the menu
            // correctly for each of them.
            contextMenuStripPDFA.Show(buttonAuthor, 0, buttonTitle.Height);
        }

        private void buttonSubject_Click(object sender, EventArgs e)
        {
            contextMenuStripPDFA.Tag = textBoxSubject;
            contextMenuStripPDFA.Show(buttonSubject, 0, buttonTitle.Height);
        }

        private void buttonKeywords_Click(object sender, EventArgs e)
        {
            contextMenuStripPDFA.Tag = textBoxKeywords;
            contextMenuStripPDFA.Show(buttonKeywords, 0, buttonTitle.Height);
        }

        /// <summary>
        /// Inserts the clicked placeholder text at the caret of the text box stored in Tag,
        /// replacing any selected text. The token is expanded later by ReplaceVariables when
        /// processing starts.
        /// </summary>
        private void contextMenuStripPDFA_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (contextMenuStripPDFA.Tag!=null)
            {
                TextBox txt = contextMenuStripPDFA.Tag as TextBox;
                txt.SelectedText = e.ClickedItem.Text;
            }
        }

        private void checkBoxMakeXml_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void comboBoxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
         
        }

        private void comboBoxImageOutput_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void comboBoxImageResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void textBoxImageResolution_TextChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Typed delegates that Invoke uses to run Progress, Status and Finished on the UI thread.
        /// </summary>
        private delegate void ProgressDelegate(CuneiformHelper.ProgressHandlerEventArgs e);
        private delegate void StatusDelegate(CuneiformHelper.StatusHandlerEventArgs e);
        private delegate void FinishedDelegate();
    }
}
