/* Stand-in for wininet.dll, the Windows Internet client library, which Linux does not have.
 * Only the calls that App.Rendering.WinInetApi declares and the TorreZo code reaches: a session,
 * an HTTP or FTP connection, HTTP requests (plain and with a body written in parts), their status
 * and Content-Length, reading the body, FTP get and put of whole files, a few options.
 * The transfers are done by libcurl. Handles are small positive ints (the C# side declares them
 * as int), never reused. A failing call returns 0 and leaves the WinInet error code in errno,
 * which Mono hands to Marshal.GetLastWin32Error for imports declared with SetLastError. */
#include <curl/curl.h>
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

enum { SESSION = 1, CONNECT, REQUEST };
enum { SERVICE_FTP = 1, SERVICE_HTTP = 3 };
#define FLAG_PASSIVE 0x08000000
#define FLAG_SECURE 0x00800000
#define QUERY_FLAG_NUMBER 0x20000000
#define QUERY_CONTENT_LENGTH 5
#define QUERY_STATUS_CODE 19
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_INVALID_HANDLE 6
#define ERROR_FILE_EXISTS 80
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INTERNET_TIMEOUT 12002
#define ERROR_INTERNET_EXTENDED_ERROR 12003
#define ERROR_INTERNET_NAME_NOT_RESOLVED 12007
#define ERROR_INTERNET_INCORRECT_PASSWORD 12014
#define ERROR_INTERNET_CONNECTION_ABORTED 12030
#define ERROR_INTERNET_CANNOT_CONNECT 12029
#define ERROR_HTTP_HEADER_NOT_FOUND 12150
#define ERROR_INTERNET_INCORRECT_HANDLE_STATE 12019

typedef struct Inet {
    int kind, parent, service, flags, port, access;
    long timeout_ms;
    char *agent, *proxy, *host, *user, *pass, *verb, *path;
    CURL *curl;                 /* CONNECT: one easy handle, so its connection is reused */
    struct curl_slist *headers; /* REQUEST: added headers */
    unsigned char *body;        /* REQUEST: the response body, or the data written before HttpEndRequest */
    size_t len, pos;
    long status;
    curl_off_t content_length;
    int sent;
} Inet;

/* INTERNET_BUFFERS as App.Rendering.WinInetApi declares it: ten 32-bit fields. */
typedef struct {
    int dwStructSize, Next, lpcszHeader, dwHeadersLength, dwHeadersTotal, lpvBuffer, dwBufferLength,
        dwBufferTotal, dwOffsetLow, dwOffsetHigh;
} InternetBuffers;

static Inet **table;
static int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int fail(int code) { errno = code; return 0; }

static char *dup_or_null(const char *s) { return s && *s ? strdup(s) : NULL; }

static int add(Inet *h)
{
    pthread_mutex_lock(&lock);
    if (count == 0)
        curl_global_init(CURL_GLOBAL_ALL);
    Inet **t = realloc(table, (count + 1) * sizeof *t);
    int id = 0;
    if (t) {
        table = t;
        table[count++] = h;
        id = count;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

static Inet *get(int id, int kind)
{
    pthread_mutex_lock(&lock);
    Inet *h = id > 0 && id <= count ? table[id - 1] : NULL;
    pthread_mutex_unlock(&lock);
    if (h && kind && h->kind != kind)
        h = NULL;
    if (!h)
        errno = ERROR_INVALID_HANDLE;
    return h;
}

static int map_curl_error(CURLcode rc)
{
    switch (rc) {
    case CURLE_COULDNT_CONNECT: return ERROR_INTERNET_CANNOT_CONNECT;
    case CURLE_COULDNT_RESOLVE_HOST: return ERROR_INTERNET_NAME_NOT_RESOLVED;
    case CURLE_OPERATION_TIMEDOUT: return ERROR_INTERNET_TIMEOUT;
    case CURLE_LOGIN_DENIED: return ERROR_INTERNET_INCORRECT_PASSWORD;
    case CURLE_RECV_ERROR: case CURLE_SEND_ERROR: case CURLE_GOT_NOTHING: case CURLE_PARTIAL_FILE:
        return ERROR_INTERNET_CONNECTION_ABORTED;
    default: return ERROR_INTERNET_EXTENDED_ERROR; /* the server refused (an FTP 550, ...) */
    }
}

/* Resets the connection's easy handle for one transfer of path (spaces escaped) on it. */
static CURL *prepare(Inet *c, const char *path)
{
    Inet *s = get(c->parent, SESSION);
    CURL *curl = c->curl;
    curl_easy_reset(curl);
    const char *scheme = c->service == SERVICE_FTP ? "ftp" : (c->flags & FLAG_SECURE) ? "https" : "http";
    size_t n = strlen(c->host) + (path ? 3 * strlen(path) : 0) + 32;
    char *url = malloc(n), *p;
    p = url + snprintf(url, n, "%s://%s:%d/", scheme, c->host, c->port);
    for (const char *q = path ? path + (*path == '/') : ""; *q; q++)
        p += *q == ' ' ? sprintf(p, "%%20") : sprintf(p, "%c", *q);
    curl_easy_setopt(curl, CURLOPT_URL, url);
    free(url);
    if (c->user)
        curl_easy_setopt(curl, CURLOPT_USERNAME, c->user);
    if (c->pass)
        curl_easy_setopt(curl, CURLOPT_PASSWORD, c->pass);
    if (s && s->agent)
        curl_easy_setopt(curl, CURLOPT_USERAGENT, s->agent);
    if (s && s->access == 1) /* INTERNET_OPEN_TYPE_DIRECT */
        curl_easy_setopt(curl, CURLOPT_PROXY, "");
    else if (s && s->access == 3 && s->proxy)
        curl_easy_setopt(curl, CURLOPT_PROXY, s->proxy);
    long timeout = c->timeout_ms ? c->timeout_ms : s ? s->timeout_ms : 0;
    if (timeout) {
        curl_easy_setopt(curl, CURLOPT_CONNECTTIMEOUT_MS, timeout);
        curl_easy_setopt(curl, CURLOPT_LOW_SPEED_LIMIT, 1L);
        curl_easy_setopt(curl, CURLOPT_LOW_SPEED_TIME, (timeout + 999) / 1000);
    }
    if (c->service == SERVICE_FTP && !(c->flags & FLAG_PASSIVE))
        curl_easy_setopt(curl, CURLOPT_FTPPORT, "-");
    curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
    curl_easy_setopt(curl, CURLOPT_NOSIGNAL, 1L);
    return curl;
}

int InternetOpenA(const char *agent, int access, const char *proxy, const char *bypass, int flags)
{
    Inet *h = calloc(1, sizeof *h);
    h->kind = SESSION;
    h->access = access;
    h->agent = dup_or_null(agent);
    h->proxy = dup_or_null(proxy);
    return add(h);
}

/* HTTP connects on the first request, as WinInet does; FTP connects and logs in here. */
int InternetConnectA(int session, const char *host, unsigned short port, const char *user, const char *pass,
                     int service, int flags, int context)
{
    if (!get(session, SESSION))
        return 0;
    if (!host || !*host || (service != SERVICE_FTP && service != SERVICE_HTTP))
        return fail(ERROR_INTERNET_EXTENDED_ERROR);
    Inet *c = calloc(1, sizeof *c);
    c->kind = CONNECT;
    c->parent = session;
    c->service = service;
    c->flags = flags;
    c->port = port ? port : service == SERVICE_FTP ? 21 : (flags & FLAG_SECURE) ? 443 : 80;
    c->host = strdup(host);
    c->user = dup_or_null(user);
    c->pass = dup_or_null(pass);
    c->curl = curl_easy_init();
    if (service == SERVICE_FTP) {
        if (!c->user)
            c->user = strdup("anonymous");
        CURL *curl = prepare(c, NULL);
        curl_easy_setopt(curl, CURLOPT_NOBODY, 1L);
        CURLcode rc = curl_easy_perform(curl);
        if (rc != CURLE_OK) {
            curl_easy_cleanup(c->curl);
            free(c->host); free(c->user); free(c->pass); free(c);
            return fail(map_curl_error(rc));
        }
    }
    return add(c);
}

int InternetCloseHandle(int id)
{
    Inet *h = get(id, 0);
    if (!h)
        return 0;
    pthread_mutex_lock(&lock);
    table[id - 1] = NULL;
    pthread_mutex_unlock(&lock);
    if (h->curl)
        curl_easy_cleanup(h->curl);
    curl_slist_free_all(h->headers);
    free(h->agent); free(h->proxy); free(h->host); free(h->user); free(h->pass);
    free(h->verb); free(h->path); free(h->body); free(h);
    return 1;
}

/* Timeouts (2, 5, 6: milliseconds in a 4-byte value) and the user name and password (28, 29). */
int InternetSetOptionA(int id, int option, const void *value, int length)
{
    Inet *h = get(id, 0);
    if (!h)
        return 0;
    if ((option == 2 || option == 5 || option == 6) && value && length >= 4) {
        h->timeout_ms = *(const unsigned int *)value;
    } else if ((option == 28 || option == 29) && value) {
        char **field = option == 28 ? &h->user : &h->pass;
        free(*field);
        *field = strndup(value, length > 0 ? (size_t)length : strlen(value));
    } else {
        return fail(12018); /* ERROR_INTERNET_INVALID_OPTION */
    }
    return 1;
}

/* The accept-types list cannot cross as the int the C# side declares; callers add an Accept header. */
int HttpOpenRequestA(int connect, const char *verb, const char *object, const char *version, const char *referrer,
                     int *accept_types, int flags, int context)
{
    Inet *c = get(connect, CONNECT);
    if (!c)
        return 0;
    if (c->service != SERVICE_HTTP)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    Inet *r = calloc(1, sizeof *r);
    r->kind = REQUEST;
    r->parent = connect;
    r->flags = flags;
    r->verb = strdup(verb && *verb ? verb : "GET");
    r->path = strdup(object && *object ? object : "/");
    r->content_length = -1;
    if (referrer && *referrer) {
        char line[1024];
        snprintf(line, sizeof line, "Referer: %s", referrer);
        r->headers = curl_slist_append(r->headers, line);
    }
    return add(r);
}

/* Adds the CRLF-separated header lines of text (length -1: up to its NUL). */
static void add_headers(Inet *r, const char *text, int length)
{
    if (!text)
        return;
    size_t n = length < 0 ? strlen(text) : (size_t)length;
    char *copy = strndup(text, n), *save = NULL;
    for (char *line = strtok_r(copy, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
        r->headers = curl_slist_append(r->headers, line);
    free(copy);
}

int HttpAddRequestHeadersA(int request, const char *headers, int length, int modifiers)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    add_headers(r, headers, length);
    return 1;
}

static size_t collect(char *data, size_t size, size_t n, void *user)
{
    Inet *r = user;
    size_t add = size * n;
    unsigned char *b = realloc(r->body, r->len + add);
    if (!b)
        return 0;
    memcpy(b + r->len, data, add);
    r->body = b;
    r->len += add;
    return add;
}

/* Sends the request with body data (may be NULL) and keeps the whole response for InternetReadFile. */
static int perform(Inet *r, const void *data, size_t length)
{
    Inet *c = get(r->parent, CONNECT);
    if (!c)
        return 0;
    CURL *curl = prepare(c, r->path);
    if (strcmp(r->verb, "HEAD") == 0)
        curl_easy_setopt(curl, CURLOPT_NOBODY, 1L);
    else if (data || strcmp(r->verb, "POST") == 0 || strcmp(r->verb, "PUT") == 0) {
        curl_easy_setopt(curl, CURLOPT_POSTFIELDSIZE_LARGE, (curl_off_t)length);
        curl_easy_setopt(curl, CURLOPT_COPYPOSTFIELDS, data ? data : "");
    }
    if (strcmp(r->verb, "GET") != 0 && strcmp(r->verb, "HEAD") != 0 && strcmp(r->verb, "POST") != 0)
        curl_easy_setopt(curl, CURLOPT_CUSTOMREQUEST, r->verb);
    curl_easy_setopt(curl, CURLOPT_HTTPHEADER, r->headers);
    curl_easy_setopt(curl, CURLOPT_WRITEFUNCTION, collect);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, r);
    free(r->body);
    r->body = NULL;
    r->len = r->pos = 0;
    CURLcode rc = curl_easy_perform(curl);
    if (rc != CURLE_OK)
        return fail(map_curl_error(rc));
    curl_easy_getinfo(curl, CURLINFO_RESPONSE_CODE, &r->status);
    curl_easy_getinfo(curl, CURLINFO_CONTENT_LENGTH_DOWNLOAD_T, &r->content_length);
    r->sent = 1;
    return 1;
}

int HttpSendRequestA(int request, const char *headers, int headers_length, const void *optional, int optional_length)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    add_headers(r, headers, headers_length);
    return perform(r, optional_length > 0 ? optional : NULL, optional_length > 0 ? optional_length : 0);
}

/* Starts a request whose body the caller writes with InternetWriteFile; HttpEndRequestA sends it. */
int HttpSendRequestExA(int request, InternetBuffers *in, int out, int flags, int context)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    free(r->body);
    r->body = NULL;
    r->len = r->pos = 0;
    r->sent = 0;
    return 1;
}

int InternetWriteFile(int request, const void *data, int length, int *written)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    if (r->sent)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    if (written)
        *written = 0;
    if (length > 0 && !collect((char *)data, 1, length, r))
        return fail(8); /* ERROR_NOT_ENOUGH_MEMORY */
    if (written)
        *written = length > 0 ? length : 0;
    return 1;
}

int HttpEndRequestA(int request, int out, int flags, int context)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    if (r->sent)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    unsigned char *data = r->body;
    size_t length = r->len;
    r->body = NULL;
    int ok = perform(r, data ? data : (const void *)"", length);
    int code = errno;
    free(data);
    errno = code;
    return ok;
}

/* Status code and Content-Length; with HTTP_QUERY_FLAG_NUMBER the value is a 4-byte integer, else text. */
int HttpQueryInfoA(int request, int info, void *buffer, int *length, int *index)
{
    Inet *r = get(request, REQUEST);
    if (!r)
        return 0;
    if (!r->sent)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    long long value;
    switch (info & 0xFFFF) {
    case QUERY_STATUS_CODE: value = r->status; break;
    case QUERY_CONTENT_LENGTH:
        if (r->content_length < 0)
            return fail(ERROR_HTTP_HEADER_NOT_FOUND);
        value = r->content_length;
        break;
    default: return fail(ERROR_HTTP_HEADER_NOT_FOUND);
    }
    if (!length)
        return fail(87); /* ERROR_INVALID_PARAMETER */
    if (info & QUERY_FLAG_NUMBER) {
        if (*length < 4 || !buffer) {
            *length = 4;
            return fail(ERROR_INSUFFICIENT_BUFFER);
        }
        *(int *)buffer = (int)value;
        *length = 4;
    } else {
        char text[24];
        int n = snprintf(text, sizeof text, "%lld", value);
        if (*length <= n || !buffer) {
            *length = n + 1;
            return fail(ERROR_INSUFFICIENT_BUFFER);
        }
        memcpy(buffer, text, n + 1);
        *length = n;
    }
    return 1;
}

/* Copies the next part of the response body; 0 bytes read with success is the end. */
int InternetReadFile(int request, void *buffer, int size, int *read)
{
    Inet *r = get(request, REQUEST);
    if (!r || !read)
        return 0;
    if (!r->sent)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    size_t n = r->len - r->pos;
    if (size >= 0 && n > (size_t)size)
        n = size;
    if (n)
        memcpy(buffer, r->body + r->pos, n);
    r->pos += n;
    *read = (int)n;
    return 1;
}

int FtpGetFileA(int connect, const char *remote, const char *local, int fail_if_exists, int attributes, int flags,
                int context)
{
    Inet *c = get(connect, CONNECT);
    if (!c)
        return 0;
    if (c->service != SERVICE_FTP || !remote || !local)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    if (fail_if_exists && access(local, F_OK) == 0)
        return fail(ERROR_FILE_EXISTS);
    FILE *f = fopen(local, "wb");
    if (!f)
        return fail(ERROR_PATH_NOT_FOUND);
    CURL *curl = prepare(c, remote);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, f);
    curl_easy_setopt(curl, CURLOPT_TRANSFERTEXT, (long)((flags & 3) == 1)); /* FTP_TRANSFER_TYPE_ASCII */
    CURLcode rc = curl_easy_perform(curl);
    fclose(f);
    if (rc != CURLE_OK) {
        unlink(local);
        return fail(map_curl_error(rc));
    }
    return 1;
}

int FtpPutFileA(int connect, const char *local, const char *remote, int flags, int context)
{
    Inet *c = get(connect, CONNECT);
    if (!c)
        return 0;
    if (c->service != SERVICE_FTP || !remote || !local)
        return fail(ERROR_INTERNET_INCORRECT_HANDLE_STATE);
    FILE *f = fopen(local, "rb");
    if (!f)
        return fail(ERROR_FILE_NOT_FOUND);
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    CURL *curl = prepare(c, remote);
    curl_easy_setopt(curl, CURLOPT_UPLOAD, 1L);
    curl_easy_setopt(curl, CURLOPT_READDATA, f);
    curl_easy_setopt(curl, CURLOPT_INFILESIZE_LARGE, (curl_off_t)size);
    curl_easy_setopt(curl, CURLOPT_TRANSFERTEXT, (long)((flags & 3) == 1));
    CURLcode rc = curl_easy_perform(curl);
    fclose(f);
    return rc == CURLE_OK ? 1 : fail(map_curl_error(rc));
}
