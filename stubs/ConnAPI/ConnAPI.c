/*
 * Stand-in for ConnAPI.dll, the PC connectivity library that SymbianDevice P/Invokes to reach a
 * Nokia (Symbian) phone, and for the phone's on-device agent (ZenraLor) that answers the
 * Request.nd / Response.nd exchange. It serves one phone whose disk is a local folder, named by the
 * environment variable CONNAPI_PHONE when CONAInitialize runs: the phone path \\c:\Data\x is
 * <folder>/c/Data/x. The phone counts as connected while that folder exists; a watcher thread
 * reports arrival and removal through the registered device notify table.
 * The agent runs once its package (a .sis/.sisx named zenraLor*) is installed, which writes
 * c/Data/ZenraLor/ZenraLor.ini. It keeps what Add commands send as records under <folder>/.agent
 * (calllog/, contacts/, calendar/, sim/, sms/<folder id>/; one file per record, named by its id). It reads
 * into a record only where a command needs it: a calendar record starts with its subject and start strings,
 * a contact's other details are pairs of int32 field id and string.
 * Only the functions the library's jobs call are here. Strings are UTF-16 (uint16_t).
 */
#include <dirent.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#if defined(__i386__)
#define API __attribute__((stdcall))
#else
#define API
#endif
#define EXPORT __attribute__((visibility("default"))) uint32_t API

typedef uint16_t u16;

#define OK 0u
#define ERR_FAILED 0x80100001u
#define ERR_NOT_FOUND 0x80100002u
#define ERR_EXISTS 0x80100003u
#define ERR_ALL_LISTED 0x80100004u
#define ERR_NO_DEVICE 0x80100005u
#define ERR_INVALID_HANDLE 0x80100006u
#define ERR_CANCELLED 0x80100020u /* the value Symbian.cs returns from its transfer callback */

#define DIR_FROM_DEVICE 2u
#define DIR_TO_DEVICE 4u
#define DIR_ON_DEVICE 8u
#define API_REGISTER 16u
#define GENERAL_INFO 0x10000u
#define SERIES60_3ED 0x2000020u
#define AGENT_VERSION 110
#define CHUNK 1024

/* ---- structures as the C# side marshals them ---- */
typedef struct { uint32_t lo, hi; } FILETIME;
typedef struct { uint32_t id, media; u16 *name, *address; uint32_t state; } CONNECTION_INFO;
typedef struct { u16 *sn, *friendly, *model, *manufacturer; uint32_t count; CONNECTION_INFO *items; } DEVICE;
typedef struct { uint32_t size, type; u16 *typeName, *sw, *lang; uint32_t sync, fs; } GEN_INFO;
typedef struct { u16 *name; uint32_t attr; FILETIME time; u16 *label, *memoryType; } FOLDER_INFO;
typedef struct { u16 *name; uint32_t attr; FILETIME time; uint32_t size; u16 *mime; } FILE_INFO;
typedef struct {
    void (API *listUpdated)(void);
    void (API *added)(const u16 *sn, uint32_t status);
    void (API *removed)(const u16 *sn, uint32_t status);
    void (API *updated)(const u16 *sn, uint32_t status);
} DEVICE_NOTIFY;
typedef uint32_t (API *FS_CALLBACK)(uint32_t function, uint32_t state, uint32_t done, uint32_t all);

typedef struct { char *cur; } FS;
typedef struct { char *dir; DIR *folders, *files; } FIND;
typedef struct { unsigned char *p; size_t n, cap; } BUF;
#define CHECK(handle) if (!(handle)) return ERR_INVALID_HANDLE
#define CHECK_FS(fs) if (!(fs) || !(fs)->cur) return ERR_INVALID_HANDLE

static char *g_root;
static DEVICE_NOTIFY *g_notify;
static FS_CALLBACK g_fscb;
static FS g_fs[8]; /* file-system handles stay here, so a closed one (cur NULL) is refused, not freed twice */
static BUF g_pending; /* response data the agent still has to hand out */
static size_t g_sent;
static uint16_t g_session, g_seq;
static uint32_t g_command;

static const char *SN = "354100000000001", *MODEL = "Nokia N95";

/* ---- strings and paths ---- */
static u16 *wide(const char *s)
{
    size_t n = strlen(s), i = 0;
    u16 *w = malloc((n + 1) * sizeof(u16));
    while (*s) {
        unsigned c = (unsigned char)*s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        while (more-- && *s) c = (c << 6) | ((unsigned char)*s++ & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; w[i++] = 0xD800 | (c >> 10); c = 0xDC00 | (c & 0x3FF); }
        w[i++] = c;
    }
    w[i] = 0;
    return w;
}

static char *narrow(const u16 *w)
{
    size_t n = 0, i = 0;
    while (w && w[n]) n++;
    char *s = malloc(n * 3 + 1);
    for (size_t k = 0; k < n; k++) {
        unsigned c = w[k];
        if (c >= 0xD800 && c < 0xDC00 && k + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (w[++k] - 0xDC00);
        if (c < 0x80) s[i++] = c;
        else if (c < 0x800) { s[i++] = 0xC0 | c >> 6; s[i++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { s[i++] = 0xE0 | c >> 12; s[i++] = 0x80 | ((c >> 6) & 0x3F); s[i++] = 0x80 | (c & 0x3F); }
        else { s[i++] = 0xF0 | c >> 18; s[i++] = 0x80 | ((c >> 12) & 0x3F); s[i++] = 0x80 | ((c >> 6) & 0x3F); s[i++] = 0x80 | (c & 0x3F); }
    }
    s[i] = 0;
    return s;
}

static char *join(const char *a, const char *b)
{
    char *s = malloc(strlen(a) + strlen(b) + 2);
    sprintf(s, "%s%s%s", a, *a && a[strlen(a) - 1] != '/' && *b ? "/" : "", b);
    return s;
}

/* \\c:\Data\x -> <root>/c/Data/x; the drive's colon is dropped */
static char *phone_path(const u16 *path)
{
    char *p = narrow(path), *q = p, *r, *w;
    while (*q == '\\') q++;
    for (r = w = q; *r; r++) {
        if (*r == ':' && r == q + 1) continue;
        *w++ = *r == '\\' ? '/' : *r;
    }
    while (w > q && w[-1] == '/') w--;
    *w = 0;
    r = join(g_root, q);
    free(p);
    return r;
}

static char *resolve(FS *fs, const u16 *path)
{
    return path && *path ? phone_path(path) : strdup(fs->cur);
}

static int is_dir(const char *p) { struct stat st; return stat(p, &st) == 0 && S_ISDIR(st.st_mode); }
static int exists(const char *p) { struct stat st; return stat(p, &st) == 0; }
static int present(void) { return g_root && is_dir(g_root); }

static void make_dirs(const char *path)
{
    char *p = strdup(path);
    for (char *s = p + 1; *s; s++)
        if (*s == '/') { *s = 0; mkdir(p, 0777); *s = '/'; }
    mkdir(p, 0777);
    free(p);
}

/* ---- byte buffers and files ---- */
static void put(BUF *b, const void *data, size_t n)
{
    if (b->n + n > b->cap) { b->cap = (b->n + n) * 2 + 64; b->p = realloc(b->p, b->cap); }
    memcpy(b->p + b->n, data, n);
    b->n += n;
}
static void put32(BUF *b, uint32_t v) { put(b, &v, 4); }
/* the Win32ByteWriter string: int32 character count, UTF-16LE */
static void put_wstr(BUF *b, const char *s)
{
    u16 *w = wide(s);
    uint32_t n = 0;
    while (w[n]) n++;
    put32(b, n);
    put(b, w, n * 2);
    free(w);
}
/* the BinaryWriter string of the older exchange: 7-bit encoded byte count, UTF-16LE */
static void put_netstr(BUF *b, const char *s)
{
    u16 *w = wide(s);
    uint32_t n = 0;
    while (w[n]) n++;
    for (uint32_t len = n * 2; ; len >>= 7) {
        unsigned char c = (len & 0x7F) | (len > 0x7F ? 0x80 : 0);
        put(b, &c, 1);
        if (len <= 0x7F) break;
    }
    put(b, w, n * 2);
    free(w);
}

static unsigned char *read_file(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *len = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *p = malloc(*len + 1);
    *len = fread(p, 1, *len, f);
    fclose(f);
    return p;
}

static int write_file(const char *path, const void *data, size_t len)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    fwrite(data, 1, len, f);
    fclose(f);
    return 1;
}

static FILETIME filetime(const char *path)
{
    struct stat st;
    uint64_t t = stat(path, &st) == 0 ? ((uint64_t)st.st_mtime + 11644473600ULL) * 10000000ULL : 0;
    FILETIME ft = { (uint32_t)t, (uint32_t)(t >> 32) };
    return ft;
}

/* ---- DM: the one phone ---- */
/* reports arrival (arg not NULL) or removal through the notify table */
static void *report(void *arg)
{
    u16 *sn = wide(SN);
    DEVICE_NOTIFY *notify = g_notify;
    if (notify && arg) notify->added(sn, 1);
    else if (notify) notify->removed(sn, 2);
    free(sn);
    return NULL;
}

static void *watch(void *arg)
{
    int was = 0;
    pthread_t t;
    (void)arg;
    while (g_notify) {
        int now = present();
        if (now != was) {
            was = now;
            /* each report runs on a thread of its own that then ends, so no long-lived thread of the
               stand-in stays attached to the runtime (Mono waits for such threads at exit) */
            if (pthread_create(&t, NULL, report, now ? &was : NULL) == 0) pthread_join(t, NULL);
        }
        usleep(100000);
    }
    return NULL;
}

EXPORT CONAInitialize(uint32_t version, const u16 *device, void *param)
{
    const char *root = getenv("CONNAPI_PHONE");
    (void)version; (void)device; (void)param;
    free(g_root);
    g_root = root && *root ? strdup(root) : NULL;
    return OK;
}
EXPORT CONAUninitialize(void *param) { (void)param; return OK; }
EXPORT DMAPI_Initialize(uint32_t version, void *param) { (void)version; (void)param; return OK; }
EXPORT DMAPI_Terminate(void *param) { (void)param; g_notify = NULL; return OK; }
EXPORT FSAPI_Initialize(uint32_t version, void *param) { (void)version; (void)param; return OK; }
EXPORT FSAPI_Terminate(void *param) { (void)param; return OK; }
EXPORT CFAPI_Initialize(uint32_t version, void *param) { (void)version; (void)param; return OK; }
EXPORT CFAPI_Terminate(void *param) { (void)param; return OK; }

EXPORT CONAOpenDM(void **handle) { *handle = &g_root; return OK; }
EXPORT CONACloseDM(void *handle) { (void)handle; g_notify = NULL; return OK; }

/* pINotify points at the notify object, whose first word is the table of callbacks */
EXPORT CONARegisterDMNotifyIF(void *dm, uint32_t state, void *notify)
{
    pthread_t t;
    (void)dm;
    if (state != API_REGISTER) { g_notify = NULL; return OK; }
    int start = g_notify == NULL;
    g_notify = *(DEVICE_NOTIFY **)notify;
    if (start && pthread_create(&t, NULL, watch, NULL) == 0) pthread_detach(t);
    return OK;
}

EXPORT CONAGetDeviceCount(void *dm, uint32_t *count) { (void)dm; *count = present(); return OK; }

EXPORT CONAGetDevices(void *dm, uint32_t *count, DEVICE *devices)
{
    (void)dm;
    if (*count > (uint32_t)present()) *count = present();
    for (uint32_t i = 0; i < *count; i++) {
        CONNECTION_INFO *c = malloc(sizeof *c);
        c->id = 1; c->media = 1; c->name = wide(MODEL); c->address = wide("USB"); c->state = 2 | 4;
        devices[i].sn = wide(SN); devices[i].friendly = wide(MODEL); devices[i].model = wide("N95");
        devices[i].manufacturer = wide("Nokia"); devices[i].count = 1; devices[i].items = c;
    }
    return OK;
}

EXPORT CONAGetDeviceInfo(void *dm, const u16 *sn, uint32_t kind, GEN_INFO **info)
{
    char *s = narrow(sn);
    int mine = present() && strcmp(s, SN) == 0;
    (void)dm;
    free(s);
    if (!mine) return ERR_NO_DEVICE;
    if (kind != GENERAL_INFO) return ERR_FAILED;
    GEN_INFO *g = calloc(1, sizeof *g);
    g->size = sizeof *g; g->type = SERIES60_3ED; g->typeName = wide(MODEL);
    g->sw = wide("V 21.0.016"); g->lang = wide("en");
    *info = g;
    return OK;
}

EXPORT CONAFreeDeviceInfoStructure(uint32_t kind, GEN_INFO *g)
{
    (void)kind;
    if (g) { free(g->typeName); free(g->sw); free(g->lang); free(g); }
    return OK;
}

/* ---- FS over the phone folder ---- */
EXPORT CONAOpenFS(const u16 *sn, uint32_t *media, FS **fs, uint32_t *device)
{
    char *s = narrow(sn);
    int mine = present() && strcmp(s, SN) == 0;
    FS *h = g_fs;
    (void)media; (void)device;
    free(s);
    if (!mine) return ERR_NO_DEVICE;
    while (h->cur)
        if (++h == g_fs + 8) return ERR_FAILED;
    h->cur = strdup(g_root);
    *fs = h;
    return OK;
}

EXPORT CONACloseFS(FS *fs)
{
    CHECK_FS(fs);
    free(fs->cur);
    fs->cur = NULL;
    return OK;
}

EXPORT CONARegisterFSNotifyCallback(FS *fs, uint32_t state, FS_CALLBACK cb)
{
    (void)fs;
    g_fscb = state == API_REGISTER ? cb : NULL;
    return OK;
}

EXPORT CONASetCurrentFolder(FS *fs, const u16 *path)
{
    CHECK_FS(fs);
    char *p = resolve(fs, path);
    if (!is_dir(p)) { free(p); return ERR_NOT_FOUND; }
    free(fs->cur);
    fs->cur = p;
    return OK;
}

EXPORT CONAFindBegin(FS *fs, uint32_t options, FIND **find, const u16 *path)
{
    CHECK_FS(fs);
    char *p = resolve(fs, path);
    (void)options;
    if (!is_dir(p)) { free(p); return ERR_NOT_FOUND; }
    *find = calloc(1, sizeof(FIND));
    (*find)->dir = p;
    return OK;
}

/* next entry of dir that is (want_dir) or is not a folder; names starting with '.' are not shown */
static char *next_entry(FIND *f, DIR **d, int want_dir, char **full)
{
    struct dirent *e;
    if (!*d && !(*d = opendir(f->dir))) return NULL;
    while ((e = readdir(*d))) {
        if (e->d_name[0] == '.') continue;
        *full = join(f->dir, e->d_name);
        if (is_dir(*full) == want_dir) return e->d_name;
        free(*full);
    }
    return NULL;
}

EXPORT CONAFindNextFolder(FIND *f, FOLDER_INFO *info)
{
    CHECK(f);
    char *full, *name = next_entry(f, &f->folders, 1, &full);
    if (!name) return ERR_ALL_LISTED;
    info->name = wide(name);
    info->attr = 0xF00; /* read, write, delete, folder */
    info->time = filetime(full);
    info->label = NULL;
    info->memoryType = wide("Phone");
    free(full);
    return OK;
}

EXPORT CONAFindNextFile(FIND *f, FILE_INFO *info)
{
    CHECK(f);
    struct stat st;
    char *full, *name = next_entry(f, &f->files, 0, &full);
    if (!name) return ERR_ALL_LISTED;
    stat(full, &st);
    info->name = wide(name);
    info->attr = 0x700; /* read, write, delete */
    info->time = filetime(full);
    info->size = (uint32_t)st.st_size;
    info->mime = NULL;
    free(full);
    return OK;
}

EXPORT CONAFreeFolderInfoStructure(FOLDER_INFO *info)
{
    free(info->name); free(info->label); free(info->memoryType);
    info->name = info->label = info->memoryType = NULL;
    return OK;
}

EXPORT CONAFreeFileInfoStructure(FILE_INFO *info)
{
    free(info->name); free(info->mime);
    info->name = info->mime = NULL;
    return OK;
}

EXPORT CONAFindEnd(FIND *f)
{
    CHECK(f);
    if (f->folders) closedir(f->folders);
    if (f->files) closedir(f->files);
    free(f->dir);
    free(f);
    return OK;
}

static uint32_t in_folder(FS *fs, const u16 *name, const u16 *path, char **full)
{
    char *dir = resolve(fs, path), *n = narrow(name);
    *full = join(dir, n);
    free(dir); free(n);
    return OK;
}

EXPORT CONACreateFolder(FS *fs, const u16 *name, const u16 *path)
{
    CHECK_FS(fs);
    char *p;
    in_folder(fs, name, path, &p);
    uint32_t rc = mkdir(p, 0777) == 0 ? OK : errno == EEXIST ? ERR_EXISTS : ERR_NOT_FOUND;
    free(p);
    return rc;
}

EXPORT CONADeleteFile(FS *fs, const u16 *name, const u16 *path)
{
    CHECK_FS(fs);
    char *p;
    in_folder(fs, name, path, &p);
    uint32_t rc = !is_dir(p) && unlink(p) == 0 ? OK : ERR_NOT_FOUND;
    free(p);
    return rc;
}

/* only an empty folder is deleted (the code passes no "with files" option) */
EXPORT CONADeleteFolder(FS *fs, const u16 *name, uint32_t options, const u16 *path)
{
    CHECK_FS(fs);
    char *p;
    (void)options;
    in_folder(fs, name, path, &p);
    uint32_t rc = rmdir(p) == 0 ? OK : errno == ENOENT ? ERR_NOT_FOUND : ERR_FAILED;
    free(p);
    return rc;
}

static uint32_t rename_path(char *from, char *to)
{
    uint32_t rc = !exists(from) ? ERR_NOT_FOUND : exists(to) ? ERR_EXISTS : rename(from, to) == 0 ? OK : ERR_FAILED;
    free(from); free(to);
    return rc;
}

EXPORT CONARenameFile(FS *fs, const u16 *name, const u16 *newName, const u16 *path)
{
    CHECK_FS(fs);
    char *from, *to;
    in_folder(fs, name, path, &from);
    in_folder(fs, newName, path, &to);
    return rename_path(from, to);
}

EXPORT CONAMoveFolder(FS *fs, uint32_t options, const u16 *source, const u16 *target, void *param)
{
    CHECK_FS(fs);
    (void)options; (void)param;
    if (!source || !target) return ERR_FAILED;
    return rename_path(resolve(fs, source), resolve(fs, target));
}

/* ---- the on-device agent ---- */
static char *agent_dir(void) { return join(g_root, "c/Data/ZenraLor"); }

static int agent_running(void)
{
    char *dir = agent_dir(), *ini = join(dir, "ZenraLor.ini");
    int yes = exists(ini);
    free(dir); free(ini);
    return yes;
}

static void install_agent(void)
{
    int32_t version = AGENT_VERSION;
    char *dir = agent_dir(), *ini = join(dir, "ZenraLor.ini");
    make_dirs(dir);
    write_file(ini, &version, 4);
    free(dir); free(ini);
}

/* a store is a folder of records, one file per id */
static char *store(const char *name)
{
    char *agent = join(g_root, ".agent"), *dir = join(agent, name);
    make_dirs(dir);
    free(agent);
    return dir;
}

static char *record(const char *dir, int32_t id)
{
    char n[16];
    snprintf(n, sizeof n, "%d", id);
    return join(dir, n);
}

static int by_id(const void *a, const void *b) { return *(const int32_t *)a - *(const int32_t *)b; }

/* ids of a store, ascending; returns the count */
static int ids(const char *dir, int32_t **out)
{
    int n = 0, cap = 16;
    DIR *d = opendir(dir);
    struct dirent *e;
    *out = malloc(cap * sizeof(int32_t));
    while (d && (e = readdir(d))) {
        if (e->d_name[0] < '0' || e->d_name[0] > '9') continue;
        if (n == cap) *out = realloc(*out, (cap *= 2) * sizeof(int32_t));
        (*out)[n++] = atoi(e->d_name);
    }
    if (d) closedir(d);
    qsort(*out, n, sizeof(int32_t), by_id);
    return n;
}

static int32_t store_add(const char *dir, const void *data, size_t len)
{
    int32_t *all, n = ids(dir, &all), id = n ? all[n - 1] + 1 : 1;
    char *p = record(dir, id);
    free(all);
    if (!write_file(p, data, len)) id = -1;
    free(p);
    return id;
}

/* the i-th string of a record (int32 count, then UTF-16 units), or NULL */
static const u16 *field(const unsigned char *r, size_t len, int i, uint32_t *count)
{
    for (size_t at = 0; at + 4 <= len && (*count = *(const uint32_t *)(r + at)) <= (len - at - 4) / 2; i--) {
        if (!i) return (const u16 *)(r + at + 4);
        at += 4 + 2 * (size_t)*count;
    }
    return NULL;
}

/* a call-log record (time and name strings, then its type) of the request's type, or any when that is 0 */
static int call_of_type(const unsigned char *r, size_t len, const unsigned char *arg, size_t n)
{
    uint32_t c;
    const u16 *name = field(r, len, 1, &c);
    const unsigned char *type = name ? (const unsigned char *)(name + c) : NULL;
    return n < 4 || !*(const int32_t *)arg || (type && type + 4 <= r + len && *(const int32_t *)type == *(const int32_t *)arg);
}

/* compares s with a bound over the bound's length, as strncmp does */
static int prefix_cmp(const u16 *s, uint32_t n, const u16 *bound, uint32_t m)
{
    for (uint32_t i = 0; i < m; i++) {
        if (i == n || s[i] != bound[i]) return i == n || s[i] < bound[i] ? -1 : 1;
    }
    return 0;
}

/* a calendar record (subject, then start) whose start lies between the request's two dates */
static int in_days(const unsigned char *r, size_t len, const unsigned char *arg, size_t n)
{
    uint32_t sn, fn, tn;
    const u16 *start = field(r, len, 1, &sn), *from = field(arg, n, 0, &fn), *to = field(arg, n, 1, &tn);
    return start && from && to && prefix_cmp(start, sn, from, fn) >= 0 && prefix_cmp(start, sn, to, tn) <= 0;
}

/* records, each as int32 id (when with_id) and what was stored, that keep (when given) keeps for the request */
static void store_list(const char *dir, BUF *out, int (*keep)(const unsigned char *, size_t, const unsigned char *, size_t),
                       const unsigned char *arg, size_t n, int with_id)
{
    int32_t *all;
    int count = ids(dir, &all);
    for (int i = 0; i < count; i++) {
        size_t len;
        char *p = record(dir, all[i]);
        unsigned char *r = read_file(p, &len);
        if (r && (!keep || keep(r, len, arg, n))) {
            if (with_id) put32(out, all[i]);
            put(out, r, len);
        }
        free(r); free(p);
    }
    free(all);
}

static int32_t store_get(const char *dir, int32_t id, BUF *out)
{
    size_t len;
    char *p = record(dir, id);
    unsigned char *r = read_file(p, &len);
    free(p);
    if (!r) return -1;
    put32(out, id); put(out, r, len);
    free(r);
    return 0;
}

static int32_t store_edit(const char *dir, const unsigned char *data, size_t len)
{
    if (len < 4) return -1;
    char *p = record(dir, *(const int32_t *)data);
    int32_t rc = exists(p) && write_file(p, data + 4, len - 4) ? 0 : -1;
    free(p);
    return rc;
}

/* a contact's other detail: its record read as pairs of int32 field id (the pimpr) and string; the get
   (out given) hands out the field's string, the set replaces or adds the field */
static int32_t contact_detail(const unsigned char *arg, size_t n, BUF *out)
{
    size_t len = 0, at = 0, next;
    char *dir = store("contacts"), *p = record(dir, n >= 8 ? *(const int32_t *)arg : 0);
    unsigned char *r = n >= 8 ? read_file(p, &len) : NULL;
    int32_t rc = -1;
    BUF rec = { 0 };
    for (; r && at + 8 <= len && (next = at + 8 + 2 * (size_t)*(const uint32_t *)(r + at + 4)) <= len; at = next) {
        if (*(const int32_t *)(r + at) != ((const int32_t *)arg)[1]) put(&rec, r + at, next - at);
        else if (out) { put(out, r + at + 4, next - at - 4); rc = 0; }
    }
    if (r && !out && n >= 12) rc = (put(&rec, arg + 4, n - 4), write_file(p, rec.p, rec.n)) ? 0 : -1;
    free(rec.p); free(r); free(p); free(dir);
    return rc;
}

static int32_t store_delete(const char *dir, const unsigned char *data, size_t len)
{
    int32_t rc = len >= 4 ? 0 : -1;
    for (size_t at = 0; at + 4 <= len; at += 4) {
        char *p = record(dir, *(const int32_t *)(data + at));
        if (unlink(p) != 0) rc = -1;
        free(p);
    }
    return rc;
}

static const char *SMS_FOLDERS[] = { "Drafts", "Outbox", "Inbox", "Sent", "Deleted" };

static char *sms_store(int32_t folder)
{
    char n[16];
    if (folder < 1 || folder > 5) return NULL;
    snprintf(n, sizeof n, "sms/%d", folder);
    return store(n);
}

/* sets the flags of a message: the last int32 of its record */
static int32_t sms_flags(const unsigned char *d, size_t len)
{
    size_t rlen;
    char *dir = len >= 12 ? sms_store(*(const int32_t *)d) : NULL, *p = dir ? record(dir, ((const int32_t *)d)[1]) : NULL;
    unsigned char *r = p ? read_file(p, &rlen) : NULL;
    int32_t rc = r && rlen >= 4 ? 0 : -1;
    if (!rc) { memcpy(r + rlen - 4, d + 8, 4); write_file(p, r, rlen); }
    free(r); free(p); free(dir);
    return rc;
}

static void write_response(uint32_t type, const void *data, size_t len)
{
    char *dir = agent_dir(), *p = join(dir, "Response.nd");
    BUF b = { 0 };
    uint32_t word = g_command << 2 | type, size = (uint32_t)len;
    put(&b, "NDPS", 4); put(&b, &g_session, 2); put(&b, &g_seq, 2); put32(&b, word); put32(&b, size); put(&b, data, len);
    write_file(p, b.p, b.n);
    g_seq++;
    free(b.p); free(dir); free(p);
}

/* hands out the next piece of the pending data: type 1 while more follows, type 2 for the last */
static void next_chunk(void)
{
    size_t n = g_pending.n - g_sent < CHUNK ? g_pending.n - g_sent : CHUNK;
    write_response(g_sent + n < g_pending.n ? 1 : 2, g_pending.p + g_sent, n);
    g_sent += n;
    if (g_sent >= g_pending.n) { free(g_pending.p); memset(&g_pending, 0, sizeof g_pending); g_sent = 0; }
}

/* one command of the NDPS exchange: data comes back in chunks, codes and new ids as type 3 */
static void agent_command(const unsigned char *d, size_t len)
{
    const unsigned char *arg = d + 16;
    size_t n = *(const uint32_t *)(d + 12) <= len - 16 ? *(const uint32_t *)(d + 12) : len - 16;
    int32_t a0 = n >= 4 ? *(const int32_t *)arg : 0, code = 0;
    int data = 1;
    char *dir = NULL;
    BUF out = { 0 };
    free(g_pending.p);
    memset(&g_pending, 0, sizeof g_pending);
    g_sent = 0;
    g_session = *(const uint16_t *)(d + 4);
    g_seq = 0;
    g_command = *(const uint32_t *)(d + 8) >> 2;
    switch (g_command) {
    case 1: store_list(dir = store("calllog"), &out, call_of_type, arg, n, 1); break;
    case 2: data = 0; code = store_delete(dir = store("calllog"), arg, n); break;
    case 3: data = 0; code = store_add(dir = store("calllog"), arg, n); break;
    case 4: for (int i = 0; i < 5; i++) { put32(&out, i + 1); put_wstr(&out, SMS_FOLDERS[i]); } break;
    case 5: if ((dir = sms_store(a0))) store_list(dir, &out, NULL, NULL, 0, 1); else { data = 0; code = -1; } break;
    case 6: data = 0; code = (dir = sms_store(a0)) && n >= 8 ? store_delete(dir, arg + 4, 4) : -1; break;
    case 8: data = 0; put(&out, arg, n); put32(&out, 4); code = store_add(dir = sms_store(4), out.p, out.n); break;
    case 10: data = 0; code = sms_flags(arg, n); break;
    case 151: data = 0; code = (dir = sms_store(a0)) ? store_add(dir, arg + 4, n - 4) : -1; break;
    case 11: case 16: store_list(dir = store("contacts"), &out, NULL, NULL, 0, 1); break;
    case 12: if ((code = store_get(dir = store("contacts"), a0, &out))) data = 0; break;
    case 13: data = 0; code = store_delete(dir = store("contacts"), arg, n); break;
    case 14: data = 0; code = store_edit(dir = store("contacts"), arg, n); break;
    case 15: data = 0; code = store_add(dir = store("contacts"), arg, n); break;
    case 130: if ((code = contact_detail(arg, n, &out))) data = 0; break;
    case 131: data = 0; code = contact_detail(arg, n, NULL); break;
    case 40: store_list(dir = store("calendar"), &out, NULL, NULL, 0, 1); break;
    case 180: store_list(dir = store("calendar"), &out, in_days, arg, n, 1); break;
    case 41: data = 0; code = store_edit(dir = store("calendar"), arg, n); break;
    case 42: data = 0; code = store_add(dir = store("calendar"), arg, n); break;
    case 43: if ((code = store_get(dir = store("calendar"), a0, &out))) data = 0; break;
    case 44: data = 0; code = store_delete(dir = store("calendar"), arg, n); break;
    case 170: store_list(dir = store("sim"), &out, NULL, NULL, 0, 1); break;
    case 171: data = 0; code = store_add(dir = store("sim"), arg, n); break;
    case 172: data = 0; code = store_delete(dir = store("sim"), arg, n); break;
    default: data = 0; code = -1; break;
    }
    free(dir);
    if (data) { g_pending = out; next_chunk(); }
    else { write_response(3, &code, 4); free(out.p); }
}

static uint32_t get7(const unsigned char *d, size_t len, size_t *at)
{
    uint32_t v = 0;
    for (int shift = 0; *at < len; shift += 7) {
        unsigned char c = d[(*at)++];
        v |= (uint32_t)(c & 0x7F) << shift;
        if (!(c & 0x80)) break;
    }
    return v;
}

/* the older exchange (BinaryWriter, UTF-16): "NDPS", session, command, type, head size, content.
   0x3c lists the installed applications after the header, 0x3d uninstalls the one whose UID is the content */
static void agent_old_command(const unsigned char *d, size_t len)
{
    size_t at = 0, skip = get7(d, len, &at);
    at += skip;
    if (at + 16 > len) return;
    int32_t session = *(const int32_t *)(d + at), command = *(const int32_t *)(d + at + 4);
    at += 16;
    size_t n = get7(d, len, &at);
    u16 *uid = calloc(n / 2 + 1, 2);
    if (at + n <= len) memcpy(uid, d + at, n);
    char *apps = store("apps"), *id = narrow(uid), *p = join(apps, id);
    if (command == 0x3d && *id && !strchr(id, '/')) unlink(p);
    BUF b = { 0 };
    put_netstr(&b, "NDPS"); put32(&b, session); put32(&b, command); put32(&b, 0); put32(&b, 0);
    if (command == 0x3c) store_list(apps, &b, NULL, NULL, 0, 0);
    free(p);
    free(apps);
    apps = agent_dir();
    p = join(apps, "Response.nd");
    write_file(p, b.p, b.n);
    free(p); free(uid); free(apps); free(id); free(b.p);
}

/* the agent sees a file the PC put into its folder */
static void agent_arrived(const char *dir, const char *name)
{
    char *agent = agent_dir();
    if (strcmp(dir, agent) == 0 && agent_running()) {
        char *p = join(agent, name);
        size_t len;
        unsigned char *d = !strcmp(name, "Request.nd") ? read_file(p, &len) : NULL;
        if (!strcmp(name, "ndconnect") || d) unlink(p);
        if (d && len >= 16 && !memcmp(d, "NDPS", 4)) agent_command(d, len);
        else if (d) agent_old_command(d, len);
        free(d); free(p);
    }
    free(agent);
}

/* the PC took Response.nd away: the next piece follows */
static void agent_taken(const char *dir, const char *name)
{
    char *agent = agent_dir();
    if (strcmp(dir, agent) == 0 && !strcmp(name, "Response.nd") && g_pending.p) next_chunk();
    free(agent);
}

/* ---- copy and move ---- */
static uint32_t copy_file(const char *from, const char *to, int move)
{
    FILE *in = fopen(from, "rb"), *out;
    if (!in || is_dir(from)) { if (in) fclose(in); return ERR_NOT_FOUND; }
    if (!(out = fopen(to, "wb"))) { fclose(in); return ERR_NOT_FOUND; }
    fseek(in, 0, SEEK_END);
    uint32_t all = (uint32_t)ftell(in), done = 0, rc = OK;
    fseek(in, 0, SEEK_SET);
    char buf[4096];
    size_t n;
    while (rc == OK && (n = fread(buf, 1, sizeof buf, in)) > 0) {
        fwrite(buf, 1, n, out);
        done += (uint32_t)n;
        if (g_fscb && g_fscb(move ? 2 : 1, (uint32_t)((uint64_t)done * 100 / all), done, all) == ERR_CANCELLED) rc = ERR_CANCELLED;
    }
    fclose(in);
    fclose(out);
    if (rc != OK) unlink(to);
    else if (move) unlink(from);
    return rc;
}

static uint32_t transfer(FS *fs, uint32_t options, const u16 *name, const u16 *source, const u16 *target, int move)
{
    CHECK_FS(fs);
    char *n = narrow(name), *from, *to, *src, *dst;
    uint32_t direction = options & (DIR_FROM_DEVICE | DIR_TO_DEVICE | DIR_ON_DEVICE);
    if (!present()) { free(n); return ERR_NO_DEVICE; }
    src = direction == DIR_TO_DEVICE ? narrow(source) : resolve(fs, source);
    dst = direction == DIR_FROM_DEVICE ? narrow(target) : resolve(fs, target);
    from = join(src, n);
    to = direction == DIR_FROM_DEVICE ? strdup(dst) : join(dst, n);
    uint32_t rc = direction ? copy_file(from, to, move) : ERR_FAILED;
    if (rc == OK && direction != DIR_FROM_DEVICE) agent_arrived(dst, n);
    if (rc == OK && direction != DIR_TO_DEVICE && move) agent_taken(src, n);
    free(n); free(from); free(to); free(src); free(dst);
    return rc;
}

EXPORT CONACopyFile(FS *fs, uint32_t options, const u16 *name, const u16 *source, const u16 *target)
{
    return transfer(fs, options, name, source, target, 0);
}

EXPORT CONAMoveFile(FS *fs, uint32_t options, const u16 *name, const u16 *source, const u16 *target)
{
    return transfer(fs, options, name, source, target, 1);
}

/* ---- applications: a package is registered, and zenraLor* starts the agent ---- */
EXPORT CONAInstallApplication(FS *fs, uint32_t type, void *app, uint32_t options, const u16 *source, const u16 *target)
{
    CHECK_FS(fs);
    const u16 *file = type == 2 ? ((u16 **)app)[1] : ((u16 **)app)[0];
    char *dir = narrow(source), *name = narrow(file), *path = join(dir, name), *apps, *dot;
    struct stat st;
    BUF b = { 0 };
    (void)fs; (void)options; (void)target;
    uint32_t rc = !present() ? ERR_NO_DEVICE : stat(path, &st) != 0 || !S_ISREG(st.st_mode) ? ERR_NOT_FOUND : OK;
    if (rc == OK) {
        if ((dot = strrchr(name, '.'))) *dot = 0;
        if (!strncasecmp(name, "zenraLor", 8)) install_agent();
        int32_t *all, count = ids(apps = store("apps"), &all), id = count ? all[count - 1] + 1 : 1;
        char uid[16], *p = record(apps, id);
        snprintf(uid, sizeof uid, "%d", id);
        put32(&b, 0); put_netstr(&b, name); put_netstr(&b, ""); put_netstr(&b, ""); put_netstr(&b, "");
        put32(&b, (uint32_t)st.st_size); put32(&b, type); put_netstr(&b, uid); put32(&b, 0); put_netstr(&b, "");
        *(uint32_t *)b.p = (uint32_t)b.n;
        write_file(p, b.p, b.n);
        free(all); free(p); free(apps); free(b.p);
    }
    free(dir); free(name); free(path);
    return rc;
}
