/* Stand-in for the Windows system DLLs kernel32, user32 and gdi32 (the calls that App.Rendering's
 * KernelApi, NativeClipboard and GdiNative and Vintasoft's Localization.GdiNative reach), which
 * don't exist under Mono on Linux.
 * kernel32 does the real work over the C heap and dlopen: GlobalAlloc, GlobalLock, GlobalUnlock,
 * GlobalSize, GlobalFree, RtlMoveMemory, lstrlenA, lstrcpyA, MultiByteToWideChar,
 * WideCharToMultiByte (every ANSI code page is UTF-8), GetTickCount, LoadLibrary(A), GetProcAddress,
 * FreeLibrary. An HGLOBAL is a plain C-heap pointer (a fixed block), so GlobalLock returns it as is.
 * user32: the clipboard keeps its data in this process (OpenClipboard, EmptyClipboard,
 * SetClipboardData, GetClipboardData, IsClipboardFormatAvailable, CloseClipboard). The desktop host
 * is a plain stand-in: GetDesktopWindow returns a fixed handle, GetActiveWindow NULL (no window is
 * active), GetWindowRect gives every window the whole 1024x768 stand-in screen, and GetDC and
 * GetWindowDC hand out a window DC whose face reads as white and on which drawing leaves no trace
 * (ReleaseDC frees it). So a window copied with BitBlt comes out as a white 1024x768 image.
 * gdi32 is a renderer handed on to libgdiplus: a DC is either a libgdiplus Graphics (what Mono's
 * Graphics.GetHdc() hands out), drawn on directly in pixels, or a memory DC from CreateCompatibleDC
 * whose selected bitmap is drawn on. An HBITMAP is a libgdiplus bitmap, so it crosses to and from
 * GDI+ (GetHbitmap, FromHbitmap). Functions: CreateCompatibleDC, DeleteDC, CreateCompatibleBitmap,
 * CreateDIBSection (24 and 32 bpp), SelectObject, DeleteObject, CreatePen, ExtCreatePen,
 * CreateSolidBrush, MoveToEx, LineTo, SetROP2, SetStretchBltMode, BitBlt, StretchBlt, StretchDIBits, SetDIBits,
 * GetDIBits, GetDeviceCaps (LOGPIXELSX/Y), ExtFloodFill, SetICMProfileA, SetICMMode. DIBs of 1, 4, 8, 16, 24 and 32 bpp are read,
 * GetDIBits writes 24 or 32 bpp. StretchDIBits smooths through libgdiplus in HALFTONE mode and keeps
 * the nearest pixel in the others. Every raster operation copies (SRCCOPY); SetROP2 keeps the mode
 * but libgdiplus can't combine a pen with the pixels under it, so lines draw with the pen as it is.
 * With ICM on (SetICMProfileA, then SetICMMode ICM_ON, which fails without a profile), SetDIBits
 * converts the pixels from sRGB to the DC's profile with LittleCMS. A Graphics' own pixels can't be
 * read, so it can't be a BitBlt source or be flood-filled. Not thread-safe. */
#include <lcms2.h>
#include <dlfcn.h>
#include <malloc.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void GpImage;
typedef void GpGraphics;
typedef struct { int x, y, w, h; } GpRect;
typedef struct { uint32_t w, h; int32_t stride, format; uint8_t *scan0; uintptr_t reserved; char more[96]; } GpBitmapData;
typedef struct { uint32_t version; void *debug; int no_thread, no_codecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, void *scan0, GpImage **bitmap);
int GdipGetImageWidth(GpImage *image, uint32_t *w);
int GdipGetImageHeight(GpImage *image, uint32_t *h);
int GdipBitmapLockBits(GpImage *bitmap, const GpRect *rect, uint32_t flags, int format, GpBitmapData *data);
int GdipBitmapUnlockBits(GpImage *bitmap, GpBitmapData *data);
int GdipDisposeImage(GpImage *image);
int GdipGetImageGraphicsContext(GpImage *image, GpGraphics **g);
int GdipDeleteGraphics(GpGraphics *g);
int GdipGetDpiX(GpGraphics *g, float *dpi);
int GdipGetDpiY(GpGraphics *g, float *dpi);
int GdipGetDC(GpGraphics *g, void **hdc);
int GdipReleaseDC(GpGraphics *g, void *hdc);
int GdipSaveGraphics(GpGraphics *g, uint32_t *state);
int GdipRestoreGraphics(GpGraphics *g, uint32_t state);
int GdipResetWorldTransform(GpGraphics *g);
int GdipSetPageUnit(GpGraphics *g, int unit);
int GdipSetSmoothingMode(GpGraphics *g, int mode);
int GdipSetInterpolationMode(GpGraphics *g, int mode);
int GdipSetCompositingMode(GpGraphics *g, int mode);
int GdipSetPixelOffsetMode(GpGraphics *g, int mode);
int GdipCreatePen1(uint32_t argb, float width, int unit, void **pen);
int GdipSetPenLineCap197819(void *pen, int start, int end, int dash);
int GdipSetPenDashStyle(void *pen, int style);
int GdipDeletePen(void *pen);
int GdipDrawLineI(GpGraphics *g, void *pen, int x1, int y1, int x2, int y2);
int GdipDrawImageRectRectI(GpGraphics *g, GpImage *image, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh,
                           int unit, void *attributes, void *callback, void *data);
int GdipDrawImageRectI(GpGraphics *g, GpImage *image, int x, int y, int w, int h);
int GdipCloneBitmapAreaI(int x, int y, int w, int h, int format, GpImage *src, GpImage **dst);
int GdipSetClipRectI(GpGraphics *g, int x, int y, int w, int h, int mode);

#define FMT_24RGB 0x21808
#define FMT_32RGB 0x22009
#define FMT_32ARGB 0x26200A
#define LOCK_RW 3
#define UNIT_PIXEL 2

/* ---- kernel32 ---- */

typedef struct { void *p; size_t size; } Block;
static Block *blocks; /* the sizes of the blocks GlobalAlloc handed out */
static int nblocks, capblocks;

void *GlobalAlloc(unsigned flags, size_t size)
{
    void *p = flags & 0x40 ? calloc(1, size ? size : 1) : malloc(size ? size : 1); /* GMEM_ZEROINIT */
    if (p) {
        if (nblocks == capblocks)
            blocks = realloc(blocks, (capblocks = capblocks * 2 + 16) * sizeof(Block));
        blocks[nblocks++] = (Block){p, size};
    }
    return p;
}

void *GlobalLock(void *h) { return h; }
int GlobalUnlock(void *h) { return 0; }

size_t GlobalSize(void *h)
{
    for (int i = nblocks - 1; i >= 0; i--)
        if (blocks[i].p == h) return blocks[i].size;
    return h ? malloc_usable_size(h) : 0; /* a block another stand-in allocated */
}

void *GlobalFree(void *h)
{
    for (int i = nblocks - 1; i >= 0; i--)
        if (blocks[i].p == h) { blocks[i] = blocks[--nblocks]; break; }
    free(h);
    return NULL;
}

void RtlMoveMemory(void *dst, const void *src, size_t n) { memmove(dst, src, n); }
int lstrlenA(const char *s) { return s ? (int)strlen(s) : 0; }
char *lstrcpyA(char *dst, const char *src) { return strcpy(dst, src); }

uint32_t GetTickCount(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (uint32_t)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}

/* UTF-8 to UTF-16; with no room (cch 0) only counts. Returns the units written or needed. */
int MultiByteToWideChar(unsigned cp, unsigned flags, const char *src, int cb, uint16_t *dst, int cch)
{
    const unsigned char *s = (const unsigned char *)src;
    int n = 0, len = cb < 0 ? (int)strlen(src) + 1 : cb;
    for (int i = 0; i < len;) {
        uint32_t c = s[i++];
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && i < len && (s[i] & 0xC0) == 0x80; more--) c = c << 6 | (s[i++] & 0x3F);
        if (more) c = 0xFFFD;
        int units = c >= 0x10000 ? 2 : 1;
        if (cch) {
            if (n + units > cch) return 0;
            if (units == 2) { c -= 0x10000; dst[n] = 0xD800 | c >> 10; dst[n + 1] = 0xDC00 | (c & 0x3FF); }
            else dst[n] = (uint16_t)c;
        }
        n += units;
    }
    return n;
}

/* UTF-16 to UTF-8; with no room (cb 0) only counts. Returns the bytes written or needed. */
int WideCharToMultiByte(unsigned cp, unsigned flags, const uint16_t *src, int cch, char *dst, int cb,
                        const char *defchar, int *useddef)
{
    int n = 0, len = cch;
    if (cch < 0) for (len = 0; src[len++];);
    for (int i = 0; i < len; i++) {
        uint32_t c = src[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
        unsigned char b[4];
        int k = 0;
        if (c < 0x80) b[k++] = c;
        else if (c < 0x800) { b[k++] = 0xC0 | c >> 6; b[k++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { b[k++] = 0xE0 | c >> 12; b[k++] = 0x80 | (c >> 6 & 0x3F); b[k++] = 0x80 | (c & 0x3F); }
        else { b[k++] = 0xF0 | c >> 18; b[k++] = 0x80 | (c >> 12 & 0x3F); b[k++] = 0x80 | (c >> 6 & 0x3F); b[k++] = 0x80 | (c & 0x3F); }
        if (cb) {
            if (n + k > cb) return 0;
            memcpy(dst + n, b, k);
        }
        n += k;
    }
    return n;
}

void *LoadLibraryA(const char *name) { return dlopen(name, RTLD_NOW); }
void *LoadLibrary(const char *name) { return dlopen(name, RTLD_NOW); }
void *GetProcAddress(void *lib, const char *name) { return dlsym(lib, name); }
int FreeLibrary(void *lib) { return dlclose(lib) == 0; }

/* ---- user32: clipboard and desktop ---- */

static struct { unsigned format; void *data; } clip[32];
static int nclip, clip_open;

int OpenClipboard(void *owner) { clip_open = 1; return 1; }

int CloseClipboard(void)
{
    int was = clip_open;
    clip_open = 0;
    return was;
}

int EmptyClipboard(void)
{
    if (!clip_open) return 0;
    while (nclip) GlobalFree(clip[--nclip].data);
    return 1;
}

void *SetClipboardData(unsigned format, void *data)
{
    int i = 0;
    if (!clip_open) return NULL;
    while (i < nclip && clip[i].format != format) i++;
    if (i == nclip) {
        if (nclip == 32) return NULL;
        nclip++;
    } else if (clip[i].data != data)
        GlobalFree(clip[i].data);
    clip[i].format = format;
    clip[i].data = data;
    return data;
}

void *GetClipboardData(unsigned format)
{
    for (int i = 0; clip_open && i < nclip; i++)
        if (clip[i].format == format) return clip[i].data;
    return NULL;
}

short IsClipboardFormatAvailable(unsigned format)
{
    for (int i = 0; i < nclip; i++)
        if (clip[i].format == format) return 1;
    return 0;
}

#define SCREEN_W 1024
#define SCREEN_H 768

void *GetDesktopWindow(void) { return (void *)(intptr_t)0x10010; }
void *GetActiveWindow(void) { return NULL; }

int GetWindowRect(void *hwnd, int32_t *rect)
{
    rect[0] = rect[1] = 0;
    rect[2] = SCREEN_W;
    rect[3] = SCREEN_H;
    return 1;
}

/* ---- gdi32 ---- */

enum { MEM_DC = 1, WIN_DC, GFX_DC, PEN, BRUSH, BITMAP };
typedef struct Obj {
    int kind;
    struct Obj *next;
    uint32_t color; /* pen and brush: a COLORREF */
    int style, width, flat, hollow;
    GpImage *image; /* BITMAP: the libgdiplus bitmap; a DC: the selected one */
    uint8_t *bits;  /* BITMAP: the pixels of a DIB section */
    GpGraphics *g;  /* GFX_DC */
    struct Obj *pen, *brush;
    int x, y, rop2, stretch, icm;
    int hdc_out; /* GFX_DC: its HDC was handed out and is given back while drawing */
    cmsHPROFILE profile;
} Obj;

static Obj *objects;                    /* everything created here (DCs, pens, brushes, DIB sections) */
static Obj stock_bitmap = {BITMAP};     /* the 1x1 bitmap a new memory DC holds: none */
static Obj gfx_dcs[16];                 /* the state kept for Graphics handles, the oldest reused */
static int next_gfx;

/* libgdiplus must be started before the first bitmap, which may come before System.Drawing's first use. */
static void startup(void)
{
    static uintptr_t token;
    static const GdiplusStartupInput input = {1};
    if (!token) GdiplusStartup(&token, &input, NULL);
}

static Obj *new_obj(int kind)
{
    startup();
    Obj *o = calloc(1, sizeof(Obj));
    o->kind = kind;
    o->next = objects;
    o->rop2 = 13; /* R2_COPYPEN */
    o->stretch = 1; /* BLACKONWHITE */
    o->icm = 1; /* ICM_OFF */
    objects = o;
    return o;
}

static Obj *find(void *h)
{
    if (h == &stock_bitmap) return &stock_bitmap;
    for (Obj *o = objects; o; o = o->next)
        if (o == h) return o;
    return NULL;
}

static Obj *find_bitmap(GpImage *image)
{
    for (Obj *o = objects; o; o = o->next)
        if (o->kind == BITMAP && o->image == image) return o;
    return NULL;
}

static void unlink_obj(Obj *o)
{
    for (Obj **p = &objects; *p; p = &(*p)->next)
        if (*p == o) { *p = o->next; break; }
    free(o);
}

/* The DC behind a handle: one made here, or the state kept for a libgdiplus Graphics. */
static Obj *get_dc(void *h)
{
    Obj *o = find(h);
    if (o) return o->kind <= GFX_DC ? o : NULL;
    if (!h) return NULL;
    for (int i = 0; i < 16; i++)
        if (gfx_dcs[i].kind && gfx_dcs[i].g == h) return &gfx_dcs[i];
    o = &gfx_dcs[next_gfx++ % 16];
    *o = (Obj){GFX_DC, .g = h, .rop2 = 13, .stretch = 1, .icm = 1};
    return o;
}

/* The Graphics to draw on for a DC, in device pixels with no transform and no smoothing. libgdiplus
 * refuses to draw on a Graphics while its HDC is handed out, so the HDC is given back meanwhile. */
static GpGraphics *begin(Obj *dc, uint32_t *state)
{
    GpGraphics *g = NULL;
    if (dc->kind == GFX_DC) {
        g = dc->g;
        dc->hdc_out = GdipReleaseDC(g, g) == 0;
    } else if (dc->kind != MEM_DC || !dc->image || GdipGetImageGraphicsContext(dc->image, &g)) return NULL;
    GdipSaveGraphics(g, state);
    GdipResetWorldTransform(g);
    GdipSetPageUnit(g, UNIT_PIXEL);
    GdipSetSmoothingMode(g, 3);     /* none */
    GdipSetPixelOffsetMode(g, 4);   /* half: pixel (x, y) covers x..x+1 */
    GdipSetInterpolationMode(g, 5); /* nearest neighbour */
    return g;
}

static void end(Obj *dc, GpGraphics *g, uint32_t state)
{
    void *hdc;
    GdipRestoreGraphics(g, state);
    if (dc->kind == MEM_DC) GdipDeleteGraphics(g);
    else if (dc->hdc_out) GdipGetDC(g, &hdc);
}

static uint32_t argb(uint32_t colorref)
{
    return 0xFF000000 | (colorref & 0xFF) << 16 | (colorref & 0xFF00) | (colorref >> 16 & 0xFF);
}

void *CreateCompatibleDC(void *hdc) { return new_obj(MEM_DC); }
void *GetDC(void *hwnd) { return new_obj(WIN_DC); }
void *GetWindowDC(void *hwnd) { return new_obj(WIN_DC); }

static int free_dc(void *hdc, int kind)
{
    Obj *o = find(hdc);
    if (!o || o->kind != kind) return 0;
    if (o->profile) cmsCloseProfile(o->profile);
    unlink_obj(o);
    return 1;
}

int DeleteDC(void *hdc) { return free_dc(hdc, MEM_DC); }
int ReleaseDC(void *hwnd, void *hdc) { return free_dc(hdc, WIN_DC); }

void *CreateCompatibleBitmap(void *hdc, int w, int h)
{
    GpImage *image = NULL;
    startup();
    GdipCreateBitmapFromScan0(w > 0 ? w : 1, h > 0 ? h : 1, 0, FMT_32RGB, NULL, &image);
    return image;
}

typedef struct {
    uint32_t size;
    int32_t width, height;
    uint16_t planes, bitcount;
    uint32_t compression, sizeimage;
    int32_t xppm, yppm;
    uint32_t clrused, clrimportant;
} BitmapInfoHeader;

void *CreateDIBSection(void *hdc, const BitmapInfoHeader *bi, unsigned usage, void **bits, void *section, unsigned offset)
{
    int w = bi->width, h = abs(bi->height), bpp = bi->bitcount;
    int stride = (w * bpp + 31) / 32 * 4;
    if (w <= 0 || h == 0 || (bpp != 24 && bpp != 32)) return NULL;
    startup();
    uint8_t *buf = calloc(h, stride);
    GpImage *image = NULL;
    /* a bottom-up DIB keeps its top row last */
    uint8_t *scan0 = bi->height > 0 ? buf + (size_t)(h - 1) * stride : buf;
    if (!buf || GdipCreateBitmapFromScan0(w, h, bi->height > 0 ? -stride : stride, bpp == 24 ? FMT_24RGB : FMT_32RGB, scan0, &image)) {
        free(buf);
        return NULL;
    }
    Obj *o = new_obj(BITMAP);
    o->image = image;
    o->bits = buf;
    if (bits) *bits = buf;
    return image;
}

void *CreatePen(int style, int width, uint32_t color)
{
    Obj *o = new_obj(PEN);
    o->style = style & 15;
    o->width = width;
    o->color = color;
    return o;
}

typedef struct { uint32_t style, color; } LogBrush;

void *ExtCreatePen(int style, int width, const LogBrush *brush, int count, const void *styles)
{
    Obj *o = CreatePen(style, width, brush->color);
    o->flat = (style & 0xF00) == 0x200; /* PS_ENDCAP_FLAT */
    o->hollow = brush->style == 1;      /* BS_NULL */
    return o;
}

void *CreateSolidBrush(uint32_t color)
{
    Obj *o = new_obj(BRUSH);
    o->color = color;
    return o;
}

void *SelectObject(void *hdc, void *h)
{
    Obj *dc = get_dc(hdc), *o = find(h), *old;
    if (!dc || !h) return NULL;
    if (o && o->kind == PEN) { old = dc->pen; dc->pen = o; return old; }
    if (o && o->kind == BRUSH) { old = dc->brush; dc->brush = o; return old; }
    if (dc->kind != MEM_DC) return NULL;
    void *prev = dc->image ? dc->image : &stock_bitmap;
    dc->image = o == &stock_bitmap ? NULL : h; /* any other handle is a libgdiplus bitmap */
    return prev;
}

static void forget(Obj *dc, Obj *o)
{
    if (dc->pen == o) dc->pen = NULL;
    if (dc->brush == o) dc->brush = NULL;
}

int DeleteObject(void *h)
{
    Obj *o = find(h);
    if (!h || o == &stock_bitmap) return 0;
    if (o) { /* a pen or brush, taken out of the DCs that hold it */
        for (Obj *dc = objects; dc; dc = dc->next) forget(dc, o);
        for (int i = 0; i < 16; i++) forget(&gfx_dcs[i], o);
        unlink_obj(o);
        return 1;
    }
    for (Obj *dc = objects; dc; dc = dc->next)
        if (dc->kind == MEM_DC && dc->image == h) dc->image = NULL;
    GdipDisposeImage(h);
    if ((o = find_bitmap(h))) { free(o->bits); unlink_obj(o); }
    return 1;
}

int MoveToEx(void *hdc, int x, int y, int32_t *previous)
{
    Obj *dc = get_dc(hdc);
    if (!dc) return 0;
    if (previous) { previous[0] = dc->x; previous[1] = dc->y; }
    dc->x = x;
    dc->y = y;
    return 1;
}

int LineTo(void *hdc, int x, int y)
{
    Obj *dc = get_dc(hdc);
    uint32_t state;
    if (!dc) return 0;
    Obj *pen = dc->pen;
    GpGraphics *g = pen && (pen->style == 5 || pen->hollow) ? NULL : begin(dc, &state); /* PS_NULL */
    if (g) {
        void *gp = NULL;
        GdipCreatePen1(argb(pen ? pen->color : 0), pen && pen->width > 0 ? pen->width : 1, UNIT_PIXEL, &gp);
        int cap = pen && pen->flat ? 0 : 2; /* flat or round */
        GdipSetPenLineCap197819(gp, cap, cap, 0);
        if (pen && pen->style >= 1 && pen->style <= 4) GdipSetPenDashStyle(gp, pen->style);
        GdipDrawLineI(g, gp, dc->x, dc->y, x, y);
        GdipDeletePen(gp);
        end(dc, g, state);
    }
    dc->x = x;
    dc->y = y;
    return 1;
}

int SetROP2(void *hdc, int mode)
{
    Obj *dc = get_dc(hdc);
    int old = dc ? dc->rop2 : 0;
    if (dc) dc->rop2 = mode;
    return old;
}

int SetStretchBltMode(void *hdc, int mode)
{
    Obj *dc = get_dc(hdc);
    int old = dc ? dc->stretch : 0;
    if (dc) dc->stretch = mode;
    return old;
}

/* A DIB as its header describes it; row m is the m-th row in memory. */
typedef struct {
    const BitmapInfoHeader *bi;
    uint8_t *bits;
    const uint32_t *palette;
    int w, h, bpp, stride, topdown, rgb565;
} Dib;

static int dib_open(Dib *d, const BitmapInfoHeader *bi, const void *bits, int rows)
{
    d->bi = bi;
    d->bits = (uint8_t *)bits;
    d->w = bi->width;
    d->h = rows;
    d->bpp = bi->bitcount;
    d->topdown = bi->height < 0;
    d->stride = (d->w * d->bpp + 31) / 32 * 4;
    d->palette = (const uint32_t *)((const uint8_t *)bi + bi->size);
    d->rgb565 = bi->compression == 3 && d->palette[0] == 0xF800; /* BI_BITFIELDS */
    return bits && d->w > 0 && rows > 0 && (d->bpp == 1 || d->bpp == 4 || d->bpp == 8 || d->bpp == 16 || d->bpp == 24 || d->bpp == 32);
}

static uint32_t dib_get(const Dib *d, int x, int m)
{
    const uint8_t *row = d->bits + (size_t)m * d->stride;
    uint32_t v;
    switch (d->bpp) {
    case 1: return 0xFF000000 | d->palette[row[x >> 3] >> (7 - (x & 7)) & 1];
    case 4: return 0xFF000000 | d->palette[row[x >> 1] >> (x & 1 ? 0 : 4) & 15];
    case 8: return 0xFF000000 | d->palette[row[x]];
    case 16:
        v = row[2 * x] | row[2 * x + 1] << 8;
        if (d->rgb565) return 0xFF000000 | (v >> 11) * 255 / 31 << 16 | (v >> 5 & 63) * 255 / 63 << 8 | (v & 31) * 255 / 31;
        return 0xFF000000 | (v >> 10 & 31) * 255 / 31 << 16 | (v >> 5 & 31) * 255 / 31 << 8 | (v & 31) * 255 / 31;
    case 24: return 0xFF000000 | row[3 * x + 2] << 16 | row[3 * x + 1] << 8 | row[3 * x];
    default: return 0xFF000000 | row[4 * x + 2] << 16 | row[4 * x + 1] << 8 | row[4 * x];
    }
}

/* The memory row of the DIB row that stands y rows from the top. */
static int dib_row(const Dib *d, int y) { return d->topdown ? y : d->h - 1 - y; }

static void normalize(int *pos, int *size)
{
    if (*size < 0) { *pos += *size; *size = -*size; }
}

static int clamp(int v, int hi) { return v < 0 ? 0 : v > hi ? hi : v; }

int StretchDIBits(void *hdc, int xd, int yd, int wd, int hd, int xs, int ys, int ws, int hs,
                  const void *bits, const BitmapInfoHeader *bi, unsigned usage, unsigned rop)
{
    Obj *dc = get_dc(hdc);
    Dib d;
    if (!dc || !bi || !dib_open(&d, bi, bits, abs(bi->height))) return 0;
    int flipx = (ws < 0) != (wd < 0), flipy = (hs < 0) != (hd < 0);
    normalize(&xs, &ws);
    normalize(&ys, &hs);
    normalize(&xd, &wd);
    normalize(&yd, &hd);
    if (!ws || !hs || !wd || !hd) return 0;
    if (!d.topdown) ys = d.h - ys - hs; /* a bottom-up DIB counts ys from its bottom row */
    if (dc->kind == WIN_DC) return hs;
    /* HALFTONE smooths through libgdiplus; the other modes keep the nearest pixel, sampled here */
    int halftone = dc->stretch == 4, tw = halftone ? ws : wd, th = halftone ? hs : hd;
    GpImage *part = NULL;
    GpBitmapData lock;
    GpRect all = {0, 0, tw, th};
    if (GdipCreateBitmapFromScan0(tw, th, 0, FMT_32ARGB, NULL, &part)) return 0;
    GdipBitmapLockBits(part, &all, LOCK_RW, FMT_32ARGB, &lock);
    /* Source pixels outside the DIB are left undrawn (transparent here, drawn over the destination). */
    for (int j = 0; j < th; j++) {
        uint32_t *out = (uint32_t *)(lock.scan0 + (size_t)j * lock.stride);
        int sy = (int)((int64_t)j * hs / th), y = ys + (flipy ? hs - 1 - sy : sy), m = dib_row(&d, clamp(y, d.h - 1));
        for (int i = 0; i < tw; i++) {
            int sx = (int)((int64_t)i * ws / tw), x = xs + (flipx ? ws - 1 - sx : sx);
            out[i] = x < 0 || x >= d.w || y < 0 || y >= d.h ? 0 : dib_get(&d, x, m);
        }
    }
    GdipBitmapUnlockBits(part, &lock);
    uint32_t state;
    GpGraphics *g = begin(dc, &state);
    if (g) {
        GdipSetCompositingMode(g, 0); /* source over: the DIB's pixels are opaque */
        if (halftone) {
            GdipSetInterpolationMode(g, 6); /* high-quality bilinear */
            GdipSetPixelOffsetMode(g, 2);
        }
        GdipDrawImageRectRectI(g, part, xd, yd, wd, hd, 0, 0, tw, th, UNIT_PIXEL, NULL, NULL, NULL);
        end(dc, g, state);
    }
    GdipDisposeImage(part);
    return g ? hs : 0;
}

/* LOGPIXELSX (88) and LOGPIXELSY (90): the resolution of a Graphics' DC, 96 for the others; 0 for any other index. */
int GetDeviceCaps(void *hdc, int index)
{
    Obj *dc = get_dc(hdc);
    float dpi = 96;
    uint32_t state;
    if (!dc || (index != 88 && index != 90)) return 0;
    if (dc->kind == GFX_DC) {
        GpGraphics *g = begin(dc, &state);
        if (g) {
            if (index == 88) GdipGetDpiX(g, &dpi); else GdipGetDpiY(g, &dpi);
            end(dc, g, state);
        }
    }
    return (int)(dpi + 0.5f);
}

/* Copies (and scales) the source DC's bitmap; HALFTONE stretching smooths, the other modes keep the nearest pixel. */
int StretchBlt(void *hdst, int xd, int yd, int wd, int hd, void *hsrc, int xs, int ys, int ws, int hs, unsigned rop)
{
    Obj *dst = get_dc(hdst), *src = get_dc(hsrc);
    GpImage *image, *white = NULL, *part = NULL;
    uint32_t state, w = 0, h = 0;
    if (!dst || !src || wd <= 0 || hd <= 0 || ws <= 0 || hs <= 0) return 0;
    if (src->kind == WIN_DC) { /* the stand-in's windows are white */
        GpBitmapData lock;
        GpRect all = {0, 0, ws, hs};
        if (GdipCreateBitmapFromScan0(ws, hs, 0, FMT_32ARGB, NULL, &white)) return 0;
        GdipBitmapLockBits(white, &all, LOCK_RW, FMT_32ARGB, &lock);
        for (int j = 0; j < hs; j++) memset(lock.scan0 + (size_t)j * lock.stride, 0xFF, (size_t)ws * 4);
        GdipBitmapUnlockBits(white, &lock);
        image = white;
        xs = ys = 0;
    } else if (!(image = src->kind == MEM_DC ? src->image : NULL))
        return 0;
    /* The source part is cut out first: drawn with a source rectangle, libgdiplus takes a printed
     * page's destination in points, not in the page unit (pixels) set here. */
    GdipGetImageWidth(image, &w);
    GdipGetImageHeight(image, &h);
    if (xs || ys || ws != (int)w || hs != (int)h) {
        if (GdipCloneBitmapAreaI(xs, ys, ws, hs, FMT_32ARGB, image, &part)) return 0;
        image = part;
    }
    int ok = dst->kind == WIN_DC;
    GpGraphics *g = ok ? NULL : begin(dst, &state);
    if (g) {
        GdipSetCompositingMode(g, 1);
        if (dst->stretch == 4 && (ws != wd || hs != hd)) {
            GdipSetInterpolationMode(g, 6); /* high-quality bilinear */
            GdipSetPixelOffsetMode(g, 2);
        }
        GdipSetClipRectI(g, xd, yd, wd, hd, 0); /* the copying paint leaves the rest of the DC alone */
        ok = GdipDrawImageRectI(g, image, xd, yd, wd, hd) == 0;
        end(dst, g, state);
    }
    if (white) GdipDisposeImage(white);
    if (part) GdipDisposeImage(part);
    return ok;
}

int BitBlt(void *hdst, int xd, int yd, int w, int h, void *hsrc, int xs, int ys, unsigned rop)
{
    return StretchBlt(hdst, xd, yd, w, h, hsrc, xs, ys, w, h, rop);
}

/* Locks a bitmap's pixels as 32bpp ARGB; the caller unlocks. */
static int lock_argb(GpImage *image, GpBitmapData *lock, uint32_t *w, uint32_t *h)
{
    if (!image || GdipGetImageWidth(image, w) || GdipGetImageHeight(image, h)) return 0;
    GpRect all = {0, 0, *w, *h};
    return GdipBitmapLockBits(image, &all, LOCK_RW, FMT_32ARGB, lock) == 0;
}

int ExtFloodFill(void *hdc, int x, int y, uint32_t color, unsigned type)
{
    Obj *dc = get_dc(hdc);
    GpBitmapData lock;
    uint32_t w, h;
    if (!dc || dc->kind != MEM_DC || !lock_argb(dc->image, &lock, &w, &h)) return 0;
    uint32_t key = argb(color) & 0xFFFFFF, fill = argb(dc->brush ? dc->brush->color : 0xFFFFFF);
#define PIXEL(px, py) ((uint32_t *)(lock.scan0 + (size_t)(py) * lock.stride))[px]
#define INSIDE(px, py) ((type == 1) == ((PIXEL(px, py) & 0xFFFFFF) == key)) /* FLOODFILLSURFACE : FLOODFILLBORDER */
    int ok = x >= 0 && y >= 0 && x < (int)w && y < (int)h && INSIDE(x, y);
    uint8_t *seen = ok ? calloc(w, h) : NULL;
    size_t n = 0, cap = 1024;
    int *stack = seen ? malloc(sizeof(int) * cap) : NULL;
    if (stack) {
        stack[n++] = x;
        stack[n++] = y;
        seen[(size_t)y * w + x] = 1;
        while (n) {
            int py = stack[--n], px = stack[--n];
            PIXEL(px, py) = fill;
            int nx[4] = {px - 1, px + 1, px, px}, ny[4] = {py, py, py - 1, py + 1};
            for (int k = 0; k < 4; k++)
                if (nx[k] >= 0 && ny[k] >= 0 && nx[k] < (int)w && ny[k] < (int)h && !seen[(size_t)ny[k] * w + nx[k]] && INSIDE(nx[k], ny[k])) {
                    seen[(size_t)ny[k] * w + nx[k]] = 1;
                    if (n + 2 > cap) stack = realloc(stack, sizeof(int) * (cap *= 2));
                    stack[n++] = nx[k];
                    stack[n++] = ny[k];
                }
        }
    } else
        ok = 0;
    free(seen);
    free(stack);
    GdipBitmapUnlockBits(dc->image, &lock);
    return ok;
}

int SetICMProfileA(void *hdc, const char *path)
{
    Obj *dc = get_dc(hdc);
    cmsHPROFILE p = dc && path ? cmsOpenProfileFromFile(path, "r") : NULL;
    if (!p) return 0;
    if (dc->profile) cmsCloseProfile(dc->profile);
    dc->profile = p;
    return 1;
}

int SetICMMode(void *hdc, int mode)
{
    Obj *dc = get_dc(hdc);
    if (!dc) return 0;
    if (mode == 3) return dc->icm; /* ICM_QUERY */
    if (mode == 2 && !dc->profile) return 0;
    if (mode == 1 || mode == 2) dc->icm = mode;
    return 1;
}

int SetDIBits(void *hdc, GpImage *image, unsigned start, unsigned lines, const void *bits, const BitmapInfoHeader *bi, unsigned usage)
{
    Obj *dc = get_dc(hdc);
    GpBitmapData lock;
    uint32_t w, h;
    Dib d;
    if (!bi || !dib_open(&d, bi, bits, lines) || !lock_argb(image, &lock, &w, &h)) return 0;
    cmsHPROFILE srgb = NULL;
    cmsHTRANSFORM t = NULL;
    if (dc && dc->icm == 2 && dc->profile) {
        srgb = cmsCreate_sRGBProfile();
        t = cmsCreateTransform(srgb, TYPE_BGRA_8, dc->profile, TYPE_BGRA_8, INTENT_PERCEPTUAL, cmsFLAGS_COPY_ALPHA);
    }
    int done = 0;
    for (unsigned k = 0; k < lines && (!srgb || t); k++) {
        int y = d.topdown ? (int)(start + k) : (int)h - 1 - (int)(start + k); /* scan lines count from the DIB's first row */
        if (y < 0 || y >= (int)h) continue;
        uint32_t *out = (uint32_t *)(lock.scan0 + (size_t)y * lock.stride);
        for (int x = 0; x < d.w && x < (int)w; x++) out[x] = dib_get(&d, x, k);
        if (t) cmsDoTransform(t, out, out, d.w < (int)w ? d.w : w);
        done++;
    }
    GdipBitmapUnlockBits(image, &lock);
    if (t) cmsDeleteTransform(t);
    if (srgb) cmsCloseProfile(srgb);
    return done;
}

int GetDIBits(void *hdc, GpImage *image, unsigned start, unsigned lines, void *bits, BitmapInfoHeader *bi, unsigned usage)
{
    GpBitmapData lock;
    uint32_t w, h;
    if (!bi || !lock_argb(image, &lock, &w, &h)) return 0;
    if (!bits) { /* only the size */
        GdipBitmapUnlockBits(image, &lock);
        if (!bi->bitcount) bi->bitcount = 32;
        bi->width = w;
        bi->height = h;
        bi->planes = 1;
        bi->sizeimage = (w * bi->bitcount + 31) / 32 * 4 * h;
        return h;
    }
    int bpp = bi->bitcount, stride = (bi->width * bpp + 31) / 32 * 4, done = 0;
    for (unsigned k = 0; (bpp == 24 || bpp == 32) && k < lines; k++) {
        int y = bi->height < 0 ? (int)(start + k) : (int)h - 1 - (int)(start + k);
        if (y < 0 || y >= (int)h) continue;
        const uint32_t *in = (const uint32_t *)(lock.scan0 + (size_t)y * lock.stride);
        uint8_t *out = (uint8_t *)bits + (size_t)k * stride;
        for (int x = 0; x < bi->width && x < (int)w; x++) {
            out[x * bpp / 8] = in[x];
            out[x * bpp / 8 + 1] = in[x] >> 8;
            out[x * bpp / 8 + 2] = in[x] >> 16;
            if (bpp == 32) out[x * 4 + 3] = 0;
        }
        done++;
    }
    GdipBitmapUnlockBits(image, &lock);
    return done;
}
