/*
 * Stand-in for the Windows HID stack as seen through hid.dll, setupapi.dll, kernel32.dll
 * (CreateFile, DeviceIoControl) and user32.dll (RegisterDeviceNotification), for Mono on Linux.
 * It simulates USB HID devices of vendor id 0x0EB7: interface enumeration, attributes,
 * preparsed data and capabilities in Windows' layouts, input reports that change over time
 * (written into a FIFO per collection, read by the program's own FileStream), usage decoding,
 * output reports / IOCTLs (logged to SIMHID_LOG), and WM_DEVICECHANGE on plug and unplug.
 * Mono maps the dll names to this library through dllmap (see README.md).
 * Build: bash build.sh [outdir]  (gcc -shared -fPIC ... -lpthread -ldl)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* ---- Windows types and values ------------------------------------------------------------ */
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
static const GUID GUID_HID = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

#define HIDP_STATUS_SUCCESS              0x00110000
#define HIDP_STATUS_INVALID_REPORT_TYPE  ((int)0xC0110002)
#define HIDP_STATUS_INVALID_REPORT_LENGTH ((int)0xC0110003)
#define HIDP_STATUS_USAGE_NOT_FOUND      ((int)0xC0110004)
#define HIDP_STATUS_INVALID_PREPARSED_DATA ((int)0xC0110001)
#define HIDP_STATUS_BUFFER_TOO_SMALL     ((int)0xC0110007)
#define HIDP_STATUS_INCOMPATIBLE_REPORT_ID ((int)0xC0110010)

#define ERROR_FILE_NOT_FOUND        2
#define ERROR_INVALID_HANDLE        6
#define ERROR_INVALID_FUNCTION      1
#define ERROR_INVALID_PARAMETER     87
#define ERROR_INSUFFICIENT_BUFFER   122
#define ERROR_NO_MORE_ITEMS         259
#define ERROR_DEVICE_NOT_CONNECTED  1167

#define WM_DEVICECHANGE             0x0219
#define DBT_DEVNODES_CHANGED        0x0007
#define DBT_DEVICEARRIVAL           0x8000
#define DBT_DEVICEREMOVECOMPLETE    0x8004
#define DBT_DEVTYP_DEVICEINTERFACE  5
#define DBT_DEVTYP_HANDLE           6

#define IOCTL_KEYNAME_GET           0x00226028u  /* CTL_CODE(0x22, 0x80A, 0, 1) */
#define IOCTL_START_RECORD_FLAG     0x9C402408u  /* CTL_CODE(40000, 0x902, 0, 0) */

typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct {
    uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength;
    uint16_t Reserved[17];
    uint16_t NumberLinkCollectionNodes, NumberInputButtonCaps, NumberInputValueCaps, NumberInputDataIndices;
    uint16_t NumberOutputButtonCaps, NumberOutputValueCaps, NumberOutputDataIndices;
    uint16_t NumberFeatureButtonCaps, NumberFeatureValueCaps, NumberFeatureDataIndices;
} HIDP_CAPS;                                    /* 64 bytes */
typedef struct {                                /* HIDP_BUTTON_CAPS and HIDP_VALUE_CAPS: 72 bytes */
    uint16_t UsagePage; uint8_t ReportID, IsAlias; uint16_t BitField, LinkCollection, LinkUsage, LinkUsagePage;
    uint8_t IsRange, IsStringRange, IsDesignatorRange, IsAbsolute;
    uint8_t HasNull, Reserved; uint16_t BitSize, ReportCount; uint16_t Reserved2[5];   /* value caps only */
    uint32_t UnitsExp, Units; int32_t LogicalMin, LogicalMax, PhysicalMin, PhysicalMax; /* value caps only */
    uint16_t UsageMin, UsageMax, StringMin, StringMax, DesignatorMin, DesignatorMax, DataIndexMin, DataIndexMax;
} HIDP_CAPS72;
typedef struct { int32_t size, devicetype, reserved; } DEV_BROADCAST_HDR;
typedef struct { int32_t size, devicetype, reserved; GUID classguid; char name[1]; } DEV_BROADCAST_DEVICEINTERFACE;
typedef struct { int32_t size, devicetype, reserved; intptr_t handle; intptr_t hdevnotify; GUID eventguid; int32_t nameoffset; uint8_t data[1]; } DEV_BROADCAST_HANDLE;

_Static_assert(sizeof(HIDP_CAPS) == 64, "HIDP_CAPS");
_Static_assert(sizeof(HIDP_CAPS72) == 72, "HIDP_*_CAPS");

/* ---- Report layouts ------------------------------------------------------------------------ */
typedef struct { uint16_t page, usage; int bit, bits; int32_t lmin, lmax; int hasnull; } VALUE_FIELD;
typedef struct {
    uint16_t usage_page, usage;          /* top-level collection */
    uint8_t report_id; int length;       /* input report length including the report id */
    int nvalues; VALUE_FIELD values[8];
    uint16_t button_page, button_min, button_max; int button_bit;
} LAYOUT;

/* Game controller collection (col01, or the only collection): X Y Z Rx Ry Rz Slider as 16 bit,
 * a 4-bit hat switch (0-7, 8 = centred/null), 16 buttons. 18 bytes with the report id. */
static const LAYOUT LAYOUT_GAME = { 0x01, 0x04, 1, 18, 8, {
    { 0x01, 0x30, 8, 16, 0, 65535, 0 }, { 0x01, 0x31, 24, 16, 0, 65535, 0 },
    { 0x01, 0x32, 40, 16, 0, 65535, 0 }, { 0x01, 0x33, 56, 16, 0, 65535, 0 },
    { 0x01, 0x34, 72, 16, 0, 65535, 0 }, { 0x01, 0x35, 88, 16, 0, 65535, 0 },
    { 0x01, 0x36, 104, 16, 0, 65535, 0 }, { 0x01, 0x39, 120, 4, 0, 7, 1 } },
    0x09, 1, 16, 128 };
/* Vendor-defined collections (col02, col03): one 8-bit counter value and 8 buttons. 8 bytes. */
static const LAYOUT LAYOUT_VENDOR2 = { 0xFF00, 0x01, 2, 8, 1, { { 0xFF00, 0x01, 8, 8, 0, 255, 0 } }, 0x09, 1, 8, 16 };
static const LAYOUT LAYOUT_VENDOR3 = { 0xFF00, 0x01, 3, 8, 1, { { 0xFF00, 0x01, 8, 8, 0, 255, 0 } }, 0x09, 1, 8, 16 };
#define OUTPUT_REPORT_LENGTH 8

/* ---- Devices ---------------------------------------------------------------------------------- */
#define MAX_DEV 16
typedef struct {
    int used, present, collections, gen;
    uint16_t pid;
    int fd[3];                           /* the stand-in's own end of each collection's FIFO */
    unsigned tick;                       /* reports written so far */
    int hold; int axes[7]; int hat; unsigned buttons;   /* input values set by a test */
} DEVICE;

#define MAX_REG 64
typedef struct { int used; intptr_t hwnd; int type; GUID guid; intptr_t handle; int dev, col, gen; } REGISTRATION;

/* All state lives in one block. When the process loads a second copy of this library (another
 * path mapped by another assembly), that copy finds the block through SIMHID_STATE and shares it. */
typedef struct {
    size_t size;
    pthread_mutex_t lock;
    char dir[128];
    DEVICE dev[MAX_DEV];
    REGISTRATION reg[MAX_REG];
    void *posted[64];                        /* message buffers stay valid until reused */
    int posted_next;
} STATE;
static STATE *S;
static pthread_once_t g_once = PTHREAD_ONCE_INIT;

static void sim_log(const char *fmt, ...)
{
    const char *path = getenv("SIMHID_LOG");
    if (!path || !*path) return;
    FILE *f = fopen(path, "a");
    if (!f) return;
    va_list ap; va_start(ap, fmt); vfprintf(f, fmt, ap); va_end(ap);
    fputc('\n', f); fclose(f);
}

static const LAYOUT *layout_of(const DEVICE *d, int col)
{
    (void)d;
    return col == 0 ? &LAYOUT_GAME : (col == 1 ? &LAYOUT_VENDOR2 : &LAYOUT_VENDOR3);
}

/* Interface path as Windows writes it; collections are named only on multi-collection devices. */
static void interface_path(const DEVICE *d, int col, char *buf, size_t size)
{
    if (d->collections > 1)
        snprintf(buf, size, "\\\\?\\hid#vid_0eb7&pid_%04x&col%02d#7&%08x&0&%04d#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                 d->pid, col + 1, 0x1a2b0000u | d->pid, col);
    else
        snprintf(buf, size, "\\\\?\\hid#vid_0eb7&pid_%04x#7&%08x&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                 d->pid, 0x1a2b0000u | d->pid);
}

static void fifo_path(const DEVICE *d, int col, char *buf, size_t size)
{
    snprintf(buf, size, "%s/d%dg%dc%d.fifo", S->dir, (int)(d - S->dev), d->gen, col);
}

static void put_bits(uint8_t *r, int bit, int bits, uint32_t v)
{
    for (int i = 0; i < bits; i++, bit++)
        if (v & (1u << i)) r[bit / 8] |= (uint8_t)(1u << (bit % 8)); else r[bit / 8] &= (uint8_t)~(1u << (bit % 8));
}

static uint32_t get_bits(const uint8_t *r, int bit, int bits)
{
    uint32_t v = 0;
    for (int i = 0; i < bits; i++, bit++)
        if (r[bit / 8] & (1u << (bit % 8))) v |= 1u << i;
    return v;
}

static unsigned triangle(unsigned t, unsigned period)
{
    unsigned p = t % period;
    return (p < period / 2 ? p : period - p) * 65535u / (period / 2);
}

/* The current input report of one collection (lock held). */
static int build_report(DEVICE *d, int col, uint8_t *r)
{
    const LAYOUT *l = layout_of(d, col);
    memset(r, 0, (size_t)l->length);
    r[0] = l->report_id;
    if (col == 0) {
        unsigned t = d->tick;
        int axes[7], hat; unsigned buttons;
        if (d->hold) {
            memcpy(axes, d->axes, sizeof axes); hat = d->hat; buttons = d->buttons;
        } else {
            for (int i = 0; i < 7; i++) axes[i] = (int)triangle(t + 37u * (unsigned)i, 200u + 50u * (unsigned)i);
            hat = (int)((t / 25) % 9);
            buttons = 1u << ((t / 25) % 16);
        }
        for (int i = 0; i < 7; i++) put_bits(r, l->values[i].bit, l->values[i].bits, (uint32_t)axes[i]);
        put_bits(r, l->values[7].bit, l->values[7].bits, (uint32_t)hat);
        put_bits(r, l->button_bit, l->button_max - l->button_min + 1, buttons);
    } else {
        put_bits(r, l->values[0].bit, 8, d->tick & 0xFF);
    }
    return l->length;
}

static void drain(int fd)
{
    uint8_t junk[256];
    int n = 0;
    while (ioctl(fd, FIONREAD, &n) == 0 && n > 0)
        if (read(fd, junk, n < (int)sizeof junk ? (size_t)n : sizeof junk) <= 0) break;
}

/* Writes a fresh report into every FIFO that is empty, so a reader never gets a stale one. */
static void *writer_thread(void *arg)
{
    (void)arg;
    for (;;) {
        struct timespec ts = { 0, 10 * 1000 * 1000 };
        nanosleep(&ts, NULL);
        pthread_mutex_lock(&S->lock);
        for (int i = 0; i < MAX_DEV; i++) {
            DEVICE *d = &S->dev[i];
            if (!d->used || !d->present) continue;
            for (int c = 0; c < d->collections; c++) {
                int n = 0;
                if (d->fd[c] < 0 || ioctl(d->fd[c], FIONREAD, &n) != 0 || n > 0) continue;
                uint8_t r[64];
                int len = build_report(d, c, r);
                if (write(d->fd[c], r, (size_t)len) != len) sim_log("write fifo failed: %s", strerror(errno));
            }
            d->tick++;
        }
        pthread_mutex_unlock(&S->lock);
    }
    return NULL;
}

static void cleanup(void)
{
    char p[256];
    for (int i = 0; i < MAX_DEV; i++)
        for (int c = 0; c < 3; c++)
            if (S->dev[i].used && S->dev[i].present) { fifo_path(&S->dev[i], c, p, sizeof p); unlink(p); }
    rmdir(S->dir);
}

static DEVICE *device_add(uint16_t pid, int collections);
static void device_present(DEVICE *d, int present);

static void init_once(void)
{
    char env[64];
    unsigned long long address = 0;
    int pid = 0;
    const char *shared = getenv("SIMHID_STATE");
    if (shared && sscanf(shared, "%d:%llx", &pid, &address) == 2 && pid == (int)getpid() && address
        && ((STATE *)(uintptr_t)address)->size == sizeof(STATE)) {
        S = (STATE *)(uintptr_t)address;
        return;
    }
    S = calloc(1, sizeof *S);
    S->size = sizeof *S;
    pthread_mutex_init(&S->lock, NULL);
    snprintf(env, sizeof env, "%d:%llx", (int)getpid(), (unsigned long long)(uintptr_t)S);
    setenv("SIMHID_STATE", env, 1);
    snprintf(S->dir, sizeof S->dir, "/tmp/simhid.%d", (int)getpid());
    atexit(cleanup);
    /* SIMHID_DEVICES="0e04,1a93/1": hex product ids attached from the start; "/1" = one collection. */
    const char *devices = getenv("SIMHID_DEVICES");
    if (devices) {
        char buf[256]; snprintf(buf, sizeof buf, "%s", devices);
        for (char *save = NULL, *tok = strtok_r(buf, ", ", &save); tok; tok = strtok_r(NULL, ", ", &save)) {
            char *end = NULL;
            unsigned long product = strtoul(tok, &end, 16);
            int cols = (end && *end == '/') ? atoi(end + 1) : 3;
            DEVICE *d = device_add((uint16_t)product, cols);
            if (d) device_present(d, 1);
        }
    }
    pthread_t t;
    pthread_create(&t, NULL, writer_thread, NULL);
    pthread_detach(t);
}
#define INIT() pthread_once(&g_once, init_once)

static DEVICE *device_find(uint16_t pid)
{
    for (int i = 0; i < MAX_DEV; i++) if (S->dev[i].used && S->dev[i].pid == pid) return &S->dev[i];
    return NULL;
}

static DEVICE *device_add(uint16_t pid, int collections)
{
    DEVICE *d = device_find(pid);
    for (int i = 0; i < MAX_DEV && !d; i++)                   /* a free slot, else an unplugged one */
        if (!S->dev[i].used) d = &S->dev[i];
    for (int i = 0; i < MAX_DEV && !d; i++)
        if (!S->dev[i].present) d = &S->dev[i];
    if (d && (!d->used || d->pid != pid)) {
        int gen = d->gen;                                       /* generations keep counting */
        memset(d, 0, sizeof *d);
        d->used = 1; d->pid = pid; d->gen = gen; d->fd[0] = d->fd[1] = d->fd[2] = -1;
    }
    if (d && !d->present) d->collections = collections == 1 ? 1 : 3;
    return d;
}

/* Creates or removes the FIFOs of a device (lock held). */
static void device_present(DEVICE *d, int present)
{
    char p[256];
    if (present && !d->present) {
        d->gen++; d->hold = 0; d->tick = 0;
        mkdir(S->dir, 0700);
        for (int c = 0; c < d->collections; c++) {
            fifo_path(d, c, p, sizeof p);
            unlink(p);
            if (mkfifo(p, 0600) != 0) sim_log("mkfifo %s: %s", p, strerror(errno));
            d->fd[c] = open(p, O_RDWR | O_NONBLOCK);
        }
        d->present = 1;
    } else if (!present && d->present) {
        for (int c = 0; c < d->collections; c++) {
            fifo_path(d, c, p, sizeof p);
            unlink(p);
            if (d->fd[c] >= 0) close(d->fd[c]);
            d->fd[c] = -1;
        }
        d->present = 0;
        rmdir(S->dir);                                       /* when it was the last device */
    }
}

/* Device and collection behind a handle: the handle of a Mono FileStream is its file descriptor,
 * which points at the collection's FIFO. */
static DEVICE *device_of_handle(intptr_t h, int *col)
{
    char link[64], target[512];
    int idx, gen, c;
    snprintf(link, sizeof link, "/proc/self/fd/%d", (int)h);
    ssize_t n = readlink(link, target, sizeof target - 1);
    if (n <= 0) return NULL;
    target[n] = 0;
    size_t dl = strlen(S->dir);
    if (strncmp(target, S->dir, dl) != 0 || sscanf(target + dl, "/d%dg%dc%d.fifo", &idx, &gen, &c) != 3) return NULL;
    if (idx < 0 || idx >= MAX_DEV || !S->dev[idx].used || !S->dev[idx].present || S->dev[idx].gen != gen) return NULL;
    if (col) *col = c;
    return &S->dev[idx];
}

/* SIMHID_LOG: an output report (code 0) or IOCTL the program sent. */
static void log_output(DEVICE *d, uint32_t code, const void *data, int len)
{
    char hex[200] = ""; for (int i = 0; i < len && i < 64; i++) snprintf(hex + strlen(hex), sizeof hex - strlen(hex), "%02x ", ((const uint8_t *)data)[i]);
    sim_log("pid %04x %s 0x%08x: %s", d->pid, code ? "IOCTL" : "OUT", code, hex);
}

/* ---- Managed helper (SimHid.dll next to this library), reached through Mono's embedding API --- */
static void *mono_sym(const char *name) { return dlsym(RTLD_DEFAULT, name); }

static void *helper_method(const char *name, int nargs, void **domain_out)
{
    void *(*domain_get)(void) = mono_sym("mono_domain_get");
    void *(*root_domain)(void) = mono_sym("mono_get_root_domain");
    void *(*thread_attach)(void *) = mono_sym("mono_thread_attach");
    void *(*assembly_open)(void *, const char *) = mono_sym("mono_domain_assembly_open");
    void *(*get_image)(void *) = mono_sym("mono_assembly_get_image");
    void *(*class_from_name)(void *, const char *, const char *) = mono_sym("mono_class_from_name");
    void *(*method_from_name)(void *, const char *, int) = mono_sym("mono_class_get_method_from_name");
    if (!domain_get || !root_domain || !assembly_open || !get_image || !class_from_name || !method_from_name) {
        sim_log("Mono embedding API not found");
        return NULL;
    }
    void *domain = domain_get();
    if (!domain) { domain = root_domain(); if (thread_attach) thread_attach(domain); }
    Dl_info info;
    if (!dladdr((void *)helper_method, &info) || !info.dli_fname) return NULL;
    char path[1024];
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof path - (size_t)(slash ? slash + 1 - path : 0), "SimHid.dll");
    void *assembly = assembly_open(domain, path);
    if (!assembly) { sim_log("cannot load %s", path); return NULL; }
    void *klass = class_from_name(get_image(assembly), "SimHid", "Host");
    void *method = klass ? method_from_name(klass, name, nargs) : NULL;
    if (!method) sim_log("SimHid.Host.%s not found", name);
    *domain_out = domain;
    return method;
}

static int helper_invoke(const char *name, void **args, int nargs, int64_t *result)
{
    void *(*runtime_invoke)(void *, void *, void **, void **) = mono_sym("mono_runtime_invoke");
    void *(*object_unbox)(void *) = mono_sym("mono_object_unbox");
    void *domain = NULL;
    void *method = helper_method(name, nargs, &domain);
    if (!method || !runtime_invoke) return 0;
    void *exc = NULL;
    void *ret = runtime_invoke(method, NULL, args, &exc);
    if (exc) { sim_log("SimHid.Host.%s threw", name); return 0; }
    if (result && ret && object_unbox) *result = *(int64_t *)object_unbox(ret);
    return 1;
}

static int64_t helper_open(const char *fifo, int write_access)
{
    void *(*string_new)(void *, const char *) = mono_sym("mono_string_new");
    void *(*domain_get)(void) = mono_sym("mono_domain_get");
    if (!string_new || !domain_get || !domain_get()) return -1;
    int32_t w = write_access;
    void *args[2] = { string_new(domain_get(), fifo), &w };
    int64_t h = -1;
    if (!helper_invoke("Open", args, 2, &h)) return -1;
    return h;
}

static void helper_post(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    int64_t a = hwnd, c = wparam, d = lparam; int32_t b = msg;
    void *args[4] = { &a, &b, &c, &d };
    helper_invoke("Post", args, 4, NULL);
}

/* ---- Device notifications ---------------------------------------------------------------------- */

typedef struct { intptr_t hwnd; intptr_t wparam; void *lparam; } MESSAGE;

static void *keep(void *p)
{
    pthread_mutex_lock(&S->lock);
    free(S->posted[S->posted_next]);
    S->posted[S->posted_next] = p;
    S->posted_next = (S->posted_next + 1) % 64;
    pthread_mutex_unlock(&S->lock);
    return p;
}

/* Builds the messages Windows sends for one device arriving or leaving (lock held). */
static int device_messages(DEVICE *d, int arrival, MESSAGE *m, int max)
{
    int n = 0;
    intptr_t hwnds[MAX_REG]; int nh = 0;
    for (int r = 0; r < MAX_REG; r++) {
        REGISTRATION *g = &S->reg[r];
        if (!g->used) continue;
        int seen = 0;
        for (int k = 0; k < nh; k++) seen |= hwnds[k] == g->hwnd;
        if (!seen) hwnds[nh++] = g->hwnd;
        if (g->type == DBT_DEVTYP_DEVICEINTERFACE && memcmp(&g->guid, &GUID_HID, sizeof(GUID)) == 0) {
            for (int c = 0; c < d->collections && n < max; c++) {
                char path[256];
                interface_path(d, c, path, sizeof path);
                size_t len = strlen(path);
                /* dbcc_name holds one byte per character: Mono unmarshals the char[] by-value
                 * array of DEV_BROADCAST_DEVICEINTERFACE_1 that way. dbcc_size counts two bytes per
                 * character after the 32-byte head, so (size - 32) / 2 is the name's length. */
                DEV_BROADCAST_DEVICEINTERFACE *b = calloc(1, 28 + 2 * 256 + 64);
                b->size = (int32_t)(32 + 2 * len);
                b->devicetype = DBT_DEVTYP_DEVICEINTERFACE;
                b->classguid = GUID_HID;
                memcpy(b->name, path, len + 1);
                m[n].hwnd = g->hwnd; m[n].wparam = arrival ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE; m[n].lparam = b; n++;
            }
        } else if (g->type == DBT_DEVTYP_HANDLE && !arrival && g->dev == (int)(d - S->dev) && g->gen == d->gen && n < max) {
            DEV_BROADCAST_HANDLE *b = calloc(1, sizeof *b);
            b->size = (int32_t)sizeof *b;
            b->devicetype = DBT_DEVTYP_HANDLE;
            b->handle = g->handle;
            b->hdevnotify = (intptr_t)(r + 1);
            b->nameoffset = -1;
            m[n].hwnd = g->hwnd; m[n].wparam = DBT_DEVICEREMOVECOMPLETE; m[n].lparam = b; n++;
        }
    }
    for (int k = 0; k < nh && n < max; k++) { m[n].hwnd = hwnds[k]; m[n].wparam = DBT_DEVNODES_CHANGED; m[n].lparam = NULL; n++; }
    return n;
}

/* ---- Test and tool interface --------------------------------------------------------------------- */

/* Attaches (present = 1) or removes (0) the simulated device with this product id. collections is
 * 3 (col01 game controller, col02/col03 vendor-defined) or 1 (no collection in the path). Every
 * window registered for HID interface notifications gets WM_DEVICECHANGE as Windows sends it. */
EXPORT int simhid_plug(unsigned short pid, int collections, int present)
{
    INIT();
    MESSAGE m[64]; int n = 0;
    pthread_mutex_lock(&S->lock);
    DEVICE *d = present ? device_add(pid, collections) : device_find(pid);
    if (!d || d->present == (present != 0)) { pthread_mutex_unlock(&S->lock); return d != NULL; }
    if (present) { device_present(d, 1); n = device_messages(d, 1, m, 64); }
    else { n = device_messages(d, 0, m, 64); device_present(d, 0); }
    pthread_mutex_unlock(&S->lock);
    for (int i = 0; i < n; i++) helper_post(m[i].hwnd, WM_DEVICECHANGE, m[i].wparam, (intptr_t)(m[i].lparam ? keep(m[i].lparam) : NULL));
    return 1;
}

/* Fixes the values of the next input reports of col01: 7 axes (X Y Z Rx Ry Rz Slider, 0-65535),
 * hat (0-7, 8 = null), buttons (bit 0 = button 1). Reports already queued are dropped. */
EXPORT int simhid_input_set(unsigned short pid, const int *axes, int hat, unsigned buttons)
{
    INIT();
    pthread_mutex_lock(&S->lock);
    DEVICE *d = device_find(pid);
    if (d && d->present) {
        memcpy(d->axes, axes, sizeof d->axes); d->hat = hat; d->buttons = buttons; d->hold = 1;
        drain(d->fd[0]);
    }
    pthread_mutex_unlock(&S->lock);
    return d && d->present;
}

/* ---- setupapi.dll --------------------------------------------------------------------------------- */
typedef struct { int count; char paths[MAX_DEV * 3][256]; } DEVINFO_SET;

EXPORT void *SetupDiGetClassDevsA(const GUID *guid, const char *enumerator, intptr_t hwnd, uint32_t flags)
{
    (void)enumerator; (void)hwnd; (void)flags;
    INIT();
    DEVINFO_SET *s = calloc(1, sizeof *s);
    if (!guid || memcmp(guid, &GUID_HID, sizeof(GUID)) != 0) return s;
    pthread_mutex_lock(&S->lock);
    for (int i = 0; i < MAX_DEV; i++)
        if (S->dev[i].used && S->dev[i].present)
            for (int c = 0; c < S->dev[i].collections; c++) interface_path(&S->dev[i], c, s->paths[s->count++], 256);
    pthread_mutex_unlock(&S->lock);
    return s;
}

EXPORT int SetupDiEnumDeviceInterfaces(DEVINFO_SET *s, void *devinfo, const GUID *guid, uint32_t index, SP_DEVICE_INTERFACE_DATA *data)
{
    (void)devinfo;
    INIT();
    if (!s || (intptr_t)s == -1) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!data || data->cbSize != sizeof(SP_DEVICE_INTERFACE_DATA)) { errno = ERROR_INVALID_PARAMETER; return 0; }
    if (index >= (uint32_t)s->count) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    data->InterfaceClassGuid = guid ? *guid : GUID_HID;
    data->Flags = 1;                                   /* SPINT_ACTIVE */
    data->Reserved = index + 1;
    return 1;
}

/* SP_DEVICE_INTERFACE_DETAIL_DATA_A: cbSize, then the path as a string at offset 4. */
EXPORT int SetupDiGetDeviceInterfaceDetailA(DEVINFO_SET *s, SP_DEVICE_INTERFACE_DATA *data, void *detail, uint32_t size, uint32_t *required, void *devinfo)
{
    (void)devinfo;
    INIT();
    if (!s || !data || data->Reserved < 1 || data->Reserved > (uintptr_t)s->count) { errno = ERROR_INVALID_PARAMETER; return 0; }
    const char *path = s->paths[data->Reserved - 1];
    uint32_t need = 4 + (uint32_t)strlen(path) + 1;
    if (required) *required = need;
    if (!detail || size < need) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    memcpy((char *)detail + 4, path, strlen(path) + 1);
    return 1;
}

EXPORT int SetupDiDestroyDeviceInfoList(DEVINFO_SET *s)
{
    INIT();
    if (!s || (intptr_t)s == -1) { errno = ERROR_INVALID_HANDLE; return 0; }
    free(s);
    return 1;
}

/* ---- kernel32.dll ------------------------------------------------------------------------------------ */
EXPORT intptr_t CreateFileA(const char *name, uint32_t access, uint32_t share, void *sa, uint32_t disposition, uint32_t flags, intptr_t templ)
{
    (void)share; (void)sa; (void)disposition; (void)flags; (void)templ;
    INIT();
    char fifo[256] = "";
    pthread_mutex_lock(&S->lock);
    for (int i = 0; i < MAX_DEV && !fifo[0]; i++) {
        if (!S->dev[i].used || !S->dev[i].present) continue;
        for (int c = 0; c < S->dev[i].collections; c++) {
            char path[256];
            interface_path(&S->dev[i], c, path, sizeof path);
            if (name && strcasecmp(name, path) == 0) { fifo_path(&S->dev[i], c, fifo, sizeof fifo); break; }
        }
    }
    pthread_mutex_unlock(&S->lock);
    if (!fifo[0]) { errno = ERROR_FILE_NOT_FOUND; return -1; }
    int64_t h = helper_open(fifo, (access & 0x40000000u) != 0);   /* GENERIC_WRITE */
    if (h == -1) errno = ERROR_FILE_NOT_FOUND;
    return (intptr_t)h;
}

EXPORT int DeviceIoControl(intptr_t h, uint32_t code, void *in, uint32_t insize, void *out, uint32_t outsize, uint32_t *returned, void *overlapped)
{
    (void)overlapped;
    INIT();
    int ok = 0;
    pthread_mutex_lock(&S->lock);
    DEVICE *d = device_of_handle(h, NULL);
    if (returned) *returned = 0;
    if (!d) errno = ERROR_DEVICE_NOT_CONNECTED;
    else if (code == IOCTL_KEYNAME_GET) {
        /* The device's hardware key, as a kernel path in UTF-16. */
        char key[256];
        snprintf(key, sizeof key, "\\REGISTRY\\MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\USB\\VID_0EB7&PID_%04X\\%08X\\Device Parameters",
                 d->pid, 0x1a2b0000u | d->pid);
        uint32_t need = (uint32_t)(strlen(key) + 1) * 2;
        if (!out || outsize < need) errno = ERROR_INSUFFICIENT_BUFFER;
        else {
            for (size_t i = 0; i <= strlen(key); i++) { ((uint8_t *)out)[2 * i] = (uint8_t)key[i]; ((uint8_t *)out)[2 * i + 1] = 0; }
            if (returned) *returned = need;
            ok = 1;
        }
        log_output(d, code, NULL, 0);
    } else if (code == IOCTL_START_RECORD_FLAG) {
        log_output(d, code, in, (int)insize);
        ok = 1;
    } else errno = ERROR_INVALID_FUNCTION;
    pthread_mutex_unlock(&S->lock);
    return ok;
}

/* ---- hid.dll ------------------------------------------------------------------------------------------- */
typedef struct { uint32_t magic; int dev, col; } PREPARSED;
#define PREPARSED_MAGIC 0x50524550u

static const LAYOUT *layout_of_preparsed(const void *pp)
{
    const PREPARSED *p = pp;
    if (!p || p->magic != PREPARSED_MAGIC) return NULL;
    return layout_of(&S->dev[p->dev], p->col);
}

EXPORT void HidD_GetHidGuid(GUID *guid)
{
    INIT();
    if (guid) *guid = GUID_HID;
}

EXPORT int HidD_GetAttributes(intptr_t h, HIDD_ATTRIBUTES *a)
{
    INIT();
    pthread_mutex_lock(&S->lock);
    DEVICE *d = device_of_handle(h, NULL);
    if (d && a) { a->VendorID = 0x0EB7; a->ProductID = d->pid; a->VersionNumber = 0x0100; }
    pthread_mutex_unlock(&S->lock);
    if (!d) errno = ERROR_DEVICE_NOT_CONNECTED;
    return d != NULL;
}

EXPORT int HidD_GetPreparsedData(intptr_t h, void **pp)
{
    INIT();
    int col = 0;
    pthread_mutex_lock(&S->lock);
    DEVICE *d = device_of_handle(h, &col);
    if (d && pp) {
        PREPARSED *p = malloc(sizeof *p);
        p->magic = PREPARSED_MAGIC; p->dev = (int)(d - S->dev); p->col = col;
        *pp = p;
    }
    pthread_mutex_unlock(&S->lock);
    if (!d) errno = ERROR_DEVICE_NOT_CONNECTED;
    return d != NULL;
}

EXPORT int HidD_FreePreparsedData(void *pp)
{
    INIT();
    PREPARSED *p = pp;
    if (!p || p->magic != PREPARSED_MAGIC) return 0;
    p->magic = 0;
    free(p);
    return 1;
}

EXPORT int HidD_SetOutputReport(intptr_t h, const uint8_t *buf, uint32_t len)
{
    INIT();
    int ok = 0;
    pthread_mutex_lock(&S->lock);
    DEVICE *d = device_of_handle(h, NULL);
    if (d && buf && len == OUTPUT_REPORT_LENGTH) { log_output(d, 0, buf, (int)len); ok = 1; }
    else errno = d ? ERROR_INVALID_PARAMETER : ERROR_DEVICE_NOT_CONNECTED;
    pthread_mutex_unlock(&S->lock);
    return ok;
}

EXPORT int HidP_GetCaps(const void *pp, HIDP_CAPS *caps)
{
    INIT();
    const LAYOUT *l = layout_of_preparsed(pp);
    if (!l) return HIDP_STATUS_INVALID_PREPARSED_DATA;
    memset(caps, 0, sizeof *caps);
    caps->Usage = l->usage;
    caps->UsagePage = l->usage_page;
    caps->InputReportByteLength = (uint16_t)l->length;
    caps->OutputReportByteLength = OUTPUT_REPORT_LENGTH;
    caps->NumberLinkCollectionNodes = 1;
    caps->NumberInputButtonCaps = 1;
    caps->NumberInputValueCaps = (uint16_t)l->nvalues;
    caps->NumberInputDataIndices = (uint16_t)(l->button_max - l->button_min + 1 + l->nvalues);
    return HIDP_STATUS_SUCCESS;
}

static void caps_head(HIDP_CAPS72 *c, const LAYOUT *l, uint16_t page)
{
    memset(c, 0, sizeof *c);
    c->UsagePage = page;
    c->ReportID = l->report_id;
    c->BitField = 0x02;                        /* Data, Variable, Absolute */
    c->LinkUsage = l->usage;
    c->LinkUsagePage = l->usage_page;
    c->IsAbsolute = 1;
}

/* ReportType 0 = HidP_Input; the length is a USHORT. */
EXPORT int HidP_GetButtonCaps(int type, HIDP_CAPS72 *caps, uint16_t *length, const void *pp)
{
    INIT();
    const LAYOUT *l = layout_of_preparsed(pp);
    if (!l) return HIDP_STATUS_INVALID_PREPARSED_DATA;
    if (type != 0) { *length = 0; return type > 2 ? HIDP_STATUS_INVALID_REPORT_TYPE : HIDP_STATUS_USAGE_NOT_FOUND; }
    if (*length < 1) { *length = 1; return HIDP_STATUS_BUFFER_TOO_SMALL; }
    caps_head(&caps[0], l, l->button_page);
    caps[0].IsRange = 1;
    caps[0].UsageMin = l->button_min;
    caps[0].UsageMax = l->button_max;
    caps[0].DataIndexMin = 0;
    caps[0].DataIndexMax = (uint16_t)(l->button_max - l->button_min);
    *length = 1;
    return HIDP_STATUS_SUCCESS;
}

EXPORT int HidP_GetValueCaps(int type, HIDP_CAPS72 *caps, uint16_t *length, const void *pp)
{
    INIT();
    const LAYOUT *l = layout_of_preparsed(pp);
    if (!l) return HIDP_STATUS_INVALID_PREPARSED_DATA;
    if (type != 0) { *length = 0; return type > 2 ? HIDP_STATUS_INVALID_REPORT_TYPE : HIDP_STATUS_USAGE_NOT_FOUND; }
    int n = *length < l->nvalues ? *length : l->nvalues;
    int nbuttons = l->button_max - l->button_min + 1;
    for (int i = 0; i < n; i++) {
        const VALUE_FIELD *v = &l->values[i];
        caps_head(&caps[i], l, v->page);
        caps[i].HasNull = (uint8_t)v->hasnull;
        caps[i].BitSize = (uint16_t)v->bits;
        caps[i].ReportCount = 1;
        caps[i].LogicalMin = v->lmin;
        caps[i].LogicalMax = v->lmax;
        caps[i].UsageMin = caps[i].UsageMax = v->usage;      /* not a range: both hold the usage */
        caps[i].DataIndexMin = caps[i].DataIndexMax = (uint16_t)(nbuttons + i);
    }
    *length = (uint16_t)n;
    return n < l->nvalues ? HIDP_STATUS_BUFFER_TOO_SMALL : HIDP_STATUS_SUCCESS;
}

static int check_report(const LAYOUT *l, int type, const uint8_t *report, uint32_t len)
{
    if (type != 0) return HIDP_STATUS_INVALID_REPORT_TYPE;
    if (len != (uint32_t)l->length) return HIDP_STATUS_INVALID_REPORT_LENGTH;
    if (report[0] != l->report_id) return HIDP_STATUS_INCOMPATIBLE_REPORT_ID;
    return HIDP_STATUS_SUCCESS;
}

EXPORT int HidP_GetUsages(int type, uint16_t page, uint16_t link, uint16_t *list, uint32_t *length, const void *pp, const uint8_t *report, uint32_t len)
{
    (void)link;
    INIT();
    const LAYOUT *l = layout_of_preparsed(pp);
    if (!l) return HIDP_STATUS_INVALID_PREPARSED_DATA;
    int st = check_report(l, type, report, len);
    if (st != HIDP_STATUS_SUCCESS) return st;
    if (page != l->button_page) return HIDP_STATUS_USAGE_NOT_FOUND;
    uint32_t n = 0, cap = *length;
    for (int u = l->button_min; u <= l->button_max; u++)
        if (get_bits(report, l->button_bit + (u - l->button_min), 1)) { if (n < cap) list[n] = (uint16_t)u; n++; }
    *length = n;
    return n > cap ? HIDP_STATUS_BUFFER_TOO_SMALL : HIDP_STATUS_SUCCESS;
}

EXPORT int HidP_GetUsageValue(int type, uint16_t page, uint16_t link, uint16_t usage, uint32_t *value, const void *pp, const uint8_t *report, uint32_t len)
{
    (void)link;
    INIT();
    const LAYOUT *l = layout_of_preparsed(pp);
    if (!l) return HIDP_STATUS_INVALID_PREPARSED_DATA;
    int st = check_report(l, type, report, len);
    if (st != HIDP_STATUS_SUCCESS) return st;
    for (int i = 0; i < l->nvalues; i++)
        if (l->values[i].page == page && l->values[i].usage == usage) {
            *value = get_bits(report, l->values[i].bit, l->values[i].bits);
            return HIDP_STATUS_SUCCESS;
        }
    return HIDP_STATUS_USAGE_NOT_FOUND;
}

/* ---- user32.dll ----------------------------------------------------------------------------------------- */
EXPORT intptr_t RegisterDeviceNotificationA(intptr_t hwnd, const void *filter, uint32_t flags)
{
    INIT();
    const DEV_BROADCAST_HDR *hdr = filter;
    if (!hwnd || !hdr || (flags & 1)) { errno = ERROR_INVALID_PARAMETER; return 0; }   /* windows only */
    intptr_t cookie = 0;
    pthread_mutex_lock(&S->lock);
    for (int r = 0; r < MAX_REG && !cookie; r++) {
        REGISTRATION *g = &S->reg[r];
        if (g->used) continue;
        memset(g, 0, sizeof *g);
        g->hwnd = hwnd;
        g->type = hdr->devicetype;
        if (hdr->devicetype == DBT_DEVTYP_DEVICEINTERFACE) {
            g->guid = ((const DEV_BROADCAST_DEVICEINTERFACE *)filter)->classguid;
        } else if (hdr->devicetype == DBT_DEVTYP_HANDLE) {
            int col = 0;
            g->handle = ((const DEV_BROADCAST_HANDLE *)filter)->handle;
            DEVICE *d = device_of_handle(g->handle, &col);
            if (!d) break;
            g->dev = (int)(d - S->dev); g->col = col; g->gen = d->gen;
        } else break;
        g->used = 1;
        cookie = r + 1;
    }
    pthread_mutex_unlock(&S->lock);
    if (!cookie) errno = ERROR_INVALID_PARAMETER;
    return cookie;
}

EXPORT int UnregisterDeviceNotification(intptr_t cookie)
{
    INIT();
    int ok = 0;
    pthread_mutex_lock(&S->lock);
    if (cookie >= 1 && cookie <= MAX_REG && S->reg[cookie - 1].used) { S->reg[cookie - 1].used = 0; ok = 1; }
    pthread_mutex_unlock(&S->lock);
    if (!ok) errno = ERROR_INVALID_HANDLE;
    return ok;
}
