/*
 * Runs OCR over image and PDF files and writes the recognised text as searchable PDF or PDF/A,
 * plain text and XML. ProcessFile is the entry point. It sets fOk when the calling assembly's
 * public key token is in a key list, picks a branch by output type and extension, and loads pages
 * with FreeImage. Cuneiform.ReadDIB turns each page into a CunPage, which XmlToPdfWord, XmlToPdf,
 * XmlToTxtWord, MakePageXml and MakeBigXml write out. PDF input becomes a text-only document that
 * is stamped under the source pages with iTextSharp. Settings, progress counters and fOk are
 * instance fields that persist across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using PdfNET;
using PdfNET.Pdfa;
using GlyphMetrics;
using FreeImageAPI;
using System.IO;
using System.Xml.Serialization;
using Cuneiform.OCRPaged;
using iTextSharp.text.pdf;
using System.util;
using System.Reflection;
using System.Globalization;
using PdfDocument = PdfNET.PdfDocument;
using PdfPage = PdfNET.PdfPage;
using Language = Cuneiform.Cuneiform.Language;

namespace Cuneiform
{
    /// <summary>
    /// Callers set the output options through the properties, subscribe to StatusEvent and
    /// ProgressEvent, and then call ProcessFile once per file. Fields such as outputFolder, fOk,
    /// progress and initialProgress are changed during a call and keep their values for later calls
    /// on the same instance.
    /// </summary>
    public class CuneiformHelper
    {
        /// <summary>
        /// Raised with null event arguments the first time a TIFF page loop or the single-image
        /// branch sees a Cancel flag set by a listener.
        /// </summary>
        public event EventHandler CancelEvent;

        /// <summary>
        /// ProcessFile starts this timer, calls Reset on it around each FreeImage call that may
        /// take long, and stops it in its outer finally block, so it is stopped on every exit path.
        /// </summary>
        public OperationTime Timeout { get; private set; }

        /// <summary>
        /// When false, a run that is cancelled a second time deletes the text, XML and PDF files it
        /// has already written for the current input.
        /// </summary>
        private bool keep = false;
        public bool Keep
        {
            get { return keep; }
            set { keep = value; }
        }

        /// <summary>
        /// Lower-case hexadecimal public key tokens, in the same format that
        /// GetCallingAssemblyPublicKey produces. A match with any entry lets ProcessFile set fOk
        /// and lets ProcessRectangle return text. PdfU accepts only entries 0 and 2.
        /// </summary>
        List<String> licenseEnum = new List<string> { "0f39e99d1779eea1", "e28705c1b43e1b01", "50d0c357594f8433", "83b340f970454624" };
        /// <summary>
        /// Set once in the constructor from Test.Ok and not changed afterwards. When false, the
        /// text and XML writers produce full output even while fOk is false, and ProcessFile calls
        /// the PdfNET unlock methods for any caller.
        /// </summary>
        bool lOk = true;
        /// <summary>
        /// Highest percentage already sent to ProgressEvent for the current file. A new value is
        /// fired only when it is greater than this one, and both counters go back to 0 when a file
        /// finishes.
        /// </summary>
        int initialProgress;
        /// <summary>
        /// Last computed percentage. It is also the value sent with the status-time progress
        /// events, so the first event for a file carries whatever this field holds at that point.
        /// </summary>
        int progress;
        /// <summary>
        /// Set to true by ProcessFile after a token match and never set back to false on this
        /// instance. XmlToTxtWord, MakeBigXml and MakePageXml read it to decide between full output
        /// and the placeholder.
        /// </summary>
        bool fOk = false;

        #region Private parameters

        /// <summary>
        /// Passed unchanged as the FreeImage JPEG save flags, so it acts as the JPEG quality, with
        /// 100 as the highest setting.
        /// </summary>
        private int quality = 100;
        /// <summary>
        /// An empty value is replaced by the input file's folder on the first ProcessFile call.
        /// Output paths are built by appending a backslash and the file name to this value.
        /// </summary>
        private String outputFolder = "";
        /// <summary>
        /// A value of 0 means the first page's own horizontal dpi is used, and that value is then
        /// applied to the remaining pages of the file.
        /// </summary>
        private int outputDpi = 200;
        /// <summary>
        /// Passed to Cuneiform.ReadDIB. XmlToPdfWord also compares it with Language.Russian to
        /// choose the font character set.
        /// </summary>
        private Language lang;

        #endregion

        #region Events

        /// <summary>
        /// A listener can set Cancel to ask ProcessFile to stop. ProcessFile reuses one instance
        /// for the whole call, so once the flag is set it stays set for the later checks.
        /// </summary>
        public class StatusHandlerEventArgs : EventArgs
        {
            private string status = "";

            public string Status
            {
                get { return status; }
                set { status = value; }
            }

            private bool cancel;

            public bool Cancel
            {
                get { return cancel; }
                set { cancel = value; }
            }
        }

        /// <summary>
        /// Same cancellation contract as StatusHandlerEventArgs. Progress holds a percentage from 0
        /// to 100 for the current file.
        /// </summary>
        public class ProgressHandlerEventArgs : EventArgs
        {
            private int progress;

            public int Progress
            {
                get { return progress; }
                set { progress = value; }
            }

            private bool cancel;

            public bool Cancel
            {
                get { return cancel; }
                set { cancel = value; }
            }
        }

        public delegate void StatusHandler(object o, StatusHandlerEventArgs e);
        public delegate void ProgressHandler(object o, ProgressHandlerEventArgs e);

        public event StatusHandler StatusEvent;
        public event ProgressHandler ProgressEvent;

        /// <summary>
        /// Handlers run synchronously on the thread that called ProcessFile, so any Cancel flag
        /// they set is visible right after this call returns.
        /// </summary>
        private void FireStatus(StatusHandlerEventArgs e)
        {
            if (StatusEvent != null)
            {
                StatusEvent(this, e);
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached. In that case a Cancel flag can never be set
        /// and processing always runs to the end.
        /// </summary>
        private void FireProgress(ProgressHandlerEventArgs e)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(this, e);
            }
        }

        #endregion


        /// <summary>
        /// When true, all pages of one input go into one PDF, one text file and one combined XML.
        /// When false, each page gets its own file with a four-digit suffix.
        /// </summary>
        private bool multi = true;
        /// <summary>
        /// When false, the PDF branches write image-only pages through XmlToPdf and do no
        /// recognition.
        /// </summary>
        private bool ocr = true;
        private CustomCompression customCompression = CustomCompression.DEFAULT;
        /// <summary>
        /// Pdf and PdfA take the image branches that build a PDF document. Txt takes the text
        /// branch, and no PDF is created there.
        /// </summary>
        private OutputType outputType = OutputType.Pdf;
        /// <summary>
        /// Defaults to the first enum member, Jpeg, until ImageOutputFormat is set. Pages below 8
        /// bpp ignore this and are written as TIFF.
        /// </summary>
        private CustomOutputFormat customOutputFormat;
        /// <summary>
        /// The filter passed to FreeImage.Rescale when a page is brought to the output dpi.
        /// </summary>
        private FREE_IMAGE_FILTER imageResamplingQuality = FREE_IMAGE_FILTER.FILTER_BICUBIC;
        /// <summary>
        /// While false, a PDF input is merged with its text layer through PdfStamper after
        /// extraction.
        /// </summary>
        private bool newPdf;
        public OutputType OutputFormat { get => outputType; set => outputType = value; }
        public Language Language { get => lang; set => lang = value; }
        public int JpegQuality { get => quality; set => quality = value; }
        public string DestinationDirectory { get => outputFolder; set => outputFolder = value; }
        public CustomOutputFormat ImageOutputFormat { get => customOutputFormat; set => customOutputFormat = value; }
        /// <summary>
        /// A value of 0 keeps each file's own horizontal resolution, as described for the outputDpi
        /// field.
        /// </summary>
        public int OutputDpi { get => outputDpi; set => outputDpi = value; }
        /// <summary>
        /// Turns on the .txt output in the PDF branches. The Txt output type writes text whether or
        /// not this is set.
        /// </summary>
        private bool makeTxt = false;
        /// <summary>
        /// Turns on XML output, either per page or combined through MakeBigXml, depending on
        /// MultiPage.
        /// </summary>
        private bool makeXml = false;
        private int customDepth = 8;

        public bool MakeTxt { get => makeTxt; set => makeTxt = value; }
        public bool MakeXml { get => makeXml; set => makeXml = value; }
        public int CustomDepth { get => customDepth; set => customDepth = value; }
        public bool MultiPage { get => multi; set => multi = value; }
        /// <summary>
        /// When true, ProcessFile skips the PdfNET unlock calls for callers whose token matches the
        /// key list. It can only be changed through PdfU.
        /// </summary>
        private bool pdfUnlocked = false; 
        /// <summary>
        /// When true, pages on which nothing is recognised are left out of the outputs and flagged
        /// false in the array that ProcessFile returns.
        /// </summary>
        private bool removeBlank = false;

        public bool RemoveBlank { get => removeBlank; set => removeBlank = value; }
        public bool EnableOcr { get => ocr; set => ocr = value; }
        public CustomCompression CustomImageCompression { get => customCompression; set => customCompression = value; }

        /// <summary>
        /// Expects exactly four values in the order Title, Author, Subject, Keywords. Fewer values
        /// throw IndexOutOfRangeException.
        /// </summary>
        public string[] PDFAMetadata
        {
            set
            {
                // Each assignment replaces the whole dictionary. There is no getter, and until the
                // property is set the field stays null, in which case ConvertToPdfa leaves the
                // converter's metadata untouched.
                pdfaMetadata = new Dictionary<string, string>(4);
                pdfaMetadata.Add("Title", value[0]);
                pdfaMetadata.Add("Author", value[1]);
                pdfaMetadata.Add("Subject", value[2]);
                pdfaMetadata.Add("Keywords", value[3]);
            }
        }

        /// <summary>
        /// Maps NORMAL to bicubic and HIGH to Lanczos3 for all rescaling.
        /// </summary>
        public ResamplingQuality ImageResamplingQuality
        {
            // Only the Lanczos3 filter reports HIGH. Bicubic, the initial value, reports NORMAL.
            get { return imageResamplingQuality == FREE_IMAGE_FILTER.FILTER_LANCZOS3 ? ResamplingQuality.HIGH : ResamplingQuality.NORMAL; }
            // The setter is the only place the filter changes, so the field only ever holds one of
            // these two filters.
            set { imageResamplingQuality = value == ResamplingQuality.NORMAL ? FREE_IMAGE_FILTER.FILTER_BICUBIC : FREE_IMAGE_FILTER.FILTER_LANCZOS3; }
        }

        /// <summary>
        /// Lower-case hex of the caller's public key token, two characters per byte. For example,
        /// byte 0xA3 becomes "a3". An unsigned caller yields an empty string.
        /// </summary>
        private String GetCallingAssemblyPublicKey()
        {
            StringBuilder publickey = new StringBuilder();
            // An unsigned assembly has an empty token array, so the loop below adds nothing.
            var pk = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

            for (int i = 0; i < pk.Length; i++)
            {
                // Dividing by 16 and masking with 15 gives the high nibble, which is the first of
                // the two digits written for each byte.
                publickey.Append("0123456789abcdef"[pk[i] / 16 & 15]);
                publickey.Append("0123456789abcdef"[pk[i] & 15]);
            }
            return publickey.ToString();
        }

        /// <summary>
        /// The mode is applied only for callers whose token matches entry 0 or entry 2 of the key
        /// list.
        /// </summary>
        public void PdfU(bool mode)
        {
            // The token string is computed once for each comparison. For any other caller the call
            // returns silently and pdfUnlocked keeps its previous value.
            if (GetCallingAssemblyPublicKey().Equals(licenseEnum[0]) || GetCallingAssemblyPublicKey().Equals(licenseEnum[2]))
                pdfUnlocked = mode;
        }

        /// <summary>
        /// Ensures the temp subfolder used for intermediate page images exists, and starts the
        /// operation timer object.
        /// </summary>
        public CuneiformHelper()
        {

            // Path.GetTempPath ends with a directory separator, so plain concatenation gives a
            // valid subfolder path. The same string is used later for the temporary page images.
            if (!Directory.Exists(Path.GetTempPath() + @"Cuneiform\"))
            {
                Directory.CreateDirectory(Path.GetTempPath() + @"Cuneiform\");
            }
            // The Ok result is read only here, so lOk reflects the state at construction time for
            // the whole life of the instance.
            Test verif = new Test();
            lOk = verif.Ok;
            // The timer is created here but only started by ProcessFile.
            Timeout = new OperationTime();
        }

        [DllImport("gdi32.dll")]
        private static extern bool GetTextExtentPoint32(
        IntPtr hdc, string lpString, int cbString, out Size lpSize);

        /// <summary>
        /// Returns the pixel right edge of the measured range inside a 1000x1000 layout box. Longer
        /// strings wrap and are then measured wrongly. An empty string returns 0 without measuring.
        /// </summary>
        private int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            // The empty string check runs before any measuring, so an empty range is never passed
            // to MeasureCharacterRanges.
            if (text == "")
                return 0;

            // GenericDefault keeps GDI+ layout padding, which is part of the measured region.
            // Because of that, the result is not a pure glyph width.
            StringFormat format = new StringFormat(StringFormat.GenericDefault);
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);
            // One range covering the whole string, so the single region returned describes all
            // characters together.
            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };

            format.SetMeasurableCharacterRanges(ranges);
            // Without this flag trailing spaces are ignored, so "ab " would measure the same as
            // "ab".
            format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

            // MeasureCharacterRanges returns one region per range set above, so index 0 is the
            // only entry.
            Region[] regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);

            // Right includes any left offset of the region, and the cast truncates, so a right
            // edge of 57.8 px is returned as 57.
            return (int)rect.Right;
        }

        /// <summary>
        /// Builds one Line per "line" element, using the average of its words' bottom attributes.
        /// The inner loop reads forward until the reader reaches the closing "line" node.
        /// </summary>
        private List<Line> CreateLines(string xml)
        {
            List<Line> lines = new List<Line>();
            // This constructor treats the string as a file path or URL to read from, not as XML
            // content.
            XmlTextReader reader = new XmlTextReader(xml);
            // Disables external resolution, so DTDs or entities that the XML references are not
            // fetched.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                // Only opening line elements start a new Line. Closing tags with the same name are
                // skipped by the NodeType test.
                if (reader.Name.Equals("line") && reader.NodeType != XmlNodeType.EndElement)
                {
                    float bottom = 0;
                    int count = 0;
                    do
                    {
                        // Advances one node at a time inside the line, including whitespace and
                        // text nodes, until the closing line tag is reached.
                        reader.Read();
                        if (reader.Name.Equals("word") && reader.NodeType != XmlNodeType.EndElement)
                        {
                            // Walks every attribute of the word element and picks out the bottom
                            // one, so the order of the attributes does not matter.
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader.Name == "bottom")
                                {
                                    // float.Parse uses the current culture, so the decimal
                                    // separator in the XML must match that culture.
                                    float value = float.Parse(reader.Value);
                                    bottom += value;
                                    count++;
                                }
                            }
                        }
                    } while (reader.Name != "line");
                    // A line with no word bottoms gives 0/0, which is NaN for a float and does not
                    // throw.
                    bottom /= count;
                    // The Line keeps only the average bottom. For example, two words with bottoms
                    // 100 and 104 give a line at 102.
                    lines.Add(new Line(bottom));
                }
            }
            reader.Close();
            return lines;
        }

        /// <summary>
        /// Height of the word's ink: the largest ascent plus the largest descent over all its
        /// characters. GetMinMax returns ascent in Width and total height in Height.
        /// </summary>
        private float GetBoundingBoxHeight(string word, Font font, float dpix, float dpiy)
        {
            // A new metrics object is created on every call, so the results do not depend on
            // earlier calls.
            GlyphMetrics.GlyphMetrics metrics = new GlyphMetrics.GlyphMetrics();
            float maxAscent = 0;
            float maxDescent = 0;
            for (int i = 0; i < word.Length; i++)
            {
                // For example, a glyph with ascent 30 and height 38 has a descent of 8. Together
                // with another glyph with ascent 25 and height 25, the word height is 30 + 8 = 38.
                // An empty word returns 0.
                SizeF minMax = metrics.GetMinMax(word[i], font, dpix, dpiy);
                if (minMax.Width > maxAscent)
                    maxAscent = minMax.Width;
                if (minMax.Height - minMax.Width > maxDescent)
                    maxDescent = minMax.Height - minMax.Width;
            }
            return maxAscent + maxDescent;
        }

        /// <summary>
        /// Sum of the advance widths of all characters, with no kerning between pairs. An empty
        /// word gives 0.
        /// </summary>
        private float GetBoundingBoxWidth(string word, Font font, float dpix, float dpiy)
        {
            GlyphMetrics.GlyphMetrics metrics = new GlyphMetrics.GlyphMetrics();
            float width = 0;
            for (int i = 0; i < word.Length; i++)
                width += metrics.GetWidth(word[i], font, dpix, dpiy);
            return width;
        }

        /// <summary>
        /// Applies a 3x3 sharpening kernel (centre 9, neighbours -1; the weights sum to 1, so flat
        /// areas keep their value). The result is a copy in 24 bpp; the input is unchanged.
        /// </summary>
        public static Bitmap SharpenImage(Bitmap image)
        {
            // The clone is what gets locked and rewritten, so the caller's bitmap is never
            // touched.
            Bitmap sharpened = (Bitmap)image.Clone();

            int filterWidth = 3;
            int filterHeight = 3;
            int width = image.Width;
            int height = image.Height;

            // The kernel is indexed [x, y] in the same way as the image loops below. Because it is
            // symmetric, the order of the indices does not change the result.
            double[,] filter = new double[filterWidth, filterHeight];
            filter[0, 0] = filter[0, 1] = filter[0, 2] = filter[1, 0] = filter[1, 2] = filter[2, 0] = filter[2, 1] = filter[2, 2] = -1;
            filter[1, 1] = 9;

            // Factor 1 and bias 0 leave the weighted sum unchanged before clamping.
            double factor = 1.0;
            double bias = 0.0;

            // Results go to a separate buffer so that the kernel always reads unmodified source
            // pixels.
            Color[,] result = new Color[image.Width, image.Height];

            // Locking as 24 bpp RGB means each pixel is read and written as three bytes, whatever
            // the bitmap's stored format.
            BitmapData data = sharpened.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            // Stride can be larger than 3 × width because rows are padded, so the buffer size and
            // every index use Stride rather than the width.
            int bytes = data.Stride * height;
            byte[] rgbValues = new byte[bytes];
            // The pixel data is copied into a managed array, so the loops below work without
            // unsafe pointer code.
            Marshal.Copy(data.Scan0, rgbValues, 0, bytes);

            // The loop runs column by column. Each output pixel depends only on rgbValues, which
            // stays unchanged until the write-back loop.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    double red = 0.0, green = 0.0, blue = 0.0;

                    for (int filterX = 0; filterX < filterWidth; filterX++)
                    {
                        for (int filterY = 0; filterY < filterHeight; filterY++)
                        {
                            // Neighbour coordinates wrap around the image edges. The edge pixels
                            // are therefore sharpened against the opposite border.
                            int imageX = (x - filterWidth / 2 + filterX + width) % width;
                            int imageY = (y - filterHeight / 2 + filterY + height) % height;
                            // Bytes are stored in blue, green, red order. For example, x = 2, y =
                            // 1 with stride 12 gives index 18 for blue, 19 for green and 20 for
                            // red.
                            int index = imageY * data.Stride + 3 * imageX;

                            // Offset 2 is red in the blue-green-red layout, so each channel takes
                            // the weight for its own byte.
                            red += rgbValues[index + 2] * filter[filterX, filterY];
                            green += rgbValues[index + 1] * filter[filterX, filterY];
                            blue += rgbValues[index] * filter[filterX, filterY];
                        }
                    }

                    // Channel sums are clamped to 0..255. For example, a 200 centre surrounded by
                    // 180 gives 9*200 - 8*180 = 360, which is clamped to 255.
                    int r = Math.Min(Math.Max((int)(factor * red + bias), 0), 255);
                    int g = Math.Min(Math.Max((int)(factor * green + bias), 0), 255);
                    int b = Math.Min(Math.Max((int)(factor * blue + bias), 0), 255);
                    result[x, y] = Color.FromArgb(r, g, b);
                }
            }

            // The write-back runs only after every pixel has been computed, so no computed value
            // is fed into a later kernel.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Same index formula as above, so each result lands on the pixel it was
                    // computed for.
                    int index = y * data.Stride + 3 * x;
                    rgbValues[index + 2] = result[x, y].R;
                    rgbValues[index + 1] = result[x, y].G;
                    rgbValues[index] = result[x, y].B;
                }
            }

            // The copy back followed by UnlockBits is what commits the sharpened pixels to the
            // bitmap.
            Marshal.Copy(rgbValues, 0, data.Scan0, bytes);
            sharpened.UnlockBits(data);
            return sharpened;
        }

        /// <summary>
        /// Adds one page sized from the pixel size and dpi (px / dpi * 25.4 mm), then places each
        /// recognised word as text on it. When image is not null, the page image is stretched over
        /// the full page afterwards.
        /// </summary>
        public void XmlToPdfWord(CunPage cunPage, string image, uint lang, ref PdfDocument doc, int pageNum, float xdpi, float ydpi)
        {
            // All word values are kept in locals that are overwritten for each word, so nothing
            // carries over between words except through these assignments.
            PdfPage page = null;
            float bottom = 0;
            float left = 0;
            float top = 0;
            float right = 0;
            float fontHeight = 0;
            bool bold = false;
            bool italic = false;
            bool underline = false;
            string fontName = "";
            string text = "";

            // A null doc starts a new document whose first page is this one. Otherwise a page is
            // appended, and pageNum must match its 1-based index.
            if (doc == null)
                doc = PdfDocument.Create(cunPage.PageSize.Width / xdpi * 25.4f, cunPage.PageSize.Height / ydpi * 25.4f);
            else
                doc.NewPage(cunPage.PageSize.Width / xdpi * 25.4f, cunPage.PageSize.Height / ydpi * 25.4f);
            // GetPage uses the same 1-based numbering that ProcessFile computes with CountNonBlank
            // or offset subtraction.
            page = doc.GetPage(pageNum);

            // Words are written paragraph by paragraph, line by line and then word by word, so the
            // PDF text follows the recognised reading order.
            for (int p = 0; p < cunPage.Paragraphs.Length; p++)
            {
                for (int l = 0; l < cunPage.Paragraphs[p].Lines.Length; l++)
                {
                    for (int w = 0; w < cunPage.Paragraphs[p].Lines[l].Words.Length; w++)
                    {
                        var word = cunPage.Paragraphs[p].Lines[l].Words[w];
                        left = word.Rect.Left;
                        text = word.Text;
                        bottom = word.Rect.Bottom;
                        top = word.Rect.Top;
                        right = word.Rect.Right;
                        // Each word looks up its font through FontIndex in the page's font table.
                        // The same entry is read again below for the name and style flags.
                        fontHeight = cunPage.Fonts.GetFont(word.FontIndex).Height;
                        // A word whose font height is zero ends the current line. The remaining
                        // words of that line are skipped.
                        if (fontHeight == 0)
                            break;
                        fontName = cunPage.Fonts.GetFont(word.FontIndex).Name;
                        bold = cunPage.Fonts.GetFont(word.FontIndex).Bold;
                        italic = cunPage.Fonts.GetFont(word.FontIndex).Italic;
                        underline = cunPage.Fonts.GetFont(word.FontIndex).Underline;

                        // The recognised name may not exist on this machine, so it is resolved to
                        // an installed family first.
                        FontFamily family = GetFontFamily(fontName);
                        // The name actually resolved, which may be Arial, is what the PDF text
                        // options receive, so measuring and output use the same font.
                        fontName = family.Name;
                        Font drawFont = null;
                        try
                        {
                            // Charset 204 is used for Russian; every other language uses 1.
                            byte charSet = 1;
                            if (lang == (uint)Language.Russian)
                                charSet = 204;
                            // Only one style is applied, in the order bold, italic, underline.
                            // Bold italic text is therefore rendered as bold.
                            FontStyle style = FontStyle.Regular;
                            if (bold)
                                style = FontStyle.Bold;
                            else if (italic)
                                style = FontStyle.Italic;
                            else if (underline)
                                style = FontStyle.Underline;

                            // The size is given in pixels at the recognised height. Only the final
                            // size, after both fits, is used for output.
                            drawFont = new Font(family, fontHeight, style, GraphicsUnit.Pixel, charSet);
                            // The first fit scales the font so that the glyph ink height matches
                            // the word box height. The extra 1.14 divisor shrinks it further. For
                            // example, a 40 px ink height for a 32 px box gives 40 / (1.25 * 1.14)
                            // ≈ 28 px.
                            float boxHeight = GetBoundingBoxHeight(text, drawFont, xdpi, ydpi);
                            float scale = 1;
                            // A box with equal top and bottom would divide by zero, so the scale
                            // stays 1 in that case.
                            if (bottom != top)
                                scale = boxHeight / (bottom - top);
                            // Dividing by the scale maps ink height onto box height. For example,
                            // ink height 40 in a 32 px box gives a scale of 1.25.
                            fontHeight /= scale * 1.14f;
                            drawFont = new Font(family, fontHeight, style, GraphicsUnit.Pixel, charSet);

                            Size textSize = default(Size);
                            // A 1×1 bitmap set to the page dpi gives a Graphics object whose
                            // measurements match the scan resolution.
                            using (Bitmap bmp = new Bitmap(1, 1))
                            {
                                bmp.SetResolution(xdpi, ydpi);
                                using (Graphics graphics = Graphics.FromImage(bmp))
                                    textSize = TextRenderer.MeasureText(graphics, text, drawFont, default(Size), TextFormatFlags.NoPadding);
                            }
                            float textWidth = textSize.Width;
                            // Box width in source pixels, from the recognised rectangle.
                            float boxWidth = right - left;
                            // The second fit scales the font so that the measured text width
                            // equals the box width. For example, 28 px text measuring 120 px in a
                            // 150 px box becomes 35 px.
                            if (textWidth != 0)
                                fontHeight = fontHeight * boxWidth / textWidth;
                            // The font is rebuilt at the width-fitted size before the fine search
                            // starts from it.
                            drawFont = new Font(family, fontHeight, style, GraphicsUnit.Pixel, charSet);

                            // Steps the size in 1 % increments from baseHeight until the measured
                            // width just crosses the box width. Shrinking stops at the first size
                            // that fits. Growing stops at the first size that is at least as wide
                            // as the box.
                            float step = 1.01f;
                            float baseHeight = fontHeight;
                            // The shrink loop divides the base size by 1.01, 1.02 and so on. For
                            // example, a 35 px base measuring 160 px for a 150 px box tries 34.65,
                            // 34.31 and further, until the text fits.
                            if (textWidth > boxWidth && textWidth != 0)
                            {
                                do
                                {
                                    // Every step starts from baseHeight, not from the previous
                                    // try, so sizes do not compound.
                                    fontHeight = baseHeight / step;
                                    drawFont = new Font(family, fontHeight, style, GraphicsUnit.Pixel, charSet);
                                    using (Bitmap bmp = new Bitmap(1, 1))
                                    {
                                        bmp.SetResolution(xdpi, ydpi);
                                        using (Graphics graphics = Graphics.FromImage(bmp))
                                            textSize = TextRenderer.MeasureText(graphics, text, drawFont, default(Size), TextFormatFlags.NoPadding);
                                    }
                                    textWidth = textSize.Width;
                                    step += 0.01f;
                                } while (textWidth > boxWidth);
                            }
                            else if (textWidth < boxWidth && textWidth != 0)
                            {
                                do
                                {
                                    fontHeight = baseHeight * step;
                                    drawFont = new Font(family, fontHeight, style, GraphicsUnit.Pixel, charSet);
                                    using (Bitmap bmp = new Bitmap(1, 1))
                                    {
                                        bmp.SetResolution(xdpi, ydpi);
                                        using (Graphics graphics = Graphics.FromImage(bmp))
                                            textSize = TextRenderer.MeasureText(graphics, text, drawFont, default(Size), TextFormatFlags.NoPadding);
                                    }
                                    textWidth = textSize.Width;
                                    step += 0.01f;
                                } while (textWidth < boxWidth);
                            }

                            // The ink height is measured again with the final font, because the
                            // baseline below depends on the size that is actually used.
                            boxHeight = GetBoundingBoxHeight(text, drawFont, xdpi, ydpi);
                            TextOptions options = new TextOptions();
                            options.FontName = fontName;
                            // Pixel height is converted to points (px * 72 / dpi) and positions to
                            // millimetres (px * 25.4 / dpi). For example, 50 px at 300 dpi is 12
                            // pt, and x = 600 px is 50.8 mm.
                            options.FontSize = fontHeight * 72f / xdpi;
                            options.X = left * 25.4f / xdpi;
                            // The baseline is placed at the top of the box plus the ink height,
                            // minus the font descent.
                            options.Y = (top + boxHeight) * 25.4f / ydpi - options.GetDescentMM(text);
                            options.UseWinansiEncoding = false;
                            // Only bold or italic is passed to the PDF text, with bold taking
                            // precedence. Underline is used only for measuring above.
                            if (bold)
                                options.Bold = true;
                            else if (italic)
                                options.Italic = true;
                            // The word is added at the computed position in the PDF's millimetre
                            // coordinates.
                            page.AddText(text, options);
                        }
                        finally
                        {
                            // Only the last Font created for the word is disposed. The
                            // intermediate Font objects created while fitting are left to the
                            // finaliser.
                            drawFont.Dispose();
                        }
                    }
                }
            }

            // The PDF-input path passes null here, so its text pages carry no image and are later
            // placed under the source pages.
            if (image != null)
            {
                OverlayOptions overlay = new OverlayOptions();
                overlay.PositionMode = PositionMode.Stretch;
                // The overlay is added to the page number given by pageNum, which must be the page
                // just created above.
                doc.AddOverlay(image, pageNum, overlay);
            }
        }

        /// <summary>
        /// An unknown font name falls back to Arial, because the FontFamily constructor throws for
        /// missing fonts.
        /// </summary>
        private FontFamily GetFontFamily(string fontName)
        {
            try
            {
                return new FontFamily(fontName);
            }
            catch
            {
                // The Arial fallback is created outside the catch, so a missing Arial still
                // throws.
                return new FontFamily("Arial");
            }
        }

        /// <summary>
        /// Image-only page without a text layer. It is used when OCR is disabled. The page is sized
        /// from the pixel count and dpi in the same way as XmlToPdfWord.
        /// </summary>
        private void XmlToPdf(string image, ref PdfDocument doc, int pageNum, uint dpix, uint dpiy, uint width, uint height)
        {
            // With a null image nothing is added and doc is left unchanged.
            if (image != null)
            {
                if (doc == null)
                {
                    // FitPage is set only when the document is created. Later pages inherit the
                    // viewer preference.
                    doc = PdfDocument.Create(width * 25.4f / dpix, height * 25.4f / dpiy);
                    // Only the viewer preference is set here. Page sizes still come from each
                    // page's own pixel count and dpi.
                    doc.ViewerPreferences.FitMode = PageFitMode.FitPage;
                }
                else
                    doc.NewPage(width * 25.4f / dpix, height * 25.4f / dpiy);

                OverlayOptions overlay = new OverlayOptions();
                overlay.PositionMode = PositionMode.Stretch;
                // pageNum must be the number of the page just created. ProcessFile passes
                // CountNonBlank, which is the page index when OCR is off.
                doc.AddOverlay(image, pageNum, overlay);
            }
        }

        /// <summary>
        /// Writes one page block framed by "page N" and "endpage N". Words are joined by single
        /// spaces, each line ends with a trailing space, and each line is written as its own text
        /// line.
        /// </summary>
        public void XmlToTxtWord(CunPage cunPage, ref TextWriter tw, int pageNumber)
        {
            // The page header is written whatever the license state, so the page framing stays the
            // same in trial output.
            tw.WriteLine("page " + pageNumber.ToString());
            // Full text is written when a key matched in ProcessFile or when lOk is false.
            if (fOk || !lOk)
            {
                for (int p = 0; p < cunPage.Paragraphs.Length; p++)
                {
                    for (int l = 0; l < cunPage.Paragraphs[p].Lines.Length; l++)
                    {
                        string line = "";
                        for (int w = 0; w < cunPage.Paragraphs[p].Lines[l].Words.Length; w++)
                            line = line + cunPage.Paragraphs[p].Lines[l].Words[w].Text + " ";
                        tw.WriteLine(line);
                    }
                }
            }
            else if (lOk)
            {
                // Reached only when fOk is false and lOk is true, so this condition always holds
                // here.
                tw.WriteLine("Not available without license!");
            }
            // The footer repeats the same number as the header, so the blocks can be matched when
            // read back.
            tw.WriteLine("endpage " + pageNumber.ToString());
        }

        public void XmlToRtf(CunPage cunPage)
        {
        }

        /// <summary>
        /// Sum, not an average, of all word confidences on the page. A page with no words gives 0.
        /// </summary>
        internal double CalculateConfidence(CunPage cunPage)
        {
            // For example, three words with confidences 80, 90 and 70 give 240.
            double confidence = 0;
            for (int p = 0; p < cunPage.Paragraphs.Length; p++)
                for (int l = 0; l < cunPage.Paragraphs[p].Lines.Length; l++)
                    for (int w = 0; w < cunPage.Paragraphs[p].Lines[l].Words.Length; w++)
                        confidence += cunPage.Paragraphs[p].Lines[l].Words[w].Confidency;
            return confidence;
        }
        /// <summary>
        /// Processes one input file according to the current settings. Output type and extension
        /// pick one of the branches: PDF input, multipage TIFF or a single image. Blank-page flags
        /// are returned only when RemoveBlank is set; otherwise the result is null. A cancelled run
        /// also returns null.
        /// </summary>
        public bool[] ProcessFile(String imgPath)
        {
            // The timer runs for the whole call and is stopped in the outermost finally block.
            Timeout.Start();
            // One status argument object and one progress argument object are reused for all
            // events of this call, so a Cancel set by a listener stays visible to every later
            // check.
            StatusHandlerEventArgs sArgs = new StatusHandlerEventArgs();
            ProgressHandlerEventArgs pArgs = new ProgressHandlerEventArgs();
            // Tracks whether CancelEvent has already been raised, so cancellation takes two passes
            // through a cancel check.
            bool canceled = false;
            String imageName = "";
            // An empty DestinationDirectory falls back to the input's folder. The field keeps that
            // value for later calls on this instance.
            if (outputFolder == "")
                outputFolder = Path.GetDirectoryName(imgPath);
            // Local copy of the output dpi. A value of 0 is replaced by the first page's dpi, and
            // the field itself stays unchanged.
            int dpi = outputDpi;

            // Stays null unless a branch allocates it. The TIFF branches allocate one flag per
            // page.
            bool[] pages = default(bool[]);
            try
            {
                try
                {
                    // Same token formatting as GetCallingAssemblyPublicKey, inlined here. ok
                    // becomes true when the token equals any of the four entries.
                    bool ok = false;
                    StringBuilder publickey = new StringBuilder();
                    var pk = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

                    for (int i = 0; i < pk.Length; i++)
                    {
                        publickey.Append("0123456789abcdef"[pk[i] / 16 & 15]);
                        publickey.Append("0123456789abcdef"[pk[i] & 15]);
                    }

                    // The comparison is exact and case-sensitive. It works because both sides use
                    // lower-case hex digits.
                    foreach (string key in licenseEnum)
                    {
                        if (key.Equals(publickey.ToString()))
                        {
                            ok = true;
                            break;
                        }
                    }
                    CunPage cunPage = null;

                    string extension = Path.GetExtension(imgPath);

                    // A matching calling-assembly token sets fOk, which enables full text and XML
                    // output in XmlToTxtWord, MakeBigXml and MakePageXml.
                    if (ok)
                    {
                        fOk = true;
                        // Callers whose token matches skip the unlock calls only when pdfUnlocked
                        // has been set through PdfU.
                        if (!pdfUnlocked)
                        {
                            PdfNET.License.Unlock();
                            PdfNET.License.UnlockService();
                        }
                    }
                    else if (!lOk)
                    {
                        PdfNET.License.Unlock();
                        PdfNET.License.UnlockService();
                    }

                    // The extension test uses Contains, so an extension such as ".tiff" or ".jpgx"
                    // is accepted as well.
                    if ((Path.GetExtension(imgPath).ToLower().Contains("jpg"))
                    || (Path.GetExtension(imgPath).ToLower().Contains("jpeg"))
                    || (Path.GetExtension(imgPath).ToLower().Contains("tif"))
                        || (Path.GetExtension(imgPath).ToLower().Contains("bmp"))
                            || (Path.GetExtension(imgPath).ToLower().Contains("png"))
                                || (Path.GetExtension(imgPath).ToLower().Contains("pdf")))
                    {
                        string statusFileString = "";
                        string statusProcessingImagesString = "";
                        string statusProcessingPagesFromString = "";
                        string statusOfString = "";
                        string statusPageString = "";
                        // Status texts are English only for "en" UI cultures; every other culture
                        // gets German.
                        if (CultureInfo.CurrentUICulture.ToString().Substring(0, 2) == "en")
                        {
                            statusFileString = "Processing file ";
                            statusProcessingImagesString = "Processing images from ";
                            statusProcessingPagesFromString = "Processing page ";
                            statusOfString = " from ";
                            statusPageString = "page ";
                        }
                        else
                        {
                            statusFileString = "Verarbeite Datei ";
                            statusProcessingImagesString = "Verarbeite Bilder von ";
                            statusProcessingPagesFromString = "Verarbeite Seite ";
                            statusOfString = " von ";
                            statusPageString = "Seite ";
                        }

                        // The first status event names the file without its extension, in the
                        // culture-dependent wording chosen above.
                        sArgs.Status = statusFileString + Path.GetFileNameWithoutExtension(imgPath);
                        FireStatus(sArgs);
                        pArgs.Progress = progress;
                        FireProgress(pArgs);
                        // Pdf and PdfA share this branch. The PDF/A conversion happens only where
                        // the document is saved.
                        if (outputType == OutputType.Pdf || outputType == OutputType.PdfA)
                        {
                            
                            // A null doc tells the first XmlToPdfWord or XmlToPdf call to create
                            // the document with that page's size.
                            PdfDocument doc = null;
                            TextWriter tw = null;
                            // PDF input is recognised from its embedded images instead of being
                            // loaded through FreeImage.
                            if (extension.ToLower().Contains("pdf"))

                            { //OCR pdf
                                string path = @"c:\";
                                sArgs.Status = statusProcessingImagesString + Path.GetFileName(imgPath);
                                FireStatus(sArgs);
                                pArgs.Progress = progress;
                                FireProgress(pArgs);
                                // The text layer is built into doc, and the combined XML is
                                // written by the extraction method itself.
                                pages = ExtractImagesFromPDF(imgPath, path, lang, ref doc, outputFolder, statusProcessingImagesString);
                                // Only flags set by listeners during the events fired in this
                                // method are seen here. ExtractImagesFromPDF fires its own
                                // StatusHandlerEventArgs object, so a Cancel set on that object is
                                // not seen.
                                if (sArgs.Cancel || pArgs.Cancel)
                                {
                                    doc.Dispose();
                                    return null;
                                }
                                // The text layer built from the PDF's images is saved as a
                                // separate file. Each of its pages is then placed under the
                                // matching page of the source PDF, so the original page content
                                // stays on top.
                                if (!newPdf)
                                {


                                    // The stamping loop runs over the text document's pages, and
                                    // text page i goes under source page i.
                                    int pCount = doc.PageCount;
                                    float offset = 0;
                                    // The text layer file has a fixed name in the output folder,
                                    // so each PDF processed into the same folder overwrites it.
                                    doc.Save(outputFolder + @"\ocr out - word coordinates - with overlay1.pdf");
                                    // The source PDF is read again by iTextSharp, so its pages can
                                    // be copied unchanged into the output.
                                    PdfReader pdfIn = new PdfReader(imgPath);
                                    string outFileName = "";
                                    if (imageName != "" && imageName != null)
                                        outFileName = imageName;
                                    else
                                        outFileName = outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "ocr out - word coordinates - with overlay.pdf";
                                    // FileMode.Create overwrites an existing output file of the
                                    // same name.
                                    PdfStamper stamper = new PdfStamper(pdfIn, new FileStream(outFileName, FileMode.Create));
                                    PdfReader textIn = new PdfReader(outputFolder + @"\ocr out - word coordinates - with overlay1.pdf");
                                    for (int i = 1; i <= pCount; i++)
                                    {
                                        // The flags can only change during the events fired inside
                                        // this loop, so the check comes before each page.
                                        if (sArgs.Cancel || pArgs.Cancel)
                                        {
                                            doc.Dispose();
                                            pdfIn.Close();
                                            stamper.Close();
                                            textIn.Close();
                                            return null;
                                        }
                                        sArgs.Status = statusProcessingPagesFromString + i + statusOfString + Path.GetFileName(imgPath);
                                        FireStatus(sArgs);
                                        pArgs.Progress = progress;
                                        FireProgress(pArgs);
                                        // The source page is imported only to read its width for
                                        // the centring below.
                                        PdfImportedPage page = stamper.GetImportedPage(pdfIn, i);
                                        PdfImportedPage page2 = stamper.GetImportedPage(textIn, i);
                                        // Under-content is drawn beneath the page's existing
                                        // content, so the source page stays visible over the text.
                                        PdfContentByte underContent = stamper.GetUnderContent(i);
                                        // A narrower text page is centred horizontally on the
                                        // source page. For example, 595 pt on 612 pt is shifted by
                                        // 8.5 pt.
                                        if (page2.Width < page.Width)
                                            offset = (page.Width - page2.Width) / 2;
                                        else
                                            offset = 0;
                                        // The vertical offset is 0, so the bottom edges of both
                                        // pages line up.
                                        underContent.AddTemplate(page2, offset, 0);
                                        // For example, page 3 of 4 gives 80 + (int)(0.75 × 20) =
                                        // 95.
                                        progress = 80 + (int)((float)i / pCount * 20);
                                        if (progress > initialProgress)
                                        {
                                            pArgs.Progress = progress;
                                            FireProgress(pArgs);
                                            initialProgress = progress;
                                        }
                                    }
                                    // The stamper is closed first, while both readers are still
                                    // open, because it writes the output from their pages.
                                    stamper.Close();
                                    pdfIn.Close();
                                    textIn.Close();
                                }






                                // Resetting here lets the next file start its progress from 0.
                                progress = 0;
                                initialProgress = 0;
                            }
                            else
                            // Tif, PNG, BMP and JPG
                            {
                                if (Path.GetExtension(imgPath).ToLower().Contains("tif"))
                                {
                                    // The using block encloses the whole page loop and the final
                                    // CloseMultiBitmapEx, so the stream outlives the multipage
                                    // bitmap opened from it.
                                    using (FileStream file = File.OpenRead(imgPath))
                                    {
                                        FIMULTIBITMAP dib = default(FIMULTIBITMAP);
                                        // Reset is called on both sides of each FreeImage call
                                        // that may take long, in the same way throughout this
                                        // loop.
                                        Timeout.Reset();
                                        try
                                        {
                                            dib = FreeImage.OpenMultiBitmapFromStream(file);
                                        }
                                        finally
                                        {
                                            Timeout.Reset();

                                        }
                                        int pageCount = 0;
                                        Timeout.Reset();
                                        try
                                        {
                                            // The page count fixes the length of the flags array
                                            // and the progress denominator.
                                            pageCount = FreeImage.GetPageCount(dib);
                                        }
                                        finally
                                        {
                                            Timeout.Reset();

                                        }
                                        // Collects every page's result when combined XML is
                                        // requested in multipage mode.
                                        CunPages pps = new CunPages();
                                        // One flag per source page, all false until each page is
                                        // recognised.
                                        pages = new bool[pageCount];

                                        // The loop counts from 1, while FreeImage pages are
                                        // 0-based, so pageIndex - 1 is used for locking and for
                                        // the flags array.
                                        for (int pageIndex = 1; pageIndex <= pageCount; pageIndex++)
                                        {
                                            Timeout.Reset();
                                            try
                                            {
                                                // The first cancel request only raises CancelEvent.
                                                // Cleanup and the null return happen when the flag
                                                // is still set on the next page.
                                                if (pArgs.Cancel || sArgs.Cancel)
                                                {
                                                    if (canceled == false)
                                                    {
                                                        // The first cancel pass only raises CancelEvent and
                                                        // then processes the current page normally.
                                                        canceled = true;
                                                        if (CancelEvent != null)
                                                            CancelEvent(this, null);
                                                    }
                                                    else
                                                    {
                                                        // The multipage bitmap is closed before any output
                                                        // is deleted, so the input file is released first.
                                                        FreeImage.CloseMultiBitmapEx(ref dib);
                                                        if (makeTxt && tw != null)
                                                            if (multi)
                                                                tw.Close();

                                                        // Unless Keep is set, a cancelled run deletes the
                                                        // outputs it already wrote. In single-page mode that
                                                        // means the numbered files of pages 1 to
                                                        // pageIndex-1.
                                                        if (!keep)
                                                        {
                                                            if (multi)
                                                            {
                                                                if (makeTxt && tw != null)
                                                                    if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt"))
                                                                        File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt");
                                                            }
                                                            else
                                                                for (int fileIndex = 1; fileIndex < pageIndex; fileIndex++)
                                                                {
                                                                    if (makeTxt)
                                                                        if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".txt"))
                                                                            File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".txt");
                                                                    if (makeXml)
                                                                        if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".xml"))
                                                                            File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".xml");
                                                                    if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".pdf"))
                                                                        File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".pdf");
                                                                }
                                                        }
                                                        return null;
                                                    }
                                                }
                                                if (pageCount > 1)
                                                {
                                                    // A per-page status is sent only for inputs with
                                                    // more than one page.
                                                    sArgs.Status = statusFileString + Path.GetFileNameWithoutExtension(imgPath) + " ( " + statusPageString + pageIndex.ToString() + " / " + pageCount + " )";
                                                    FireStatus(sArgs);
                                                    pArgs.Progress = progress;
                                                    FireProgress(pArgs);
                                                }
                                                // LockPage returns a bitmap that must be handed back
                                                // with UnlockPage once the page is done.
                                                FIBITMAP lockPage = FreeImage.LockPage(dib, pageIndex - 1);

                                                // A page that cannot be locked ends the loop. The
                                                // FreeImage cache file next to the input is then
                                                // removed.
                                                if (lockPage.IsNull)
                                                {
                                                    FreeImage.CloseMultiBitmapEx(ref dib);
                                                    if (File.Exists(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache"))
                                                        File.Delete(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache");
                                                    break;
                                                }

                                                // Resolution is read from the locked page itself, so
                                                // each TIFF page can have its own dpi.
                                                uint xdpi = FreeImage.GetResolutionX(lockPage);
                                                uint ydpi = FreeImage.GetResolutionY(lockPage);

                                                // A missing or implausible resolution is taken as 72
                                                // dpi.
                                                if (xdpi < 10 || xdpi > 4800)
                                                    xdpi = 72;
                                                if (ydpi < 10 || ydpi > 4800)
                                                    ydpi = 72;
                                                // Bit depth is read from the original page before
                                                // any conversion. It decides the contrast step and
                                                // the output format below.
                                                uint bpp = FreeImage.GetBPP(lockPage);

                                                string fileNameTif = "";

                                                if (ocr)
                                                {
                                                    // Recognition runs on a clone, so the contrast
                                                    // change does not alter the image that is saved into
                                                    // the PDF.
                                                    FIBITMAP temp = FreeImage.Clone(lockPage);
                                                    // Contrast adjustment is skipped below 8 bpp, where
                                                    // the page is already bilevel or palette-based.
                                                    if (bpp >= 8)
                                                        FreeImage.AdjustContrast(temp, 100);
                                                    // ReadDIB fills cunPage. Its Paragraphs array is
                                                    // used right after to decide whether the page is
                                                    // blank.
                                                    Cuneiform.ReadDIB(temp, lang, false, out cunPage);
                                                    // UnloadEx frees the clone and clears the handle, so
                                                    // it cannot be used by mistake later.
                                                    FreeImage.UnloadEx(ref temp);
                                                    // A page counts as blank when no paragraphs are
                                                    // recognised. Blank pages are flagged false only
                                                    // when RemoveBlank is set.
                                                    if (cunPage.Paragraphs.Length > 0)
                                                        pages[(pageIndex - 1)] = true;
                                                    else if (removeBlank)
                                                        pages[(pageIndex - 1)] = false;
                                                    else
                                                        pages[(pageIndex - 1)] = true;
                                                };

                                                // savedFile and lockPage are the same handle. The
                                                // copy only marks which bitmap must not be unloaded.
                                                FIBITMAP savedFile = lockPage;
                                                FIBITMAP curFile = default(FIBITMAP);
                                                // An OutputDpi of 0 means keep the page's own
                                                // horizontal dpi. The value is then fixed for the
                                                // remaining pages.
                                                if (dpi == 0)
                                                    dpi = (int)xdpi;

                                                // The page is rescaled when either axis differs from
                                                // the output dpi. A page that already matches is
                                                // used as it is.
                                                if (xdpi != dpi || ydpi != dpi)
                                                {
                                                    int newWidth = 0, newHeight = 0;
                                                    // Rescales so that the page is at the output dpi.
                                                    // For example, 2480 px at 300 dpi to 200 dpi gives
                                                    // 2480 * 200 / 300 = 1653 px. The long cast keeps
                                                    // the product from overflowing int.
                                                    newWidth = (int)((long)FreeImage.GetWidth(savedFile) * dpi / xdpi);
                                                    newHeight = (int)((long)FreeImage.GetHeight(savedFile) * dpi / ydpi);
                                                    curFile = FreeImage.Rescale(savedFile, newWidth, newHeight, imageResamplingQuality);
                                                }
                                                else
                                                    curFile = savedFile;
                                                if (dpi == 0)
                                                    dpi = (int)xdpi;
                                                // When no rescale happened, curFile is the locked
                                                // page itself, so its resolution is set in place.
                                                FreeImage.SetResolutionX(curFile, (uint)dpi);
                                                FreeImage.SetResolutionY(curFile, (uint)dpi);


                                                CustomOutputFormat wantedFormat;

                                                wantedFormat = customOutputFormat;
                                                // Images below 8 bpp are always written as TIFF.
                                                // Below 4 bpp they use CCITT G4 compression,
                                                // otherwise LZW.
                                                if (bpp < 8)
                                                    wantedFormat = CustomOutputFormat.Tiff;
                                                // Every case writes a temp file named after the
                                                // input with "tifpath" and the 1-based page index,
                                                // in the Cuneiform temp subfolder.
                                                switch (wantedFormat)
                                                {
                                                    case CustomOutputFormat.Jpeg:
                                                        fileNameTif = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "tifpath" + Convert.ToString(pageIndex) + ".jpg";
                                                        if (dpi == 0)
                                                            dpi = (int)xdpi;
                                                        FreeImage.SetResolutionX(curFile, (uint)dpi);
                                                        FreeImage.SetResolutionY(curFile, (uint)dpi);
                                                        // JPEG quality is passed directly as the save flags,
                                                        // so values 1..100 act as the quality setting.
                                                        FreeImage.Save(FREE_IMAGE_FORMAT.FIF_JPEG, curFile, fileNameTif, (FREE_IMAGE_SAVE_FLAGS)quality);
                                                        break;
                                                    case CustomOutputFormat.Bmp:
                                                        fileNameTif = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "tifpath" + Convert.ToString(pageIndex) + ".bmp";
                                                        // BMP output uses run-length encoding.
                                                        FreeImage.Save(FREE_IMAGE_FORMAT.FIF_BMP, curFile, fileNameTif, FREE_IMAGE_SAVE_FLAGS.BMP_SAVE_RLE);
                                                        break;
                                                    case CustomOutputFormat.Tiff:
                                                        fileNameTif = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "tifpath" + Convert.ToString(pageIndex) + ".tif";
                                                        if (bpp < 4)
                                                            FreeImage.Save(FREE_IMAGE_FORMAT.FIF_TIFF, curFile, fileNameTif, FREE_IMAGE_SAVE_FLAGS.TIFF_CCITTFAX4);
                                                        else
                                                            FreeImage.Save(FREE_IMAGE_FORMAT.FIF_TIFF, curFile, fileNameTif, FREE_IMAGE_SAVE_FLAGS.TIFF_LZW);
                                                        break;
                                                    case CustomOutputFormat.Uncompressed:
                                                        fileNameTif = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "tifpath" + Convert.ToString(pageIndex) + ".tif";
                                                        // Uncompressed output is still a TIFF file, saved
                                                        // with no compression flag.
                                                        FreeImage.Save(FREE_IMAGE_FORMAT.FIF_TIFF, curFile, fileNameTif, FREE_IMAGE_SAVE_FLAGS.TIFF_NONE);
                                                        break;
                                                }
                                                // Only a rescaled copy is unloaded here. The locked
                                                // page must stay valid until UnlockPage.
                                                if (!curFile.Equals(savedFile))
                                                    FreeImage.Unload(curFile);
                                                if (ocr)
                                                {
                                                    FIBITMAP bilevel = FreeImage.ConvertColorDepth(lockPage, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, false);
                                                    if (!bilevel.Equals(lockPage))
                                                        FreeImage.Unload(bilevel);
                                                    // PDF page number equals the count of non-blank
                                                    // pages up to this one. Removed blank pages
                                                    // therefore leave no gaps.
                                                    int pageNum = CountNonBlank(pages, pageIndex);
                                                    // The condition is true for every recognised page
                                                    // and for blank pages when RemoveBlank is off. Only
                                                    // blank pages with RemoveBlank on are left out.
                                                    if (pages[(pageIndex - 1)] || (!pages[(pageIndex - 1)] && !removeBlank))
                                                    {
                                                        // In multipage mode every kept page is appended to
                                                        // the shared doc, which is saved once after the
                                                        // loop.
                                                        if (multi)
                                                        {
                                                            // Word positions use the source dpi (xdpi, ydpi),
                                                            // not the output dpi. The page size in millimetres
                                                            // is therefore independent of the rescale.
                                                            XmlToPdfWord(cunPage, fileNameTif, (uint)lang, ref doc, pageNum, xdpi, ydpi);
                                                        }
                                                        else
                                                        {
                                                            // Clearing doc makes XmlToPdfWord create a new
                                                            // one-page document for each page in single-page
                                                            // mode.
                                                            doc = null;
                                                            XmlToPdfWord(cunPage, fileNameTif, (uint)lang, ref doc, 1, xdpi, ydpi);
                                                            // PDF/A output is first saved to the temp folder and
                                                            // then converted into the destination. If conversion
                                                            // reports a real error, the unconverted file is
                                                            // moved there instead.
                                                            if (outputType == OutputType.PdfA)
                                                            {
                                                                doc.Save(Path.GetTempPath() + Path.GetFileName(imgPath) + "_" + pageNum.ToString("0000") + ".pdf");
                                                                if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imgPath) + "_" + pageNum.ToString("0000") + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + pageNum.ToString("0000") + ".pdf", pdfaMetadata))
                                                                    File.Delete(Path.GetTempPath() + Path.GetFileName(imgPath) + "_" + pageNum.ToString("0000") + ".pdf");
                                                                else
                                                                    File.Move(Path.GetTempPath() + Path.GetFileName(imgPath) + "_" + pageNum.ToString("0000") + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + pageNum.ToString("0000") + ".pdf");
                                                            }
                                                            else
                                                                doc.Save(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + pageNum.ToString("0000") + ".pdf");
                                                        }
                                                    }

                                                    // Single-page XML files are numbered by source page
                                                    // index, while the PDF and text files use the
                                                    // non-blank count, so the numbers differ when blank
                                                    // pages are removed.
                                                    if (multi && makeXml)
                                                        pps.Add(cunPage);
                                                    else
                                                        if (pages[(pageIndex - 1)] && makeXml)
                                                            MakePageXml(cunPage, pageIndex, Path.GetFileNameWithoutExtension(imgPath), outputFolder);

                                                    // Text is written only for pages that are flagged as
                                                    // kept.
                                                    if (makeTxt && pages[(pageIndex - 1)])
                                                    {
                                                        if (multi)
                                                        {
                                                            // In multipage mode the combined text file is opened
                                                            // when the first non-blank page is written.
                                                            if (pageNum == 1)
                                                                tw = new StreamWriter(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt");
                                                            // The combined file gets one block per kept page,
                                                            // numbered with the non-blank count.
                                                            XmlToTxtWord(cunPage, ref tw, pageNum);
                                                        }
                                                        else
                                                        {
                                                            // In single-page mode each text file holds one block
                                                            // numbered 1, and the file name carries the page
                                                            // number.
                                                            TextWriter t = new StreamWriter(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + pageNum.ToString("0000") + ".txt");
                                                            XmlToTxtWord(cunPage, ref t, 1);
                                                            t.Close();
                                                        }
                                                    }
                                                    // The temporary page image is deleted after its page
                                                    // has been built.
                                                    if (File.Exists(fileNameTif))
                                                        File.Delete(fileNameTif);
                                                }
                                                else
                                                {
                                                    // Without OCR every page is kept, so pageNum equals
                                                    // pageIndex.
                                                    pages[(pageIndex - 1)] = true;
                                                    int pageNum = CountNonBlank(pages, pageIndex);
                                                    // The page is sized from the unscaled locked page
                                                    // and its source dpi, so its size in millimetres
                                                    // matches the original scan.
                                                    XmlToPdf(fileNameTif, ref doc, pageNum, xdpi, ydpi, FreeImage.GetWidth(lockPage), FreeImage.GetHeight(lockPage));
                                                }
                                                // Passing false discards any changes made to the
                                                // locked page, such as the resolution set above.
                                                FreeImage.UnlockPage(dib, lockPage, false);
                                            }
                                            finally
                                            {
                                                Timeout.Reset();

                                            }
                                            // Progress is reported only when it rises, so
                                            // listeners never see it go backwards within a file.
                                            progress = (int)((float)pageIndex / pageCount * 100);
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }
                                        }

                                        Timeout.Stop();

                                        // The combined XML is written once, after all pages have
                                        // been collected.
                                        if (multi && makeXml)
                                            MakeBigXml(pps, Path.GetFileNameWithoutExtension(imgPath), outputFolder);

                                        if (imageName != "" && imageName != null)
                                        {
                                            if (multi)
                                            {
                                                if (outputType == OutputType.PdfA)
                                                {
                                                    doc.Save(Path.GetTempPath() + Path.GetFileName(imageName));
                                                    if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imageName), imageName, pdfaMetadata))
                                                        File.Delete(Path.GetTempPath() + Path.GetFileName(imageName));
                                                    else
                                                        File.Move(Path.GetTempPath() + Path.GetFileName(imageName), imageName);
                                                }
                                                else
                                                    doc.Save(imageName);
                                            }
                                        }
                                        else if (multi && doc != null)
                                        {
                                            if (outputType == OutputType.PdfA)
                                            {
                                                doc.Save(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf", pdfaMetadata))
                                                    File.Delete(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                else
                                                    File.Move(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                            }
                                            else
                                                doc.Save(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                        }
                                        // The combined text writer exists only if at least one
                                        // kept page was written.
                                        if (makeTxt && tw != null && multi)
                                        {
                                            tw.Close();
                                            tw.Dispose();
                                        }
                                        // The multipage bitmap is closed after all output has been
                                        // saved.
                                        FreeImage.CloseMultiBitmapEx(ref dib);
                                        if (File.Exists(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache"))
                                            File.Delete(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache");
                                        // Progress counters are reset at the end of each file, so
                                        // the next file starts from 0.
                                        progress = 0;
                                        initialProgress = 0;
                                    }
                                }
                                else
                                {
                                    // This branch handles JPEG, PNG and BMP input as a single
                                    // page.
                                    Timeout.Reset();
                                    try
                                    {
                                        CunPages pps = new CunPages();
                                        // The only chance for a Cancel flag here is the pair of
                                        // events fired at the start of the file.
                                        if (pArgs.Cancel || sArgs.Cancel)
                                        {
                                            if (canceled == false)
                                            {
                                                canceled = true;
                                                if (CancelEvent != null)
                                                    CancelEvent(this, null);
                                            }
                                            else
                                            {
                                                if (makeTxt && tw != null)
                                                    tw.Close();
                                                if (!keep)
                                                {
                                                    if (makeTxt && tw != null)
                                                        if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt"))
                                                            File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt");
                                                    return null;
                                                }
                                            }
                                        }
                                        // The page image embedded in the PDF is a JPEG re-encode
                                        // of the input at the set quality. Recognition uses a
                                        // separate 1 bpp copy.
                                        string fileNameJpeg = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "jpgq" + ".jpg";
                                        FIBITMAP img = FreeImage.LoadEx(imgPath);
                                        // The embedded image keeps the input's full pixel size.
                                        // OutputDpi does not change it in this branch.
                                        FreeImage.Save(FREE_IMAGE_FORMAT.FIF_JPEG, img, fileNameJpeg, (FREE_IMAGE_SAVE_FLAGS)quality);
                                        FreeImage.Unload(img);
                                        // The file is loaded a second time, so the recognition
                                        // copy can be converted without touching the JPEG source.
                                        FIBITMAP dib = FreeImage.LoadEx(imgPath);
                                        uint xdpi = FreeImage.GetResolutionX(dib);
                                        uint ydpi = FreeImage.GetResolutionY(dib);
                                        if (xdpi < 10 || xdpi > 4800)
                                            xdpi = 72;
                                        if (ydpi < 10 || ydpi > 4800)
                                            ydpi = 72;
                                        if (ocr)
                                        {
                                            // The image is reduced to 1 bpp before recognition.
                                            // Its resolution is set again because the conversion
                                            // returns a new bitmap.
                                            dib = FreeImage.ConvertColorDepth(dib, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);
                                            FreeImage.SetResolutionX(dib, xdpi);
                                            FreeImage.SetResolutionY(dib, ydpi);
                                            FreeImage.AdjustContrast(dib, 100);
                                            Cuneiform.ReadDIB(dib, lang, false, out cunPage);
                                            FreeImage.Unload(dib);
                                            pps.Add(cunPage);
                                            // A fixed 50 % is reported after recognition, because
                                            // a single page has no finer steps.
                                            progress = 50;
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }
                                            // A single image is always page 1 of a new document.
                                            int pageNum = 1;
                                            XmlToPdfWord(cunPage, fileNameJpeg, (uint)lang, ref doc, pageNum, xdpi, ydpi);
                                            if (makeXml)
                                            {
                                                pages = new bool[1];
                                                MakeBigXml(pps, Path.GetFileNameWithoutExtension(imgPath), outputFolder);
                                            }
                                            if (makeTxt)
                                            {
                                                // The text file takes the input name with a .txt
                                                // extension in the output folder.
                                                TextWriter t = new StreamWriter(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt");
                                                XmlToTxtWord(cunPage, ref t, pageNum);
                                                t.Close();
                                            }
                                            progress = 100;
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }

                                            if (imageName != "" && imageName != null)
                                            {
                                                if (outputType == OutputType.PdfA)
                                                {
                                                    doc.Save(Path.GetTempPath() + Path.GetFileName(imageName));
                                                    if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imageName), imageName, pdfaMetadata))
                                                        File.Delete(Path.GetTempPath() + Path.GetFileName(imageName));
                                                    else
                                                        File.Move(Path.GetTempPath() + Path.GetFileName(imageName), imageName);
                                                }
                                                else
                                                    doc.Save(imageName);
                                            }
                                            else
                                            {
                                                if (outputType == OutputType.PdfA)
                                                {
                                                    doc.Save(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                    if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf", pdfaMetadata))
                                                        File.Delete(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                    else
                                                        File.Move(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                                }
                                                else
                                                    doc.Save(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                            }
                                            progress = 0;
                                            initialProgress = 0;
                                        }
                                        else
                                        {
                                            // Without OCR the page size comes from the loaded
                                            // bitmap, which is unloaded right after.
                                            XmlToPdf(fileNameJpeg, ref doc, 1, xdpi, ydpi, FreeImage.GetWidth(dib), FreeImage.GetHeight(dib));
                                            FreeImage.Unload(dib);
                                            if (outputType == OutputType.PdfA)
                                            {
                                                doc.Save(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                if (ConvertToPdfa(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf", pdfaMetadata))
                                                    File.Delete(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf");
                                                else
                                                    File.Move(Path.GetTempPath() + Path.GetFileName(imgPath) + ".pdf", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                            }
                                            else
                                                doc.Save(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".pdf");
                                        }
                                    }
                                    finally
                                    {
                                        // The timer is reset and stopped whether this branch
                                        // finishes or throws.
                                        Timeout.Reset();
                                        Timeout.Stop();
                                    }
                                }

                            }
                        }
                        else
                        {
                            if (outputType == OutputType.Txt)
                            {

                                CunPages pps = new CunPages();
                                // The text file is named after the input and placed in the output
                                // folder.
                                string fileName = outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt";
                                if (imageName != "" && imageName != null)
                                    fileName = imageName;
                                TextWriter tw = null;
                                // In multipage mode the writer is opened before any page is read,
                                // and false truncates an existing file.
                                if (multi)
                                    tw = new StreamWriter(fileName, false);
                                // In text mode, PDF input is routed to the text overload of
                                // ExtractImagesFromPDF.
                                if (extension.ToLower().Contains("pdf"))
                                {
                                    string path = @"c:\";
                                    sArgs.Status = statusProcessingImagesString + Path.GetFileName(imgPath) + "...";
                                    FireStatus(sArgs);
                                    pArgs.Progress = progress;
                                    FireProgress(pArgs);
                                    // A PDF always writes one text file, even when MultiPage is off.
                                    if (tw == null)
                                        tw = new StreamWriter(fileName, false);
                                    // Recognition and writing happen inside the text overload. The
                                    // flags array is passed but stays as it is.
                                    ExtractImagesFromPDF(imgPath, path, lang, ref tw, outputFolder, pages);
                                    if (!multi)
                                        tw.Close();
                                }
                                else
                                {
                                    if (Path.GetExtension(imgPath).ToLower().Contains("tif"))
                                    {
                                        // Unlike the PDF branch, the TIFF is opened by path here
                                        // instead of through a stream.
                                        FIMULTIBITMAP dib = FreeImage.OpenMultiBitmapEx(imgPath);
                                        int pageCount = FreeImage.GetPageCount(dib);
                                        FIBITMAP lockPage = default(FIBITMAP);
                                        // One flag per source page, in the same way as the PDF
                                        // branch.
                                        pages = new bool[pageCount];
                                        for (int pageIndex = 1; pageIndex <= pageCount; pageIndex++)
                                        {
                                            // Cancellation follows the same two-pass rule as the
                                            // PDF TIFF loop. The text files deleted on cancel are
                                            // the numbered .txt and .xml files.
                                            if (pArgs.Cancel || sArgs.Cancel)
                                            {
                                                if (canceled == false)
                                                {
                                                    canceled = true;
                                                    if (CancelEvent != null)
                                                        CancelEvent(this, null);
                                                }
                                                else
                                                {
                                                    FreeImage.CloseMultiBitmapEx(ref dib);
                                                    if (tw != null)
                                                        if (multi)
                                                            tw.Close();
                                                    if (!keep)
                                                    {
                                                        if (multi)
                                                        {
                                                            if (tw != null)
                                                                if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt"))
                                                                    File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".txt");
                                                        }
                                                        else
                                                            for (int fileIndex = 1; fileIndex < pageIndex; fileIndex++)
                                                            {
                                                                if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".txt"))
                                                                    File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".txt");
                                                                if (makeXml)
                                                                    if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".xml"))
                                                                        File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + fileIndex.ToString("0000") + ".xml");
                                                            }
                                                    }
                                                    return null;
                                                }
                                            }
                                            if (pageCount > 1)
                                            {
                                                sArgs.Status = statusFileString + Path.GetFileNameWithoutExtension(imgPath) + " (" + statusPageString + pageIndex.ToString() + "/" + pageCount + ")";
                                                FireStatus(sArgs);
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                            }
                                            // Locked pages are released with UnlockPage at the end
                                            // of each iteration, and any changes are discarded.
                                            lockPage = FreeImage.LockPage(dib, pageIndex - 1);
                                            if (lockPage.IsNull)
                                            {
                                                FreeImage.CloseMultiBitmapEx(ref dib);
                                                if (File.Exists(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache"))
                                                    File.Delete(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache");
                                                break;
                                            }
                                            uint xdpi = FreeImage.GetResolutionX(lockPage);
                                            uint ydpi = FreeImage.GetResolutionY(lockPage);
                                            if (xdpi < 10 || xdpi > 4800)
                                                xdpi = 72;
                                            if (ydpi < 10 || ydpi > 4800)
                                                ydpi = 72;
                                            // The false argument keeps the locked page alive,
                                            // because it is unlocked later.
                                            FIBITMAP temp = FreeImage.ConvertColorDepth(lockPage, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, false);
                                            // Recognition runs straight on the 1 bpp copy, with no
                                            // contrast adjustment in this branch.
                                            Cuneiform.ReadDIB(temp, lang, false, out cunPage);
                                            if (cunPage.Paragraphs.Length > 0)
                                                pages[(pageIndex - 1)] = true;
                                            else if (removeBlank)
                                                pages[(pageIndex - 1)] = false;
                                            else
                                                pages[(pageIndex - 1)] = true;
                                            // Used only for the single-page text file names, so
                                            // they have no gaps when blank pages are removed.
                                            int pageNum = CountNonBlank(pages, pageIndex);
                                            if (multi && makeXml)
                                                pps.Add(cunPage);
                                            else
                                                if (makeXml && pages[(pageIndex - 1)])
                                                MakePageXml(cunPage, pageIndex, Path.GetFileNameWithoutExtension(imgPath), outputFolder);

                                            if (pages[(pageIndex - 1)])
                                            {
                                                // In multipage text mode, blocks are numbered by
                                                // source page index. In single-page mode, files are
                                                // numbered by non-blank count.
                                                if (multi)
                                                    XmlToTxtWord(cunPage, ref tw, pageIndex);
                                                else
                                                {
                                                    // Each single-page file holds one block numbered 1,
                                                    // like the PDF branch's single-page text.
                                                    TextWriter t = new StreamWriter(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + "_" + pageNum.ToString("0000") + ".txt");
                                                    XmlToTxtWord(cunPage, ref t, 1);
                                                    t.Close();
                                                }
                                            }
                                            // When the page is already 1 bpp, the conversion can
                                            // hand back the locked page itself, which must not be
                                            // unloaded before UnlockPage.
                                            if (!temp.Equals(lockPage))
                                                FreeImage.Unload(temp);
                                            // The handle is cleared so the next iteration starts
                                            // without a reference to freed memory.
                                            temp.SetNull();
                                            FreeImage.UnlockPage(dib, lockPage, false);
                                            progress = (int)((float)pageIndex / pageCount * 100);
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }
                                        }
                                        if (multi && makeXml)
                                            MakeBigXml(pps, Path.GetFileNameWithoutExtension(imgPath), outputFolder);
                                        FreeImage.CloseMultiBitmapEx(ref dib);
                                        if (File.Exists(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache"))
                                            File.Delete(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache");
                                        progress = 0;
                                        initialProgress = 0;
                                    }
                                    else
                                    {
                                        // In this branch a cancel request ends the call at once,
                                        // without raising CancelEvent.
                                        if (pArgs.Cancel || sArgs.Cancel)
                                        {
                                            return null;
                                        }
                                        // A single image always writes one text file, even when
                                        // MultiPage is off.
                                        if (tw == null)
                                            tw = new StreamWriter(Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(imgPath) + ".txt"), false);
                                        FIBITMAP dib = FreeImage.LoadEx(imgPath);
                                        uint xdpi = FreeImage.GetResolutionX(dib);
                                        uint ydpi = FreeImage.GetResolutionY(dib);
                                        if (xdpi < 10 || xdpi > 4800)
                                            xdpi = 72;
                                        if (ydpi < 10 || ydpi > 4800)
                                            ydpi = 72;
                                        // Same rule as the TIFF branch: 0 takes the image's own
                                        // horizontal dpi.
                                        if (dpi == 0)
                                            dpi = (int)xdpi;
                                        if (xdpi != dpi || ydpi != dpi)
                                        {
                                            int newWidth = 0, newHeight = 0;
                                            newWidth = (int)((long)FreeImage.GetWidth(dib) * dpi / xdpi);
                                            newHeight = (int)((long)FreeImage.GetHeight(dib) * dpi / ydpi);

                                            // The original is unloaded only after Rescale has
                                            // produced the new bitmap.
                                            FIBITMAP original = dib;
                                            dib = FreeImage.Rescale(dib, newWidth, newHeight, imageResamplingQuality);
                                            FreeImage.Unload(original);
                                        }
                                        string fileNameJpeg = Path.GetTempPath() + @"Cuneiform\" + Path.GetFileNameWithoutExtension(imgPath) + "jpgq" + ".jpg";
                                        FIBITMAP img = FreeImage.LoadEx(imgPath);
                                        FreeImage.Save(FREE_IMAGE_FORMAT.FIF_JPEG, img, fileNameJpeg, (FREE_IMAGE_SAVE_FLAGS)quality);
                                        FreeImage.Unload(img);
                                        // The true argument unloads the rescaled colour bitmap,
                                        // leaving only the 1 bpp copy in dib.
                                        dib = FreeImage.ConvertColorDepth(dib, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);
                                        FreeImage.SetResolutionX(dib, xdpi);
                                        FreeImage.SetResolutionY(dib, ydpi);
                                        FreeImage.AdjustContrast(dib, 100);
                                        Cuneiform.ReadDIB(dib, lang, false, out cunPage);
                                        FreeImage.Unload(dib);

                                        // A null result ends the call with null, and the writer
                                        // opened above is left open.
                                        if (cunPage != null)
                                        {
                                            progress = 50;
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }
                                            // A single image is written as page 1 and the writer
                                            // is closed right away.
                                            XmlToTxtWord(cunPage, ref tw, 1);
                                            tw.Close();
                                            // The value -1 makes MakePageXml write the file
                                            // without a page suffix.
                                            if (makeXml)
                                                MakePageXml(cunPage, -1, Path.GetFileNameWithoutExtension(imgPath), outputFolder);
                                            progress = 100;
                                            if (progress > initialProgress)
                                            {
                                                pArgs.Progress = progress;
                                                FireProgress(pArgs);
                                                initialProgress = progress;
                                            }
                                            progress = 0;
                                            initialProgress = 0;

                                        }
                                        else
                                        {
                                            return null;
                                        }
                                    }
                                }
                                // A leftover multipage XML is renamed to the plain .xml name when
                                // combined XML was requested; otherwise it is deleted.
                                if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + " ocr out multipage.xml"))
                                {
                                    // When combined XML is requested, an existing plain .xml is
                                    // removed first, so File.Move, which does not overwrite, can
                                    // rename the multipage file.
                                    if (multi && makeXml)
                                    {
                                        if (File.Exists(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".xml"))
                                            File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".xml");
                                        File.Move(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + " ocr out multipage.xml", outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".xml");
                                    }
                                    else
                                        File.Delete(outputFolder + @"\" + Path.GetFileNameWithoutExtension(imgPath) + " ocr out multipage.xml");
                                }

                                // In multipage mode the writer is closed here. For a single image
                                // it was already closed after writing.
                                if (multi)
                                    tw.Close();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The FreeImage cache file beside the input is removed on every exit path,
                    // including exceptions.
                    if (File.Exists(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache"))
                        File.Delete(System.IO.Path.GetDirectoryName(imgPath) + @"\" + Path.GetFileNameWithoutExtension(imgPath) + ".ficache");

                }
            }
            finally
            {
                // The timer stops even when an exception escapes.
                Timeout.Stop();


            }

            // Callers get per-page non-blank flags only when RemoveBlank is enabled.
            if (removeBlank)
            {
                return pages;
            }
            else
                return null;
        }
        /// <summary>
        /// Recognises a bitmap region and returns its text, one line per text line with words
        /// separated by spaces. The input bitmap is disposed only when recognition returns a page.
        /// </summary>
        public string ProcessRectangle(Bitmap input, Language lang)
        {
            try
            {
                // Same token check as ProcessFile. Here it only decides between returning text and
                // returning the license message.
                bool ok = false;
                StringBuilder publickey = new StringBuilder();
                var pk = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();

                for (int i = 0; i < pk.Length; i++)
                {
                    publickey.Append("0123456789abcdef"[pk[i] / 16 & 15]);
                    publickey.Append("0123456789abcdef"[pk[i] & 15]);
                }

                foreach (string key in licenseEnum)
                {
                    if (key.Equals(publickey.ToString()))
                    {
                        ok = true;
                        break;
                    }
                }

                if (ok || !lOk)
                {
                    CunPage cunPage = null;

                    // 10 KB is only the starting capacity. The stream grows as the TIFF is
                    // written.
                    using (MemoryStream ms = new MemoryStream(10 * 1024))
                    {
                        // Round-trips through an in-memory TIFF so that FreeImage can load the
                        // GDI+ bitmap.
                        input.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
                        FIBITMAP img = FreeImage.LoadFromStream(ms);
                        // Recognition runs on a 1 bpp copy, so img and temp are unloaded
                        // separately below.
                        FIBITMAP temp = FreeImage.ConvertColorDepth(img, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP);
                        FreeImage.AdjustContrast(temp, 100);
                        // A null cunPage skips the text building and falls through to the
                        // empty-string return.
                        Cuneiform.ReadDIB(temp, lang, false, out cunPage);
                        if (cunPage != null)
                        {
                            string str = "";
                            for (int p = 0; p < cunPage.Paragraphs.Length; p++)
                            {
                                for (int l = 0; l < cunPage.Paragraphs[p].Lines.Length; l++)
                                {
                                    string line = "";
                                    for (int w = 0; w < cunPage.Paragraphs[p].Lines[l].Words.Length; w++)
                                        line += cunPage.Paragraphs[p].Lines[l].Words[w].Text + " ";
                                    // Each recognised line becomes one output line, ending with
                                    // the word's trailing space and a platform newline.
                                    str += line + Environment.NewLine;
                                }
                            }
                            FreeImage.Unload(img);
                            FreeImage.Unload(temp);
                            // The caller's bitmap is disposed here, so it must not be used after a
                            // call that returns text.
                            input.Dispose();
                            return str;
                        }
                    }
                }
                else if (lOk)
                {
                    // Returned only when no key matched and lOk is true.
                    return "Not available without license.";
                }
            }
            catch
            {
                throw;
            }
            // Reached when recognition gives no page. img, temp and input are not released on this
            // path.
            return "";

        }

        /// <summary>
        /// Converts src to PDF/A at dst. Metadata from PDFAMetadata replaces the original unless
        /// keepOriginal is set. Returns false when any reported error is neither a warning nor
        /// corrected.
        /// </summary>
        internal bool ConvertToPdfa(string src, string dst, Dictionary<string, string> meta, bool keepOriginal = false)
        {
            bool allConverted = true;
            using (PdfAConverter converter = new PdfAConverter())
            {
                // When keepOriginal is true the source PDF's metadata is kept and meta is ignored.
                converter.PdfExportSettings.KeepOriginalMetadata = keepOriginal;
                // All four keys must be present. The dictionary indexer throws
                // KeyNotFoundException for a missing one, and PDFAMetadata always adds all four.
                if (!keepOriginal && meta != null)
                {
                    converter.PdfExportSettings.Metadata.Title = meta["Title"];
                    converter.PdfExportSettings.Metadata.Subject = meta["Subject"];
                    converter.PdfExportSettings.Metadata.Author = meta["Author"];
                    converter.PdfExportSettings.Metadata.Keywords = meta["Keywords"];
                }
                converter.Convert(src, dst);
                // One error that is neither a warning nor corrected is enough to report failure,
                // so the loop stops at the first one.
                foreach (PdfAException err in converter.Errors)
                {
                    if (!(err.Warning || err.Corrected))
                    {
                        allConverted = false;
                        break;
                    }
                }
            }
            return allConverted;
        }

        private static Bitmap cropImage(Image img, Rectangle cropArea)
        {
            // The image is copied into a new Bitmap first, so Clone works on a GDI+ bitmap
            // whatever the source Image type.
            Bitmap bmpImage = new Bitmap(img);
            // GDI+ throws when cropArea extends beyond the image, so the caller must keep it
            // inside the bounds.
            Bitmap bmpCrop = bmpImage.Clone(cropArea, bmpImage.PixelFormat);
            return bmpCrop;
        }

        public enum CustomCompression
        {
            DEFAULT,
            BMP,
            TIFF_CMYK,
            TIFF_NONE,
            TIFF_CCITTFAX3,
            TIFF_CCITTFAX4,
            TIFF_LZW,
            TIFF_JPEG,
            TIFF_PACKBITS,
            JPEG_SUBSAMPLING_411,
            JPEG_SUBSAMPLING_420,
            JPEG_SUBSAMPLING_422,
            JPEG_SUBSAMPLING_444,
            JPEG_PROGRESSIVE
        }
        /// <summary>
        /// Null until PDFAMetadata is set. ConvertToPdfa accepts null and then leaves the metadata
        /// unchanged.
        /// </summary>
        private Dictionary<string, string> pdfaMetadata = null;

        /// <summary>
        /// Jpeg is the first member, so it is the default for an unset customOutputFormat field.
        /// </summary>
        public enum CustomOutputFormat
        {
            Jpeg,
            Tiff,
            Bmp,
            Uncompressed
        }

        /// <summary>
        /// ProcessFile branches on Pdf and PdfA together, and on Txt alone.
        /// </summary>
        public enum OutputType
        {
            Pdf,
            PdfA,
            Txt
        }

        /// <summary>
        /// Mapped to FreeImage filters by the ImageResamplingQuality property.
        /// </summary>
        public enum ResamplingQuality
        {
            NORMAL,
            HIGH
        }

        /// <summary>
        /// Number of true flags among the first maxPage pages. maxPage must not exceed
        /// pages.Length.
        /// </summary>
        private int CountNonBlank(bool[] pages, int maxPage)
        {
            int count = 0;
            // For example, flags true, false, true, true with maxPage 3 give 2.
            for (int i = 0; i < maxPage; i++)
            {
                if (pages[i])
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Recognises the first image on each page of sourcePdf and adds an invisible text layer
        /// page to doc. It also writes all recognised pages as one XML file. The returned flags
        /// array is allocated but never set here.
        /// </summary>
        public bool[] ExtractImagesFromPDF(string sourcePdf, string outputPath, Language lang, ref PdfDocument doc, string directory, string processingImagesFrom)
        {
            // A separate status object is used, so Cancel flags set on it are not seen by
            // ProcessFile.
            StatusHandlerEventArgs sArgs = new StatusHandlerEventArgs();
            PdfReader reader = new PdfReader(sourcePdf);
            // Counts pages whose recognition returned null. Later pages are numbered pageNumber -
            // offset, so the text document has no gaps for them.
            int offset = 0;
            CunPages pps = new CunPages();
            // One flag per source page. The loop below never writes to it, so every entry stays
            // false.
            bool[] pages = new bool[reader.NumberOfPages];
            for (int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++)
            {
                sArgs.Status = processingImagesFrom + pageNumber.ToString();
                FireStatus(sArgs);
                // Pages are read 1-based, as iTextSharp numbers them.
                PdfDictionary page = reader.GetPageN(pageNumber);
                PdfDictionary resources = (PdfDictionary)PdfReader.GetPdfObjectRelease(page.Get(PdfName.Resources));
                // Pages without an XObject dictionary skip recognition and get an empty text page
                // below.
                PdfDictionary xobj = (PdfDictionary)PdfReader.GetPdfObjectRelease(resources.Get(PdfName.Xobject));
                if (xobj != null)
                {
                    // Keys are visited in the dictionary's order, and the first indirect image
                    // found is the one recognised.
                    foreach (PdfName name in xobj.Keys)
                    {
                        PdfObject obj = xobj.Get(name);
                        // Only indirect XObjects are examined, because the stream is fetched
                        // through its reference number below.
                        if (obj.IsIndirect())
                        {
                            PdfDictionary tg = (PdfDictionary)PdfReader.GetPdfObjectRelease(obj);

                            PdfName subtype = (PdfName)PdfReader.GetPdfObjectRelease(tg.Get(PdfName.Subtype));
                            // Form XObjects and other subtypes are skipped, so the search
                            // continues with the next key.
                            if (PdfName.Image.Equals(subtype))
                            {
                                // The indirect reference number is used to fetch the image stream
                                // itself. GetStreamBytesRaw returns the still-encoded bytes, which
                                // FreeImage decodes by their own format.
                                int xrefIdx = ((PrIndirectReference)obj).Number;
                                PdfObject pdfObj = reader.GetPdfObjectRelease(xrefIdx);
                                PdfStream str = (PdfStream)pdfObj;
                                byte[] bytes = PdfReader.GetStreamBytesRaw((PrStream)str);
                                if (bytes != null)
                                {
                                    using (MemoryStream input = new MemoryStream(bytes))
                                    {
                                        input.Position = 0;
                                        // FreeImage picks the decoder from the bytes' own format
                                        // signature.
                                        FIBITMAP img = FreeImage.LoadFromStream(input);
                                        input.Position = 0;
                                        // The true argument unloads the decoded colour image and
                                        // keeps only the 1 bpp copy.
                                        img = FreeImage.ConvertColorDepth(img, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);
                                        // name + "" turns the PdfName into its string form, which
                                        // GetImageDimensions searches for in the page content.
                                        Size dimensions = GetImageDimensions(reader, pageNumber, name + "");
                                        // Derives the effective dpi from pixel count over drawn
                                        // size. For example, 1700 px drawn 612 pt wide gives 1700
                                        // * 72 / 612 = 200.
                                        uint xdpi = (uint)(str.GetAsNumber(PdfName.Width).FloatValue * 72 / dimensions.Width);
                                        uint ydpi = (uint)(str.GetAsNumber(PdfName.Height).FloatValue * 72 / dimensions.Height);
                                        // Resolutions outside 10..4800 are treated as missing and
                                        // replaced by 72. The same rule is used for TIFF and
                                        // single images.
                                        if (xdpi < 10 || xdpi > 4800)
                                            xdpi = 72;
                                        if (ydpi < 10 || ydpi > 4800)
                                            ydpi = 72;
                                        FreeImage.SetResolutionX(img, xdpi);
                                        FreeImage.SetResolutionY(img, ydpi);
                                        CunPage cunPage = null;
                                        // Recognition uses the dpi derived from the drawn size, so
                                        // word boxes map back onto the page in the right
                                        // proportion.
                                        Cuneiform.ReadDIB(img, lang, false, out cunPage);
                                        FreeImage.Unload(img);
                                        if (cunPage != null)
                                        {
                                            pps.Add(cunPage);
                                            // The image argument is null, so this page holds only
                                            // text. pageNumber - offset keeps the pages
                                            // consecutive.
                                            XmlToPdfWord(cunPage, null, (uint)lang, ref doc, pageNumber - offset, xdpi, ydpi);
                                        }
                                        else
                                            offset++;
                                        // Only the first image XObject on each page is recognised.
                                        // Any further images on that page are ignored.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // A page without an image gets an empty text page of its own size, so that text
                // page N stays under source page N when ProcessFile stamps them.
                if (doc == null || doc.PageCount < pageNumber - offset)
                {
                    // Page size in points, converted to millimetres. For example, 612 pt gives 612
                    // × 25.4 / 72 = 215.9 mm.
                    iTextSharp.text.Rectangle box = reader.GetPageSize(pageNumber);
                    if (doc == null)
                        doc = PdfDocument.Create(box.Width * 25.4f / 72f, box.Height * 25.4f / 72f);
                    else
                        doc.NewPage(box.Width * 25.4f / 72f, box.Height * 25.4f / 72f);
                }
                // The PDF path reserves 0–80 % of progress for recognition. ProcessFile uses the
                // remaining 80–100 % while stamping the pages.
                progress = (int)((float)pageNumber / reader.NumberOfPages * 80);
                if (progress > initialProgress)
                {
                    // Only initialProgress is updated here, and no progress event is fired from
                    // this method.
                    initialProgress = progress;
                }
            }
            // The combined XML is always written for PDF input, named after the source file,
            // whatever MakeXml is set to.
            MakeBigXml(pps, Path.GetFileNameWithoutExtension(sourcePdf), directory);


            // The reader is closed only after all pages and the XML are done.
            reader.Close();
            return pages;
        }

        /// <summary>
        /// Text-only counterpart of the method above. Each page's recognised words are appended to
        /// tw. Unlike the PDF variant, the derived dpi here is not clamped to 10..4800.
        /// </summary>
        public void ExtractImagesFromPDF(string sourcePdf, string outputPath, Language lang, ref TextWriter tw, string directory, bool[] pages)
        {
            // The status text here is fixed English, unlike the culture-dependent texts in
            // ProcessFile.
            StatusHandlerEventArgs sArgs = new StatusHandlerEventArgs();
            PdfReader reader = new PdfReader(sourcePdf);
            int offset = 0;

            for (int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++)
            {
                sArgs.Status = "Processing image from page " + pageNumber.ToString();
                FireStatus(sArgs);
                PdfDictionary page = reader.GetPageN(pageNumber);
                PdfDictionary resources = (PdfDictionary)PdfReader.GetPdfObjectRelease(page.Get(PdfName.Resources));
                PdfDictionary xobj = (PdfDictionary)PdfReader.GetPdfObjectRelease(resources.Get(PdfName.Xobject));
                if (xobj != null)
                {
                    foreach (PdfName name in xobj.Keys)
                    {
                        PdfObject obj = xobj.Get(name);
                        if (obj.IsIndirect())
                        {
                            PdfDictionary tg = (PdfDictionary)PdfReader.GetPdfObjectRelease(obj);

                            PdfName subtype = (PdfName)PdfReader.GetPdfObjectRelease(tg.Get(PdfName.Subtype));
                            if (PdfName.Image.Equals(subtype))
                            {
                                int xrefIdx = ((PrIndirectReference)obj).Number;
                                PdfObject pdfObj = reader.GetPdfObjectRelease(xrefIdx);
                                PdfStream str = (PdfStream)pdfObj;
                                byte[] bytes = PdfReader.GetStreamBytesRaw((PrStream)str);
                                if (bytes != null)
                                {
                                    using (MemoryStream input = new MemoryStream(bytes))
                                    {
                                        input.Position = 0;
                                        FIBITMAP img = FreeImage.LoadFromStream(input);
                                        input.Position = 0;
                                        img = FreeImage.ConvertColorDepth(img, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);
                                        Size dimensions = GetImageDimensions(reader, pageNumber, name + "");
                                        uint xdpi = (uint)(str.GetAsNumber(PdfName.Width).FloatValue * 72 / dimensions.Width);
                                        uint ydpi = (uint)(str.GetAsNumber(PdfName.Height).FloatValue * 72 / dimensions.Height);
                                        // The derived dpi is applied without the range check used
                                        // by the PDF variant.
                                        FreeImage.SetResolutionX(img, xdpi);
                                        FreeImage.SetResolutionY(img, ydpi);
                                        CunPage cunPage = null;
                                        Cuneiform.ReadDIB(img, lang, false, out cunPage);
                                        FreeImage.Unload(img);
                                        if (cunPage != null)
                                        {
                                            // Block numbers skip pages whose recognition returned
                                            // null, in the same way as the page numbering of the
                                            // PDF variant.
                                            XmlToTxtWord(cunPage, ref tw, pageNumber - offset);
                                        }
                                        else
                                        {
                                            offset++;
                                        }

                                        // Only the first image found on each page is recognised,
                                        // as in the PDF variant.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Progress is capped at 80 % here too, and no event is fired.
                progress = (int)((float)pageNumber / reader.NumberOfPages * 80);
                if (progress > initialProgress)
                {
                    initialProgress = progress;
                }
            }
            // The reader is closed. The TextWriter stays open for the caller to close.
            reader.Close();
        }
        /// <summary>
        /// Finds the size, in PDF points, at which the named image XObject is drawn on the page.
        /// </summary>
        Size GetImageDimensions(PdfReader pdf, int pageNumber, String name)
        {
            // A default Size is 0 by 0 until the matrix fills it.
            Size result = new Size();

            // The page's content stream bytes are gathered by ContentByteUtils, which joins
            // array-form contents into one byte array.
            byte[] contentBytes = ContentByteUtils.GetContentBytesForPage(pdf, pageNumber);
            // The content stream is decoded as ASCII and split on '\n'. On the line of the image
            // name, only the text before the name is read.
            String pageContent = Encoding.ASCII.GetString(contentBytes);
            string[] contentLines = pageContent.Split('\n');
            string[] line = null;
            float[] trans = null;
            for (int i = 0; i < contentLines.Length; i++)
            {
                // The search stops at the first content line that mentions the name, because of
                // the break below.
                if (contentLines[i].Contains(name))
                {
                    // Scans content lines 0 to i. A line whose operator is cm is split on spaces,
                    // and its first six numbers are taken as the six numbers of a transform
                    // matrix; other lines are skipped.
                    for (int j = 0; j <= i; j++)
                    {
                        // On lines before the name the whole line is read. On the name's own line
                        // only the part before the name is read, so a cm operator on that line
                        // still counts.
                        string content = j < i ? contentLines[j] : contentLines[j].Substring(0, contentLines[j].IndexOf(name));
                        if (!content.Trim().EndsWith("cm"))
                            continue;
                        // For example, "1 0 0 1 50 50 cm" followed by "500 0 0 700 0 0 cm" gives
                        // trans[0] = 500 and trans[3] = 700, so the image is drawn 500 × 700 pt.
                        line = content.Split(' ');
                        float[] numbers = new float[6];
                        // Tokens that are not numbers, such as "cm", are skipped. At most six
                        // numbers are taken.
                        for (int m = 0, index = 0; index < line.Length && m < 6; index++)
                        {
                            float number;
                            // PDF numbers always use a decimal point, whatever the culture.
                            if (float.TryParse(line[index], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            {
                                numbers[m] = number;
                                m++;
                            }
                        }
                        if (trans == null)
                        {
                            trans = numbers;
                        }
                        else
                        {
                            // Each transform line found before the image name is folded into the
                            // running matrix. Only trans[0] (horizontal scale) and trans[3]
                            // (vertical scale) are read afterwards, as the image's drawn size in
                            // points.
                            trans = new float[] {
                                trans[0] * numbers[0] + trans[1] * numbers[2],
                                trans[0] * numbers[1] + trans[1] * numbers[3],
                                trans[2] * numbers[0] + trans[3] * numbers[2],
                                trans[2] * numbers[1] + trans[3] * numbers[3],
                                trans[4] * numbers[0] + trans[5] * numbers[2] + numbers[4],
                                trans[4] * numbers[1] + trans[5] * numbers[3] + numbers[5] };
                        }
                    }
                    break;
                }
            }
            // Width and height in points that the image is drawn at on the page. For example, a
            // 2480 px wide image drawn 595 pt wide gives the caller 2480 * 72 / 595 = 300 dpi.
            // Without a transform before it, the image is drawn on the unit square of 1 point.
            if (trans == null)
                trans = new float[] { 1, 0, 0, 1, 0, 0 };
            // The casts truncate, so 595.3 pt becomes 595.
            result.Width = (int)trans[0];
            result.Height = (int)trans[3];
            return result;
        }

        /// <summary>
        /// Collects the raw content stream bytes of a page, whether its /Contents entry is a single
        /// stream, an indirect reference or an array of streams.
        /// </summary>
        private static class ContentByteUtils
        {
/// <summary>
/// Converts one /Contents object into bytes, calling itself again for references and array
/// elements.
/// </summary>
internal static byte[] GetContentBytesFromContentObject(PdfObject contentObject)
{
byte[] bytes;
// Only indirect references, streams and arrays are handled. Any other object type throws.
switch (contentObject.Type)
{
// An indirect reference is resolved and processed again recursively.
case PdfObject.INDIRECT:
{
PrIndirectReference refi = (PrIndirectReference)contentObject;
// The reference is resolved and processed recursively, so a reference to an array also works.
PdfObject directObject = PdfReader.GetPdfObjectRelease(refi);
bytes = GetContentBytesFromContentObject(directObject);
break;
}
// A stream: GetStreamBytes returns the decoded (decompressed) content.
case PdfObject.STREAM:
PrStream stream = (PrStream)PdfReader.GetPdfObjectRelease(
contentObject);
// GetStreamBytes applies the stream's filters, so the result is readable content stream text.
bytes = PdfReader.GetStreamBytes(stream);
break;
// An array of streams: their bytes are concatenated in array order, forming one logical content
// stream.
case PdfObject.ARRAY:
// Each element's bytes are written in array order, so the result reads as one continuous content
// stream.
MemoryStream allBytes = new MemoryStream();
PdfArray array = (PdfArray)contentObject;
// Elements may be references, so each one goes through the same recursive method.
ListIterator<PdfObject> iterator = array.GetListIterator();
while (iterator.HasNext())
{
PdfObject element = iterator.Next();
byte[] elementBytes = GetContentBytesFromContentObject(element);
allBytes.Write(elementBytes, 0, elementBytes.Length);
}
bytes = allBytes.ToArray();
break;
default:
// The message names the .NET type of the object that could not be handled.
string message = "Unable to handle Content of type " + contentObject.GetType();
throw new InvalidOperationException(message);
}
return bytes;
}

/// <summary>
/// Entry point used by GetImageDimensions to get one page's content bytes.
/// </summary>
internal static byte[] GetContentBytesForPage(PdfReader reader, int pageNum)
{
PdfDictionary page = reader.GetPageN(pageNum);
// /Contents is read straight from the page dictionary.
PdfObject contentObject = page.Get(PdfName.Contents);
// A page with no /Contents yields an empty array, not an exception.
if (contentObject == null)
return new byte[] { };
byte[] bytes = GetContentBytesFromContentObject(contentObject);
return bytes;
}
}

        /// <summary>
        /// Serialises all collected pages into directory\xmlName.xml and overwrites any existing
        /// file. Without full output enabled, only a placeholder License element is written.
        /// </summary>
        private void MakeBigXml(CunPages cP, String xmlName, String directory)
        {
            // Full serialisation needs a key match or a false lOk. Otherwise the placeholder
            // branch runs.
            if (fOk || !lOk)
            {
                try
                {
                    // The serializer is built from the runtime type of the collection, so every
                    // page in it is written.
                    XmlSerializer serializer = new XmlSerializer(cP.GetType());

                    // FileMode.Create overwrites an existing file of the same name.
                    FileStream fs = new FileStream(directory + "\\" + xmlName + ".xml", FileMode.Create);
                    serializer.Serialize(fs, cP);
                    fs.Close();
                    fs.Dispose();
                }
                catch
                {
                    throw;
                }
            }
            else if (lOk)
            {
                // The placeholder file has the same path as the full output, so callers find a
                // file either way.
                XmlWriter xtw = XmlWriter.Create(directory + "\\" + xmlName + ".xml");

                xtw.WriteStartDocument();

                // Begin writing elements and text.  
                xtw.WriteStartElement("License");
                // The placeholder holds a single License element with one attribute and no page
                // data.
                xtw.WriteAttributeString("OCR", "Not available without license!"); //trial message

                xtw.WriteEndElement();

                xtw.WriteEndDocument();

                xtw.Close();
            }
        }

        /// <summary>
        /// Writes one page's XML. A pageNumber of -1 names the file without a page suffix;
        /// otherwise a four-digit suffix is added, for example "_0003".
        /// </summary>
        private void MakePageXml(CunPage cP, int pageNumber, String xmlName, String directory)
        {
            // The file name is built before the license check, so both branches write to the same
            // path.
            String filename = "";
            if (pageNumber == -1)
            {
                filename = directory + @"\" + xmlName + ".xml";
            }
            else
            {
                // For example, page 3 gives xmlName_0003.xml.
                filename = directory + @"\" + xmlName + "_" + pageNumber.ToString("0000") + ".xml";
            }

            // Same license rule as MakeBigXml.
            if (fOk || !lOk)
            {
                try
                {

                    // One page is serialised on its own, with CunPage as the root.
                    XmlSerializer serializer = new XmlSerializer(cP.GetType());

                    // An existing file with this name is overwritten.
                    FileStream fs = new FileStream(filename, FileMode.Create);
                    serializer.Serialize(fs, cP);
                    fs.Close();
                    fs.Dispose();
                }
                catch
                {
                    throw;
                }
            }
            else if (lOk)
            {
                // The placeholder replaces the page data but keeps the page's file name.
                XmlWriter xtw = XmlWriter.Create(filename);

                xtw.WriteStartDocument();

                // Begin writing elements and text.  
                xtw.WriteStartElement("License");
                xtw.WriteAttributeString("OCR", "Not available without license!"); //trial message

                xtw.WriteEndElement();

                xtw.WriteEndDocument();

                xtw.Close();
            }
        }

        /// <summary>
        /// Returns the GDI+ encoder for the MIME type, or null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            // Walks the installed GDI+ encoders and compares the MIME type exactly, for example
            // "image/jpeg".
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int j = 0; j < encoders.Length; ++j)
            {
                // The comparison is ordinal and case-sensitive, so the MIME type must be given in
                // the encoder's own spelling.
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }

            return null;
        }
    }
}
