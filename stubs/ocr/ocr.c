/* Stand-in for the vendor's Tesseract OCR plug-in TorreZo.NET.ocr.tesseractocrplug.dll, over Debian's Tesseract
 * (libtesseract, C API). The functions are those App.Rendering.TesseractPlugin declares: the engine is started
 * for a language and a data folder, recognises an area of a picture (32-bit BGRA pixels) with an optional
 * character whitelist, and hands back one TESSERACTOCRPLUG_CHAR record per recognised character in an HGLOBAL
 * (a block from malloc, as the win32 stand-in's GlobalAlloc makes them). */
#include <stdlib.h>
#include <string.h>
#include <omp.h>
#include <tesseract/capi.h>

typedef struct {
    int char_code;                        /* the character's code point */
    int blanks;                           /* blanks before it on its line */
    int Line;                             /* line number, from 1 */
    int LeftPos, RightPos, Top, Bottom;   /* its box in the picture's pixels */
    int confidence;                       /* 0 (none) to 255 (certain) */
} TESSERACTOCRPLUG_CHAR;

static TessBaseAPI *api;
static char cur_path[1024], cur_lang[64];

static int decode_utf8(const unsigned char *s)
{
    if (s[0] < 0x80) return s[0];
    if ((s[0] & 0xE0) == 0xC0) return (s[0] & 0x1F) << 6 | (s[1] & 0x3F);
    if ((s[0] & 0xF0) == 0xE0) return (s[0] & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F);
    return (s[0] & 0x07) << 18 | (s[1] & 0x3F) << 12 | (s[2] & 0x3F) << 6 | (s[3] & 0x3F);
}

/* Starts the engine for a language ("eng", ...) with its data folder (empty: Tesseract's own). 1 = ready. */
int TESSERACTOCRPLUG_Init(const char *datapath, const char *language)
{
    if (!datapath) datapath = "";
    omp_set_max_active_levels(0);        /* recognise in the caller's thread: no team of threads spinning beside it */
    if (api && !strcmp(datapath, cur_path) && !strcmp(language, cur_lang)) return 1;
    if (!api) api = TessBaseAPICreate();
    else TessBaseAPIEnd(api);
    cur_lang[0] = 0;
    if (TessBaseAPIInit3(api, *datapath ? datapath : NULL, language) != 0) return 0;
    strncpy(cur_path, datapath, sizeof cur_path - 1);
    strncpy(cur_lang, language, sizeof cur_lang - 1);
    return 1;
}

/* Forgets the last picture and what the adaptive classifier learned from it. */
void TESSERACTOCRPLUG_Clear(void)
{
    if (api && cur_lang[0]) { TessBaseAPIClear(api); TessBaseAPIClearAdaptiveClassifier(api); }
}

/* Stops the engine; the next Init starts it again. */
void TESSERACTOCRPLUG_End(void)
{
    if (api) TessBaseAPIDelete(api);
    api = NULL;
    cur_lang[0] = 0;
}

void TESSERACTOCRPLUG_FreeResults(void *results) { free(results); }

/* Recognises the area (left, top, width, height) of the picture, `passes` times (a later pass uses what the
 * adaptive classifier learned in the earlier ones). On success *results is the records' HGLOBAL (0 when no
 * character was found) and *count their number. Returns 1 on success, 0 when the engine is not started. */
int TESSERACTOCRPLUG_Recognize(const unsigned char *bgra, int width, int height, int stride, int dpi,
                               int left, int top, int area_width, int area_height, const char *whitelist,
                               int passes, void **results, int *count)
{
    *results = NULL;
    *count = 0;
    if (!api || !cur_lang[0] || width <= 0 || height <= 0) return 0;
    unsigned char *grey = malloc((size_t)width * height);
    if (!grey) return 0;
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            const unsigned char *p = bgra + (size_t)y * stride + 4 * x;
            grey[(size_t)y * width + x] = (unsigned char)((p[2] * 299 + p[1] * 587 + p[0] * 114) / 1000);
        }
    TessBaseAPISetVariable(api, "tessedit_char_whitelist", whitelist ? whitelist : "");
    TessBaseAPISetImage(api, grey, width, height, 1, width);
    TessBaseAPISetSourceResolution(api, dpi > 0 ? dpi : 96);
    TessBaseAPISetRectangle(api, left, top, area_width, area_height);
    int ok = 1;
    for (int i = 0; i < (passes > 1 ? passes : 1) && ok; i++) ok = TessBaseAPIRecognize(api, NULL) == 0;
    TessResultIterator *ri = ok ? TessBaseAPIGetIterator(api) : NULL;
    int n = 0, cap = 0, line = 0;
    TESSERACTOCRPLUG_CHAR *out = NULL;
    if (ri) {
        TessPageIterator *pi = TessResultIteratorGetPageIterator(ri);
        do {
            char *text = TessResultIteratorGetUTF8Text(ri, RIL_SYMBOL);
            if (!text) continue;
            if (n == cap) {
                TESSERACTOCRPLUG_CHAR *grown = realloc(out, (cap = cap ? 2 * cap : 256) * sizeof *out);
                if (!grown) { TessDeleteText(text); ok = 0; break; }
                out = grown;
            }
            TESSERACTOCRPLUG_CHAR *c = &out[n++];
            int new_line = n == 1 || TessPageIteratorIsAtBeginningOf(pi, RIL_TEXTLINE);
            line += new_line;
            c->Line = line;
            c->blanks = !new_line && TessPageIteratorIsAtBeginningOf(pi, RIL_WORD);
            c->char_code = decode_utf8((const unsigned char *)text);
            TessPageIteratorBoundingBox(pi, RIL_SYMBOL, &c->LeftPos, &c->Top, &c->RightPos, &c->Bottom);
            c->confidence = (int)(TessResultIteratorConfidence(ri, RIL_SYMBOL) * 255 / 100 + 0.5);
            if (c->confidence < 0) c->confidence = 0;
            if (c->confidence > 255) c->confidence = 255;
            TessDeleteText(text);
        } while (TessResultIteratorNext(ri, RIL_SYMBOL));
        TessResultIteratorDelete(ri);
    }
    free(grey);
    if (!ok) { free(out); return 0; }
    *results = out;
    *count = n;
    return 1;
}
