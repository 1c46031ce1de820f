/*
 * Stand-in for Windows' cabinet.dll (File Compression Interface), for runs without Windows.
 * Only the calls ElnoVo's CabCompressor makes: FCICreate, FCIAddFile, FCIFlushFolder,
 * FCIFlushCabinet, FCIDestroy. Files are read and the cabinet is written through the caller's
 * callbacks, as FCI does; the data is stored uncompressed (compression type "none"), which every
 * cabinet reader accepts. One cabinet, no spanning.
 */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef intptr_t INT_PTR;

typedef struct {
    uint32_t cb, cbFolderThresh, cbReserveCFHeader, cbReserveCFFolder, cbReserveCFData;
    int32_t iCab, iDisk, fFailOnIncompressible;
    uint16_t setID;
    char szDisk[256], szCab[256], szCabPath[256];
} CCAB;

typedef struct { int erfOper, erfType, fError; } ERF;

typedef int (*PFNFCIFILEPLACED)(CCAB *pccab, char *pszFile, int32_t cbFile, int fContinuation, void *pv);
typedef void *(*PFNFCIALLOC)(uint32_t cb);
typedef void (*PFNFCIFREE)(void *memory);
typedef INT_PTR (*PFNFCIOPEN)(char *pszFile, int oflag, int pmode, int *err, void *pv);
typedef uint32_t (*PFNFCIREAD)(INT_PTR hf, void *memory, uint32_t cb, int *err, void *pv);
typedef uint32_t (*PFNFCIWRITE)(INT_PTR hf, void *memory, uint32_t cb, int *err, void *pv);
typedef int (*PFNFCICLOSE)(INT_PTR hf, int *err, void *pv);
typedef int32_t (*PFNFCISEEK)(INT_PTR hf, int32_t dist, int seektype, int *err, void *pv);
typedef int (*PFNFCIDELETE)(char *pszFile, int *err, void *pv);
typedef int (*PFNFCIGETTEMPFILE)(char *pszTempName, int cbTempName, void *pv);
typedef int (*PFNFCIGETNEXTCABINET)(CCAB *pccab, uint32_t cbPrevCab, void *pv);
typedef int32_t (*PFNFCISTATUS)(unsigned int typeStatus, uint32_t cb1, uint32_t cb2, void *pv);
typedef INT_PTR (*PFNFCIGETOPENINFO)(char *pszName, uint16_t *pdate, uint16_t *ptime, uint16_t *pattribs, int *err, void *pv);

enum { statusFile = 0, statusFolder = 1, statusCabinet = 2 };
#define CF_BLOCK 32768

typedef struct entry {
    char *name;
    unsigned char *data;
    uint32_t size;
    uint16_t date, time, attribs, folder;
    struct entry *next;
} entry;

typedef struct {
    ERF *erf;
    PFNFCIFILEPLACED placed;
    PFNFCIOPEN open;
    PFNFCIREAD read;
    PFNFCIWRITE write;
    PFNFCICLOSE close;
    CCAB ccab;
    void *pv;
    entry *first, *last;
    uint16_t folder;      /* folder the next added file goes to */
    int folderHasFiles;
} fci;

static void fail(fci *f, int oper) { if (f->erf) { f->erf->erfOper = oper; f->erf->erfType = 0; f->erf->fError = 1; } }

void *FCICreate(ERF *perf, PFNFCIFILEPLACED placed, PFNFCIALLOC alloc, PFNFCIFREE free_, PFNFCIOPEN open,
                PFNFCIREAD read, PFNFCIWRITE write, PFNFCICLOSE close, PFNFCISEEK seek, PFNFCIDELETE del,
                PFNFCIGETTEMPFILE temp, CCAB *pccab, void *pv)
{
    fci *f = calloc(1, sizeof(fci));
    if (!f) return NULL;
    f->erf = perf; f->placed = placed; f->open = open; f->read = read; f->write = write; f->close = close;
    f->ccab = *pccab; f->pv = pv;
    return f;
}

int FCIAddFile(void *h, char *source, char *name, int execute, PFNFCIGETNEXTCABINET next,
               PFNFCISTATUS status, PFNFCIGETOPENINFO openinfo, uint16_t compression)
{
    fci *f = h;
    int err = 0;
    entry *e = calloc(1, sizeof(entry));
    if (!e) { fail(f, 3); return 0; }
    INT_PTR hf = openinfo(source, &e->date, &e->time, &e->attribs, &err, f->pv);
    if (hf == -1) { free(e); fail(f, 1); return 0; }
    size_t cap = 65536, len = 0;
    e->data = malloc(cap);
    for (;;) {
        if (len + CF_BLOCK > cap) { cap *= 2; e->data = realloc(e->data, cap); }
        uint32_t n = f->read(hf, e->data + len, CF_BLOCK, &err, f->pv);
        if (n == (uint32_t)-1) { f->close(hf, &err, f->pv); fail(f, 2); return 0; }
        if (n == 0) break;
        len += n;
    }
    f->close(hf, &err, f->pv);
    e->size = (uint32_t)len;
    e->name = strdup(name);
    e->folder = f->folder;
    f->folderHasFiles = 1;
    if (f->last) f->last->next = e; else f->first = e;
    f->last = e;
    if (f->placed) f->placed(&f->ccab, name, (int32_t)len, 0, f->pv);
    if (status && status(statusFile, (uint32_t)len, (uint32_t)len, f->pv) == -1) { fail(f, 7); return 0; }
    return 1;
}

int FCIFlushFolder(void *h, PFNFCIGETNEXTCABINET next, PFNFCISTATUS status)
{
    fci *f = h;
    if (!f->folderHasFiles) return 1;
    uint32_t size = 0;
    for (entry *e = f->first; e; e = e->next) if (e->folder == f->folder) size += e->size;
    f->folder++;
    f->folderHasFiles = 0;
    if (status && status(statusFolder, size, size, f->pv) == -1) { fail(f, 7); return 0; }
    return 1;
}

static void put16(unsigned char *p, uint16_t v) { p[0] = v & 0xff; p[1] = v >> 8; }
static void put32(unsigned char *p, uint32_t v) { put16(p, v & 0xffff); put16(p + 2, v >> 16); }

int FCIFlushCabinet(void *h, int getNextCab, PFNFCIGETNEXTCABINET next, PFNFCISTATUS status)
{
    fci *f = h;
    FCIFlushFolder(h, next, status);
    uint16_t folders = f->folder, files = 0;
    uint32_t namesLen = 0;
    for (entry *e = f->first; e; e = e->next) { files++; namesLen += (uint32_t)strlen(e->name) + 1; }

    uint32_t *blocks = calloc(folders ? folders : 1, sizeof(uint32_t));
    uint32_t *folderSize = calloc(folders ? folders : 1, sizeof(uint32_t));
    for (entry *e = f->first; e; e = e->next) folderSize[e->folder] += e->size;
    uint32_t dataLen = 0;
    for (uint16_t i = 0; i < folders; i++) {
        blocks[i] = (folderSize[i] + CF_BLOCK - 1) / CF_BLOCK;
        if (blocks[i] == 0) blocks[i] = 1;
        dataLen += blocks[i] * 8 + folderSize[i];
    }
    uint32_t headerLen = 36 + folders * 8;
    uint32_t filesLen = files * 16 + namesLen;
    uint32_t total = headerLen + filesLen + dataLen;
    unsigned char *cab = calloc(1, total);

    memcpy(cab, "MSCF", 4);
    put32(cab + 8, total);
    put32(cab + 16, headerLen);
    cab[24] = 3; cab[25] = 1;
    put16(cab + 26, folders);
    put16(cab + 28, files);
    put16(cab + 32, f->ccab.setID);
    put16(cab + 34, (uint16_t)(f->ccab.iCab > 0 ? f->ccab.iCab - 1 : 0));

    uint32_t data = headerLen + filesLen;
    unsigned char *p = cab + 36;
    for (uint16_t i = 0; i < folders; i++) {
        put32(p, data); put16(p + 4, (uint16_t)blocks[i]); put16(p + 6, 0);
        p += 8;
        data += blocks[i] * 8 + folderSize[i];
    }
    uint32_t *offset = calloc(folders ? folders : 1, sizeof(uint32_t));
    for (entry *e = f->first; e; e = e->next) {
        put32(p, e->size); put32(p + 4, offset[e->folder]); put16(p + 8, e->folder);
        put16(p + 10, e->date); put16(p + 12, e->time); put16(p + 14, e->attribs);
        strcpy((char *)p + 16, e->name);
        p += 16 + strlen(e->name) + 1;
        offset[e->folder] += e->size;
    }
    for (uint16_t i = 0; i < folders; i++) {
        /* the folder's files back to back, cut into blocks */
        unsigned char *all = malloc(folderSize[i] ? folderSize[i] : 1);
        uint32_t at = 0;
        for (entry *e = f->first; e; e = e->next)
            if (e->folder == i) { memcpy(all + at, e->data, e->size); at += e->size; }
        for (uint32_t b = 0; b < blocks[i]; b++) {
            uint32_t n = folderSize[i] - b * CF_BLOCK;
            if (n > CF_BLOCK) n = CF_BLOCK;
            put32(p, 0); put16(p + 4, (uint16_t)n); put16(p + 6, (uint16_t)n);
            memcpy(p + 8, all + b * CF_BLOCK, n);
            p += 8 + n;
        }
        free(all);
    }

    char path[520];
    strcpy(path, f->ccab.szCabPath);
    strcat(path, f->ccab.szCab);
    int err = 0, ok = 1;
    INT_PTR hf = f->open(path, 0x0301 | 0x8000, 0x0180, &err, f->pv); /* _O_CREAT|_O_TRUNC|_O_WRONLY|_O_BINARY */
    if (hf == -1 || f->write(hf, cab, total, &err, f->pv) != total) { fail(f, 6); ok = 0; }
    if (hf != -1) f->close(hf, &err, f->pv);
    if (ok && status) status(statusCabinet, total, total, f->pv);
    free(cab); free(blocks); free(folderSize); free(offset);
    return ok;
}

int FCIDestroy(void *h)
{
    fci *f = h;
    entry *e = f->first;
    while (e) { entry *n = e->next; free(e->name); free(e->data); free(e); e = n; }
    free(f);
    return 1;
}
