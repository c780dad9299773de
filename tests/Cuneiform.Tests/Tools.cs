/*
 * Wraps the command-line PDF programs the tests use. Run starts a program and returns its standard
 * output as UTF-8 text. PdfText, PdfInfo and WordBoxes build the argument strings for pdftotext
 * and pdfinfo on top of Run. NewFolder gives each test an empty folder of its own. Every path is
 * put in double quotes so that names with spaces reach the program as one argument.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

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
            // Shell execution must be off for standard output to be redirected.
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = System.Text.Encoding.UTF8;
            using (Process process = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a program that fills the pipe
                // cannot block while the test waits for it to exit; standard error is not
                // captured.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        internal static string PdfText(string pdf, int page = 0)
        {
            // A page of 0 or less omits -f and -l, so the text of the whole document is returned;
            // the final "-" sends it to standard output.
            string pages = page > 0 ? "-f " + page + " -l " + page + " " : "";
            return Run("pdftotext", "-enc UTF-8 " + pages + "\"" + pdf + "\" -");
        }

        /// <summary>
        /// Left and top edge, in points, of each box of the word on the page, from pdftotext -bbox.
        /// </summary>
        internal static double[][] WordBoxes(string pdf, int page, string word)
        {
            string boxes = Run("pdftotext", "-bbox -f " + page + " -l " + page + " \"" + pdf + "\" -");
            // Matches each word element of the bbox HTML whose text is exactly the word; for
            // example, xMin="12.000" yMin="8.500" becomes {12, 8.5}, and no match gives an empty
            // array.
            return Regex.Matches(boxes, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\"[^>]*>" + word + "<").Cast<Match>()
                .Select(m => new[] { double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) }).ToArray();
        }

        internal static string PdfInfo(string pdf)
        {
            return Run("pdfinfo", "\"" + pdf + "\"");
        }

        internal static string NewFolder()
        {
            // A new GUID under the temp folder's "cuneiform-tests" keeps tests apart; the folders
            // are not removed afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "cuneiform-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
