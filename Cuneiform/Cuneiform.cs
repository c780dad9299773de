/*
 * Wraps a native OCR engine loaded at run time from a fixed subfolder of Common Program Files and
 * turns its recognition output into CunPage objects. The type initializer loads the library, binds
 * each private delegate field to an exported function, and calls PUMA_Init. A caller passes a GDI+
 * Bitmap or a FreeImage page to ReadDIB, which copies it into an unmanaged DIB, sets the engine
 * options, and opens, recognizes and closes the page. Between recognition and close, GetResult
 * walks the engine's lines and character cells into paragraphs, lines, words and characters.
 * UnloadEngine and Done shut the engine down and release the library.
 */
namespace Cuneiform
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Text;

  /// <summary>
  /// All state is static and shared by every caller: one loaded module handle and one set of
  /// delegate fields bound to that module.
  /// </summary>
  public class Cuneiform
  {
    /// <summary>
    /// The Description holds the exported symbol name that Init passes to GetProcAddress. Init
    /// finds each field by dropping "Delegate" from the type name, so PUMA_InitDelegate fills
    /// PUMA_Init. A new import needs a field named the same way.
    /// </summary>
    [DescriptionAttribute("?PUMA_Init@@YAJXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_InitDelegate(UInt16 wHeightCode, UInt32 hStorage);
    /// <summary>
    /// Stays null until Init binds it, so calls through it fail with a null reference if the
    /// library did not load.
    /// </summary>
    private static PUMA_InitDelegate PUMA_Init = null;

    [DescriptionAttribute("?PUMA_Done@@YAJXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_DoneDelegate();
    private static PUMA_DoneDelegate PUMA_Done = null;

    [DescriptionAttribute("?PUMA_GetExportData@@YAJKPAX@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_GetExportDataDelegate(PumaData dwType, out IntPtr pData);
    private static PUMA_GetExportDataDelegate PUMA_GetExportData = null;

    [DescriptionAttribute("?PUMA_SetImportData@@YAJKPAX@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_SetImportDataDelegate(PumaData dwType, ref UInt32 pData);
    /// <summary>
    /// Every option goes in by reference as a 32-bit value, which lets ReadDIB reuse one local
    /// variable for all of them.
    /// </summary>
    private static PUMA_SetImportDataDelegate PUMA_SetImportData = null;

    [DescriptionAttribute("?PUMA_XClose@@YAJXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_XCloseDelegate();
    private static PUMA_XCloseDelegate PUMA_XClose = null;

    [DescriptionAttribute("?PUMA_XFinalRecognition@@YAJXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_XFinalRecognitionDelegate();
    private static PUMA_XFinalRecognitionDelegate PUMA_XFinalRecognition = null;

    [DescriptionAttribute("?PUMA_XOpen@@YAJPAXPBD@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_XOpenDelegate(IntPtr pDIB, string lpFileName);
    private static PUMA_XOpenDelegate PUMA_XOpen = null;

    [DescriptionAttribute("?PUMA_GetCurPage@@YAPAXXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int PUMA_GetCurPageDelegate();
    /// <summary>
    /// The returned integer is the page handle that GetResult passes to every CPAGE call.
    /// </summary>
    private static PUMA_GetCurPageDelegate PUMA_GetCurPage = null;

    [DescriptionAttribute("?PUMA_GetTempDir@@YAPADXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate string PUMA_GetTempDirDelegate();
    private static PUMA_GetTempDirDelegate PUMA_GetTempDir = null;

    [DescriptionAttribute("?PUMA_SetTempDir@@YAXPAD@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void PUMA_SetTempDirDelegate(string path);
    private static PUMA_SetTempDirDelegate PUMA_SetTempDir = null;

    [DescriptionAttribute("?CPAGE_GetBlockFirst@@YAPAXPAXK@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int CPAGE_GetBlockFirstDelegate(int hCPAGE, int p);
    private static CPAGE_GetBlockFirstDelegate CPAGE_GetBlockFirst = null;

    [DescriptionAttribute("?CPAGE_GetBlockNext@@YAPAXPAX0K@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int CPAGE_GetBlockNextDelegate(int hCPAGE, int hBlock, int p);
    private static CPAGE_GetBlockNextDelegate CPAGE_GetBlockNext = null;

    [DescriptionAttribute("?CPAGE_GetBlockInterNum@@YAKPAX0@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CPAGE_GetBlockInterNumDelegate(int hCPAGE, int hBlock);
    /// <summary>
    /// GetResult compares this number with a line's fragment value to find the block the line
    /// belongs to.
    /// </summary>
    private static CPAGE_GetBlockInterNumDelegate CPAGE_GetBlockInterNum = null;

    [DescriptionAttribute("?CPAGE_GetInternalType@@YAKPAD@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate uint CPAGE_GetInternalTypeDelegate(string name);
    private static CPAGE_GetInternalTypeDelegate CPAGE_GetInternalType = null;

    [DescriptionAttribute("?CPAGE_GetPageData@@YAKPAXK0K@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate uint CPAGE_GetPageDataDelegate(int page, uint type, ref PageInfo pageInfo, uint size);
    private static CPAGE_GetPageDataDelegate CPAGE_GetPageData = null;

    [DescriptionAttribute("?CSTR_GetCollectionUni@@YAJPAUstrucCSTR_cell@@PAUtagUniVersions@@@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate bool CSTR_GetCollectionUniDelegate(int c, ref UniVersions vers);
    /// <summary>
    /// A true result is the only case in which GetResult records a font for the cell.
    /// </summary>
    private static CSTR_GetCollectionUniDelegate CSTR_GetCollectionUni = null;

    [DescriptionAttribute("?CSTR_GetAttr@@YAJPAUstrucCSTR_cell@@PAUstrucCSTR_rast_attr@@@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void CSTR_GetAttrDelegate(int c, ref CSTR_rast_attr attr);
    private static CSTR_GetAttrDelegate CSTR_GetAttr = null;

    [DescriptionAttribute("?CSTR_GetNextRaster@@YAPAUstrucCSTR_cell@@PAU1@K@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CSTR_GetNextRasterDelegate(int start, int flags);
    /// <summary>
    /// Called with CSTR_f_all as its flags when GetResult steps through a line's cells.
    /// </summary>
    private static CSTR_GetNextRasterDelegate CSTR_GetNextRaster = null;

    [DescriptionAttribute("?CSTR_GetLineAttr@@YAJJPAUstrucCSTR_attr@@@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void CSTR_GetLineAttrDelegate(int lout, ref CSTR_attr line_attr);
    private static CSTR_GetLineAttrDelegate CSTR_GetLineAttr = null;

    [DescriptionAttribute("?CSTR_GetLastRaster@@YAPAUstrucCSTR_cell@@J@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CSTR_GetLastRasterDelegate(int lout);
    private static CSTR_GetLastRasterDelegate CSTR_GetLastRaster = null;

    [DescriptionAttribute("?CSTR_GetFirstRaster@@YAPAUstrucCSTR_cell@@J@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CSTR_GetFirstRasterDelegate(int lout);
    private static CSTR_GetFirstRasterDelegate CSTR_GetFirstRaster = null;

    [DescriptionAttribute("?CSTR_GetLineHandle@@YAJJJ@Z")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CSTR_GetLineHandleDelegate(int num, int version);
    private static CSTR_GetLineHandleDelegate CSTR_GetLineHandle = null;

    [DescriptionAttribute("?CSTR_GetMaxNumber@@YAJXZ")]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate Int32 CSTR_GetMaxNumberDelegate();
    private static CSTR_GetMaxNumberDelegate CSTR_GetMaxNumber = null;

    /// <summary>
    /// Library file name, appended to the install folder in Init.
    /// </summary>
    private const string PumaDll = "puma.dll";

    /// <summary>
    /// Win32 loader functions: Init loads and binds the engine, and Done frees it.
    /// </summary>
    [DllImport("Kernel32")]
    static extern IntPtr LoadLibrary(String libraryName);

    [DllImport("Kernel32.dll")]
    static extern IntPtr GetProcAddress(IntPtr hModule, string name);

    [DllImport("Kernel32.dll")]
    static extern int FreeLibrary(IntPtr hModule);

    /// <summary>
    /// Line version passed to CSTR_GetLineHandle, so GetResult reads the main output version of
    /// each line.
    /// </summary>
    private const Int32 CSTR_LINVERS_MAINOUT = 1;

    private const Int32 CSTR_f_no = 0;

    /// <summary>
    /// With Pack = 1 and these eleven fields the struct is 40 bytes. BitmapToDIB writes it at the
    /// start of each DIB and uses its size as the palette offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BITMAPINFOHEADER
    {
      public UInt32 biSize;

      public Int32 biWidth;

      public Int32 biHeight;

      public Int16 biPlanes;

      public Int16 biBitCount;

      public UInt32 biCompression;

      public UInt32 biSizeImage;

      public Int32 biXPelsPerMeter;

      public Int32 biYPelsPerMeter;

      public UInt32 biClrUsed;

      public UInt32 biClrImportant;
    }

    /// <summary>
    /// Holds only the header. BitmapToDIB writes the palette entries separately, right after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct BITMAPINFO
    {
      public BITMAPINFOHEADER bmiHeader;
    }

    /// <summary>
    /// GetResult keeps a cell when any of the let, bad, punct, space or solid bits is set: 1 + 2 +
    /// 8 + 16 + 32 = 59. A cell that only has the dust bit (4) is skipped.
    /// </summary>
    const Int32 CSTR_f_let = 1; /* flag: char (any type) */

    const Int32 CSTR_f_bad = 2; /* flag: bad character */
    const Int32 CSTR_f_dust = 4; /* flag: defect - dust */
    const Int32 CSTR_f_punct = 8; /* flag: this char is a punctuation */
    const Int32 CSTR_f_space = 16; /* flag: space (no character) */
    const Int32 CSTR_f_solid = 32; /* flag: character width is equal to 80% one text
       character */
    const Int32 CSTR_f_confirmed = 64; /* flag: OCR'ed char was confirmed by OCR or user */
    /// <summary>
    /// 127 is the OR of the seven flags from 1 to 64, i.e. 1+2+4+8+16+32+64.
    /// </summary>
    const Int32 CSTR_f_all = 127; /* flag: any character confirmed or not */

    const Int32 CSTR_f_fict = 128; /* flag: character to be ignored */
    const Int32 CSTR_f_detouch = 256; /* flag: scanner program has detouched one symbol
       into two parts. */

    const Int32 CSTR_f_spell = 512; /* flag: character recognized with spell checker */

    /// <summary>
    /// Compared with UniAlt.Charset to choose a code page. Unlisted values, DEFAULT_CHARSET among
    /// them, fall back to windows-1252.
    /// </summary>
    private enum FontCharSet : byte
    {
      ANSI_CHARSET = 0x00,
      DEFAULT_CHARSET = 0x01,
      TURKISH_CHARSET = 0xA2,
      EASTEUROPE_CHARSET = 0xEE,
      RUSSIAN_CHARSET = 0xCC,
      BALTIC_CHARSET = 0xBA,
    }


    /* Font specification */
    const Int32 CSTR_fs_none = 0; /* font isn't specified */
    const Int32 CSTR_fs_courier = 1; /* courier like fonts */


    /// <summary>
    /// One single-byte code page per charset. GetResult decodes each recognized byte on its own
    /// through the matching one.
    /// </summary>
    private static Encoding RussianEncoding = Encoding.GetEncoding("windows-1251");

    private static Encoding EastEuropeEncoding = Encoding.GetEncoding("windows-1250");

    private static Encoding TurkishEncoding = Encoding.GetEncoding("windows-1254");

    private static Encoding BalticEncoding = Encoding.GetEncoding("windows-1257");

    private static Encoding DefaultEncoding = Encoding.GetEncoding("windows-1252");

    /* character font properties */
    const Int32 CSTR_fp_ser = 0x01; /* serif */
    const Int32 CSTR_fp_gelv = 0x02; /* sanserif */
    const Int32 CSTR_fp_bold = 0x04; /* bold */
    const Int32 CSTR_fp_light = 0x08; /* light */
    const Int32 CSTR_fp_it = 0x10; /* italic */
    const Int32 CSTR_fp_str = 0x20; /* strikeout */
    const Int32 CSTR_fp_undrln = 0x40; /* underline */
    const Int32 CSTR_fp_narrow = 0x80; /* narrow */

    /// <summary>
    /// Cell attributes filled by CSTR_GetAttr. Pack = 1 keeps the managed layout byte-for-byte in
    /// step with what the engine writes, so inserting, removing or resizing a field shifts every
    /// field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct CSTR_rast_attr
    {
      public Int16 row;  /* Top coordinate of the character */

      public Int16 col;  /* Left coordinate of the character */
      /* Height, width of a char */
      public Int16 h;
      public Int16 w;

      /* Bit fields */

      public byte bdiff;    /* Diffusion mean noise (0-255) */
      public byte difflg;   /* Reserved */ /* old word dust_col  - colum nomer that dust */
      public byte basflg;   /* Reserved */
      public byte accent_leader; /* Reserved */ /* old word dust_row  - rast nomer that dust */

      public Int16 r_row; /* Top coordinate of recognized fragment */
      public Int16 r_col; /* Left coordinate of recognized fragment */

      public byte bas1;     /* coordinates of horizontal lines: bas1=line underline, bas2=line average for        non-special language or line decent for thai */

      public byte bas2;
      public byte bas3;     /* coordinate of horizontal lines: bas3=line average ( for thai) */
      public byte bas4;     /* Not used */

      public byte cg_flag;  /* Reserved */
      public byte cpos;     /* Position in the word */
      public byte reasno;   /* +1 row intersection (reason for rewide)  +2Right Bias*/
      public byte keg;      /* Kegl by 50\" */

      public byte font ;    /* serif,sanserif,narrow,bold,etc. */
                            /* Fonts by recognition result version
                                    0,           none
                                    CSTR_fp_ser  serif
                                    CSTR_fp_gelv sanserif
                                    CSTR_fp_bold bold
                                    CSTR_fp_light
                                    CSTR_fp_it
                                    CSTR_fp_str
                                    CSTR_fp_undrln
                                    CSTR_fp_narrow narrow font
                             */
      public byte dens;     /* Reserved */

      public byte recsource; /* source of recognition */
      public byte bas_acc;  /* Reserved */
      public Int16 left;    /* left border of possible recognize fragment  */
      public Int16 right;   /* right border of possible recognize fragment */
      public byte shape;    /* type of format in float: 0,1,2,3 */
      public byte rus_eng_word; /* old word source_compression : true if input
                                                      raster made by black rectangle covering
                                                      two letters */

      public byte broken_II; /* Reserved */ /* old word compr_wid2 */
      public byte language; /* language defign */
      public byte pos_inc;  /* Reserved */

      public byte cg_flag_fine; /* Reserved */
      public byte n_baton;  /* Reserved */

      public byte flg_spell; /* Reserved */
      public Int16 stick_inc; /* Reserved */

      public Int16 save_stick_inc; /* Reserved */
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
      public CSTR_stick[] save_baton; /* Reserved */

      public uint RecogHistory; /* Reserved */
      public uint RecogPass; /* Reserved */

      public Int16 clink;   /* Reserved */

      public uint clu_attr; /* Reserved */
      /* Color of letters and background */
      public Int32 ColorLtr;
      public Int32 ColorBack;

      /// <summary>
      /// GetResult tests this against the CSTR_f_* bits to decide whether a cell becomes a
      /// character.
      /// </summary>
      public uint flg;

      /* Bit fields */
      public byte kegl_font; /* Predicted foant keg */
      public byte dlang_dup; /* Reserved */
      public byte kegf;     /* Predicted foant keg */

      /// <summary>
      /// GetResult chooses the face from this value together with the CSTR_fp_* bits in font.
      /// </summary>
      public byte font_spec; /* fixed font or proportional */
                             /* Font specification
                                    0,           font isn`t specified
                                    CSTR_fs_courier courier
                                    CSTR_fs_serif   serif
                                    CSTR_fs_sanserif sanserif
                              */
      public Int16 nClust;  /* Index of image cluster, IPS */

      public uint flg_new;  /* Reserved */

      public byte version;  /* Reserved */

      public byte font_new; /* Reserved */

      public byte bottom_accent; /* Reserved */
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
      public byte[] reserve; /* Reserved */
    }

    /// <summary>
    /// One recognition alternative. GetResult reads only the first byte of Code, plus Prob (0 to
    /// 255) and Charset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct UniAlt
    {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
      public byte[] Code;
      public byte Liga;
      public byte Method;
      public byte Prob;
      public byte Charset;
      public uint Info;
    }

    /// <summary>
    /// The marshaler copies exactly SizeConst elements, so GetResult allocates Alt with 16 entries
    /// before each call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct UniVersions
    {
      public Int32 lnAltCnt;
      public Int32 lnAltMax;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public UniAlt[] Alt;
    }

    /// <summary>
    /// Line attributes filled by CSTR_GetLineAttr. This struct uses Pack = 8, unlike the others, so
    /// the offsets include alignment padding. GetResult reads only fragment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    private struct CSTR_attr
    {
      public Int32 incline;        /* Rotate angle (65536 = full cicle ) */
      public Int32 fragment;         /* Binding 1..65535 - system; */
      /* Position of left top cornel */
      public Int16 col;

      public Int16 row;
      public Int16 r_col;
      public Int16 r_row;
      public Int16 r_hei;
      public Int16 r_wid;
      public Int16 l_col;
      public Int16 l_row;
      public Int32 wid;           /* Width */
      public Int32 hei;          /* Height */
      public UInt32 Flags;
      /* bas1 = line underline, bas2 = line average for not special language or line decent for thai bas3 = line average for thai; bas4 = not use */

      public Int16 bs1;

      public Int16 bs2;

      public Int16 bs3;

      public Int16 bs4;

      public Int16 Nb1;

      public Int16 Nb2;

      public Int16 Nb3;

      public Int16 Nb4;

      public Int16 Nbt;

      public Int16 bsm;        /* Average height of capital letters */

      public Int16 Ps;           /* Font point size */
      /* 		Font specification
      0,           font isn`t specified
      CSTR_fs_courier courier
      CSTR_fs_serif   serif
      CSTR_fs_sanserif sanserif
      */
      public Int16 Psf;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] VersionName;           /* Font name: examples: Century Gothic, Arial Cyr etc. */
      public Int16 tab_row;
      public Int16 ref_father;
      public Int16 ref_nSon;
      public Int16 ref_twin;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
      public byte[] reserve;
      public Int16 pageSkew2048;
      public Int16 ResolutionY;
      public byte language;        /* Language design: in char lnglanguage.h */
      public byte scale;        /* glyph verify probability level */
      public Int16 l_hei;          /* height of measure area   */
      public Int16 l_wid;          /* width of measure area */
      public Int16 erection;
      public Int16 agregat;
      public Int16 tab_column;
      public Int32 number;         /* Reserved */
      public Int32 version;         /* version of recognition 1..MAX_VERSIONS */
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
      public byte[] colors;
      public Int16 agregat_row;
      public byte tab_number;
      public byte cn_weight;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct CSTR_stick
    {
      public byte x;
      public byte y;
      public byte l;
      public byte w;
      public byte top;
      public byte bot;
      public Int16 incl;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct RGBQUAD
    {
      public byte rgbBlue;
      public byte rgbGreen;
      public byte rgbRed;
      public byte rgbReserved;
    }

    /// <summary>
    /// Selectors for PUMA_SetImportData and PUMA_GetExportData. Numbering starts at 1 and continues
    /// in order, so Word32_Language is 9 and Bool32_Speller is 10. Reordering or inserting members
    /// changes the codes the engine receives.
    /// </summary>
    enum PumaData
    {
      FNPUMA_XOpen = 1,
      FNPUMA_XClose,
      FNPUMA_XPageAnalysis,
      FNPUMA_XFinalRecognition,
      FNPUMA_XSave,
      FNPUMA_EnumLanguages,
      FNPUMA_EnumFormats,
      FNPUMA_EnumCodes,
      Word32_Language,
      Bool32_Speller,
      Bool32_OneColumn,
      Bool32_Fax100,
      Bool32_DotMatrix,
      pchar_UserDictName,
      Bool32_Bold,
      Bool32_Italic,
      Bool32_Size,
      Bool32_Format,
      pchar_SerifName,
      pchar_SansSerifName,
      pchar_CourierName,
      Word32_Pictures,
      Word32_Tables,
      pchar_Version,
      Word32_Format,
      FNPUMA_EnumFormatMode,
      FNPUMA_EnumTable,
      FNPUMA_EnumPicture,
      Word8_Format,
      FNPUMA_XGetRotateDIB,
      FNPUMA_ProgressStart,
      FNPUMA_ProgressFinish,
      FNPUMA_ProgressStep,
      Bool32_AutoRotate,
      Point32_PageSize,
      FNPUMA_RenameImageName,
      FNPUMA_XSetTemplate,
      Handle_CurrentEdPage,
      FNPUMA_Save,
      Bool32_PreserveLineBreaks,
      FNPUMA_XOpenClbk,
      LPPUMAENTRY_CED,
      LPPUMAENTRY_ROUT,
      FNPUMA_SaveToMemory,
      FNPUMA_GetSpecialBuffer,
      FNPUMA_SetSpecialProject,
      FNPUMA_XGetTemplate,
    }

    /// <summary>
    /// Cast to UInt32 and passed as the Word32_Language option. The numbers jump from 0x0E to 0x13.
    /// </summary>
    public enum Language
    {
      English = 0x00,
      German = 0x01,
      French = 0x02,
      Russian = 0x03,
      Swedish = 0x04,
      Spanish = 0x05,
      Italian = 0x06,
      Ruseng = 0x07,
      Ukrainian = 0x08,
      Serbian = 0x09,
      Croatian = 0x0A,
      Polish = 0x0B,
      Danish = 0x0C,
      Portuguese = 0x0D,
      Dutch = 0x0E,
      Czech = 0x13,
      Roman = 0x14,
      Hungar = 0x15,
      Bulgar = 0x16,
      Slovenian = 0x17,
      Latvian = 0x18,
      Lithuanian = 0x19,
      Estonian = 0x1A,
      Turkish = 0x001B,
    }

    /// <summary>
    /// Filled by CPAGE_GetPageData. The size argument is Marshal.SizeOf of this struct, so field
    /// changes must keep it matching the engine's record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct PageInfo
    {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
      public byte[] szImageName;
      public UInt32 Page;
      public UInt32 DPIX;
      public UInt32 DPIY;
      public UInt32 BitPerPixel;
      public Int32 X;                /* Left coordinate */
      public Int32 Y;                /* Top coordinate */
      public UInt32 Width;              /* Width in pixels */
      public UInt32 Height;             /* Height in pixels at 150dpi */
      public Int32 Incline2048; /* Incline in 2048 format */
      public UInt32 Angle;              /* angle of page rotation: 0, 1 - 90, 2 - 180, 3 - 270   */
      public Int32 SkewLocVerLin2048;   /* the local line angle in 1/2048 degree*/
      public UInt16 Images;             /* Reserved */
      public UInt32 status;             /* Page status structure Bit position start from 0
                                                  0 - Bad image
                                          */
    }

    /// <summary>
    /// Runs before the first use of any static member. The resolver is registered before Init so
    /// that methods referring to the FreeImage wrapper can find its assembly.
    /// </summary>
    static Cuneiform()
    {
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
      Init();
    }

    /// <summary>
    /// Takes the simple name before the first comma of the requested assembly, adds ".dll" and
    /// loads it from the install folder. For example, "Foo, Culture=neutral" becomes Foo.dll. It
    /// returns null when there is no comma or the comma comes first, when the file is missing, or
    /// when anything throws, so normal resolution failure follows.
    /// </summary>
    static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      try
      {
        int i = args.Name.IndexOf(',');
        if (i <= 0)
        {
          return null;
        }

        var name = args.Name.Substring(0, i) + ".dll";
        var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
        folder = Path.Combine(folder, "GalviVel\\iOCR.NET");
        folder = Path.Combine(folder, name);

        if (File.Exists(folder))
        {
          return Assembly.LoadFile(folder);
        }
        return null;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Zero until Init loads the library, and reset to zero by Done. IsCuneiformAvailable and Done
    /// treat both zero and -1 as not loaded.
    /// </summary>
    private static IntPtr hModule = IntPtr.Zero;

    private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

    /// <summary>
    /// If loading fails, nothing is bound and PUMA_Init is not called. Every delegate field then
    /// stays null, and IsCuneiformAvailable returns false.
    /// </summary>
    private static void Init()
    {
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
      folder = Path.Combine(folder, "GalviVel\\iOCR.NET\\" + PumaDll);

      hModule = LoadLibrary(folder);
      if (hModule != IntPtr.Zero && hModule != INVALID_HANDLE_VALUE)
      {
        // Looks for members carrying a DescriptionAttribute and maps each one to the static field
        // whose name is the member's name without "Delegate". The exported symbol from the
        // attribute is then wrapped as a delegate of that field's type.
        foreach (MemberInfo member in typeof(Cuneiform).GetMembers(BindingFlags.NonPublic))
        {
          var attributes = member.GetCustomAttributes(typeof(DescriptionAttribute), false);
          if (attributes != null && attributes.Length > 0)
          {
            var name = (attributes[0] as DescriptionAttribute).Description;
            var field = typeof(Cuneiform).GetField(member.Name.Replace("Delegate", ""), BindingFlags.Static | BindingFlags.NonPublic);
            var pFunc = GetProcAddress(hModule, name);
            var func = Marshal.GetDelegateForFunctionPointer(pFunc, field.FieldType);

            field.SetValue(null, func);
          }
        }

        // Called once at load. LoadEngine calls the same function again on request.
        PUMA_Init(0, 0);
      }
    }

    /// <summary>
    /// Releases the module without calling PUMA_Done, so UnloadEngine has to come first. The
    /// delegate fields still point into the module after this.
    /// </summary>
    public static void Done()
    {
      if (hModule != IntPtr.Zero && hModule != INVALID_HANDLE_VALUE)
      {
        FreeLibrary(hModule);
        hModule = IntPtr.Zero;
      }
    }

    public static bool IsCuneiformAvailable()
    {
      return hModule != IntPtr.Zero && hModule != INVALID_HANDLE_VALUE;
    }

    /// <summary>
    /// Adds a byte offset to a pointer using the integer width of the process. On 64-bit, ToInt64
    /// avoids the overflow ToInt32 would throw for high addresses.
    /// </summary>
    static IntPtr Offset(IntPtr src, int offset)
    {
      switch (IntPtr.Size)
      {
        case 4:
          return new IntPtr(src.ToInt32() + offset);
        case 8:
          return new IntPtr(src.ToInt64() + offset);
        default:
          throw new NotSupportedException(
            "Surprise! This is running on a machine where pointers are " +
            IntPtr.Size +
            " bytes and arithmetic doesn't work in C# on them.");
      }
    }

    /// <summary>
    /// Builds a packed bottom-up DIB: the 40-byte header, then two palette entries for 1-bpp images
    /// only, then the pixel rows. The caller owns the returned HGlobal block and must free it.
    /// Other pixel formats unlock the bits and throw NotSupportedException.
    /// </summary>
    private static IntPtr BitmapToDIB(Bitmap bmp)
    {
      // Convert the bitmap to a pixel-level bitmap.
      BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
          ImageLockMode.ReadOnly, bmp.PixelFormat);

      // Determine how many bits per pixel there are.
      int numColours = 2;
      Int16 bitCount = 1;
      // Uses the locked stride, padding included. For example, a 1-bpp image 100 pixels wide with
      // a 16-byte stride and 50 rows gives 800 bytes, and a total of 40 + 8 + 800 = 848.
      int imageSize = data.Stride * data.Height;
      switch (bmp.PixelFormat)
      {
        case PixelFormat.Format1bppIndexed:
          bitCount = 1;
          numColours = 2;
          break;
        case PixelFormat.Format24bppRgb:
          bitCount = 24;
          numColours = 0;
          break;
        case PixelFormat.Format32bppRgb:
        case PixelFormat.Format32bppArgb:
          bitCount = 32;
          numColours = 0;
          break;
        default:
          bmp.UnlockBits(data);
          throw new NotSupportedException();
      }

      int totalSize = Marshal.SizeOf(typeof(BITMAPINFO))

          + (numColours * Marshal.SizeOf(typeof(RGBQUAD)))

          + imageSize;

      IntPtr buffer = Marshal.AllocHGlobal(totalSize);

      // Fill in file header.
      BITMAPINFO info = new BITMAPINFO();
      info.bmiHeader.biSize = (UInt32)Marshal.SizeOf(
          typeof(BITMAPINFO));
      info.bmiHeader.biWidth = bmp.Width;
      info.bmiHeader.biHeight = bmp.Height;
      info.bmiHeader.biPlanes = 1;
      info.bmiHeader.biBitCount = bitCount;
      info.bmiHeader.biCompression = 0; // BI_RGB

      info.bmiHeader.biSizeImage = (UInt32)imageSize;

      // Converts dots per inch to pixels per metre, rounded up: 300 dpi gives 11811.02, so 11812,
      // and 96 dpi gives 3780.
      info.bmiHeader.biXPelsPerMeter =
          (int)Math.Ceiling(100d * bmp.HorizontalResolution / 2.54d);
      info.bmiHeader.biYPelsPerMeter =
          (int)Math.Ceiling(100d * bmp.VerticalResolution / 2.54d);
      info.bmiHeader.biClrUsed = 0;
      info.bmiHeader.biClrImportant = 0;
      Marshal.StructureToPtr(info, buffer, false);

      // Now fill in the palette.
      IntPtr ptr = Offset(buffer,
          Marshal.SizeOf(typeof(BITMAPINFO)));

      if (numColours > 0)
      {
        RGBQUAD[] rgb = new RGBQUAD[] {
                    new RGBQUAD { rgbBlue = 0, rgbGreen = 0, rgbRed = 0, rgbReserved = 0 },
                    new RGBQUAD { rgbBlue = 255, rgbGreen = 255, rgbRed = 255, rgbReserved = 0 }
                };
        // Always writes pure black and white. White goes first when source entry 0 is lighter than
        // entry 1, so each pixel index keeps its light or dark meaning. This needs a source
        // palette with at least two entries.
        if (bmp.Palette.Entries[0].R > bmp.Palette.Entries[1].R)
        {
          rgb = new RGBQUAD[] {
                        new RGBQUAD { rgbBlue = 255, rgbGreen = 255, rgbRed = 255, rgbReserved = 0 },
                        new RGBQUAD { rgbBlue = 0, rgbGreen = 0, rgbRed = 0, rgbReserved = 0 }
                    };
        }

        Marshal.StructureToPtr(rgb[0], ptr, false);
        ptr = Offset(ptr, Marshal.SizeOf(typeof(RGBQUAD)));

        Marshal.StructureToPtr(rgb[1], ptr, false);
        ptr = Offset(ptr, Marshal.SizeOf(typeof(RGBQUAD)));
      }

      // Start from image bottom. Because of this (BMP magic), the stride may be
      // negative.
      IntPtr src = Offset(data.Scan0, (bmp.Height - 1) * data.Stride);
      // Marshal.Copy cannot copy between two unmanaged pointers, so each row passes through this
      // managed buffer.
      byte[] scan = new byte[data.Stride];
      // A positive biHeight marks a bottom-up DIB. The last source row is therefore written first,
      // and the source pointer moves back one stride per row.
      for (int index = 0; index < bmp.Height; ++index)
      {
        Marshal.Copy(src, scan, 0, data.Stride);
        Marshal.Copy(scan, 0, ptr, data.Stride);
        src = Offset(src, -data.Stride);
        ptr = Offset(ptr, data.Stride);
      }

      // Finished.
      bmp.UnlockBits(data);
      return buffer;
    }

    /// <summary>
    /// Builds a packed DIB from a FreeImage page: its info header, then colorsUsed palette entries,
    /// then pitch times height bytes of pixels. The buffer is sized by GetDIBSize, and the caller
    /// frees it.
    /// </summary>
    private static IntPtr BitmapToDIB(FreeImageAPI.FIBITMAP page)
    {
      var dibSize = (int)FreeImageAPI.FreeImage.GetDIBSize(page);
      uint colorsUsed = FreeImageAPI.FreeImage.GetColorsUsed(page);
      IntPtr hdib = Marshal.AllocHGlobal(dibSize);
      IntPtr lppbi = FreeImageAPI.FreeImage.GetInfoHeader(page);
      // Copies exactly 40 header bytes. The palette therefore starts at offset 40, whatever biSize
      // the source header holds.
      var bitmapInfo = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
      var bitmapInfoArray = new byte[bitmapInfo];
      Marshal.Copy(lppbi, bitmapInfoArray, 0, bitmapInfo);
      Marshal.Copy(bitmapInfoArray, 0, hdib, bitmapInfo);

      // Copy the palette
      IntPtr lppal = FreeImageAPI.FreeImage.GetPalette(page);
      // A page with no palette gives 0 and puts the pixels straight after the header. An 8-bit
      // page with 256 colours gives 1024 bytes, so the pixels start at 1064.
      var paletteSize = (int)(colorsUsed * Marshal.SizeOf(typeof(RGBQUAD)));
      if (paletteSize != 0)
      {
        var colors = new byte[paletteSize];
        Marshal.Copy(lppal, colors, 0, paletteSize);
        Marshal.Copy(colors, 0, Offset(hdib, bitmapInfo), paletteSize);
      }
      // Copy the bits
      IntPtr lpBits = FreeImageAPI.FreeImage.GetBits(page);
      var size = (int)(FreeImageAPI.FreeImage.GetPitch(page) * FreeImageAPI.FreeImage.GetHeight(page));
      var bits = new byte[size];
      Marshal.Copy(lpBits, bits, 0, size);
      Marshal.Copy(bits, 0, Offset(hdib, bitmapInfo + paletteSize), size);

      return hdib;
    }

    /// <summary>
    /// Builds the object model for the current page. It reads the page record, then takes each
    /// output line, finds the block whose internal number matches the line's fragment, and appends
    /// the line's words to that block's paragraph. A character's box is shifted to be relative to
    /// the page's origin.
    /// </summary>
    private static CunPage GetResult(int hCPAGE)
    {
      PageInfo pageInfo = new PageInfo();
      // The internal type for the page record is looked up by name on each call.
      CPAGE_GetPageData(hCPAGE, CPAGE_GetInternalType("__PageInfo__"), ref pageInfo, (UInt32)Marshal.SizeOf(typeof(PageInfo)));

      CunPage page = new CunPage(new Size((int)pageInfo.DPIX, (int)pageInfo.DPIY),
          new Point(pageInfo.X, pageInfo.Y),
          new Size((int)pageInfo.Width, (int)pageInfo.Height),
          (int)pageInfo.Angle, pageInfo.Incline2048);

      // Subtracted from every cell position. With X = 120, a cell at column 500 ends up at 380.
      Int32 dX = -pageInfo.X;
      Int32 dY = -pageInfo.Y;

      // Keyed by fragment number, so lines from one block share a paragraph.
      Dictionary<int, CunParagraph> paragraphs = new Dictionary<int, CunParagraph>();

      Int32 lineCount = CSTR_GetMaxNumber();
      CunParagraph paragraph = null;
      // Line numbers run from 1 to CSTR_GetMaxNumber inclusive. A maximum of 0 gives no lines.
      for (Int32 nLine = 1; nLine <= lineCount; nLine++)
      {
        Int32 hCSTR_LINEOUT = CSTR_GetLineHandle(nLine, CSTR_LINVERS_MAINOUT);
        CSTR_attr line_attr = new CSTR_attr();
        CSTR_GetLineAttr(hCSTR_LINEOUT, ref line_attr);

        Int32 hCSTR_RASTEROUT1 = CSTR_GetFirstRaster(hCSTR_LINEOUT);
        Int32 hCSTR_RASTEROUT = CSTR_GetLastRaster(hCSTR_LINEOUT);
        // A line without a first or last cell handle is skipped.
        if (hCSTR_RASTEROUT1 == 0 || hCSTR_RASTEROUT == 0)
        {
          continue;
        }
        CunLine cunLine = null;
        CunWord cunWord = null;
        // The block search ends at the first block whose internal number matches (see the break
        // below). A line whose fragment matches no block adds nothing.
        Int32 hBlock = CPAGE_GetBlockFirst(hCPAGE, 0);
        while (hBlock != 0)
        {
          if (CPAGE_GetBlockInterNum(hCPAGE, hBlock) == line_attr.fragment)
          {
            if (!paragraphs.TryGetValue(line_attr.fragment, out paragraph))
            {
              paragraph = new CunParagraph();
              paragraphs.Add(line_attr.fragment, paragraph);
            }

            if (cunWord != null && cunWord.Count > 0)
            {
              cunLine.Add(cunWord);
            }
            if (cunLine != null && cunLine.Count > 0)
            {
              paragraph.Add(cunLine);
            }
            cunLine = new CunLine();
            cunWord = new CunWord();

            // Starts after the first cell and stops before the last one, so neither handle itself
            // is read as a character.
            Int32 hCSTR_RASTEROUT_Cur = CSTR_GetNextRaster(hCSTR_RASTEROUT1, CSTR_f_all);
            while (hCSTR_RASTEROUT_Cur != 0 && hCSTR_RASTEROUT_Cur != hCSTR_RASTEROUT)
            {
              CSTR_rast_attr raster_attr = new CSTR_rast_attr();
              CSTR_GetAttr(hCSTR_RASTEROUT_Cur, ref raster_attr);
              // 59 is the combined mask. Cells with none of these bits, such as pure dust, are
              // passed over.
              if ((raster_attr.flg & (CSTR_f_let | CSTR_f_solid | CSTR_f_punct | CSTR_f_space | CSTR_f_bad)) != 0)
              {
                // Stays 0 when the collection call fails, so such a cell points at font entry 0.
                Int32 fontIndex = 0;
                var uni = new UniVersions();
                // Must have 16 elements to match SizeConst, or the struct cannot be marshalled.
                uni.Alt = new UniAlt[16];
                string fontName = SystemFonts.DefaultFont.Name;
                if (CSTR_GetCollectionUni(hCSTR_RASTEROUT_Cur, ref uni))
                {
                  // With no font specification, the serif bit picks a serif face, then the sans
                  // bit a sans face, and otherwise a fixed-width face. A set narrow bit overrides
                  // all three. Other specification values keep the system default name.
                  switch (raster_attr.font_spec)
                  {
                    case CSTR_fs_none:
                      if ((raster_attr.font & CSTR_fp_ser) != 0)
                      {
                        fontName = "Times New Roman";
                      }
                      else if ((raster_attr.font & CSTR_fp_gelv) != 0)
                      {
                        fontName = "Arial";
                      }
                      else
                      {
                        fontName = "Courier New";
                      }
                      if ((raster_attr.font & CSTR_fp_narrow) != 0)
                      {
                        fontName = "Arial Narrow";
                      }
                      break;
                    case CSTR_fs_courier:
                      fontName = "Courier New";
                      break;
                  }
                  // keg is multiplied by 20, so 12 becomes 240. The returned index is what words
                  // store.
                  fontIndex = page.Fonts.Add(new CunFont(fontName,
                      raster_attr.keg * 10 * 2,
                      (raster_attr.font & CSTR_fp_bold) == CSTR_fp_bold,
                      (raster_attr.font & CSTR_fp_it) == CSTR_fp_it,
                      (raster_attr.font & CSTR_fp_str) == CSTR_fp_str,
                      (raster_attr.font & CSTR_fp_undrln) == CSTR_fp_undrln));
                }
                // A word takes the font of its first character only.
                if (cunWord.Count == 0)
                {
                  cunWord.FontIndex = fontIndex;
                }
                if (uni.lnAltCnt != 0)
                {
                  // A space or zero code ends the current word without adding a character. The
                  // word goes into the line only if it has characters.
                  if (uni.Alt[0].Code[0] == (byte)' ' || uni.Alt[0].Code[0] == (byte)'\0')
                  {
                    if (cunWord != null && cunWord.Count > 0)
                    {
                      cunLine.Add(cunWord);
                    }
                    cunWord = new CunWord();
                  }
                  else
                  {
                    // Codes 30 and 31 are shown as '~' with probability 0, so they report 0%
                    // confidence.
                    if (uni.Alt[0].Code[0] == 31 || uni.Alt[0].Code[0] == 30)
                    {
                      uni.Alt[0].Code[0] = (byte)'~';
                      uni.Alt[0].Prob = 0;
                    }
                    var code = uni.Alt[0].Code[0];

                    string symbol;
                    // Decodes the single byte through the code page that matches the alternative's
                    // charset.
                    switch ((FontCharSet)uni.Alt[0].Charset)
                    {
                      case FontCharSet.RUSSIAN_CHARSET:
                        symbol = RussianEncoding.GetString(new byte[] { code });
                        break;
                      case FontCharSet.EASTEUROPE_CHARSET:
                        symbol = EastEuropeEncoding.GetString(new byte[] { code });
                        break;
                      case FontCharSet.TURKISH_CHARSET:
                        symbol = TurkishEncoding.GetString(new byte[] { code });
                        break;
                      case FontCharSet.BALTIC_CHARSET:
                        symbol = BalticEncoding.GetString(new byte[] { code });
                        break;
                      case FontCharSet.ANSI_CHARSET:
                      default:
                        symbol = DefaultEncoding.GetString(new byte[] { code }); break;
                    }

                    // Places the box at the recognized fragment's corner but with the cell's own
                    // width and height. Prob scales from 0–255 to 0–100 and is truncated: 128
                    // gives 50.
                    cunWord.Add(new CunChar(new Rectangle(raster_attr.r_col + dX, raster_attr.r_row + dY, raster_attr.w, raster_attr.h),
                        symbol, (Int32)(100d * uni.Alt[0].Prob / 255d)));
                  }
                }
                else
                {
                  // A cell with no alternatives becomes '~' at the cell's own corner. Its
                  // confidence is computed the same way from whatever Prob holds.
                  cunWord.Add(new CunChar(new Rectangle(raster_attr.col + dX, raster_attr.row + dY, raster_attr.w, raster_attr.h),
                  "~", (Int32)(100d * uni.Alt[0].Prob / 255d)));
                }
              }
              // Moves on before the loop test, so the walk ends at a zero handle or the line's
              // last cell.
              hCSTR_RASTEROUT_Cur = CSTR_GetNextRaster(hCSTR_RASTEROUT_Cur, CSTR_f_all);
            }

            // Only checks for null, so a trailing word is added even when it holds no characters.
            if (cunWord != null)
            {
              cunLine.Add(cunWord);
            }
            if (cunLine != null && cunLine.Count > 0)
            {
              paragraph.Add(cunLine);
            }

            // Stops the block search so that a line goes into only one paragraph.
            break;
          }
          hBlock = CPAGE_GetBlockNext(hCPAGE, hBlock, 0);
        }
      }

      // A paragraph can be created for a line that yielded nothing, so empty ones are left out
      // here.
      foreach (var item in paragraphs.Values)
      {
        if (item.Count > 0)
        {
          page.Add(item);
        }
      }

      // Keeps the font list non-empty, so a page with no recognized fonts still has an entry 0.
      if (page.Fonts.Count == 0)
      {
        page.Fonts.Add(new CunFont(SystemFonts.DefaultFont.Name, SystemFonts.DefaultFont.Height, false, false, false, false));
      }
      return page;
    }

    /// <summary>
    /// True when PUMA_Init returns a positive value. The type initializer has already called it
    /// once.
    /// </summary>
    public static bool LoadEngine()
    {
      return PUMA_Init(0, 0) > 0;
    }

    /// <summary>
    /// Returns -1 when setting options, opening, recognition or closing throws; a failed
    /// recognition leaves cunPage null.
    /// </summary>
    public static Int32 ReadDIB(Bitmap bitmap, Language language, bool useSpeller, out CunPage cunPage)
    {
      cunPage = null;
      Int32 result = 0;
      // The conversion is outside the try block. An unsupported pixel format therefore throws to
      // the caller instead of returning -1, and nothing has been allocated at that point.
      IntPtr pPicture = BitmapToDIB(bitmap);
      try
      {
        UInt32 value = (UInt32)language;

        // All options are set before XOpen, so they apply to this page. value is reused for every
        // option, and each group of calls takes the value assigned just above it.
        PUMA_SetImportData(PumaData.Word32_Language, ref value);
        value = (UInt32)(useSpeller ? 1 : 0);
        PUMA_SetImportData(PumaData.Bool32_Speller, ref value);
        value = 0;
        PUMA_SetImportData(PumaData.Bool32_OneColumn, ref value);
        PUMA_SetImportData(PumaData.Bool32_Fax100, ref value);
        PUMA_SetImportData(PumaData.Bool32_DotMatrix, ref value);
        PUMA_SetImportData(PumaData.Word32_Format, ref value);
        value = 1;
        PUMA_SetImportData(PumaData.Word32_Pictures, ref value);
        PUMA_SetImportData(PumaData.Word32_Tables, ref value);
        PUMA_SetImportData(PumaData.Bool32_Bold, ref value);
        PUMA_SetImportData(PumaData.Bool32_Italic, ref value);
        PUMA_SetImportData(PumaData.Bool32_Size, ref value);
        PUMA_SetImportData(PumaData.Bool32_AutoRotate, ref value);

        // The return codes from the engine are ignored here. Only exceptions change the result.
        PUMA_XOpen(pPicture, null);
        // The inner handler makes sure PUMA_XClose still runs after a failed recognition or a
        // failed result walk.
        try
        {
          PUMA_XFinalRecognition();

          int hCPAGE = PUMA_GetCurPage();

          cunPage = GetResult(hCPAGE);
        }
        catch (Exception)
        {
          result = -1;
        }

        // GetResult has to run before this close, while the page handle is still current.
        PUMA_XClose();
      }
      catch (Exception)
      {
        return -1;
      }
      finally
      {
        // Frees the DIB on every exit path, after the engine has closed the page.
        Marshal.FreeHGlobal(pPicture);
      }

      return result;
    }

    /// <summary>
    /// Same sequence as the Bitmap overload, using the FreeImage page converter. Conversion errors
    /// propagate, and the same -1 and null rules apply.
    /// </summary>
    public static Int32 ReadDIB(FreeImageAPI.FIBITMAP bitmap, Language language, bool useSpeller, out CunPage cunPage)
    {
      cunPage = null;
      Int32 result = 0;
      IntPtr pPicture = BitmapToDIB(bitmap);
      try
      {
        UInt32 value = (UInt32)language;

        // The options are set in the same order and with the same values as in the Bitmap
        // overload, all before PUMA_XOpen.
        PUMA_SetImportData(PumaData.Word32_Language, ref value);
        value = (UInt32)(useSpeller ? 1 : 0);
        PUMA_SetImportData(PumaData.Bool32_Speller, ref value);
        value = 0;
        PUMA_SetImportData(PumaData.Bool32_OneColumn, ref value);
        PUMA_SetImportData(PumaData.Bool32_Fax100, ref value);
        PUMA_SetImportData(PumaData.Bool32_DotMatrix, ref value);
        PUMA_SetImportData(PumaData.Word32_Format, ref value);
        value = 1;
        PUMA_SetImportData(PumaData.Word32_Pictures, ref value);
        PUMA_SetImportData(PumaData.Word32_Tables, ref value);
        PUMA_SetImportData(PumaData.Bool32_Bold, ref value);
        PUMA_SetImportData(PumaData.Bool32_Italic, ref value);
        PUMA_SetImportData(PumaData.Bool32_Size, ref value);
        PUMA_SetImportData(PumaData.Bool32_AutoRotate, ref value);

        PUMA_XOpen(pPicture, null);
        try
        {
          PUMA_XFinalRecognition();

          int hCPAGE = PUMA_GetCurPage();

          cunPage = GetResult(hCPAGE);
        }
        catch (Exception)
        {
          result = -1;
        }

        // Runs after a failed recognition too, because the inner handler absorbs that failure.
        PUMA_XClose();
      }
      catch (Exception)
      {
        return -1;
      }
      finally
      {
        Marshal.FreeHGlobal(pPicture);
      }

      return result;
    }

    /// <summary>
    /// True when PUMA_Done returns a positive value. Call it before Done, which releases the
    /// library.
    /// </summary>
    public static bool UnloadEngine()
    {
      return PUMA_Done() > 0;
    }

    /// <summary>
    /// Passes the value straight to the engine. The string is marshalled with the delegate's
    /// default ANSI character set.
    /// </summary>
    public static string TempDir
    {
      get
      {
        return PUMA_GetTempDir();
      }
      set
      {
        PUMA_SetTempDir(value);
      }
    }
  }
}
