using System;
using System.Diagnostics;
using System.IO;

namespace Cuneiform.Tests
{
    /// <summary>
    /// Runs poppler's pdftotext and pdfinfo, and makes fresh folders.
    /// </summary>
    internal static class Tools
    {
        internal static string Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = System.Text.Encoding.UTF8;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        internal static string PdfText(string pdf, int page = 0)
        {
            string pages = page > 0 ? "-f " + page + " -l " + page + " " : "";
            return Run("pdftotext", "-enc UTF-8 " + pages + "\"" + pdf + "\" -");
        }

        internal static string PdfInfo(string pdf)
        {
            return Run("pdfinfo", "\"" + pdf + "\"");
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cuneiform-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
