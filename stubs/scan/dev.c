/* Stand-in for the native scan library's Dev_* functions (DevDevice, ExTools, FlashFileIndex): the device's flash, EEPROM and calibrations kept per device folder for the run; image work on the pixels handed in. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <sys/stat.h>
#include <tesseract/capi.h>
#include <leptonica/allheaders.h>
#include <stb/stb_image.h>
#include <stb/stb_image_write.h>
#include "stub.h"

#define FAIL 1
#define NOT_GOOD 3
#define BAD_ARG 7
#define NRES 3
#define NLIGHT 5
#define NCOL (NRES * NLIGHT * 2 * 3)
/* Flash file index: magic, then NFILES entries of a 32-byte name, offset and size; data after it. */
#define NFILES 32
#define ENTRY 40
#define DATA0 (4 + NFILES * ENTRY)

typedef void (*prox_fn)(int threshold, int interval, int proximity, int lux);
typedef void (*dsm_fn)(const char *message);
typedef struct { int w, h; unsigned char *rgb; } img;
typedef struct { char *data; int len; uint16_t val[NRES][NLIGHT][7]; } sensor;
typedef struct eep { struct eep *next; uint16_t key; uint32_t len; unsigned char *buf; } eep;
typedef struct dev {
    struct dev *next;
    char *dir;
    int rfid, iter, sharpen, prox_active, threshold, interval;
    unsigned lightpos[NLIGHT];
    unsigned char *flash;
    long flash_size;
    eep *eeprom;
    sensor sens_mem, sens_flash;
    img col_mem[NCOL], col_flash[2][NCOL];
    char *geo_mem, *geo_flash[2];
    unsigned char *prepared;
    unsigned long prepared_len;
    prox_fn prox;
    dsm_fn dsm;
} dev;

static dev *devices;

static int fail(unsigned code, const char *msg) { stub_set_error(code, msg); return 0; }

/* The device is the folder $STUB_DEVICES/scan: its state lives as long as the run. Calls need an
   open connection (state Good). */
static dev *get(void *handle)
{
    const char *dir = stub_dir();
    dev *d;
    if (!dir || stub_dev_state(handle) != 0) { fail(NOT_GOOD, "Device is not connected."); return NULL; }
    for (d = devices; d; d = d->next)
        if (!strcmp(d->dir, dir)) return d;
    d = calloc(1, sizeof *d);
    d->dir = strdup(dir);
    d->flash_size = stub_desc_long("flash_size", 0);
    d->flash = malloc(d->flash_size > 0 ? d->flash_size : 1);
    memset(d->flash, 0xFF, d->flash_size > 0 ? d->flash_size : 1);
    d->next = devices;
    devices = d;
    return d;
}

static void dev_log(dev *d, const char *fmt, unsigned v)
{
    char line[128];
    snprintf(line, sizeof line, fmt, v);
    if (d->dsm) d->dsm(line);
}

static int copy_out(const void *src, unsigned long len, void *dst, unsigned long size)
{
    if (!src) return fail(FAIL, "Nothing has been prepared.");
    if (!dst || size < len) return fail(BAD_ARG, "Buffer is too small.");
    memcpy(dst, src, len);
    return 1;
}

static void set_prepared(dev *d, unsigned char *buf, unsigned long len)
{
    free(d->prepared);
    d->prepared = buf;
    d->prepared_len = len;
}

/* ---------- RFID, generation, lights ---------- */

int Dev_GetRfidOperationMode(void *h, int *mode)
{
    dev *d = get(h);
    if (!d) return 0;
    *mode = d->rfid;
    return 1;
}

int Dev_SetRfidOperationMode(void *h, int mode)
{
    dev *d = get(h);
    if (!d) return 0;
    if (mode < 0 || mode > 4) return fail(BAD_ARG, "Unknown RFID operation mode.");
    d->rfid = mode;
    return 1;
}

int Dev_GetDeviceGeneration(void *h, int *gen)
{
    if (!get(h)) return 0;
    *gen = (int)stub_desc_long("generation", 0);
    return 1;
}

int Dev_SnapshotSetLightPositions(void *h, int light, unsigned positions)
{
    dev *d = get(h);
    if (!d) return 0;
    if (light < 0 || light >= NLIGHT || positions > 0xF) return fail(BAD_ARG, "Invalid light or positions.");
    d->lightpos[light] = positions;
    return 1;
}

/* ---------- raw flash and the flash file index ---------- */

static int flash_range(dev *d, long offset, long size)
{
    if (offset < 0 || size < 0 || offset + size > d->flash_size) return fail(BAD_ARG, "Flash range out of bounds.");
    return 1;
}

int Dev_GetFlash(void *h, void *buf, int offset, int size, void *progress)
{
    dev *d = get(h);
    if (!d || !flash_range(d, offset, size)) return 0;
    memcpy(buf, d->flash + offset, size);
    return 1;
}

int Dev_SetFlash(void *h, const void *buf, int offset, int size, void *progress)
{
    dev *d = get(h);
    if (!d || !flash_range(d, offset, size)) return 0;
    memcpy(d->flash + offset, buf, size);
    return 1;
}

static unsigned char *entry(dev *d, int i) { return d->flash + 4 + i * ENTRY; }
static uint32_t u32(const unsigned char *p) { uint32_t v; memcpy(&v, p, 4); return v; }

static dev *index_of(void *h)
{
    dev *d = get(h);
    if (!d) return NULL;
    if (d->flash_size < DATA0 || memcmp(d->flash, "FFI1", 4)) { fail(FAIL, "Flash file index is not formatted."); return NULL; }
    return d;
}

static unsigned char *find_file(dev *d, const char *name)
{
    int i;
    for (i = 0; i < NFILES; i++)
        if (entry(d, i)[0] && !strncmp((char *)entry(d, i), name, 32)) return entry(d, i);
    return NULL;
}

static unsigned char *file_of(void *h, const char *name)
{
    dev *d = index_of(h);
    unsigned char *e = d ? find_file(d, name) : NULL;
    if (d && !e) fail(FAIL, "File is not in the flash file index.");
    return e;
}

int Dev_FlashFileIndexFormat(void *h)
{
    dev *d = get(h);
    if (!d) return 0;
    if (d->flash_size < DATA0) return fail(FAIL, "Flash is too small for a file index.");
    memset(d->flash, 0xFF, d->flash_size);
    memset(d->flash, 0, DATA0);
    memcpy(d->flash, "FFI1", 4);
    return 1;
}

int Dev_FlashFileIndexDeleteFile(void *h, const char *name)
{
    unsigned char *e = file_of(h, name);
    if (!e) return 0;
    memset(e, 0, ENTRY);
    return 1;
}

/* First fit: the lowest offset whose gap up to the next file holds size bytes. */
int Dev_FlashFileIndexCreateFile(void *h, const char *name, int size)
{
    dev *d = index_of(h);
    unsigned char *e, *free_e = NULL;
    uint32_t off = DATA0;
    int i, moved = 1;
    if (!d) return 0;
    if (!name || !*name || strlen(name) >= 32 || size < 0) return fail(BAD_ARG, "Invalid file name or size.");
    if ((e = find_file(d, name))) memset(e, 0, ENTRY);
    while (moved) {
        moved = 0;
        for (i = 0; i < NFILES; i++) {
            e = entry(d, i);
            if (e[0] && u32(e + 32) < off + (uint32_t)size && u32(e + 32) + u32(e + 36) > off) { off = u32(e + 32) + u32(e + 36); moved = 1; }
        }
    }
    for (i = 0; i < NFILES && !free_e; i++)
        if (!entry(d, i)[0]) free_e = entry(d, i);
    if (!free_e || off + (long)size > d->flash_size) return fail(FAIL, "Flash file index is full.");
    strcpy((char *)free_e, name);
    memcpy(free_e + 32, &off, 4);
    memcpy(free_e + 36, &size, 4);
    return 1;
}

int Dev_FlashFileIndexRewind(void *h)
{
    dev *d = index_of(h);
    if (!d) return 0;
    d->iter = 0;
    return 1;
}

const char *Dev_FlashFileIndexGetNext(void *h)
{
    static char name[33];
    dev *d = index_of(h);
    if (!d) return NULL;
    for (; d->iter < NFILES; d->iter++)
        if (entry(d, d->iter)[0]) {
            memcpy(name, entry(d, d->iter++), 32);
            return name;
        }
    return NULL;
}

int Dev_FlashFileIndexFileExists(void *h, const char *name)
{
    dev *d = index_of(h);
    return d && find_file(d, name);
}

int Dev_FlashFileIndexGetFileSize(void *h, const char *name, int *size)
{
    unsigned char *e = file_of(h, name);
    if (!e) return 0;
    *size = (int)u32(e + 36);
    return 1;
}

static unsigned char *file_range(void *h, const char *name, int offset, int size)
{
    unsigned char *e = file_of(h, name);
    if (!e) return NULL;
    if (offset < 0 || size < 0 || (uint32_t)offset + size > u32(e + 36)) { fail(BAD_ARG, "Range is outside the file."); return NULL; }
    return get(h)->flash + u32(e + 32) + offset;
}

int Dev_FlashFileIndexGetData(void *h, const char *name, void *buf, int offset, int size)
{
    unsigned char *p = file_range(h, name, offset, size);
    if (!p) return 0;
    memcpy(buf, p, size);
    return 1;
}

int Dev_FlashFileIndexSetData(void *h, const char *name, const void *buf, int offset, int size)
{
    unsigned char *p = file_range(h, name, offset, size);
    if (!p) return 0;
    memcpy(p, buf, size);
    return 1;
}

/* ---------- EEPROM ---------- */

static eep **eep_find(dev *d, uint16_t key)
{
    eep **p = &d->eeprom;
    while (*p && (*p)->key != key) p = &(*p)->next;
    return p;
}

int Dev_EepromSetValue(void *h, uint16_t key, const void *buf, uint32_t size)
{
    dev *d = get(h);
    eep **p;
    if (!d) return 0;
    p = eep_find(d, key);
    if (!*p) { *p = calloc(1, sizeof(eep)); (*p)->key = key; }
    free((*p)->buf);
    (*p)->buf = malloc(size ? size : 1);
    memcpy((*p)->buf, buf, size);
    (*p)->len = size;
    return 1;
}

int Dev_EepromGetValueSize(void *h, uint16_t key)
{
    dev *d = get(h);
    eep **p;
    if (!d) return -1;
    p = eep_find(d, key);
    if (!*p) { fail(FAIL, "No EEPROM value under this key."); return -1; }
    return (int)(*p)->len;
}

int Dev_EepromGetValue(void *h, uint16_t key, void *buf, uint32_t size)
{
    dev *d = get(h);
    eep **p;
    if (!d) return 0;
    p = eep_find(d, key);
    if (!*p) return fail(FAIL, "No EEPROM value under this key.");
    return copy_out((*p)->buf, (*p)->len, buf, size);
}

int Dev_EepromRemoveValue(void *h, uint16_t key)
{
    dev *d = get(h);
    eep **p, *e;
    if (!d) return 0;
    p = eep_find(d, key);
    if (!(e = *p)) return fail(FAIL, "No EEPROM value under this key.");
    *p = e->next;
    free(e->buf);
    free(e);
    return 1;
}

/* ---------- images ---------- */

static int image_log_count;
static char *image_log_dir;

static void image_log(const unsigned char *rgb, int w, int h)
{
    char path[4096];
    if (!image_log_dir) return;
    snprintf(path, sizeof path, "%s/image%04d.png", image_log_dir, ++image_log_count);
    stbi_write_png(path, w, h, 3, rgb, w * 3);
}

int Dev_ImageLogEnable(const char *path)
{
    struct stat st;
    if (!path || stat(path, &st) || !S_ISDIR(st.st_mode)) return fail(BAD_ARG, "Image log folder does not exist.");
    free(image_log_dir);
    image_log_dir = strdup(path);
    return 1;
}

int Dev_ImageLogDisable(void)
{
    free(image_log_dir);
    image_log_dir = NULL;
    return 1;
}

/* The light's image of the document on the glass, reduced by the resolution (Full, Half, Quarter). */
static int load_light(dev *d, int res, int light, img *out)
{
    static const char *names[NLIGHT] = { "infrared", "visible", "ultraviolet", NULL, NULL };
    static const char *exts[] = { "png", "jpg", "bmp" };
    char path[4096];
    unsigned char *src = NULL;
    int i, x, y, c, w = 0, h = 0, n, s = 1 << res;
    for (i = 0; names[light] && i < 3 && !src; i++) {
        snprintf(path, sizeof path, "%s/document/%s.%s", d->dir, names[light], exts[i]);
        src = stbi_load(path, &w, &h, &n, 3);
    }
    if (!src) return fail(FAIL, "No calibration card lies on the glass for this light.");
    out->w = w / s;
    out->h = h / s;
    out->rgb = malloc((size_t)out->w * out->h * 3 + 1);
    for (y = 0; y < out->h; y++)
        for (x = 0; x < out->w; x++)
            for (c = 0; c < 3; c++)
                out->rgb[(y * out->w + x) * 3 + c] = src[((y * s) * w + x * s) * 3 + c];
    stbi_image_free(src);
    return 1;
}

static void img_set(img *dst, const img *src)
{
    free(dst->rgb);
    *dst = *src;
    if (src->rgb) {
        dst->rgb = malloc((size_t)src->w * src->h * 3 + 1);
        memcpy(dst->rgb, src->rgb, (size_t)src->w * src->h * 3);
    }
}

/* Bounding box of the pixels that differ from the colour of the image's corner. */
static int find_box(const unsigned char *px, int w, int h, int stride, int *x0, int *y0, int *x1, int *y1)
{
    int x, y, c;
    *x0 = w; *y0 = h; *x1 = -1; *y1 = -1;
    for (y = 0; y < h; y++)
        for (x = 0; x < w; x++)
            for (c = 0; c < 3; c++)
                if (abs(px[y * stride + x * 3 + c] - px[c]) > 48) {
                    if (x < *x0) *x0 = x;
                    if (x > *x1) *x1 = x;
                    if (y < *y0) *y0 = y;
                    if (y > *y1) *y1 = y;
                    break;
                }
    return *x1 >= 0;
}

static int margin_px;

int Dev_FindClipDocument(const unsigned char *rgb, int w, int h, int ppmx, int ppmy, int res, int inverted, double margin, int fallback)
{
    int x0, y0, x1, y1;
    if (!rgb || w <= 0 || h <= 0) return fail(BAD_ARG, "No image.");
    image_log(rgb, w, h);
    if (!find_box(rgb, w, h, w * 3, &x0, &y0, &x1, &y1) && !fallback) return fail(FAIL, "No document found in the image.");
    /* The margin is in millimetres; ppm is pixels per metre. */
    margin_px = (int)(margin * (ppmx > 0 ? ppmx : 11811) / 1000.0);
    return 1;
}

static unsigned char *clip;
static int clip_len;

int Dev_PerformClipDocument(const unsigned char *rgb, int w, int h, int *ow, int *oh, int *size)
{
    int x0, y0, x1, y1, y;
    if (!rgb || w <= 0 || h <= 0) return fail(BAD_ARG, "No image.");
    image_log(rgb, w, h);
    free(clip);
    clip = NULL;
    *ow = *oh = *size = clip_len = 0;
    if (!find_box(rgb, w, h, w * 3, &x0, &y0, &x1, &y1)) return 1;
    x0 = x0 > margin_px ? x0 - margin_px : 0;
    y0 = y0 > margin_px ? y0 - margin_px : 0;
    x1 = x1 + margin_px < w ? x1 + margin_px : w - 1;
    y1 = y1 + margin_px < h ? y1 + margin_px : h - 1;
    *ow = x1 - x0 + 1;
    *oh = y1 - y0 + 1;
    *size = clip_len = *ow * *oh * 3;
    clip = malloc(clip_len);
    for (y = 0; y < *oh; y++)
        memcpy(clip + y * *ow * 3, rgb + ((y0 + y) * w + x0) * 3, *ow * 3);
    return 1;
}

int Dev_GetClipDocument(void *buf, int size)
{
    return copy_out(clip, clip_len, buf, size);
}

/* ICAO 9303 layouts (TD1 3x30, TD2 2x36, TD3 2x44): A letter or <, N digit or <, x either. */
static const char *mrz_layout[3][3] = {
    { "AAAAAxxxxxxxxxNxxxxxxxxxxxxxxx", "NNNNNNNANNNNNNNAAAxxxxxxxxxxxN", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAA" },
    { "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA", "xxxxxxxxxNAAANNNNNNNANNNNNNNxxxxxxxN", NULL },
    { "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA", "xxxxxxxxxNAAANNNNNNNANNNNNNNxxxxxxxxxxxxxxNN", NULL } };

/* Pads each line of a 2- or 3-line MRZ (t holds 160 bytes more) with fillers to its layout's
   length (OCR drops trailing fillers) and reads look-alike letters and digits as the class their
   position allows. */
static void mrz_rules(char *t)
{
    static const char digits[] = "0125680", letters[] = "OIZSGBD";
    char out[160], *p = t, *e, *m;
    int n = 1, len = 0, i, k, l, o = 0;
    for (e = t; *e; e++) n += *e == '\n';
    for (e = t, i = 0; ; e++, i++) {
        if (!*e || *e == '\n') { if (i > len) len = i; i = -1; }
        if (!*e) break;
    }
    if (n < 2 || n > 3 || len > 44) return;
    k = n == 3 ? 0 : len > 36 ? 2 : 1;
    len = n == 3 ? 30 : len > 36 ? 44 : 36;
    for (l = 0; l < n; l++, p = e + 1) {
        if (!(e = strchr(p, '\n'))) e = p + strlen(p);
        for (i = 0; i < len; i++) {
            char c = p + i < e ? p[i] : '<';
            if (mrz_layout[k][l][i] == 'A' && (m = strchr(digits, c)) && c && m - digits < 6) c = letters[m - digits];
            else if (mrz_layout[k][l][i] == 'N' && (m = strchr(letters, c)) && c) c = digits[m - letters];
            out[o++] = c;
        }
        out[o++] = '\n';
    }
    out[o - 1] = 0;
    strcpy(t, out);
}

/* Reads the MRZ with Tesseract (English, A-Z 0-9 <): an inverted image is turned by 180 degrees
   and a subsampling above 1 shrinks it first. */
int Dev_OcrOnMrz(const unsigned char *rgb, int w, int h, int ppmx, int ppmy, int sub, unsigned inverted, char *text, unsigned size, int *angle)
{
    TessBaseAPI *api;
    PIX *pix, *scaled;
    l_uint32 *line;
    char *raw, *o, *r, *t;
    int x, y, ok, dpi = ppmx > 0 ? (int)(ppmx * 0.0254 + 0.5) : 300;
    float f = 1.0f / (sub > 1 ? sub : 1);
    if (!rgb || w <= 0 || h <= 0 || !text) return fail(BAD_ARG, "No image.");
    image_log(rgb, w, h);
    pix = pixCreate(w, h, 32);
    for (y = 0; y < h; y++)
        for (x = 0, line = pixGetData(pix) + y * pixGetWpl(pix); x < w; x++)
            composeRGBPixel(rgb[(y * w + x) * 3], rgb[(y * w + x) * 3 + 1], rgb[(y * w + x) * 3 + 2], line + x);
    if (inverted) pixRotate180(pix, pix);
    scaled = pixScale(pix, f, f);
    pixDestroy(&pix);
    api = TessBaseAPICreate();
    ok = scaled && TessBaseAPIInit3(api, NULL, "eng") == 0;
    if (ok) {
        TessBaseAPISetVariable(api, "tessedit_char_whitelist", "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<");
        TessBaseAPISetPageSegMode(api, PSM_SINGLE_BLOCK);
        TessBaseAPISetImage2(api, scaled);
        TessBaseAPISetSourceResolution(api, (int)(dpi * f));
    }
    raw = ok ? TessBaseAPIGetUTF8Text(api) : NULL;
    pixDestroy(&scaled);
    if (!raw) {
        TessBaseAPIDelete(api);
        return fail(FAIL, "OCR failed.");
    }
    /* Keep the MRZ characters, one line per text line, no empty lines. */
    for (o = raw, r = raw; *r; r++) {
        if ((*r >= 'A' && *r <= 'Z') || (*r >= '0' && *r <= '9') || *r == '<') *o++ = *r;
        else if (*r == '\n' && o > raw && o[-1] != '\n') *o++ = '\n';
    }
    while (o > raw && o[-1] == '\n') o--;
    *o = 0;
    t = malloc(strlen(raw) + 160);
    strcpy(t, raw);
    TessDeleteText(raw);
    mrz_rules(t);
    ok = strlen(t) < size;
    if (ok) strcpy(text, t);
    free(t);
    TessBaseAPIEnd(api);
    TessBaseAPIDelete(api);
    if (!ok) return fail(BAD_ARG, "Text buffer is too small.");
    *angle = inverted ? 180 : 0;
    return 1;
}

/* ---------- geometry calibration ---------- */

static const char *geo_keys[5] = { "CenterX", "CenterY", "Coeff_x2", "Coeff_x4", "Coeff_x6" };

static char *geo_text(int gen, const double *v)
{
    char *t = malloc(256);
    snprintf(t, 256, "Generation=%d\nCenterX=%.6f\nCenterY=%.6f\nCoeff_x2=%.9g\nCoeff_x4=%.9g\nCoeff_x6=%.9g\n",
             gen, v[0], v[1], v[2], v[3], v[4]);
    return t;
}

/* Parses the geometry text into the five distortion parameters; every key must be present. */
static int geo_parse(const char *t, double *v)
{
    int i;
    const char *p;
    char key[16];
    for (i = 0; i < 5; i++) {
        snprintf(key, sizeof key, "%s=", geo_keys[i]);
        if (!t || !(p = strstr(t, key))) return fail(BAD_ARG, "Not a geometry calibration.");
        v[i] = atof(p + strlen(key));
    }
    return 1;
}

static char *offline;

/* The card's centre, from the box of pixels that differ from the border; no distortion measured. */
static int geo_from_image(const unsigned char *px, int w, int h, int stride, int gen, char **out)
{
    int x0, y0, x1, y1;
    double v[5] = { 0 };
    if (!px || w <= 0 || h <= 0 || !find_box(px, w, h, stride, &x0, &y0, &x1, &y1)) return fail(FAIL, "No calibration card found in the image.");
    v[0] = (x0 + x1) / 2.0;
    v[1] = (y0 + y1) / 2.0;
    free(*out);
    *out = geo_text(gen, v);
    return 1;
}

int Dev_GeometryCalibrateOfflinePrepare(const unsigned char *bgr, int w, int h, int stride, uint32_t *size, int gen)
{
    unsigned char *rgb;
    int i;
    if (!geo_from_image(bgr, w, h, stride, gen, &offline)) return 0;
    rgb = malloc((size_t)w * h * 3);
    for (i = 0; i < w * h * 3; i++) rgb[i] = bgr[i / (w * 3) * stride + i % (w * 3) / 3 * 3 + 2 - i % 3];
    image_log(rgb, w, h);
    free(rgb);
    *size = strlen(offline) + 1;
    return 1;
}

/* Values: centre x, centre y and up to three coefficients, separated by blanks, commas or semicolons. */
int Dev_GeometryCalibrateOfflineFromText(const char *values, uint32_t *size)
{
    double v[5] = { 0 };
    int n = 0;
    char *end;
    const char *p = values;
    while (p && n < 5) {
        while (*p == ' ' || *p == ',' || *p == ';' || *p == '\t' || *p == '\n') p++;
        v[n] = strtod(p, &end);
        if (end == p) break;
        p = end;
        n++;
    }
    if (n < 2) return fail(BAD_ARG, "Geometry values need at least the centre.");
    free(offline);
    offline = geo_text(0, v);
    *size = strlen(offline) + 1;
    return 1;
}

int Dev_GeometryCalibrateOfflineGet(void *buf, uint32_t size)
{
    return copy_out(offline, offline ? strlen(offline) + 1 : 0, buf, size);
}

int Dev_GeometrySetCalibration(void *h, const char *text)
{
    dev *d = get(h);
    double v[5];
    if (!d || !geo_parse(text, v)) return 0;
    free(d->geo_mem);
    d->geo_mem = strdup(text);
    return 1;
}

int Dev_GeometryPrepareCalibration(void *h, uint32_t *size)
{
    dev *d = get(h);
    if (!d) return 0;
    if (!d->geo_mem) return fail(FAIL, "No geometry calibration in memory.");
    *size = strlen(d->geo_mem) + 1;
    return 1;
}

int Dev_GeometryGetCalibration(void *h, void *buf, uint32_t size)
{
    dev *d = get(h);
    if (!d) return 0;
    return copy_out(d->geo_mem, d->geo_mem ? strlen(d->geo_mem) + 1 : 0, buf, size);
}

int Dev_GeometryGetCalibrationStruct(void *h, double *data)
{
    dev *d = get(h);
    if (!d) return 0;
    if (!d->geo_mem) return fail(FAIL, "No geometry calibration in memory.");
    return geo_parse(d->geo_mem, data);
}

static int copy_text(char **dst, const char *src)
{
    if (!src) return fail(FAIL, "No geometry calibration to copy.");
    free(*dst);
    *dst = strdup(src);
    return 1;
}

int Dev_GeometryMemoryToFlash(void *h, int fmt)
{
    dev *d = get(h);
    return d && copy_text(&d->geo_flash[fmt != 0], d->geo_mem);
}

int Dev_GeometryFlashToMemory(void *h, int fmt)
{
    dev *d = get(h);
    return d && copy_text(&d->geo_mem, d->geo_flash[fmt != 0]);
}

/* ---------- sensor calibration ---------- */

static void sens_set(sensor *dst, const sensor *src)
{
    free(dst->data);
    *dst = *src;
    dst->data = malloc(src->len + 1);
    memcpy(dst->data, src->data ? src->data : "", src->len);
}

int Dev_SensorMemoryToFlash(void *h)
{
    dev *d = get(h);
    if (!d) return 0;
    sens_set(&d->sens_flash, &d->sens_mem);
    return 1;
}

int Dev_SensorFlashToMemory(void *h)
{
    dev *d = get(h);
    if (!d) return 0;
    sens_set(&d->sens_mem, &d->sens_flash);
    return 1;
}

int Dev_SensorGetDataSize(void *h, int *size)
{
    dev *d = get(h);
    if (!d) return 0;
    *size = d->sens_mem.len;
    return 1;
}

int Dev_SensorGetData(void *h, void *buf, int size)
{
    dev *d = get(h);
    if (!d) return 0;
    return copy_out(d->sens_mem.len ? d->sens_mem.data : "", d->sens_mem.len, buf, size);
}

int Dev_SensorSetData(void *h, const void *buf, int size)
{
    dev *d = get(h);
    if (!d) return 0;
    if (size < 0) return fail(BAD_ARG, "Negative size.");
    free(d->sens_mem.data);
    d->sens_mem.data = malloc(size + 1);
    memcpy(d->sens_mem.data, buf, size);
    d->sens_mem.len = size;
    return 1;
}

static uint16_t *sensor_values(void *h, int res, int light)
{
    dev *d = get(h);
    if (!d) return NULL;
    if (res < 0 || res >= NRES || light < 0 || light >= NLIGHT) { fail(BAD_ARG, "Invalid resolution or light."); return NULL; }
    return d->sens_mem.val[res][light];
}

int Dev_SensorGetValues(void *h, int res, int light, uint16_t *r, uint16_t *g1, uint16_t *g2, uint16_t *b, uint16_t *swh, uint16_t *swl, uint16_t *sd)
{
    uint16_t *v = sensor_values(h, res, light);
    if (!v) return 0;
    *r = v[0]; *g1 = v[1]; *g2 = v[2]; *b = v[3]; *swh = v[4]; *swl = v[5]; *sd = v[6];
    return 1;
}

int Dev_SensorSetValues(void *h, int res, int light, uint16_t r, uint16_t g1, uint16_t g2, uint16_t b, uint16_t swh, uint16_t swl, uint16_t sd)
{
    uint16_t *v = sensor_values(h, res, light);
    if (!v) return 0;
    v[0] = r; v[1] = g1; v[2] = g2; v[3] = b; v[4] = swh; v[5] = swl; v[6] = sd;
    return 1;
}

/* ---------- colour calibration ---------- */

static int col_index(int res, int light, int color, int config)
{
    if (res < 0 || res >= NRES || light < 0 || light >= NLIGHT || color < 0 || color > 1 || config < 0 || config > 2) {
        fail(BAD_ARG, "Invalid resolution, light, colour or light configuration.");
        return -1;
    }
    return ((res * NLIGHT + light) * 2 + color) * 3 + config;
}

int Dev_ColorMemoryToFlash(void *h, int res, int light, int color, int config, int fmt)
{
    dev *d = get(h);
    int i = col_index(res, light, color, config);
    if (!d || i < 0) return 0;
    img_set(&d->col_flash[fmt != 0][i], &d->col_mem[i]);
    return 1;
}

int Dev_ColorFlashToMemory(void *h, int res, int light, int color, int config, int fmt)
{
    dev *d = get(h);
    int i = col_index(res, light, color, config);
    if (!d || i < 0) return 0;
    img_set(&d->col_mem[i], &d->col_flash[fmt != 0][i]);
    return 1;
}

int Dev_ColorMemoryToFlashAll(void *h, int fmt)
{
    dev *d = get(h);
    int i;
    if (!d) return 0;
    for (i = 0; i < NCOL; i++) img_set(&d->col_flash[fmt != 0][i], &d->col_mem[i]);
    return 1;
}

int Dev_ColorFlashToMemoryAll(void *h, int fmt)
{
    dev *d = get(h);
    int i;
    if (!d) return 0;
    for (i = 0; i < NCOL; i++) img_set(&d->col_mem[i], &d->col_flash[fmt != 0][i]);
    return 1;
}

int Dev_ColorClearInMemory(void *h, int res, int light, int color, int config)
{
    dev *d = get(h);
    img none = { 0, 0, NULL };
    int i = col_index(res, light, color, config);
    if (!d || i < 0) return 0;
    img_set(&d->col_mem[i], &none);
    return 1;
}

static img *col_slot(dev *d, img *slots, int res, int light, int color, int config)
{
    int i = col_index(res, light, color, config);
    if (i < 0) return NULL;
    if (!slots[i].rgb) { fail(FAIL, "No colour calibration for this setting."); return NULL; }
    return &slots[i];
}

static void jpeg_append(void *ctx, void *data, int size)
{
    dev *d = ctx;
    d->prepared = realloc(d->prepared, d->prepared_len + size);
    memcpy(d->prepared + d->prepared_len, data, size);
    d->prepared_len += size;
}

int Dev_ColorFlashToJpegPrepare(void *h, uint32_t *len, int res, int light, int color, int config, int fmt)
{
    dev *d = get(h);
    img *s = d ? col_slot(d, d->col_flash[fmt != 0], res, light, color, config) : NULL;
    if (!s) return 0;
    set_prepared(d, NULL, 0);
    stbi_write_jpg_to_func(jpeg_append, d, s->w, s->h, 3, s->rgb, 90);
    *len = d->prepared_len;
    return 1;
}

int Dev_ColorFlashToJpegGet(void *h, void *buf, uint32_t size)
{
    dev *d = get(h);
    return d && copy_out(d->prepared, d->prepared_len, buf, size);
}

int Dev_ColorMemoryToRgb24Prepare(void *h, int *w, int *ht, int *size, int res, int light, int color, int config)
{
    dev *d = get(h);
    img *s = d ? col_slot(d, d->col_mem, res, light, color, config) : NULL;
    unsigned char *buf;
    if (!s) return 0;
    *w = s->w;
    *ht = s->h;
    *size = s->w * s->h * 3;
    buf = malloc(*size + 1);
    memcpy(buf, s->rgb, *size);
    set_prepared(d, buf, *size);
    return 1;
}

int Dev_ColorMemoryToRgb24Get(void *h, void *buf, int size)
{
    dev *d = get(h);
    return d && copy_out(d->prepared, d->prepared_len, buf, size);
}

int Dev_ColorRgb24ToMemory(void *h, const unsigned char *rgb, int w, int ht, int res, int light, int color, int config)
{
    dev *d = get(h);
    int i = col_index(res, light, color, config);
    img src = { w, ht, (unsigned char *)rgb };
    if (!d || i < 0) return 0;
    if (!rgb || w <= 0 || ht <= 0) return fail(BAD_ARG, "No image.");
    image_log(rgb, w, ht);
    img_set(&d->col_mem[i], &src);
    return 1;
}

/* ---------- calibration runs (on what lies on the glass) ---------- */

#define F_RES(f, r) ((f) & (1u << (r)))
static const unsigned light_flag[NLIGHT] = { 0x08, 0x10, 0x20, 0, 0 };

/* Gains that bring each channel's mean to 200 (in 1/256), per chosen resolution and light. */
int Dev_CalibrateSensor(void *h, unsigned flags, void *progress)
{
    dev *d = get(h);
    int r, l, c, n = 0;
    char line[96];
    if (!d) return 0;
    dev_log(d, "CalibrateSensor flags=0x%X", flags);
    free(d->sens_mem.data);
    d->sens_mem.data = NULL;
    d->sens_mem.len = 0;
    for (r = 0; r < NRES; r++)
        for (l = 0; l < NLIGHT; l++) {
            img im = { 0, 0, NULL };
            double mean[3] = { 0 };
            long i, px;
            uint16_t *v = d->sens_mem.val[r][l];
            if (!F_RES(flags, r) || !(flags & light_flag[l])) continue;
            if (!load_light(d, r, l, &im)) return 0;
            px = (long)im.w * im.h;
            for (i = 0; i < px * 3; i++) mean[i % 3] += im.rgb[i];
            free(im.rgb);
            for (c = 0; c < 3; c++) mean[c] = mean[c] / (px ? px : 1) + 1;
            v[0] = (uint16_t)(200 * 256 / mean[0]);
            v[1] = v[2] = (uint16_t)(200 * 256 / mean[1]);
            v[3] = (uint16_t)(200 * 256 / mean[2]);
            snprintf(line, sizeof line, "%d %d %u %u %u %u %u %u %u\n", r, l, v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
            d->sens_mem.data = realloc(d->sens_mem.data, n + strlen(line) + 1);
            memcpy(d->sens_mem.data + n, line, strlen(line));
            d->sens_mem.len = n += strlen(line);
        }
    return 1;
}

/* The card's image per chosen resolution, light, colour (white / black) and light configuration. */
int Dev_CalibrateColor(void *h, unsigned flags, void *progress)
{
    dev *d = get(h);
    int r, l, c, k;
    if (!d) return 0;
    dev_log(d, "CalibrateColor flags=0x%X", flags);
    for (r = 0; r < NRES; r++)
        for (l = 0; l < NLIGHT; l++) {
            img im = { 0, 0, NULL };
            if (!F_RES(flags, r) || !(flags & light_flag[l])) continue;
            if (!load_light(d, r, l, &im)) return 0;
            for (c = 0; c < 2; c++)
                for (k = 0; k < 3; k++)
                    if ((flags & (0x40u << c)) && (flags & (0x1000u << k)))
                        img_set(&d->col_mem[col_index(r, l, c, k)], &im);
            free(im.rgb);
        }
    return 1;
}

/* The geometry of the card under visible light, as offline calibration finds it. */
int Dev_CalibrateGeometry(void *h, unsigned flags, void *progress)
{
    dev *d = get(h);
    img im = { 0, 0, NULL };
    int ok;
    if (!d) return 0;
    dev_log(d, "CalibrateGeometry flags=0x%X", flags);
    if (!load_light(d, 0, 1, &im)) return 0;
    ok = geo_from_image(im.rgb, im.w, im.h, im.w * 3, (int)stub_desc_long("generation", 0), &d->geo_mem);
    free(im.rgb);
    return ok;
}

int Dev_CalibrateFormat(void *h, unsigned flags)
{
    dev *d = get(h);
    if (!d) return 0;
    dev_log(d, "CalibrateFormat flags=0x%X", flags);
    return 1;
}

int Dev_SharpenStartStream(void *h)
{
    dev *d = get(h);
    if (!d) return 0;
    if (d->sharpen) return fail(FAIL, "Sharpness stream is already running.");
    d->sharpen = 1;
    dev_log(d, "Sharpness stream started", 0);
    return 1;
}

int Dev_SharpenStopStream(void *h)
{
    dev *d = get(h);
    if (!d) return 0;
    if (!d->sharpen) return fail(FAIL, "Sharpness stream is not running.");
    d->sharpen = 0;
    dev_log(d, "Sharpness stream stopped", 0);
    return 1;
}

/* ---------- proximity and DSM log ---------- */

/* While proximity is active, the handler gets the set threshold and interval with the device's readings. */
static void proximity(dev *d)
{
    if (d->prox && d->prox_active)
        d->prox(d->threshold, d->interval, (int)stub_desc_long("proximity", 0), (int)stub_desc_long("lux", 0));
}

int Dev_SetProximityHandler(void *h, prox_fn fn)
{
    dev *d = get(h);
    if (!d) return 0;
    d->prox = fn;
    proximity(d);
    return 1;
}

int Dev_SetProximity(void *h, int active, int threshold, int interval)
{
    dev *d = get(h);
    if (!d) return 0;
    if (threshold < 0 || interval < 0) return fail(BAD_ARG, "Invalid threshold or interval.");
    d->prox_active = active;
    d->threshold = threshold;
    d->interval = interval;
    proximity(d);
    return 1;
}

int Dev_SetDsmLogHandler(void *h, dsm_fn fn)
{
    dev *d = get(h);
    if (!d) return 0;
    d->dsm = fn;
    return 1;
}
