namespace CuneiformOCR
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.textBoxFilePath = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOCR = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxDestinationDirectory = new System.Windows.Forms.TextBox();
            this.buttonBrowseFolder = new System.Windows.Forms.Button();
            this.checkBoxPdfA = new System.Windows.Forms.CheckBox();
            this.checkBoxPdf = new System.Windows.Forms.CheckBox();
            this.comboBoxImageOutput = new System.Windows.Forms.ComboBox();
            this.checkBoxMakeTxt = new System.Windows.Forms.CheckBox();
            this.checkBoxMakeXml = new System.Windows.Forms.CheckBox();
            this.labelImageOutput = new System.Windows.Forms.Label();
            this.toolTipFilePath = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipFolderPath = new System.Windows.Forms.ToolTip(this.components);
            this.outputTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.languageBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.customOutputFormatBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.customCompressionBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.comboBoxImageResolution = new System.Windows.Forms.ComboBox();
            this.textBoxImageResolution = new System.Windows.Forms.TextBox();
            this.numericUpDownQuality = new System.Windows.Forms.NumericUpDown();
            this.labelJpeg = new System.Windows.Forms.Label();
            this.labelImageRes = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxMultipage = new System.Windows.Forms.CheckBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonAsk = new System.Windows.Forms.RadioButton();
            this.radioButtonDispose = new System.Windows.Forms.RadioButton();
            this.radioButtonKeep = new System.Windows.Forms.RadioButton();
            this.checkBoxRemoveBlank = new System.Windows.Forms.CheckBox();
            this.checkBoxEnableSilentProcessing = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.buttonTitle = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonAuthor = new System.Windows.Forms.Button();
            this.buttonSubject = new System.Windows.Forms.Button();
            this.buttonKeywords = new System.Windows.Forms.Button();
            this.textBoxAuthor = new System.Windows.Forms.TextBox();
            this.textBoxKeywords = new System.Windows.Forms.TextBox();
            this.labelAuthor = new System.Windows.Forms.Label();
            this.labelKeywords = new System.Windows.Forms.Label();
            this.textBoxSubject = new System.Windows.Forms.TextBox();
            this.labelSubject = new System.Windows.Forms.Label();
            this.checkBoxLaunchViewer = new System.Windows.Forms.CheckBox();
            this.contextMenuStripPDFA = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.wSNAMEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nTUSERToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dATEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tIMEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fILENAMEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.outputTypeBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.languageBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customOutputFormatBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customCompressionBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQuality)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.contextMenuStripPDFA.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxFilePath
            // 
            this.textBoxFilePath.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxFilePath.Location = new System.Drawing.Point(113, 213);
            this.textBoxFilePath.Name = "textBoxFilePath";
            this.textBoxFilePath.ReadOnly = true;
            this.textBoxFilePath.Size = new System.Drawing.Size(321, 20);
            this.textBoxFilePath.TabIndex = 2;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonBrowse.Location = new System.Drawing.Point(439, 211);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(27, 23);
            this.buttonBrowse.TabIndex = 3;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOCR
            // 
            this.buttonOCR.Location = new System.Drawing.Point(392, 281);
            this.buttonOCR.Name = "buttonOCR";
            this.buttonOCR.Size = new System.Drawing.Size(75, 23);
            this.buttonOCR.TabIndex = 8;
            this.buttonOCR.Text = "Process file";
            this.buttonOCR.UseVisualStyleBackColor = true;
            this.buttonOCR.Click += new System.EventHandler(this.buttonOCR_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 216);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Image path:";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(74, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "OCR language:";
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.FormattingEnabled = true;
            this.comboBoxLanguage.Items.AddRange(new object[] {
            "Bulgar",
            "Croatian",
            "Czech",
            "Danish",
            "Dutch",
            "English",
            "Estonian",
            "French",
            "German",
            "Hungar",
            "Italian",
            "Latvian",
            "Lithuanian",
            "Polish",
            "Portuguese",
            "Roman",
            "Ruseng",
            "Russian",
            "Serbian",
            "Slovenian",
            "Spanish",
            "Swedish",
            "Turkish",
            "Ukrainian"});
            this.comboBoxLanguage.Location = new System.Drawing.Point(182, 19);
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.Size = new System.Drawing.Size(118, 21);
            this.comboBoxLanguage.Sorted = true;
            this.comboBoxLanguage.TabIndex = 1;
            this.comboBoxLanguage.SelectedIndexChanged += new System.EventHandler(this.comboBoxLanguage_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(12, 246);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(99, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Destination folder:";
            // 
            // textBoxDestinationDirectory
            // 
            this.textBoxDestinationDirectory.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxDestinationDirectory.Location = new System.Drawing.Point(113, 243);
            this.textBoxDestinationDirectory.Name = "textBoxDestinationDirectory";
            this.textBoxDestinationDirectory.ReadOnly = true;
            this.textBoxDestinationDirectory.Size = new System.Drawing.Size(321, 20);
            this.textBoxDestinationDirectory.TabIndex = 5;
            // 
            // buttonBrowseFolder
            // 
            this.buttonBrowseFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonBrowseFolder.Location = new System.Drawing.Point(440, 241);
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.Size = new System.Drawing.Size(27, 23);
            this.buttonBrowseFolder.TabIndex = 6;
            this.buttonBrowseFolder.Text = "...";
            this.buttonBrowseFolder.UseVisualStyleBackColor = true;
            this.buttonBrowseFolder.Click += new System.EventHandler(this.buttonBrowseFolder_Click);
            // 
            // checkBoxPdfA
            // 
            this.checkBoxPdfA.AutoSize = true;
            this.checkBoxPdfA.Location = new System.Drawing.Point(103, 29);
            this.checkBoxPdfA.Name = "checkBoxPdfA";
            this.checkBoxPdfA.Size = new System.Drawing.Size(59, 17);
            this.checkBoxPdfA.TabIndex = 1;
            this.checkBoxPdfA.Text = "PDF/A";
            this.checkBoxPdfA.UseVisualStyleBackColor = true;
            this.checkBoxPdfA.CheckedChanged += new System.EventHandler(this.checkBoxPdfA_CheckedChanged);
            // 
            // checkBoxPdf
            // 
            this.checkBoxPdf.AutoSize = true;
            this.checkBoxPdf.Checked = true;
            this.checkBoxPdf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPdf.Location = new System.Drawing.Point(27, 29);
            this.checkBoxPdf.Name = "checkBoxPdf";
            this.checkBoxPdf.Size = new System.Drawing.Size(47, 17);
            this.checkBoxPdf.TabIndex = 0;
            this.checkBoxPdf.Text = "PDF";
            this.checkBoxPdf.UseVisualStyleBackColor = true;
            this.checkBoxPdf.CheckedChanged += new System.EventHandler(this.checkBoxPdf_CheckedChanged);
            // 
            // comboBoxImageOutput
            // 
            this.comboBoxImageOutput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxImageOutput.FormattingEnabled = true;
            this.comboBoxImageOutput.Location = new System.Drawing.Point(162, 22);
            this.comboBoxImageOutput.Name = "comboBoxImageOutput";
            this.comboBoxImageOutput.Size = new System.Drawing.Size(127, 21);
            this.comboBoxImageOutput.TabIndex = 1;
            this.comboBoxImageOutput.SelectedIndexChanged += new System.EventHandler(this.comboBoxImageOutput_SelectedIndexChanged);
            // 
            // checkBoxMakeTxt
            // 
            this.checkBoxMakeTxt.AutoSize = true;
            this.checkBoxMakeTxt.Location = new System.Drawing.Point(103, 29);
            this.checkBoxMakeTxt.Name = "checkBoxMakeTxt";
            this.checkBoxMakeTxt.Size = new System.Drawing.Size(47, 17);
            this.checkBoxMakeTxt.TabIndex = 3;
            this.checkBoxMakeTxt.Text = "TXT";
            this.checkBoxMakeTxt.UseVisualStyleBackColor = true;
            this.checkBoxMakeTxt.CheckedChanged += new System.EventHandler(this.checkBoxMakeTxt_CheckedChanged);
            // 
            // checkBoxMakeXml
            // 
            this.checkBoxMakeXml.AutoSize = true;
            this.checkBoxMakeXml.Location = new System.Drawing.Point(27, 29);
            this.checkBoxMakeXml.Name = "checkBoxMakeXml";
            this.checkBoxMakeXml.Size = new System.Drawing.Size(48, 17);
            this.checkBoxMakeXml.TabIndex = 2;
            this.checkBoxMakeXml.Text = "XML";
            this.checkBoxMakeXml.UseVisualStyleBackColor = true;
            this.checkBoxMakeXml.CheckedChanged += new System.EventHandler(this.checkBoxMakeXml_CheckedChanged);
            // 
            // labelImageOutput
            // 
            this.labelImageOutput.Location = new System.Drawing.Point(31, 25);
            this.labelImageOutput.Name = "labelImageOutput";
            this.labelImageOutput.Size = new System.Drawing.Size(121, 13);
            this.labelImageOutput.TabIndex = 0;
            this.labelImageOutput.Text = "Image output format:";
            // 
            // toolTipFilePath
            // 
            this.toolTipFilePath.AutoPopDelay = 5000;
            this.toolTipFilePath.InitialDelay = 200;
            this.toolTipFilePath.ReshowDelay = 100;
            // 
            // toolTipFolderPath
            // 
            this.toolTipFolderPath.AutoPopDelay = 5000;
            this.toolTipFolderPath.InitialDelay = 200;
            this.toolTipFolderPath.ReshowDelay = 100;
            // 
            // outputTypeBindingSource
            // 
            this.outputTypeBindingSource.DataSource = typeof(Cuneiform.CuneiformHelper.OutputType);
            // 
            // languageBindingSource
            // 
            this.languageBindingSource.DataSource = typeof(Cuneiform.Cuneiform.Language);
            // 
            // customOutputFormatBindingSource
            // 
            this.customOutputFormatBindingSource.DataSource = typeof(Cuneiform.CuneiformHelper.CustomOutputFormat);
            // 
            // customCompressionBindingSource
            // 
            this.customCompressionBindingSource.DataSource = typeof(Cuneiform.CuneiformHelper.CustomCompression);
            // 
            // comboBoxImageResolution
            // 
            this.comboBoxImageResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxImageResolution.FormattingEnabled = true;
            this.comboBoxImageResolution.Items.AddRange(new object[] {
            "Low ",
            "Medium ",
            "High ",
            "Original ",
            "Custom"});
            this.comboBoxImageResolution.Location = new System.Drawing.Point(162, 63);
            this.comboBoxImageResolution.Name = "comboBoxImageResolution";
            this.comboBoxImageResolution.Size = new System.Drawing.Size(127, 21);
            this.comboBoxImageResolution.TabIndex = 3;
            this.comboBoxImageResolution.SelectedIndexChanged += new System.EventHandler(this.comboBoxImageResolution_SelectedIndexChanged);
            // 
            // textBoxImageResolution
            // 
            this.textBoxImageResolution.Location = new System.Drawing.Point(295, 63);
            this.textBoxImageResolution.Name = "textBoxImageResolution";
            this.textBoxImageResolution.Size = new System.Drawing.Size(60, 20);
            this.textBoxImageResolution.TabIndex = 4;
            this.textBoxImageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxImageResolution.TextChanged += new System.EventHandler(this.textBoxImageResolution_TextChanged);
            // 
            // numericUpDownQuality
            // 
            this.numericUpDownQuality.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownQuality.Location = new System.Drawing.Point(162, 105);
            this.numericUpDownQuality.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownQuality.Name = "numericUpDownQuality";
            this.numericUpDownQuality.Size = new System.Drawing.Size(69, 20);
            this.numericUpDownQuality.TabIndex = 6;
            this.numericUpDownQuality.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDownQuality.Value = new decimal(new int[] {
            70,
            0,
            0,
            0});
            // 
            // labelJpeg
            // 
            this.labelJpeg.Location = new System.Drawing.Point(31, 107);
            this.labelJpeg.Name = "labelJpeg";
            this.labelJpeg.Size = new System.Drawing.Size(112, 13);
            this.labelJpeg.TabIndex = 5;
            this.labelJpeg.Text = "JPEG quality (1-100):";
            // 
            // labelImageRes
            // 
            this.labelImageRes.Location = new System.Drawing.Point(31, 66);
            this.labelImageRes.Name = "labelImageRes";
            this.labelImageRes.Size = new System.Drawing.Size(99, 13);
            this.labelImageRes.TabIndex = 2;
            this.labelImageRes.Text = "Image resolution:";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(15, 21);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(419, 177);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.groupBox3);
            this.tabPage4.Controls.Add(this.groupBox2);
            this.tabPage4.Controls.Add(this.checkBoxMultipage);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(411, 151);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Output";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxMakeXml);
            this.groupBox3.Controls.Add(this.checkBoxMakeTxt);
            this.groupBox3.Location = new System.Drawing.Point(208, 26);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(180, 63);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "OCR result";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxPdf);
            this.groupBox2.Controls.Add(this.checkBoxPdfA);
            this.groupBox2.Location = new System.Drawing.Point(22, 26);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(180, 63);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "File format";
            // 
            // checkBoxMultipage
            // 
            this.checkBoxMultipage.AutoSize = true;
            this.checkBoxMultipage.Location = new System.Drawing.Point(49, 110);
            this.checkBoxMultipage.Name = "checkBoxMultipage";
            this.checkBoxMultipage.Size = new System.Drawing.Size(162, 17);
            this.checkBoxMultipage.TabIndex = 4;
            this.checkBoxMultipage.Text = "Create multipage PDF output";
            this.checkBoxMultipage.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.checkBoxRemoveBlank);
            this.tabPage1.Controls.Add(this.checkBoxEnableSilentProcessing);
            this.tabPage1.Controls.Add(this.comboBoxLanguage);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(411, 151);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "OCR Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonAsk);
            this.groupBox1.Controls.Add(this.radioButtonDispose);
            this.groupBox1.Controls.Add(this.radioButtonKeep);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Location = new System.Drawing.Point(23, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(368, 54);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "After Cancel";
            // 
            // radioButtonAsk
            // 
            this.radioButtonAsk.AutoSize = true;
            this.radioButtonAsk.Location = new System.Drawing.Point(314, 23);
            this.radioButtonAsk.Name = "radioButtonAsk";
            this.radioButtonAsk.Size = new System.Drawing.Size(46, 17);
            this.radioButtonAsk.TabIndex = 2;
            this.radioButtonAsk.TabStop = true;
            this.radioButtonAsk.Text = "Ask ";
            this.radioButtonAsk.UseVisualStyleBackColor = true;
            // 
            // radioButtonDispose
            // 
            this.radioButtonDispose.AutoSize = true;
            this.radioButtonDispose.Location = new System.Drawing.Point(159, 23);
            this.radioButtonDispose.Name = "radioButtonDispose";
            this.radioButtonDispose.Size = new System.Drawing.Size(147, 17);
            this.radioButtonDispose.TabIndex = 1;
            this.radioButtonDispose.TabStop = true;
            this.radioButtonDispose.Text = "Dispose processed pages";
            this.radioButtonDispose.UseVisualStyleBackColor = true;
            // 
            // radioButtonKeep
            // 
            this.radioButtonKeep.AutoSize = true;
            this.radioButtonKeep.Location = new System.Drawing.Point(19, 23);
            this.radioButtonKeep.Name = "radioButtonKeep";
            this.radioButtonKeep.Size = new System.Drawing.Size(134, 17);
            this.radioButtonKeep.TabIndex = 0;
            this.radioButtonKeep.TabStop = true;
            this.radioButtonKeep.Text = "Keep processed pages";
            this.radioButtonKeep.UseVisualStyleBackColor = true;
            // 
            // checkBoxRemoveBlank
            // 
            this.checkBoxRemoveBlank.AutoSize = true;
            this.checkBoxRemoveBlank.Location = new System.Drawing.Point(42, 119);
            this.checkBoxRemoveBlank.Name = "checkBoxRemoveBlank";
            this.checkBoxRemoveBlank.Size = new System.Drawing.Size(127, 17);
            this.checkBoxRemoveBlank.TabIndex = 3;
            this.checkBoxRemoveBlank.Text = "Remove blank pages";
            this.checkBoxRemoveBlank.UseVisualStyleBackColor = true;
            // 
            // checkBoxEnableSilentProcessing
            // 
            this.checkBoxEnableSilentProcessing.AutoSize = true;
            this.checkBoxEnableSilentProcessing.Location = new System.Drawing.Point(182, 119);
            this.checkBoxEnableSilentProcessing.Name = "checkBoxEnableSilentProcessing";
            this.checkBoxEnableSilentProcessing.Size = new System.Drawing.Size(106, 17);
            this.checkBoxEnableSilentProcessing.TabIndex = 4;
            this.checkBoxEnableSilentProcessing.Text = "Silent processing";
            this.checkBoxEnableSilentProcessing.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.comboBoxImageOutput);
            this.tabPage2.Controls.Add(this.comboBoxImageResolution);
            this.tabPage2.Controls.Add(this.labelImageOutput);
            this.tabPage2.Controls.Add(this.numericUpDownQuality);
            this.tabPage2.Controls.Add(this.textBoxImageResolution);
            this.tabPage2.Controls.Add(this.labelJpeg);
            this.tabPage2.Controls.Add(this.labelImageRes);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(411, 151);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Output Image Settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.textBoxTitle);
            this.tabPage3.Controls.Add(this.buttonTitle);
            this.tabPage3.Controls.Add(this.labelTitle);
            this.tabPage3.Controls.Add(this.buttonAuthor);
            this.tabPage3.Controls.Add(this.buttonSubject);
            this.tabPage3.Controls.Add(this.buttonKeywords);
            this.tabPage3.Controls.Add(this.textBoxAuthor);
            this.tabPage3.Controls.Add(this.textBoxKeywords);
            this.tabPage3.Controls.Add(this.labelAuthor);
            this.tabPage3.Controls.Add(this.labelKeywords);
            this.tabPage3.Controls.Add(this.textBoxSubject);
            this.tabPage3.Controls.Add(this.labelSubject);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(411, 151);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "PDF/A Metadata";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Location = new System.Drawing.Point(87, 25);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(269, 20);
            this.textBoxTitle.TabIndex = 1;
            // 
            // buttonTitle
            // 
            this.buttonTitle.Location = new System.Drawing.Point(362, 23);
            this.buttonTitle.Name = "buttonTitle";
            this.buttonTitle.Size = new System.Drawing.Size(28, 22);
            this.buttonTitle.TabIndex = 2;
            this.buttonTitle.Text = "%";
            this.buttonTitle.UseVisualStyleBackColor = true;
            this.buttonTitle.Click += new System.EventHandler(this.buttonTitle_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(15, 28);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(66, 13);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Title:";
            // 
            // buttonAuthor
            // 
            this.buttonAuthor.Location = new System.Drawing.Point(362, 51);
            this.buttonAuthor.Name = "buttonAuthor";
            this.buttonAuthor.Size = new System.Drawing.Size(28, 22);
            this.buttonAuthor.TabIndex = 5;
            this.buttonAuthor.Text = "%";
            this.buttonAuthor.UseVisualStyleBackColor = true;
            this.buttonAuthor.Click += new System.EventHandler(this.buttonAuthor_Click);
            // 
            // buttonSubject
            // 
            this.buttonSubject.Location = new System.Drawing.Point(362, 79);
            this.buttonSubject.Name = "buttonSubject";
            this.buttonSubject.Size = new System.Drawing.Size(28, 22);
            this.buttonSubject.TabIndex = 8;
            this.buttonSubject.Text = "%";
            this.buttonSubject.UseVisualStyleBackColor = true;
            this.buttonSubject.Click += new System.EventHandler(this.buttonSubject_Click);
            // 
            // buttonKeywords
            // 
            this.buttonKeywords.Location = new System.Drawing.Point(362, 107);
            this.buttonKeywords.Name = "buttonKeywords";
            this.buttonKeywords.Size = new System.Drawing.Size(28, 22);
            this.buttonKeywords.TabIndex = 11;
            this.buttonKeywords.Text = "%";
            this.buttonKeywords.UseVisualStyleBackColor = true;
            this.buttonKeywords.Click += new System.EventHandler(this.buttonKeywords_Click);
            // 
            // textBoxAuthor
            // 
            this.textBoxAuthor.Location = new System.Drawing.Point(87, 53);
            this.textBoxAuthor.Name = "textBoxAuthor";
            this.textBoxAuthor.Size = new System.Drawing.Size(269, 20);
            this.textBoxAuthor.TabIndex = 4;
            // 
            // textBoxKeywords
            // 
            this.textBoxKeywords.Location = new System.Drawing.Point(87, 109);
            this.textBoxKeywords.Name = "textBoxKeywords";
            this.textBoxKeywords.Size = new System.Drawing.Size(269, 20);
            this.textBoxKeywords.TabIndex = 10;
            // 
            // labelAuthor
            // 
            this.labelAuthor.Location = new System.Drawing.Point(15, 56);
            this.labelAuthor.Name = "labelAuthor";
            this.labelAuthor.Size = new System.Drawing.Size(66, 13);
            this.labelAuthor.TabIndex = 3;
            this.labelAuthor.Text = "Author:";
            // 
            // labelKeywords
            // 
            this.labelKeywords.Location = new System.Drawing.Point(15, 112);
            this.labelKeywords.Name = "labelKeywords";
            this.labelKeywords.Size = new System.Drawing.Size(66, 13);
            this.labelKeywords.TabIndex = 9;
            this.labelKeywords.Text = "Keywords:";
            // 
            // textBoxSubject
            // 
            this.textBoxSubject.Location = new System.Drawing.Point(87, 81);
            this.textBoxSubject.Name = "textBoxSubject";
            this.textBoxSubject.Size = new System.Drawing.Size(269, 20);
            this.textBoxSubject.TabIndex = 7;
            // 
            // labelSubject
            // 
            this.labelSubject.Location = new System.Drawing.Point(15, 84);
            this.labelSubject.Name = "labelSubject";
            this.labelSubject.Size = new System.Drawing.Size(66, 13);
            this.labelSubject.TabIndex = 6;
            this.labelSubject.Text = "Subject:";
            // 
            // checkBoxLaunchViewer
            // 
            this.checkBoxLaunchViewer.AutoSize = true;
            this.checkBoxLaunchViewer.Location = new System.Drawing.Point(15, 287);
            this.checkBoxLaunchViewer.Name = "checkBoxLaunchViewer";
            this.checkBoxLaunchViewer.Size = new System.Drawing.Size(227, 17);
            this.checkBoxLaunchViewer.TabIndex = 7;
            this.checkBoxLaunchViewer.Text = "Launch the default viewer after processing";
            this.checkBoxLaunchViewer.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripPDFA
            // 
            this.contextMenuStripPDFA.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wSNAMEToolStripMenuItem,
            this.nTUSERToolStripMenuItem,
            this.dATEToolStripMenuItem,
            this.tIMEToolStripMenuItem,
            this.fILENAMEToolStripMenuItem});
            this.contextMenuStripPDFA.Name = "contextMenuStripPDFA";
            this.contextMenuStripPDFA.Size = new System.Drawing.Size(146, 114);
            this.contextMenuStripPDFA.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStripPDFA_ItemClicked);
            // 
            // wSNAMEToolStripMenuItem
            // 
            this.wSNAMEToolStripMenuItem.Name = "wSNAMEToolStripMenuItem";
            this.wSNAMEToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.wSNAMEToolStripMenuItem.Text = "%WSNAME%";
            // 
            // nTUSERToolStripMenuItem
            // 
            this.nTUSERToolStripMenuItem.Name = "nTUSERToolStripMenuItem";
            this.nTUSERToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.nTUSERToolStripMenuItem.Text = "%NTUSER%";
            // 
            // dATEToolStripMenuItem
            // 
            this.dATEToolStripMenuItem.Name = "dATEToolStripMenuItem";
            this.dATEToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.dATEToolStripMenuItem.Text = "%DATE%";
            // 
            // tIMEToolStripMenuItem
            // 
            this.tIMEToolStripMenuItem.Name = "tIMEToolStripMenuItem";
            this.tIMEToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.tIMEToolStripMenuItem.Text = "%TIME%";
            // 
            // fILENAMEToolStripMenuItem
            // 
            this.fILENAMEToolStripMenuItem.Name = "fILENAMEToolStripMenuItem";
            this.fILENAMEToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.fILENAMEToolStripMenuItem.Text = "%FILENAME%";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 316);
            this.Controls.Add(this.buttonBrowseFolder);
            this.Controls.Add(this.checkBoxLaunchViewer);
            this.Controls.Add(this.textBoxDestinationDirectory);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonOCR);
            this.Controls.Add(this.textBoxFilePath);
            this.Controls.Add(this.buttonBrowse);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "iOCR.NET";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.outputTypeBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.languageBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customOutputFormatBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customCompressionBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQuality)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.contextMenuStripPDFA.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxFilePath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonOCR;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxLanguage;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxDestinationDirectory;
        private System.Windows.Forms.Button buttonBrowseFolder;
        private System.Windows.Forms.BindingSource outputTypeBindingSource;
        private System.Windows.Forms.BindingSource languageBindingSource;
        private System.Windows.Forms.BindingSource customOutputFormatBindingSource;
        private System.Windows.Forms.BindingSource customCompressionBindingSource;
        private System.Windows.Forms.CheckBox checkBoxPdfA;
        private System.Windows.Forms.CheckBox checkBoxPdf;
        private System.Windows.Forms.CheckBox checkBoxMakeTxt;
        private System.Windows.Forms.CheckBox checkBoxMakeXml;
        private System.Windows.Forms.ComboBox comboBoxImageOutput;
        private System.Windows.Forms.Label labelImageOutput;
        private System.Windows.Forms.ToolTip toolTipFilePath;
        private System.Windows.Forms.ToolTip toolTipFolderPath;
        public System.Windows.Forms.ComboBox comboBoxImageResolution;
        public System.Windows.Forms.TextBox textBoxImageResolution;
        private System.Windows.Forms.NumericUpDown numericUpDownQuality;
        private System.Windows.Forms.Label labelJpeg;
        private System.Windows.Forms.Label labelImageRes;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TextBox textBoxTitle;
        private System.Windows.Forms.Button buttonKeywords;
        private System.Windows.Forms.Button buttonSubject;
        private System.Windows.Forms.Button buttonAuthor;
        private System.Windows.Forms.Button buttonTitle;
        private System.Windows.Forms.TextBox textBoxKeywords;
        private System.Windows.Forms.Label labelKeywords;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.TextBox textBoxAuthor;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelSubject;
        private System.Windows.Forms.Label labelAuthor;
        private System.Windows.Forms.CheckBox checkBoxEnableSilentProcessing;
        private System.Windows.Forms.CheckBox checkBoxRemoveBlank;
        private System.Windows.Forms.CheckBox checkBoxMultipage;
        private System.Windows.Forms.CheckBox checkBoxLaunchViewer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonAsk;
        private System.Windows.Forms.RadioButton radioButtonDispose;
        private System.Windows.Forms.RadioButton radioButtonKeep;
        private System.Windows.Forms.TabPage tabPage4;
            private System.Windows.Forms.ContextMenuStrip contextMenuStripPDFA;
            private System.Windows.Forms.ToolStripMenuItem wSNAMEToolStripMenuItem;
            private System.Windows.Forms.ToolStripMenuItem nTUSERToolStripMenuItem;
            private System.Windows.Forms.ToolStripMenuItem dATEToolStripMenuItem;
            private System.Windows.Forms.ToolStripMenuItem tIMEToolStripMenuItem;
            private System.Windows.Forms.ToolStripMenuItem fILENAMEToolStripMenuItem;
            private System.Windows.Forms.GroupBox groupBox3;
            private System.Windows.Forms.GroupBox groupBox2;
    }
}
