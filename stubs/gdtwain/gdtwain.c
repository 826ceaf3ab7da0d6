/* Stand-in for the TWAIN plug-in TorreZo.NET.twain.gdtwain.dll (a device: there is no scanner here).
 * One source manager with one source, a flatbed with a feeder holding three pages. Its capabilities
 * (TWAIN ids and item types) can be listed, read and set; an acquisition generates a page at the
 * current resolution, pixel type and layout and hands it back as a packed DIB in an HGLOBAL (a block
 * from malloc, as the win32 stand-in's GlobalAlloc makes them: GlobalFree/FreeNative free it), or
 * writes it as a BMP file to the transfer path plus "_" in file mode.
 * Only the functions that App.Rendering.TwainNative's callers use are here. GDTWAIN_Unlock is the
 * plug-in's licence call: it accepts no key. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <stdint.h>

#define SOURCE_NAME "Stand-in Flatbed Scanner"
enum { TWTY_UINT16 = 4, TWTY_INT32 = 2, TWTY_BOOL = 6, TWTY_FIX32 = 7, TWTY_STR32 = 9, TWTY_STR128 = 11, TWTY_STR255 = 12 };
enum { ENUM, RANGE, ONE, RO };            /* how a capability's values are offered; RO = one value, read-only */
enum { TWCC_SUCCESS = 0, TWCC_BUMMER = 1, TWCC_CAPUNSUPPORTED = 13, TWCC_BADVALUE = 10, TWCC_SEQERROR = 11 };

typedef struct {
    int id, type, kind;
    double min, max, step, def;           /* RANGE bounds; def = default */
    int n; double v[8];                   /* ENUM values */
    double cur;
    char s[256];                          /* current value of a string capability */
} Cap;

static Cap caps[] = {
    { 0x0001, 2 /*INT16*/, ONE, 0, 0, 0, -1 },                       /* CAP_XFERCOUNT */
    { 0x0100, TWTY_UINT16, ENUM, 0, 0, 0, 0, 1, {0} },                /* ICAP_COMPRESSION: none */
    { 0x0101, TWTY_UINT16, ENUM, 0, 0, 0, 2, 3, {0, 1, 2} },          /* ICAP_PIXELTYPE: BW, gray, RGB */
    { 0x0102, TWTY_UINT16, ENUM, 0, 0, 0, 0, 1, {0} },                /* ICAP_UNITS: inches */
    { 0x0103, TWTY_UINT16, ENUM, 0, 0, 0, 0, 2, {0, 1} },             /* ICAP_XFERMECH: native, file */
    { 0x1000, TWTY_STR128, ONE },                                  /* CAP_AUTHOR */
    { 0x1001, TWTY_STR255, ONE },                                     /* CAP_CAPTION */
    { 0x1002, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* CAP_FEEDERENABLED */
    { 0x1003, TWTY_BOOL, RO },                                        /* CAP_FEEDERLOADED */
    { 0x1004, TWTY_STR32, RO },                                       /* CAP_TIMEDATE */
    { 0x1007, TWTY_BOOL, ENUM, 0, 0, 0, 1, 2, {0, 1} },               /* CAP_AUTOFEED */
    { 0x100B, TWTY_BOOL, ENUM, 0, 0, 0, 1, 2, {0, 1} },               /* CAP_INDICATORS */
    { 0x100F, TWTY_BOOL, RO, 0, 0, 0, 1 },                            /* CAP_DEVICEONLINE */
    { 0x1010, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* CAP_AUTOSCAN */
    { 0x1012, TWTY_UINT16, RO, 0, 0, 0, 1 },                          /* CAP_DUPLEX: one pass */
    { 0x1013, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* CAP_DUPLEXENABLED */
    { 0x101F, TWTY_STR32, RO },                                       /* CAP_DEVICETIMEDATE */
    { 0x1021, TWTY_BOOL, RO, 0, 0, 0, 0 },                            /* CAP_CAMERAPREVIEWUI */
    { 0x1024, TWTY_STR255, RO },                                      /* CAP_SERIALNUMBER */
    { 0x1100, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* ICAP_AUTOBRIGHT */
    { 0x1101, TWTY_FIX32, RANGE, -1000, 1000, 10, 0 },                /* ICAP_BRIGHTNESS */
    { 0x1103, TWTY_FIX32, RANGE, -1000, 1000, 10, 0 },                /* ICAP_CONTRAST */
    { 0x110C, TWTY_UINT16, ENUM, 0, 0, 0, 2, 1, {2} },                /* ICAP_IMAGEFILEFORMAT: BMP */
    { 0x1111, TWTY_FIX32, RO, 0, 0, 0, 8.5 },                         /* ICAP_PHYSICALWIDTH */
    { 0x1112, TWTY_FIX32, RO, 0, 0, 0, 14 },                          /* ICAP_PHYSICALHEIGHT */
    { 0x1118, TWTY_FIX32, ENUM, 0, 0, 0, 100, 6, {75, 100, 150, 200, 300, 600} }, /* ICAP_XRESOLUTION */
    { 0x1119, TWTY_FIX32, ENUM, 0, 0, 0, 100, 6, {75, 100, 150, 200, 300, 600} }, /* ICAP_YRESOLUTION */
    { 0x111F, TWTY_UINT16, ENUM, 0, 0, 0, 0, 2, {0, 1} },             /* ICAP_PIXELFLAVOR */
    { 0x1120, TWTY_UINT16, ENUM, 0, 0, 0, 0, 1, {0} },                /* ICAP_PLANARCHUNKY: chunky */
    { 0x1122, TWTY_UINT16, ENUM, 0, 0, 0, 3, 4, {0, 1, 3, 4} },       /* ICAP_SUPPORTEDSIZES: none, A4, letter, legal */
    { 0x1123, TWTY_FIX32, RANGE, 0, 255, 1, 128 },                    /* ICAP_THRESHOLD */
    { 0x112B, TWTY_UINT16, ENUM, 0, 0, 0, 24, 1, {24} },              /* ICAP_BITDEPTH: follows the pixel type */
    { 0x1134, TWTY_INT32, ENUM, 0, 0, 0, -2, 2, {-2, -1} },           /* ICAP_AUTODISCARDBLANKPAGES */
    { 0x1150, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* ICAP_AUTOMATICBORDERDETECTION */
    { 0x1151, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* ICAP_AUTOMATICDESKEW */
    { 0x1152, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* ICAP_AUTOMATICROTATE */
    { 0x1156, TWTY_UINT16, ENUM, 0, 0, 0, 0, 1, {0} },                /* ICAP_AUTOSIZE: none */
    { 0x1159, TWTY_BOOL, ENUM, 0, 0, 0, 0, 2, {0, 1} },               /* ICAP_BARCODEDETECTIONENABLED */
};
#define NCAPS (int)(sizeof caps / sizeof caps[0])

static int state = 1;                     /* TWAIN states: 1 pre-session .. 3 manager open, 4 source open, 5 enabled */
static int cond, result, xfer_fail, last_mode, hide_ui, auto_close, multi, pages_left, sheets, enum_pos;
static int xfer_mode;                     /* 0 native (memory), 1 file */
static double frame[4], paper[2];         /* image layout (left, top, right, bottom) and paper size, in inches */
static char file_path[1024], sbuf[512];
static FILE *logf_;
static int last_w, last_h, last_bpp;
static double last_res;
static int loaded_cap, loaded_n;          /* what the last LoadCapValues* call loaded */
static double last_cur, rmin, rmax, rstep;

static void logmsg(const char *m) { if (logf_) { fprintf(logf_, "%s\n", m); fflush(logf_); } }
static Cap *find(int id) { for (int i = 0; i < NCAPS; i++) if (caps[i].id == id) return &caps[i]; return NULL; }
static double curv(int id) { return find(id)->cur; }
static int is_str(const Cap *c) { return c->type >= TWTY_STR32; }

static void paper_frame(int size)
{
    double w = size == 1 ? 8.27 : 8.5, h = size == 1 ? 11.69 : size == 4 ? 14 : 11;
    frame[0] = frame[1] = 0; frame[2] = paper[0] = w; frame[3] = paper[1] = h;
}

static void now_str(char *out)
{
    time_t t = time(NULL);
    strftime(out, 32, "%Y/%m/%d %H:%M:%S", localtime(&t));
}

static void open_source(void)
{
    for (int i = 0; i < NCAPS; i++) { caps[i].cur = caps[i].def; caps[i].s[0] = 0; }
    strcpy(find(0x1024)->s, "SN-0001");
    find(0x0103)->cur = xfer_mode;
    paper_frame(3);
    pages_left = 3; sheets = 0; state = 4; cond = TWCC_SUCCESS;
    logmsg("source opened");
}

/* A capability can only be negotiated while the source is open and not enabled. */
static Cap *cap_for(int id)
{
    Cap *c = find(id);
    cond = !c ? TWCC_CAPUNSUPPORTED : state != 4 ? TWCC_SEQERROR : TWCC_SUCCESS;
    return cond ? NULL : c;
}

static int allowed(Cap *c, double v)
{
    if (c->id == 0x112B) { int pt = (int)curv(0x101); return v == (pt == 0 ? 1 : pt == 1 ? 8 : 24); }
    if (c->kind == RANGE) { double k = (v - c->min) / c->step; return v >= c->min && v <= c->max && k == (int)k; }
    if (c->kind == ENUM) { for (int i = 0; i < c->n; i++) if (c->v[i] == v) return 1; return 0; }
    return c->kind == ONE;
}

static int set_value(int id, double v)
{
    Cap *c = cap_for(id);
    if (!c) return 0;
    if (is_str(c) || !allowed(c, v)) { cond = TWCC_BADVALUE; return 0; }
    c->cur = v;
    if (id == 0x0101) find(0x112B)->cur = v == 0 ? 1 : v == 1 ? 8 : 24;
    if (id == 0x1122 && v) paper_frame((int)v);
    if (id == 0x0103) xfer_mode = (int)v;
    return 1;
}

/* ---- source manager and source ---- */
int GDTWAIN_GetVersion(void) { return 611; }
int GDTWAIN_State(void) { return state; }
int GDTWAIN_IsAvailable(void) { return 1; }
void GDTWAIN_Unlock(double k1, double k2, double k3, double k4) { (void)k1; (void)k2; (void)k3; (void)k4; }
void GDTWAIN_RegisterApp(int ma, int mi, int lang, int country, char *ver, char *manu, char *family, char *product)
{ (void)ma; (void)mi; (void)lang; (void)country; (void)ver; (void)manu; (void)family; (void)product; }
void GDTWAIN_SetHideUI(int v) { hide_ui = v; }
int GDTWAIN_GetHideUI(void) { return hide_ui; }
void GDTWAIN_SetDebugMode(int v) { (void)v; }
void GDTWAIN_SetShowError(int v) { (void)v; }
void GDTWAIN_SetMultiTransfer(int v) { multi = v; }
void GDTWAIN_AutoSourceClose(int v) { auto_close = v; }
void GDTWAIN_SetDSMPath(char *path) { (void)path; }
int GDTWAIN_LoadSourceManager(void) { if (state < 2) state = 2; return 1; }
int GDTWAIN_OpenSourceManager(void *hwnd) { (void)hwnd; if (state < 3) state = 3; return 1; }
int GDTWAIN_SelectImageSource(void *hwnd) { return GDTWAIN_OpenSourceManager(hwnd); }

int GDTWAIN_OpenSource2(void *hwnd, char *name)
{
    GDTWAIN_OpenSourceManager(hwnd);
    if (state >= 4) { cond = TWCC_SEQERROR; return 0; }
    if (name && *name && strcmp(name, SOURCE_NAME)) { cond = 3 /* TWCC_NODS */; return 0; }
    open_source();
    return 1;
}
int GDTWAIN_OpenDefaultSource2(void *hwnd) { return GDTWAIN_OpenSource2(hwnd, NULL); }

int GDTWAIN_DisableSource(void) { if (state < 5) return 0; state = 4; return 1; }
int GDTWAIN_CloseSource(void)
{
    if (state < 4) { cond = TWCC_SEQERROR; return 0; }
    state = 3; logmsg("source closed"); return 1;
}
int GDTWAIN_CloseSourceManager(void *hwnd) { (void)hwnd; if (state >= 4) GDTWAIN_CloseSource(); if (state < 3) return 0; state = 2; return 1; }
int GDTWAIN_UnloadSourceManager2(void *hwnd) { GDTWAIN_CloseSourceManager(hwnd); state = 1; return 1; }
int GDTWAIN_SourceSetup(void *hwnd) { (void)hwnd; cond = TWCC_BUMMER; return 0; }   /* the stand-in has no setup dialog */

char *GDTWAIN_GetFirstSourceName(void) { enum_pos = 1; return SOURCE_NAME; }
char *GDTWAIN_GetNextSourceName(void) { return enum_pos++ ? "" : SOURCE_NAME; }
char *GDTWAIN_GetDefaultSourceName(void) { return SOURCE_NAME; }
char *GDTWAIN_GetCurrentSourceName(void) { return state >= 4 ? SOURCE_NAME : ""; }
int GDTWAIN_GetLastConditionCode(void) { return cond; }
int GDTWAIN_GetLastResultCode(void) { return result; }

int GDTWAIN_StartLog(char *path) { if (logf_) fclose(logf_); logf_ = fopen(path, "a"); return logf_ != NULL; }
void GDTWAIN_StopLog(void) { if (logf_) fclose(logf_); logf_ = NULL; }

/* ---- capabilities ---- */
int GDTWAIN_GetCapItemType(int cap) { Cap *c = find(cap); return c ? c->type : -1; }

int GDTWAIN_ToFix32(double v)
{
    int whole = (int)v;
    if (whole > v) whole--;
    return (int)((uint32_t)(whole & 0xFFFF) << 16 | (uint32_t)((v - whole) * 65536.0 + 0.5));
}

static double value_at(Cap *c, int i)
{
    if (c->id == 0x112B) return c->cur;
    return c->kind == RANGE ? c->min + i * c->step : c->kind == ENUM ? c->v[i] : c->cur;
}

/* msg: 1 all values, 2 current, 3 default. Returns how many values were loaded. */
static int load(int cap, int msg)
{
    Cap *c = find(cap);
    loaded_n = 0;
    if (!c) { cond = TWCC_CAPUNSUPPORTED; return 0; }
    if (state < 4) { cond = TWCC_SEQERROR; return 0; }
    if (cap == 0x1003) c->cur = pages_left > 0;
    if (cap == 0x101F) now_str(c->s);
    loaded_cap = cap;
    last_cur = msg == 3 ? c->def : c->cur;
    if (msg != 1 || c->id == 0x112B) loaded_n = 1;
    else loaded_n = c->kind == RANGE ? (int)((c->max - c->min) / c->step) + 1 : c->kind == ENUM ? c->n : 1;
    cond = TWCC_SUCCESS;
    return loaded_n;
}
int GDTWAIN_LoadCapValuesN(int cap, int msg) { Cap *c = find(cap); return c && is_str(c) ? 0 : load(cap, msg); }
int GDTWAIN_LoadCapValuesS(int cap, int msg) { return load(cap, msg); }

int GDTWAIN_LoadCapValuesRangeN(int cap)
{
    Cap *c = find(cap);
    if (!c || c->kind != RANGE || load(cap, 1) == 0) return 0;
    rmin = c->min; rmax = c->max; rstep = c->step;
    return 1;
}
double GDTWAIN_GetLastMinCapValueRange(void) { return rmin; }
double GDTWAIN_GetLastMaxCapValueRange(void) { return rmax; }
double GDTWAIN_GetLastStepCapValueRange(void) { return rstep; }

double GDTWAIN_GetCapValueFromIdx(int i)
{
    Cap *c = find(loaded_cap);
    return c && i >= 0 && i < loaded_n ? value_at(c, i) : 0;
}
double GDTWAIN_GetLastCapValueCurrent(void) { return last_cur; }

static char *cap_str(Cap *c, double v)
{
    if (c && is_str(c)) snprintf(sbuf, sizeof sbuf, "%s", c->s);
    else snprintf(sbuf, sizeof sbuf, "%g", v);
    return sbuf;
}
char *GDTWAIN_GetCapValueFromIdxS(int i) { return cap_str(find(loaded_cap), GDTWAIN_GetCapValueFromIdx(i)); }
char *GDTWAIN_GetLastCapValueCurrentS(void) { return cap_str(find(loaded_cap), last_cur); }

int GDTWAIN_SetCapOneValue(int cap, int type, int value)
{
    double v = type == TWTY_FIX32 ? (int16_t)(value >> 16) + (double)(value & 0xFFFF) / 65536.0 : value;
    return set_value(cap, v);
}

int GDTWAIN_SetCapOneValueS(int cap, int type, char *value)
{
    Cap *c = cap_for(cap);
    (void)type;
    if (!c) return 0;
    if (!is_str(c) || c->kind == RO) { cond = TWCC_BADVALUE; return 0; }
    snprintf(c->s, sizeof c->s, "%s", value);
    return 1;
}

int GDTWAIN_Reset(int cap)
{
    Cap *c = cap_for(cap);
    if (!c) return 0;
    if (is_str(c) || c->kind == RO) { if (c->kind != RO) c->s[0] = 0; return 1; }
    return set_value(cap, c->def);
}

int GDTWAIN_SetCurrentResolution(double r) { return set_value(0x1118, r) && set_value(0x1119, r); }
double GDTWAIN_GetCurrentResolution(void) { return curv(0x1118); }
int GDTWAIN_GetPixelType(void) { return (int)curv(0x0101); }
int GDTWAIN_SetCurrentPixelType(int v) { return set_value(0x0101, v); }
int GDTWAIN_GetBitDepth(void) { return (int)curv(0x112B); }
int GDTWAIN_SetBitDepth(int v) { return set_value(0x112B, v); }
double GDTWAIN_GetBrightness(void) { return curv(0x1101); }
int GDTWAIN_SetBrightness(double v) { return set_value(0x1101, v); }
double GDTWAIN_GetContrast(void) { return curv(0x1103); }
int GDTWAIN_SetContrast(double v) { return set_value(0x1103, v); }
int GDTWAIN_SetAutoBright(int v) { return set_value(0x1100, v != 0); }
double GDTWAIN_GetPhysicalWidth(void) { return curv(0x1111); }
double GDTWAIN_GetPhysicalHeight(void) { return curv(0x1112); }
int GDTWAIN_GetPaperSize(void) { return (int)curv(0x1122); }
int GDTWAIN_SetPaperSize(int v) { return set_value(0x1122, v); }
int GDTWAIN_SetIndicators(int v) { return set_value(0x100B, v != 0); }
int GDTWAIN_SetAutoFeed(int v) { return set_value(0x1007, v != 0); }
int GDTWAIN_SetAutoScan(int v) { return set_value(0x1010, v != 0); }
int GDTWAIN_EnableDuplex(int v) { return set_value(0x1013, v != 0); }
int GDTWAIN_GetDuplexMode(void) { return (int)curv(0x1012); }
int GDTWAIN_AutomaticBorderDetection(int v) { return set_value(0x1150, v != 0); }
int GDTWAIN_AutomaticDeskew(int v) { return set_value(0x1151, v != 0); }
int GDTWAIN_AutomaticRotate(int v) { return set_value(0x1152, v != 0); }
int GDTWAIN_NegotiateXferCount(int n) { return set_value(0x0001, n); }

int GDTWAIN_SetImageLayout(double l, double t, double r, double b)
{
    if (state != 4) { cond = TWCC_SEQERROR; return 0; }
    if (l < 0 || t < 0 || r <= l || b <= t || r > curv(0x1111) || b > curv(0x1112)) { cond = TWCC_BADVALUE; return 0; }
    frame[0] = l; frame[1] = t; frame[2] = r; frame[3] = b;
    return 1;
}
int GDTWAIN_GetImageLayout(double *l, double *t, double *r, double *b)
{
    if (state < 4) { cond = TWCC_SEQERROR; return 0; }
    *l = frame[0]; *t = frame[1]; *r = frame[2]; *b = frame[3];
    return 1;
}
int GDTWAIN_ResetImageLayout(void) { if (state != 4) return 0; paper_frame((int)curv(0x1122) ? (int)curv(0x1122) : 3); return 1; }

/* ---- acquisition ---- */
void GDTWAIN_SetTransferMode(int mode) { xfer_mode = mode; find(0x0103)->cur = mode; }
void GDTWAIN_SetFilePathTransfer(char *path) { snprintf(file_path, sizeof file_path, "%s", path); }
char *GDTWAIN_GetFilePathTransfer(void) { return file_path; }
int GDTWAIN_LastTransferMode(void) { return last_mode; }
int GDTWAIN_LastDibIsRAW(void) { return 0; }
int GDTWAIN_LastRAWWidth(void) { return last_w; }
int GDTWAIN_LastRAWHeight(void) { return last_h; }
int GDTWAIN_LastRAWBPP(void) { return last_bpp; }
int GDTWAIN_LastRAWStride(void) { return (last_w * last_bpp + 31) / 32 * 4; }
double GDTWAIN_LastRAWResX(void) { return last_res; }
double GDTWAIN_LastRAWResY(void) { return last_res; }
int GDTWAIN_UserClosedSource(void) { return 0; }         /* no UI is shown, so the user never closes it */
int GDTWAIN_XferFail(void) { return xfer_fail; }
int GDTWAIN_EndXfer(void) { return 1; }
int GDTWAIN_AbortAllPendingXfers(void) { return 1; }
void GDTWAIN_FreeNative(void *dib) { free(dib); }

/* No barcode is ever found on the generated pages. */
int GDTWAIN_BarCodeCount(void) { return 0; }
int GDTWAIN_BarCodeType(int i) { (void)i; return 0; }
int GDTWAIN_BarCodeX(int i) { (void)i; return 0; }
int GDTWAIN_BarCodeY(int i) { (void)i; return 0; }
int GDTWAIN_BarCodeConfidence(int i) { (void)i; return 0; }
int GDTWAIN_BarCodeRotation(int i) { (void)i; return 0; }
char *GDTWAIN_BarCodeValue(int i) { (void)i; return ""; }

/* The page's grey level (RGB in rgb) at (x, y) inches: a frame, one bar per page number, a gradient band. */
static void page_pixel(double x, double y, int page, unsigned char *rgb)
{
    double w = paper[0], h = paper[1];
    int v = 255, k = (int)((y - 1) / 0.3);
    int inframe = (x > 0.25 && x < 0.3) || (x > w - 0.3 && x < w - 0.25) || (y > 0.25 && y < 0.3) || (y > h - 0.3 && y < h - 0.25);
    if (inframe || (x > 1 && x < 3 && y > 1 && k < page && y - 1 - k * 0.3 < 0.15)) v = 0;
    rgb[0] = rgb[1] = rgb[2] = (unsigned char)v;
    if (y > 5 && y < 6) { rgb[0] = (unsigned char)(x / w * 255); rgb[1] = 128; rgb[2] = (unsigned char)(255 - rgb[0]); }
    for (int i = 0; i < 3; i++) {
        double c = (rgb[i] - 128) * (1 + curv(0x1103) / 1000) + 128 + curv(0x1101) * 0.128;
        rgb[i] = c < 0 ? 0 : c > 255 ? 255 : (unsigned char)c;
    }
}

/* Builds the packed DIB of one page: BITMAPINFOHEADER, palette for 1 and 8 bpp, bottom-up rows. */
static unsigned char *make_dib(int page, size_t *size)
{
    double xres = curv(0x1118), yres = curv(0x1119);
    int pt = (int)curv(0x0101), bpp = pt == 0 ? 1 : pt == 1 ? 8 : 24, ncol = pt == 2 ? 0 : 1 << bpp;
    int w = (int)((frame[2] - frame[0]) * xres + 0.5), h = (int)((frame[3] - frame[1]) * yres + 0.5);
    int stride = (w * bpp + 31) / 32 * 4, thr = (int)curv(0x1123);
    *size = 40 + 4 * (size_t)ncol + (size_t)stride * h;
    unsigned char *d = calloc(1, *size), *bits = d + 40 + 4 * ncol;
    if (!d) return NULL;
    int32_t hdr[10] = { 40, w, h, 1 | bpp << 16, 0, stride * h, (int32_t)(xres / 0.0254 + 0.5), (int32_t)(yres / 0.0254 + 0.5), ncol, 0 };
    memcpy(d, hdr, 40);
    for (int i = 0; i < ncol; i++) memset(d + 40 + 4 * i, ncol == 2 ? i * 255 : i, 3);
    for (int y = 0; y < h; y++) {
        unsigned char *row = bits + (size_t)(h - 1 - y) * stride, rgb[3];
        for (int x = 0; x < w; x++) {
            page_pixel(frame[0] + (x + 0.5) / xres, frame[1] + (y + 0.5) / yres, page, rgb);
            int g = (rgb[0] * 30 + rgb[1] * 59 + rgb[2] * 11) / 100;
            if (bpp == 24) { row[3 * x] = rgb[2]; row[3 * x + 1] = rgb[1]; row[3 * x + 2] = rgb[0]; }
            else if (bpp == 8) row[x] = (unsigned char)g;
            else if (g >= thr) row[x / 8] |= (unsigned char)(0x80 >> (x % 8));
        }
    }
    last_w = w; last_h = h; last_bpp = bpp; last_res = xres;
    return d;
}

void *GDTWAIN_AcquireNative(void *hwnd)
{
    size_t size;
    unsigned char *dib;
    xfer_fail = 0; last_mode = xfer_mode; result = 1 /* TWRC_FAILURE */;
    if (state < 4 && !GDTWAIN_OpenDefaultSource2(hwnd)) { xfer_fail = 1; return NULL; }
    int feeder = curv(0x1002) != 0, page = feeder ? 4 - pages_left : 1;
    if (feeder && pages_left == 0) { cond = TWCC_BUMMER; xfer_fail = 1; logmsg("feeder empty"); return NULL; }
    state = 7;
    dib = make_dib(page, &size);
    if (dib && feeder && !(curv(0x1013) && sheets++ % 2 == 0)) pages_left--;   /* duplex: the back side comes next */
    now_str(find(0x1004)->s);
    if (dib && xfer_mode == 1) {
        char path[1100];
        snprintf(path, sizeof path, "%s_", file_path);
        FILE *f = fopen(path, "wb");
        uint32_t fh[3] = { (uint32_t)(14 + size), 0, (uint32_t)(14 + size - (size_t)last_h * GDTWAIN_LastRAWStride()) };
        if (f) { fwrite("BM", 1, 2, f); fwrite(fh, 4, 3, f); fwrite(dib, 1, size, f); fclose(f); }
        free(dib);
        dib = NULL;
        xfer_fail = f == NULL;
    } else if (!dib) xfer_fail = 1;
    result = xfer_fail ? 1 : 6 /* TWRC_XFERDONE */;
    cond = xfer_fail ? TWCC_BUMMER : TWCC_SUCCESS;
    state = multi ? 5 : 4;
    if (auto_close && !multi) GDTWAIN_CloseSource();
    logmsg(xfer_fail ? "transfer failed" : "page transferred");
    return dib;
}
