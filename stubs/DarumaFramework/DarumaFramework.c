/* Stand-in for DarumaFramework.dll (Daruma SAT device and DUAL printer library): keeps the SAT
 * configuration and the current sale in static memory, computes totals from the values passed in,
 * writes each issued CF-e as CFe_<n>.xml (cancellations as CFeCanc_<n>.xml), appends the receipt
 * texts to sat_impressao.txt and DUAL printing to dual_impressao.txt, all in the current working
 * directory.
 *
 * Return codes agree with Declaracoes.TrataRetorno: 1 ok, -1 method error (file I/O, table full),
 * -2 bad parameter, -3 unknown key, -4 out of sequence, -5 item/payment not found, -6 payment does
 * not cover total, -7 no CF-e to act on, -8 signature/CNPJ mismatch.
 * Money is kept in cents and quantities in thousandths (integers), so no locale is involved.
 * Build: gcc -shared -fPIC -O2 -Wall -o libDarumaFramework.so DarumaFramework.c */
#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define RET_OK 1
#define RET_ERRO -1
#define RET_PARAM -2
#define RET_CHAVE -3
#define RET_SEQUENCIA -4
#define RET_NAO_ENCONTRADO -5
#define RET_PAGAMENTO -6
#define RET_SEM_CFE -7
#define RET_ASSINATURA -8

#define TAM_SAIDA 256     /* generic caller buffers: at most 255 chars + NUL */
#define TAM_VERSAO 10
#define TAM_STATUS 2000
#define TAM_VALOR 1000    /* regRetornarValor's buffer: a setting of up to 999 chars + NUL */
#define TAM_CAMINHO 700
#define MAX_REG 64
#define MAX_ITENS 500
#define MAX_PGTOS 50
#define NUM_SERIE "900000001"

/* ---------- helpers ---------- */

typedef struct { char *s; size_t len, cap; } Texto;

static void tx_add(Texto *t, const char *fmt, ...)
{
    va_list ap;
    int n;
    va_start(ap, fmt);
    n = vsnprintf(NULL, 0, fmt, ap);
    va_end(ap);
    if (n < 0) return;
    if (t->len + (size_t)n + 1 > t->cap) {
        size_t cap = (t->len + (size_t)n + 1) * 2;
        char *p = realloc(t->s, cap);
        if (!p) return;
        t->s = p;
        t->cap = cap;
    }
    va_start(ap, fmt);
    vsnprintf(t->s + t->len, t->cap - t->len, fmt, ap);
    va_end(ap);
    t->len += (size_t)n;
}

static const char *tx_c(const Texto *t) { return t->s ? t->s : ""; }

/* Appends s with the XML special characters escaped. */
static void tx_xml(Texto *t, const char *s)
{
    for (; s && *s; s++) {
        switch (*s) {
        case '&': tx_add(t, "&amp;"); break;
        case '<': tx_add(t, "&lt;"); break;
        case '>': tx_add(t, "&gt;"); break;
        case '"': tx_add(t, "&quot;"); break;
        default: tx_add(t, "%c", *s);
        }
    }
}

static const char *nz(const char *s) { return s ? s : ""; }

/* Copies src into dst (capacity cap, NUL included), never splitting a UTF-8 sequence. */
static void copiar(char *dst, size_t cap, const char *src)
{
    size_t n = strlen(nz(src));
    if (!dst || cap == 0) return;
    if (n >= cap) {
        n = cap - 1;
        while (n > 0 && ((unsigned char)src[n] & 0xC0) == 0x80) n--;
    }
    memcpy(dst, nz(src), n);
    dst[n] = '\0';
}

static int vazio(const char *s)
{
    for (; s && *s; s++) if (!isspace((unsigned char)*s)) return 0;
    return 1;
}

/* Parses an unsigned decimal ("1,000", "10.5", "1.234,56") into an integer scaled by 10^escala,
 * rounding half up. A ',' is the decimal separator when present ('.' before it is grouping);
 * otherwise a single '.' is. Returns 0 on success, -1 if the text is not a number. */
static int ler_decimal(const char *s, int escala, long long *saida)
{
    long long inteiro = 0, fracao = 0;
    int casas = 0, digitos = 0, arredonda = 0;
    const char *sep, *p;
    if (!s) return -1;
    while (isspace((unsigned char)*s)) s++;
    sep = strrchr(s, ',');
    if (!sep) {
        sep = strchr(s, '.');
        if (sep && strchr(sep + 1, '.')) return -1;
    }
    for (p = s; *p; p++) {
        if (p == sep) continue;
        if (isdigit((unsigned char)*p)) {
            if (sep && p > sep) {
                if (casas < escala) { fracao = fracao * 10 + (*p - '0'); casas++; }
                else if (casas == escala) { arredonda = *p >= '5'; casas++; }
            } else {
                if (inteiro > 100000000000LL) return -1;
                inteiro = inteiro * 10 + (*p - '0');
            }
            digitos++;
        } else if (*p == '.' && sep && *sep == ',' && p < sep) {
            continue;
        } else if (isspace((unsigned char)*p)) {
            if (!vazio(p)) return -1;
            break;
        } else {
            return -1;
        }
    }
    if (!digitos) return -1;
    if (casas > escala) casas = escala;
    for (; casas < escala; casas++) fracao *= 10;
    for (casas = 0; casas < escala; casas++) inteiro *= 10;
    *saida = inteiro + fracao + arredonda;
    return 0;
}

/* Strict non-negative integer ("3", " 12 "); -1 if not one. */
static int ler_inteiro(const char *s)
{
    long v = 0;
    int digitos = 0;
    if (!s) return -1;
    while (isspace((unsigned char)*s)) s++;
    for (; isdigit((unsigned char)*s); s++, digitos++) {
        if (v > 100000000L) return -1;
        v = v * 10 + (*s - '0');
    }
    if (!digitos || !vazio(s)) return -1;
    return (int)v;
}

/* Formats a scaled integer with the given separator; rotates 8 static buffers so several can be
 * used in one printf. */
static const char *fmt(long long v, int escala, char sep)
{
    static char anel[8][48];
    static int i;
    char *b = anel[i++ & 7];
    long long pot = 1;
    int k;
    const char *sinal = v < 0 ? "-" : "";
    for (k = 0; k < escala; k++) pot *= 10;
    if (v < 0) v = -v;
    if (escala > 0)
        snprintf(b, 48, "%s%lld%c%0*lld", sinal, v / pot, sep, escala, v % pot);
    else
        snprintf(b, 48, "%s%lld", sinal, v);
    return b;
}
#define RS(v) fmt((v), 2, ',')   /* receipt money */
#define XS(v) fmt((v), 2, '.')   /* XML money */

static int gravar(const char *arquivo, const char *modo, const char *conteudo)
{
    FILE *f = fopen(arquivo, modo);
    if (!f) return -1;
    fputs(conteudo, f);
    return fclose(f) == 0 ? 0 : -1;
}

/* ---------- configuration ---------- */

typedef struct { char *chave, *valor; } Registro;
static Registro regs[MAX_REG];
static int nregs;

static const char *reg_ler(const char *chave)
{
    int i;
    for (i = 0; i < nregs; i++)
        if (strcasecmp(regs[i].chave, chave) == 0) return regs[i].valor;
    return NULL;
}

static int reg_gravar(const char *chave, const char *valor)
{
    int i;
    char *v = strdup(nz(valor));
    if (!v) return RET_ERRO;
    for (i = 0; i < nregs; i++) {
        if (strcasecmp(regs[i].chave, chave) == 0) {
            free(regs[i].valor);
            regs[i].valor = v;
            return RET_OK;
        }
    }
    if (nregs >= MAX_REG || !(regs[nregs].chave = strdup(chave))) { free(v); return RET_ERRO; }
    regs[nregs++].valor = v;
    return RET_OK;
}

/* Finds the text between <tag> and </tag>; 0 and a copy in out (cap bytes) if found. */
static int elemento(const char *xml, const char *tag, char *out, size_t cap)
{
    char abre[64], fecha[64];
    const char *a, *b;
    snprintf(abre, sizeof abre, "<%s>", tag);
    snprintf(fecha, sizeof fecha, "</%s>", tag);
    a = strstr(xml, abre);
    if (!a) return -1;
    a += strlen(abre);
    b = strstr(a, fecha);
    if (!b || (size_t)(b - a) >= cap) return -1;
    memcpy(out, a, (size_t)(b - a));
    out[b - a] = '\0';
    return 0;
}

/* ---------- sale state ---------- */

typedef struct {
    char aliquota[16], codigo[64], unidade[16], descricao[256];
    long long qtd;      /* thousandths */
    long long preco;    /* cents */
    long long bruto;    /* cents, qtd * preco */
    long long ajuste;   /* cents, negative = discount */
    int cancelado;
} Item;

typedef struct { char forma[64]; long long valor; } Pagamento;

enum { FASE_LIVRE, FASE_VENDA, FASE_TOTALIZADO };
static const char *nome_fase[] = { "LIVRE", "VENDA", "TOTALIZADO" };

static int fase;
static char cpf[64], nome[128], endereco[256];
static Item itens[MAX_ITENS];
static int nitens;
static Pagamento pgtos[MAX_PGTOS];
static int npgtos;
static long long subtotal, ajuste_total, total;

static int ncfe;                  /* CF-e issued so far (also the file counter) */
static char ult_chave[48];        /* "CFe" + 44 digits of the last CF-e */
static char ult_cpf[64], ult_nome[128];
static long long ult_total;
static int ult_cancelado;
static Texto ult_cupom;           /* receipt text of the last CF-e */
static Texto arquivos;            /* names of the CF-e files written */

static long long soma_itens(int *ativos)
{
    long long s = 0;
    int i, n = 0;
    for (i = 0; i < nitens; i++)
        if (!itens[i].cancelado) { s += itens[i].bruto + itens[i].ajuste; n++; }
    if (ativos) *ativos = n;
    return s;
}

static long long soma_pgtos(void)
{
    long long s = 0;
    int i;
    for (i = 0; i < npgtos; i++) s += pgtos[i].valor;
    return s;
}

/* Discount/surcharge "D$", "A$", "D%", "A%" of valor over base. Empty tipo means none unless
 * obrigatorio. Returns 0 and the signed adjustment, or -1 if invalid. */
static int calcular_ajuste(const char *tipo, const char *valor, long long base, int obrigatorio,
                           long long *ajuste)
{
    long long v = 0, quanto;
    char t, u;
    *ajuste = 0;
    if (!vazio(valor) && ler_decimal(valor, 2, &v)) return -1;
    if (vazio(tipo)) return (obrigatorio || v != 0) ? -1 : 0;
    while (isspace((unsigned char)*tipo)) tipo++;
    t = (char)toupper((unsigned char)tipo[0]);
    u = tipo[1];
    if ((t != 'D' && t != 'A') || (u != '$' && u != '%') || !vazio(tipo + 2)) return -1;
    if (u == '%' && t == 'D' && v > 10000) return -1;
    quanto = (u == '$') ? v : (base * v + 5000) / 10000;
    if (t == 'D') {
        if (quanto > base) return -1;
        *ajuste = -quanto;
    } else {
        *ajuste = quanto;
    }
    return 0;
}

/* 44-digit access key: cUF(2) AAMM(4, fixed 0000) CNPJ(14, from EMIT\CNPJ) model 59 serial(9)
 * nCF(6) cNF(6) and a mod-11 check digit. */
static void gerar_chave(char *saida, size_t cap, int numero, int cnf)
{
    char cnpj[15], d[48];
    const char *c = nz(reg_ler("EMIT\\CNPJ"));
    int n = 0, i, soma = 0, peso = 2, resto;
    memset(cnpj, '0', 14);
    cnpj[14] = '\0';
    for (i = (int)strlen(c) - 1; i >= 0 && n < 14; i--)
        if (isdigit((unsigned char)c[i])) cnpj[13 - n++] = c[i];
    snprintf(d, sizeof d, "350000%s59%s%06u%06u", cnpj, NUM_SERIE, (unsigned)numero % 1000000u, (unsigned)cnf % 1000000u);
    for (i = 42; i >= 0; i--) {
        soma += (d[i] - '0') * peso;
        peso = peso == 9 ? 2 : peso + 1;
    }
    resto = soma % 11;
    d[43] = (char)('0' + (resto < 2 ? 0 : 11 - resto));
    d[44] = '\0';
    snprintf(saida, cap, "CFe%.44s", d);
}

static int abrir(const char *pcpf, const char *pnome, const char *pend)
{
    if (fase != FASE_LIVRE) return RET_SEQUENCIA;
    copiar(cpf, sizeof cpf, pcpf);
    copiar(nome, sizeof nome, pnome);
    copiar(endereco, sizeof endereco, pend);
    nitens = npgtos = 0;
    subtotal = ajuste_total = total = 0;
    fase = FASE_VENDA;
    return RET_OK;
}

static int vender(const char *aliq, const char *qtd, const char *preco, const char *tipo,
                  const char *valor, const char *cod, const char *un, const char *desc)
{
    Item *it;
    long long q, p, bruto, aj;
    if (fase != FASE_VENDA) return RET_SEQUENCIA;
    if (ler_decimal(qtd, 3, &q) || q <= 0 || ler_decimal(preco, 2, &p)) return RET_PARAM;
    bruto = (q * p + 500) / 1000;
    if (calcular_ajuste(tipo, valor, bruto, 0, &aj)) return RET_PARAM;
    if (nitens >= MAX_ITENS) return RET_ERRO;
    it = &itens[nitens++];
    copiar(it->aliquota, sizeof it->aliquota, aliq);
    copiar(it->codigo, sizeof it->codigo, cod);
    copiar(it->unidade, sizeof it->unidade, un);
    copiar(it->descricao, sizeof it->descricao, desc);
    it->qtd = q;
    it->preco = p;
    it->bruto = bruto;
    it->ajuste = aj;
    it->cancelado = 0;
    return RET_OK;
}

static int totalizar(const char *tipo, const char *valor)
{
    int ativos;
    long long aj;
    if (fase != FASE_VENDA) return RET_SEQUENCIA;
    subtotal = soma_itens(&ativos);
    if (ativos == 0) return RET_SEQUENCIA;
    if (calcular_ajuste(tipo, valor, subtotal, 1, &aj)) return RET_PARAM;
    ajuste_total = aj;
    total = subtotal + aj;
    fase = FASE_TOTALIZADO;
    return RET_OK;
}

static int pagar(const char *forma, const char *valor)
{
    long long v;
    if (fase != FASE_TOTALIZADO) return RET_SEQUENCIA;
    if (vazio(forma) || ler_decimal(valor, 2, &v) || v <= 0) return RET_PARAM;
    if (npgtos >= MAX_PGTOS) return RET_ERRO;
    copiar(pgtos[npgtos].forma, sizeof pgtos[npgtos].forma, forma);
    pgtos[npgtos++].valor = v;
    return RET_OK;
}

/* Builds the CF-e XML and the receipt, writes both, and frees the device for the next sale. */
static int encerrar(const char *msg)
{
    Texto xml = {0}, cupom = {0};
    char chave[48], arq[64];
    long long pago, ajuste_item;
    int i, ok, numero = ncfe + 1;
    const char *cnpj = nz(reg_ler("EMIT\\CNPJ")), *ie = nz(reg_ler("EMIT\\IE"));

    if (fase != FASE_TOTALIZADO) return RET_SEQUENCIA;
    pago = soma_pgtos();
    if (pago < total) return RET_PAGAMENTO;
    msg = nz(msg);
    gerar_chave(chave, sizeof chave, numero, numero);

    tx_add(&xml, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<CFe><infCFe Id=\"%s\" versao=\"0.07\">", chave);
    tx_add(&xml, "<ide><cUF>35</cUF><mod>59</mod><nserieSAT>%s</nserieSAT><nCFe>%06d</nCFe>"
                 "<numeroCaixa>", NUM_SERIE, numero);
    tx_xml(&xml, nz(reg_ler("IDENTIFICACAO_CFE\\numeroCaixa")));
    tx_add(&xml, "</numeroCaixa></ide><emit><CNPJ>");
    tx_xml(&xml, cnpj);
    tx_add(&xml, "</CNPJ><IE>");
    tx_xml(&xml, ie);
    tx_add(&xml, "</IE></emit><dest>");
    if (!vazio(cpf)) { tx_add(&xml, "<CPF>"); tx_xml(&xml, cpf); tx_add(&xml, "</CPF>"); }
    if (!vazio(nome)) { tx_add(&xml, "<xNome>"); tx_xml(&xml, nome); tx_add(&xml, "</xNome>"); }
    tx_add(&xml, "</dest>");

    tx_add(&cupom, "================================================\n");
    tx_add(&cupom, "CUPOM FISCAL ELETRONICO - SAT\nCNPJ: %s  IE: %s\nExtrato No. %06d\n", cnpj, ie, numero);
    if (!vazio(cpf)) tx_add(&cupom, "CPF/CNPJ do Consumidor: %s\n", cpf);
    if (!vazio(nome)) tx_add(&cupom, "Nome: %s\n", nome);
    if (!vazio(endereco)) tx_add(&cupom, "Endereco: %s\n", endereco);
    tx_add(&cupom, "------------------------------------------------\n"
                   "#   COD  DESC  QTD UN X VL UN R$  VL ITEM R$\n"
                   "------------------------------------------------\n");

    for (i = 0; i < nitens; i++) {
        Item *it = &itens[i];
        if (it->cancelado) continue;
        ajuste_item = it->ajuste;
        tx_add(&xml, "<det nItem=\"%d\"><prod><cProd>", i + 1);
        tx_xml(&xml, it->codigo);
        tx_add(&xml, "</cProd><xProd>");
        tx_xml(&xml, it->descricao);
        tx_add(&xml, "</xProd><uCom>");
        tx_xml(&xml, it->unidade);
        tx_add(&xml, "</uCom><qCom>%s</qCom><vUnCom>%s</vUnCom><vProd>%s</vProd>",
               fmt(it->qtd * 10, 4, '.'), XS(it->preco), XS(it->bruto));
        if (ajuste_item < 0) tx_add(&xml, "<vDesc>%s</vDesc>", XS(-ajuste_item));
        if (ajuste_item > 0) tx_add(&xml, "<vOutro>%s</vOutro>", XS(ajuste_item));
        tx_add(&xml, "<vItem>%s</vItem></prod><imposto><aliquota>", XS(it->bruto + ajuste_item));
        tx_xml(&xml, it->aliquota);
        tx_add(&xml, "</aliquota></imposto></det>");

        tx_add(&cupom, "%03d %s %s\n    %s %s X %s %s  %s\n", i + 1, it->codigo, it->descricao,
               fmt(it->qtd, 3, ','), it->unidade, RS(it->preco), it->aliquota, RS(it->bruto));
        if (ajuste_item < 0) tx_add(&cupom, "    desconto sobre item  -%s\n", RS(-ajuste_item));
        if (ajuste_item > 0) tx_add(&cupom, "    acrescimo sobre item  %s\n", RS(ajuste_item));
    }

    tx_add(&xml, "<total>");
    if (ajuste_total < 0) tx_add(&xml, "<DescAcrEntr><vDescSubtot>%s</vDescSubtot></DescAcrEntr>", XS(-ajuste_total));
    if (ajuste_total > 0) tx_add(&xml, "<DescAcrEntr><vAcresSubtot>%s</vAcresSubtot></DescAcrEntr>", XS(ajuste_total));
    tx_add(&xml, "<vCFe>%s</vCFe></total><pgto>", XS(total));
    tx_add(&cupom, "------------------------------------------------\nSUBTOTAL R$ %s\n", RS(subtotal));
    if (ajuste_total < 0) tx_add(&cupom, "DESCONTO R$ -%s\n", RS(-ajuste_total));
    if (ajuste_total > 0) tx_add(&cupom, "ACRESCIMO R$ %s\n", RS(ajuste_total));
    tx_add(&cupom, "TOTAL R$ %s\n", RS(total));
    for (i = 0; i < npgtos; i++) {
        tx_add(&xml, "<MP><cMP>");
        tx_xml(&xml, pgtos[i].forma);
        tx_add(&xml, "</cMP><vMP>%s</vMP></MP>", XS(pgtos[i].valor));
        tx_add(&cupom, "%s R$ %s\n", pgtos[i].forma, RS(pgtos[i].valor));
    }
    tx_add(&xml, "<vTroco>%s</vTroco></pgto><infAdic><infCpl>", XS(pago - total));
    tx_xml(&xml, msg);
    tx_add(&xml, "</infCpl></infAdic></infCFe></CFe>\n");
    tx_add(&cupom, "TROCO R$ %s\n------------------------------------------------\n%s\n"
                   "------------------------------------------------\nSAT No. %s\nCHAVE: %s\n",
           RS(pago - total), msg, NUM_SERIE, chave);

    snprintf(arq, sizeof arq, "CFe_%d.xml", numero);
    ok = xml.s && cupom.s && gravar(arq, "w", tx_c(&xml)) == 0 &&
         gravar("sat_impressao.txt", "a", tx_c(&cupom)) == 0;
    free(xml.s);
    if (!ok) { free(cupom.s); return RET_ERRO; }

    ncfe = numero;
    copiar(ult_chave, sizeof ult_chave, chave);
    ult_total = total;
    ult_cancelado = 0;
    copiar(ult_cpf, sizeof ult_cpf, cpf);
    copiar(ult_nome, sizeof ult_nome, nome);
    free(ult_cupom.s);
    ult_cupom = cupom;
    tx_add(&arquivos, "%s\n", arq);
    fase = FASE_LIVRE;
    nitens = npgtos = 0;
    return RET_OK;
}

/* Cancels the last CF-e: CFeCanc_<n>.xml plus a cancellation text on the receipt file. */
static int cancelar(const char *pcpf, const char *pnome)
{
    Texto xml = {0}, txt = {0};
    char chave[48], arq[64];
    int ok;
    gerar_chave(chave, sizeof chave, ncfe, 500000 + ncfe);
    tx_add(&xml, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<CFeCanc><infCFe Id=\"%s\" chCanc=\"%s\">"
                 "<ide><nCFe>%06d</nCFe></ide><emit><CNPJ>", chave, ult_chave, ncfe);
    tx_xml(&xml, nz(reg_ler("EMIT\\CNPJ")));
    tx_add(&xml, "</CNPJ></emit><dest>");
    if (!vazio(pcpf)) { tx_add(&xml, "<CPF>"); tx_xml(&xml, pcpf); tx_add(&xml, "</CPF>"); }
    if (!vazio(pnome)) { tx_add(&xml, "<xNome>"); tx_xml(&xml, pnome); tx_add(&xml, "</xNome>"); }
    tx_add(&xml, "</dest><total><vCFe>%s</vCFe></total></infCFe></CFeCanc>\n", XS(ult_total));
    tx_add(&txt, "================================================\n"
                 "CUPOM FISCAL ELETRONICO - SAT - CANCELAMENTO\nExtrato No. %06d\n", ncfe);
    if (!vazio(pcpf)) tx_add(&txt, "CPF/CNPJ do Consumidor: %s\n", pcpf);
    if (!vazio(pnome)) tx_add(&txt, "Nome: %s\n", pnome);
    tx_add(&txt, "TOTAL CANCELADO R$ %s\nCHAVE DO CUPOM CANCELADO: %s\nCHAVE DO CANCELAMENTO: %s\n",
           RS(ult_total), ult_chave, chave);
    snprintf(arq, sizeof arq, "CFeCanc_%d.xml", ncfe);
    ok = xml.s && txt.s && gravar(arq, "w", tx_c(&xml)) == 0 &&
         gravar("sat_impressao.txt", "a", tx_c(&txt)) == 0;
    free(xml.s);
    free(txt.s);
    if (!ok) return RET_ERRO;
    ult_cancelado = 1;
    tx_add(&arquivos, "%s\n", arq);
    return RET_OK;
}

/* Status fields: serial|ATIVO|EMIT\CNPJ|phase|CF-e count|last key. */
static void montar_status(char *buf, size_t cap)
{
    snprintf(buf, cap, "%s|ATIVO|%.64s|%s|%d|%s", NUM_SERIE, nz(reg_ler("EMIT\\CNPJ")),
             nome_fase[fase], ncfe, ult_chave);
}

/* ---------- exported functions ---------- */

int eVerificarVersaoDLL_Daruma(char *pszVersao)
{
    if (!pszVersao) return RET_PARAM;
    copiar(pszVersao, TAM_VERSAO, "01.00.00");
    return RET_OK;
}

int regAlterarValor_SAT_Daruma(const char *pszChave, const char *pszValor)
{
    if (vazio(pszChave) || !pszValor) return RET_PARAM;
    return reg_gravar(pszChave, pszValor);
}

int regRetornarValor_SAT_Daruma(const char *pszChave, char *pszValor)
{
    const char *v;
    if (vazio(pszChave) || !pszValor) return RET_PARAM;
    v = reg_ler(pszChave);
    if (!v) { pszValor[0] = '\0'; return RET_CHAVE; }
    copiar(pszValor, TAM_VALOR, v);
    return RET_OK;
}

int tCFeAssociarAssinatura_SAT_Daruma(const char *pszDados)
{
    static char emit[1024], ident[1024], sign[4096];
    const char *c, *s;
    if (!pszDados || elemento(pszDados, "cnpjEmit", emit, sizeof emit) ||
        elemento(pszDados, "cnpjIdent", ident, sizeof ident) ||
        elemento(pszDados, "signAC", sign, sizeof sign))
        return RET_PARAM;
    c = reg_ler("EMIT\\CNPJ");
    s = reg_ler("IDENTIFICACAO_CFE\\signAC");
    if (!c || !s || strcmp(c, emit) != 0 || strcmp(s, sign) != 0) return RET_ASSINATURA;
    return reg_gravar("ASSOCIADO", ident);
}

int aCFAbrir_SAT_Daruma(const char *pszCPF, const char *pszNome, const char *pszEndereco)
{
    return abrir(pszCPF, pszNome, pszEndereco);
}

int aCFeAbrir_SAT_Daruma(const char *pszCPF, const char *pszNome, const char *pszEndereco)
{
    return abrir(pszCPF, pszNome, pszEndereco);
}

int aCFVender_SAT_Daruma(const char *pszAliquota, const char *pszQuantidade, const char *pszPrecoUnitario,
                         const char *pszTipoDescAcresc, const char *pszValorDescAcresc, const char *pszCodigoItem,
                         const char *pszUnidadeMedida, const char *pszDescricaoItem)
{
    return vender(pszAliquota, pszQuantidade, pszPrecoUnitario, pszTipoDescAcresc, pszValorDescAcresc,
                  pszCodigoItem, pszUnidadeMedida, pszDescricaoItem);
}

int aCFeVender_SAT_Daruma(const char *pszAliquota, const char *pszQuantidade, const char *pszPrecoUnitario,
                          const char *pszTipoDescAcresc, const char *pszValorDescAcresc, const char *pszCodigoItem,
                          const char *pszUnidadeMedida, const char *pszDescricaoItem)
{
    return vender(pszAliquota, pszQuantidade, pszPrecoUnitario, pszTipoDescAcresc, pszValorDescAcresc,
                  pszCodigoItem, pszUnidadeMedida, pszDescricaoItem);
}

/* Items can be cancelled only while the sale is open (before Totalizar fixes the total). */
int aCFeCancelarItem_SAT_Daruma(const char *pszNumeroItem)
{
    int n;
    if (fase != FASE_VENDA) return RET_SEQUENCIA;
    n = ler_inteiro(pszNumeroItem);
    if (n < 0) return RET_PARAM;
    if (n < 1 || n > nitens || itens[n - 1].cancelado) return RET_NAO_ENCONTRADO;
    itens[n - 1].cancelado = 1;
    return RET_OK;
}

int aCFTotalizar_SAT_Daruma(const char *pszTipoDescAcresc, const char *pszValorDescAcresc)
{
    return totalizar(pszTipoDescAcresc, pszValorDescAcresc);
}

int aCFeTotalizar_SAT_Daruma(const char *pszTipoDescAcresc, const char *pszValorDescAcresc)
{
    return totalizar(pszTipoDescAcresc, pszValorDescAcresc);
}

int aCFEfetuarPagamento_SAT_Daruma(const char *pszFormaPgto, const char *pszValor)
{
    return pagar(pszFormaPgto, pszValor);
}

int aCFeEfetuarPagamento_SAT_Daruma(const char *pszFormaPgto, const char *pszValor)
{
    return pagar(pszFormaPgto, pszValor);
}

/* Removes the last payment with this forma (case-insensitive) and value; an empty value matches
 * any value of that forma. */
int aCFeCancelarFormaPagamento_SAT_Daruma(const char *pszFormaPgto, const char *pszValor)
{
    long long v = 0;
    int i, porValor = !vazio(pszValor);
    if (fase != FASE_TOTALIZADO) return RET_SEQUENCIA;
    if (vazio(pszFormaPgto) || (porValor && ler_decimal(pszValor, 2, &v))) return RET_PARAM;
    while (isspace((unsigned char)*pszFormaPgto)) pszFormaPgto++;
    for (i = npgtos - 1; i >= 0; i--) {
        if (strcasecmp(pgtos[i].forma, pszFormaPgto) == 0 && (!porValor || pgtos[i].valor == v)) {
            memmove(&pgtos[i], &pgtos[i + 1], (size_t)(npgtos - i - 1) * sizeof pgtos[0]);
            npgtos--;
            return RET_OK;
        }
    }
    return RET_NAO_ENCONTRADO;
}

int tCFEncerrar_SAT_Daruma(const char *pszMensagem)
{
    return encerrar(pszMensagem);
}

int tCFeEncerrar_SAT_Daruma(const char *pszMensagem)
{
    return encerrar(pszMensagem);
}

int tCFeCancelar_SAT_Daruma(void)
{
    if (ncfe == 0 || ult_cancelado) return RET_SEM_CFE;
    return cancelar(ult_cpf, ult_nome);
}

int tCFeCancelarParametrizado_SAT_Daruma(const char *pszChaveAcesso, const char *pszCPF, const char *pszNome)
{
    const char *c = nz(pszChaveAcesso);
    if (ncfe == 0 || ult_cancelado) return RET_SEM_CFE;
    while (isspace((unsigned char)*c)) c++;
    if (strncasecmp(c, "CFe", 3) == 0) c += 3;
    if (strlen(c) < 44 || strncmp(c, ult_chave + 3, 44) != 0 || !vazio(c + 44)) return RET_NAO_ENCONTRADO;
    return cancelar(pszCPF, pszNome);
}

int iReimprimirUltimoCFe_SAT_Daruma(void)
{
    Texto t = {0};
    int r;
    if (ncfe == 0) return RET_SEM_CFE;
    tx_add(&t, "*** REIMPRESSAO ***\n%s", tx_c(&ult_cupom));
    r = t.s && gravar("sat_impressao.txt", "a", t.s) == 0 ? RET_OK : RET_ERRO;
    free(t.s);
    return r;
}

int rVerificarComunicacao_SAT_Daruma(void)
{
    return RET_OK;
}

int rConsultarStatus_SAT_Daruma(char *pszStatus)
{
    if (!pszStatus) return RET_PARAM;
    montar_status(pszStatus, TAM_STATUS);
    return RET_OK;
}

int rConsultaStatusEspecifico_SAT_Daruma(const char *pszIndice, char *pszRetorno)
{
    char status[TAM_STATUS], *campo, *fim;
    int i, idx = ler_inteiro(pszIndice);
    if (!pszRetorno) return RET_PARAM;
    pszRetorno[0] = '\0';
    if (idx < 1 || idx > 6) return RET_PARAM;
    montar_status(status, sizeof status);
    campo = status;
    for (i = 1; i < idx; i++) campo = strchr(campo, '|') + 1;
    if ((fim = strchr(campo, '|')) != NULL) *fim = '\0';
    copiar(pszRetorno, TAM_SAIDA, campo);
    return RET_OK;
}

int rInfoEstendida_SAT_Daruma(const char *pszIndice, char *pszRetorno)
{
    char tmp[64];
    if (!pszRetorno) return RET_PARAM;
    pszRetorno[0] = '\0';
    switch (ler_inteiro(pszIndice)) {
    case 1: copiar(pszRetorno, TAM_SAIDA, ult_chave); return RET_OK;
    case 2: snprintf(tmp, sizeof tmp, "%d", ncfe); copiar(pszRetorno, TAM_SAIDA, tmp); return RET_OK;
    case 3: copiar(pszRetorno, TAM_SAIDA, RS(ult_total)); return RET_OK;
    default: return RET_PARAM;
    }
}

int rConsultarArqCopSeguranca_SAT_Daruma(char *pszDiretorio)
{
    char dir[4096], caminho[TAM_CAMINHO + 64];
    Texto t = {0};
    int ok;
    if (!pszDiretorio) return RET_PARAM;
    pszDiretorio[0] = '\0';
    if (!getcwd(dir, sizeof dir)) return RET_ERRO;
    if (snprintf(caminho, sizeof caminho, "%s/sat_copia_seguranca.txt", dir) >= TAM_CAMINHO) return RET_ERRO;
    tx_add(&t, "COPIA DE SEGURANCA SAT %s\nCF-e emitidos: %d\n%s", NUM_SERIE, ncfe, tx_c(&arquivos));
    ok = t.s && gravar(caminho, "w", t.s) == 0;
    free(t.s);
    if (!ok) return RET_ERRO;
    copiar(pszDiretorio, TAM_CAMINHO, caminho);
    return RET_OK;
}

/* Prints stTexto (iTam 0 = whole text, else its first iTam characters, counted in UTF-8). */
int iImprimirTexto_DUAL_DarumaFramework(const char *stTexto, int iTam)
{
    size_t n = 0;
    int chars = 0;
    Texto t = {0};
    int ok;
    if (!stTexto || iTam < 0) return RET_PARAM;
    if (iTam == 0) {
        n = strlen(stTexto);
    } else {
        while (stTexto[n] && chars < iTam) {
            n++;
            while (((unsigned char)stTexto[n] & 0xC0) == 0x80) n++;
            chars++;
        }
    }
    tx_add(&t, "%.*s\n", (int)n, stTexto);
    ok = t.s && gravar("dual_impressao.txt", "a", t.s) == 0;
    free(t.s);
    return ok ? RET_OK : RET_ERRO;
}

int eBuscarPortaVelocidade_DUAL_DarumaFramework(void)
{
    return gravar("dual_impressao.txt", "a", "PORTA: USB VELOCIDADE: 115200\n") == 0 ? RET_OK : RET_ERRO;
}
