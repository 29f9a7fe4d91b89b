/*
 * Covers the NFC-e paths that go through the relay pages: Form1, run in a child process, sends and
 * prints; AtualizarDB polls a receipt; GoCancelar cancels. Each ends with checks on the NF row
 * over ODBC and on the status file. A test builds a new signed note with Nota, writes its NF and
 * clientes rows with NovaNota, and opens the window through Program.CriarJanela or through the
 * program's own start. The constructor sets up the shared certificate and the registry values and
 * deletes the status file before every test. Dispose writes fixed values into Program's statics
 * afterwards.
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// The vendor relay pages (.../sendnfe41.aspx): Form1 sends an NFC-e through them and prints
    /// the receipt, AtualizarDB polls a receipt through them (NFCEWEB=1) and GoCancelar cancels
    /// through them (NFCEWEB=1). Notes 6100..6199 only.
    /// </summary>
    public class RelayTests : IDisposable
    {
        const string Status = "c:\\dordavio smartoffice\\assinaxml.txt";
        /// <summary>The status file as Form1's relay send names it (the same file on Windows).</summary>
        const string StatusForm1 = "c:\\DordaVio Smartoffice\\assinaxml.txt";
        /// <summary>
        /// New files under this queue name carry the sync SQL written when a send fails.
        /// </summary>
        const string Fila = "C:\\dordavio smartoffice\\asyncinfo\\";
        const string Relay = "https://nfe-gateway.example/api/sendnfe41.aspx";
        /// <summary>
        /// Static, so the certificate is built by the first test constructed and reused by the
        /// rest.
        /// </summary>
        static X509Certificate2 certificado;
        static string pfx;

        public RelayTests()
        {
            string pasta = Ambiente.Pasta;
            if (certificado == null)
            {
                pfx = Ambiente.CriarPfx("relay", 30);
                certificado = new X509Certificate2(pfx, "1234", X509KeyStorageFlags.Exportable);
            }
            // Both registry keys point at the relay PFX with password 1234.
            foreach (string chave in new[] { "Software\\DordaVio\\DordaVio DoctorFood", "Software\\DordaVio\\DordaVio JalleNia" })
            {
                RegistryKey r = Registry.CurrentUser.CreateSubKey(chave);
                r.SetValue("CER1", "any");
                r.SetValue("CER2", "1");
                r.SetValue("CERPATH", pfx);
                r.SetValue("CERPASS", "1234");
            }
            // The receipt goes to the thermal text file, not to the Windows printer.
            RegistryKey ajustes = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
            ajustes.SetValue("PRINTER", "");
            ajustes.SetValue("GAVETA", "0");
            // Both spellings are deleted so any status read later comes from this test.
            File.Delete(Status);
            File.Delete(StatusForm1);
        }

        public void Dispose()
        {
            // Fixed values rather than a snapshot: the statics the relay paths use are set back to
            // them, whatever the test left.
            Program.GLOBALNAME = "";
            Program.GLOBALNUMBERNF = "";
            Program.UFGLOBAL = "35";
            Program.AMBIENTENFE = 2;
            Program.MODONFE = 3;
            Program.TIPOTRATAMENTO = 1;
            Program.ENVIARMODE = 0;
            Program.HIDEMODE = 0;
            Program.NFCEWEB = "";
            Program.ENVIOUSUCESSO = 0;
            Program.TEMCONEXAO = 0;
            Program.QRCODEMODE = 0;
            Program.QRCODEMODEPRINT = 0;
            Program.VESPA = 0;
            Program.QRCODEURL = "";
            Program.globaltoken = "";
            Program.globaltokenid = "";
        }

        // ---------- data ----------

        /// <summary>
        /// A signed NFC-e (model 65, SP, test environment) for the note number, with a new key
        /// each run (the relay keeps the notes it authorised). trocas: (old, new) text pairs
        /// replaced after signing. Returns the XML; chave gets the 44 digits.
        /// </summary>
        static string Nota(int numero, out string chave, params string[] trocas)
        {
            string cnf;
            do
            {
                // The cNF is eight digits, from 10000000 to 99999998.
                cnf = new Random().Next(10000000, 99999999).ToString();
                // 44 digits: 35, yyMM (4), the CNPJ (14), 65, 001, the number padded to nine (6100
                // gives 000006100), 1, the cNF (8) and a final 0.
                chave = "35" + DateTime.Now.ToString("yyMM") + "11222333000181" + "65" + "001" + numero.ToString("000000000") + "1" + cnf + "0";
            } while (chave.Contains("999"));
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe versao=\"4.00\" Id=\"NFe" + chave + "\">"
                + "<ide><cUF>35</cUF><cNF>" + cnf + "</cNF><natOp>VENDA</natOp><mod>65</mod><serie>1</serie><nNF>" + numero + "</nNF>"
                + "<dhEmi>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-03:00</dhEmi><tpNF>1</tpNF><tpEmis>1</tpEmis><cDV>0</cDV><tpAmb>2</tpAmb></ide>"
                + "<emit><CNPJ>11222333000181</CNPJ><xNome>EMPRESA TESTE LTDA</xNome></emit>"
                + "<total><ICMSTot><vNF>10.00</vNF></ICMSTot></total></infNFe></NFe>";
            AssinaturaDigital assinatura = new AssinaturaDigital();
            // Signs the infNFe element; 0 is the success result.
            Assert.Equal(0, assinatura.Assinar(xml, "infNFe", certificado));
            string qr = "https://www.homologacao.nfce.fazenda.sp.gov.br/qrcode?p=" + chave + "|2|2|1|0123456789ABCDEF0123456789ABCDEF01234567";
            // The qrCode block is added after infNFe, outside the signed element, so the signature
            // still holds.
            xml = assinatura.XMLStringAssinado.Replace("</infNFe>", "</infNFe><infNFeSupl><qrCode><![CDATA[" + qr + "]]></qrCode></infNFeSupl>");
            // The replacements are applied in (old, new) pairs, and each old text must be present,
            // so a swap that matches nothing fails instead of passing silently.
            for (int i = 0; i < trocas.Length; i += 2)
            {
                Assert.Contains(trocas[i], xml);
                xml = xml.Replace(trocas[i], trocas[i + 1]);
            }
            return xml;
        }

        /// <summary>Writes the note to a file of its own (no "_assinado" in the name) and returns the path.</summary>
        static string Arquivo(string xml)
        {
            // A folder relative to the working directory, with a GUID name per note.
            Directory.CreateDirectory("notas-relay");
            string caminho = Path.Combine("notas-relay", Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(caminho, xml);
            return caminho;
        }

        /// <summary>The relay's answer to a plain send of the note (the columns of RETORNO_SUCESSO).</summary>
        static string[] Enviar(string xml)
        {
            // The note is base64 encoded and then URL-escaped into the form field xml, with metodo
            // left empty.
            string corpo = "metodo=&xml=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)));
            using (WebClient web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                string resposta = web.UploadString(Relay, corpo);
                Assert.StartsWith("RETORNO_SUCESSO:100;", resposta);
                // Split on ';': [0] status 100, [1] message, [2] protocol, [3] date, [4] receipt
                // number, the order the Form1 test also checks.
                return resposta.Substring("RETORNO_SUCESSO:".Length).Split(';');
            }
        }

        static void Sql(string sql, params object[] valores)
        {
            using (OdbcConnection c = new OdbcConnection("DSN=JALLENIA;"))
            {
                c.Open();
                OdbcCommand cmd = new OdbcCommand(sql, c);
                foreach (object v in valores)
                {
                    cmd.Parameters.AddWithValue("p", v);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The named columns of the NF row of the note, as text.</summary>
        static string[] Linha(int numero, params string[] colunas)
        {
            using (OdbcConnection c = new OdbcConnection("DSN=JALLENIA;"))
            {
                c.Open();
                // The column names go into the SQL text; only the note number is a parameter.
                OdbcCommand cmd = new OdbcCommand("SELECT " + string.Join(",", colunas) + " FROM NF WHERE a1=?", c);
                cmd.Parameters.AddWithValue("a1", numero.ToString());
                using (OdbcDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read(), "NF " + numero);
                    // Values are read with GetValue, so numbers and dates come back as their
                    // ToString text.
                    return colunas.Select((_, i) => r.IsDBNull(i) ? "" : r.GetValue(i).ToString()).ToArray();
                }
            }
        }

        /// <summary>
        /// A fresh NFC-e row for the note (TipoNFE 3, 'Saida') with plain receipt values, the
        /// clientes rows its item list reads, and an empresa row when there is none.
        /// </summary>
        static void NovaNota(int numero, string j8, string nfe3 = "", string nfe6 = "", string nfe7 = "")
        {
            Sql("DELETE FROM NF WHERE a1=?", numero.ToString());
            Sql("DELETE FROM clientes WHERE cartao=?", numero.ToString());
            // Amounts use comma decimals; nfe3, nfe6 and nfe7protocolo take the receipt, key and
            // protocol a test passes in.
            Sql("INSERT INTO NF (a1,a3,TipoNFE,j8,dhEmi,b10,b12,FormasDePagamento,TributosTotais,QtdeTotalDeItens,contingencia,nfe3,nfe6,nfe7protocolo) VALUES (?,'Saida',3,?,?,'0,00','10,00','DINHEIRO;10,00','1,50','1','0',?,?,?)",
                numero.ToString(), j8, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), nfe3, nfe6, nfe7);
            // The item list reads clientes rows whose cartao is the note number; this one gives
            // the single item, PAO FRANCES, that the receipt test looks for.
            Sql("INSERT INTO clientes (cartao,endereco,bairro,cep,telefone,fax,cpf) VALUES (?,'001','PAO FRANCES','UN','1','10,00','10,00')", numero.ToString());
            // FROM DUAL WHERE NOT EXISTS inserts the company only when the table is empty, so an
            // existing row is kept.
            Sql("INSERT INTO empresa (nome,g2,cgc,inscricao,Endereco,c1,Bairro,Cidade,estado,Cep,telefone,logotipo) SELECT 'EMPRESA TESTE LTDA','LOJA TESTE','11222333000181','111222333444','Rua A','1','Centro','Sao Paulo','SP','01001000','1133334444','' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM empresa)");
        }

        static string[] FilaAtual()
        {
            // The queue's Windows-style name is matched as a file name prefix inside
            // Ambiente.Pasta.
            return Directory.GetFiles(Ambiente.Pasta, Fila + "*");
        }

        /// <summary>
        /// Creates the window as the start does and shows it modally until it ends itself (each
        /// of these windows disposes itself when done; closing a disposed one again would throw).
        /// </summary>
        static Form Mostrar(int segundos, params string[] campos)
        {
            Form form = Program.CriarJanela(campos);
            // Ambiente.Mostrar is given no extra condition and the test's limit in seconds.
            Ambiente.Mostrar(form, null, segundos);
            return form;
        }

        // ---------- Form1: send through the relay, then print ----------

        /// <summary>
        /// Runs Form1 on the default NFC-e path with the program's own start in a child process,
        /// as the user runs it, and returns its exit code: TCHAU calls Environment.Exit, which
        /// the test host would not survive.
        /// </summary>
        static int Form1(string nota, params string[] campos)
        {
            // The assembly path is the first argument to mono, followed by Form1 and the fixed
            // NFC-e fields; GLOBALNAME is quoted because the note path is one argument.
            string args = "\"" + typeof(Program).Assembly.Location + "\" Form1 MODONFE=3 ENVIARMODE=255 UFGLOBAL=35 AMBIENTENFE=2 \"GLOBALNAME=" + nota + "\" " + string.Join(" ", campos);
            ProcessStartInfo info = new ProcessStartInfo("mono", args);
            info.WorkingDirectory = Ambiente.Pasta;
            info.UseShellExecute = false;
            info.RedirectStandardInput = true; // the start never waits on a terminal
            using (Process programa = Process.Start(info))
            {
                programa.StandardInput.Close();
                // After 90 s the process is killed.
                if (!programa.WaitForExit(90000))
                {
                    programa.Kill();
                }
                // The second wait lets ExitCode be read after a kill.
                programa.WaitForExit();
                return programa.ExitCode;
            }
        }

        [Fact]
        public void Form1SendsTheNfceThroughTheRelayMarksItProcessedAndPrintsTheReceipt()
        {
            string chave;
            string nota = Arquivo(Nota(6100, out chave));
            NovaNota(6100, "Em Digitação");
            string recibo = "c:\\dordavio smartoffice\\impressao\\000006100.txt";
            File.Delete(recibo);

            // TCHAU's Environment.Exit(-1) shows up as 255, since only the low eight bits of the
            // exit code reach the parent.
            Assert.Equal(255, Form1(nota, "globaltoken=TOKENTESTE", "globaltokenid=000001")); // TCHAU: Environment.Exit(-1)

            // Columns in the order the indexes below use.
            string[] nf = Linha(6100, "j8", "nfe1", "nfe2", "nfe3", "nfe4", "nfe5", "nfe7protocolo", "xml", "contingencia");
            Assert.Equal("Processada", nf[0]);
            Assert.Equal("1", nf[1]);
            Assert.Matches("^\\d{4}-\\d\\d-\\d\\dT\\d\\d:\\d\\d:\\d\\d", nf[2]);
            // nfe3 holds the receipt number and nfe7protocolo the authorisation protocol, both 15
            // digits with fixed prefixes.
            Assert.Matches("^351\\d{12}$", nf[3]);
            Assert.Equal("100", nf[4]);
            Assert.Equal("Autorizado o uso da NF-e", nf[5]);
            Assert.Matches("^135\\d{12}$", nf[6]);
            // The xml column keeps the relay's raw reply, with protocol, date and receipt in that
            // order.
            Assert.Equal("RETORNO_SUCESSO:100;Autorizado o uso da NF-e;" + nf[6] + ";" + nf[2] + ";" + nf[3], nf[7]);
            Assert.Equal("0", nf[8]);
            string status = File.ReadAllText(StatusForm1);
            Assert.StartsWith("ENVIOU SUCESSO:100;Autorizado o uso da NF-e;" + nf[6] + ";", status);
            Assert.Contains("NFe" + chave + ";", status);

            string impresso = File.ReadAllText(recibo);
            // The thermal file opens with a header line ending in the note number and a CRLF.
            Assert.StartsWith("50;6100\r\n", impresso);
            Assert.Contains("<b>Num:000006100 Serie:001</b>", impresso);
            Assert.Contains("Protocolo de Autorizacao:" + nf[6], impresso);
            Assert.Contains("PAO FRANCES", impresso);
        }

        [Fact]
        public void ARefusedNoteGoesToTheStatusFileAndTheErrorQueueAndStaysUnsent()
        {
            string chave;
            // The company name is changed after signing, so the relay finds a signature mismatch
            // and answers 297.
            string nota = Arquivo(Nota(6101, out chave, "<xNome>EMPRESA TESTE LTDA</xNome>", "<xNome>EMPRESA ALTERADA</xNome>"));
            NovaNota(6101, "Em Digitação");
            string[] antes = FilaAtual();

            // A refused note ends Form1 with 0, not the 255 of a completed send.
            Assert.Equal(0, Form1(nota));

            Assert.Equal("ERRO:297;Rejeicao: Assinatura difere do calculado", File.ReadAllText(StatusForm1).Trim());
            Assert.Equal("Em Digitação", Linha(6101, "j8")[0]);
            // Only files added by this run count; they are deleted once read.
            string[] novos = FilaAtual().Except(antes).ToArray();
            Assert.Single(novos);
            string linha = File.ReadAllText(novos[0]);
            Array.ForEach(novos, File.Delete);
            const string inicio = "INSERT INTO SINCRONIZACAO (SQL,outrainfo) VALUES('";
            Assert.StartsWith(inicio, linha);
            // The base64 between the opening quote and the next quote decodes to the UPDATE
            // written for the error log.
            string sql = Encoding.UTF8.GetString(Convert.FromBase64String(linha.Substring(inicio.Length, linha.IndexOf('\'', inicio.Length) - inicio.Length)));
            Assert.StartsWith("UPDATE LOGSERROS set ", sql);
            Assert.Contains("funcao='EMISSAO DE NOTA FISCAL NFCE'", sql);
            Assert.Contains("outros2='ERRO:297;Rejeicao: Assinatura difere do calculado'", sql);

            // The send runs on a worker thread; the window's text, closing and disposal happen on
            // the window's own thread.
            Form janela = Program.CriarJanela(new[] { "Form1", "MODONFE=3", "ENVIARMODE=255", "UFGLOBAL=35", "AMBIENTENFE=2", "GLOBALNAME=" + nota });
            List<int> threads = new List<int>();
            EventHandler anotar = delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
            janela.Controls["textBox1"].TextChanged += anotar;
            janela.FormClosing += delegate { anotar(null, null); };
            janela.Disposed += anotar;
            Ambiente.Mostrar(janela, () => false, 40);
            Assert.True(janela.IsDisposed);
            Assert.Contains("ERRO:297", File.ReadAllText(StatusForm1));
            // More than two events (text change, closing, disposal), all on the test's own thread.
            Assert.True(threads.Count > 2);
            Assert.All(threads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));
        }

        // ---------- AtualizarDB: poll through the relay ----------

        [Fact]
        public void PollingThroughTheRelayMarksTheNoteProcessedAndWritesTheAuthorisedXml()
        {
            string chave;
            string xml = Nota(6102, out chave);
            // The note is sent straight to the relay first, so the row can carry a real receipt in
            // nfe3.
            string[] envio = Enviar(xml);
            NovaNota(6102, "Enviada", envio[4]);
            // The signed note is written as 6102_assinado.xml, and the authorised file is expected
            // under Aceitas in the dated folder.
            File.WriteAllText("C:\\Repositorio NFE\\6102_assinado.xml", xml);
            string autorizado = "C:\\Repositorio NFE\\Aceitas\\" + Program.DATAFOLDER + "6102_autorizado.xml";
            File.Delete(autorizado);

            Mostrar(40, "AtualizarDB", "NFCEWEB=1", "MODONFE=3", "UFGLOBAL=35", "AMBIENTENFE=2", "GLOBALNAME=6102", "globaltoken=TOKENTESTE");

            string[] nf = Linha(6102, "j8", "nfe4", "nfe5", "nfe6", "nfe7protocolo", "xmlsync");
            // Status, code, message, key in nfe6 and the protocol from the send.
            Assert.Equal(new[] { "Processada", "100", "Autorizado o uso da NF-e", chave, envio[2] }, nf.Take(5).ToArray());
            Assert.Contains("<nRec>" + envio[4] + "</nRec>", nf[5]);
            XmlDocument proc = new XmlDocument();
            proc.Load(autorizado);
            Assert.Equal("nfeProc", proc.DocumentElement.LocalName);
            XmlNamespaceManager ns = new XmlNamespaceManager(proc.NameTable);
            ns.AddNamespace("n", "http://www.portalfiscal.inf.br/nfe");
            Assert.Equal("NFe" + chave, proc.SelectSingleNode("/n:nfeProc/n:NFe/n:infNFe/@Id", ns).Value);
            Assert.Equal(envio[2], proc.SelectSingleNode("/n:nfeProc/n:protNFe/n:infProt/n:nProt", ns).InnerText);
            // The poll leaves this value in the static ENVIOUSUCESSO.
            Assert.Equal(333, Program.ENVIOUSUCESSO);
        }

        // ---------- GoCancelar: cancel through the relay ----------

        [Fact]
        public void CancellingThroughTheRelayWritesTheReplyAndASecondCancelIsRefused()
        {
            string chave;
            string[] envio = Enviar(Nota(6103, out chave));
            // A processed row with the receipt, the key in nfe6 and the protocol in nfe7protocolo,
            // as GoCancelar reads them.
            NovaNota(6103, "Processada", envio[4], chave, envio[2]);
            string[] campos = { "GoCancelar", "NFCEWEB=1", "UFGLOBAL=35", "AMBIENTENFE=2", "GLOBALNUMBERNF=6103" };

            Mostrar(20, campos);
            // The event is accepted with 135, followed by its 15-digit protocol and a timestamp.
            Assert.Matches("^RETORNO_SUCESSO:135;Evento registrado e vinculado a NF-e;135\\d{12};\\d{4}-\\d\\d-\\d\\dT", File.ReadAllText(Status));

            File.Delete(Status);
            // Cancelling the same note again is refused with 573.
            Mostrar(20, campos);
            Assert.Equal("ERRO:573;Rejeicao: Duplicidade de evento", File.ReadAllText(Status).Trim());
        }
    }
}
