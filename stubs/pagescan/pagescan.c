// Stand-in for PageScanApi.dll (libPageScanApi.so), a page scanner: the device is $STUB_DEVICES/pagescan/, the document on its glass $STUB_DEVICES/pagescan/document/; what it is sent is kept in memory for the run.
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <math.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>
#define STB_IMAGE_STATIC
#define STB_IMAGE_IMPLEMENTATION
#include <stb/stb_image.h>
#define STB_IMAGE_WRITE_STATIC
#define STB_IMAGE_WRITE_IMPLEMENTATION
#include <stb/stb_image_write.h>

#define API __attribute__((visibility("default")))

enum { OK = 0, FAILED = 1, NOTFOUND = 51, NOTCONN = 52, BADBUF = 71, BADARG = 73, UNSUPP = 98 };
enum { F_UV = 0, F_BARCODE = 2, F_MSR = 3, F_TEXT = 4, F_EXTLED = 5, F_BUZZER = 6, F_GRAPHIC = 7, F_BATTERY = 10, F_RTC = 11 };
enum { RAW, BMP, PNG, JPG };

typedef void (*debug_cb)(int, const char *, const char *, int, const char *, const char *);
typedef void (*plug_cb)(bool);
typedef void (*insert_cb)(int *);
typedef void (*void_cb)(void);
typedef void (*touch_cb)(int, float, float);

typedef struct __attribute__((packed)) { char date[12], time[9]; int32_t version, number; } ApiInfo;
typedef struct __attribute__((packed)) { char date[12], time[9]; bool uv, color, barcode, msr, display, extled, buzzer; int32_t version, number; } SysInfo;
typedef struct { int32_t ir, uv, uv3, vis; uint32_t res, flags; } ScanSettings;
typedef struct __attribute__((packed)) { bool enabled; uint8_t color, usage; uint32_t duration, high, low; } Led;
typedef struct __attribute__((packed)) { uint8_t volume; int32_t duration, high, low; } Buzzer;
typedef struct { unsigned char *px; int w, h; } Img;
typedef struct { unsigned page, pos; unsigned char *data; size_t len; } DisplayImage;
typedef struct { char guid[37]; char *json; } Licence;
typedef struct { char *data; size_t len; } Bytes;

static int err_code;
static char err_text[512], session[128], dll_version[64];
static debug_cb on_debug;
static int debug_max = 16;
static plug_cb on_plug;
static insert_cb on_insert;
static void_cb on_remove, on_ocr, on_msr, on_barcode;
static touch_cb on_touch;
static pthread_t watcher;
static bool watching;

/* What the device was sent, kept for the run. */
static bool connected, autoreset;
static long clock_offset;
static Bytes firmware, updates[3], config;
static bool config_set;
static Licence licences[64];
static int nlicences;
static Led leds[2];
static uint8_t ext_color;
static Buzzer buzzer;
static char display_text[256];
static DisplayImage display_images[128], shown;
static int ndisplay_images;

/* Scanning. */
static const ScanSettings default_settings = { 1, 0, 0, 1, 2, 0 };
static ScanSettings settings = { 1, 0, 0, 1, 2, 0 };
static double exposure[4] = { 1, 1, 1, 1 }, thumb_exposure = 1;
static const char *light_names[4] = { "infrared", "visible", "ultraviolet", "ultraviolet-visible" };
static Img scans[4], thumb;
static bool scanned, ambient_done;
static int scan_ppm, thumb_ppm;
static double scan_scale;
static char *ocr;
static Bytes msr, barcode_pc, barcode_out, queue[256];
static int msr_tracks, nqueue, queue_size = 10;
static unsigned char *prepared;
static size_t prepared_len;
static int prepared_kind = -1;
static bool uv_enabled[3];
static int uv_results[3] = { 2, 2, 2 };

static const struct { int key; const char *name; } property_names[] = {
  {3, "DllVersionString"}, {4, "ApiVersionString"}, {20, "DeviceVid"}, {21, "DevicePid"}, {22, "DeviceFirmwareDate"},
  {23, "DeviceFirmwareTime"}, {24, "DeviceFirmwareVersionString"}, {25, "DeviceFirmwareVersionMajor"},
  {26, "DeviceFirmwareVersionMinor"}, {30, "DeviceBarcodeFirmwareRevisionInfo"}, {51, "DeviceProductionId"},
  {52, "DeviceSerialNumber"}, {53, "DevicePcbRevision"}, {54, "DeviceIlluminationRevision"},
  {55, "DeviceIlluminationRevisionVerbose"}, {56, "DeviceIlluminationGeneration"},
  {57, "DeviceIlluminationGenerationVerbose"}, {58, "DeviceIlluminationVariant"},
  {59, "DeviceIlluminationVariantVerbose"}, {121, "DeviceSupportBarcodeOnPc"}, {122, "DeviceSupportRfid"},
};
static const char *feature_names[] = { "UvLight", "Color", "Barcode", "Msr", "TextDisplay", "ExternalStatusLed",
  "ExternalBuzzer", "GraphicalDisplay", "", "GlareReduction", "BatteryChargeLevel", "RealTimeClock", "DocFlipHandling" };

/* ---- logging and errors ---- */

static void logm(int level, const char *fn, const char *fmt, ...)
{
  debug_cb cb = on_debug;
  if (!cb || level > debug_max) return;
  char msg[700], thread[24];
  int n = *session ? snprintf(msg, sizeof msg, "[%s] ", session) : 0;
  va_list ap;
  va_start(ap, fmt);
  vsnprintf(msg + n, sizeof msg - n, fmt, ap);
  va_end(ap);
  struct timespec ts;
  clock_gettime(CLOCK_MONOTONIC, &ts);
  snprintf(thread, sizeof thread, "%ld", (long)syscall(SYS_gettid));
  cb((int)(ts.tv_sec * 1000 + ts.tv_nsec / 1000000), thread, "psa", level, fn, msg);
}

static int fail(const char *fn, int code, const char *fmt, ...)
{
  va_list ap;
  int n = snprintf(err_text, sizeof err_text, "%s: ", fn);
  va_start(ap, fmt);
  vsnprintf(err_text + n, sizeof err_text - n, fmt, ap);
  va_end(ap);
  err_code = code;
  logm(18, fn, "%s", err_text);
  return code;
}
#define FAIL(code, ...) fail(__func__, code, __VA_ARGS__)

API void SetupDebug(debug_cb cb, int max_level)
{
  on_debug = cb;
  debug_max = max_level;
}

API void GetLastPSAError(int *code, char *message, int max)
{
  if (code) *code = err_code;
  if (message && max > 0) snprintf(message, max, "%s", err_text);
}

/* ---- the device folder ---- */

static bool path(char *out, size_t n, const char *rel)
{
  const char *root = getenv("STUB_DEVICES");
  if (!root || !*root) return false;
  snprintf(out, n, "%s/pagescan%s%s", root, rel ? "/" : "", rel ? rel : "");
  return true;
}

static bool exists(const char *rel)
{
  char p[4096];
  struct stat st;
  return path(p, sizeof p, rel) && stat(p, &st) == 0;
}

static char *read_file(const char *rel, size_t *len)
{
  char p[4096];
  FILE *f;
  if (!path(p, sizeof p, rel) || !(f = fopen(p, "rb"))) return NULL;
  fseek(f, 0, SEEK_END);
  long n = ftell(f);
  fseek(f, 0, SEEK_SET);
  char *data = malloc(n + 1);
  n = fread(data, 1, n, f);
  fclose(f);
  data[n] = 0;
  if (len) *len = n;
  return data;
}

/* The value of "key=value" in a description file, trimmed; comment lines start with '#'. */
static bool describe(const char *file, const char *key, char *out, size_t n)
{
  char *text = read_file(file, NULL), *line, *save = NULL;
  bool found = false;
  if (!text) return false;
  size_t klen = strlen(key);
  for (line = strtok_r(text, "\r\n", &save); line && !found; line = strtok_r(NULL, "\r\n", &save)) {
    while (isspace((unsigned char)*line)) line++;
    if (strncmp(line, key, klen) || line[klen] != '=') continue;
    char *v = line + klen + 1, *e = v + strlen(v);
    while (e > v && isspace((unsigned char)e[-1])) *--e = 0;
    snprintf(out, n, "%s", v);
    found = true;
  }
  free(text);
  return found;
}

static double describe_num(const char *file, const char *key, double fallback)
{
  char v[256];
  return describe(file, key, v, sizeof v) ? strtod(v, NULL) : fallback;
}

static int describe_nums(const char *file, const char *key, double *out, int max)
{
  char v[256], *p = v, *end;
  int n = 0;
  if (!describe(file, key, v, sizeof v)) return 0;
  while (n < max) {
    double d = strtod(p, &end);
    if (end == p) break;
    out[n++] = d;
    p = end;
  }
  return n;
}

#define DEVICE "device.txt"
#define DOCUMENT "document/document.txt"

static unsigned features(void)
{
  char v[512], *tok, *save = NULL;
  unsigned flags = 0;
  if (!describe(DEVICE, "Features", v, sizeof v)) return 0;
  for (tok = strtok_r(v, " ,\t", &save); tok; tok = strtok_r(NULL, " ,\t", &save))
    for (unsigned i = 0; i < sizeof feature_names / sizeof *feature_names; i++)
      if (*feature_names[i] && !strcmp(tok, feature_names[i])) flags |= 1u << i;
  return flags;
}

static int need(const char *fn, int feature)
{
  bool plugged = exists(NULL);
  if (connected && !plugged) connected = false;
  if (!connected) {
    if (!autoreset || !plugged) return fail(fn, NOTCONN, "no device connected");
    connected = true;
    logm(20, fn, "auto-reset: connected again");
  }
  if (feature >= 0 && !(features() & (1u << feature))) return fail(fn, UNSUPP, "the device lacks %s", feature_names[feature]);
  return OK;
}
#define NEED(feature) do { int r_ = need(__func__, feature); if (r_) return r_; } while (0)

/* Runs one callback on a thread of its own that ends with it, so no thread of the stand-in stays
   attached to the caller's runtime (Mono would wait for it at exit). */
static void *deliver(void *arg)
{
  int event = *(int *)arg, mode = 0;
  plug_cb plug = on_plug;
  insert_cb in = on_insert;
  void_cb out = on_remove;
  if (event < 2 && plug) plug(event == 1);
  if (event == 3 && in) in(&mode);
  if (event == 2 && out) out();
  return NULL;
}

static void fire(int event)
{
  pthread_t t;
  if (pthread_create(&t, NULL, deliver, &event) == 0) pthread_join(t, NULL);
}

static bool seen_plugged, seen_document;
static pthread_mutex_t seen_lock = PTHREAD_MUTEX_INITIALIZER;

/* Fires the plug (0 out, 1 in) and document (2 removed, 3 inserted) callbacks when the folders appear or disappear. */
static void *watch(void *arg)
{
  (void)arg;
  for (;;) {
    usleep(50000);
    pthread_mutex_lock(&seen_lock);
    bool p = exists(NULL), d = connected && p && exists("document"), plug = p != seen_plugged, doc = d != seen_document;
    seen_plugged = p;
    seen_document = d;
    if (plug && !p) connected = false;
    pthread_mutex_unlock(&seen_lock);
    if (plug) fire(p);
    if (doc) fire(d ? 3 : 2);
  }
  return NULL;
}

/* The state the events start from is taken on the caller's thread when a callback is set, so a change made right after is reported. */
static void start_watching(void)
{
  pthread_mutex_lock(&seen_lock);
  seen_plugged = exists(NULL);
  seen_document = connected && seen_plugged && exists("document");
  pthread_mutex_unlock(&seen_lock);
  if (!watching) watching = pthread_create(&watcher, NULL, watch, NULL) == 0;
}

API void SetupOnDevicePlugCallback(plug_cb cb) { on_plug = cb; if (cb) start_watching(); }
API void SetupOnDocumentCallback(insert_cb cb) { on_insert = cb; if (cb) start_watching(); }
API void SetupOnDocumentRemoveCallback(void_cb cb) { on_remove = cb; if (cb) start_watching(); }
API void SetupOnOcrCallback(void_cb cb) { on_ocr = cb; }
API void SetupOnMsrCallback(void_cb cb) { on_msr = cb; }
API void SetupOnBarcodeCallback(void_cb cb) { on_barcode = cb; }
API void SetupOnTouchDisplayCallback(touch_cb cb) { on_touch = cb; }

/* ---- information and properties ---- */

static int dpi_of(unsigned resolution)
{
  double dpi[5];
  return resolution >= 1 && resolution <= 5 && describe_nums(DEVICE, "Dpi", dpi, 5) == 5 ? (int)dpi[resolution - 1] : 0;
}

static int ppm_of(int dpi) { return (int)lround(dpi / 0.0254); }

API int GetResolutionInfo(unsigned resolution, int *w, int *h, int *ppmx, int *ppmy)
{
  NEED(-1);
  double glass[2];
  int dpi = dpi_of(resolution);
  if (!dpi) return FAIL(BADARG, "no resolution %u", resolution);
  if (describe_nums(DEVICE, "GlassMm", glass, 2) != 2) return FAIL(FAILED, "the device describes no glass");
  *ppmx = *ppmy = ppm_of(dpi);
  *w = (int)lround(glass[0] * *ppmx / 1000);
  *h = (int)lround(glass[1] * *ppmy / 1000);
  return OK;
}

API int GetAPIInfo(ApiInfo *info)
{
  memset(info, 0, sizeof *info);
  snprintf(info->date, sizeof info->date, "%s", __DATE__);
  snprintf(info->time, sizeof info->time, "%s", __TIME__);
  info->version = (int)describe_num(DEVICE, "ApiVersion", 0);
  info->number = (int)describe_num(DEVICE, "ApiNumber", 0);
  return OK;
}

API const char *GetDllVersion(void)
{
  if (!describe(DEVICE, "DllVersionString", dll_version, sizeof dll_version)) *dll_version = 0;
  return dll_version;
}

API int GetSystemInfo(SysInfo *info)
{
  NEED(-1);
  unsigned f = features();
  memset(info, 0, sizeof *info);
  describe(DEVICE, "DeviceFirmwareDate", info->date, sizeof info->date);
  describe(DEVICE, "DeviceFirmwareTime", info->time, sizeof info->time);
  bool *flags[] = { &info->uv, &info->color, &info->barcode, &info->msr, &info->display, &info->extled, &info->buzzer };
  for (int i = 0; i < 7; i++) *flags[i] = f >> i & 1;
  info->version = (int)describe_num(DEVICE, "FirmwareVersion", 0);
  info->number = (int)describe_num(DEVICE, "FirmwareNumber", 0);
  return OK;
}

API int GetSystemInfoFlags(unsigned *flags) { NEED(-1); *flags = features(); return OK; }

API int GetSystemVidPid(int *vid, int *pid)
{
  NEED(-1);
  *vid = (int)describe_num(DEVICE, "DeviceVid", 0);
  *pid = (int)describe_num(DEVICE, "DevicePid", 0);
  return OK;
}

API int GetBatteryChargeLevel(int *percent)
{
  NEED(F_BATTERY);
  double v = describe_num(DEVICE, "BatteryLevel", -1);
  if (v < 0) return FAIL(FAILED, "no battery level");
  *percent = (int)v;
  return OK;
}

API int GetRealTimeClock(int *y, int *mo, int *d, int *h, int *mi, int *s)
{
  NEED(F_RTC);
  time_t t = time(NULL) + clock_offset;
  struct tm tm;
  gmtime_r(&t, &tm);
  *y = tm.tm_year + 1900; *mo = tm.tm_mon + 1; *d = tm.tm_mday;
  *h = tm.tm_hour; *mi = tm.tm_min; *s = tm.tm_sec;
  return OK;
}

API int SetRealTimeClock(int y, int mo, int d, int h, int mi, int s)
{
  NEED(F_RTC);
  struct tm tm = { .tm_year = y - 1900, .tm_mon = mo - 1, .tm_mday = d, .tm_hour = h, .tm_min = mi, .tm_sec = s };
  time_t t = timegm(&tm);
  if (tm.tm_year != y - 1900 || tm.tm_mon != mo - 1 || tm.tm_mday != d || tm.tm_hour != h || tm.tm_min != mi || tm.tm_sec != s)
    return FAIL(BADARG, "%04d-%02d-%02d %02d:%02d:%02d is no time", y, mo, d, h, mi, s);
  clock_offset = (long)(t - time(NULL));
  logm(20, __func__, "clock set, %ld s from the PC clock", clock_offset);
  return OK;
}

/* A property's text: the stand-in's own compile date and time, a DeviceSupport* key from Features, else its key in device.txt. */
static bool property(unsigned key, char *out, size_t n)
{
  if (key == 1 || key == 2) return snprintf(out, n, "%s", key == 1 ? __DATE__ : __TIME__) > 0;
  if (!connected || !exists(NULL)) return false;
  if ((key >= 100 && key <= 110) || key == 120) {
    unsigned bit = key == 120 ? 12 : key <= 107 ? key - 100 : key - 99;
    return snprintf(out, n, "%u", features() >> bit & 1) > 0;
  }
  for (unsigned i = 0; i < sizeof property_names / sizeof *property_names; i++)
    if (property_names[i].key == (int)key) return describe(DEVICE, property_names[i].name, out, n);
  return false;
}

static bool number(unsigned key, int kind, double *value)
{
  char v[256], *end;
  if (!property(key, v, sizeof v) || !*v) return false;
  if (kind == 2) *value = strtod(v, &end);
  else if (kind == 1 && *v == '-') return false;
  else *value = (double)strtoll(v, &end, 0);
  return !*end && (kind == 2 || (kind == 0 ? *value >= INT32_MIN && *value <= INT32_MAX : *value <= UINT32_MAX));
}

API bool HasPropertyString(unsigned key) { char v[256]; return property(key, v, sizeof v); }
API bool HasPropertyInt(unsigned key) { double v; return number(key, 0, &v); }
API bool HasPropertyUInt(unsigned key) { double v; return number(key, 1, &v); }
API bool HasPropertyDouble(unsigned key) { double v; return number(key, 2, &v); }

#define NEED_PROPERTY(key) do { if ((key) > 2) NEED(-1); } while (0)

API int GetPropertyStringSize(unsigned key, int *size)
{
  char v[256];
  NEED_PROPERTY(key);
  if (!property(key, v, sizeof v)) return FAIL(BADARG, "no property %u", key);
  *size = (int)strlen(v) + 1;
  return OK;
}

API int GetPropertyString(unsigned key, char *buffer, int size)
{
  char v[256];
  NEED_PROPERTY(key);
  if (!property(key, v, sizeof v)) return FAIL(BADARG, "no property %u", key);
  if ((int)strlen(v) >= size) return FAIL(BADBUF, "%d bytes are too few", size);
  strcpy(buffer, v);
  return OK;
}

static int get_number(const char *fn, unsigned key, int kind, double *v)
{
  if (key > 2) { int r = need(fn, -1); if (r) return r; }
  if (!number(key, kind, v)) return fail(fn, BADARG, "no %s property %u", kind == 2 ? "double" : kind ? "uint" : "int", key);
  return OK;
}

API int GetPropertyInt(unsigned key, int *value) { double v; int r = get_number(__func__, key, 0, &v); if (!r) *value = (int)v; return r; }
API int GetPropertyUInt(unsigned key, unsigned *value) { double v; int r = get_number(__func__, key, 1, &v); if (!r) *value = (unsigned)v; return r; }
API int GetPropertyDouble(unsigned key, double *value) { return get_number(__func__, key, 2, value); }

/* ---- connection ---- */

API int ConnectToDevice(void)
{
  if (!exists(NULL)) return FAIL(NOTFOUND, "no page scanner plugged in");
  if (!connected) logm(20, __func__, "connected");
  connected = true;
  return OK;
}

API int DisconnectFromDevice(void)
{
  if (connected) logm(20, __func__, "disconnected");
  connected = false;
  return OK;
}

API bool IsDeviceConnected(void) { return connected && exists(NULL); }
API bool IsDevicePlugged(void) { return exists(NULL); }
API int GetAutoReset(bool *enabled) { *enabled = autoreset; return OK; }
API int SetAutoReset(bool enabled) { autoreset = enabled; return OK; }

static void clear_scan(void)
{
  for (int i = 0; i < 4; i++) { free(scans[i].px); scans[i].px = NULL; }
  free(ocr); free(msr.data); free(barcode_pc.data);
  ocr = NULL; msr.data = barcode_pc.data = NULL; msr.len = barcode_pc.len = 0;
  msr_tracks = 0;
  scanned = false;
}

API int ResetDevice(void)
{
  NEED(-1);
  clock_offset = 0;
  free(config.data); config.data = NULL; config_set = false;
  memset(leds, 0, sizeof leds); memset(&buzzer, 0, sizeof buzzer); ext_color = 0;
  *display_text = 0;
  for (int i = 0; i < ndisplay_images; i++) free(display_images[i].data);
  ndisplay_images = 0;
  settings = default_settings;
  for (int i = 0; i < 4; i++) exposure[i] = 1;
  thumb_exposure = 1;
  ambient_done = false;
  memset(uv_enabled, 0, sizeof uv_enabled);
  clear_scan();
  logm(20, __func__, "factory settings restored");
  return OK;
}

/* ---- firmware, updates, configuration ---- */

static int hex(int c) { return isdigit(c) ? c - '0' : tolower(c) - 'a' + 10; }

static void keep(Bytes *b, const void *data, size_t len)
{
  free(b->data);
  b->data = malloc(len + 1);
  memcpy(b->data, data, len);
  b->len = len;
}

API int UpdateFirmware(const char *data, size_t size, int lines, bool flag)
{
  NEED(-1);
  int records = 0;
  bool end = false;
  for (size_t i = 0; i < size;) {
    if (isspace((unsigned char)data[i])) { i++; continue; }
    if (data[i++] != ':') return FAIL(BADARG, "Intel HEX: text outside a record after record %d", records);
    unsigned char b[262];
    int n = 0, sum = 0;
    records++;
    for (; i + 1 < size && n < 262 && isxdigit((unsigned char)data[i]) && isxdigit((unsigned char)data[i + 1]); i += 2)
      sum += b[n++] = (unsigned char)(hex(data[i]) << 4 | hex(data[i + 1]));
    if (n < 5 || n != b[0] + 5) return FAIL(BADARG, "Intel HEX record %d: wrong length", records);
    if (sum & 0xFF) return FAIL(BADARG, "Intel HEX record %d: bad checksum", records);
    if (b[3] > 5) return FAIL(BADARG, "Intel HEX record %d: unknown type %d", records, b[3]);
    if (end) return FAIL(BADARG, "Intel HEX record %d: after the end-of-file record", records);
    end = b[3] == 1;
  }
  if (!end) return FAIL(BADARG, "Intel HEX: no end-of-file record");
  if (records != lines) return FAIL(BADARG, "Intel HEX: %d records, %d announced", records, lines);
  keep(&firmware, data, size);
  logm(20, __func__, "firmware of %d records taken%s", records, flag ? " (flagged)" : "");
  return OK;
}

API int UpdateDevice(unsigned type, const unsigned char *buffer, int length)
{
  NEED(-1);
  int slot = type == 0 ? 0 : type == 1 ? 1 : type == 0xF0000000u ? 2 : -1;
  if (slot < 0) return FAIL(BADARG, "unknown update type 0x%X", type);
  if (length <= 0) return FAIL(BADARG, "empty update");
  keep(&updates[slot], buffer, length);
  logm(20, __func__, "update %d of %d bytes taken", slot, length);
  return OK;
}

API int RequestPentaConfig(int *length)
{
  NEED(-1);
  if (!config_set) {
    size_t n = 0;
    char *text = read_file("configuration.txt", &n);
    free(config.data);
    config.data = text;
    config.len = text ? n : 0;
  }
  *length = (int)config.len;
  return OK;
}

API int GetPentaConfig(unsigned char *data)
{
  NEED(-1);
  if (!config.data) return FAIL(FAILED, "no configuration requested");
  memcpy(data, config.data, config.len);
  return OK;
}

API int SetPentaConfig(const unsigned char *data, int length)
{
  NEED(-1);
  if (length <= 0) return FAIL(BADARG, "empty configuration");
  keep(&config, data, length);
  config_set = true;
  return OK;
}

/* ---- licences ---- */

static bool guid(const char *text, char out[37])
{
  if (*text == '{') text++;
  for (int i = 0; i < 36; i++) {
    char c = text[i];
    if ((i == 8 || i == 13 || i == 18 || i == 23) ? c != '-' : !isxdigit((unsigned char)c)) return false;
    out[i] = (char)tolower(c);
  }
  out[36] = 0;
  return true;
}

static int find_licence(const char *g)
{
  char key[37];
  if (g && guid(g, key))
    for (int i = 0; i < nlicences; i++)
      if (!strcmp(licences[i].guid, key)) return i;
  return -1;
}

API int LicenseStore(const char *json)
{
  NEED(-1);
  char key[37];
  const char *p = json ? strcasestr(json, "\"Guid\"") : NULL;
  if (p) for (p += 6; *p && (isspace((unsigned char)*p) || *p == ':' || *p == '"'); p++) {}
  if (!p || !guid(p, key)) return FAIL(BADARG, "the licence names no Guid");
  int i = find_licence(key);
  if (i < 0) {
    if (nlicences == 64) return FAIL(FAILED, "no room for another licence");
    i = nlicences++;
    strcpy(licences[i].guid, key);
  } else free(licences[i].json);
  licences[i].json = strdup(json);
  logm(20, __func__, "licence %s stored", key);
  return OK;
}

#define LICENCE(g) int i = find_licence(g); if (i < 0) return FAIL(BADARG, "no licence %s", g ? g : "")

API int LicenseRetrieveSize(const char *g, int *size) { NEED(-1); LICENCE(g); *size = (int)strlen(licences[i].json) + 1; return OK; }

API int LicenseRetrieve(const char *g, char *out, int size)
{
  NEED(-1);
  LICENCE(g);
  if ((int)strlen(licences[i].json) >= size) return FAIL(BADBUF, "%d bytes are too few", size);
  strcpy(out, licences[i].json);
  return OK;
}

API int LicenseRemove(const char *g)
{
  NEED(-1);
  LICENCE(g);
  free(licences[i].json);
  licences[i] = licences[--nlicences];
  return OK;
}

API int LicenseExists(const char *g, bool *exists_) { NEED(-1); *exists_ = find_licence(g) >= 0; return OK; }
API int LicenseGetCount(int *count) { NEED(-1); *count = nlicences; return OK; }

API int LicenseGetGuidSize(int index, int *size)
{
  NEED(-1);
  if (index < 0 || index >= nlicences) return FAIL(BADARG, "no licence at %d", index);
  *size = 37;
  return OK;
}

API int LicenseGetGuid(int index, char *out, int size)
{
  NEED(-1);
  if (index < 0 || index >= nlicences) return FAIL(BADARG, "no licence at %d", index);
  if (size < 37) return FAIL(BADBUF, "%d bytes are too few", size);
  strcpy(out, licences[index].guid);
  return OK;
}

/* ---- status LED, buzzer ---- */

API int SetStatusLEDSettings(bool external, Led s)
{
  NEED(external ? F_EXTLED : -1);
  if (s.color > 7 || (s.usage != 2 && s.usage != 3)) return FAIL(BADARG, "colour %d, usage %d", s.color, s.usage);
  leds[external] = s;
  return OK;
}

API int GetStatusLEDSettings(bool external, Led *s) { NEED(external ? F_EXTLED : -1); *s = leds[external]; return OK; }

API int UseStatusLED(bool external)
{
  NEED(external ? F_EXTLED : -1);
  Led *l = &leds[external];
  logm(20, __func__, "%s LED %s, colour %d, usage %d, %u ms", external ? "external" : "status", l->enabled ? "on" : "off", l->color, l->usage, l->duration);
  return OK;
}

API int SetExtStatusLED(uint8_t color)
{
  NEED(F_EXTLED);
  if (color > 7) return FAIL(BADARG, "no colour %d", color);
  ext_color = color;
  return OK;
}

API int SetBuzzerSettings2(Buzzer s)
{
  NEED(F_BUZZER);
  if (s.duration < 0 || s.high < 0 || s.low < 0) return FAIL(BADARG, "negative time");
  buzzer = s;
  return OK;
}

API int GetBuzzerSettings2(Buzzer *s) { NEED(F_BUZZER); *s = buzzer; return OK; }

API int UseBuzzer(void)
{
  NEED(F_BUZZER);
  logm(20, __func__, "buzzer at volume %d for %d ms", buzzer.volume, buzzer.duration);
  return OK;
}

/* ---- display ---- */

/* The touches a user makes while the display is used: lines "down|up X Y" (relative) in touch.txt. */
static void touches(void)
{
  touch_cb cb = on_touch;
  char *text = cb ? read_file("touch.txt", NULL) : NULL, *line, *save = NULL, kind[8];
  float x, y;
  if (!text) return;
  for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
    if (sscanf(line, "%7s %f %f", kind, &x, &y) == 3 && (!strcmp(kind, "down") || !strcmp(kind, "up")))
      cb(!strcmp(kind, "down"), x, y);
  free(text);
}

/* The length of encoded (BMP, PNG, JPEG) display data, or of raw RGB. */
static size_t image_length(const unsigned char *d, unsigned w, unsigned h)
{
  if (d[0] == 'B' && d[1] == 'M') return d[2] | d[3] << 8 | d[4] << 16 | (size_t)d[5] << 24;
  if (!memcmp(d, "\x89PNG", 4)) {
    size_t i = 8;
    for (;;) {
      size_t n = (size_t)d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
      bool last = !memcmp(d + i + 4, "IEND", 4);
      i += n + 12;
      if (last) return i;
    }
  }
  if (d[0] == 0xFF && d[1] == 0xD8) {
    size_t i = 2;
    while (!(d[i] == 0xFF && d[i + 1] == 0xD9)) i++;
    return i + 2;
  }
  return (size_t)w * h * 3;
}

static int display_image(const char *fn, DisplayImage *to, const unsigned char *data, unsigned w, unsigned h)
{
  int r = need(fn, F_GRAPHIC);
  if (r) return r;
  if (!data || !w || !h) return fail(fn, BADARG, "no image");
  to->len = image_length(data, w, h);
  free(to->data);
  to->data = malloc(to->len);
  memcpy(to->data, data, to->len);
  return OK;
}

static int find_display(unsigned page, unsigned pos)
{
  for (int i = 0; i < ndisplay_images; i++)
    if (display_images[i].page == page && display_images[i].pos == pos) return i;
  return -1;
}

API int GetDisplayDimensions(unsigned *w, unsigned *h)
{
  NEED(F_GRAPHIC);
  double size[2];
  if (describe_nums(DEVICE, "DisplaySize", size, 2) != 2) return FAIL(FAILED, "no display size");
  *w = (unsigned)size[0];
  *h = (unsigned)size[1];
  return OK;
}

API int SetDisplayText(const char *text)
{
  NEED(F_TEXT);
  snprintf(display_text, sizeof display_text, "%s", text ? text : "");
  logm(20, __func__, "display: %s", display_text);
  touches();
  return OK;
}

API int StoreDisplayImage(unsigned page, unsigned pos, const unsigned char *data, unsigned w, unsigned h)
{
  int i = find_display(page, pos);
  if (i < 0 && ndisplay_images == 128) return FAIL(FAILED, "display memory full");
  DisplayImage *d = &display_images[i < 0 ? ndisplay_images : i];
  if (i < 0) d->data = NULL;
  int r = display_image(__func__, d, data, w, h);
  if (r) return r;
  d->page = page;
  d->pos = pos;
  if (i < 0) ndisplay_images++;
  return OK;
}

API int ClearDisplayImage(unsigned page, unsigned pos)
{
  NEED(F_GRAPHIC);
  int i = find_display(page, pos);
  if (i >= 0) {
    free(display_images[i].data);
    display_images[i] = display_images[--ndisplay_images];
  }
  return OK;
}

static int show_stored(const char *fn, unsigned page, unsigned pos, const char *text)
{
  int r = need(fn, F_GRAPHIC), i;
  if (r) return r;
  if ((i = find_display(page, pos)) < 0) return fail(fn, BADARG, "no display image at page %u position %u", page, pos);
  shown.page = page;
  shown.pos = pos;
  snprintf(display_text, sizeof display_text, "%s", text ? text : "");
  logm(20, fn, "display: image %u/%u %s", page, pos, display_text);
  touches();
  return OK;
}

API int ShowDisplayImage(unsigned page, unsigned pos) { return show_stored(__func__, page, pos, NULL); }
API int ShowDisplayImageAndText(unsigned page, unsigned pos, const char *text) { return show_stored(__func__, page, pos, text); }

static int show_now(const char *fn, const unsigned char *data, unsigned w, unsigned h, const char *text)
{
  int r = display_image(fn, &shown, data, w, h);
  if (r) return r;
  shown.page = shown.pos = UINT32_MAX;
  snprintf(display_text, sizeof display_text, "%s", text ? text : "");
  logm(20, fn, "display: %ux%u image %s", w, h, display_text);
  touches();
  return OK;
}

API int ShowDisplayImageNoStore(const unsigned char *data, unsigned w, unsigned h) { return show_now(__func__, data, w, h, NULL); }
API int ShowDisplayImageNoStoreAndText(const unsigned char *data, unsigned w, unsigned h, const char *text) { return show_now(__func__, data, w, h, text); }

/* ---- scanning ---- */

static const char *clip_names[4] = { NULL, "Document", "Face", "Mrz" };

static int scan_light(int light) { int32_t *f[] = { &settings.ir, &settings.vis, &settings.uv, &settings.uv3 }; return *f[light]; }

/* The document's image for a light: document/<light>.<any format stb_image reads>, as RGB. */
static unsigned char *load_light(int light, int *w, int *h)
{
  char dir[4096], file[4400];
  struct dirent *e;
  DIR *d;
  unsigned char *px = NULL;
  size_t n = strlen(light_names[light]);
  if (!path(dir, sizeof dir, "document") || !(d = opendir(dir))) return NULL;
  while (!px && (e = readdir(d)))
    if (!strncmp(e->d_name, light_names[light], n) && e->d_name[n] == '.') {
      snprintf(file, sizeof file, "%s/%s", dir, e->d_name);
      int c;
      px = stbi_load(file, w, h, &c, 3);
    }
  closedir(d);
  return px;
}

/* Nearest-neighbour resampling by scale, with each value times factor. */
static Img resample(const unsigned char *src, int w, int h, int channels, double scale, double factor)
{
  Img im = { NULL, (int)lround(w * scale), (int)lround(h * scale) };
  if (im.w < 1) im.w = 1;
  if (im.h < 1) im.h = 1;
  im.px = malloc((size_t)im.w * im.h * channels);
  for (int y = 0; y < im.h; y++)
    for (int x = 0; x < im.w; x++) {
      int sx = (int)(x / scale), sy = (int)(y / scale);
      if (sx >= w) sx = w - 1;
      if (sy >= h) sy = h - 1;
      for (int c = 0; c < channels; c++) {
        double v = src[((size_t)sy * w + sx) * channels + c] * factor;
        im.px[((size_t)y * im.w + x) * channels + c] = v > 255 ? 255 : (unsigned char)v;
      }
    }
  return im;
}

static char *trimmed(char *text)
{
  if (!text) return NULL;
  size_t n = strlen(text);
  while (n && isspace((unsigned char)text[n - 1])) text[--n] = 0;
  if (n) return text;
  free(text);
  return NULL;
}

API int GetScanSettingsEx(ScanSettings *s) { NEED(-1); *s = settings; return OK; }

API int SetScanSettingsEx(ScanSettings s)
{
  NEED((s.uv | s.uv3) & 1 ? F_UV : -1);
  if (!dpi_of(s.res)) return FAIL(BADARG, "no resolution %u", s.res);
  settings = s;
  return OK;
}

API int SetExposureFactor(int light, double factor)
{
  NEED(-1);
  if (light < 0 || light > 3 || factor <= 0) return FAIL(BADARG, "light %d, factor %g", light, factor);
  exposure[light] = factor;
  return OK;
}

API int SetSessionId(const char *id) { snprintf(session, sizeof session, "%s", id ? id : ""); return OK; }

API int IsDocumentPresent(bool *present) { NEED(-1); *present = exists("document"); return OK; }

API int Scan(void)
{
  NEED(-1);
  if (!exists("document")) return FAIL(FAILED, "no document on the glass");
  int dpi = dpi_of(settings.res), doc_dpi = (int)describe_num(DOCUMENT, "Dpi", 0);
  if (!dpi || doc_dpi <= 0) return FAIL(FAILED, "the document describes no Dpi");
  clear_scan();
  scan_scale = (double)dpi / doc_dpi;
  int lights = 0;
  for (int l = 0; l < 4; l++) {
    if (!(scan_light(l) & 1)) continue;
    int w, h;
    unsigned char *px = load_light(l, &w, &h);
    if (!px) { clear_scan(); return FAIL(FAILED, "the document has no %s image", light_names[l]); }
    scans[l] = resample(px, w, h, 3, scan_scale, exposure[l]);
    stbi_image_free(px);
    lights++;
  }
  scan_ppm = ppm_of(dpi);
  ocr = trimmed(read_file("document/mrz.txt", NULL));
  size_t n;
  char *text = trimmed(read_file("document/stripe.txt", &n)), *line, *save = NULL;
  if (text && features() & 1u << F_MSR) {
    msr.data = text;
    msr.len = strlen(text);
    text = strdup(text);
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save)) msr_tracks++;
  }
  free(text);
  save = NULL;
  text = read_file("document/barcodes.txt", NULL);
  for (line = text ? strtok_r(text, "\r\n", &save) : NULL; line; line = strtok_r(NULL, "\r\n", &save)) {
    if (!barcode_pc.data) keep(&barcode_pc, line, strlen(line));
    if (nqueue < queue_size && features() & 1u << F_BARCODE) keep(&queue[nqueue++], line, strlen(line));
  }
  free(text);
  scanned = true;
  logm(20, __func__, "%d light(s) at %d dpi", lights, dpi);
  void_cb cb;
  if (ocr && (cb = on_ocr)) cb();
  if (msr_tracks && (cb = on_msr)) cb();
  if (nqueue && (cb = on_barcode)) cb();
  return OK;
}

API int ResetScan(void) { NEED(-1); clear_scan(); return OK; }

static int scanned_light(const char *fn, int light)
{
  int r = need(fn, -1);
  if (r) return r;
  if (light < 0 || light > 3) return fail(fn, BADARG, "no light %d", light);
  if (!scanned || !scans[light].px) return fail(fn, FAILED, "no %s image scanned", light_names[light]);
  return OK;
}

/* A clipping of the scan in scanned pixels: x, y, w, h. */
static bool clip_rect(int clip, const Img *im, int r[4])
{
  double d[4];
  if (clip == 0) { r[0] = r[1] = 0; r[2] = im->w; r[3] = im->h; return true; }
  if (clip < 0 || clip > 3 || describe_nums(DOCUMENT, clip_names[clip], d, 4) != 4) return false;
  for (int i = 0; i < 4; i++) r[i] = (int)lround(d[i] * scan_scale);
  if (r[0] < 0) r[0] = 0;
  if (r[1] < 0) r[1] = 0;
  if (r[0] + r[2] > im->w) r[2] = im->w - r[0];
  if (r[1] + r[3] > im->h) r[3] = im->h - r[1];
  return r[2] > 0 && r[3] > 0;
}

static void append(void *ctx, void *data, int n)
{
  (void)ctx;
  prepared = realloc(prepared, prepared_len + n);
  memcpy(prepared + prepared_len, data, n);
  prepared_len += n;
}

static int prepare(const char *fn, int light, int clip, int kind, int level, int *w, int *h, size_t *size)
{
  int r = scanned_light(fn, light), c[4];
  if (r) return r;
  const Img *im = &scans[light];
  if (!clip_rect(clip, im, c)) return fail(fn, FAILED, "no %s clipping found", clip_names[clip < 0 || clip > 3 ? 1 : clip]);
  unsigned char *px = malloc((size_t)c[2] * c[3] * 3);
  for (int y = 0; y < c[3]; y++) memcpy(px + (size_t)y * c[2] * 3, im->px + ((size_t)(y + c[1]) * im->w + c[0]) * 3, (size_t)c[2] * 3);
  free(prepared);
  prepared = NULL;
  prepared_len = 0;
  prepared_kind = kind;
  if (kind == RAW) { prepared = px; prepared_len = (size_t)c[2] * c[3] * 3; px = NULL; }
  else if (kind == BMP) stbi_write_bmp_to_func(append, NULL, c[2], c[3], 3, px);
  else if (kind == PNG) { stbi_write_png_compression_level = level; stbi_write_png_to_func(append, NULL, c[2], c[3], 3, px, c[2] * 3); }
  else stbi_write_jpg_to_func(append, NULL, c[2], c[3], 3, px, level);
  free(px);
  if (w) { *w = c[2]; *h = c[3]; }
  *size = prepared_len;
  return OK;
}

static int get_prepared(const char *fn, int kind, unsigned char *out, size_t size)
{
  int r = need(fn, -1);
  if (r) return r;
  if (prepared_kind != kind || !prepared) return fail(fn, FAILED, "no such image prepared");
  if (size < prepared_len) return fail(fn, BADBUF, "%zu bytes are too few", size);
  memcpy(out, prepared, prepared_len);
  return OK;
}

#define RAW_PREPARE(name, clip) API int name(int light, int opt, int *w, int *h, int *size, size_t *raw) \
  { (void)opt; int r = prepare(__func__, light, clip, RAW, 0, w, h, raw); if (!r) *size = (int)*raw; return r; }
#define PREPARE(name, clip, kind) API int name(int light, int opt, size_t *size) { (void)opt; return prepare(__func__, light, clip, kind, 0, NULL, NULL, size); }
#define PREPARE_LEVEL(name, clip, kind) API int name(int light, int opt, short level, size_t *size) { (void)opt; return prepare(__func__, light, clip, kind, level, NULL, NULL, size); }

RAW_PREPARE(PrepareRawImage, 0)
RAW_PREPARE(PrepareRawClippedDocumentImage, 1)
RAW_PREPARE(PrepareRawFacialImage, 2)
RAW_PREPARE(PrepareRawClippedMrzImage, 3)
PREPARE(PrepareBmpImage, 0, BMP)
PREPARE(PrepareBmpClippedDocumentImage, 1, BMP)
PREPARE(PrepareBmpFacialImage, 2, BMP)
PREPARE(PrepareBmpClippedMrzImage, 3, BMP)
PREPARE_LEVEL(PreparePngImage, 0, PNG)
PREPARE_LEVEL(PreparePngClippedDocumentImage, 1, PNG)
PREPARE_LEVEL(PreparePngFacialImage, 2, PNG)
PREPARE_LEVEL(PreparePngClippedMrzImage, 3, PNG)
PREPARE_LEVEL(PrepareJpegImage, 0, JPG)
PREPARE_LEVEL(PrepareJpegClippedDocumentImage, 1, JPG)
PREPARE_LEVEL(PrepareJpegFacialImage, 2, JPG)
PREPARE_LEVEL(PrepareJpegClippedMrzImage, 3, JPG)

API int GetRawImage(unsigned char *out, size_t size) { return get_prepared(__func__, RAW, out, size); }
API int GetBmpImage(unsigned char *out, size_t size) { return get_prepared(__func__, BMP, out, size); }
API int GetPngImage(unsigned char *out, size_t size) { return get_prepared(__func__, PNG, out, size); }
API int GetJpegImage(unsigned char *out, size_t size) { return get_prepared(__func__, JPG, out, size); }

API int GetCurrentPixelDensity(int *x, int *y)
{
  NEED(-1);
  if (!scanned) return FAIL(FAILED, "no scan");
  *x = *y = scan_ppm;
  return OK;
}

/* The clipped document in millimetres, from its scanned crop and the scan's density. */
static int document_mm(const char *fn, double *w, double *h)
{
  int r = need(fn, -1), c[4];
  if (r) return r;
  const Img *im = NULL;
  for (int l = 0; l < 4 && !im; l++) if (scans[l].px) im = &scans[l];
  if (!scanned || !im) return fail(fn, FAILED, "no scan");
  if (!clip_rect(1, im, c)) return -1;
  *w = c[2] * 1000.0 / scan_ppm;
  *h = c[3] * 1000.0 / scan_ppm;
  return OK;
}

API int GetClippedDocumentShape(int *shape)
{
  static const double sizes[3][2] = { { 85.6, 54 }, { 105, 74 }, { 125, 88 } };
  double w, h;
  int r = document_mm(__func__, &w, &h);
  if (r > 0) return r;
  *shape = r < 0 ? 0 : 9999;
  if (h > w) { double t = w; w = h; h = t; }
  for (int i = 0; i < 3 && !r; i++)
    if (fabs(w - sizes[i][0]) <= 4 && fabs(h - sizes[i][1]) <= 4) *shape = i + 1;
  return OK;
}

API int GetClippedDocumentSizeMillimeters(double *w, double *h)
{
  int r = document_mm(__func__, w, h);
  return r < 0 ? FAIL(FAILED, "no document clipping found") : r;
}

/* ---- document checks ---- */

static int described(const char *fn, const char *key, double *v)
{
  *v = describe_num(DOCUMENT, key, NAN);
  return isnan(*v) ? fail(fn, FAILED, "the document describes no %s", key) : OK;
}

API int EstimateDocumentMotion(int light, double *motion)
{
  int r = scanned_light(__func__, light);
  return r ? r : described(__func__, "Motion", motion);
}

API int CheckUvDullness(bool *dull)
{
  double v;
  int r = scanned_light(__func__, 2);
  if (!r && !(r = described(__func__, "UvDullDocument", &v))) *dull = v != 0;
  return r;
}

API int CheckB900Ink(bool *contains)
{
  double v;
  int r = scanned_light(__func__, 2);
  if (!r && !(r = described(__func__, "B900Ink", &v))) *contains = v != 0;
  return r;
}

static const char *uv_tests[3] = { "UvDullDocument", "UvDullMrz", "UvDullFace" };

API int UvDullnessTestGetEnabled(int test, bool *enabled)
{
  NEED(-1);
  if (test < 0 || test > 2) return FAIL(BADARG, "no test %d", test);
  *enabled = uv_enabled[test];
  return OK;
}

API int UvDullnessTestSetEnabled(int test, bool enabled)
{
  NEED(-1);
  if (test < 0 || test > 2) return FAIL(BADARG, "no test %d", test);
  uv_enabled[test] = enabled;
  return OK;
}

API int UvDullnessTestPerform(void)
{
  int r = scanned_light(__func__, 2);
  if (r) return r;
  for (int t = 0; t < 3; t++) {
    double v = describe_num(DOCUMENT, uv_tests[t], NAN);
    uv_results[t] = !uv_enabled[t] || isnan(v) ? 2 : v != 0;
  }
  return OK;
}

API int UvDullnessTestGetResult(int test, int *result)
{
  NEED(-1);
  if (test < 0 || test > 2) return FAIL(BADARG, "no test %d", test);
  *result = uv_results[test];
  return OK;
}

API int UvDullnessTestGetOverallResult(int *result)
{
  NEED(-1);
  *result = 2;
  for (int t = 0; t < 3; t++)
    if (uv_results[t] == 0 || (uv_results[t] == 1 && *result == 2)) *result = uv_results[t];
  return OK;
}

API int AmbientLightAnalyze(unsigned resolution, int light)
{
  NEED(-1);
  if (!dpi_of(resolution) || light < 0 || light > 3) return FAIL(BADARG, "resolution %u, light %d", resolution, light);
  ambient_done = true;
  return OK;
}

API int AmbientLightEstimateArtifacts(double *v)
{
  NEED(-1);
  if (!ambient_done) return FAIL(FAILED, "no ambient light analysis");
  return described(__func__, "AmbientArtifacts", v);
}

API int ThumbnailSetExposureFactor(double factor)
{
  NEED(-1);
  if (factor <= 0) return FAIL(BADARG, "factor %g", factor);
  thumb_exposure = factor;
  return OK;
}

/* The thumbnail: the visible image in 8-bit grey, downscaled to the lowest resolution. */
API int ThumbnailRequest(int *w, int *h, size_t *size)
{
  NEED(-1);
  int iw, ih, dpi = dpi_of(1), doc_dpi = (int)describe_num(DOCUMENT, "Dpi", 0);
  if (!exists("document")) return FAIL(FAILED, "no document on the glass");
  unsigned char *px = load_light(1, &iw, &ih);
  if (!px || !dpi || doc_dpi <= 0) { stbi_image_free(px); return FAIL(FAILED, "the document has no visible image or Dpi"); }
  for (size_t i = 0; i < (size_t)iw * ih; i++) px[i] = (unsigned char)((px[i * 3] * 299 + px[i * 3 + 1] * 587 + px[i * 3 + 2] * 114) / 1000);
  free(thumb.px);
  thumb = resample(px, iw, ih, 1, (double)dpi / doc_dpi, thumb_exposure);
  stbi_image_free(px);
  thumb_ppm = ppm_of(dpi);
  *w = thumb.w;
  *h = thumb.h;
  *size = (size_t)thumb.w * thumb.h;
  return OK;
}

API int ThumbnailGetImage(unsigned char *out, size_t size)
{
  NEED(-1);
  if (!thumb.px) return FAIL(FAILED, "no thumbnail requested");
  if (size < (size_t)thumb.w * thumb.h) return FAIL(BADBUF, "%zu bytes are too few", size);
  memcpy(out, thumb.px, (size_t)thumb.w * thumb.h);
  return OK;
}

API int ThumbnailGetResolutionInfo(int *w, int *h, int *ppmx, int *ppmy)
{
  NEED(-1);
  if (!thumb.px) return FAIL(FAILED, "no thumbnail requested");
  *w = thumb.w; *h = thumb.h; *ppmx = *ppmy = thumb_ppm;
  return OK;
}

API int ThumbnailAmbientEstimateArtifacts(double *v)
{
  NEED(-1);
  if (!thumb.px) return FAIL(FAILED, "no thumbnail requested");
  return described(__func__, "ThumbnailArtifacts", v);
}

/* ---- OCR, barcodes, magnetic stripe ---- */

static int read_ocr(const char *fn, bool pc, int *result, size_t *len)
{
  int r = need(fn, -1);
  if (r) return r;
  if (!scanned) return fail(fn, FAILED, "no scan");
  if (pc && !scans[0].px && !scans[1].px) return fail(fn, FAILED, "no infrared or visible image to read");
  *result = ocr ? 4 : 2;
  *len = ocr ? strlen(ocr) + 1 : 0;
  return OK;
}

static int copy_out(const char *fn, const char *data, size_t len, unsigned char *out, size_t size)
{
  int r = need(fn, -1);
  if (r) return r;
  if (!data) return fail(fn, FAILED, "nothing was read");
  if (size < len) return fail(fn, BADBUF, "%zu bytes are too few", size);
  memcpy(out, data, len);
  return OK;
}

API int ReadOcrDevice(int *result, size_t *len) { return read_ocr(__func__, false, result, len); }
API int ReadOcrPc(int *result, size_t *len) { return read_ocr(__func__, true, result, len); }
API int GetOcrOutputDevice(unsigned char *out, size_t size) { return copy_out(__func__, ocr, ocr ? strlen(ocr) + 1 : 0, out, size); }
API int GetOcrOutputPc(unsigned char *out, size_t size) { return copy_out(__func__, ocr, ocr ? strlen(ocr) + 1 : 0, out, size); }

API int ReadBarcodePc(bool *success, size_t *len)
{
  NEED(-1);
  if (!scanned) return FAIL(FAILED, "no scan");
  *success = barcode_pc.data != NULL;
  *len = barcode_pc.len;
  return OK;
}

API int GetBarcodeOutputPc(unsigned char *out, size_t size) { return copy_out(__func__, barcode_pc.data, barcode_pc.len, out, size); }

/* Takes the oldest barcode from the queue; count is the queue's length before. */
API int ReadBarcode(bool *success, int *count, size_t *bytes)
{
  NEED(F_BARCODE);
  *count = nqueue;
  *success = nqueue > 0;
  *bytes = 0;
  if (!nqueue) return OK;
  free(barcode_out.data);
  barcode_out = queue[0];
  memmove(queue, queue + 1, --nqueue * sizeof *queue);
  queue[nqueue].data = NULL;
  *bytes = barcode_out.len;
  return OK;
}

API int GetBarcodeOutput(unsigned char *out, size_t size) { return copy_out(__func__, barcode_out.data, barcode_out.len, out, size); }

API int SetBarcodeQueueSize(int size)
{
  NEED(F_BARCODE);
  if (size < 1 || size > 256) return FAIL(BADARG, "queue size %d", size);
  queue_size = size;
  while (nqueue > size) { free(queue[--nqueue].data); queue[nqueue].data = NULL; }
  return OK;
}

API int ReadMsr(bool *success, int *tracks, size_t *bytes)
{
  NEED(F_MSR);
  *success = msr_tracks > 0;
  *tracks = msr_tracks;
  *bytes = msr.len;
  return OK;
}

API int GetMsrOutput(unsigned char *out, size_t size) { return copy_out(__func__, msr.data, msr.len, out, size); }
