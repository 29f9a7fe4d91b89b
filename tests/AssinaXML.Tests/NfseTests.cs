/*
 * Exercises the NFS-e windows end to end. Each test writes a batch file with Lote and an NFS row
 * with Linha, then opens a window through Program.CriarJanela with Abrir, which answers its
 * message boxes from a timer. The test then reads the row back over ODBC with Ler and checks the
 * status columns j8, nfe3, nfe4, nfe5 and xml. Abrir needs the row and the batch file to exist
 * already, so Linha and Lote come first within a test. Program's public statics are snapshotted
 * when the test object is built and written back in Dispose, so fields one test passes in do not
 * reach the next. One test catches a signed request on a local HttpListener, and two drive the
 * godownload window against a.zip in the running server's --dir folder.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// NFS-e batches against the city service stand-in (EnviarNFS, AtualizarDB with MODONFS=255,
    /// GoCancelar with MODELONFS=255) and the update download (godownload). Notes NFS a1 6200..6299.
    /// </summary>
    public class NfseTests : IDisposable
    {
        /// <summary>
        /// Fields every window opened by Abrir receives, placed right after the window name and
        /// before the test's own fields.
        /// </summary>
        static readonly string[] Curitiba = { "AMBIENTENFE=1", "UFGLOBAL=41", "MUNICIPIOGLOBAL=Curitiba", "CNPJGLOBAL=11222333000181", "INSCRICAOMUNICIPALGLOBAL=1234567" };
        /// <summary>
        /// The PFX is made on first use and shared by every test in the class; Abrir writes its
        /// path to the registry and the signing test loads it with password 1234.
        /// </summary>
        static readonly Lazy<string> Pfx = new Lazy<string>(() => Ambiente.CriarPfx("nfse", 30));
        /// <summary>
        /// A protocol the service holds no batch for, so rows carrying it get an error reply rather
        /// than a result.
        /// </summary>
        const string Desconhecido = "209900000000001";
        /// <summary>
        /// Every public static field of Program, with its value at the moment xUnit constructs this
        /// class, which it does once per test; Dispose writes each value back.
        /// </summary>
        readonly Dictionary<FieldInfo, object> inicio = typeof(Program).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => f.GetValue(null));

        public void Dispose()
        {
            // This undoes the fields CriarJanela set from the test's arguments, such as
            // HIDEMODE=255, before the next test's window is made.
            foreach (KeyValuePair<FieldInfo, object> campo in inicio) campo.Key.SetValue(null, campo.Value);
        }

        [Fact]
        public void EnviarNfsEnviaOLoteSemPerguntarEmModoOculto()
        {
            // The bare declaration is the one the caller builds its envelope over; the refusal
            // test shows what happens with any other.
            string lote = Lote(6200, true, "<?xml version=\"1.0\"?>");
            Linha("6200", "Validada", "");
            Form janela = null;
            // Captures the window Abrir creates so its log text can still be read after ShowDialog
            // returns.
            criada = f => janela = f;
            // HIDEMODE=255 sends without a confirmation box, so no text is recorded and the Yes
            // answer is never used.
            List<string> caixas = Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + lote, "ONUMERODANOTA=6200", "HIDEMODE=255");
            criada = delegate { };
            Assert.Empty(caixas);
            // The window closes by its result, with the closing line written once.
            Assert.False(janela.IsDisposed);
            // Exactly one match: a second "Fechando janela" would mean the closing path ran twice.
            Assert.Single(Regex.Matches(janela.Controls["textBox1"].Text, "Fechando janela"));
            Dictionary<string, string> nfs = Ler("6200");
            Assert.Equal("Enviada", nfs["j8"]);
            Assert.Equal("Aguardando Prefeitura", nfs["nfe4"]);
            // The protocol the service returned is stored as 15 digits in nfe3 and must also be
            // found inside the reply kept in xml.
            Assert.Matches("^[0-9]{15}$", nfs["nfe3"]);
            Assert.Contains("<Protocolo>" + nfs["nfe3"] + "</Protocolo>", nfs["xml"]);
        }

        [Fact]
        public void EnviarNfsPerguntaAntesDeEnviarENaoEnviaNotaDeEntrada()
        {
            string lote = Lote(6201, true, "<?xml version=\"1.0\"?>");
            Linha("6201", "Validada", "");
            // Without HIDEMODE the window asks first; answering No leaves the row Validada, and
            // that question is the only box recorded.
            List<string> caixas = Abrir(DialogResult.No, "EnviarNFS", "GLOBALNAME=" + lote, "ONUMERODANOTA=6201");
            Assert.Equal(new[] { "Nota fiscal de Serviços validada, deseja enviar ?" }, caixas);
            Assert.Equal("Validada", Ler("6201")["j8"]);
            // Same batch and row again, answered Yes this time, so the status moves to Enviada.
            Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + lote, "ONUMERODANOTA=6201");
            Assert.Equal("Enviada", Ler("6201")["j8"]);

            Linha("6202", "Validada", "");
            // Deleted first so the text read afterwards can only come from this run.
            File.Delete(Arquivo("c:\\dordavio smartoffice\\assinaxml.txt"));
            // NOTADEENTRADA=255 skips both the question and the send: no box appears, the row
            // stays Validada and only the status file is written.
            Assert.Empty(Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + lote, "ONUMERODANOTA=6202", "NOTADEENTRADA=255"));
            Assert.Equal("Validada", Ler("6202")["j8"]);
            Assert.Equal("Nota fiscal eletronica de entrada gerada!", File.ReadAllText(Arquivo("c:\\dordavio smartoffice\\assinaxml.txt")).Trim());
        }

        [Fact]
        public void EnviarNfsGuardaARecusaOuRegistraAFalhaDoServico()
        {
            // A batch without Rps is refused by the service: no Protocolo in the reply.
            Linha("6204", "Validada", "");
            // With comRps false Lote writes QuantidadeRps 0 and an empty ListaRps.
            Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + Lote(6204, false, "<?xml version=\"1.0\"?>"), "ONUMERODANOTA=6204", "HIDEMODE=255");
            Dictionary<string, string> nfs = Ler("6204");
            // A refusal sets j8 to Processada and nfe4 to Recusada, and puts the error text in
            // nfe3, where an accepted send puts the protocol.
            Assert.Equal(new[] { "Processada", "Recusada", "Erro visualize XML para conferencia" }, new[] { nfs["j8"], nfs["nfe4"], nfs["nfe3"] });
            Assert.Contains("<Correcao>", nfs["xml"]);

            // The caller builds the envelope only over an exact <?xml version="1.0"?> declaration;
            // any other makes the call fail before sending, which goes to ERRO_LOG and, as a
            // refusal, to the note.
            string log = Arquivo("C:\\\\DordaVio Smartoffice\\\\ERRO_LOG.txt");
            File.Delete(log);
            Linha("6203", "Validada", "");
            // The utf-8 encoding attribute is the only change from the passing case.
            Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + Lote(6203, true, "<?xml version=\"1.0\" encoding=\"utf-8\"?>"), "ONUMERODANOTA=6203", "HIDEMODE=255");
            Assert.StartsWith("ERRO AO USAR O WEBSERVICE NFS: ", File.ReadAllText(log));
            nfs = Ler("6203");
            Assert.Equal(new[] { "Processada", "Recusada" }, new[] { nfs["j8"], nfs["nfe4"] });
            // The failure text takes the place of a reply in the xml column.
            Assert.StartsWith("ERRO AO USAR O WEBSERVICE NFS: ", nfs["xml"]);
        }

        [Fact]
        public void AtualizarDbConsultaOsLotesEnviadosEGuardaOsAceitos()
        {
            // Both notes are really sent so the service knows their protocols; 6211 is then reset
            // to Aguardando with nfe4 104 while keeping its protocol, and after polling it also
            // reaches Processada/100.
            string enviado = Enviar(6210), outro = Enviar(6211);
            Linha("6211", "Aguardando", outro, "104");
            Linha("6212", "Enviada", Desconhecido);
            // An Enviada row with no protocol: polling leaves it as it was.
            Linha("6213", "Enviada", "");
            // Both folders receive a copy of the accepted XML, named Program.DATAFOLDER followed
            // by the note number and .xml.
            string[] arquivos = { "C:\\Repositorio NFSe\\Aceitas\\", "C:\\inetpub\\wwwroot\\joox\\userimages2\\Aceitas\\" };
            foreach (string a in arquivos) File.Delete(Arquivo(a + Program.DATAFOLDER + "6210.xml"));
            // MODONFS=255 selects the NFS-e polling path.
            Abrir(DialogResult.OK, "AtualizarDB", "MODONFS=255");

            Dictionary<string, string> nfs = Ler("6210");
            Assert.Equal(new[] { "Processada", "100", enviado }, new[] { nfs["j8"], nfs["nfe4"], nfs["nfe3"] });
            // The verification code is eight upper-case hex digits, stored in nfe5 and present in
            // the stored reply.
            Assert.Matches("^[0-9A-F]{8}$", nfs["nfe5"]);
            Assert.Contains("<CodigoVerificacao>" + nfs["nfe5"] + "</CodigoVerificacao>", nfs["xml"]);
            // Each copy must match the xml column byte for byte.
            foreach (string a in arquivos) Assert.Equal(nfs["xml"], File.ReadAllText(Arquivo(a + Program.DATAFOLDER + "6210.xml")));
            Assert.Equal(new[] { "Processada", "100" }, new[] { Ler("6211")["j8"], Ler("6211")["nfe4"] });
            // An unknown protocol gets ListaMensagemRetorno/Correcao: nothing is stored.
            Assert.Equal(new[] { "Enviada", "", "" }, new[] { Ler("6212")["j8"], Ler("6212")["nfe4"], Ler("6212")["nfe5"] });
            Assert.Equal("Enviada", Ler("6213")["j8"]);
        }

        [Fact]
        public void GoCancelarCancelaOLoteOuGuardaOErro()
        {
            // 6220 gets a real protocol from a send; 6221 only carries the unknown one.
            Enviar(6220);
            Linha("6221", "Enviada", Desconhecido);
            // MODELONFS=255 selects the NFS-e cancel, and GLOBALNUMBERNF names the row to cancel.
            Abrir(DialogResult.OK, "GoCancelar", "MODELONFS=255", "GLOBALNUMBERNF=6220");
            Abrir(DialogResult.OK, "GoCancelar", "MODELONFS=255", "GLOBALNUMBERNF=6221");
            // No batch for the note: the read's error is written and nothing is sent.
            Sql("DELETE FROM NFS WHERE a1=?", "6222");
            File.Delete(Arquivo("c:\\dordavio smartoffice\\assinaxml.txt"));
            // Ambiente.Pedidos wraps the run, and the list it returns must be empty: no request
            // went out.
            Assert.Empty(Ambiente.Pedidos(() => Abrir(DialogResult.OK, "GoCancelar", "MODELONFS=255", "GLOBALNUMBERNF=6222")));
            Assert.StartsWith("Error:", File.ReadAllText(Arquivo("c:\\dordavio smartoffice\\assinaxml.txt")));

            Dictionary<string, string> nfs = Ler("6220");
            // A successful cancel sets Cancelada with nfe4 101 and puts the cancel protocol in
            // nfe5.
            Assert.Equal(new[] { "Cancelada", "101" }, new[] { nfs["j8"], nfs["nfe4"] });
            Assert.Matches("^[0-9]{15}$", nfs["nfe5"]);
            Assert.Contains("<CancelarLoteRpsResult><Protocolo>" + nfs["nfe5"] + "</Protocolo>", nfs["xml"]);
            nfs = Ler("6221");
            // The unknown protocol is not cancelled: the row ends Processada with the error text
            // in nfe4 and nfe5 left empty.
            Assert.Equal(new[] { "Processada", "Erro visualize XML para conferencia", "" }, new[] { nfs["j8"], nfs["nfe4"], nfs["nfe5"] });
            Assert.Contains("<Correcao>", nfs["xml"]);
        }

        [Fact]
        public void ChamadaAssinaCadaNivelDepoisDosQueEleContem()
        {
            // The request is caught by a local listener: the batch signature (LoteRps) must still
            // verify after the Rps signature inside it was added.
            X509Certificate2 cert = new X509Certificate2(Pfx.Value, "1234", X509KeyStorageFlags.Exportable);
            // A random port from 18000 to 18999, so a port already in use is less likely.
            int porta = 18000 + new Random().Next(1000);
            string pedido = null;
            using (HttpListener ouvinte = new HttpListener())
            {
                ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
                ouvinte.Start();
                // The listener thread accepts exactly one request, keeps its body and answers
                // <ok/>, which Call must return unchanged.
                Thread t = new Thread(() =>
                {
                    HttpListenerContext c = ouvinte.GetContext();
                    pedido = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] r = Encoding.UTF8.GetBytes("<ok/>");
                    c.Response.OutputStream.Write(r, 0, r.Length);
                    c.Response.Close();
                });
                t.Start();
                XmlDocument lote = new XmlDocument();
                lote.Load(Lote(6230, true, "<?xml version=\"1.0\"?>"));
                // Call signs the batch with the certificate and posts it to the listener; the
                // remaining arguments are left empty, zero or false.
                Assert.Equal("<ok/>", Jalmevia.WebServiceCaller.WebServiceCaller.Call("http://127.0.0.1:" + porta + "/", "RecepcionarLoteRps", lote.OuterXml, "", 0, false, "", "", "", cert, 0));
                // Joined inside the using block, so pedido is set before the listener is disposed.
                t.Join();
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(pedido);
            List<string> assinados = new List<string>();
            // Every Signature element in the captured request is checked; CheckSignature with true
            // verifies against the certificate's key only and skips chain validation.
            foreach (XmlElement s in doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl))
            {
                SignedXml sx = new SignedXml(doc);
                sx.LoadXml(s);
                Assert.True(sx.CheckSignature(cert, true), ((Reference)sx.SignedInfo.References[0]).Uri);
                assinados.Add(((Reference)sx.SignedInfo.References[0]).Uri);
            }
            // Exactly two signatures, one referencing the batch id L6230 and one the RPS id R6230
            // that Lote wrote; sorting makes their order in the document irrelevant.
            Assert.Equal(new[] { "#L6230", "#R6230" }, assinados.OrderBy(u => u).ToArray());
        }

        [Fact]
        public void GodownloadBaixaAAtualizacao()
        {
            // a.zip goes into the server's --dir folder, which is where godownload fetches it
            // from.
            string servida = Path.Combine(Directory.CreateDirectory(PastaDownloads()).FullName, "a.zip");
            byte[] conteudo = new byte[300000];
            // Random bytes, so the byte comparison at the end proves the download arrived
            // unchanged.
            new Random().NextBytes(conteudo);
            File.WriteAllBytes(servida, conteudo);
            // The code deletes "C:\Dordavio Smartoffice\atualizar.exe" and writes the lower-case
            // name, another file under Mono, so a copy left there would stop the move.
            string atualizar = Arquivo("C:\\dordavio smartoffice\\atualizar.exe");
            File.Delete(atualizar);
            List<int> barra = new List<int>();
            // The private progressBar1 field is read by reflection, and its Value is recorded on
            // every repaint.
            criada = form =>
            {
                ProgressBar progresso = (ProgressBar)form.GetType().GetField("progressBar1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                progresso.Invalidated += delegate { barra.Add(progresso.Value); };
            };
            try
            {
                // No box means no error; the window has to close by itself within the deadline.
                Assert.Empty(Abrir(DialogResult.OK, "godownload"));
            }
            finally
            {
                // Reset in finally so a failing run leaves neither the hook nor the served file
                // behind.
                criada = delegate { };
                File.Delete(servida);
            }
            // The downloaded bytes must end up under atualizar.exe.
            Assert.Equal(conteudo, File.ReadAllBytes(atualizar));
            // The downloaded a.zip must be gone from the office folder once it is moved.
            Assert.False(File.Exists(Arquivo("C:\\Dordavio Smartoffice\\a.zip")));
            // The bar fills as the file arrives (the server sends its length), not only at the end.
            Assert.Contains(barra, v => v > 0 && v < 100);
            // The last recorded value is the full bar.
            Assert.Equal(100, barra.Last());
        }

        [Fact]
        public void GodownloadMostraOErroDoDownload()
        {
            // With the served file removed the server answers 404, which the window reports in a
            // single box.
            File.Delete(Path.Combine(PastaDownloads(), "a.zip"));
            List<string> caixas = Abrir(DialogResult.OK, "godownload");
            Assert.Single(caixas);
            // The message begins with this fixed prefix and a CRLF, followed by the error text.
            Assert.StartsWith("ERRO AO TENTAR BAIXAR A ATUALIZACAO:\r\n", caixas[0]);
            Assert.Contains("404", caixas[0]);
        }

        // ---------- helpers ----------

        /// <summary>Called by Abrir with the window it made, before it is shown.</summary>
        static Action<Form> criada = delegate { };

        /// <summary>
        /// Sets the certificate registry values both NFS-e paths read, opens the window with the
        /// Curitiba settings and the given fields, answers each message box with resposta (the
        /// texts are returned) and closes the window after a box or after 30 s if it stays open.
        /// </summary>
        static List<string> Abrir(DialogResult resposta, string janela, params string[] campos)
        {
            // Both registry keys get the same four certificate values: the name, 1, the PFX path
            // and its password.
            foreach (string chave in new[] { "Software\\DordaVio\\DordaVio DoctorFood", "Software\\DordaVio\\DordaVio JalleNia" })
            {
                RegistryKey k = Registry.CurrentUser.CreateSubKey(chave);
                k.SetValue("CER1", "nfse");
                k.SetValue("CER2", "1");
                k.SetValue("CERPATH", Pfx.Value);
                k.SetValue("CERPASS", "1234");
                k.Close();
            }
            // The argument array is the window name, then the Curitiba fields, then the test's own
            // fields.
            Form form = Program.CriarJanela(new[] { janela }.Concat(Curitiba).Concat(campos).ToArray());
            // The hook runs before ShowDialog, while the window is still hidden.
            criada(form);
            List<string> textos = new List<string>();
            BindingFlags campo = BindingFlags.NonPublic | BindingFlags.Instance;
            // One 30 s deadline serves both the timer's forced close and the final assert.
            DateTime limite = DateTime.Now.AddSeconds(30);
            // A WinForms timer ticks on the UI thread inside ShowDialog's message loop, so it can
            // click buttons on modal boxes the window opens.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // The visible message box is found by its runtime type name, and its private
                // msgbox_text and buttons fields are read by reflection.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                {
                    textos.Add((string)box.GetType().GetField("msgbox_text", campo).GetValue(box));
                    // Null slots are dropped; the button whose text without & matches resposta is
                    // clicked, or else the first button.
                    Button[] botoes = ((Button[])box.GetType().GetField("buttons", campo).GetValue(box)).Where(b => b != null).ToArray();
                    (botoes.FirstOrDefault(b => b.Text.Replace("&", "") == resposta.ToString()) ?? botoes[0]).PerformClick();
                }
                else if ((textos.Count > 0 && janela == "godownload") || DateTime.Now > limite)
                {
                    // A forced close happens only for godownload after one box, or at the
                    // deadline; every other window must close by itself.
                    timer.Stop();
                    if (!form.IsDisposed) form.Close();
                }
            };
            timer.Start();
            form.ShowDialog();
            timer.Stop();
            // A passed deadline means the window was closed by force, which fails the test.
            Assert.True(DateTime.Now < limite, janela + " did not close by itself");
            return textos;
        }

        /// <summary>Sends a batch for note a1 through EnviarNFS and returns its protocol.</summary>
        static string Enviar(int a1)
        {
            Linha(a1.ToString(), "Validada", "");
            // HIDEMODE keeps the send free of questions; the 15-digit check below fails if the
            // batch was refused.
            Abrir(DialogResult.Yes, "EnviarNFS", "GLOBALNAME=" + Lote(a1, true, "<?xml version=\"1.0\"?>"), "ONUMERODANOTA=" + a1, "HIDEMODE=255");
            string protocolo = Ler(a1.ToString())["nfe3"];
            Assert.Matches("^[0-9]{15}$", protocolo);
            return protocolo;
        }

        /// <summary>Writes an NFS-e batch (EnviarLoteRpsEnvio) for one RPS, or none, and returns its path.</summary>
        static string Lote(int numero, bool comRps, string declaracao)
        {
            // The RPS id R<numero> and the batch id L<numero> are the ids the signatures
            // reference.
            string rps = "<Rps><InfRps id=\"R" + numero + "\"><IdentificacaoRps><Numero>" + numero + "</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>"
                + "<DataEmissao>2024-01-01T10:00:00</DataEmissao><Servico><Valores><ValorServicos>10.00</ValorServicos></Valores><ItemListaServico>0101</ItemListaServico>"
                + "<Discriminacao>Servico de teste</Discriminacao><CodigoMunicipio>4106902</CodigoMunicipio></Servico>"
                + "<Prestador><Cnpj>11222333000181</Cnpj><InscricaoMunicipal>1234567</InscricaoMunicipal></Prestador></InfRps></Rps>";
            // The declaration is written exactly as given, then a newline, then the root in the
            // city's schema namespace.
            string xml = declaracao + "\n<EnviarLoteRpsEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\">"
                + "<LoteRps id=\"L" + numero + "\"><NumeroLote>" + numero + "</NumeroLote><Cnpj>11222333000181</Cnpj><InscricaoMunicipal>1234567</InscricaoMunicipal>"
                + "<QuantidadeRps>" + (comRps ? 1 : 0) + "</QuantidadeRps><ListaRps>" + (comRps ? rps : "") + "</ListaRps></LoteRps></EnviarLoteRpsEnvio>";
            // One file per note number, overwritten on each run.
            string caminho = Path.Combine(Ambiente.Pasta, "nfse-lote-" + numero + ".xml");
            File.WriteAllText(caminho, xml);
            return caminho;
        }

        /// <summary>
        /// Windows-style names are combined under Ambiente.Pasta, so each test's files resolve
        /// inside that folder.
        /// </summary>
        static string Arquivo(string nome)
        {
            return Path.Combine(Ambiente.Pasta, nome);
        }

        /// <summary>The --dir of the running stand-in server, where it serves a.zip from.</summary>
        static string PastaDownloads()
        {
            // Scans each process's NUL-separated command line for one that has a Server.dll
            // argument and a --dir followed by a value; i > 0 skips a --dir in the program
            // position.
            foreach (string p in Directory.GetDirectories("/proc"))
            {
                try
                {
                    string[] args = File.ReadAllText(Path.Combine(p, "cmdline")).Split('\0');
                    int i = Array.IndexOf(args, "--dir");
                    if (i > 0 && i + 1 < args.Length && args.Any(a => a.EndsWith("Server.dll"))) return args[i + 1];
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            // No matching process means nothing serves a.zip, so the download tests cannot run.
            throw new InvalidOperationException("stand-in server not running");
        }

        static void Sql(string sql, params string[] valores)
        {
            using (OdbcConnection con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand(sql, con);
                // ODBC binds ? placeholders by position, so the repeated name p does not matter
                // and the values must follow placeholder order.
                foreach (string v in valores) cmd.Parameters.AddWithValue("p", v);
                cmd.ExecuteNonQuery();
            }
        }

        static void Linha(string a1, string j8, string nfe3, string nfe4 = "")
        {
            // Delete then insert, so a row left by an earlier run is replaced; a3 is always Saida.
            Sql("DELETE FROM NFS WHERE a1=?", a1);
            Sql("INSERT INTO NFS (a1,a3,j8,nfe3,nfe4) VALUES (?,'Saida',?,?,?)", a1, j8, nfe3, nfe4);
        }

        static Dictionary<string, string> Ler(string a1)
        {
            Dictionary<string, string> linha = new Dictionary<string, string>();
            using (OdbcConnection con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand("SELECT j8,nfe1,nfe2,nfe3,nfe4,nfe5,xml FROM NFS WHERE a1=?", con);
                cmd.Parameters.AddWithValue("a1", a1);
                using (OdbcDataReader r = cmd.ExecuteReader())
                {
                    // A missing row fails with the note number in the message.
                    Assert.True(r.Read(), "NFS " + a1 + " missing");
                    // DB nulls read as "", so the asserts compare empty strings.
                    for (int i = 0; i < r.FieldCount; i++) linha[r.GetName(i)] = r.IsDBNull(i) ? "" : r.GetString(i);
                }
            }
            return linha;
        }
    }
}
