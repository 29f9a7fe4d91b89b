/* Stand-in for InterfaceEpsonNF.dll (Epson non-fiscal printer library): IniciaPorta accepts the
 * port names port_ok accepts (../comum/impressora.h), anything else fails with 0. While the port
 * is open, what the printer would receive is appended to epson_impressao.txt in the current
 * working directory: FormataTX text after a "[FMT letra=.. it=.. sub=.. exp=.. neg=..]" tag,
 * AcionaGuilhotina as "[CORTE total]" (mode 1) or "[CORTE parcial]" (mode 0),
 * ConfiguraCodigoBarras as "[CODBARRAS altura=.. largura=.. pos=.. fonte=.. margem=..]",
 * ImprimeCodigoQRCODE as "[QRCODE data]", each of these three on a line of its own, and
 * ComandoTX's tam raw bytes (NULs included) as the header's tokens ("[ESC m]" for a cut,
 * "[1B 70 00 32 C8]", ...). Every function returns 1 on success and 0 when the port is closed, an
 * argument is invalid or the output file can't be written. */
#include "../comum/impressora.h"

#define OUT_FILE "epson_impressao.txt"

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

int AcionaGuilhotina(int modo)
{
    FILE *f = modo == 0 || modo == 1 ? out() : NULL;
    if (!f)
        return 0;
    fprintf(f, "[CORTE %s]\n", modo ? "total" : "parcial");
    return fclose(f) == 0;
}

int ConfiguraCodigoBarras(int altura, int largura, int posicao, int fonte, int margem)
{
    FILE *f = out();
    if (!f)
        return 0;
    fprintf(f, "[CODBARRAS altura=%d largura=%d pos=%d fonte=%d margem=%d]\n", altura, largura,
            posicao, fonte, margem);
    return fclose(f) == 0;
}

int ImprimeCodigoQRCODE(int restauracao, int modulo, int tipo, int versao, int modo, const char *codigo)
{
    FILE *f = codigo && *codigo ? out() : NULL;
    (void)restauracao, (void)modulo, (void)tipo, (void)versao, (void)modo;
    if (!f)
        return 0;
    fprintf(f, "[QRCODE %s]\n", codigo);
    return fclose(f) == 0;
}
