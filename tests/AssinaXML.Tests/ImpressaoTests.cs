/*
 * Drives the AtualizarDB window end to end. Each test seeds the ODBC database and the registry,
 * opens the window through Program.CriarJanela with startup fields, and then checks what reached
 * the printer output files, the CUPS-PDF queues or the mail folder. Abrir shows the window modally
 * while a timer answers its dialogs and collects the message box texts. Novo and Imprimir wrap
 * such a call to capture the bytes appended to a device file, or the PDF that a queue produced.
 * Program's static fields and the current directory are shared by all tests, so the constructor
 * and Dispose reset them around every test.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// AtualizarDB's printing, started as Program starts them: the NFC-e receipt
    /// as text and on the Windows printer (CUPS-PDF queue, drawer, e-mail), the printer test per
    /// brand and the printing of a tagged file or a production ticket. The printers are the
    /// device stand-ins (their output files in the run folder), the CUPS-PDF queues PDF (default),
    /// COZINHA and BAR (/var/spool/cups-pdf/&lt;queue&gt;/) and aiosmtpd's Maildir
    /// /var/mail/assinaxml, all made by setup.sh. Notes 7000..7099.
    /// </summary>
    public class ImpressaoTests : IDisposable
    {
        /// <summary>
        /// Token is appended to the QR payload before hashing, so the expected digest in the QR
        /// tests is computed from this exact value.
        /// </summary>
        const string Token = "TOKEN123456";
        /// <summary>
        /// The digest value written into the synced XML; the contingency QR carries it as hex.
        /// </summary>
        const string DigVal = "q1w2e3r4t5y6u7i8o9p0AbCdEfG=";
        /// <summary>
        /// The status file that the code writes when it refuses to print. It is read back to learn
        /// the reason.
        /// </summary>
        const string Status = "c:\\dordavio smartoffice\\assinaxml.txt";
        /// <summary>
        /// Used as the PRINTER value, it sends output to the Windows printer path, which here lands
        /// in the default CUPS-PDF queue.
        /// </summary>
        const string Local = "Impressora Local Padrão";
        /// <summary>
        /// Each queue has its own subfolder here, so a new file in Pdfs + queue means that queue
        /// printed.
        /// </summary>
        const string Pdfs = "/var/spool/cups-pdf/";
        /// <summary>
        /// The Maildir "new" folder, where each delivered message appears as a separate file.
        /// </summary>
        const string Caixa = "/var/mail/assinaxml/new";

        /// <summary>
        /// Windows-style paths such as "c:\\dordavio smartoffice\\..." are not rooted on this
        /// platform, so they resolve against the current directory. Every test therefore starts in
        /// the run folder.
        /// </summary>
        public ImpressaoTests()
        {
            Directory.SetCurrentDirectory(Ambiente.Pasta);
        }

        /// <summary>
        /// Abrir passes fields like VESPA or DIRECTPRINTER that end up in Program's statics, and
        /// those outlive a test. Resetting them keeps one test's mode from leaking into the next.
        /// </summary>
        public void Dispose()
        {
            Program.VESPA = 0;
            Program.GLOBALNAME = "";
            Program.globaltoken = "";
            Program.globaltokenid = "";
            Program.QRCODEURL = "";
            Program.EMAILMANDARPARA = "";
            Program.TESTARIMPRESSORA = 0;
            Program.MODOMIMPRESSAOPRODUCAO = 0;
            Program.DIRECTPRINTER = 0;
            // The Diebold printer test moves the process into the DLL folder.
            Directory.SetCurrentDirectory(Ambiente.Pasta);
        }

        // ---------- NFC-e receipt as text ----------

        [Fact]
        public void ReciboNfceEmTexto()
        {
            // Creates note 7000 with contingency off. The returned key is the 44-digit access key
            // that the receipt and the QR payload must show.
            string chave = Nota(7000, "");
            Reg("PRINTER=Bematech", "GAVETA=1", "SENHAATUAL=42");
            // Abrir returns the texts of every message box shown, so an empty list means the
            // receipt printed without any prompt or error.
            Assert.Empty(Abrir("VESPA=255", "GLOBALNAME=7000", "globaltoken=" + Token, "globaltokenid=000101"));

            string[] empresa = Empresa();
            // The globaltokenid "000101" appears as "101": the leading zeros are dropped before
            // the id goes into the payload.
            string payload = chave + "|2|2|101";
            string[] l = Linhas("c:\\dordavio smartoffice\\impressao\\000007000.txt");
            // The first line pairs a marker with the note number, followed by the issuer's name
            // and a CNPJ/IE line read back from the same empresa row the code uses.
            Assert.Equal(new[] { "50;7000", empresa[0], "CNPJ: " + empresa[1] + " IE:" + empresa[2] }, l.Take(3));
            Assert.Equal(new[]
            {
                "Codigo|Descricao     |Qtde|Un| Vl Unit| Vl Total",
                "111   |ARROZ TIPO 1  |   1|UN|   20,00|    20,00",
                "222222|FEIJAO CARIOC |2,00|KG|    2,00|     4,00",
                "33    |CAFE          |   1|UN|    1,50|     1,50",
                new string('-', 48),
                "QTD. TOTAL DE ITENS                            3",
                "VALOR TOTAL R$                             25,50",
                "FORMA DE PAGAMENTO                    Valor Pago",
                "DINHEIRO                                   20,00",
                "CARTAO                                      5,50",
            }, Depois(l, "Codigo|", 10));
            // Grupos turns the 44-digit key into 11 groups of 4 separated by spaces, 54 characters
            // in all. The receipt breaks it after 30 characters, and each half is indented on its
            // own line.
            Assert.Equal(new[] { "             <b>CHAVE DE ACESSO</b>", "         " + Grupos(chave).Substring(0, 30), "            " + Grupos(chave).Substring(30) }, Depois(l, "             <b>CHAVE DE ACESSO</b>", 3));
            Assert.Contains("      CPF/CNPJ: 12345678909 Maria da Silva", l);
            // The QR line is "p=" + payload + "|" + uppercase hex SHA-1 of payload + Token, 40 hex
            // characters.
            Assert.Contains("<qrcode>p=" + payload + "|" + Sha1(payload + Token) + "</qrcode>", l);
            Assert.Contains("    Protocolo de Autorizacao:135250000012345", l);
            Assert.Contains("                   SENHA:42", l);
            // Assert.Single shows that a normal note prints only the consumer copy.
            Assert.Single(l, "              <b>Via Consumidor</b>");
            Assert.DoesNotContain(l, x => x.Contains("CONTINGENCIA") || x.Contains("Via Estabelecimento"));
            // The drawer line appears only because GAVETA=1, and it sits just before the final
            // element of the split text.
            Assert.Equal(new[] { "<g>", "<gav>" }, l.Skip(l.Length - 3).Take(2));
            // The code clears VESPA itself once the receipt is done.
            Assert.Equal(0, Program.VESPA);
        }

        /// <summary>
        /// The QR payload: a contingency note adds the day, the total in dot notation and the
        /// digest value in hex before the id (leading zeros removed), and gets the second,
        /// establishment copy; with no token nothing is printed and the status file says why.
        /// </summary>
        [Fact]
        public void QrDeContingenciaESemToken()
        {
            // Passing "1" makes Nota set the contingency column and put 9 instead of 1 in the
            // key's emission-type digit.
            string chave = Nota(7001, "1");
            Reg("PRINTER=Bematech", "GAVETA=0", "SENHAATUAL=");
            string arquivo = "c:\\dordavio smartoffice\\impressao\\000007001.txt";
            // The file is removed first, so the lines read afterwards come only from this run.
            File.Delete(arquivo);
            Abrir("VESPA=255", "GLOBALNAME=7001", "globaltoken=" + Token, "globaltokenid=000010");
            // Each character of DigVal becomes its code in lowercase hex without padding; for
            // example 'q' (113) becomes "71". The two-digit pairs are joined.
            string hex = string.Concat(DigVal.Select(c => ((int)c).ToString("x")));
            // The day comes from the clock, so this expectation holds as long as the test does not
            // cross midnight. "25.50" is the total with a dot in place of the comma, and "000010"
            // becomes "10".
            string payload = chave + "|2|2|" + DateTime.Now.ToString("dd") + "|25.50|" + hex + "|10";
            string[] l = Linhas(arquivo);
            // Both the consumer and the establishment copy carry the same QR line, hence a count
            // of exactly two.
            Assert.Equal(2, l.Count(x => x == "<qrcode>p=" + payload + "|" + Sha1(payload + Token) + "</qrcode>"));
            Assert.Equal(new[] { "              <b>Via Consumidor</b>", "           <b>Via Estabelecimento</b>" }, l.Where(x => x.Contains("<b>Via ")));
            Assert.Equal(2, l.Count(x => x == "             EMITIDA EM CONTINGENCIA"));
            // GAVETA=0 here, so no drawer line is printed.
            Assert.DoesNotContain("<gav>", l);

            File.Delete(arquivo);
            // Passing an empty globaltoken reaches the refusal path: no receipt file is written,
            // only the status message.
            Abrir("VESPA=255", "GLOBALNAME=7001", "globaltoken=");
            Assert.False(File.Exists(arquivo));
            Assert.Equal("Sem token de producao!", File.ReadAllText(Status).Trim());
        }

        /// <summary>
        /// Centring and padding of the receipt text: columns cut to their width ("R$ " stripped
        /// after the cut), right-aligned values, a two-column line longer than the width left
        /// as it is, centring by half width minus half length, the discount line, and an
        /// unidentified consumer.
        /// </summary>
        [Fact]
        public void LinhasCentradasEPreenchidas()
        {
            Nota(7002, "");
            // a26='' removes the consumer document, which triggers the unidentified-consumer line.
            // b10 sets a discount, and the single payment label is longer than the 48-character
            // width.
            Sql("UPDATE NF SET a26='', b10='1,25', FormasDePagamento='CARTAO DE CREDITO PARCELADO EM DUAS VEZES SEM JUROS;25,50' WHERE a1='7002'");
            Sql("DELETE FROM clientes WHERE cartao='7002'");
            // Each column of the item row is given a value longer than its width, to show the
            // truncation.
            Sql("INSERT INTO clientes (cartao,endereco,bairro,cep,telefone,fax,cpf) VALUES ('7002','1234567890','DESCRICAO MUITO COMPRIDA','UNID','12345','R$ 1234,56','R$ 12345,67')");
            Reg("PRINTER=Bematech", "GAVETA=0");
            Abrir("VESPA=255", "GLOBALNAME=7002", "globaltoken=" + Token, "globaltokenid=1");
            string[] l = Linhas("c:\\dordavio smartoffice\\impressao\\000007002.txt");
            // Trace of the value columns: fax "R$ 1234,56" is cut to 8 characters, giving "R$
            // 1234,". Then "R$ " is stripped, leaving "1234,", which is right-aligned to "
            // 1234,". cpf is cut to 9 in the same way, giving "   12345,".
            Assert.Equal("123456|DESCRICAO MUI |1234|UN|   1234,|   12345,", Depois(l, "Codigo|", 2)[1]);
            // The label is padded to 44 and the value "1,25" fills the last 4 columns, so the line
            // is exactly 48 characters.
            Assert.Contains("VALOR DESCONTO R$".PadRight(44) + "1,25", l);
            // The label is 51 characters and the value 5, so 56 exceeds 48. The two parts are
            // joined with no padding instead of being cut.
            Assert.Contains("CARTAO DE CREDITO PARCELADO EM DUAS VEZES SEM JUROS25,50", l);
            Assert.Contains("       EMITIDA EM AMBIENTE DE HOMOLOGACAO", l); // 24 - 34/2
            Assert.Contains("                SEM VALOR FISCAL", l);           // 24 - 16/2
            Assert.Contains(new string(' ', 11) + "CONSUMIDOR NAO IDENTIFICADO", l); // 24 - 27/2
            // The 36-character text is padded with 12 spaces to the full 48 columns.
            Assert.Contains("Incidentes (Lei Federal 12.741/2012)            ", l);
        }

        // ---------- NFC-e receipt on the Windows printer, drawer and e-mail ----------

        [Fact]
        public void ReciboNaImpressoraLocalComGavetaEEmail()
        {
            Nota(7003, "");
            // GAVETAPRINTER names the spool whose output file collects the drawer command.
            // GAVETA=0 keeps the drawer line out of the receipt text.
            Reg("PRINTER=" + Local, "GAVETAPRINTER=GAVETA_7003", "GAVETA=0");
            // The authorised XML in the repository folder is what the code attaches to the e-mail.
            // DATAFOLDER supplies its subfolder.
            string xml = "C:\\Repositorio NFE\\Aceitas\\" + Program.DATAFOLDER + "7003_autorizado.xml";
            File.WriteAllText(xml, "<nfeProc>7003 autorizado</nfeProc>");
            // Messages already in the mailbox are recorded so that only a new message is matched.
            string[] antes = Directory.GetFiles(Caixa);
            // The receipt print is nested in Novo so that the drawer bytes written during the same
            // call are captured.
            string gaveta = Novo("spool_GAVETA_7003.bin", () =>
            {
                string pdf = Imprimir("PDF", () => Abrir("VESPA=255", "GLOBALNAME=7003", "globaltoken=" + Token, "globaltokenid=1", "EMAILMANDARPARA=cliente7003@exemplo.test"));
                // One 8.5 x 600 inch page with the QR image; libgdiplus drops the text drawn in
                // layout boxes further down the page, so only the top lines are text.
                Assert.Contains("Page size:       612 x 43200 pts", Executar("pdfinfo", pdf));
                Assert.StartsWith(Empresa()[0], Executar("pdftotext", "-layout " + pdf + " -").Trim());
                // pdfimages -list prints one row per image, starting with its page number. Exactly
                // one row means a single image on page 1.
                Assert.Single(Executar("pdfimages", "-list " + pdf).Split('\n'), x => x.Trim().StartsWith("1 "));
            });
            // The drawer spool receives exactly these five bytes. Decoding them as Latin-1 maps
            // each byte to one character, so this round-trip compares them exactly.
            Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA }, Encoding.GetEncoding(28591).GetBytes(gaveta));
            Assert.Contains("<qrcode>p=", File.ReadAllText("c:\\dordavio smartoffice\\impressao\\000007003.txt"));

            // Esperar polls until a new mail file addressed to the recipient appears, because
            // delivery happens after the window has closed.
            string mensagem = File.ReadAllText(Esperar(() => Directory.GetFiles(Caixa).Except(antes).FirstOrDefault(f => File.ReadAllText(f).Contains("cliente7003@exemplo.test"))));
            Assert.Contains("Subject: =?utf-8?Q?Nota=20Fiscal=20NFC-E=20n=C2=BA=207003?=", mensagem);
            Assert.Contains("000007003.pdf\"", mensagem);
            Assert.Contains("7003_autorizado.xml\"", mensagem);
            // The attachment is base64 with line breaks, so the CRLFs are removed before searching
            // for the encoded XML.
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("<nfeProc>7003 autorizado</nfeProc>")), mensagem.Replace("\r\n", ""));
            // A copy of the receipt PDF is also stored under the repository folder with the
            // nine-digit note name.
            Assert.StartsWith("%PDF", File.ReadAllText("C:\\Repositorio NFE\\000007003.pdf"));
        }

        // ---------- printer test per brand ----------

        [Fact]
        public void TesteDeImpressoraPorMarca()
        {
            // The test text that every printer branch prints; each branch differs only in the
            // framing around it.
            const string Texto = "ESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n";
            Reg("PRINTER=Bematech", "PORTAIMPRESSORA=Bematech_USB");
            // Novo returns only what this call appended to the device's output file, so earlier
            // runs do not disturb the comparison.
            Assert.Equal(Texto + "[ESC m]\n", Novo("bematech_impressao.txt", () => Assert.Equal(new[] { "IMPRESSORA TESTE ENVIADO." }, Abrir("TESTARIMPRESSORA=255"))));
            Reg("PRINTER=Daruma");
            List<string> caixas = null;
            // This branch shows an extra success box before the common "sent" message, which
            // caixas captures.
            Assert.Equal(Texto + "\r\n\r\n\r\n<gui></gui>\n", Novo("dual_impressao.txt", () => caixas = Abrir("TESTARIMPRESSORA=255")));
            Assert.Equal(new[] { "Impressão realizada com sucesso.", "IMPRESSORA TESTE ENVIADO." }, caixas);
            Reg("PRINTER=Elgin");
            string elgin = Novo("spool_Elgin.bin", () => Abrir("TESTARIMPRESSORA=255"));
            // Only the start and end are checked; the bytes in between are not asserted.
            Assert.StartsWith("\x1B\x61\x01\r\n" + Texto + "\r\n\r\n\r\n\x1D(k", elgin);
            Assert.EndsWith("http://www.dordavio.example\x1D(k\x03\x00" + "1Q0\x1B\x64\x03\x1D\x56\x41\x00", elgin);
            Reg("PRINTER=Epson", "PORTAIMPRESSORA=USB");
            Assert.Equal("[FMT letra=0 it=0 sub=0 exp=0 neg=0]" + Texto + "[CORTE total]\n", Novo("epson_impressao.txt", () => Abrir("TESTARIMPRESSORA=255")));
            Reg("PRINTER=Diebold", "PORTAIMPRESSORA=COM1");
            // Path.Combine with this unrooted Windows-style name puts the output file inside a
            // folder of that name in the run folder.
            Assert.Equal("\r\n" + Texto + "\r\n\r\n\r\n", Novo("C:\\Dordavio Smartoffice\\DLL\\/diebold_impressao.txt", () => Abrir("TESTARIMPRESSORA=255")));
            // This branch leaves the process in its DLL folder, which is why the next line and
            // Dispose restore the current directory.
            Assert.Equal(Path.Combine(Ambiente.Pasta, "C:\\Dordavio Smartoffice\\DLL\\"), Directory.GetCurrentDirectory());

            // A port that does not open.
            Directory.SetCurrentDirectory(Ambiente.Pasta);
            Reg("PRINTER=Bematech", "PORTAIMPRESSORA=Bematech_NAOEXISTE");
            // Each failing port shows its error box, and then the common "sent" message still
            // follows.
            Assert.Equal(new[] { "Não foi possível conectar com a impressora!!!", "IMPRESSORA TESTE ENVIADO." }, Abrir("TESTARIMPRESSORA=255"));
            Reg("PRINTER=Epson", "PORTAIMPRESSORA=LPT9");
            Assert.Equal(new[] { "Não foi possível conectar com a impressora!!!", "IMPRESSORA TESTE ENVIADO." }, Abrir("TESTARIMPRESSORA=255"));
            Reg("PRINTER=Diebold", "PORTAIMPRESSORA=COM0");
            // Here the error text carries the return code from the failed open.
            Assert.Equal(new[] { "NAO CONSEGUI COMUNICAR COM DIEBOLD RETORNO:1", "IMPRESSORA TESTE ENVIADO." }, Abrir("TESTARIMPRESSORA=255"));
        }

        /// <summary>
        /// The test print on the Windows printer lands in the default CUPS-PDF queue. Its text is
        /// read back with pdftotext.
        /// </summary>
        [Fact]
        public void TesteDeImpressoraLocalPadrao()
        {
            Reg("PRINTER=" + Local);
            List<string> caixas = null;
            string pdf = Imprimir("PDF", () => caixas = Abrir("TESTARIMPRESSORA=255"));
            Assert.Equal(new[] { "IMPRESSORA TESTE ENVIADO." }, caixas);
            Assert.Equal("Este e um teste\nde impressao", Executar("pdftotext", pdf + " -").Trim());
        }

        // ---------- printing a file, production ticket ----------

        /// <summary>The tags of a receipt file turned into each printer's commands.</summary>
        [Fact]
        public void ImprimirArquivoPorMarca()
        {
            string arquivo = "c:\\dordavio smartoffice\\impressao\\7004_tags.txt";
            // Every tag the file printer handles appears once, so each branch's translation of
            // bold, large, both, QR, cut and drawer can be compared in one output.
            File.WriteAllText(arquivo, "50;7004\r\n<b>NEGRITO</b>\r\n<e>GRANDE</e>\r\n<eb>AMBOS</eb>\r\nTEXTO\r\n<qrcode>p=QR7004</qrcode>\r\n<g>\r\n<gav>\r\n");
            // GLOBALNAME with a path, together with TESTARIMPRESSORA=333, selects printing of this
            // file instead of a note.
            string nome = "GLOBALNAME=" + arquivo;

            Reg("PRINTER=Bematech", "PORTAIMPRESSORA=Bematech_USB");
            Assert.Equal("[FMT letra=2 it=0 sub=0 exp=0 neg=1]NEGRITO\r\n[FMT letra=2 it=0 sub=0 exp=1 neg=0]GRANDE\r\n[FMT letra=2 it=0 sub=0 exp=1 neg=1]AMBOS\r\n[FMT letra=2 it=0 sub=0 exp=0 neg=0]TEXTO\r\n"
                + "[1B 61 01][GS k QR 03 08 08 01 len=8 data=p=QR7004]\n[ESC m]\n[1B 76 8C]",
                Novo("bematech_impressao.txt", () => Abrir("TESTARIMPRESSORA=333", nome)));

            Reg("PRINTER=Daruma");
            Assert.Equal("<cespl>50</cespl><b>NEGRITO</b></b>\r\n<e>GRANDE</e></e>\r\n<b><e>AMBOS</eb></b></e>\r\nTEXTO\r\n<ce><qrcode><correcao>H</correcao><lmodulo>3</lmodulo>p=QR7004</qrcode></ce>\r\n<sl>01</sl><gui></gui>\r\n<g></g>\r\n\r\n\r\n\r\n\n",
                Novo("dual_impressao.txt", () => Abrir("TESTARIMPRESSORA=333", nome)));

            Reg("PRINTER=Elgin");
            string normal = "\x1B\x21\x00\x1B\x2D\x00\x1B\x45\x00";
            Assert.Equal("\x1B\x45\x01NEGRITO\r\n" + normal + "\x1B\x21\x10GRANDE\r\n" + normal + "\x1B\x21\x10\x1B\x45\x01" + "AMBOS\r\n" + normal + "TEXTO\r\n" + normal
                + "\x1B\x61\x01" + "\x1D(k\x04\x00" + "1A2\x00\x1D(k\x03\x00" + "1C\x06\x1D(k\x03\x00" + "1E1\x1D(k\x0B\x00" + "1P0p=QR7004\x1D(k\x03\x00" + "1Q0\x1D\x56\x41\x00\x1B\x70\x00\x19\xFA\r\n" + normal + "\r\n\r\n" + normal + "\r\n\r\n" + normal,
                Novo("spool_Elgin.bin", () => Abrir("TESTARIMPRESSORA=333", nome)));

            Reg("PRINTER=Epson", "PORTAIMPRESSORA=USB");
            Assert.Equal("[FMT letra=3 it=0 sub=0 exp=0 neg=1]NEGRITO\r\n[FMT letra=3 it=0 sub=0 exp=1 neg=0]GRANDE\r\n[FMT letra=3 it=0 sub=0 exp=1 neg=1]AMBOS\r\n[FMT letra=3 it=0 sub=0 exp=0 neg=0]TEXTO\r\n"
                + "[CODBARRAS altura=650 largura=650 pos=2 fonte=1 margem=0]\n[QRCODE p=QR7004]\n[CORTE total]\n[1B 70 00 32 C8]"
                + "[FMT letra=3 it=0 sub=0 exp=0 neg=0]\r\n[FMT letra=3 it=0 sub=0 exp=0 neg=0]\r\n\r\n[FMT letra=3 it=0 sub=0 exp=0 neg=0]\r\n\r\n",
                Novo("epson_impressao.txt", () => Abrir("TESTARIMPRESSORA=333", nome)));

            // A file held open by another writer, and a port that does not open.
            using (new FileStream(arquivo, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // While this handle keeps the file open for writing, the code reports it as locked
                // and prints nothing.
                Assert.Equal(new[] { "Erro arquivo TRAVADO" }, Abrir("TESTARIMPRESSORA=333", nome));
            }
            Reg("PRINTER=Bematech", "PORTAIMPRESSORA=Bematech_NAOEXISTE");
            // A port that fails to open ends file printing with a single error box.
            Assert.Equal(new[] { "Erro ao abrir a porta, verifique impressora." }, Abrir("TESTARIMPRESSORA=333", nome));
        }

        /// <summary>
        /// The production ticket on the PRINTERPRODUCAO / PRINTERPRODUCAO2 queue, or on PRINTER
        /// with DIRECTPRINTER=255; "Desativado" prints nothing. A line over 48 characters is
        /// printed in pieces of 48, each piece over 25 on two rows split at 24, all of it.
        /// </summary>
        [Fact]
        public void TicketDeProducao()
        {
            string arquivo = "producao_7005.txt";
            // The line is 102 characters. It is printed in pieces of 48, 48 and 6. Each
            // 48-character piece is over 25, so it splits into two rows of 24. The 6-character
            // remainder stays on one row, which gives the five expected rows.
            string longa = "2 X PIZZA CALABRESA GRANDE COM BORDA RECHEADA DE CATUPIRY E OREGANO, SEM CEBOLA, BEM PASSADA E QUENTE!";
            File.WriteAllText(arquivo, longa + "\r\n");
            string[] linhas = { "2 X PIZZA CALABRESA GRAN", "DE COM BORDA RECHEADA DE", " CATUPIRY E OREGANO, SEM", " CEBOLA, BEM PASSADA E Q", "UENTE!" };
            // PRINTERPRODUCAO and PRINTERPRODUCAO2 name the COZINHA and BAR queues, and PRINTER
            // points at the default PDF queue.
            Reg("PRINTERPRODUCAO=COZINHA", "PRINTERPRODUCAO2=BAR", "PRINTER=" + Local);
            string[] campos = { "TESTARIMPRESSORA=333", "GLOBALNAME=" + arquivo };

            // MODOMIMPRESSAOPRODUCAO=255 selects the PRINTERPRODUCAO queue; 2551 on the next call
            // selects PRINTERPRODUCAO2.
            string pdf = Imprimir("COZINHA", () => Abrir(campos.Concat(new[] { "MODOMIMPRESSAOPRODUCAO=255" }).ToArray()));
            Assert.Equal(linhas, Texto(pdf));
            // The ticket uses the same single tall page as the receipt.
            Assert.Contains("Page size:       612 x 43200 pts", Executar("pdfinfo", pdf));
            pdf = Imprimir("BAR", () => Abrir(campos.Concat(new[] { "MODOMIMPRESSAOPRODUCAO=2551" }).ToArray()));
            Assert.Equal(linhas, Texto(pdf));
            Reg("PRINTERPRODUCAO=Desativado");
            // With the first production queue disabled, DIRECTPRINTER=255 sends the ticket to
            // PRINTER, which is the default PDF queue.
            pdf = Imprimir("PDF", () => Abrir(campos.Concat(new[] { "MODOMIMPRESSAOPRODUCAO=255", "DIRECTPRINTER=255" }).ToArray()));
            Assert.Equal(linhas, Texto(pdf));

            // The DIRECTPRINTER value passed above is still held in Program's static, so it is
            // cleared before checking the disabled queues.
            Program.DIRECTPRINTER = 0;
            Reg("PRINTERPRODUCAO2=Desativado");
            string[] antes = Directory.GetFiles(Pdfs + "COZINHA").Concat(Directory.GetFiles(Pdfs + "BAR")).ToArray();
            Abrir(campos.Concat(new[] { "MODOMIMPRESSAOPRODUCAO=255" }).ToArray());
            Abrir(campos.Concat(new[] { "MODOMIMPRESSAOPRODUCAO=2551" }).ToArray());
            // A disabled queue produces no file to wait for, so a fixed pause stands in for
            // Imprimir's polling before the folders are compared.
            Thread.Sleep(3000);
            Assert.Equal(antes, Directory.GetFiles(Pdfs + "COZINHA").Concat(Directory.GetFiles(Pdfs + "BAR")).ToArray());
        }

        // ---------- helpers ----------

        /// <summary>
        /// Creates AtualizarDB through the start's code and shows it modally, while a UI timer
        /// answers each message box (returning their texts) and the print dialog (OK).
        /// </summary>
        static List<string> Abrir(params string[] campos)
        {
            // Collects the message box texts in the order the boxes were answered.
            var textos = new List<string>();
            // "AtualizarDB" goes first as the window name and the "NAME=value" fields follow, in
            // the same form the program's start receives them. A null result would mean no window
            // was created.
            Form form = Program.CriarJanela(new[] { "AtualizarDB" }.Concat(campos).ToArray());
            Assert.NotNull(form);
            // The message box text and buttons are private instance fields of the platform's
            // message box form, so they are read by reflection.
            const BindingFlags campo = BindingFlags.NonPublic | BindingFlags.Instance;
            DateTime limite = DateTime.Now.AddSeconds(60);
            // A Windows Forms timer ticks on the UI thread, so it keeps running while ShowDialog
            // blocks and can safely click controls.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // The list is copied first because clicking a button closes a form and changes
                    // Application.OpenForms during the loop.
                    foreach (Form aberto in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
                    {
                        if (aberto.GetType().Name == "MessageBoxForm")
                        {
                            // The box's text is recorded before the first non-null button is
                            // clicked.
                            textos.Add((string)aberto.GetType().GetField("msgbox_text", campo).GetValue(aberto));
                            ((Button[])aberto.GetType().GetField("buttons", campo).GetValue(aberto)).First(x => x != null).PerformClick();
                            // Only one dialog is answered per tick; any others are handled on the
                            // following ticks, 100 ms apart.
                            return;
                        }
                        // Any other visible window with an OK button, such as the print dialog, is
                        // confirmed.
                        Button ok = Todos(aberto).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
                        if (ok != null)
                        {
                            ok.PerformClick();
                            return;
                        }
                    }
                    // After 60 seconds the window is closed, so that a stuck dialog ends the test
                    // instead of hanging it.
                    if (DateTime.Now > limite && !form.IsDisposed)
                    {
                        form.Close();
                    }
                };
                timer.Start();
                form.ShowDialog();
            }
            return textos;
        }

        static IEnumerable<Control> Todos(Control pai)
        {
            // Recursively lists every descendant control, depth first, because the OK button may
            // be nested inside panels.
            return pai.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Todos(c)));
        }

        /// <summary>Sets registry values Software\Microsoft "NAME=value" as the code reads them.</summary>
        static void Reg(params string[] valores)
        {
            // CreateSubKey opens the key or creates it when it is missing.
            RegistryKey chave = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
            foreach (string v in valores)
            {
                // The split is at the first '=', so a value may itself contain '='. "SENHAATUAL="
                // stores an empty string.
                chave.SetValue(v.Substring(0, v.IndexOf('=')), v.Substring(v.IndexOf('=') + 1));
            }
        }

        /// <summary>
        /// Runs one statement on the JALLENIA DSN.
        /// </summary>
        static void Sql(string sql, params object[] valores)
        {
            using (var con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                var cmd = new OdbcCommand(sql, con);
                foreach (object v in valores)
                {
                    // ODBC binds '?' placeholders by position, so the generated names p0, p1 only
                    // need to be distinct, and values must follow placeholder order.
                    cmd.Parameters.AddWithValue("p" + cmd.Parameters.Count, v);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A processed NFC-e (key, protocol, dates, totals, payments, synced XML with the digest
        /// value) with its three items in clientes by cartao = number; an issuer row if none.
        /// Returns the access key.
        /// </summary>
        static string Nota(int numero, string contingencia)
        {
            // The 43-digit body is 25 fixed digits plus the nine-digit number, the emission type
            // (9 in contingency, otherwise 1) and an eight-digit code of number × 7.
            string corpo = "3525051234567800019565001" + numero.ToString("000000000") + (contingencia == "1" ? "9" : "1") + (numero * 7).ToString("00000000");
            // The digits are weighted from the right with weights 2 to 9, repeating.
            int soma = corpo.Reverse().Select((c, i) => (c - '0') * (2 + i % 8)).Sum();
            // The check digit is 11 − (sum mod 11), or 0 when the remainder is 0 or 1. This gives
            // a 44-digit key.
            string chave = corpo + (soma % 11 < 2 ? 0 : 11 - soma % 11);
            string n = numero.ToString();
            // The note's earlier rows are deleted, so each test can be rerun with the same number.
            Sql("DELETE FROM NF WHERE a1=?", n);
            Sql("DELETE FROM clientes WHERE cartao=?", n);
            // The synced XML carries the key and DigVal inside protNFe, which the contingency QR
            // reads.
            Sql("INSERT INTO NF (a1,a3,TipoNFE,j8,a11,a26,b2,b10,b12,dhEmi,FormasDePagamento,TributosTotais,QtdeTotalDeItens,contingencia,nfe2,nfe6,nfe7protocolo,xmlsync) VALUES (?,'Saida',3,'Autorizada','Maria da Silva','12345678909','0,00','0,00','25,50','2025-05-10T14:30:00-03:00','DINHEIRO;20,00;CARTAO;5,50','3,21','3',?,'2025-05-10T14:30:05-03:00',?,'135250000012345',?)",
                n, contingencia, chave, "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe/><protNFe versao=\"4.00\"><infProt><chNFe>" + chave + "</chNFe><digVal>" + DigVal + "</digVal></infProt></protNFe></nfeProc>");
            // Three item rows keyed by cartao. endereco, bairro, cep, telefone, fax and cpf fill
            // the Codigo, Descricao, Un, Qtde, Vl Unit and Vl Total columns in that order.
            Sql("INSERT INTO clientes (cartao,endereco,bairro,cep,telefone,fax,cpf) VALUES (?,'111','ARROZ TIPO 1 5KG','UN','1','20,00','20,00'),(?,'222222222','FEIJAO CARIOCA 1KG','KG','2,000','2,00','4,00'),(?,'33','CAFE','UN','1','1,50','1,50')", n, n, n);
            // The issuer and NF2 rows are inserted only when their tables are empty, so an
            // existing row is kept and reused.
            Sql("INSERT INTO empresa (nome,g2,cgc,inscricao,Endereco,c1,Bairro,Cidade,estado,Cep,telefone,logotipo) SELECT 'PADARIA EXEMPLO LTDA','Padaria Exemplo','12345678000195','111222333444','Rua das Flores','100','Centro','Sao Paulo','SP','01001000','1133334444','' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM empresa)");
            Sql("INSERT INTO NF2 (z6,z7,z8,EmailRemetente,senhaEmail,SmtpEmail) SELECT '2525','0','0','loja@exemplo.test','','127.0.0.1' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM NF2)");
            return chave;
        }

        /// <summary>The issuer the receipt prints (the last empresa row): name, CNPJ, IE.</summary>
        static string[] Empresa()
        {
            using (var con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                // The row with the highest id is the one the receipt header is compared against.
                var r = new OdbcCommand("SELECT nome,cgc,inscricao FROM empresa ORDER BY id DESC LIMIT 1", con).ExecuteReader();
                r.Read();
                return new[] { r.GetString(0), r.GetString(1), r.GetString(2) };
            }
        }

        static string Sha1(string texto)
        {
            // Uppercase two-digit hex of the SHA-1 over the ASCII bytes, matching the QR line.
            return string.Concat(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(texto)).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Expects a key of at least 44 characters, since it reads 11 blocks of 4.
        /// </summary>
        static string Grupos(string chave)
        {
            return string.Join(" ", Enumerable.Range(0, 11).Select(i => chave.Substring(i * 4, 4)));
        }

        static string[] Linhas(string arquivo)
        {
            // Splitting on CRLF keeps empty lines and leaves a final empty element after the
            // closing CRLF.
            return File.ReadAllText(arquivo).Split(new[] { "\r\n" }, StringSplitOptions.None);
        }

        static string[] Depois(string[] linhas, string inicio, int quantas)
        {
            // Returns up to quantas lines, starting at the first line that begins with inicio. The
            // result is empty if no line matches.
            return linhas.SkipWhile(x => !x.StartsWith(inicio)).Take(quantas).ToArray();
        }

        /// <summary>Runs the action and returns what it appended to the file (Latin-1 for bytes).</summary>
        static string Novo(string arquivo, Action acao)
        {
            // Relative and Windows-style names resolve into the run folder, where the device files
            // are written.
            string caminho = Path.Combine(Ambiente.Pasta, arquivo);
            // The earlier length is taken as the offset, so only bytes appended by acao are
            // returned. A missing file counts as length 0.
            long antes = File.Exists(caminho) ? new FileInfo(caminho).Length : 0;
            acao();
            byte[] tudo = File.Exists(caminho) ? File.ReadAllBytes(caminho) : new byte[0];
            // Code page 28591 maps each byte to the character with the same value, so control
            // bytes survive for exact comparison.
            return Encoding.GetEncoding(28591).GetString(tudo, (int)antes, tudo.Length - (int)antes);
        }

        /// <summary>
        /// Runs the action and returns the PDF it printed on the CUPS-PDF queue: Print() returns
        /// before the PDF is written, so it waits until no job is left and the file is there.
        /// </summary>
        static string Imprimir(string fila, Action acao)
        {
            // Files already in the queue folder are excluded, so the result is the PDF from this
            // action.
            string[] antes = Directory.GetFiles(Pdfs + fila);
            acao();
            // The wait lasts until lpstat -o lists no pending jobs and a new file exists. If
            // several new files appear, the most recently written one is returned.
            return Esperar(() => Executar("lpstat", "-o").Trim() == "" ? Directory.GetFiles(Pdfs + fila).Except(antes).OrderBy(File.GetLastWriteTime).LastOrDefault() : null);
        }

        /// <summary>The text lines of a PDF as laid out on the page.</summary>
        static string[] Texto(string pdf)
        {
            // Trailing spaces are trimmed, and lines that are empty or hold only a form feed are
            // dropped, leaving one entry per printed row.
            return Executar("pdftotext", "-layout " + pdf + " -").Split('\n').Select(x => x.TrimEnd()).Where(x => x.Trim('\f') != "").ToArray();
        }

        static string Esperar(Func<string> achar)
        {
            // Up to 60 attempts 500 ms apart, roughly 30 seconds, before a TimeoutException is
            // thrown.
            for (int i = 0; i < 60; i++)
            {
                string achado = achar();
                if (achado != null)
                {
                    // After a match it pauses briefly before returning, giving the writer time to
                    // finish the file.
                    Thread.Sleep(300);
                    return achado;
                }
                Thread.Sleep(500);
            }
            throw new TimeoutException();
        }

        static string Executar(string programa, string argumentos)
        {
            var info = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child process.
                string saida = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return saida;
            }
        }
    }
}
