// Stand-in for the FreeImage .NET wrapper (FreeImageAPI), which no registry serves. It holds only
// the members that the Cuneiform library and the program call, and hands each call on to Debian's
// native libfreeimage.so.3 (package libfreeimage3). Enum values are FreeImage.h's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    public struct FIBITMAP
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }

        public void SetNull()
        {
            data = IntPtr.Zero;
        }
    }

    public struct FIMULTIBITMAP
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }

        public void SetNull()
        {
            data = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Holds only four formats, where the library's enum lists every format it can read or write.
    /// </summary>
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_BMP = 0,
        FIF_JPEG = 2,
        FIF_TIFF = 18
    }

    /// <summary>
    /// Only these save flags exist here, while the library's enum has flags for each of its
    /// formats.
    /// </summary>
    [Flags]
    public enum FREE_IMAGE_SAVE_FLAGS
    {
        BMP_SAVE_RLE = 1,
        TIFF_NONE = 0x0800,
        TIFF_CCITTFAX4 = 0x2000,
        TIFF_LZW = 0x4000
    }

    /// <summary>
    /// Only two of the library's resampling filters exist here.
    /// </summary>
    public enum FREE_IMAGE_FILTER
    {
        FILTER_BICUBIC = 1,
        FILTER_LANCZOS3 = 5
    }

    /// <summary>
    /// Target depths of ConvertColorDepth; 1 bpp is made with a threshold at 128.
    /// </summary>
    public enum FREE_IMAGE_COLOR_DEPTH
    {
        /// <summary>
        /// Only the 1 bpp target exists here, unlike the library's enum, which has several depths;
        /// ConvertColorDepth below can make no other.
        /// </summary>
        FICD_01_BPP = 1
    }

    /// <summary>
    /// Has only the members this program calls, unlike the library's class, which also has, for
    /// example, overloads of LoadEx and Save that take load flags or a format.
    /// </summary>
    public static class FreeImage
    {
        private const string Lib = "libfreeimage.so.3";

        [DllImport(Lib, EntryPoint = "FreeImage_GetFileType")]
        private static extern FREE_IMAGE_FORMAT GetFileType(string filename, int size);
        [DllImport(Lib, EntryPoint = "FreeImage_GetFIFFromFilename")]
        private static extern FREE_IMAGE_FORMAT GetFIFFromFilename(string filename);
        [DllImport(Lib, EntryPoint = "FreeImage_Load")]
        private static extern IntPtr Load(FREE_IMAGE_FORMAT fif, string filename, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_OpenMemory")]
        private static extern IntPtr OpenMemory(IntPtr data, uint size);
        [DllImport(Lib, EntryPoint = "FreeImage_CloseMemory")]
        private static extern void CloseMemory(IntPtr stream);
        [DllImport(Lib, EntryPoint = "FreeImage_WriteMemory")]
        private static extern uint WriteMemory(byte[] buffer, uint size, uint count, IntPtr stream);
        [DllImport(Lib, EntryPoint = "FreeImage_SeekMemory")]
        private static extern bool SeekMemory(IntPtr stream, int offset, int origin);
        [DllImport(Lib, EntryPoint = "FreeImage_GetFileTypeFromMemory")]
        private static extern FREE_IMAGE_FORMAT GetFileTypeFromMemory(IntPtr stream, int size);
        [DllImport(Lib, EntryPoint = "FreeImage_LoadFromMemory")]
        private static extern IntPtr LoadFromMemory(FREE_IMAGE_FORMAT fif, IntPtr stream, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_OpenMultiBitmap")]
        private static extern IntPtr OpenMultiBitmap(FREE_IMAGE_FORMAT fif, string filename, bool createNew, bool readOnly, bool keepCacheInMemory, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_LoadMultiBitmapFromMemory")]
        private static extern IntPtr LoadMultiBitmapFromMemory(FREE_IMAGE_FORMAT fif, IntPtr stream, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_CloseMultiBitmap")]
        private static extern bool CloseMultiBitmap(IntPtr bitmap, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_GetPageCount")]
        private static extern int GetPageCount(IntPtr bitmap);
        [DllImport(Lib, EntryPoint = "FreeImage_LockPage")]
        private static extern IntPtr LockPage(IntPtr bitmap, int page);
        [DllImport(Lib, EntryPoint = "FreeImage_UnlockPage")]
        private static extern void UnlockPage(IntPtr bitmap, IntPtr data, bool changed);
        [DllImport(Lib, EntryPoint = "FreeImage_Unload")]
        private static extern void Unload(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_Clone")]
        private static extern IntPtr Clone(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_Save")]
        private static extern bool Save(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);
        [DllImport(Lib, EntryPoint = "FreeImage_GetDotsPerMeterX")]
        private static extern uint GetDotsPerMeterX(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetDotsPerMeterY")]
        private static extern uint GetDotsPerMeterY(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_SetDotsPerMeterX")]
        private static extern void SetDotsPerMeterX(IntPtr dib, uint res);
        [DllImport(Lib, EntryPoint = "FreeImage_SetDotsPerMeterY")]
        private static extern void SetDotsPerMeterY(IntPtr dib, uint res);
        [DllImport(Lib, EntryPoint = "FreeImage_GetBPP")]
        private static extern uint GetBPP(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetWidth")]
        private static extern uint GetWidth(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetHeight")]
        private static extern uint GetHeight(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetPitch")]
        private static extern uint GetPitch(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetBits")]
        private static extern IntPtr GetBits(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetInfoHeader")]
        private static extern IntPtr GetInfoHeader(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetPalette")]
        private static extern IntPtr GetPalette(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetColorsUsed")]
        private static extern uint GetColorsUsed(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_GetDIBSize")]
        private static extern uint GetDIBSize(IntPtr dib);
        [DllImport(Lib, EntryPoint = "FreeImage_AdjustContrast")]
        private static extern bool AdjustContrast(IntPtr dib, double percentage);
        [DllImport(Lib, EntryPoint = "FreeImage_Rescale")]
        private static extern IntPtr Rescale(IntPtr dib, int width, int height, FREE_IMAGE_FILTER filter);
        [DllImport(Lib, EntryPoint = "FreeImage_Threshold")]
        private static extern IntPtr Threshold(IntPtr dib, byte t);

        // The memory streams that multipage bitmaps opened from a stream read from; they are
        // closed with their bitmap.
        private static Dictionary<IntPtr, IntPtr> multiStreams = new Dictionary<IntPtr, IntPtr>();

        /// <summary>
        /// The library is handed '/' paths: the code joins paths with '\', which MONO_IOMAP maps
        /// for managed file access only.
        /// </summary>
        private static string NativePath(string path)
        {
            return path.Replace('\\', '/');
        }

        private static FIBITMAP Bitmap(IntPtr data)
        {
            FIBITMAP dib = new FIBITMAP();
            dib.data = data;
            return dib;
        }

        /// <summary>
        /// Copies the rest of the stream into a memory stream of the library; the caller closes it.
        /// </summary>
        private static IntPtr ToMemory(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            // OpenMemory with no buffer makes a memory stream that owns its data; WriteMemory fills it.
            IntPtr memory = OpenMemory(IntPtr.Zero, 0);
            WriteMemory(bytes, 1, (uint)bytes.Length, memory);
            SeekMemory(memory, 0, 0);
            return memory;
        }

        /// <summary>
        /// Loads a file, the format taken from its content, else from its name. A file that cannot
        /// be read gives a null bitmap.
        /// </summary>
        public static FIBITMAP LoadEx(string filename)
        {
            // A missing file gives a null bitmap in this stub, because the native load fails,
            // unlike the library, which throws FileNotFoundException.
            string path = NativePath(filename);
            FREE_IMAGE_FORMAT fif = GetFileType(path, 0);
            if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
                fif = GetFIFFromFilename(path);
            if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
                return new FIBITMAP();
            return Bitmap(Load(fif, path, 0));
        }

        public static FIBITMAP LoadFromStream(Stream stream)
        {
            IntPtr memory = ToMemory(stream);
            try
            {
                FREE_IMAGE_FORMAT fif = GetFileTypeFromMemory(memory, 0);
                if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
                    return new FIBITMAP();
                return Bitmap(LoadFromMemory(fif, memory, 0));
            }
            finally
            {
                CloseMemory(memory);
            }
        }

        public static FIMULTIBITMAP OpenMultiBitmapEx(string filename)
        {
            string path = NativePath(filename);
            FREE_IMAGE_FORMAT fif = GetFileType(path, 0);
            if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
                fif = GetFIFFromFilename(path);
            FIMULTIBITMAP bitmap = new FIMULTIBITMAP();
            bitmap.data = OpenMultiBitmap(fif, path, false, true, false, 0);
            return bitmap;
        }

        public static FIMULTIBITMAP OpenMultiBitmapFromStream(Stream stream)
        {
            IntPtr memory = ToMemory(stream);
            FIMULTIBITMAP bitmap = new FIMULTIBITMAP();
            bitmap.data = LoadMultiBitmapFromMemory(GetFileTypeFromMemory(memory, 0), memory, 0);
            if (bitmap.IsNull)
                CloseMemory(memory);
            else
                multiStreams[bitmap.data] = memory;
            return bitmap;
        }

        public static int GetPageCount(FIMULTIBITMAP bitmap)
        {
            return GetPageCount(bitmap.data);
        }

        public static FIBITMAP LockPage(FIMULTIBITMAP bitmap, int page)
        {
            return Bitmap(LockPage(bitmap.data, page));
        }

        public static void UnlockPage(FIMULTIBITMAP bitmap, FIBITMAP page, bool changed)
        {
            UnlockPage(bitmap.data, page.data, changed);
        }

        public static bool CloseMultiBitmapEx(ref FIMULTIBITMAP bitmap)
        {
            bool closed = false;
            if (!bitmap.IsNull)
            {
                closed = CloseMultiBitmap(bitmap.data, 0);
                IntPtr memory;
                if (multiStreams.TryGetValue(bitmap.data, out memory))
                {
                    CloseMemory(memory);
                    multiStreams.Remove(bitmap.data);
                }
                bitmap.SetNull();
            }
            return closed;
        }

        public static void Unload(FIBITMAP dib)
        {
            if (!dib.IsNull)
                Unload(dib.data);
        }

        public static void UnloadEx(ref FIBITMAP dib)
        {
            Unload(dib);
            dib.SetNull();
        }

        public static FIBITMAP Clone(FIBITMAP dib)
        {
            return Bitmap(Clone(dib.data));
        }

        public static bool Save(FREE_IMAGE_FORMAT fif, FIBITMAP dib, string filename, FREE_IMAGE_SAVE_FLAGS flags)
        {
            return Save(fif, dib.data, NativePath(filename), (int)flags);
        }

        /// <summary>
        /// Resolution in dots per inch, rounded from the bitmap's dots per metre.
        /// </summary>
        public static uint GetResolutionX(FIBITMAP dib)
        {
            return (uint)(0.5 + 0.0254 * GetDotsPerMeterX(dib.data));
        }

        public static uint GetResolutionY(FIBITMAP dib)
        {
            return (uint)(0.5 + 0.0254 * GetDotsPerMeterY(dib.data));
        }

        public static void SetResolutionX(FIBITMAP dib, uint res)
        {
            SetDotsPerMeterX(dib.data, (uint)(res / 0.0254 + 0.5));
        }

        public static void SetResolutionY(FIBITMAP dib, uint res)
        {
            SetDotsPerMeterY(dib.data, (uint)(res / 0.0254 + 0.5));
        }

        public static uint GetBPP(FIBITMAP dib)
        {
            return GetBPP(dib.data);
        }

        public static uint GetWidth(FIBITMAP dib)
        {
            return GetWidth(dib.data);
        }

        public static uint GetHeight(FIBITMAP dib)
        {
            return GetHeight(dib.data);
        }

        public static uint GetPitch(FIBITMAP dib)
        {
            return GetPitch(dib.data);
        }

        public static IntPtr GetBits(FIBITMAP dib)
        {
            return GetBits(dib.data);
        }

        public static IntPtr GetInfoHeader(FIBITMAP dib)
        {
            return GetInfoHeader(dib.data);
        }

        public static IntPtr GetPalette(FIBITMAP dib)
        {
            return GetPalette(dib.data);
        }

        public static uint GetColorsUsed(FIBITMAP dib)
        {
            return GetColorsUsed(dib.data);
        }

        public static uint GetDIBSize(FIBITMAP dib)
        {
            return GetDIBSize(dib.data);
        }

        public static bool AdjustContrast(FIBITMAP dib, double percentage)
        {
            return AdjustContrast(dib.data, percentage);
        }

        public static FIBITMAP Rescale(FIBITMAP dib, int width, int height, FREE_IMAGE_FILTER filter)
        {
            return Bitmap(Rescale(dib.data, width, height, filter));
        }

        public static FIBITMAP ConvertColorDepth(FIBITMAP dib, FREE_IMAGE_COLOR_DEPTH bpp)
        {
            return ConvertColorDepth(dib, bpp, false);
        }

        /// <summary>
        /// A bitmap already at 1 bpp comes back as it is. Otherwise a new bitmap is made with a
        /// threshold at 128, and the source is unloaded when unloadSource is set.
        /// </summary>
        public static FIBITMAP ConvertColorDepth(FIBITMAP dib, FREE_IMAGE_COLOR_DEPTH bpp, bool unloadSource)
        {
            if (dib.IsNull || GetBPP(dib.data) == (uint)bpp)
                return dib;
            FIBITMAP result = Bitmap(Threshold(dib.data, 128));
            if (unloadSource && !result.IsNull)
                Unload(dib.data);
            return result;
        }
    }
}
