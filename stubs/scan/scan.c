/* Stand-in for the native scan library behind ScanApiNative: a document scanner read from $STUB_DEVICES/scan/. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdarg.h>
#include <unistd.h>
#include <time.h>
#include <sys/stat.h>
#include <stb/stb_image.h>
#include <stb/stb_image_write.h>
#include "stub.h"

typedef unsigned u32;
enum { GOOD, PENDING, UNPLUGGED, CLOSED };
enum { T_DEV = 0x44455631, T_DICT, T_ITER };
#define NBUZ 5
#define NLED 5
static const char *buz_keys[NBUZ] = { "volume", "frequency", "duration", "high_time", "low_time" };
static const char *led_keys[NLED] = { "color", "duration", "high_time", "low_time", "usage" };
static const char *light_names[3] = { "infrared", "visible", "ultraviolet" };

typedef struct { int type, n; char **k, **v; } dict;
typedef struct { int type; dict *d; int i; } iter;
typedef struct dev {
    int type, state, doc;
    char *id, session[128];
    u32 filter, lights, flags[3], format, scale;
    int quality, fw_step, fw_total, buz[NBUZ], led[NLED];
    double shutter[3];
    dict *props;
    struct dev *next;
} dev;
typedef struct { unsigned char *p; int n, w, h; } blob;
typedef struct ev {
    u32 type; dev *d;
    u32 state, present, pages, total, result, format, light, clipped, ir, uv[4];
    char text[512];
    int dpm, rect[4], shape[4], nbar, barsize[9];
    double motion;
    blob img[4];
    char *bar[9];
    struct ev *next;
} ev;

static u32 last_code;
static char last_msg[512];
static u32 log_max = 3;
static void (*log_fn)(u32, const char *);
static dev *devices;
static ev *queue, *handed;
static dict *lib_props;
/* What the program writes to the device itself is kept for the run. */
static unsigned char *memory;
static long memory_size;
static unsigned char *firmware;
static int nlic;
static char *lic_guid[64], *lic_text[64];

/* ---- helpers shared with dev.c ---- */

void stub_log(unsigned level, const char *fmt, ...)
{
    char buf[512];
    va_list a;
    if (!log_fn || level > log_max) return;
    va_start(a, fmt);
    vsnprintf(buf, sizeof buf, fmt, a);
    va_end(a);
    log_fn(level, buf);
}

void stub_set_error(unsigned code, const char *msg)
{
    last_code = code;
    snprintf(last_msg, sizeof last_msg, "%s", msg ? msg : "");
    stub_log(2, "%s", last_msg);
}

const char *stub_dir(void)
{
    static char path[4096];
    struct stat st;
    const char *root = getenv("STUB_DEVICES");
    if (!root) return NULL;
    snprintf(path, sizeof path, "%s/scan", root);
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode) ? path : NULL;
}

/* Value of KEY in a key=value file under the device folder, in one of a few rotating buffers. */
static const char *file_value(const char *file, const char *key)
{
    static char ring[8][1024];
    static int r;
    char path[4200], line[1024];
    const char *dir = stub_dir();
    size_t kl = strlen(key);
    FILE *f;
    if (!dir) return NULL;
    snprintf(path, sizeof path, "%s/%s", dir, file);
    if (!(f = fopen(path, "r"))) return NULL;
    while (fgets(line, sizeof line, f)) {
        if (strncmp(line, key, kl) || line[kl] != '=') continue;
        char *v = ring[r++ & 7];
        strcpy(v, line + kl + 1);
        v[strcspn(v, "\r\n")] = 0;
        fclose(f);
        return v;
    }
    fclose(f);
    return NULL;
}

const char *stub_desc(const char *key) { return file_value("device.txt", key); }

long stub_desc_long(const char *key, long def)
{
    const char *v = stub_desc(key);
    return v ? strtol(v, NULL, 0) : def;
}

static long doc_long(const char *key, long def)
{
    const char *v = file_value("document/document.txt", key);
    return v ? strtol(v, NULL, 0) : def;
}

static dev *find_dev(void *h)
{
    for (dev *d = devices; d; d = d->next)
        if (d == h) return d;
    return NULL;
}

int stub_dev_state(void *h)
{
    dev *d = find_dev(h);
    return d ? d->state : CLOSED;
}

/* ---- errors, log, dictionaries ---- */

u32 GetLastResultValue(void) { return last_code; }

u32 GetLastResultMessage(char *buf, int size)
{
    if (!buf || size <= 0) return 0;
    snprintf(buf, size, "%s", last_msg);
    return 1;
}

void SetLogMaxLevel(u32 level) { log_max = level; }
void SetLogHandler(void (*fn)(u32, const char *)) { log_fn = fn; }

static void dict_set(dict *d, const char *k, const char *v)
{
    for (int i = 0; i < d->n; i++)
        if (!strcmp(d->k[i], k)) { free(d->v[i]); d->v[i] = strdup(v ? v : ""); return; }
    d->k = realloc(d->k, (d->n + 1) * sizeof(char *));
    d->v = realloc(d->v, (d->n + 1) * sizeof(char *));
    d->k[d->n] = strdup(k);
    d->v[d->n++] = strdup(v ? v : "");
}

static const char *dict_get(dict *d, const char *k)
{
    for (int i = 0; d && k && i < d->n; i++)
        if (!strcmp(d->k[i], k)) return d->v[i];
    return NULL;
}

static dict *dict_new(void)
{
    dict *d = calloc(1, sizeof *d);
    d->type = T_DICT;
    return d;
}

static void dict_free(dict *d)
{
    for (int i = 0; i < d->n; i++) { free(d->k[i]); free(d->v[i]); }
    free(d->k); free(d->v); free(d);
}

void *GetProperties(void)
{
    if (!lib_props) {
        lib_props = dict_new();
        dict_set(lib_props, "Name", "CalrefenScan stand-in");
        dict_set(lib_props, "Version", "1.0.0");
    }
    return lib_props;
}

int DictionaryGetSize(dict *d, const char *k)
{
    const char *v = dict_get(d, k);
    return v ? (int)strlen(v) + 1 : 0;
}

u32 DictionaryGet(dict *d, const char *k, char *buf, int size)
{
    const char *v = dict_get(d, k);
    if (!v || size <= 0) return 0;
    snprintf(buf, size, "%s", v);
    return 1;
}

u32 DictionarySet(dict *d, const char *k, const char *v)
{
    if (!d || !k) { stub_set_error(7, "Invalid dictionary or key"); return 0; }
    dict_set(d, k, v);
    return 1;
}

void *DictionaryNewIterator(dict *d)
{
    iter *it = calloc(1, sizeof *it);
    it->type = T_ITER;
    it->d = d;
    return it;
}

void IteratorIncrement(iter **it) { if (it && *it) (*it)->i++; }
u32 IteratorIsGood(iter *it) { return it && it->d && it->i < it->d->n; }

u32 IteratorGetKey(iter *it, char *buf, int size)
{
    if (!IteratorIsGood(it) || size <= 0) return 0;
    snprintf(buf, size, "%s", it->d->k[it->i]);
    return 1;
}

int IteratorGetValueSize(iter *it) { return IteratorIsGood(it) ? (int)strlen(it->d->v[it->i]) + 1 : 0; }

u32 IteratorGetValue(iter *it, char *buf, int size)
{
    if (!IteratorIsGood(it) || size <= 0) return 0;
    snprintf(buf, size, "%s", it->d->v[it->i]);
    return 1;
}

/* ---- events ---- */

static void ev_free(ev *e)
{
    for (int i = 0; i < 4; i++) free(e->img[i].p);
    for (int i = 0; i < e->nbar; i++) free(e->bar[i]);
    free(e);
}

/* Queues an event if the device's filter lets it through (MRZ: 0x04, or 0x40 auto / 0x80 request). */
static ev *push(dev *d, u32 type, u32 bit)
{
    ev *e, **p = &queue;
    if (!(d->filter & bit)) return NULL;
    e = calloc(1, sizeof *e);
    e->type = type;
    e->d = d;
    while (*p) p = &(*p)->next;
    *p = e;
    return e;
}

static void set_state(dev *d, int state)
{
    ev *e;
    d->state = state;
    stub_log(4, "Device state %d", state);
    if ((e = push(d, 1, 0x01))) e->state = state;
}

static int plugged(dev *d)
{
    const char *id;
    if (!stub_dir()) return 0;
    id = stub_desc("identifier");
    return !d->id || !*d->id || (id && !strcmp(id, d->id));
}

static int doc_present(void)
{
    char path[4200];
    struct stat st;
    const char *dir = stub_dir();
    if (!dir) return 0;
    snprintf(path, sizeof path, "%s/document", dir);
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static int push_mrz(dev *d, u32 bit)
{
    char path[4200], buf[512];
    const char *dir = stub_dir();
    size_t n = 0;
    FILE *f;
    ev *e;
    snprintf(path, sizeof path, "%s/document/mrz.txt", dir ? dir : "");
    if (!dir || !(f = fopen(path, "r"))) { stub_set_error(1, "No MRZ found on the document"); return 0; }
    n = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    while (n && (buf[n - 1] == '\n' || buf[n - 1] == '\r')) n--;
    buf[n] = 0;
    if ((e = push(d, 4, 0x04 | bit))) strcpy(e->text, buf);
    return 1;
}

/* Compares each open device with its folder: plugging, the document, a running firmware update. */
static void poll(void)
{
    for (dev *d = devices; d; d = d->next) {
        if (d->state == CLOSED) continue;
        int p = plugged(d);
        if (!p && d->state != UNPLUGGED) { set_state(d, UNPLUGGED); d->doc = 0; d->fw_total = 0; continue; }
        if (p && d->state == UNPLUGGED) { set_state(d, PENDING); set_state(d, GOOD); }
        if (d->state != GOOD) continue;
        int doc = doc_present();
        if (doc != d->doc) {
            ev *e;
            d->doc = doc;
            stub_log(4, "Document %s", doc ? "present" : "removed");
            if ((e = push(d, 2, 0x02))) e->present = doc;
            if (doc && d->session[0]) push_mrz(d, 0x40);
        }
        if (d->fw_step < d->fw_total) {
            int last = ++d->fw_step == d->fw_total;
            ev *e = push(d, 16, 0x10);
            if (e) {
                e->pages = d->fw_step;
                e->total = d->fw_total;
                e->result = last ? 0 : 6;
                strcpy(e->text, last ? "Firmware updated" : "Updating firmware");
            }
        }
    }
}

u32 WaitForEvent(int timeout_ms, void **devp, ev **args)
{
    struct timespec t0, t;
    clock_gettime(CLOCK_MONOTONIC, &t0);
    if (handed) { ev_free(handed); handed = NULL; }
    *devp = NULL; *args = NULL;
    for (;;) {
        poll();
        if (queue) {
            handed = queue;
            queue = queue->next;
            *devp = handed->d;
            *args = handed;
            return handed->type;
        }
        clock_gettime(CLOCK_MONOTONIC, &t);
        if ((t.tv_sec - t0.tv_sec) * 1000 + (t.tv_nsec - t0.tv_nsec) / 1000000 >= timeout_ms) return 0;
        usleep(5000);
    }
}

/* ---- device ---- */

static void reset_feedback(dev *d, int buzzer, int led)
{
    char key[64];
    for (int i = 0; buzzer && i < NBUZ; i++) {
        snprintf(key, sizeof key, "buzzer.%s", buz_keys[i]);
        d->buz[i] = stub_desc_long(key, 0);
    }
    for (int i = 0; led && i < NLED; i++) {
        snprintf(key, sizeof key, "led.%s", led_keys[i]);
        d->led[i] = stub_desc_long(key, 0);
    }
}

static void reset_snapshot(dev *d)
{
    d->lights = 0;
    d->format = 1;
    d->scale = 0;
    d->quality = 80;
    for (int i = 0; i < 3; i++) { d->flags[i] = 0; d->shutter[i] = 1.0; }
}

void *NewDevice(const char *identifier)
{
    dev *d = calloc(1, sizeof *d);
    d->type = T_DEV;
    d->state = CLOSED;
    d->id = identifier ? strdup(identifier) : NULL;
    reset_snapshot(d);
    reset_feedback(d, 1, 1);
    d->next = devices;
    devices = d;
    return d;
}

void ObjectFree(void *o)
{
    int *type = o;
    if (!o) return;
    if (*type == T_DICT && o != lib_props) {
        for (dev *d = devices; d; d = d->next) if (d->props == o) return; /* owned by its device */
        dict_free(o);
    } else if (*type == T_ITER) free(o);
    else if (*type == T_DEV && find_dev(o)) {
        dev *d = o, **p = &devices;
        for (ev **q = &queue; *q;) {
            if ((*q)->d == d) { ev *e = *q; *q = e->next; ev_free(e); }
            else q = &(*q)->next;
        }
        if (handed && handed->d == d) handed->d = NULL;
        while (*p != d) p = &(*p)->next;
        *p = d->next;
        /* The struct is kept (as no device), so a handle is never reused in the run: a finalizer
           may still call with a freed one. */
        if (d->props) dict_free(d->props);
        d->props = NULL;
        d->type = 0;
    }
}

/* Fails (DeviceNotGood) unless the device is connected. */
static dev *good(void *h)
{
    dev *d = find_dev(h);
    static const char *names[] = { "Good", "Pending", "Unplugged", "Closed" };
    char msg[128];
    if (d && d->state == GOOD && plugged(d)) return d;
    snprintf(msg, sizeof msg, "Device is not connected (state %s)", names[d ? d->state : CLOSED]);
    stub_set_error(3, msg);
    return NULL;
}

u32 DeviceOpen(void *h)
{
    dev *d = find_dev(h);
    if (!d) { stub_set_error(7, "Invalid device handle"); return 0; }
    stub_log(4, "Opening device");
    set_state(d, PENDING);
    if (!plugged(d)) { set_state(d, UNPLUGGED); return 1; }
    d->doc = 0;
    set_state(d, GOOD);
    return 1;
}

u32 DeviceClose(void *h)
{
    dev *d = find_dev(h);
    if (!d) { stub_set_error(7, "Invalid device handle"); return 0; }
    stub_log(4, "Closing device");
    d->fw_total = d->fw_step = 0;
    set_state(d, CLOSED);
    return 1;
}

u32 DeviceIsPlugged(void *h) { dev *d = find_dev(h); return d && plugged(d); }
u32 DeviceGetState(void *h) { return stub_dev_state(h); }

u32 DeviceSetEventFilter(void *h, u32 filter)
{
    dev *d = find_dev(h);
    /* Refused quietly: Device's finalizer sets the filter of a freed handle, at any time on its
       own thread, and an error would reach the log handler there (at exit, a crash). */
    if (!d) return 0;
    d->filter = filter;
    return 1;
}

u32 DeviceSetSessionId(void *h, const char *session)
{
    dev *d = find_dev(h);
    if (!d) { stub_set_error(7, "Invalid device handle"); return 0; }
    snprintf(d->session, sizeof d->session, "%s", session ? session : "");
    return 1;
}

/* The device's properties are its description's property.* lines, kept (with changes) for the run. */
void *DeviceGetProperties(void *h)
{
    dev *d = find_dev(h);
    char path[4200], line[1024];
    FILE *f;
    if (!d || !plugged(d)) { stub_set_error(3, "Device is not plugged in"); return NULL; }
    if (d->props) return d->props;
    d->props = dict_new();
    snprintf(path, sizeof path, "%s/device.txt", stub_dir());
    if ((f = fopen(path, "r"))) {
        while (fgets(line, sizeof line, f)) {
            char *eq = strchr(line, '=');
            if (strncmp(line, "property.", 9) || !eq) continue;
            *eq = 0;
            eq[1 + strcspn(eq + 1, "\r\n")] = 0;
            dict_set(d->props, line + 9, eq + 1);
        }
        fclose(f);
    }
    return d->props;
}

static int memory_ready(void)
{
    if (!memory) {
        memory_size = stub_desc_long("persistent_size", 0);
        memory = calloc(memory_size > 0 ? memory_size : 1, 1);
    }
    return 1;
}

int DevicePersistentGetSize(void *h) { return good(h) && memory_ready() ? (int)memory_size : 0; }

static int memory_range(int offset, int size)
{
    if (offset >= 0 && size >= 0 && (long)offset + size <= memory_size) return 1;
    stub_set_error(7, "Persistent memory range out of bounds");
    return 0;
}

u32 DevicePersistentGetData(void *h, unsigned char *data, int offset, int size)
{
    if (!good(h) || !memory_ready() || !memory_range(offset, size)) return 0;
    memcpy(data, memory + offset, size);
    return 1;
}

u32 DevicePersistentSetData(void *h, const unsigned char *data, int offset, int size)
{
    if (!good(h) || !memory_ready() || !memory_range(offset, size)) return 0;
    memcpy(memory + offset, data, size);
    stub_log(4, "Wrote %d bytes of persistent memory at %d", size, offset);
    return 1;
}

/* The update is handed out as one progress event per 1 KiB block, one at each WaitForEvent. */
u32 DeviceUpdateFirmware(void *h, const void *data, int size, void *reserved)
{
    dev *d = good(h);
    if (!d) return 0;
    if (!data || size <= 0) { stub_set_error(7, "Empty firmware image"); return 0; }
    firmware = realloc(firmware, size);
    memcpy(firmware, data, size);
    d->fw_step = 0;
    d->fw_total = (size + 1023) / 1024;
    stub_log(4, "Firmware update of %d bytes started", size);
    return 1;
}

u32 DeviceAbortLongTermOperation(void *h)
{
    dev *d = good(h);
    if (!d) return 0;
    if (d->fw_step < d->fw_total) stub_log(4, "Firmware update aborted at block %d", d->fw_step);
    d->fw_total = d->fw_step;
    return 1;
}

u32 DeviceReboot(void *h)
{
    dev *d = good(h);
    if (!d) return 0;
    stub_log(4, "Rebooting device");
    d->fw_total = d->fw_step = 0;
    d->doc = 0;
    set_state(d, PENDING);
    set_state(d, GOOD);
    return 1;
}

u32 DeviceRequestMrz(void *h)
{
    dev *d = good(h);
    if (!d) return 0;
    if (!doc_present()) { stub_set_error(1, "No document present"); return 0; }
    return push_mrz(d, 0x80);
}

/* ---- licences, kept under the Guid their JSON names ---- */

static int lic_find(const char *guid)
{
    for (int i = 0; guid && i < nlic; i++)
        if (!strcasecmp(lic_guid[i], guid)) return i;
    return -1;
}

static int lic_need(void *h, const char *guid)
{
    int i;
    if (!good(h)) return -1;
    if ((i = lic_find(guid)) < 0) stub_set_error(7, "License not found on the device");
    return i;
}

u32 DeviceLicenseStore(void *h, const char *json)
{
    char guid[64];
    const char *p = json ? strstr(json, "\"Guid\"") : NULL;
    int i, n = 0;
    if (!good(h)) return 0;
    if (p) p = strchr(p + 6, '"');
    while (p && p[1 + n] && p[1 + n] != '"' && n < 63) { guid[n] = p[1 + n]; n++; }
    guid[n] = 0;
    if (!n) { stub_set_error(7, "License has no Guid"); return 0; }
    if ((i = lic_find(guid)) < 0) {
        if (nlic == 64) { stub_set_error(1, "License storage full"); return 0; }
        i = nlic++;
        lic_guid[i] = strdup(guid);
    } else free(lic_text[i]);
    lic_text[i] = strdup(json);
    stub_log(4, "License %s stored", guid);
    return 1;
}

int DeviceLicenseRetrieveSize(void *h, const char *guid)
{
    int i = lic_need(h, guid);
    return i < 0 ? 0 : (int)strlen(lic_text[i]) + 1;
}

u32 DeviceLicenseRetrieve(void *h, const char *guid, char *buf, int size)
{
    int i = lic_need(h, guid);
    if (i < 0 || size <= 0) return 0;
    snprintf(buf, size, "%s", lic_text[i]);
    return 1;
}

int DeviceLicenseExists(void *h, const char *guid) { return good(h) && lic_find(guid) >= 0; }

u32 DeviceLicenseRemove(void *h, const char *guid)
{
    int i = lic_need(h, guid);
    if (i < 0) return 0;
    free(lic_guid[i]); free(lic_text[i]);
    nlic--;
    lic_guid[i] = lic_guid[nlic];
    lic_text[i] = lic_text[nlic];
    return 1;
}

int DeviceLicenseGetCount(void *h) { return good(h) ? nlic : -1; }

int DeviceLicenseGetGuidSize(void *h, int i)
{
    return good(h) && i >= 0 && i < nlic ? (int)strlen(lic_guid[i]) + 1 : 0;
}

u32 DeviceLicenseGetGuid(void *h, int i, char *buf, int size)
{
    if (!DeviceLicenseGetGuidSize(h, i) || size <= 0) return 0;
    snprintf(buf, size, "%s", lic_guid[i]);
    return 1;
}

/* ---- snapshot settings ---- */

#define SETTER(name, type, field) \
    u32 name(void *h, type v) { dev *d = find_dev(h); if (!d) return 0; d->field = v; return 1; }
SETTER(DeviceSnapshotSetScale, u32, scale)
SETTER(DeviceSnapshotSetFormat, u32, format)
SETTER(DeviceSnapshotSetJpegQuality, int, quality)

static dev *light_dev(void *h, u32 light)
{
    dev *d = find_dev(h);
    if (d && light < 3) return d;
    stub_set_error(7, "Invalid device or light");
    return NULL;
}

u32 DeviceSnapshotSetLight(void *h, u32 light, u32 on)
{
    dev *d = light_dev(h, light);
    if (!d) return 0;
    d->lights = on ? d->lights | 1u << light : d->lights & ~(1u << light);
    return 1;
}

u32 DeviceSnapshotGetLightFlags(void *h, u32 light) { dev *d = light_dev(h, light); return d ? d->flags[light] : 0; }

u32 DeviceSnapshotSetLightFlags(void *h, u32 light, u32 flags)
{
    dev *d = light_dev(h, light);
    if (d) d->flags[light] = flags;
    return d != NULL;
}

double DeviceSnapshotGetLightShutterWidthFactor(void *h, u32 light) { dev *d = light_dev(h, light); return d ? d->shutter[light] : 0; }

u32 DeviceSnapshotSetLightShutterWidthFactor(void *h, u32 light, double f)
{
    dev *d = light_dev(h, light);
    if (d) d->shutter[light] = f;
    return d != NULL;
}

u32 DeviceSnapshotReset(void *h)
{
    dev *d = find_dev(h);
    if (!d) { stub_set_error(7, "Invalid device handle"); return 0; }
    reset_snapshot(d);
    return 1;
}

/* ---- snapshot ---- */

static void blob_write(void *ctx, void *data, int size)
{
    blob *b = ctx;
    b->p = realloc(b->p, b->n + size);
    memcpy(b->p + b->n, data, size);
    b->n += size;
}

/* Cuts RECT (x, y, w, h; clamped) out of an image and encodes it in the set format. */
static void encode(blob *b, const unsigned char *px, int w, int h, int c, const int *r, dev *d)
{
    int x0 = r[0] < 0 ? 0 : r[0], y0 = r[1] < 0 ? 0 : r[1];
    int cw = (r[0] + r[2] > w ? w : r[0] + r[2]) - x0, ch = (r[1] + r[3] > h ? h : r[1] + r[3]) - y0;
    if (cw <= 0 || ch <= 0) return;
    unsigned char *cut = malloc((size_t)cw * ch * c);
    for (int y = 0; y < ch; y++) memcpy(cut + (size_t)y * cw * c, px + ((size_t)(y0 + y) * w + x0) * c, (size_t)cw * c);
    if (d->format == 2) stbi_write_jpg_to_func(blob_write, b, cw, ch, c, cut, d->quality);
    else if (d->format == 4) stbi_write_png_to_func(blob_write, b, cw, ch, c, cut, cw * c);
    else stbi_write_bmp_to_func(blob_write, b, cw, ch, c, cut);
    free(cut);
    b->w = cw;
    b->h = ch;
}

/* The document's rectangle KEY ("x,y,w,h" in full-resolution pixels), divided by the scale. */
static int doc_rect(const char *key, int f, int *r)
{
    const char *v = file_value("document/document.txt", key);
    if (!v || sscanf(v, "%d,%d,%d,%d", r, r + 1, r + 2, r + 3) != 4) return 0;
    for (int i = 0; i < 4; i++) r[i] /= f;
    return 1;
}

static int snap_light(dev *d, u32 light)
{
    static const char *clip_keys[4] = { "", "document", "face", "mrz" };
    static const u32 clip_flags[4] = { 0, 0x0002, 0x0010, 0x0200 };
    char path[4200], key[64];
    u32 fl = d->flags[light];
    int w, h, c = fl & 0x0004 ? 1 : 3, f = (1 << (d->scale > 2 ? 2 : d->scale)) * (fl & 0x0008 ? 2 : 1);
    unsigned char *px;
    ev *e;
    snprintf(path, sizeof path, "%s/document/%s.png", stub_dir(), light_names[light]);
    if (!(px = stbi_load(path, &w, &h, NULL, c))) {
        snprintf(path, sizeof path, "No %s image of the document", light_names[light]);
        stub_set_error(1, path);
        return 0;
    }
    if (f > 1) {
        int sw = w / f, sh = h / f;
        for (int y = 0; y < sh; y++)
            for (int x = 0; x < sw; x++) memmove(px + ((size_t)y * sw + x) * c, px + ((size_t)y * f * w + x * f) * c, c);
        w = sw;
        h = sh;
    }
    if (!(e = push(d, 8, 0x08))) { stbi_image_free(px); return 1; }
    e->format = d->format;
    e->light = light;
    e->dpm = stub_desc_long("resolution", 0) / f;
    for (int i = 0; i < 4; i++) {
        int r[4] = { 0, 0, w, h };
        snprintf(key, sizeof key, "shape.%s", i ? clip_keys[i] : "none");
        e->shape[i] = doc_long(key, 9999);
        if (!i || ((fl & clip_flags[i]) && doc_rect(clip_keys[i], f, r))) encode(&e->img[i], px, w, h, c, r, d);
    }
    e->clipped = e->img[1].n > 0;
    doc_rect("mrz", f, e->rect);
    e->motion = doc_long("motion_per_mille", 0) / 1000.0;
    if (fl & 0x0080)
        for (int i = 0; i < 4; i++) {
            snprintf(key, sizeof key, "uv.%s", i ? clip_keys[i] : "all");
            e->uv[i] = doc_long(key, 0);
        }
    e->ir = light == 0 && doc_long("infrared_ink", 0);
    for (int i = 1; (fl & 0x0100) && i <= 9; i++) {
        snprintf(key, sizeof key, "barcode%d", i);
        const char *v = file_value("document/document.txt", key);
        if (!v) break;
        e->bar[e->nbar] = strdup(v);
        e->barsize[e->nbar++] = strlen(v);
    }
    stbi_image_free(px);
    return 1;
}

/* One image event per enabled light, then snapshot completed. */
u32 DeviceSnapshotRequest(void *h)
{
    dev *d = good(h);
    if (!d) return 0;
    if (!doc_present()) { stub_set_error(1, "No document present"); return 0; }
    stub_log(4, "Snapshot with lights 0x%x", d->lights);
    for (u32 l = 0; l < 3; l++)
        if ((d->lights & 1u << l) && !snap_light(d, l)) return 0;
    push(d, 32, 0x20);
    return 1;
}

/* ---- event arguments ---- */

u32 EventArgsGetDeviceState(ev *e) { return e ? e->state : CLOSED; }
u32 EventArgsGetDocumentPresent(ev *e) { return e && e->present; }

static u32 copy_text(ev *e, char *buf, int size)
{
    if (!e || !buf || size <= 0) return 0;
    snprintf(buf, size, "%s", e->text);
    return 1;
}

u32 EventArgsGetMrz(ev *e, char *buf, int size) { return copy_text(e, buf, size); }
u32 EventArgsGetProgressMessage(ev *e, char *buf, int size) { return copy_text(e, buf, size); }

u32 EventArgsGetProgress(ev *e, int *pages, int *total, u32 *result)
{
    *pages = e ? e->pages : 0;
    *total = e ? e->total : 0;
    *result = e ? e->result : 1;
    return e != NULL;
}

u32 EventArgsGetScanFormat(ev *e) { return e ? e->format : 0; }
u32 EventArgsGetScanLight(ev *e) { return e ? e->light : 0; }
u32 EventArgsGetScanResult(ev *e) { return e ? e->result : 1; }
double EventArgsGetScanMotion(ev *e) { return e ? e->motion : 0; }
u32 EventArgsGetScanDocumentIsClipped(ev *e) { return e && e->clipped; }

u32 EventArgsGetScanResolution(ev *e, int *x, int *y)
{
    *x = *y = e ? e->dpm : 0;
    return e != NULL;
}

static blob *clip(ev *e, u32 i) { return e && i < 4 ? &e->img[i] : NULL; }

int EventArgsGetClippedScanDataSize(ev *e, u32 i) { blob *b = clip(e, i); return b ? b->n : 0; }
int EventArgsGetScanDataSize(ev *e) { return EventArgsGetClippedScanDataSize(e, 0); }

u32 EventArgsGetClippedScanData(ev *e, u32 i, void *buf, int size)
{
    blob *b = clip(e, i);
    if (!b || !b->n || size < b->n) return 0;
    memcpy(buf, b->p, b->n);
    return 1;
}

u32 EventArgsGetScanData(ev *e, void *buf, int size) { return EventArgsGetClippedScanData(e, 0, buf, size); }

u32 EventArgsGetClippedScanDimensions(ev *e, u32 i, int *x, int *y)
{
    blob *b = clip(e, i);
    *x = b ? b->w : 0;
    *y = b ? b->h : 0;
    return b != NULL;
}

u32 EventArgsGetClippedScanMillimeters(ev *e, u32 i, double *x, double *y)
{
    blob *b = clip(e, i);
    *x = b && e->dpm ? b->w * 1000.0 / e->dpm : 0;
    *y = b && e->dpm ? b->h * 1000.0 / e->dpm : 0;
    return b != NULL;
}

int EventArgsGetClippedScanShape(ev *e, u32 i) { return e && i < 4 ? e->shape[i] : 9999; }

u32 EventArgsGetMrzRegionCoordinates(ev *e, int *x, int *y, int *w, int *h)
{
    *x = e ? e->rect[0] : 0;
    *y = e ? e->rect[1] : 0;
    *w = e ? e->rect[2] : 0;
    *h = e ? e->rect[3] : 0;
    return e != NULL;
}

int EventArgsGetScanUvReaction(ev *e) { return e ? e->uv[0] : 0; }
int EventArgsGetScanUvReactionForTest(ev *e, u32 test) { return e && test < 4 ? e->uv[test] : 0; }
int EventArgsGetScanHasInfraredInk(ev *e) { return e && e->ir; }
int EventArgsGetBarcodesCount(ev *e) { return e ? e->nbar : 0; }
int EventArgsGetBarcodeSize(ev *e, int i) { return e && i >= 0 && i < e->nbar ? e->barsize[i] : 0; }

u32 EventArgsGetBarcode(ev *e, int i, void *buf, int size)
{
    int n = EventArgsGetBarcodeSize(e, i);
    if (!n || size < n) return 0;
    memcpy(buf, e->bar[i], n);
    return 1;
}

/* ---- feedback: buzzer and LED settings are kept; performing logs them ---- */

#define BUZ(name, i) \
    int DeviceBuzzerGet##name(void *h) { dev *d = find_dev(h); return d ? d->buz[i] : 0; } \
    u32 DeviceBuzzerSet##name(void *h, int v) { dev *d = find_dev(h); if (d) d->buz[i] = v; return d != NULL; }
#define LED(name, i, type) \
    type DeviceLedGet##name(void *h) { dev *d = find_dev(h); return d ? d->led[i] : 0; } \
    u32 DeviceLedSet##name(void *h, type v) { dev *d = find_dev(h); if (d) d->led[i] = v; return d != NULL; }
BUZ(Volume, 0)
BUZ(Frequency, 1)
BUZ(Duration, 2)
BUZ(HighTime, 3)
BUZ(LowTime, 4)
LED(Color, 0, int)
LED(Duration, 1, int)
LED(HighTime, 2, int)
LED(LowTime, 3, int)
LED(Usage, 4, u32)

/* The duty cycle is the high time's share of the period (high + low time), in percent. */
int DeviceBuzzerGetDutyCycle(void *h)
{
    dev *d = find_dev(h);
    int period = d ? d->buz[3] + d->buz[4] : 0;
    return period > 0 ? d->buz[3] * 100 / period : 0;
}

u32 DeviceBuzzerSetDutyCycle(void *h, int v)
{
    dev *d = find_dev(h);
    if (!d) return 0;
    int period = d->buz[3] + d->buz[4];
    d->buz[3] = period * v / 100;
    d->buz[4] = period - d->buz[3];
    return 1;
}

u32 DeviceBuzzerReset(void *h) { dev *d = find_dev(h); if (d) reset_feedback(d, 1, 0); return d != NULL; }
u32 DeviceLedReset(void *h) { dev *d = find_dev(h); if (d) reset_feedback(d, 0, 1); return d != NULL; }

/* WHAT: 0x01 the LED, 0x02 the buzzer. */
u32 DeviceFeedbackPerform(void *h, u32 what)
{
    dev *d = good(h);
    if (!d) return 0;
    if (what & 1)
        stub_log(4, "LED color %d for %d ms (%d/%d ms, usage %d)", d->led[0], d->led[1], d->led[2], d->led[3], d->led[4]);
    if (what & 2)
        stub_log(4, "Buzzer volume %d at %d Hz for %d ms (%d/%d ms)", d->buz[0], d->buz[1], d->buz[2], d->buz[3], d->buz[4]);
    return 1;
}

u32 DeviceBuzzerPerform(void *h) { return DeviceFeedbackPerform(h, 2); }
u32 DeviceLedPerform(void *h) { return DeviceFeedbackPerform(h, 1); }
