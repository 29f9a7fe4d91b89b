/* The code the printer stand-ins share (stubs/MP2032, stubs/InterfaceEpsonNF, stubs/MEGENCOM32,
 * each including this header; only static functions, each stand-in keeps its own exported ones):
 * port_ok, the port name check (USB, COM1..COM9, LPT1..LPT3 and Ethernet names: ETHERNET..., ETH...,
 * TCP... or an IPv4 address); decode, the UTF-8 decoding of the strings Mono marshals, where a count
 * is in characters, each character up to U+00FF standing for one byte; put_tokens, the writer of
 * printer commands as readable tokens: text as is, "[ESC m]" (cut), "[GS k QR .. len=N data=...]"
 * (QR code), "[GS k 49 data=...]" (barcode), other commands and control bytes in hex such as
 * "[1B 61 01]", cut and barcode tokens ending the line; append_bytes, which appends n raw command
 * bytes that way to an output file (ComandoTX, whose strings the program passes one byte a
 * character, NULs included); and append_tokens, which does the same for a UTF-8 string Mono
 * marshalled, noting as "[LOST n]" the characters after a NUL that Mono never passed on. */
#ifndef IMPRESSORA_H
#define IMPRESSORA_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static int port_ok(const char *p)
{
    int a, b, c, d, k = 0;
    if (!p || !*p)
        return 0;
    if (!strcasecmp(p, "USB"))
        return 1;
    if (!strncasecmp(p, "COM", 3) && p[3] >= '1' && p[3] <= '9' && !p[4])
        return 1;
    if (!strncasecmp(p, "LPT", 3) && p[3] >= '1' && p[3] <= '3' && !p[4])
        return 1;
    if (!strncasecmp(p, "ETH", 3) || !strncasecmp(p, "TCP", 3))
        return 1;
    return sscanf(p, "%d.%d.%d.%d%n", &a, &b, &c, &d, &k) == 4 && (!p[k] || p[k] == ':') &&
           a >= 0 && a < 256 && b >= 0 && b < 256 && c >= 0 && c < 256 && d >= 0 && d < 256;
}

/* Decodes up to n characters of UTF-8 into code points and returns how many were stored. Mono ends
 * the marshalled string at the first NUL character, so a NUL byte ends the buffer: it is kept as
 * code point 0 and *lost gets the count of characters after it that never arrived. */
static size_t decode(const char *s, int n, unsigned *cp, int *lost)
{
    const unsigned char *u = (const unsigned char *)s;
    size_t k = 0;
    int i = 0;
    *lost = 0;
    while (i < n) {
        unsigned c = *u;
        if (!c) {
            cp[k++] = 0;
            *lost = n - i - 1;
            break;
        }
        if (c >= 0xC2 && c <= 0xDF && (u[1] & 0xC0) == 0x80) {
            c = ((c & 0x1F) << 6) | (u[1] & 0x3F), u += 2;
        } else if (c >= 0xE0 && c <= 0xEF && (u[1] & 0xC0) == 0x80 && (u[2] & 0xC0) == 0x80) {
            c = ((c & 0x0F) << 12) | ((u[1] & 0x3F) << 6) | (u[2] & 0x3F), u += 3;
        } else if (c >= 0xF0 && c <= 0xF4 && (u[1] & 0xC0) == 0x80 && (u[2] & 0xC0) == 0x80 &&
                   (u[3] & 0xC0) == 0x80) {
            c = ((c & 0x07) << 18) | ((u[1] & 0x3F) << 12) | ((u[2] & 0x3F) << 6) | (u[3] & 0x3F);
            u += 4, i++;
        } else {
            u++;
        }
        cp[k++] = c;
        i++;
    }
    return k;
}

static void put_cp(FILE *f, unsigned c)
{
    if (c < 0x80)
        fputc((int)c, f);
    else if (c < 0x800)
        fputc(0xC0 | (c >> 6), f), fputc(0x80 | (c & 0x3F), f);
    else if (c < 0x10000)
        fputc(0xE0 | (c >> 12), f), fputc(0x80 | ((c >> 6) & 0x3F), f), fputc(0x80 | (c & 0x3F), f);
    else
        fputc(0xF0 | (c >> 18), f), fputc(0x80 | ((c >> 12) & 0x3F), f),
            fputc(0x80 | ((c >> 6) & 0x3F), f), fputc(0x80 | (c & 0x3F), f);
}

static void put_hex(FILE *f, const char *name, const unsigned *c, size_t n)
{
    size_t j;
    fprintf(f, "[%s", name);
    for (j = 0; j < n; j++)
        fprintf(f, name[0] ? " %02X" : (j ? " %02X" : "%02X"), c[j]);
    fputc(']', f);
}

static void put_data(FILE *f, const unsigned *c, size_t n)
{
    size_t j;
    fputs("data=", f);
    for (j = 0; j < n; j++)
        put_cp(f, c[j]);
    fputs("]\n", f);
}

/* Writes n code points of printer commands as readable tokens. */
static void put_tokens(FILE *f, const unsigned *c, size_t n)
{
    size_t i = 0, k, len;
    while (i < n) {
        unsigned b = c[i], x = i + 1 < n ? c[i + 1] : 0x100;
        if (b == 0x1B && (x == 'm' || x == 'i' || x == 'w')) {
            fprintf(f, "[ESC %c]\n", (char)x), i += 2;
        } else if (b == 0x1D && x == 'k' && i + 2 < n && c[i + 2] == 'Q' && i + 8 < n) {
            len = c[i + 7] + 256 * c[i + 8];
            k = i + 9 + len > n ? n - i - 9 : len;
            fprintf(f, "[GS k QR %02X %02X %02X %02X len=%u ", c[i + 3], c[i + 4], c[i + 5],
                    c[i + 6], (unsigned)len);
            put_data(f, c + i + 9, k), i += 9 + k;
        } else if (b == 0x1D && x == 'k' && i + 2 < n) {
            size_t st = i + 3;
            if (c[i + 2] <= 6)
                for (k = st; k < n && c[k]; k++);
            else
                st = i + 4, k = st + (i + 3 < n ? c[i + 3] : 0);
            if (k > n)
                k = n;
            if (st > k)
                st = k;
            fprintf(f, "[GS k %02X ", c[i + 2]);
            put_data(f, c + st, k - st), i = k < n && c[i + 2] <= 6 ? k + 1 : k;
        } else if (b == 0x1D && x == 'V' && i + 2 < n) {
            k = c[i + 2] >= 65 && i + 3 < n ? 2 : 1;
            put_hex(f, "GS V", c + i + 2, k), fputc('\n', f), i += 2 + k;
        } else if (b == 0x1B || b == 0x1D) {
            const char *one = b == 0x1B ? "a d E - ! J G M t 3 v U { R r e W S" : "! B h w H f a b I r";
            k = 1;
            if (x < 0x80 && x > ' ' && strchr(one, (int)x))
                k = 3;
            else if (b == 0x1B && x == 'p')
                k = 5;
            else if (x < 0x100)
                k = 2;
            if (i + k > n)
                k = n - i;
            put_hex(f, "", c + i, k), i += k;
        } else if (b < 0x20 && b != '\r' && b != '\n' && b != '\t') {
            put_hex(f, "", c + i, 1), i++;
        } else {
            put_cp(f, b), i++;
        }
    }
}

/* Appends the n bytes at s to the file named file as tokens (put_tokens), each byte one code point
 * and a NUL byte data like any other. Returns 1 when written, 0 when the file can't be written and
 * -1 when memory runs out (nothing written then). Each stand-in uses one of append_bytes and
 * append_tokens, hence their unused attribute. */
__attribute__((unused)) static int append_bytes(const char *file, const char *s, int n)
{
    const unsigned char *u = (const unsigned char *)s;
    unsigned *cp;
    FILE *f;
    int i;
    if (!(cp = malloc(sizeof *cp * (n + 1))))
        return -1;
    for (i = 0; i < n; i++)
        cp[i] = u[i];
    if ((f = fopen(file, "ab")) != NULL)
        put_tokens(f, cp, (size_t)n);
    free(cp);
    return f && fclose(f) == 0;
}

/* Appends n characters of the UTF-8 string s to the file named file as tokens (put_tokens), then
 * "[LOST n]" when Mono's NUL cut the string; *lost gets that count. Returns 1 when written, 0 when
 * the file can't be written and -1 when memory runs out (nothing written then). */
__attribute__((unused)) static int append_tokens(const char *file, const char *s, int n, int *lost)
{
    unsigned *cp;
    FILE *f;
    size_t k;
    if (!(cp = malloc(sizeof *cp * (n + 1))))
        return -1;
    k = decode(s, n, cp, lost);
    if ((f = fopen(file, "ab")) != NULL)
        put_tokens(f, cp, k);
    if (f && *lost)
        fprintf(f, "[LOST %d]\n", *lost);
    free(cp);
    return f && fclose(f) == 0;
}

#endif
