/* Stand-in for MEGENCOM32.dll (Diebold printer communication library): MEGENCOM32_AbrirDispositivo
 * accepts the port names port_ok accepts (../comum/impressora.h) and returns 0; an empty or unknown
 * port returns 1 and a write to a port that is not open returns 2.
 * MEGENCOM32_EscrevernoDispositivo appends the lNumBytes characters to diebold_impressao.txt in the
 * current working directory as the header's tokens (text as is, "[ESC m]" for a cut, "[1B 61 01]",
 * ...), stores the count in *lBytesEscritos and returns 0 (3 for a bad buffer or no memory, 4 when
 * the file can't be written); the characters Mono never passed on (after a NUL) are noted as
 * "[LOST n]" and left out of *lBytesEscritos. The baud rate, parity and framing arguments are
 * ignored. */
#include "../comum/impressora.h"

#define OUT_FILE "diebold_impressao.txt"

static char open_port[64];

int MEGENCOM32_AbrirDispositivo(const char *sPort, int lBaudrate, int bParidade, int lNumBits,
                                int lNumStopbits, int lCtrlFluxo)
{
    (void)lBaudrate, (void)bParidade, (void)lNumBits, (void)lNumStopbits, (void)lCtrlFluxo;
    if (!port_ok(sPort) || strlen(sPort) >= sizeof open_port)
        return 1;
    strcpy(open_port, sPort);
    return 0;
}

int MEGENCOM32_FecharDispositivo(const char *sPort)
{
    if (!*open_port || !sPort || strcasecmp(sPort, open_port))
        return 2;
    open_port[0] = 0;
    return 0;
}

int MEGENCOM32_EscrevernoDispositivo(const char *sPort, const char *sBuffer, int lNumBytes,
                                     int *lBytesEscritos)
{
    int lost, r;
    if (lBytesEscritos)
        *lBytesEscritos = 0;
    if (!*open_port || !sPort || strcasecmp(sPort, open_port))
        return 2;
    if (!sBuffer || lNumBytes < 0 || (r = append_tokens(OUT_FILE, sBuffer, lNumBytes, &lost)) < 0)
        return 3;
    if (!r)
        return 4;
    if (lBytesEscritos)
        *lBytesEscritos = lNumBytes - lost;
    return 0;
}
