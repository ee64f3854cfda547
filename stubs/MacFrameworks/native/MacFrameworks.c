/* Stand-in for the macOS frameworks CoreFoundation, IOKit (HID, power management), OSServices and ForceFeedback, with a virtual gamepad. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define API __attribute__((visibility("default")))
typedef long CFIndex;
typedef unsigned long CFTypeID;
typedef int IOReturn;
typedef int HRESULT;
typedef unsigned char Boolean;
typedef unsigned int io_object_t;
typedef const void *CFTypeRef;
typedef struct { CFIndex location, length; } CFRange;
typedef struct { uint8_t b[16]; } CFUUIDBytes;

enum { T_STRING = 1, T_NUMBER, T_BOOLEAN, T_ARRAY, T_DICT, T_UUID, T_RUNLOOP, T_MANAGER, T_DEVICE, T_ELEMENT, T_VALUE, T_QUEUE };
enum { kIOReturnNoDevice = (int)0xE00002C0, kIOReturnBadArgument = (int)0xE00002C2,
       kIOReturnNotOpen = (int)0xE00002CD, kIOReturnNotFound = (int)0xE00002F0 };
enum { FF_OK = 0, FFERR_INVALIDPARAM = (int)0x80000003, FFERR_NOINTERFACE = (int)0x80000004, FFERR_GENERIC = (int)0x80000008 };
#define MAGIC 0xCF0B1EC7u
#define MAGIC_FFD 0xFFDE0001u
#define MAGIC_FFE 0xFFEF0001u

static pthread_mutex_t mu = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
#define L() pthread_mutex_lock(&mu)
#define U() pthread_mutex_unlock(&mu)

/* ---- small vector ---- */
typedef struct { void **v; long n, cap; } Vec;
static void vpush(Vec *a, void *p) {
    if (a->n == a->cap) { a->cap = a->cap ? a->cap * 2 : 8; a->v = realloc(a->v, a->cap * sizeof(void *)); }
    a->v[a->n++] = p;
}
static void vdel(Vec *a, long i) { memmove(a->v + i, a->v + i + 1, (a->n - i - 1) * sizeof(void *)); a->n--; }
static long vfind(const Vec *a, const void *p) { for (long i = 0; i < a->n; i++) if (a->v[i] == p) return i; return -1; }
static void vremove(Vec *a, const void *p) { long i = vfind(a, p); if (i >= 0) vdel(a, i); }
static void vfree(Vec *a) { free(a->v); a->v = NULL; a->n = a->cap = 0; }

/* ---- CF objects ---- */
typedef struct { uint32_t magic, type; long rc; } Obj; /* rc < 0: never freed */
typedef struct { Obj h; uint16_t *c; CFIndex len; } Str;
typedef struct { Obj h; int type, isf; int64_t i; double d; } Num;
typedef struct { CFIndex version; const void *(*retain)(const void *, const void *); void (*release)(const void *, const void *);
                 const void *(*desc)(const void *); Boolean (*equal)(const void *, const void *); } ArrCB;
typedef struct { CFIndex version; const void *(*retain)(const void *, const void *); void (*release)(const void *, const void *);
                 const void *(*desc)(const void *); Boolean (*equal)(const void *, const void *); unsigned long (*hash)(const void *); } KeyCB;
typedef struct { Obj h; Vec v; ArrCB cb; } Arr;
typedef struct { Obj h; Vec k, v; KeyCB kcb; ArrCB vcb; } Dict;
typedef struct { Obj h; CFUUIDBytes b; } Uuid;
typedef struct { Obj h; } RunLoop;
typedef struct { Obj h; RunLoop *rl; } Src; /* common head of what a run loop serves */

static void obj_free(Obj *o);
static int is_obj(const void *p) { return p && ((const Obj *)p)->magic == MAGIC; }
static int is_type(const void *p, uint32_t t) { return is_obj(p) && ((const Obj *)p)->type == t; }
static void *obj_new(uint32_t type, size_t size) {
    Obj *o = calloc(1, size);
    o->magic = MAGIC; o->type = type; o->rc = 1;
    return o;
}

API CFTypeRef CFRetain(CFTypeRef p) {
    Obj *o = (Obj *)p;
    if (is_obj(o) && o->rc >= 0) __atomic_add_fetch(&o->rc, 1, __ATOMIC_ACQ_REL);
    return p;
}
API void CFRelease(CFTypeRef p) {
    Obj *o = (Obj *)p;
    if (!is_obj(o) || o->rc < 0) return;
    if (__atomic_sub_fetch(&o->rc, 1, __ATOMIC_ACQ_REL) == 0) { L(); obj_free(o); U(); }
}
API CFTypeID CFGetTypeID(CFTypeRef p) { return is_obj(p) ? ((const Obj *)p)->type : 0; }
API CFTypeID CFStringGetTypeID(void) { return T_STRING; }
API CFTypeID CFNumberGetTypeID(void) { return T_NUMBER; }
API CFTypeID CFBooleanGetTypeID(void) { return T_BOOLEAN; }
API Boolean CFBooleanGetValue(CFTypeRef p) { return 0; } /* the stand-in makes no CFBoolean */
API CFTypeID CFArrayGetTypeID(void) { return T_ARRAY; }

/* ---- CFString ---- */
static Str *str_new(const uint16_t *c, CFIndex len) {
    Str *s = obj_new(T_STRING, sizeof(Str));
    s->c = malloc((len + 1) * 2);
    if (len) memcpy(s->c, c, len * 2);
    s->len = len;
    return s;
}
static Str *str_utf8(const char *p, long n) {
    uint16_t *out = malloc((n + 1) * 2);
    long k = 0;
    for (long i = 0; i < n;) {
        uint32_t c = (uint8_t)p[i];
        int extra = c < 0x80 ? 0 : (c >> 5) == 6 ? 1 : (c >> 4) == 14 ? 2 : (c >> 3) == 30 ? 3 : -1;
        if (extra < 0 || i + extra >= n + (extra ? 0 : 1)) { free(out); return NULL; }
        c &= extra == 0 ? 0x7F : extra == 1 ? 0x1F : extra == 2 ? 0x0F : 0x07;
        for (int j = 1; j <= extra; j++) {
            uint8_t b = (uint8_t)p[i + j];
            if ((b & 0xC0) != 0x80) { free(out); return NULL; }
            c = c << 6 | (b & 0x3F);
        }
        i += extra + 1;
        if (c >= 0x10000) { c -= 0x10000; out[k++] = 0xD800 | (c >> 10); out[k++] = 0xDC00 | (c & 0x3FF); }
        else out[k++] = (uint16_t)c;
    }
    Str *s = str_new(out, k);
    free(out);
    return s;
}
static Str *cstr(const char *p) { return str_utf8(p, (long)strlen(p)); }
static int str_is(const void *p, const char *ascii) {
    if (!is_type(p, T_STRING)) return 0;
    const Str *s = p;
    CFIndex n = (CFIndex)strlen(ascii);
    if (n != s->len) return 0;
    for (CFIndex i = 0; i < n; i++) if (s->c[i] != (uint8_t)ascii[i]) return 0;
    return 1;
}

API CFTypeRef CFStringCreateWithCharacters(const void *alloc, const uint16_t *chars, CFIndex n) {
    return (n < 0 || (n && !chars)) ? NULL : str_new(chars, n);
}
API CFIndex CFStringGetLength(CFTypeRef p) { return is_type(p, T_STRING) ? ((const Str *)p)->len : 0; }
API void CFStringGetCharacters(CFTypeRef p, CFRange r, uint16_t *buf) {
    const Str *s = p;
    if (!is_type(p, T_STRING) || !buf || r.location < 0 || r.length < 0 || r.location + r.length > s->len) return;
    memcpy(buf, s->c + r.location, r.length * 2);
}

/* ---- CFNumber / CFBoolean ---- */
static int num_canon(int t) {
    switch (t) {
    case 1: case 7: return 1;
    case 2: case 8: return 2;
    case 3: case 9: return 3;
    case 4: case 10: case 11: case 14: case 15: return 4;
    case 5: case 12: return 5;
    case 6: case 13: case 16: return 6;
    default: return 0;
    }
}
static Num *num_new(int type, const void *v) {
    int t = num_canon(type);
    if (!t || !v) return NULL;
    Num *n = obj_new(T_NUMBER, sizeof(Num));
    n->type = t;
    switch (t) {
    case 1: n->i = *(const int8_t *)v; break;
    case 2: n->i = *(const int16_t *)v; break;
    case 3: n->i = *(const int32_t *)v; break;
    case 4: n->i = *(const int64_t *)v; break;
    case 5: n->d = *(const float *)v; n->isf = 1; break;
    default: n->d = *(const double *)v; n->isf = 1; break;
    }
    if (n->isf) n->i = (int64_t)n->d; else n->d = (double)n->i;
    return n;
}
static Num *num_i32(int32_t v) { return num_new(3, &v); }
API CFTypeRef CFNumberCreate(const void *alloc, int type, const void *v) { return num_new(type, v); }
API CFIndex CFNumberGetByteSize(CFTypeRef p) {
    static const CFIndex sizes[] = { 0, 1, 2, 4, 8, 4, 8 };
    return is_type(p, T_NUMBER) ? sizes[((const Num *)p)->type] : 0;
}
API Boolean CFNumberGetValue(CFTypeRef p, int type, void *out) {
    const Num *n = p;
    int t = num_canon(type);
    if (!is_type(p, T_NUMBER) || !t || !out) return 0;
    int64_t i = n->i;
    Boolean exact = !n->isf || (double)i == n->d;
    switch (t) {
    case 1: *(int8_t *)out = (int8_t)i; return exact && i == (int8_t)i;
    case 2: *(int16_t *)out = (int16_t)i; return exact && i == (int16_t)i;
    case 3: *(int32_t *)out = (int32_t)i; return exact && i == (int32_t)i;
    case 4: *(int64_t *)out = i; return exact;
    case 5: *(float *)out = (float)n->d; return (double)(float)n->d == n->d;
    default: *(double *)out = n->d; return 1;
    }
}

static Boolean cf_equal(const void *a, const void *b) {
    if (a == b) return 1;
    if (!is_obj(a) || !is_obj(b) || ((const Obj *)a)->type != ((const Obj *)b)->type) return 0;
    switch (((const Obj *)a)->type) {
    case T_STRING: {
        const Str *x = a, *y = b;
        return x->len == y->len && !memcmp(x->c, y->c, x->len * 2);
    }
    case T_NUMBER: {
        const Num *x = a, *y = b;
        return (x->isf || y->isf) ? x->d == y->d : x->i == y->i;
    }
    case T_ARRAY: {
        const Arr *x = a, *y = b;
        if (x->v.n != y->v.n) return 0;
        for (long i = 0; i < x->v.n; i++) if (!cf_equal(x->v.v[i], y->v.v[i])) return 0;
        return 1;
    }
    default: return 0;
    }
}
static unsigned long cf_hash(const void *p) {
    if (is_type(p, T_STRING)) {
        unsigned long h = 5381;
        const Str *s = p;
        for (CFIndex i = 0; i < s->len; i++) h = h * 33 + s->c[i];
        return h;
    }
    if (is_type(p, T_NUMBER)) return (unsigned long)((const Num *)p)->i;
    return (unsigned long)p;
}
static const void *cb_retain(const void *alloc, const void *v) { return CFRetain(v); }
static void cb_release(const void *alloc, const void *v) { CFRelease(v); }
API const void *kCFAllocatorDefault = NULL;
API const ArrCB kCFTypeArrayCallBacks = { 0, cb_retain, cb_release, NULL, cf_equal };
API const KeyCB kCFTypeDictionaryKeyCallBacks = { 0, cb_retain, cb_release, NULL, cf_equal, cf_hash };
API const ArrCB kCFTypeDictionaryValueCallBacks = { 0, cb_retain, cb_release, NULL, cf_equal };

/* ---- CFArray ---- */
static Arr *arr_new(const ArrCB *cb) {
    Arr *a = obj_new(T_ARRAY, sizeof(Arr));
    if (cb) a->cb = *cb;
    return a;
}
API CFTypeRef CFArrayCreateMutable(const void *alloc, CFIndex capacity, const ArrCB *cb) { return arr_new(cb); }
API void CFArrayAppendValue(CFTypeRef p, const void *v) {
    Arr *a = (Arr *)p;
    if (!is_type(p, T_ARRAY)) return;
    vpush(&a->v, (void *)(a->cb.retain ? a->cb.retain(NULL, v) : v));
}
API CFIndex CFArrayGetCount(CFTypeRef p) { return is_type(p, T_ARRAY) ? ((const Arr *)p)->v.n : 0; }
API const void *CFArrayGetValueAtIndex(CFTypeRef p, CFIndex i) {
    const Arr *a = p;
    return is_type(p, T_ARRAY) && i >= 0 && i < a->v.n ? a->v.v[i] : NULL;
}

/* ---- CFDictionary ---- */
static Dict *dict_new(const KeyCB *k, const ArrCB *v) {
    Dict *d = obj_new(T_DICT, sizeof(Dict));
    if (k) d->kcb = *k;
    if (v) d->vcb = *v;
    return d;
}
static long dict_index(const Dict *d, const void *key) {
    for (long i = 0; i < d->k.n; i++)
        if (d->k.v[i] == key || (d->kcb.equal && d->kcb.equal(d->k.v[i], key))) return i;
    return -1;
}
static const void *dict_get_c(const Dict *d, const char *key) {
    for (long i = 0; i < d->k.n; i++) if (str_is(d->k.v[i], key)) return d->v.v[i];
    return NULL;
}
API CFTypeRef CFDictionaryCreateMutable(const void *alloc, CFIndex capacity, const KeyCB *k, const ArrCB *v) { return dict_new(k, v); }
API void CFDictionarySetValue(CFTypeRef p, const void *key, const void *value) {
    Dict *d = (Dict *)p;
    if (!is_type(p, T_DICT)) return;
    if (d->vcb.retain) value = d->vcb.retain(NULL, value);
    long i = dict_index(d, key);
    if (i >= 0) {
        if (d->vcb.release) d->vcb.release(NULL, d->v.v[i]);
        d->v.v[i] = (void *)value;
        return;
    }
    vpush(&d->k, (void *)(d->kcb.retain ? d->kcb.retain(NULL, key) : key));
    vpush(&d->v, (void *)value);
}
API const void *CFDictionaryGetValue(CFTypeRef p, const void *key) {
    long i = is_type(p, T_DICT) ? dict_index(p, key) : -1;
    return i >= 0 ? ((const Dict *)p)->v.v[i] : NULL;
}
API Boolean CFDictionaryContainsKey(CFTypeRef p, const void *key) { return is_type(p, T_DICT) && dict_index(p, key) >= 0; }
static void dict_set_c(Dict *d, const char *key, const void *value) {
    Str *k = cstr(key);
    CFDictionarySetValue(d, k, value);
    CFRelease(k);
    CFRelease(value);
}

/* ---- CFUUID (constant UUIDs are interned) ---- */
static Vec uuids;
API CFTypeRef CFUUIDGetConstantUUIDWithBytes(const void *alloc, uint8_t b0, uint8_t b1, uint8_t b2, uint8_t b3, uint8_t b4,
    uint8_t b5, uint8_t b6, uint8_t b7, uint8_t b8, uint8_t b9, uint8_t b10, uint8_t b11, uint8_t b12, uint8_t b13, uint8_t b14, uint8_t b15) {
    CFUUIDBytes b = { { b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12, b13, b14, b15 } };
    Uuid *u = NULL;
    L();
    for (long i = 0; i < uuids.n && !u; i++) if (!memcmp(&((Uuid *)uuids.v[i])->b, &b, 16)) u = uuids.v[i];
    if (!u) { u = obj_new(T_UUID, sizeof(Uuid)); u->h.rc = -1; u->b = b; vpush(&uuids, u); }
    U();
    return u;
}

/* ---- run loop and the callbacks it delivers ---- */
static uint16_t s_mode_chars[] = u"kCFRunLoopDefaultMode";
static Str s_mode = { { MAGIC, T_STRING, -1 }, s_mode_chars, 21 };
API const void *kCFRunLoopDefaultMode = &s_mode;
static __thread RunLoop *tl_loop;
API CFTypeRef CFRunLoopGetCurrent(void) {
    if (!tl_loop) { tl_loop = obj_new(T_RUNLOOP, sizeof(RunLoop)); tl_loop->h.rc = -1; }
    return tl_loop;
}
static void src_schedule(void *p, uint32_t type, const void *rl) {
    Src *s = p;
    if (!is_type(p, type) || !is_type(rl, T_RUNLOOP) || s->rl == rl) return;
    L();
    s->rl = (RunLoop *)rl;
    U();
}
static void src_unschedule(void *p, uint32_t type, const void *rl) {
    Src *s = p;
    if (!is_type(p, type) || s->rl != rl || !rl) return;
    L();
    s->rl = NULL;
    U();
}

enum { EV_MATCH, EV_REMOVE, EV_DEVREMOVE, EV_QUEUE, EV_REPORT };
typedef struct Ev { struct Ev *next; int kind; long seq; Src *target; Obj *dev; uint32_t rid; uint8_t *data; long len; } Ev;
static Ev *ev_head, *ev_tail;
static long ev_seq;
static Ev *ev_push(int kind, void *target, void *dev) {
    Ev *e = calloc(1, sizeof(Ev));
    e->kind = kind; e->seq = ++ev_seq; e->target = target; e->dev = dev;
    if (ev_tail) ev_tail->next = e; else ev_head = e;
    ev_tail = e;
    return e;
}
static void ev_free(Ev *e) { if (e->dev) CFRelease(e->dev); free(e->data); free(e); }
static void ev_purge(const void *target) { /* unlink first: freeing a payload may purge again */
    Ev **pp = &ev_head, *prev = NULL, *gone = NULL;
    while (*pp) {
        Ev *e = *pp;
        if (target && e->target != target) { prev = e; pp = &e->next; continue; }
        *pp = e->next;
        e->next = gone;
        gone = e;
    }
    ev_tail = prev;
    while (gone) { Ev *e = gone; gone = e->next; ev_free(e); }
}

/* ---- IOKit objects: services (virtual devices) and iterators ---- */
typedef struct { uint32_t handle; int kind; long rc; } IoObj; /* kind 1 service, 2 iterator */
typedef struct El El;
typedef struct {
    IoObj io;
    int plugged, ff_created, ff_playing, ff_mag;
    uint32_t ff_gain, out_rid;
    Dict *props;
    Vec elems; /* every El, retained */
    uint8_t *out;
    long out_len;
} VDev;
typedef struct { IoObj io; Vec items; long pos; } Iter;
static Vec io_objs, plugged;
static uint32_t io_next = 0x2000;

static IoObj *io_find(uint32_t h, int kind) {
    for (long i = 0; i < io_objs.n; i++) { IoObj *o = io_objs.v[i]; if (o->handle == h && o->kind == kind) return o; }
    return NULL;
}
static IoObj *io_find_any(uint32_t h) { IoObj *o = io_find(h, 1); return o ? o : io_find(h, 2); }
static void *io_new(int kind, size_t size) {
    IoObj *o = calloc(1, size);
    o->handle = ++io_next; o->kind = kind; o->rc = 1;
    vpush(&io_objs, o);
    return o;
}
static void io_release(IoObj *o) {
    if (!o || --o->rc > 0) return;
    vremove(&io_objs, o);
    if (o->kind == 1) {
        VDev *d = (VDev *)o;
        CFRelease(d->props);
        for (long i = 0; i < d->elems.n; i++) CFRelease(d->elems.v[i]);
        vfree(&d->elems);
        free(d->out);
    } else {
        Iter *it = (Iter *)o;
        for (long i = 0; i < it->items.n; i++) io_release(it->items.v[i]);
        vfree(&it->items);
    }
    free(o);
}
API int IOObjectRetain(io_object_t h) {
    L(); IoObj *o = io_find_any(h); if (o) o->rc++; U();
    return o ? 0 : kIOReturnBadArgument;
}
API int IOObjectRelease(io_object_t h) {
    L(); IoObj *o = io_find_any(h); io_release(o); U();
    return o ? 0 : kIOReturnBadArgument;
}
API CFTypeRef IOServiceMatching(const char *name) {
    if (!name) return NULL;
    Dict *d = dict_new(&kCFTypeDictionaryKeyCallBacks, &kCFTypeDictionaryValueCallBacks);
    dict_set_c(d, "IOProviderClass", cstr(name));
    return d;
}
/* does a service match a matching dictionary (IOProviderClass, DeviceUsagePage/DeviceUsage, or any property) */
static int service_matches(const VDev *vd, const Dict *m) {
    const void *page = dict_get_c(m, "DeviceUsagePage"), *usage = dict_get_c(m, "DeviceUsage");
    if (page || usage) {
        const Arr *pairs = dict_get_c(vd->props, "DeviceUsagePairs");
        int ok = 0;
        for (long i = 0; pairs && i < pairs->v.n && !ok; i++)
            ok = (!page || cf_equal(page, dict_get_c(pairs->v.v[i], "DeviceUsagePage")))
              && (!usage || cf_equal(usage, dict_get_c(pairs->v.v[i], "DeviceUsage")));
        if (!ok) return 0;
    }
    for (long i = 0; i < m->k.n; i++) {
        const void *k = m->k.v[i], *want = m->v.v[i];
        if (str_is(k, "DeviceUsagePage") || str_is(k, "DeviceUsage")) continue;
        if (str_is(k, "IOProviderClass")) {
            if (!str_is(want, "IOHIDDevice") && !str_is(want, "IOService")) return 0;
            continue;
        }
        const void *have = is_obj(k) ? CFDictionaryGetValue(vd->props, k) : NULL;
        if (!have || !cf_equal(have, want)) return 0;
    }
    return 1;
}
API int IOServiceGetMatchingServices(unsigned int port, CFTypeRef matching, io_object_t *existing) {
    if (!existing) { CFRelease(matching); return kIOReturnBadArgument; }
    *existing = 0;
    if (!is_type(matching, T_DICT)) { CFRelease(matching); return kIOReturnBadArgument; }
    L();
    Iter *it = io_new(2, sizeof(Iter));
    for (long i = 0; i < plugged.n; i++) {
        VDev *vd = plugged.v[i];
        if (service_matches(vd, matching)) { vd->io.rc++; vpush(&it->items, vd); }
    }
    *existing = it->io.handle;
    U();
    CFRelease(matching);
    return 0;
}
API io_object_t IOIteratorNext(io_object_t h) {
    io_object_t r = 0;
    L();
    Iter *it = (Iter *)io_find(h, 2);
    while (it && it->pos < it->items.n && !r) {
        VDev *vd = it->items.v[it->pos++];
        if (vd->plugged) { vd->io.rc++; r = vd->io.handle; }
    }
    U();
    return r;
}

/* ---- IOHIDDevice / IOHIDElement / IOHIDValue ---- */
typedef struct { Src s; VDev *vd; int open; void *rmcb, *rmctx, *rcb, *rctx; uint8_t *rbuf; long rlen; } DevRef;
struct El { Obj h; El *parent; Arr *kids; uint32_t type, page, usage, cookie, size; long min, max; Boolean null_state; struct Val *cur; int64_t value; };
typedef struct Val { Obj h; El *el; int weak; int64_t v; } Val;
typedef struct { Src s; DevRef *dev; long depth; Vec els, vals; int started, pending; void *cb, *ctx; } Queue;
typedef struct { Src s; Arr *match; int open; void *mcb, *mctx, *rcb, *rctx; Vec known; } Mgr;
static Vec devrefs, queues, managers;

static Val *val_new(El *el, int64_t v, int weak) {
    Val *x = obj_new(T_VALUE, sizeof(Val));
    x->el = weak ? el : (El *)CFRetain(el);
    x->weak = weak; x->v = v;
    return x;
}
static DevRef *devref_new(VDev *vd) {
    DevRef *d = obj_new(T_DEVICE, sizeof(DevRef));
    d->vd = vd;
    vd->io.rc++;
    vpush(&devrefs, d);
    return d;
}
static void queue_drop_values(Queue *q) {
    for (long i = 0; i < q->vals.n; i++) CFRelease(q->vals.v[i]);
    q->vals.n = 0;
}
static void obj_free(Obj *o) {
    o->magic = 0;
    switch (o->type) {
    case T_STRING: free(((Str *)o)->c); break;
    case T_ARRAY: {
        Arr *a = (Arr *)o;
        if (a->cb.release) for (long i = 0; i < a->v.n; i++) a->cb.release(NULL, a->v.v[i]);
        vfree(&a->v);
        break;
    }
    case T_DICT: {
        Dict *d = (Dict *)o;
        for (long i = 0; i < d->k.n; i++) {
            if (d->kcb.release) d->kcb.release(NULL, d->k.v[i]);
            if (d->vcb.release) d->vcb.release(NULL, d->v.v[i]);
        }
        vfree(&d->k); vfree(&d->v);
        break;
    }
    case T_ELEMENT: {
        El *e = (El *)o;
        if (e->kids) { for (long i = 0; i < e->kids->v.n; i++) ((El *)e->kids->v.v[i])->parent = NULL; CFRelease(e->kids); }
        if (e->cur) { e->cur->el = NULL; CFRelease(e->cur); }
        break;
    }
    case T_VALUE: if (!((Val *)o)->weak) CFRelease(((Val *)o)->el); break;
    case T_DEVICE: {
        DevRef *d = (DevRef *)o;
        vremove(&devrefs, d);
        ev_purge(d);
        io_release(&d->vd->io);
        break;
    }
    case T_QUEUE: {
        Queue *q = (Queue *)o;
        vremove(&queues, q);
        ev_purge(q);
        queue_drop_values(q);
        for (long i = 0; i < q->els.n; i++) CFRelease(q->els.v[i]);
        vfree(&q->els); vfree(&q->vals);
        CFRelease(q->dev);
        break;
    }
    case T_MANAGER: {
        Mgr *m = (Mgr *)o;
        vremove(&managers, m);
        ev_purge(m);
        for (long i = 0; i < m->known.n; i++) CFRelease(m->known.v[i]);
        vfree(&m->known);
        CFRelease(m->match);
        break;
    }
    }
    free(o);
}

API CFTypeID IOHIDDeviceGetTypeID(void) { return T_DEVICE; }
API CFTypeID IOHIDElementGetTypeID(void) { return T_ELEMENT; }
API CFTypeRef IOHIDDeviceCreate(const void *alloc, io_object_t service) {
    L();
    VDev *vd = (VDev *)io_find(service, 1);
    DevRef *d = vd && vd->plugged ? devref_new(vd) : NULL;
    U();
    return d;
}
API CFTypeRef IOHIDDeviceGetProperty(CFTypeRef dev, CFTypeRef key) {
    return is_type(dev, T_DEVICE) ? CFDictionaryGetValue(((const DevRef *)dev)->vd->props, key) : NULL;
}
static int element_matches(const El *e, const Dict *m) {
    for (long i = 0; i < m->k.n; i++) {
        const void *k = m->k.v[i];
        long want;
        int64_t have;
        if (!is_type(m->v.v[i], T_NUMBER)) return 0;
        want = (long)((const Num *)m->v.v[i])->i;
        if (str_is(k, "UsagePage")) have = e->page;
        else if (str_is(k, "Usage")) have = e->usage;
        else if (str_is(k, "ElementCookie")) have = e->cookie;
        else if (str_is(k, "Type")) have = e->type;
        else return 0;
        if (have != want) return 0;
    }
    return 1;
}
API CFTypeRef IOHIDDeviceCopyMatchingElements(CFTypeRef dev, CFTypeRef matching, uint32_t options) {
    if (!is_type(dev, T_DEVICE)) return NULL;
    const VDev *vd = ((const DevRef *)dev)->vd;
    Arr *a = arr_new(&kCFTypeArrayCallBacks);
    for (long i = 0; i < vd->elems.n; i++)
        if (!is_type(matching, T_DICT) || element_matches(vd->elems.v[i], matching)) CFArrayAppendValue(a, vd->elems.v[i]);
    return a;
}
API IOReturn IOHIDDeviceOpen(CFTypeRef dev, uint32_t options) {
    DevRef *d = (DevRef *)dev;
    if (!is_type(dev, T_DEVICE)) return kIOReturnBadArgument;
    if (!d->vd->plugged) return kIOReturnNoDevice;
    L();
    d->open = 1;
    U();
    return 0;
}
API IOReturn IOHIDDeviceClose(CFTypeRef dev, uint32_t options) {
    DevRef *d = (DevRef *)dev;
    if (!is_type(dev, T_DEVICE)) return kIOReturnBadArgument;
    if (!d->open) return kIOReturnNotOpen;
    L();
    d->open = 0;
    U();
    return 0;
}
API IOReturn IOHIDDeviceGetValue(CFTypeRef dev, CFTypeRef element, CFTypeRef *out) {
    DevRef *d = (DevRef *)dev;
    El *e = (El *)element;
    IOReturn r = 0;
    if (out) *out = NULL;
    if (!is_type(dev, T_DEVICE) || !out) return kIOReturnBadArgument;
    L();
    if (!d->open) r = kIOReturnNotOpen;
    else if (!d->vd->plugged) r = kIOReturnNoDevice;
    else if (vfind(&d->vd->elems, e) < 0) r = kIOReturnBadArgument;
    else {
        if (!e->cur) e->cur = val_new(e, e->value, 1);
        *out = e->cur;
    }
    U();
    return r;
}
API IOReturn IOHIDDeviceSetReport(CFTypeRef dev, int type, CFIndex reportID, const uint8_t *report, CFIndex len) {
    DevRef *d = (DevRef *)dev;
    if (!is_type(dev, T_DEVICE) || len < 0 || (len && !report)) return kIOReturnBadArgument;
    if (!d->open) return kIOReturnNotOpen;
    if (!d->vd->plugged) return kIOReturnNoDevice;
    L();
    VDev *vd = d->vd;
    free(vd->out);
    vd->out = malloc(len ? len : 1);
    if (len) memcpy(vd->out, report, len);
    vd->out_len = len;
    vd->out_rid = (uint32_t)reportID;
    U();
    return 0;
}
API void IOHIDDeviceRegisterInputReportCallback(CFTypeRef dev, uint8_t *report, CFIndex len, void *cb, void *ctx) {
    DevRef *d = (DevRef *)dev;
    if (!is_type(dev, T_DEVICE)) return;
    L();
    d->rbuf = report; d->rlen = len; d->rcb = cb; d->rctx = ctx;
    U();
}
API void IOHIDDeviceRegisterRemovalCallback(CFTypeRef dev, void *cb, void *ctx) {
    DevRef *d = (DevRef *)dev;
    if (!is_type(dev, T_DEVICE)) return;
    d->rmcb = cb; d->rmctx = ctx;
}
API void IOHIDDeviceScheduleWithRunLoop(CFTypeRef dev, CFTypeRef rl, CFTypeRef mode) { src_schedule((void *)dev, T_DEVICE, rl); }
API void IOHIDDeviceUnscheduleFromRunLoop(CFTypeRef dev, CFTypeRef rl, CFTypeRef mode) { src_unschedule((void *)dev, T_DEVICE, rl); }

#define ELEM_GET(ret, name, expr, dflt) API ret name(CFTypeRef p) { const El *e = p; (void)e; return is_type(p, T_ELEMENT) ? (expr) : (dflt); }
ELEM_GET(CFTypeRef, IOHIDElementGetParent, e->parent, NULL)
ELEM_GET(CFTypeRef, IOHIDElementGetChildren, e->kids, NULL)
ELEM_GET(uint32_t, IOHIDElementGetUsagePage, e->page, 0)
ELEM_GET(uint32_t, IOHIDElementGetUsage, e->usage, 0)
ELEM_GET(uint32_t, IOHIDElementGetCookie, e->cookie, 0)
ELEM_GET(int, IOHIDElementGetType, (int)e->type, 0)
ELEM_GET(uint32_t, IOHIDElementGetReportSize, e->size, 0)
ELEM_GET(CFIndex, IOHIDElementGetLogicalMin, e->min, 0)
ELEM_GET(CFIndex, IOHIDElementGetLogicalMax, e->max, 0)
ELEM_GET(Boolean, IOHIDElementHasNullState, e->null_state, 0)
ELEM_GET(Boolean, IOHIDElementHasPreferredState, 1, 0)
ELEM_GET(Boolean, IOHIDElementIsArray, 0, 0)
ELEM_GET(Boolean, IOHIDElementIsRelative, 0, 0)
ELEM_GET(Boolean, IOHIDElementIsWrapping, 0, 0)
ELEM_GET(CFTypeRef, IOHIDElementGetName, NULL, NULL)

API CFTypeRef IOHIDValueGetElement(CFTypeRef v) { return is_type(v, T_VALUE) ? ((const Val *)v)->el : NULL; }
API CFIndex IOHIDValueGetIntegerValue(CFTypeRef v) { return is_type(v, T_VALUE) ? (CFIndex)((const Val *)v)->v : 0; }

/* ---- IOHIDQueue ---- */
API CFTypeRef IOHIDQueueCreate(const void *alloc, CFTypeRef dev, CFIndex depth, uint32_t options) {
    if (!is_type(dev, T_DEVICE) || depth < 1) return NULL;
    Queue *q = obj_new(T_QUEUE, sizeof(Queue));
    q->dev = (DevRef *)CFRetain(dev);
    q->depth = depth;
    L(); vpush(&queues, q); U();
    return q;
}
API void IOHIDQueueAddElement(CFTypeRef p, CFTypeRef element) {
    Queue *q = (Queue *)p;
    if (!is_type(p, T_QUEUE) || !is_type(element, T_ELEMENT)) return;
    L();
    if (vfind(&q->els, element) < 0) vpush(&q->els, (void *)CFRetain(element));
    U();
}
API void IOHIDQueueRegisterValueAvailableCallback(CFTypeRef p, void *cb, void *ctx) {
    Queue *q = (Queue *)p;
    if (!is_type(p, T_QUEUE)) return;
    q->cb = cb; q->ctx = ctx;
}
API void IOHIDQueueScheduleWithRunLoop(CFTypeRef q, CFTypeRef rl, CFTypeRef mode) { src_schedule((void *)q, T_QUEUE, rl); }
API void IOHIDQueueUnscheduleFromRunLoop(CFTypeRef q, CFTypeRef rl, CFTypeRef mode) { src_unschedule((void *)q, T_QUEUE, rl); }
API void IOHIDQueueStart(CFTypeRef p) { if (is_type(p, T_QUEUE) && ((Queue *)p)->dev->vd->plugged) ((Queue *)p)->started = 1; }
API void IOHIDQueueStop(CFTypeRef p) { if (is_type(p, T_QUEUE)) ((Queue *)p)->started = 0; }
API CFTypeRef IOHIDQueueCopyNextValueWithTimeout(CFTypeRef p, double timeout) {
    Queue *q = (Queue *)p;
    Val *v = NULL;
    if (!is_type(p, T_QUEUE)) return NULL;
    L();
    if (q->vals.n) { v = q->vals.v[0]; vdel(&q->vals, 0); }
    U();
    return v;
}

/* ---- IOHIDManager ---- */
static void manager_sync(Mgr *m) {
    if (!m->open) return;
    for (long i = 0; i < plugged.n; i++) {
        VDev *vd = plugged.v[i];
        int known = 0, match = !m->match;
        for (long j = 0; j < m->known.n && !known; j++) known = ((DevRef *)m->known.v[j])->vd == vd;
        for (long j = 0; m->match && j < m->match->v.n && !match; j++)
            match = is_type(m->match->v.v[j], T_DICT) && service_matches(vd, m->match->v.v[j]);
        if (known || !match) continue;
        DevRef *d = devref_new(vd);
        vpush(&m->known, d);
        ev_push(EV_MATCH, m, (void *)CFRetain(d));
    }
}
API CFTypeRef IOHIDManagerCreate(const void *alloc, uint32_t options) {
    Mgr *m = obj_new(T_MANAGER, sizeof(Mgr));
    L(); vpush(&managers, m); U();
    return m;
}
API void IOHIDManagerSetDeviceMatchingMultiple(CFTypeRef p, CFTypeRef array) {
    Mgr *m = (Mgr *)p;
    if (!is_type(p, T_MANAGER)) return;
    L();
    Arr *old = m->match;
    m->match = NULL;
    if (is_type(array, T_ARRAY)) {
        m->match = arr_new(&kCFTypeArrayCallBacks);
        for (long i = 0; i < ((const Arr *)array)->v.n; i++) CFArrayAppendValue(m->match, ((const Arr *)array)->v.v[i]);
    }
    CFRelease(old);
    manager_sync(m);
    U();
}
API void IOHIDManagerRegisterDeviceMatchingCallback(CFTypeRef p, void *cb, void *ctx) {
    if (is_type(p, T_MANAGER)) { ((Mgr *)p)->mcb = cb; ((Mgr *)p)->mctx = ctx; }
}
API void IOHIDManagerRegisterDeviceRemovalCallback(CFTypeRef p, void *cb, void *ctx) {
    if (is_type(p, T_MANAGER)) { ((Mgr *)p)->rcb = cb; ((Mgr *)p)->rctx = ctx; }
}
API void IOHIDManagerScheduleWithRunLoop(CFTypeRef m, CFTypeRef rl, CFTypeRef mode) { src_schedule((void *)m, T_MANAGER, rl); }
API void IOHIDManagerUnscheduleFromRunLoop(CFTypeRef m, CFTypeRef rl, CFTypeRef mode) { src_unschedule((void *)m, T_MANAGER, rl); }
API IOReturn IOHIDManagerOpen(CFTypeRef p, uint32_t options) {
    if (!is_type(p, T_MANAGER)) return kIOReturnBadArgument;
    L(); ((Mgr *)p)->open = 1; manager_sync((Mgr *)p); U();
    return 0;
}
API IOReturn IOHIDManagerClose(CFTypeRef p, uint32_t options) {
    if (!is_type(p, T_MANAGER)) return kIOReturnBadArgument;
    ((Mgr *)p)->open = 0;
    return 0;
}

/* delivers the callbacks queued before the call whose source is scheduled on a run loop */
typedef void (*DeviceCB)(void *, IOReturn, void *, void *);
typedef void (*PlainCB)(void *, IOReturn, void *);
typedef void (*ReportCB)(void *, IOReturn, void *, int, uint32_t, uint8_t *, CFIndex);
static int deliver(void) {
    int n = 0;
    L();
    long last = ev_seq;
    for (;;) {
        Ev *e = ev_head, *prev = NULL;
        while (e && e->seq <= last && !e->target->rl) { prev = e; e = e->next; }
        if (!e || e->seq > last) break;
        if (prev) prev->next = e->next; else ev_head = e->next;
        if (ev_tail == e) ev_tail = prev;
        void *t = e->target;
        switch (e->kind) {
        case EV_MATCH: case EV_REMOVE: {
            Mgr *m = t;
            DeviceCB cb = e->kind == EV_MATCH ? m->mcb : m->rcb;
            void *ctx = e->kind == EV_MATCH ? m->mctx : m->rctx;
            if (cb) { U(); cb(ctx, 0, t, e->dev); L(); n++; }
            break;
        }
        case EV_DEVREMOVE: {
            DevRef *d = t;
            PlainCB cb = d->rmcb;
            if (cb) { U(); cb(d->rmctx, 0, t); L(); n++; }
            break;
        }
        case EV_QUEUE: {
            Queue *q = t;
            PlainCB cb = q->cb;
            q->pending = 0;
            if (cb) { U(); cb(q->ctx, 0, t); L(); n++; }
            break;
        }
        case EV_REPORT: {
            DevRef *d = t;
            ReportCB cb = d->rcb;
            long len = e->len < d->rlen ? e->len : d->rlen;
            if (cb && d->rbuf) {
                memcpy(d->rbuf, e->data, len);
                U(); cb(d->rctx, 0, t, 0, e->rid, d->rbuf, len); L(); n++;
            }
            break;
        }
        }
        ev_free(e);
    }
    U();
    return n;
}

/* ---- IOKit power management, OSServices ---- */
typedef struct { uint32_t id; } Assertion;
static Vec assertions;
static uint32_t assertion_next;
static int activity_count;
API IOReturn IOPMAssertionCreateWithDescription(CFTypeRef type, CFTypeRef name, CFTypeRef details, CFTypeRef reason,
    CFTypeRef bundle, double timeout, CFTypeRef timeoutAction, uint32_t *id) {
    if (!is_type(type, T_STRING) || !is_type(name, T_STRING) || !id) return kIOReturnBadArgument;
    Assertion *a = malloc(sizeof(Assertion));
    L();
    a->id = *id = ++assertion_next;
    vpush(&assertions, a);
    U();
    return 0;
}
API IOReturn IOPMAssertionRelease(uint32_t id) {
    IOReturn r = kIOReturnNotFound;
    L();
    for (long i = 0; i < assertions.n && r; i++) {
        Assertion *a = assertions.v[i];
        if (a->id != id) continue;
        vdel(&assertions, i);
        free(a);
        r = 0;
    }
    U();
    return r;
}
API short UpdateSystemActivity(uint8_t activity) { L(); activity_count++; U(); return 0; }

/* ---- ForceFeedback ---- */
typedef struct { uint8_t major, minorAndBug, stage, nonRel; } NumVersion;
typedef struct {
    NumVersion ffSpecVer;
    uint32_t supportedEffects, emulatedEffects, subType, numFfAxes;
    uint8_t ffAxes[32];
    uint32_t storageCapacity, playbackCapacity;
    NumVersion firmwareVer, hardwareVer, driverVer;
} FFCAPABILITIES;
typedef struct {
    uint32_t dwSize, dwFlags, dwDuration, dwSamplePeriod, dwGain, dwTriggerButton, dwTriggerRepeatInterval, cAxes;
    uint32_t *rgdwAxes;
    int32_t *rglDirection;
    void *lpEnvelope;
    uint32_t cbTypeSpecificParams;
    void *lpvTypeSpecificParams;
    uint32_t dwStartDelay;
} FFEFFECT;
typedef struct { uint32_t magic; VDev *vd; Vec effects; } FFDev;
typedef struct { uint32_t magic; FFDev *dev; int started, mag; uint32_t gain; } FFEff;

static FFDev *ffdev(void *p) { return p && ((FFDev *)p)->magic == MAGIC_FFD ? p : NULL; }
static FFEff *ffeff(void *p) { return p && ((FFEff *)p)->magic == MAGIC_FFE ? p : NULL; }
static int ff_read(FFEff *e, const FFEFFECT *def) {
    if (!def || def->dwSize < sizeof(FFEFFECT)) return FFERR_INVALIDPARAM;
    e->gain = def->dwGain;
    if (def->lpvTypeSpecificParams && def->cbTypeSpecificParams >= 4)
        e->mag = *(const int32_t *)def->lpvTypeSpecificParams;
    return FF_OK;
}
static void ff_start(FFEff *e) {
    if (!e->started) { e->started = 1; e->dev->vd->ff_playing++; }
    e->dev->vd->ff_mag = e->mag; e->dev->vd->ff_gain = e->gain;
}
static void ff_stop(FFEff *e) { if (e->started) { e->started = 0; e->dev->vd->ff_playing--; } }
API HRESULT FFIsForceFeedback(io_object_t service) {
    L(); VDev *vd = (VDev *)io_find(service, 1); int ok = vd && vd->plugged; U();
    return ok ? FF_OK : FFERR_NOINTERFACE;
}
API HRESULT FFCreateDevice(io_object_t service, void **out) {
    if (!out) return FFERR_INVALIDPARAM;
    *out = NULL;
    L();
    VDev *vd = (VDev *)io_find(service, 1);
    if (vd && vd->plugged) {
        FFDev *d = calloc(1, sizeof(FFDev));
        d->magic = MAGIC_FFD; d->vd = vd; vd->io.rc++;
        *out = d;
    }
    U();
    return *out ? FF_OK : FFERR_NOINTERFACE;
}
API HRESULT FFDeviceReleaseEffect(void *dev, void *eff) {
    FFDev *d = ffdev(dev);
    FFEff *e = ffeff(eff);
    if (!d || !e || e->dev != d) return FFERR_INVALIDPARAM;
    L();
    ff_stop(e);
    vremove(&d->effects, e);
    e->magic = 0; free(e);
    U();
    return FF_OK;
}
API HRESULT FFReleaseDevice(void *dev) {
    FFDev *d = ffdev(dev);
    if (!d) return FFERR_INVALIDPARAM;
    L();
    while (d->effects.n) FFDeviceReleaseEffect(d, d->effects.v[0]);
    vfree(&d->effects);
    io_release(&d->vd->io);
    d->magic = 0; free(d);
    U();
    return FF_OK;
}
API HRESULT FFDeviceCreateEffect(void *dev, CFTypeRef uuid, const FFEFFECT *def, void **out) {
    FFDev *d = ffdev(dev);
    if (!d || !is_type(uuid, T_UUID) || !out) return FFERR_INVALIDPARAM;
    if (!d->vd->plugged) return FFERR_GENERIC;
    FFEff *e = calloc(1, sizeof(FFEff));
    e->magic = MAGIC_FFE; e->dev = d;
    if (ff_read(e, def)) { free(e); return FFERR_INVALIDPARAM; }
    L();
    vpush(&d->effects, e);
    d->vd->ff_created++;
    U();
    *out = e;
    return FF_OK;
}
API HRESULT FFEffectDownload(void *eff) {
    FFEff *e = ffeff(eff);
    if (!e) return FFERR_INVALIDPARAM;
    if (!e->dev->vd->plugged) return FFERR_GENERIC;
    return FF_OK;
}
API HRESULT FFEffectStart(void *eff, uint32_t iterations, uint32_t flags) {
    FFEff *e = ffeff(eff);
    if (!e) return FFERR_INVALIDPARAM;
    if (!e->dev->vd->plugged) return FFERR_GENERIC;
    L(); ff_start(e); U();
    return FF_OK;
}
API HRESULT FFEffectStop(void *eff) {
    FFEff *e = ffeff(eff);
    if (!e) return FFERR_INVALIDPARAM;
    L(); ff_stop(e); U();
    return FF_OK;
}
API HRESULT FFEffectUnload(void *eff) {
    FFEff *e = ffeff(eff);
    if (!e) return FFERR_INVALIDPARAM;
    L(); ff_stop(e); U();
    return FF_OK;
}
API HRESULT FFDeviceSendForceFeedbackCommand(void *dev, uint32_t command) {
    FFDev *d = ffdev(dev);
    if (!d) return FFERR_INVALIDPARAM;
    L();
    for (long i = 0; i < d->effects.n; i++) {
        FFEff *e = d->effects.v[i];
        if (command & 3) ff_stop(e);           /* FFSFFC_RESET, FFSFFC_STOPALL */
    }
    U();
    return FF_OK;
}
API HRESULT FFDeviceGetForceFeedbackCapabilities(void *dev, FFCAPABILITIES *caps) {
    if (!ffdev(dev) || !caps) return FFERR_INVALIDPARAM;
    memset(caps, 0, sizeof(*caps));
    caps->ffSpecVer.major = 1;
    caps->supportedEffects = 1; /* FFCAP_ET_CONSTANTFORCE */
    caps->subType = 2;          /* FFCAP_ST_VIBRATION */
    caps->numFfAxes = 2;
    caps->ffAxes[1] = 4;
    caps->storageCapacity = caps->playbackCapacity = 1;
    return FF_OK;
}

/* ---- control calls for the host: the virtual gamepad ---- */
static const uint32_t axis_usages[] = { 0x30, 0x31, 0x33, 0x34, 0x32, 0x35, 0x36, 0x37 };
static El *el_add(VDev *vd, El *parent, uint32_t type, uint32_t page, uint32_t usage, uint32_t size, long min, long max, int64_t value) {
    El *e = obj_new(T_ELEMENT, sizeof(El));
    e->type = type; e->page = page; e->usage = usage; e->size = size; e->min = min; e->max = max; e->value = value;
    e->cookie = (uint32_t)vd->elems.n + 1;
    vpush(&vd->elems, e);
    if (parent) { e->parent = parent; CFArrayAppendValue(parent->kids, e); }
    return e;
}
static VDev *plugged_find(uint32_t id) {
    for (long i = 0; i < plugged.n; i++) if (((VDev *)plugged.v[i])->io.handle == id) return plugged.v[i];
    return NULL;
}
API io_object_t vhid_plug(const char *product, const char *manufacturer, const char *serial, int vendorId, int productId,
    int locationId, int buttons, int axes, int hasHat) {
    L();
    VDev *vd = io_new(1, sizeof(VDev));
    Dict *p = vd->props = dict_new(&kCFTypeDictionaryKeyCallBacks, &kCFTypeDictionaryValueCallBacks);
    if (axes > 8) axes = 8;
    if (product && *product) dict_set_c(p, "Product", cstr(product));
    if (manufacturer && *manufacturer) dict_set_c(p, "Manufacturer", cstr(manufacturer));
    if (serial && *serial) dict_set_c(p, "SerialNumber", cstr(serial));
    dict_set_c(p, "Transport", cstr("USB"));
    dict_set_c(p, "VendorID", num_i32(vendorId));
    dict_set_c(p, "ProductID", num_i32(productId));
    dict_set_c(p, "VersionNumber", num_i32(0x100));
    dict_set_c(p, "LocationID", num_i32(locationId));
    dict_set_c(p, "PrimaryUsagePage", num_i32(1));
    dict_set_c(p, "PrimaryUsage", num_i32(5));
    dict_set_c(p, "MaxInputReportSize", num_i32((buttons + axes * 8 + (hasHat ? 4 : 0) + 7) / 8));
    dict_set_c(p, "MaxOutputReportSize", num_i32(32));
    Dict *pair = dict_new(&kCFTypeDictionaryKeyCallBacks, &kCFTypeDictionaryValueCallBacks);
    dict_set_c(pair, "DeviceUsagePage", num_i32(1));
    dict_set_c(pair, "DeviceUsage", num_i32(5));
    Arr *pairs = arr_new(&kCFTypeArrayCallBacks);
    CFArrayAppendValue(pairs, pair);
    CFRelease(pair);
    dict_set_c(p, "DeviceUsagePairs", pairs);
    El *top = el_add(vd, NULL, 513, 1, 5, 0, 0, 0, 0);
    top->kids = arr_new(&kCFTypeArrayCallBacks);
    for (int i = 0; i < buttons; i++) el_add(vd, top, 2, 9, i + 1, 1, 0, 1, 0);
    for (int i = 0; i < axes; i++) el_add(vd, top, 1, 1, axis_usages[i], 8, 0, 255, 128);
    if (hasHat) el_add(vd, top, 1, 1, 0x39, 4, 0, 7, 8)->null_state = 1;
    vd->plugged = 1;
    vpush(&plugged, vd); /* the registry's reference */
    for (long i = 0; i < managers.n; i++) manager_sync(managers.v[i]);
    io_object_t id = vd->io.handle;
    U();
    return id;
}
static void unplug(VDev *vd, int notify) {
    vd->plugged = 0;
    vremove(&plugged, vd);
    for (long i = 0; i < managers.n; i++) {
        Mgr *m = managers.v[i];
        for (long j = m->known.n - 1; j >= 0; j--) {
            DevRef *d = m->known.v[j];
            if (d->vd != vd) continue;
            vdel(&m->known, j);
            if (notify) ev_push(EV_REMOVE, m, d); else CFRelease(d);
        }
    }
    for (long i = 0; notify && i < devrefs.n; i++) {
        DevRef *d = devrefs.v[i];
        if (d->vd == vd && d->rmcb && !is_obj(d->rmcb)) ev_push(EV_DEVREMOVE, d, NULL);
    }
    for (long i = 0; i < queues.n; i++) if (((Queue *)queues.v[i])->dev->vd == vd) ((Queue *)queues.v[i])->started = 0;
    io_release(&vd->io);
}
API int vhid_unplug(io_object_t id) {
    L();
    VDev *vd = plugged_find(id);
    if (vd) unplug(vd, 1);
    U();
    return vd != NULL;
}
API void vhid_reset(void) {
    L();
    ev_purge(NULL);
    while (plugged.n) unplug(plugged.v[0], 0);
    for (long i = 0; i < queues.n; i++) { ((Queue *)queues.v[i])->pending = 0; queue_drop_values(queues.v[i]); }
    for (long i = 0; i < assertions.n; i++) free(assertions.v[i]);
    assertions.n = 0;
    activity_count = 0;
    U();
}
API int vhid_set_value(io_object_t id, uint32_t page, uint32_t usage, long value) {
    L();
    VDev *vd = plugged_find(id);
    El *e = NULL;
    for (long i = 0; vd && i < vd->elems.n && !e; i++) {
        El *x = vd->elems.v[i];
        if (x->page == page && x->usage == usage && x->type != 513) e = x;
    }
    if (e && e->value != value) {
        e->value = value;
        if (e->cur) e->cur->v = value;
        for (long i = 0; i < queues.n; i++) {
            Queue *q = queues.v[i];
            if (!q->started || q->dev->vd != vd || vfind(&q->els, e) < 0 || q->vals.n >= q->depth) continue;
            vpush(&q->vals, val_new(e, value, 0));
            if (!q->pending) { q->pending = 1; ev_push(EV_QUEUE, q, NULL); }
        }
    }
    U();
    return e != NULL;
}
API int vhid_send_input_report(io_object_t id, uint32_t reportId, const uint8_t *bytes, long len) {
    int n = 0;
    if (len < 0 || (len && !bytes)) return 0;
    L();
    VDev *vd = plugged_find(id);
    for (long i = 0; vd && i < devrefs.n; i++) {
        DevRef *d = devrefs.v[i];
        if (d->vd != vd || !d->open || !d->rcb || !d->s.rl) continue;
        Ev *e = ev_push(EV_REPORT, d, NULL);
        e->rid = reportId; e->len = len;
        e->data = malloc(len ? len : 1);
        if (len) memcpy(e->data, bytes, len);
        n++;
    }
    U();
    return n;
}
API int vhid_pump(void) { return deliver(); }
API long vhid_output_report(io_object_t id, uint32_t *reportId, uint8_t *buf, long size) {
    long n = -1;
    L();
    VDev *vd = (VDev *)io_find(id, 1);
    if (vd && vd->out) {
        n = vd->out_len;
        if (reportId) *reportId = vd->out_rid;
        if (buf) memcpy(buf, vd->out, n < size ? n : size);
    }
    U();
    return n;
}
API int vhid_ff_state(io_object_t id, int *created, int *magnitude, uint32_t *gain) {
    int playing = 0;
    L();
    VDev *vd = (VDev *)io_find(id, 1);
    if (vd) {
        playing = vd->ff_playing;
        if (created) *created = vd->ff_created;
        if (magnitude) *magnitude = vd->ff_mag;
        if (gain) *gain = vd->ff_gain;
    }
    U();
    return playing;
}
API int vhid_activity_count(void) { return activity_count; }
