/* Stand-in for the vendor's PDF plug-in TorreZo.NET.pdf.gdpdfplug.dll (the GDPDFPLUG_* calls of
 * App.Rendering.PdfNative), which can't be had here. It hands the work on to Debian's poppler-glib
 * and cairo: opening (with a password), page sizes, rendering into the caller's 32bpp premultiplied
 * ARGB buffer, text with word boxes, metadata and the document information.
 * One document is current at a time (SetNativePDF/GetNativePDF), and in it one selected page.
 * Strings are UTF-8 (what Mono reads as ANSI) and owned here until the next call of the same kind.
 * The licence call always refuses. poppler-glib tells a page's rotation only through its size, so
 * PageRotation reports 90 for a page turned a quarter and 0 otherwise. */
#include <poppler.h>
#include <cairo.h>
#include <math.h>
#include <string.h>

typedef struct {
    char *uri;
    PopplerDocument *doc; /* NULL while a password is still needed */
    PopplerPage *page;
} PdfDoc;

static GPtrArray *docs; /* handle h is docs[h - 1] */
static int current;
static char *text_buf, *meta_buf, *desc_buf;

static PdfDoc *cur(void)
{
    return docs && current > 0 && current <= (int)docs->len ? g_ptr_array_index(docs, current - 1) : NULL;
}

static char *keep(char **buf, char *s)
{
    g_free(*buf);
    *buf = s ? s : g_strdup("");
    return *buf;
}

int GDPDFPLUG_SetLicenseNumber(char *key)
{
    return 0;
}

int GDPDFPLUG_SetMainApp(int app)
{
    return 1;
}

int GDPDFPLUG_LoadFromFile(char *path)
{
    char *abs = g_canonicalize_filename(path, NULL);
    char *uri = g_filename_to_uri(abs, NULL, NULL);
    GError *err = NULL;
    PopplerDocument *doc = uri ? poppler_document_new_from_file(uri, NULL, &err) : NULL;
    g_free(abs);
    if (!doc && !(err && g_error_matches(err, POPPLER_ERROR, POPPLER_ERROR_ENCRYPTED))) {
        g_clear_error(&err);
        g_free(uri);
        return 0;
    }
    g_clear_error(&err);
    PdfDoc *d = g_new0(PdfDoc, 1);
    d->uri = uri;
    d->doc = doc;
    if (!docs)
        docs = g_ptr_array_new();
    g_ptr_array_add(docs, d);
    current = docs->len;
    return 1;
}

int GDPDFPLUG_Close(int h)
{
    if (!docs || h <= 0 || h > (int)docs->len || !g_ptr_array_index(docs, h - 1))
        return 0;
    PdfDoc *d = g_ptr_array_index(docs, h - 1);
    g_clear_object(&d->page);
    g_clear_object(&d->doc);
    g_free(d->uri);
    g_free(d);
    g_ptr_array_index(docs, h - 1) = NULL;
    if (current == h)
        current = 0;
    return 1;
}

int GDPDFPLUG_SetNativePDF(int h)
{
    if (!docs || h <= 0 || h > (int)docs->len || !g_ptr_array_index(docs, h - 1))
        return 0;
    current = h;
    return 1;
}

int GDPDFPLUG_GetNativePDF(void)
{
    return cur() ? current : 0;
}

int GDPDFPLUG_HasEncryption(void)
{
    PdfDoc *d = cur();
    return d && !d->doc;
}

int GDPDFPLUG_SetPassword(char *password)
{
    PdfDoc *d = cur();
    if (!d)
        return 0;
    if (!d->doc)
        d->doc = poppler_document_new_from_file(d->uri, password, NULL);
    return d->doc != NULL;
}

int GDPDFPLUG_Unencrypt(void)
{
    PdfDoc *d = cur();
    return d && d->doc;
}

int GDPDFPLUG_PageCount(void)
{
    PdfDoc *d = cur();
    return d && d->doc ? poppler_document_get_n_pages(d->doc) : 0;
}

int GDPDFPLUG_SelectPage(int page)
{
    PdfDoc *d = cur();
    if (!d || !d->doc || page < 1 || page > poppler_document_get_n_pages(d->doc))
        return 0;
    if (!d->page || poppler_page_get_index(d->page) != page - 1) {
        g_clear_object(&d->page);
        d->page = poppler_document_get_page(d->doc, page - 1);
    }
    return d->page != NULL;
}

static PopplerPage *page(void)
{
    PdfDoc *d = cur();
    return d ? d->page : NULL;
}

/* The crop box is the page before its rotation; poppler_page_get_size gives it rotated. */
static void page_box(double *w, double *h)
{
    PopplerRectangle r = { 0 };
    *w = *h = 0;
    if (page()) {
        poppler_page_get_crop_box(page(), &r);
        *w = fabs(r.x2 - r.x1);
        *h = fabs(r.y2 - r.y1);
    }
}

double GDPDFPLUG_PageWidth(void)
{
    double w, h;
    page_box(&w, &h);
    return w;
}

double GDPDFPLUG_PageHeight(void)
{
    double w, h;
    page_box(&w, &h);
    return h;
}

int GDPDFPLUG_PageRotation(void)
{
    double w, h, rw, rh;
    page_box(&w, &h);
    if (!page())
        return 0;
    poppler_page_get_size(page(), &rw, &rh);
    return rw != w && fabs(rw - h) < 0.01 ? 90 : 0;
}

/* Pixels for inches * dpi as the caller counts them: a fraction is rounded up, never below 1. */
static int pixels(double inches, int dpi)
{
    double v = inches * dpi;
    int n = floor(v) == v ? (int)v : (int)floor(v) + 1;
    return n < 1 ? 1 : n;
}

/* Draws page (1-based) of the current document into bits, a width * height 32bpp premultiplied
 * ARGB buffer sized as PdfNative.RenderPageToBitmap sizes it, turned by view_rotation degrees
 * clockwise on top of the page's own rotation. form_fields draws the form fields too. */
int GDPDFPLUG_RasterizeEX(int dpi, int page_no, unsigned char *bits, double view_rotation, int form_fields)
{
    if (!bits || dpi <= 0 || !GDPDFPLUG_SelectPage(page_no))
        return 0;
    int view = (((int)lround(view_rotation) % 360) + 360) % 360;
    double w = GDPDFPLUG_PageWidth() / 72, h = GDPDFPLUG_PageHeight() / 72, t;
    if (view == 90 || view == 270) {
        t = w; w = h; h = t;
    }
    if (GDPDFPLUG_PageRotation() == 90) {
        t = w; w = h; h = t;
    }
    int width = pixels(w, dpi), height = pixels(h, dpi);
    double pw, ph; /* the page as poppler draws it, with its own rotation */
    poppler_page_get_size(page(), &pw, &ph);

    cairo_surface_t *s = cairo_image_surface_create_for_data(bits, CAIRO_FORMAT_ARGB32, width, height, width * 4);
    cairo_t *cr = cairo_create(s);
    cairo_set_source_rgb(cr, 1, 1, 1);
    cairo_paint(cr);
    cairo_scale(cr, dpi / 72.0, dpi / 72.0);
    if (view == 90)
        cairo_translate(cr, ph, 0);
    else if (view == 180)
        cairo_translate(cr, pw, ph);
    else if (view == 270)
        cairo_translate(cr, 0, pw);
    cairo_rotate(cr, view * G_PI / 180);
    if (form_fields)
        poppler_page_render(page(), cr);
    else
        poppler_page_render_for_printing_with_options(page(), cr, POPPLER_PRINT_MARKUP_ANNOTS);
    int ok = cairo_status(cr) == CAIRO_STATUS_SUCCESS;
    cairo_destroy(cr);
    cairo_surface_flush(s);
    cairo_surface_destroy(s);
    return ok ? 1 : 0;
}

static void add_number(GString *out, double v)
{
    char buf[G_ASCII_DTOSTR_BUF_SIZE];
    g_string_append(out, g_ascii_formatd(buf, sizeof buf, "%.2f", v));
    g_string_append(out, "|||");
}

static void add_word(GString *out, GString *word, PopplerRectangle *r)
{
    if (!word->len)
        return;
    /* the box's corners in points from the top left: lower left, lower right, upper right, upper left */
    double v[8] = { r->x1, r->y2, r->x2, r->y2, r->x2, r->y1, r->x1, r->y1 };
    for (int i = 0; i < 8; i++)
        add_number(out, v[i]);
    g_string_append_len(out, word->str, word->len);
    g_string_append(out, "\r\n");
    g_string_truncate(word, 0);
}

/* The selected page's words, one record a line: eight corner numbers and the word, joined by "|||". */
char *GDPDFPLUG_GetText(void)
{
    PopplerRectangle *rects = NULL, box = { 0 };
    guint n = 0;
    if (!page())
        return keep(&text_buf, NULL);
    char *text = poppler_page_get_text(page());
    GString *out = g_string_new(NULL), *word = g_string_new(NULL);
    if (text && poppler_page_get_text_layout(page(), &rects, &n)) {
        guint i = 0;
        for (const char *p = text; *p && i < n; p = g_utf8_next_char(p), i++) {
            gunichar c = g_utf8_get_char(p);
            if (g_unichar_isspace(c)) {
                add_word(out, word, &box);
                continue;
            }
            if (!word->len)
                box = rects[i];
            box.x1 = MIN(box.x1, rects[i].x1);
            box.y1 = MIN(box.y1, rects[i].y1);
            box.x2 = MAX(box.x2, rects[i].x2);
            box.y2 = MAX(box.y2, rects[i].y2);
            g_string_append_unichar(word, c);
        }
        add_word(out, word, &box);
    }
    g_free(rects);
    g_free(text);
    g_string_free(word, TRUE);
    return keep(&text_buf, g_string_free(out, FALSE));
}

char *GDPDFPLUG_GetMetadata(void)
{
    PdfDoc *d = cur();
    return keep(&meta_buf, d && d->doc ? poppler_document_get_metadata(d->doc) : NULL);
}

static char *date(GDateTime *t)
{
    char *s = t ? g_date_time_format(t, "%Y-%m-%d %H:%M:%S") : NULL;
    if (t)
        g_date_time_unref(t);
    return s;
}

/* 0 version, 1 author, 2 title, 3 subject, 4 keywords, 5 creator, 6 producer, 7 created, 8 modified */
char *GDPDFPLUG_GetDescription(int what)
{
    PdfDoc *d = cur();
    PopplerDocument *doc = d ? d->doc : NULL;
    guint major = 0, minor = 0;
    if (!doc)
        return keep(&desc_buf, NULL);
    switch (what) {
    case 0:
        poppler_document_get_pdf_version(doc, &major, &minor);
        return keep(&desc_buf, g_strdup_printf("%u.%u", major, minor));
    case 1: return keep(&desc_buf, poppler_document_get_author(doc));
    case 2: return keep(&desc_buf, poppler_document_get_title(doc));
    case 3: return keep(&desc_buf, poppler_document_get_subject(doc));
    case 4: return keep(&desc_buf, poppler_document_get_keywords(doc));
    case 5: return keep(&desc_buf, poppler_document_get_creator(doc));
    case 6: return keep(&desc_buf, poppler_document_get_producer(doc));
    case 7: return keep(&desc_buf, date(poppler_document_get_creation_date_time(doc)));
    case 8: return keep(&desc_buf, date(poppler_document_get_modification_date_time(doc)));
    }
    return keep(&desc_buf, NULL);
}
