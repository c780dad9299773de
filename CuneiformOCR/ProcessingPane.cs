using System;
using System.Windows.Forms;

namespace CuneiformOCR
{
    /// <summary>
    /// Shows the status and progress of the file being processed, with a Cancel button. MainForm
    /// calls ChangeText and AskCancel from the helper's worker thread, so both run their work on
    /// the pane's own thread.
    /// </summary>
    public partial class ProcessingPane : Form
    {
        public event EventHandler CancelEvent;

        private bool keep = false;
        /// <summary>
        /// Whether the pages already processed are kept after a cancel; set by AskCancel.
        /// </summary>
        public bool Keep
        {
            get { return keep; }
            set { keep = value; }
        }

        public ProcessingPane()
        {
            InitializeComponent();
        }

        public void ChangeText(string text)
        {
            if (InvokeRequired)
            {
                this.Invoke(new ChangeTextDelegate(ChangeText), text);
                return;
            }
            labelProcessing.Text = text;
            Update();
        }

        /// <summary>
        /// Asks whether the pages already processed are kept, and sets Keep from the answer.
        /// </summary>
        public void AskCancel()
        {
            if (InvokeRequired)
            {
                this.Invoke(new AskCancelDelegate(AskCancel));
                return;
            }
            keep = MessageBox.Show(this, "Keep the pages already processed?", "Cancel",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            if (CancelEvent != null)
                CancelEvent(this, e);
        }

        private delegate void ChangeTextDelegate(string text);
        private delegate void AskCancelDelegate();
    }
}
