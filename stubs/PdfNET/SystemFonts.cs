// Part of the PdfNET stand-in: finds the TrueType file of a font family on this machine with
// fontconfig, as the system's text rendering does (fonts-liberation serves Arial, Times New Roman
// and Courier New), and embeds it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using iTextSharp.text.pdf;

namespace PdfNET
{
    internal static class SystemFonts
    {
        private const string Fontconfig = "libfontconfig.so.1";

        [DllImport(Fontconfig)]
        private static extern IntPtr FcNameParse(string name);
        [DllImport(Fontconfig)]
        private static extern bool FcConfigSubstitute(IntPtr config, IntPtr pattern, int kind);
        [DllImport(Fontconfig)]
        private static extern void FcDefaultSubstitute(IntPtr pattern);
        [DllImport(Fontconfig)]
        private static extern IntPtr FcFontMatch(IntPtr config, IntPtr pattern, out int result);
        [DllImport(Fontconfig)]
        private static extern int FcPatternGetString(IntPtr pattern, string name, int n, out IntPtr value);
        [DllImport(Fontconfig)]
        private static extern void FcPatternDestroy(IntPtr pattern);

        private static Dictionary<string, BaseFont> fonts = new Dictionary<string, BaseFont>();

        internal static BaseFont Get(string family, bool bold, bool italic, bool winansi)
        {
            string name = family + (bold ? ":bold" : "") + (italic ? ":italic" : "");
            string key = name + (winansi ? "|winansi" : "|unicode");
            BaseFont font;
            if (!fonts.TryGetValue(key, out font))
            {
                font = BaseFont.CreateFont(FindFile(name), winansi ? BaseFont.WINANSI : BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                fonts.Add(key, font);
            }
            return font;
        }

        private static string FindFile(string name)
        {
            IntPtr pattern = FcNameParse(name);
            FcConfigSubstitute(IntPtr.Zero, pattern, 0);
            FcDefaultSubstitute(pattern);
            int result;
            IntPtr match = FcFontMatch(IntPtr.Zero, pattern, out result);
            FcPatternDestroy(pattern);
            if (match == IntPtr.Zero)
                throw new ArgumentException("No font found for " + name);
            IntPtr file;
            FcPatternGetString(match, "file", 0, out file);
            string path = Marshal.PtrToStringAnsi(file);
            FcPatternDestroy(match);
            return path;
        }
    }
}
