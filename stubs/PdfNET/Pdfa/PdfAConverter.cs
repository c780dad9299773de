// Part of the PdfNET stand-in: writes a copy of a PDF whose XMP marks it as PDF/A-1b, with the
// given metadata, and lists what it found against PDF/A-1b and could not mend.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;
using System.util;

namespace PdfNET.Pdfa
{
    public class PdfAException : Exception
    {
        public bool Warning { get; private set; }
        public bool Corrected { get; private set; }

        public PdfAException(string message, bool warning, bool corrected) : base(message)
        {
            Warning = warning;
            Corrected = corrected;
        }
    }

    public class PdfMetadata
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Keywords { get; set; }
    }

    public class PdfExportSettings
    {
        public bool KeepOriginalMetadata { get; set; }
        public PdfMetadata Metadata { get; } = new PdfMetadata();
    }

    public class PdfAConverter : IDisposable
    {
        public PdfExportSettings PdfExportSettings { get; } = new PdfExportSettings();
        public List<PdfAException> Errors { get; } = new List<PdfAException>();

        public void Convert(string source, string destination)
        {
            Errors.Clear();
            PdfReader reader = new PdfReader(source);
            CheckFonts(reader);
            if (reader.Catalog.Get(PdfName.Outputintents) == null)
                Errors.Add(new PdfAException("The document has no output intent.", true, false));

            INullValueDictionary<string, string> info = reader.Info;
            if (!PdfExportSettings.KeepOriginalMetadata)
            {
                PdfMetadata meta = PdfExportSettings.Metadata;
                string[] values = { meta.Title, meta.Author, meta.Subject, meta.Keywords };
                string[] keys = { "Title", "Author", "Subject", "Keywords" };
                for (int i = 0; i < keys.Length; i++)
                    if (values[i] != null)
                        info[keys[i]] = values[i];
            }
            using (FileStream stream = new FileStream(destination, FileMode.Create))
            {
                PdfStamper stamper = new PdfStamper(reader, stream, PdfWriter.VERSION_1_4);
                stamper.MoreInfo = info;
                MemoryStream xmp = new MemoryStream();
                XmpWriter writer = new XmpWriter(xmp, info);
                PdfA1Schema pdfa = new PdfA1Schema();
                pdfa.AddPart("1");
                pdfa.AddConformance("B");
                writer.AddRdfDescription(pdfa);
                writer.Close();
                stamper.XmpMetadata = xmp.ToArray();
                stamper.Close();
            }
            reader.Close();
        }

        /// <summary>
        /// PDF/A-1b wants every font embedded; one that is not is an error it cannot mend.
        /// </summary>
        private void CheckFonts(PdfReader reader)
        {
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                PdfDictionary resources = reader.GetPageN(i).GetAsDict(PdfName.Resources);
                PdfDictionary fonts = resources == null ? null : resources.GetAsDict(PdfName.Font);
                if (fonts == null)
                    continue;
                foreach (PdfName name in fonts.Keys)
                {
                    PdfDictionary font = fonts.GetAsDict(name);
                    PdfArray descendants = font.GetAsArray(PdfName.Descendantfonts);
                    if (descendants != null)
                        font = descendants.GetAsDict(0);
                    PdfDictionary descriptor = font.GetAsDict(PdfName.Fontdescriptor);
                    if (descriptor == null || (descriptor.Get(PdfName.Fontfile) == null && descriptor.Get(PdfName.Fontfile2) == null && descriptor.Get(PdfName.Fontfile3) == null))
                        Errors.Add(new PdfAException("Font " + font.Get(PdfName.Basefont) + " on page " + i + " is not embedded.", false, false));
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
