/* Stand-in for the Cuneiform OCR engine (puma.dll), which cannot be had here. It exports the 23
 * PUMA, CPAGE and CSTR calls that Cuneiform.cs binds, with the argument types and structure
 * layouts that Cuneiform.cs declares, and hands recognition on to Debian's libtesseract. Handles
 * are small numbers: the page is 1, blocks, lines and rasters are 1-based indexes. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <tesseract/capi.h>

#pragma pack(push, 1)
typedef struct {
    uint8_t szImageName[260];
    uint32_t Page, DPIX, DPIY, BitPerPixel;
    int32_t X, Y;
    uint32_t Width, Height;
    int32_t Incline2048;
    uint32_t Angle;
    int32_t SkewLocVerLin2048;
    uint16_t Images;
    uint32_t status;
} PageInfo;

typedef struct {
    uint8_t x, y, l, w, top, bot;
    int16_t incl;
} CSTR_stick;

typedef struct {
    int16_t row, col, h, w;
    uint8_t bdiff, difflg, basflg, accent_leader;
    int16_t r_row, r_col;
    uint8_t bas1, bas2, bas3, bas4;
    uint8_t cg_flag, cpos, reasno, keg;
    uint8_t font, dens, recsource, bas_acc;
    int16_t left, right;
    uint8_t shape, rus_eng_word, broken_II, language, pos_inc, cg_flag_fine, n_baton, flg_spell;
    int16_t stick_inc, save_stick_inc;
    CSTR_stick save_baton[3];
    uint32_t RecogHistory, RecogPass;
    int16_t clink;
    uint32_t clu_attr;
    int32_t ColorLtr, ColorBack;
    uint32_t flg;
    uint8_t kegl_font, dlang_dup, kegf, font_spec;
    int16_t nClust;
    uint32_t flg_new;
    uint8_t version, font_new, bottom_accent;
    uint8_t reserve[25];
} CSTR_rast_attr;

typedef struct {
    uint8_t Code[4];
    uint8_t Liga, Method, Prob, Charset;
    uint32_t Info;
} UniAlt;

typedef struct {
    int32_t lnAltCnt, lnAltMax;
    UniAlt Alt[16];
} UniVersions;
#pragma pack(pop)

/* Natural alignment, as Pack = 8 gives for these fields. */
typedef struct {
    int32_t incline, fragment;
    int16_t col, row, r_col, r_row, r_hei, r_wid, l_col, l_row;
    int32_t wid, hei;
    uint32_t Flags;
    int16_t bs1, bs2, bs3, bs4, Nb1, Nb2, Nb3, Nb4, Nbt, bsm, Ps, Psf;
    uint8_t VersionName[16];
    int16_t tab_row, ref_father, ref_nSon, ref_twin;
    uint8_t reserve[12];
    int16_t pageSkew2048, ResolutionY;
    uint8_t language, scale;
    int16_t l_hei, l_wid, erection, agregat, tab_column;
    int32_t number, version;
    uint8_t colors[4];
    int16_t agregat_row;
    uint8_t tab_number, cn_weight;
} CSTR_attr;

#define CSTR_f_let 1
#define CSTR_f_punct 8
#define CSTR_f_space 16
#define CSTR_f_fict 128
#define CSTR_fp_gelv 0x02
#define Word32_Language 9
#define PAGE_INFO_TYPE 1

typedef struct { int16_t row, col, h, w; uint8_t code, prob, keg; uint32_t flg; } Raster;
typedef struct { int first, last, fragment, left, top, right, bottom; } Line;

static TessBaseAPI *api;
static char apiLanguage[16];
static uint32_t language;
static char tempDir[4096] = "/tmp/";
static unsigned char *grey;
static int width, height, dpi;
static Raster *rasters;
static int rasterCount, rasterMax;
static Line *lines;
static int lineCount, lineMax;
static int blockCount;

/* Cuneiform.Language codes to tesseract's traineddata and to the code page of the charset that
 * GetResult decodes (ANSI 0, East Europe 0xEE, Russian 0xCC, Turkish 0xA2, Baltic 0xBA). */
static const struct { uint32_t code; const char *tess; const char *codePage; uint8_t charset; } languages[] = {
    {0x00, "eng", "CP1252", 0x00}, {0x01, "deu", "CP1252", 0x00}, {0x02, "fra", "CP1252", 0x00},
    {0x03, "rus", "CP1251", 0xCC}, {0x04, "swe", "CP1252", 0x00}, {0x05, "spa", "CP1252", 0x00},
    {0x06, "ita", "CP1252", 0x00}, {0x07, "rus+eng", "CP1251", 0xCC}, {0x08, "ukr", "CP1251", 0xCC},
    {0x09, "srp", "CP1251", 0xCC}, {0x0A, "hrv", "CP1250", 0xEE}, {0x0B, "pol", "CP1250", 0xEE},
    {0x0C, "dan", "CP1252", 0x00}, {0x0D, "por", "CP1252", 0x00}, {0x0E, "nld", "CP1252", 0x00},
    {0x13, "ces", "CP1250", 0xEE}, {0x14, "ron", "CP1250", 0xEE}, {0x15, "hun", "CP1250", 0xEE},
    {0x16, "bul", "CP1251", 0xCC}, {0x17, "slv", "CP1250", 0xEE}, {0x18, "lav", "CP1257", 0xBA},
    {0x19, "lit", "CP1257", 0xBA}, {0x1A, "est", "CP1257", 0xBA}, {0x1B, "tur", "CP1254", 0xA2},
};

static int LanguageIndex(void)
{
    size_t i;
    for (i = 0; i < sizeof(languages) / sizeof(languages[0]); i++)
        if (languages[i].code == language)
            return (int)i;
    return 0;
}

int PUMA_Init(uint16_t wHeightCode, uint32_t hStorage)
{
    (void)wHeightCode;
    (void)hStorage;
    return 1;
}

int PUMA_Done(void)
{
    if (api != NULL) {
        TessBaseAPIEnd(api);
        TessBaseAPIDelete(api);
        api = NULL;
    }
    return 1;
}

int PUMA_GetExportData(int type, void **data)
{
    (void)type;
    *data = NULL;
    return 0;
}

int PUMA_SetImportData(int type, uint32_t *data)
{
    if (type == Word32_Language)
        language = *data;
    return 1;
}

/* Reads the packed DIB: header, palette, rows bottom-up (top-down for a negative height), at 1,
 * 8, 24 or 32 bpp, into a grey image for tesseract. */
int PUMA_XOpen(void *dib, const char *fileName)
{
    const uint8_t *header = dib, *palette, *bits, *row;
    uint32_t headerSize, colours;
    int32_t h;
    int bpp, stride, x, y, v;
    (void)fileName;

    memcpy(&headerSize, header, 4);
    memcpy(&width, header + 4, 4);
    memcpy(&h, header + 8, 4);
    bpp = header[14] | header[15] << 8;
    memcpy(&dpi, header + 24, 4);
    dpi = (int)(dpi * 0.0254 + 0.5);
    memcpy(&colours, header + 32, 4);
    if (colours == 0 && bpp <= 8)
        colours = 1u << bpp;
    if (bpp != 1 && bpp != 8 && bpp != 24 && bpp != 32)
        return 0;
    height = h < 0 ? -h : h;
    palette = header + headerSize;
    bits = palette + colours * 4;
    stride = ((width * bpp + 31) / 32) * 4;
    free(grey);
    grey = malloc((size_t)width * height);
    for (y = 0; y < height; y++) {
        row = bits + (size_t)stride * (h < 0 ? y : height - 1 - y);
        for (x = 0; x < width; x++) {
            const uint8_t *p;
            if (bpp == 1)
                p = palette + 4 * ((row[x / 8] >> (7 - x % 8)) & 1);
            else if (bpp == 8)
                p = palette + 4 * row[x];
            else
                p = row + x * (bpp / 8);
            v = (p[2] * 299 + p[1] * 587 + p[0] * 114) / 1000;
            grey[(size_t)y * width + x] = (unsigned char)v;
        }
    }
    return 1;
}

int PUMA_XClose(void)
{
    free(grey);
    grey = NULL;
    return 1;
}

static void AddRaster(int left, int top, int w, int h, uint8_t code, uint8_t prob, uint32_t flg)
{
    Raster *r;
    int keg = dpi > 0 ? h * 72 / dpi : h;
    if (rasterCount == rasterMax) {
        rasterMax = rasterMax ? rasterMax * 2 : 256;
        rasters = realloc(rasters, rasterMax * sizeof(Raster));
    }
    r = &rasters[rasterCount++];
    r->col = (int16_t)left;
    r->row = (int16_t)top;
    r->w = (int16_t)w;
    r->h = (int16_t)h;
    r->code = code;
    r->prob = prob;
    r->flg = flg;
    r->keg = (uint8_t)(keg < 1 ? 1 : keg > 255 ? 255 : keg);
}

static void EndLine(void)
{
    if (lineCount > 0 && lines[lineCount - 1].last == 0) {
        AddRaster(lines[lineCount - 1].right, lines[lineCount - 1].top, 0, 0, 0, 0, CSTR_f_fict);
        lines[lineCount - 1].last = rasterCount;
    }
}

static void StartLine(int left, int top, int right, int bottom)
{
    EndLine();
    if (lineCount == lineMax) {
        lineMax = lineMax ? lineMax * 2 : 64;
        lines = realloc(lines, lineMax * sizeof(Line));
    }
    AddRaster(left, top, 0, 0, 0, 0, CSTR_f_fict);
    lines[lineCount] = (Line){rasterCount, 0, blockCount, left, top, right, bottom};
    lineCount++;
}

/* Recognises the open image and keeps the result as blocks, lines and rasters: a first and a last
 * raster around each line's characters, and a space raster between its words. */
int PUMA_XFinalRecognition(void)
{
    TessResultIterator *it;
    const TessPageIterator *pi;
    iconv_t cd;
    int index = LanguageIndex();

    rasterCount = lineCount = blockCount = 0;
    if (grey == NULL)
        return 0;
    if (api == NULL || strcmp(apiLanguage, languages[index].tess) != 0) {
        if (api == NULL)
            api = TessBaseAPICreate();
        strcpy(apiLanguage, languages[index].tess);
        if (TessBaseAPIInit3(api, NULL, apiLanguage) != 0 && TessBaseAPIInit3(api, NULL, "eng") != 0)
            return 0;
    }
    TessBaseAPISetImage(api, grey, width, height, 1, width);
    if (dpi >= 10)
        TessBaseAPISetSourceResolution(api, dpi);
    if (TessBaseAPIRecognize(api, NULL) != 0)
        return 0;
    it = TessBaseAPIGetIterator(api);
    if (it == NULL)
        return 1;
    pi = TessResultIteratorGetPageIteratorConst(it);
    cd = iconv_open(languages[index].codePage, "UTF-8");
    do {
        int left, top, right, bottom, n, i;
        char *text, out[16], *in, *o;
        size_t inLeft, outLeft;
        uint8_t prob;

        if (!TessPageIteratorBoundingBox(pi, RIL_SYMBOL, &left, &top, &right, &bottom))
            continue;
        text = TessResultIteratorGetUTF8Text(it, RIL_SYMBOL);
        if (text == NULL)
            continue;
        if (TessPageIteratorIsAtBeginningOf(pi, RIL_BLOCK))
            blockCount++;
        if (TessPageIteratorIsAtBeginningOf(pi, RIL_TEXTLINE)) {
            int l, t, r, b;
            TessPageIteratorBoundingBox(pi, RIL_TEXTLINE, &l, &t, &r, &b);
            StartLine(l, t, r, b);
        } else if (TessPageIteratorIsAtBeginningOf(pi, RIL_WORD)) {
            AddRaster(left, top, 0, bottom - top, ' ', 255, CSTR_f_space);
        }
        prob = (uint8_t)(TessResultIteratorConfidence(it, RIL_SYMBOL) * 255 / 100);
        /* Each byte of the symbol in the code page becomes a raster; a character the code page
         * lacks becomes code 31, which GetResult shows as '~'. */
        in = text;
        inLeft = strlen(text);
        o = out;
        outLeft = sizeof(out);
        iconv(cd, NULL, NULL, NULL, NULL);
        if (iconv(cd, &in, &inLeft, &o, &outLeft) == (size_t)-1 || o == out) {
            out[0] = 31;
            o = out + 1;
        }
        n = (int)(o - out);
        for (i = 0; i < n; i++) {
            uint8_t code = (uint8_t)out[i];
            int x0 = left + (right - left) * i / n, x1 = left + (right - left) * (i + 1) / n;
            uint32_t flg = code < 128 && strchr(".,;:!?-()[]{}'\"/", code) != NULL && code != 0 ? CSTR_f_punct : CSTR_f_let;
            AddRaster(x0, top, x1 - x0, bottom - top, code, prob, flg);
        }
        TessDeleteText(text);
    } while (TessResultIteratorNext(it, RIL_SYMBOL));
    EndLine();
    iconv_close(cd);
    TessResultIteratorDelete(it);
    return 1;
}

int PUMA_GetCurPage(void)
{
    return 1;
}

char *PUMA_GetTempDir(void)
{
    return strdup(tempDir);
}

void PUMA_SetTempDir(const char *path)
{
    if (path != NULL && strlen(path) < sizeof(tempDir))
        strcpy(tempDir, path);
}

int CPAGE_GetBlockFirst(int page, int type)
{
    (void)type;
    return page == 1 && blockCount > 0 ? 1 : 0;
}

int CPAGE_GetBlockNext(int page, int block, int type)
{
    (void)type;
    return page == 1 && block >= 1 && block < blockCount ? block + 1 : 0;
}

int32_t CPAGE_GetBlockInterNum(int page, int block)
{
    (void)page;
    return block;
}

uint32_t CPAGE_GetInternalType(const char *name)
{
    return name != NULL && strcmp(name, "__PageInfo__") == 0 ? PAGE_INFO_TYPE : 0;
}

uint32_t CPAGE_GetPageData(int page, uint32_t type, PageInfo *info, uint32_t size)
{
    if (page != 1 || type != PAGE_INFO_TYPE || size != sizeof(PageInfo))
        return 0;
    memset(info, 0, sizeof(PageInfo));
    info->Page = 1;
    info->DPIX = info->DPIY = (uint32_t)dpi;
    info->BitPerPixel = 8;
    info->Width = (uint32_t)width;
    info->Height = (uint32_t)height;
    return size;
}

int CSTR_GetCollectionUni(int raster, UniVersions *vers)
{
    Raster *r;
    if (raster < 1 || raster > rasterCount || (rasters[raster - 1].flg & CSTR_f_fict))
        return 0;
    r = &rasters[raster - 1];
    memset(vers, 0, sizeof(UniVersions));
    vers->lnAltCnt = 1;
    vers->lnAltMax = 16;
    vers->Alt[0].Code[0] = r->code;
    vers->Alt[0].Prob = r->prob;
    vers->Alt[0].Charset = languages[LanguageIndex()].charset;
    return 1;
}

void CSTR_GetAttr(int raster, CSTR_rast_attr *attr)
{
    Raster *r;
    memset(attr, 0, sizeof(CSTR_rast_attr));
    if (raster < 1 || raster > rasterCount)
        return;
    r = &rasters[raster - 1];
    attr->row = attr->r_row = r->row;
    attr->col = attr->r_col = r->col;
    attr->h = r->h;
    attr->w = r->w;
    attr->keg = r->keg;
    attr->font = CSTR_fp_gelv;
    attr->flg = r->flg;
}

int32_t CSTR_GetNextRaster(int raster, int flags)
{
    (void)flags;
    return raster >= 1 && raster < rasterCount ? raster + 1 : 0;
}

void CSTR_GetLineAttr(int line, CSTR_attr *attr)
{
    Line *l;
    memset(attr, 0, sizeof(CSTR_attr));
    if (line < 1 || line > lineCount)
        return;
    l = &lines[line - 1];
    attr->fragment = l->fragment;
    attr->col = attr->r_col = (int16_t)l->left;
    attr->row = attr->r_row = (int16_t)l->top;
    attr->wid = l->right - l->left;
    attr->hei = l->bottom - l->top;
    attr->r_wid = (int16_t)attr->wid;
    attr->r_hei = (int16_t)attr->hei;
    attr->number = line;
    attr->version = 1;
}

int32_t CSTR_GetLastRaster(int line)
{
    return line >= 1 && line <= lineCount ? lines[line - 1].last : 0;
}

int32_t CSTR_GetFirstRaster(int line)
{
    return line >= 1 && line <= lineCount ? lines[line - 1].first : 0;
}

int32_t CSTR_GetLineHandle(int num, int version)
{
    (void)version;
    return num >= 1 && num <= lineCount ? num : 0;
}

int32_t CSTR_GetMaxNumber(void)
{
    return lineCount;
}
