// Stand-in for the PdfNET library, which no registry serves: only the members that the Cuneiform
// library calls, built on iTextSharp.LGPLv2.Core. Pages are kept until Save, which writes each
// page's text first and the page image over it, so the text lies under the image.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using Image = iTextSharp.text.Image;
using PdfRectangle = iTextSharp.text.Rectangle;

namespace PdfNET
{
    public enum PositionMode
    {
        Stretch
    }

    public enum PageFitMode
    {
        None,
        FitPage
    }

    public class OverlayOptions
    {
        public PositionMode PositionMode { get; set; }
    }

    public class ViewerPreferences
    {
        public PageFitMode FitMode { get; set; }
    }

    /// <summary>
    /// The licence of the PDF library; this stand-in writes whole documents either way.
    /// </summary>
    public static class License
    {
        public static void Unlock()
        {
        }

        public static void UnlockService()
        {
        }
    }

    /// <summary>
    /// How AddText writes a text: the font family, its size in points, and the position in mm from
    /// the page's top left corner, Y at the baseline.
    /// </summary>
    public class TextOptions
    {
        public string FontName { get; set; } = "Arial";
        public float FontSize { get; set; } = 12;
        public float X { get; set; }
        public float Y { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        /// <summary>
        /// True: the font's WinAnsi (code page 1252) encoding. False: Unicode text.
        /// </summary>
        public bool UseWinansiEncoding { get; set; } = true;

        /// <summary>
        /// How far the text reaches below its baseline, in mm, at FontSize.
        /// </summary>
        public float GetDescentMM(string text)
        {
            return -Font().GetDescentPoint(text, FontSize) * 25.4f / 72f;
        }

        internal BaseFont Font()
        {
            return SystemFonts.Get(FontName, Bold, Italic, UseWinansiEncoding);
        }
    }

    public class PdfPage
    {
        private class Text
        {
            internal string Value;
            internal BaseFont Font;
            internal float Size;
            internal float X;
            internal float Y;
        }

        private List<Text> texts = new List<Text>();
        internal float Width;
        internal float Height;
        internal Image Overlay;

        internal PdfPage(float widthMm, float heightMm)
        {
            Width = widthMm * 72f / 25.4f;
            Height = heightMm * 72f / 25.4f;
        }

        public void AddText(string text, TextOptions options)
        {
            texts.Add(new Text { Value = text, Font = options.Font(), Size = options.FontSize, X = options.X * 72f / 25.4f, Y = Height - options.Y * 72f / 25.4f });
        }

        internal void Write(PdfContentByte content)
        {
            foreach (Text text in texts)
            {
                content.BeginText();
                content.SetFontAndSize(text.Font, text.Size);
                content.SetTextMatrix(text.X, text.Y);
                content.ShowText(text.Value);
                content.EndText();
            }
            if (Overlay != null)
            {
                Overlay.ScaleAbsolute(Width, Height);
                Overlay.SetAbsolutePosition(0, 0);
                content.AddImage(Overlay);
            }
        }
    }

    public class PdfDocument : IDisposable
    {
        private List<PdfPage> pages = new List<PdfPage>();
        private ViewerPreferences viewerPreferences = new ViewerPreferences();

        /// <summary>
        /// A new document whose first page has the given size in mm.
        /// </summary>
        public static PdfDocument Create(float widthMm, float heightMm)
        {
            PdfDocument doc = new PdfDocument();
            doc.NewPage(widthMm, heightMm);
            return doc;
        }

        public PdfPage NewPage(float widthMm, float heightMm)
        {
            PdfPage page = new PdfPage(widthMm, heightMm);
            pages.Add(page);
            return page;
        }

        /// <summary>
        /// The page with the 1-based number.
        /// </summary>
        public PdfPage GetPage(int pageNumber)
        {
            return pages[pageNumber - 1];
        }

        public int PageCount
        {
            get { return pages.Count; }
        }

        public ViewerPreferences ViewerPreferences
        {
            get { return viewerPreferences; }
        }

        /// <summary>
        /// Draws a JPEG, TIFF or BMP file over the whole page, above its text. The file is read
        /// now, so it may be deleted before Save.
        /// </summary>
        public void AddOverlay(string imageFile, int pageNumber, OverlayOptions options)
        {
            GetPage(pageNumber).Overlay = Image.GetInstance(File.ReadAllBytes(imageFile));
        }

        public void Save(string fileName)
        {
            iTextSharp.text.Document document = new iTextSharp.text.Document(new PdfRectangle(pages[0].Width, pages[0].Height), 0, 0, 0, 0);
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                for (int i = 0; i < pages.Count; i++)
                {
                    if (i > 0)
                    {
                        document.SetPageSize(new PdfRectangle(pages[i].Width, pages[i].Height));
                        document.NewPage();
                    }
                    writer.PageEmpty = false;
                    pages[i].Write(writer.DirectContent);
                }
                if (viewerPreferences.FitMode == PageFitMode.FitPage)
                    writer.SetOpenAction(PdfAction.GotoLocalPage(1, new PdfDestination(PdfDestination.FIT), writer));
                document.Close();
            }
        }

        public void Dispose()
        {
            pages.Clear();
        }
    }
}
