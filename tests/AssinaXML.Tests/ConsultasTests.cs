/*
 * Drives the program's NF-e query and cancellation commands end to end. Each test builds a window
 * with Program.CriarJanela from command-style arguments and shows it modally, while a timer
 * answers message boxes and decides when to close it. Abrir leaves the boxes' texts and the final
 * textBox1 text in the static Caixas and Texto. Rows of the NF and empresa tables are prepared and
 * read back over ODBC. Notes are first authorised for real through the homologation authorisation
 * service, so the later query or cancellation has a genuine key and protocol. Dispose puts back
 * the Program statics that the arguments change, so the next test starts from the same settings.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// The NF-e queries and the cancellation against the stand-in state services (UF 35,
    /// homologation): GoStatus, GoProtocolo, GoRetRecepcao and GoCancelar's event path.
    /// Notes of this class: NF a1 4100..4199.
    /// </summary>
    public class ConsultasTests : IDisposable
    {
        /// <summary>
        /// Text file the window writes its errors and "not found" messages to. Tests delete it
        /// before a run, so its presence afterwards shows what that run wrote.
        /// </summary>
        const string Status = "c:\\dordavio smartoffice\\assinaxml.txt";
        // Made once; making it also sets the run folder (Ambiente.Pasta) as the working folder.
        static readonly string Pfx = Ambiente.CriarPfx("consultas", 365);

        /// <summary>
        /// xUnit builds a new instance per test and calls this after each one. Every Program static
        /// that an argument in these tests can set is reset here, including DEFAULTDSN after the
        /// unreachable-database runs.
        /// </summary>
        public void Dispose()
        {
            Program.UFGLOBAL = "35";
            Program.AMBIENTENFE = 2;
            Program.MODONFE = 3;
            Program.CHAVEDEACCESSO = "";
            Program.RECIBONUMERO = "";
            Program.GLOBALNUMBERNF = "";
            Program.CNPJGLOBAL = "";
            Program.DEFAULTNEWPATH = "C:\\Repositorio NFE\\";
            Program.TEMCONEXAO = 0;
            Program.MODOOBROVOOBLADOR = 0;
            Program.UFGLOBALSTRING = "SP";
            Program.DEFAULTDSN = "DSN=JALLENIA;";
        }

        /// <summary>
        /// Writes the certificate path and its password to the current user's registry key, the
        /// values the window loads its certificate from.
        /// </summary>
        static void Certificado(string pfx)
        {
            RegistryKey chave = Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio DoctorFood");
            chave.SetValue("CER1", "x");
            chave.SetValue("CER2", "1");
            chave.SetValue("CERPATH", pfx);
            chave.SetValue("CERPASS", "1234");
        }

        /// <summary>
        /// Sets the certificate, creates the window as the start does and shows it modally until
        /// fim says it is done (or it closes itself); returns the texts of the message boxes it
        /// showed, each answered with its first button.
        /// </summary>
        static List<string> Abrir(string pfx, Func<Form, bool> fim, params string[] args)
        {
            // Must come before CriarJanela, so the window sees this PFX and not the one from an
            // earlier test.
            Certificado(pfx);
            Form form = Program.CriarJanela(args);
            // Caixas and textos are the same list, so a fim delegate can count the boxes shown so
            // far while the window is still open.
            var textos = Caixas = new List<string>();
            // Hard limit of 40 seconds. Reaching it closes the window, and the test then fails at
            // the assertion after ShowDialog.
            DateTime limite = DateTime.Now.AddSeconds(40);
            const BindingFlags campo = BindingFlags.NonPublic | BindingFlags.Instance;
            // A Windows Forms timer ticks on the thread running the modal loop, so it keeps firing
            // while ShowDialog blocks this method.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // The message box is found by its form type's name and read through private
                    // fields taken by name. If those fields are not on the runtime's message box,
                    // GetField returns null and the tick throws.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    // A box takes precedence: fim is asked only when no box is waiting, so the
                    // window is never closed under an unanswered box.
                    if (box != null)
                    {
                        textos.Add((string)box.GetType().GetField("msgbox_text", campo).GetValue(box));
                        ((Button[])box.GetType().GetField("buttons", campo).GetValue(box)).First(b => b != null).PerformClick();
                    }
                    else if (!form.IsDisposed && (fim(form) || DateTime.Now > limite))
                    {
                        // The timer stops before Close so no further tick acts on the closing
                        // form.
                        timer.Stop();
                        form.Close();
                    }
                };
                timer.Start();
                form.ShowDialog();
            }
            // Fails when the deadline passed, meaning the window was closed by the limit and not
            // by fim or by itself.
            Assert.True(DateTime.Now <= limite, "a janela não terminou a tempo");
            // A modal form closed with Close is hidden, not disposed, so its controls can still be
            // read. Texto is null only when the window disposed itself.
            Texto = form.IsDisposed ? null : form.Controls["textBox1"].Text;
            return textos;
        }

        /// <summary>The message boxes the open window has shown so far.</summary>
        static List<string> Caixas;

        /// <summary>The text of textBox1 when the window closed (null when it disposed itself).</summary>
        static string Texto;

        /// <summary>
        /// Opens a new connection per call and binds values positionally to the "?" markers in
        /// order. It returns the first column of the first row as text, or null when there is no
        /// row or the value is DBNull. For example, MAX(id) over no rows gives DBNull and so null.
        /// </summary>
        static string Sql(string sql, params object[] valores)
        {
            using (OdbcConnection con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                OdbcCommand cmd = con.CreateCommand();
                cmd.CommandText = sql;
                foreach (object v in valores)
                {
                    cmd.Parameters.AddWithValue("?", v);
                }
                object r = cmd.ExecuteScalar();
                return r == null || r is DBNull ? null : r.ToString();
            }
        }

        /// <summary>A note NF a1 = numero, outgoing and authorised ('Processada').</summary>
        static void Nota(string numero, string chave, string protocolo)
        {
            // Deletes first so a row left by an earlier run with the same a1 does not duplicate
            // the note.
            Sql("DELETE FROM NF WHERE a1=?", numero);
            // The note is stored as outgoing and 'Processada'. It gets a fixed value in nfe3, the
            // access key in nfe6 and the given protocol in nfe7protocolo, which is "" when none is
            // known yet.
            Sql("INSERT INTO NF (a1,a3,j8,nfe3,nfe6,nfe7protocolo) VALUES (?,'Saida','Processada','351260000000001',?,?)", numero, chave, protocolo);
        }

        /// <summary>A new access key (UF 35, model 55) for the note number, without "999".</summary>
        static string Chave(string numero)
        {
            // Builds a 44-digit key: "35", yyMM, a fixed CNPJ, "55", series "001", the number
            // padded to 9, "1", 8 random digits and a final "0". For "4110" the number part is
            // "000004110".
            string chave;
            Random r = new Random();
            // Redraws the random digits until "999" appears nowhere in the whole key.
            do chave = "35" + DateTime.Now.ToString("yyMM") + "12345678000190" + "55" + "001" + numero.PadLeft(9, '0') + "1" + r.Next(0, 100000000).ToString("00000000") + "0";
            while (chave.Contains("999"));
            return chave;
        }

        /// <summary>
        /// Signs a minimal NFe with the key and sends it in an enviNFe as Form1 does; returns the
        /// signed NFe and the reply.
        /// </summary>
        static XmlDocument Autorizar(string chave, string indSinc, out string nfe)
        {
            // Loads the PFX made once for the class into the machine key set, for both the signing
            // and the TLS client certificate.
            X509Certificate2 cert = new X509Certificate2(Pfx, "1234", X509KeyStorageFlags.MachineKeySet);
            AssinaturaDigital dig = new AssinaturaDigital();
            // The NFe carries only the ide fields, enough for the service to accept it in
            // homologation. Assinar must return 0, as in the signature tests.
            Assert.Equal(0, dig.Assinar("<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe Id=\"NFe" + chave + "\" versao=\"4.00\"><ide><cUF>35</cUF><mod>55</mod><tpAmb>2</tpAmb></ide></infNFe></NFe>", "infNFe", cert));
            // Keeps the text from the NFe element on, so any text in front of it is not embedded
            // inside enviNFe.
            nfe = dig.XMLStringAssinado.Substring(dig.XMLStringAssinado.IndexOf("<NFe"));
            XmlDocument env = new XmlDocument();
            // Preserving whitespace keeps the signed NFe unchanged inside the batch, so its digest
            // still matches at the service.
            env.PreserveWhitespace = true;
            // indSinc "1" asks for a synchronous answer with the protocol, and "0" for a receipt
            // to poll later.
            env.LoadXml("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><idLote>000000000000001</idLote><indSinc>" + indSinc + "</indSinc>" + nfe + "</enviNFe>");
            NFeAutorizacao4.NFeAutorizacao4 ws = new NFeAutorizacao4.NFeAutorizacao4();
            ws.Url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeautorizacao4.asmx";
            ws.ClientCertificates.Add(cert);
            // The service is called over SOAP 1.2 with the certificate presented as client
            // certificate.
            ws.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            XmlDocument ret = new XmlDocument();
            // The reply node is reloaded into its own document, so Tag can search it with
            // GetElementsByTagName.
            ret.LoadXml(ws.nfeAutorizacaoLote(env.DocumentElement).OuterXml);
            return ret;
        }

        /// <summary>
        /// Returns the text of the first element with that name anywhere in the document. When
        /// there is none, the list's indexer gives null and InnerText throws.
        /// </summary>
        static string Tag(XmlDocument doc, string nome)
        {
            return doc.GetElementsByTagName(nome)[0].InnerText;
        }

        /// <summary>The note's file in the month's folder of Aceitas (meses from this month).</summary>
        static string Repositorio(string numero, string sufixo, int meses = 0)
        {
            // Builds the Aceitas path with Program.DATAFOLDER, then swaps the current month's
            // "MM-yyyy" text for that of meses months later. For meses -1 the file lands in last
            // month's folder. Nothing changes if DATAFOLDER does not contain the current month's
            // text.
            return ("C:\\Repositorio NFE\\Aceitas\\" + Program.DATAFOLDER + numero + sufixo).Replace(DateTime.Now.ToString("MM-yyyy"), DateTime.Now.AddMonths(meses).ToString("MM-yyyy"));
        }

        // ---------- GoStatus ----------

        static string EmpresaG7(Func<string> rodar)
        {
            // Inserts a marker empresa row with g7 '0', runs the window and reads g7 back from
            // that row's id. MAX(id) picks the row just inserted. The finally deletes every row
            // with that name, even when the run throws.
            string id = null;
            try
            {
                Sql("INSERT INTO empresa (nome,g7) VALUES ('nfe-consultas 4100','0')");
                id = Sql("SELECT MAX(id) FROM empresa WHERE nome='nfe-consultas 4100'");
                rodar();
                return Sql("SELECT g7 FROM empresa WHERE id=?", id);
            }
            finally
            {
                Sql("DELETE FROM empresa WHERE nome='nfe-consultas 4100'");
            }
        }

        /// <summary>
        /// The status window is done once textBox1 shows a status line, an expired-certificate
        /// message, a failure or an exception.
        /// </summary>
        static bool StatusTerminou(Form f)
        {
            string t = f.Controls["textBox1"].Text;
            return t.Contains("STATUS:") || t.Contains("VENCIDO") || t.Contains("NAO FOI POSSIVEL") || t.Contains("Exception");
        }

        /// <summary>
        /// UF, MODONFE, the expected service URL and the state abbreviation printed in the status
        /// line; the second row uses Pernambuco's test service.
        /// </summary>
        [Theory]
        [InlineData("35", "2", "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfestatusservico4.asmx", "SP")]
        // Pernambuco's NF-e (model 0) test service, not its production one.
        [InlineData("26", "0", "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4", "PE")]
        public void GoStatusShowsTheServiceStatusOfTheStateAndFlagsEmpresa(string uf, string modo, string url, string sigla)
        {
            List<string> caixas = null;
            string g7 = EmpresaG7(() => { caixas = Abrir(Pfx, StatusTerminou, "GoStatus", "UFGLOBAL=" + uf, "AMBIENTENFE=2", "MODONFE=" + modo); return null; });
            // No message boxes, the chosen URL printed on its own line, the state's status line at
            // the end, and g7 turned from "0" to "1".
            Assert.Empty(caixas);
            Assert.Contains("\r\n" + url, Texto);
            Assert.EndsWith("STATUS:Serviço em Operacao no estado " + sigla, Texto);
            Assert.Equal("1", g7);
        }

        [Theory]
        [InlineData(-5, "CERTIFICADO VENCIDO", "0", "pt-BR")]
        // The expiry date is read in the machine's culture, whatever its layout.
        [InlineData(5, "STATUS:Serviço em Operacao no estado SP CERTIFICADO VAI VENCER EM BREVE! ATENCAO !!!!!", "1", "en-US")]
        public void GoStatusRefusesAnExpiredCertificateAndWarnsWithinTenDays(int dias, string fim, string g7Esperado, string cultura)
        {
            // CriarPfx is given -5 or 5: negative gives an already expired certificate, and 5
            // falls within the ten-day warning.
            string pfx = Ambiente.CriarPfx("status" + dias, dias);
            System.Globalization.CultureInfo antes = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The window is shown on this thread, so it reads the certificate date in this
            // culture. The finally restores the thread's culture even when the run fails.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultura);
            string g7;
            try
            {
                g7 = EmpresaG7(() => { Abrir(pfx, StatusTerminou, "GoStatus", "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=2"); return null; });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = antes;
            }
            Assert.EndsWith(fim, Texto);
            // The expired certificate replaces the whole text before the URL is chosen: no request.
            Assert.Equal(dias < 0, Texto == fim);
            // With an expired certificate g7 stays "0", while the warning still sets it to "1".
            Assert.Equal(g7Esperado, g7);
        }

        // ---------- GoProtocolo ----------

        [Fact]
        public void GoProtocoloStoresTheProtocolOfAnAuthorisedNoteByKey()
        {
            string chave = Chave("4110"), nfe;
            XmlDocument ret = Autorizar(chave, "1", out nfe);
            // The first cStat belongs to the batch reply and the second to the note's protocol,
            // which must be 100 for the note to count as authorised.
            Assert.Equal("100", ret.GetElementsByTagName("cStat")[1].InnerText);
            // Stored with an empty protocol, so GoProtocolo has one to fill in.
            Nota("4110", chave, "");
            List<string> caixas = null;
            // fim never ends the window here, so it closes itself. Ambiente.Pedidos collects the
            // requests made during the run, expected to be a single POST to the protocol query
            // service.
            string[] pedidos = Ambiente.Pedidos(() => caixas = Abrir(Pfx, f => false, "GoProtocolo", "UFGLOBAL=35", "AMBIENTENFE=2", "CHAVEDEACCESSO=" + chave));
            // First box: the service reply containing the key. Second box: the confirmation that
            // cancelling may follow.
            Assert.Equal(2, caixas.Count);
            Assert.Contains("<chNFe>" + chave + "</chNFe>", caixas[0]);
            Assert.Equal("Protocolo recuperado, pode prosseguir para o cancelamento da nota!", caixas[1]);
            // The protocol stored on the note is the nProt of the authorisation reply.
            Assert.Equal(Tag(ret, "nProt"), Sql("SELECT nfe7protocolo FROM NF WHERE a1='4110'"));
            Assert.Contains(" POST homologacao.nfe.fazenda.sp.gov.br/ws/nfeconsultaprotocolo4.asmx -> 200", Assert.Single(pedidos));

            // The protocol cannot be stored: the database's error is shown.
            caixas = Abrir(Pfx, f => false, "GoProtocolo", "UFGLOBAL=35", "AMBIENTENFE=2", "CHAVEDEACCESSO=" + chave, "DEFAULTDSN=DSN=NENHUM;");
            // The DSN argument points at a name that does not exist, so the store fails and the
            // second box carries the database error. Dispose restores the DSN afterwards.
            Assert.Equal(3, caixas.Count);
            Assert.StartsWith("Error:", caixas[1]);
        }

        [Fact]
        public void GoProtocoloSaysAnUnknownKeyWasNotSentAndStoresNothing()
        {
            string chave = Chave("4111");
            Nota("4111", chave, "");
            // fim ends the window at the second box, read from Caixas, the list Abrir is filling.
            List<string> caixas = Abrir(Pfx, f => Caixas.Count == 2, "GoProtocolo", "UFGLOBAL=35", "AMBIENTENFE=2", "CHAVEDEACCESSO=" + chave);
            Assert.Equal("Está nota nao foi enviada a receita estadual por conter erros.", caixas.Last());
            // The column is still the "" that Nota inserted, not NULL, so nothing was written.
            Assert.Equal("", Sql("SELECT nfe7protocolo FROM NF WHERE a1='4111'"));
        }

        // ---------- GoRetRecepcao ----------

        [Fact]
        public void GoRetRecepcaoListsTheFieldsOfAReceipt()
        {
            string chave = Chave("4130"), nfe;
            // Asynchronous send, so the reply holds a receipt nRec instead of a protocol.
            XmlDocument ret = Autorizar(chave, "0", out nfe);
            string recibo = Tag(ret, "nRec");
            List<string> caixas = Abrir(Pfx, f => true, "GoRetRecepcao", "UFGLOBAL=35", "AMBIENTENFE=2", "RECIBONUMERO=" + recibo);
            Assert.Empty(caixas);
            // Empty entries are dropped, so each label line is one array item.
            string[] linhas = Texto.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Layout traced from the text: key, batch status 104, its reason and UF, then the
            // reception date.
            Assert.Equal(new[] { "Chave de Acesso:" + chave, "Status:104", "Resposta:Lote processado", "UF:35" }, linhas.Take(4));
            Assert.StartsWith("Data Recebimento:" + DateTime.Now.ToString("yyyy-MM-dd"), linhas[4]);
            // 13 is the length of "<DigestValue>", so dv points at the first character of the
            // digest inside the signed NFe.
            int dv = nfe.IndexOf("<DigestValue>") + 13;
            Assert.Equal("Digest Value NF-E processada:" + nfe.Substring(dv, nfe.IndexOf("</DigestValue>") - dv), linhas[5]);
            // A 15-digit protocol: "1352" followed by 11 digits.
            Assert.Matches("^Número do Protocolo:1352[0-9]{11}$", linhas[6]);
            Assert.Equal(new[] { "Status:100", "Motivo:Autorizado o uso da NF-e" }, linhas.Skip(7));
        }

        [Fact]
        public void GoRetRecepcaoShowsTheStatusOfAReceiptThePeTestServiceDoesNotKnow()
        {
            List<string> caixas = null;
            // A receipt number the Pernambuco test service has never issued, sent to its
            // ret-authorisation endpoint.
            string[] pedidos = Ambiente.Pedidos(() => caixas = Abrir(Pfx, f => true, "GoRetRecepcao", "UFGLOBAL=26", "AMBIENTENFE=2", "MODONFE=0", "RECIBONUMERO=261000000000001"));
            Assert.Empty(caixas);
            Assert.Contains(" POST nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4 -> 200", Assert.Single(pedidos));
            // None keeps the empty values, so the labels still line up even when the key and
            // protocol are blank.
            string[] linhas = Texto.Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(new[] { "Chave de Acesso:", "Status:106", "Resposta:Rejeicao: Recibo nao encontrado", "UF:26" }, linhas.Take(4));
            Assert.Equal(new[] { "Número do Protocolo:", "Status:", "Motivo:" }, linhas.Skip(6).Take(3));
        }

        // ---------- GoCancelar (NF-e event) ----------

        static List<string> Cancelar(string numero, string uf = "SP")
        {
            // Deletes the status file so its presence afterwards shows what this cancellation
            // wrote. UFGLOBAL stays 35 while UFGLOBALSTRING changes the state used for the event
            // time.
            File.Delete(Status);
            return Abrir(Pfx, f => false, "GoCancelar", "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=2", "GLOBALNUMBERNF=" + numero, "CNPJGLOBAL=12.345.678/0001-90", "UFGLOBALSTRING=" + uf);
        }

        /// <summary>Writes the authorised nfeProc of the note into the month's folder (meses from this month).</summary>
        static void Autorizado(string numero, string nfe, int meses = 0)
        {
            // Deletes this month's authorised file and the target month's cancelled file, then
            // writes the nfeProc into the target month only. With meses -1 the current folder
            // holds no copy.
            File.Delete(Repositorio(numero, "_autorizado.xml"));
            File.Delete(Repositorio(numero, "_cancelado.xml", meses));
            // The protNFe has an empty infProt; only the NFe inside is taken from the note.
            File.WriteAllText(Repositorio(numero, "_autorizado.xml", meses), "<?xml version=\"1.0\" encoding=\"utf-8\"?><nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">" + nfe + "<protNFe versao=\"4.00\"><infProt /></protNFe></nfeProc>");
        }

        [Theory]
        [InlineData("4120", 0, "SP")]
        // The authorised XML found in last month's folder; Ceará is on Brasília's time (-03:00).
        [InlineData("4123", -1, "CE")]
        public void GoCancelarCancelsAnAuthorisedNoteBySignedEvent(string numero, int meses, string uf)
        {
            // The note is authorised synchronously, so its nProt can be stored before cancelling.
            string chave = Chave(numero), nfe;
            XmlDocument ret = Autorizar(chave, "1", out nfe);
            Nota(numero, chave, Tag(ret, "nProt"));
            Autorizado(numero, nfe, meses);
            string logs = "c:\\Dordavio Smartoffice\\0logs.txt";
            // Remembers the log's length so only the text this run appends is searched for the
            // event time.
            int inicio = File.Exists(logs) ? File.ReadAllText(logs).Length : 0;
            List<string> caixas = Cancelar(numero, uf);
            // The event's dhEvento carries the -03:00 offset for both SP and CE.
            Assert.Contains("-03:00</dhEvento>", File.ReadAllText(logs).Substring(inicio));
            Assert.Equal(new[] { "Lote de Evento Processado 135 Evento registrado e vinculado a NF-e" }, caixas);
            Assert.Equal("Cancelada", Sql("SELECT j8 FROM NF WHERE a1=?", numero));
            // After cancelling, nfe4 holds 128 and the protocol column holds the event's protocol,
            // not the authorisation's.
            Assert.Equal("128", Sql("SELECT nfe4 FROM NF WHERE a1=?", numero));
            string protEvento = Sql("SELECT nfe7protocolo FROM NF WHERE a1=?", numero);
            Assert.NotEqual(Tag(ret, "nProt"), protEvento);
            XmlDocument cancelado = new XmlDocument();
            cancelado.Load(Repositorio(numero, "_cancelado.xml", meses));
            Assert.Equal(chave, Tag(cancelado, "chNFe"));
            Assert.Equal(protEvento, Tag(cancelado, "nProt"));
            // The cancelled file keeps the digVal returned at authorisation.
            Assert.Equal(Tag(ret, "digVal"), Tag(cancelado, "digVal"));
            // A successful cancellation writes nothing to the status file.
            Assert.False(File.Exists(Status));
        }

        [Fact]
        public void GoCancelarShowsTheRejectionOfAnUnknownKeyAndChangesNothing()
        {
            // The key was never authorised and the NFe is bare, so the service answers with
            // rejection 217.
            string chave = Chave("4121"), nfe = "<NFe><infNFe /></NFe>";
            Nota("4121", chave, "135260000000001");
            Autorizado("4121", nfe);
            List<string> caixas = Cancelar("4121");
            // The rejection is shown prefixed with "PROBLEMA NO CANCELAMENTO:", and the note stays
            // 'Processada' with no cancelled file.
            Assert.Equal(new[] { "PROBLEMA NO CANCELAMENTO:Lote de Evento Processado 217 Rejeicao: NF-e nao consta na base de dados da SEFAZ" }, caixas);
            Assert.Equal("Processada", Sql("SELECT j8 FROM NF WHERE a1='4121'"));
            Assert.False(File.Exists(Repositorio("4121", "_cancelado.xml")));
        }

        [Fact]
        public void GoCancelarWithoutTheAuthorisedXmlWritesWhyAndSendsNothing()
        {
            Nota("4122", Chave("4122"), "135260000000001");
            // Removes the authorised file from this month's folder, the Aceitas root and last
            // month's folder, so it cannot be found anywhere. The message names the root path.
            foreach (string s in new[] { Repositorio("4122", "_autorizado.xml"), "C:\\Repositorio NFE\\Aceitas\\4122_autorizado.xml",
                Repositorio("4122", "_autorizado.xml", -1) })
            {
                File.Delete(s);
            }
            File.Delete(Status);
            // The window keeps running after writing the message, so fim closes it once textBox1
            // reports the file missing.
            List<string> caixas = Abrir(Pfx, f => f.Controls["textBox1"].Text.Contains("nao foi encontrado"), "GoCancelar", "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=2", "GLOBALNUMBERNF=4122");
            Assert.Empty(caixas);
            Assert.Equal("O arquivo referente a nota autorizada nao foi encontrado no repositorio! Caminho:C:\\Repositorio NFE\\Aceitas\\4122_autorizado.xml", File.ReadAllText(Status).Trim());
            Assert.Equal("Processada", Sql("SELECT j8 FROM NF WHERE a1='4122'"));

            // The file is there but the note is not in NF: the read's error is written, nothing is
            // sent and the window closes itself.
            Sql("DELETE FROM NF WHERE a1='4124'");
            // 4124 has its authorised file but no NF row, so the failure comes from reading the
            // note.
            Autorizado("4124", "<NFe><infNFe /></NFe>");
            string[] pedidos = Ambiente.Pedidos(() => caixas = Cancelar("4124"));
            Assert.Empty(caixas);
            Assert.StartsWith("Error:", File.ReadAllText(Status));
            Assert.Empty(pedidos);
        }
    }
}
