/* Stand-in for MP2032.DLL (Bematech non-fiscal printer library): IniciaPorta accepts the port
 * names port_ok accepts (../comum/impressora.h), anything else fails with 0. While the port is
 * open, what the printer would receive is appended to bematech_impressao.txt in the current working
 * directory: BematechTX text as is, FormataTX text after a "[FMT letra=.. it=.. sub=.. exp=..
 * neg=..]" tag, and ComandoTX's tam raw bytes (NULs included) as the header's tokens ("[ESC m]"
 * for a cut, "[1B 61 01]", "[GS k QR .. len=N data=...]", ...). Every function returns 1 on
 * success and 0 when the port is closed or the output file can't be written. */
#include "../comum/impressora.h"

#define OUT_FILE "bematech_impressao.txt"

static int port_open;

static FILE *out(void)
{
    return port_open ? fopen(OUT_FILE, "ab") : NULL;
}

int IniciaPorta(const char *porta)
{
    port_open = port_ok(porta);
    return port_open;
}

int FechaPorta(void)
{
    port_open = 0;
    return 1;
}

int BematechTX(const char *texto)
{
    FILE *f = texto ? out() : NULL;
    if (!f)
        return 0;
    fputs(texto, f);
    return fclose(f) == 0;
}

int ComandoTX(const char *cmd, int tam)
{
    return cmd && tam >= 0 && port_open && append_bytes(OUT_FILE, cmd, tam) == 1;
}

int FormataTX(const char *texto, int letra, int italico, int sublinhado, int expandido, int enfatizado)
{
    FILE *f = texto ? out() : NULL;
    if (!f)
        return 0;
    fprintf(f, "[FMT letra=%d it=%d sub=%d exp=%d neg=%d]%s", letra, italico, sublinhado, expandido,
            enfatizado, texto);
    return fclose(f) == 0;
}
