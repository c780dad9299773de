using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CuneiformOCR;
using Microsoft.Win32;
using Xunit;

namespace Cuneiform.Tests
{
    /// <summary>
    /// Drives the program's main window as a person does, on a thread of its own that pumps the
    /// window's messages. The saved settings are removed first, unless the test keeps them.
    /// </summary>
    internal class Window : IDisposable
    {
        internal const string SettingsKey = "Software\\GalviVel\\iOCR Sample";
        internal MainForm Form;

        internal Window(bool keepSettings = false)
        {
            if (!keepSettings)
                Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
        }

        private static BlockingCollection<Action> work;

        /// <summary>
        /// Runs the test on the one UI thread that all window tests share, as the program has one:
        /// Mono posts the worker's completion to the thread that made the first window.
        /// </summary>
        internal static void Run(Action test)
        {
            if (work == null)
            {
                work = new BlockingCollection<Action>();
                Thread thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    foreach (Action action in work.GetConsumingEnumerable())
                        action();
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        internal T Get<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>
        /// Puts the image into the path box and reads it, as Browse does after its dialog.
        /// </summary>
        internal void Choose(string image)
        {
            Get<TextBox>("textBoxFilePath").Text = image;
            typeof(MainForm).GetMethod("AnalyzeImage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { image });
        }

        /// <summary>
        /// Puts the folder into the destination box and updates the controls, as the folder
        /// picker does after its dialog.
        /// </summary>
        internal void PickFolder(string folder)
        {
            Get<TextBox>("textBoxDestinationDirectory").Text = folder;
            typeof(MainForm).GetMethod("UpdateControls", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, null);
        }

        internal void Check(string name, bool value)
        {
            Get<CheckBox>(name).Checked = value;
        }

        /// <summary>
        /// Clicks the OCR button and pumps messages until the run has finished, calling
        /// whileRunning with the processing pane, if there is one, at every turn.
        /// </summary>
        internal void Process(Action<ProcessingPane> whileRunning = null)
        {
            Button ocr = Get<Button>("buttonOCR");
            Assert.True(ocr.Enabled);
            ocr.PerformClick();
            BackgroundWorker worker = Get<BackgroundWorker>("bw");
            DateTime end = DateTime.Now.AddMinutes(1);
            while ((worker.IsBusy || !ocr.Enabled) && DateTime.Now < end)
            {
                ProcessingPane pane = Get<ProcessingPane>("pp");
                if (whileRunning != null && pane != null && !pane.IsDisposed)
                    whileRunning(pane);
                Application.DoEvents();
                Thread.Sleep(2);
            }
            Assert.True(ocr.Enabled);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
