/* Stand-in for winspool.drv (Windows print spooler API, raw printing): OpenPrinterA opens any
 * non-empty printer name and hands back a handle holding it; the bytes given to WritePrinter
 * between StartDocPrinterA (level 1 or 2) and EndDocPrinter are appended unchanged to
 * spool_<name>.bin in the current working directory, each character of the name outside
 * [A-Za-z0-9_-] replaced by '_'. Functions return TRUE (1) on success and FALSE (0) for an empty
 * name, a NULL handle or a WritePrinter outside a document. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;

typedef struct {
    char *pDocName, *pOutputFile, *pDatatype;
} DOC_INFO_1A;

typedef struct {
    char file[512];
    int in_doc;
} Printer;

BOOL OpenPrinterA(const char *name, void **phPrinter, void *pDefault)
{
    Printer *p;
    size_t i;
    (void)pDefault;
    if (!phPrinter)
        return 0;
    *phPrinter = NULL;
    if (!name || !*name || strlen(name) > 480 || !(p = calloc(1, sizeof *p)))
        return 0;
    snprintf(p->file, sizeof p->file, "spool_%s", name);
    for (i = 6; p->file[i]; i++) {
        char c = p->file[i];
        if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_' || c == '-'))
            p->file[i] = '_';
    }
    strcat(p->file, ".bin");
    *phPrinter = p;
    return 1;
}

BOOL ClosePrinter(void *h)
{
    if (!h)
        return 0;
    free(h);
    return 1;
}

/* Returns a job id, non-zero on success. */
int StartDocPrinterA(void *h, int level, const DOC_INFO_1A *di)
{
    if (!h || !di || (level != 1 && level != 2))
        return 0;
    ((Printer *)h)->in_doc = 1;
    return 1;
}

BOOL EndDocPrinter(void *h)
{
    if (!h)
        return 0;
    ((Printer *)h)->in_doc = 0;
    return 1;
}

BOOL StartPagePrinter(void *h)
{
    return h && ((Printer *)h)->in_doc;
}

BOOL EndPagePrinter(void *h)
{
    return h != NULL;
}

BOOL WritePrinter(void *h, const void *buf, int count, int *written)
{
    Printer *p = h;
    FILE *f;
    size_t n = 0;
    if (written)
        *written = 0;
    if (!p || !p->in_doc || count < 0 || (count && !buf) || !(f = fopen(p->file, "ab")))
        return 0;
    if (count)
        n = fwrite(buf, 1, (size_t)count, f);
    if (fclose(f) != 0 || n != (size_t)count)
        return 0;
    if (written)
        *written = count;
    return 1;
}
