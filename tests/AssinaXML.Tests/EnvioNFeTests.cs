/*
 * Exercises sending an NF-e through Form1 and the receipt poll in AtualizarDB against the
 * homologation authorisation service. Each test inserts NF rows through Inserir, which remembers
 * them for deletion, and writes a freshly keyed, signed NFe file with NotaAssinada. It then runs
 * Program.Main or a window from Program.CriarJanela while Vigiar or Ambiente.Mostrar keeps the UI
 * moving. Finally it reads the row back with Nota and checks the written nfeProc with
 * ConfereNfeProc. The constructor points both registry keys at one PFX. Dispose writes back every
 * public static of Program captured at construction and deletes the inserted rows.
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
    /// NF-e sent by Form1 to the state service (FORCARNFE55=255) and the receipt poll of
    /// AtualizarDB (GOICEMAN -> GETINFO) that records the authorisation and writes the nfeProc.
    /// Notes 4200..4299 of NF.
    /// </summary>
    public class EnvioNFeTests : IDisposable
    {
        const string Autorizado = "Autorizado o uso da NF-e";
        /// <summary>
        /// One generator shared by all draws, so keys made in quick succession still differ.
        /// </summary>
        static readonly Random Sorteio = new Random();
        /// <summary>
        /// Captured when the instance is built (xUnit makes one per test), before any arguments are
        /// parsed, so Dispose can undo what Main and CriarJanela set.
        /// </summary>
        readonly Dictionary<FieldInfo, object> programa = typeof(Program).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => f.GetValue(null));
        /// <summary>
        /// Every a1 passed to Inserir; Dispose deletes these rows even when the test failed.
        /// </summary>
        readonly List<string> notas = new List<string>();
        readonly string pfx;

        public EnvioNFeTests()
        {
            string pasta = Ambiente.Pasta; // the run folder becomes the working folder
            pfx = Ambiente.CriarPfx("nfe-envio", 30);
            // Form1 reads the certificate from the DoctorFood key, AtualizarDB.GETINFO from JalleNia.
            foreach (string chave in new[] { "DoctorFood", "JalleNia" })
            {
                RegistryKey reg = Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio " + chave);
                reg.SetValue("CER1", "nfe-envio");
                reg.SetValue("CER2", "1");
                reg.SetValue("CERPATH", pfx);
                reg.SetValue("CERPASS", "1234");
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<FieldInfo, object> campo in programa)
            {
                campo.Key.SetValue(null, campo.Value);
            }
            foreach (string a1 in notas)
            {
                Sql("DELETE FROM NF WHERE a1=?", a1);
            }
        }

        /// <summary>
        /// The ODBC provider binds parameters by position in the order added, so the name "p" is
        /// never used to match a marker.
        /// </summary>
        static void Sql(string sql, params object[] valores)
        {
            using (OdbcConnection con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                using (OdbcCommand cmd = new OdbcCommand(sql, con))
                {
                    foreach (object valor in valores)
                    {
                        cmd.Parameters.AddWithValue("p", valor);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The a1 is recorded before the delete and insert, so a failing insert still gets cleaned
        /// up. tipo goes to TipoNFE and recibo to nfe3.
        /// </summary>
        void Inserir(string a1, string j8, int tipo, string recibo = "", string xml = "")
        {
            notas.Add(a1);
            Sql("DELETE FROM NF WHERE a1=?", a1);
            Sql("INSERT INTO NF (a1,a3,j8,TipoNFE,nfe3,xml) VALUES (?,'Saida',?,?,?,?)", a1, j8, tipo, recibo, xml);
        }

        /// <summary>
        /// Returns the first row for a1 as column-name-to-text, with NULL turned into "" so tests
        /// compare to "". Fails naming the note when no row exists.
        /// </summary>
        static Dictionary<string, string> Nota(string a1)
        {
            using (OdbcConnection con = new OdbcConnection("DSN=JALLENIA;"))
            {
                con.Open();
                OdbcCommand cmd = new OdbcCommand("SELECT j8,a25,xml,nfe3,nfe4,nfe5,nfe6,nfe7protocolo FROM NF WHERE a1=?", con);
                cmd.Parameters.AddWithValue("a1", a1);
                using (OdbcDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read(), "nota " + a1);
                    return Enumerable.Range(0, r.FieldCount).ToDictionary(i => r.GetName(i), i => r.IsDBNull(i) ? "" : r.GetString(i));
                }
            }
        }

        /// <summary>
        /// Writes an NFe 4.00 numbered nNF, signed on infNFe, as "C:\Repositorio NFE\nNF_assinado.xml"
        /// (the name AtualizarDB copies to Aceitas); a new random cNF keeps the key new for the
        /// server; the key holds "999" only when com999 asks for it. Returns the file name and the
        /// access key.
        /// </summary>
        string NotaAssinada(string nNF, out string chave, string alterar = null, bool com999 = false)
        {
            do
            {
                // Without com999 the cNF is 8 digits from 1 to 8, so it never contains a 9. With
                // com999 it is "999" plus 5 such digits.
                string cNF = (com999 ? "999" : "") + new string(Enumerable.Range(0, com999 ? 5 : 8).Select(i => (char)('1' + Sorteio.Next(8))).ToArray());
                // 43 digits so far; cNF sits at index 35, where the Substring below takes it back.
                chave = "35" + DateTime.Now.ToString("yyMM") + "12345678000195" + "55" + "001" + nNF.PadLeft(9, '0') + "1" + cNF;
                int soma = 0;
                // Modulo-11 check digit: digits are weighted 2 to 9 from the right, the weights
                // restart at 2 after 9, and everything is summed.
                for (int i = chave.Length - 1, peso = 2; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                {
                    soma += (chave[i] - '0') * peso;
                }
                // A remainder of 0 or 1 gives "0"; otherwise the digit is 11 minus the remainder,
                // for example 7 gives 4.
                chave += soma % 11 < 2 ? "0" : (11 - soma % 11).ToString();
            }
            while (chave.Contains("999") != com999);
            // dhEmi is the local clock with a fixed -03:00 offset.
            string xml = "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infNFe Id=\"NFe" + chave + "\" versao=\"4.00\"><ide><cUF>35</cUF><cNF>" + chave.Substring(35, 8)
                + "</cNF><natOp>VENDA</natOp><mod>55</mod><serie>1</serie><nNF>" + nNF + "</nNF><dhEmi>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "-03:00</dhEmi><tpNF>1</tpNF><tpAmb>2</tpAmb></ide>"
                + "<emit><CNPJ>12345678000195</CNPJ><xNome>EMPRESA TESTE</xNome></emit><total><ICMSTot><vNF>10.00</vNF></ICMSTot></total></infNFe></NFe>";
            AssinaturaDigital assinatura = new AssinaturaDigital();
            Assert.Equal(0, assinatura.Assinar(xml, "infNFe", new X509Certificate2(pfx, "1234")));
            // Drops any text before the NFe element; the file then gets its own UTF-8 declaration.
            string assinado = assinatura.XMLStringAssinado.Substring(assinatura.XMLStringAssinado.IndexOf("<NFe"));
            string arquivo = "C:\\Repositorio NFE\\" + nNF + "_assinado.xml";
            // alterar changes the emitter name after signing, so the digest no longer matches and
            // the service rejects the signature.
            File.WriteAllText(arquivo, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + (alterar == null ? assinado : assinado.Replace("EMPRESA TESTE", alterar)));
            // Removes any earlier authorised file, so a later check reads only what this run
            // writes.
            File.Delete(AutorizadoXml(nNF));
            return arquivo;
        }

        static string AutorizadoXml(string nNF)
        {
            return "C:\\Repositorio NFE\\Aceitas\\" + Program.DATAFOLDER + nNF + "_autorizado.xml";
        }

        /// <summary>Checks the nfeProc written for the note: the signed NFe plus its protNFe.</summary>
        static void ConfereNfeProc(string nNF, Dictionary<string, string> nota, string chave)
        {
            XmlDocument proc = new XmlDocument();
            proc.Load(AutorizadoXml(nNF));
            Assert.Equal("nfeProc", proc.DocumentElement.LocalName);
            // The nfeProc must hold exactly two child elements, NFe then protNFe, in that order.
            Assert.Equal(new[] { "NFe", "protNFe" }, proc.DocumentElement.ChildNodes.OfType<XmlElement>().Select(e => e.LocalName));
            Assert.Equal("NFe" + chave, ((XmlElement)proc.GetElementsByTagName("infNFe")[0]).GetAttribute("Id"));
            Assert.Equal(chave, proc.GetElementsByTagName("chNFe")[0].InnerText);
            // The nProt in the file must equal the protocol recorded on the note.
            Assert.Equal(nota["nfe7protocolo"], proc.GetElementsByTagName("nProt")[0].InnerText);
            Assert.Equal("100", proc.GetElementsByTagName("cStat")[0].InnerText);
        }

        /// <summary>
        /// Runs what opens the windows (the start, or one window shown modally) while a timer
        /// answers each message box with its first button, keeping its text, and closes what is
        /// still open after the time limit.
        /// </summary>
        static int Vigiar(List<string> caixas, int segundos, Func<int> abrir)
        {
            // The timer only ticks while abrir runs a message loop, such as Main's or
            // ShowDialog's. Boxes are closed directly, and after the limit every open form is
            // closed on each tick.
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form caixa = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (caixa != null)
                {
                    caixas.Add((string)caixa.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caixa));
                    caixa.Close();
                }
                else if (DateTime.Now > limite)
                {
                    // Copies the list first, because closing a form changes Application.OpenForms
                    // during enumeration.
                    foreach (Form aberto in Application.OpenForms.Cast<Form>().ToList())
                    {
                        aberto.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                return abrir();
            }
            finally
            {
                // Stopped even when abrir throws, so no tick runs into the next test.
                timer.Stop();
            }
        }

        [Fact]
        public void Form1SendsTheNoteThenTheStartRecordsTheAuthorisationAndWritesTheNfeProc()
        {
            Inserir("4200", "Em Digitação", 3);
            // The digits 999 in the key are no service failure.
            string arquivo = NotaAssinada("4200", out string chave, com999: true);

            // Main runs the whole flow in one call: Form1 sends the file named in GLOBALNAME, then
            // AtualizarDB polls. Its return value is compared below.
            int saida = Vigiar(new List<string>(), 60, () => Program.Main(new[] { "Form1", "FORCARNFE55=255", "ENVIARMODE=255", "GLOBALNAME=" + arquivo, "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=3" }));

            // AtualizarDB was opened for this note (not in its poll-every-note mode) and wrote the file.
            Assert.Equal("4200", Program.GLOBALNAME);
            Assert.Equal(333, saida);
            Dictionary<string, string> nota = Nota("4200");
            Assert.Equal("Processada", nota["j8"]);
            Assert.Equal("100", nota["nfe4"]);
            Assert.Equal(Autorizado, nota["nfe5"]);
            Assert.Equal(chave, nota["nfe6"]);
            Assert.NotEqual("", nota["nfe7protocolo"]);
            // After authorisation nfe3, which held the receipt, holds the protocol.
            Assert.Equal(nota["nfe7protocolo"], nota["nfe3"]);
            // xml keeps the service's reply, including the batch status 104.
            Assert.Contains("<cStat>104</cStat>", nota["xml"]);
            ConfereNfeProc("4200", nota, chave);
        }

        [Fact]
        public void ANoteWhoseSignatureTheServiceRejectsShowsTheReasonAndIsNotAuthorised()
        {
            Inserir("4201", "Em Digitação", 3);
            // The file is signed and then altered, so the service returns 297 and Main returns
            // 6680.
            string arquivo = NotaAssinada("4201", out string chave, "EMPRESA ALTERADA");
            List<string> caixas = new List<string>();

            int saida = Vigiar(caixas, 60, () => Program.Main(new[] { "Form1", "FORCARNFE55=255", "ENVIARMODE=255", "GLOBALNAME=" + arquivo, "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=3" }));

            Assert.Equal(6680, saida);
            // Exactly one box, carrying the service's reason.
            Assert.Equal(new[] { "Rejeicao: Assinatura difere do calculado" }, caixas);
            Assert.Equal(0, Program.JAFOIAUTORIZADO);
            Dictionary<string, string> nota = Nota("4201");
            // The reply is kept on the note, which is marked sent, but no protocol is recorded.
            Assert.Equal("Enviada", nota["j8"]);
            Assert.Contains("<cStat>297</cStat>", nota["xml"]);
            // No receipt or protocol is recorded in nfe3, and no nfeProc is written.
            Assert.Equal("", nota["nfe3"]);
            Assert.False(File.Exists(AutorizadoXml("4201")));
        }

        [Fact]
        public void TheStatusCheckRefusesANoteAlreadySentAndSendsOneBeingTyped()
        {
            // 4202 starts as already 'Enviada' with xml "antes". The check must leave all three
            // fields untouched.
            Inserir("4202", "Enviada", 3, "", "antes");
            Inserir("4203", "Em Digitação", 3);
            foreach (string a1 in new[] { "4202", "4203" })
            {
                // Builds the window with GLOBALNUMBERNF, so the status of that row decides between
                // refusing and sending.
                Form form = Program.CriarJanela(new[] { "Form1", "FORCARNFE55=255", "GLOBALNUMBERNF=" + a1, "GLOBALNAME=" + NotaAssinada(a1, out string chave), "UFGLOBAL=35", "AMBIENTENFE=2", "MODONFE=3" });
                Ambiente.Mostrar(form, null, 30);
                // The log text is read from the form's first TextBox.
                string texto = form.Controls.OfType<TextBox>().First().Text;
                if (a1 == "4202")
                {
                    Assert.Contains("Esta nota já foi enviada! Sincronize com a receita!(1)", texto);
                    Assert.Equal(0, Program.ENVIOUSUCESSO);
                    Assert.Equal(0, Program.JAFOIAUTORIZADO);
                    Dictionary<string, string> recusada = Nota(a1);
                    Assert.Equal(new[] { "Enviada", "antes", "" }, new[] { recusada["j8"], recusada["xml"], recusada["nfe3"] });
                }
                else
                {
                    Assert.Contains("Nota fiscal número 4203 carregada...", texto);
                    // A successful send sets both flags to 255, and JAFOIAUTORIZADOXML holds the
                    // reply containing the key.
                    Assert.Equal(255, Program.ENVIOUSUCESSO);
                    Assert.Equal(255, Program.JAFOIAUTORIZADO);
                    Assert.Contains(chave, Program.JAFOIAUTORIZADOXML);
                    // Form1 keeps the note number it loaded in NUMERONOTAOBROVO.
                    Assert.Equal("4203", ((Form1)form).NUMERONOTAOBROVO);
                    Dictionary<string, string> enviada = Nota(a1);
                    Assert.Equal("Enviada", enviada["j8"]);
                    Assert.NotEqual("", enviada["nfe3"]);
                }
            }
        }

        [Fact]
        public void ThePollRecordsTheAuthorisationOfAReceiptAndWritesTheNfeProc()
        {
            string arquivo = NotaAssinada("4204", out string chave);
            XmlDocument lote = new XmlDocument { PreserveWhitespace = true };
            // Sends the signed file asynchronously here instead of through Form1, so only the poll
            // is under test. The batch takes the text from the NFe element on.
            lote.LoadXml("<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><idLote>1</idLote><indSinc>0</indSinc>" + File.ReadAllText(arquivo).Substring(File.ReadAllText(arquivo).IndexOf("<NFe")) + "</enviNFe>");
            NFeAutorizacao4.NFeAutorizacao4 servico = new NFeAutorizacao4.NFeAutorizacao4();
            servico.Url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeautorizacao4.asmx";
            servico.ClientCertificates.Add(new X509Certificate2(pfx, "1234"));
            servico.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            XmlNode recebido = servico.nfeAutorizacaoLote(lote.DocumentElement);
            // 103 means the batch was received. Its nRec is stored in nfe3 of a row with TipoNFE
            // 0.
            Assert.Equal("103", recebido["cStat"].InnerText);
            Inserir("4204", "Enviada", 0, recebido["infRec"]["nRec"].InnerText);

            // AtualizarDB opened for the one note named in GLOBALNAME.
            Form form = Program.CriarJanela(new[] { "AtualizarDB", "GLOBALNAME=4204", "MODONFE=0", "UFGLOBAL=35", "AMBIENTENFE=2" });
            Ambiente.Mostrar(form, null, 40);

            Dictionary<string, string> nota = Nota("4204");
            Assert.Equal("Processada", nota["j8"]);
            Assert.Equal("100", nota["nfe4"]);
            Assert.Equal(Autorizado, nota["nfe5"]);
            Assert.Equal(chave, nota["nfe6"]);
            Assert.StartsWith("135", nota["nfe7protocolo"]);
            // The poll sets ENVIOUSUCESSO to the same 333 that Main returned in the first test.
            Assert.Equal(333, Program.ENVIOUSUCESSO);
            ConfereNfeProc("4204", nota, chave);
        }

        [Fact]
        public void ThePollMarksANoteWithoutReceiptAndRecordsTheRejectionOfAnUnknownReceipt()
        {
            // 4205 has no receipt, and 4206 has a receipt number the service does not know.
            Inserir("4205", "Enviada", 0);
            Inserir("4206", "Enviada", 0, "351000000000001");
            // Writing 4206's signed file also deletes any authorised file, so the check below sees
            // only this run.
            NotaAssinada("4206", out string chave);
            List<string> caixas = new List<string>();
            foreach (string a1 in new[] { "4205", "4206" })
            {
                Form form = Program.CriarJanela(new[] { "AtualizarDB", "GLOBALNAME=" + a1, "MODONFE=0", "UFGLOBAL=35", "AMBIENTENFE=2" });
                // Each window is shown modally inside Vigiar, so its message boxes are closed and
                // counted.
                Vigiar(caixas, 40, () => { form.ShowDialog(); return 0; });
            }

            // No receipt: put back to 'Enviada' with the marker, for the next poll.
            Dictionary<string, string> semRecibo = Nota("4205");
            Assert.Equal(new[] { "Enviada", "0", "NOTA SEM RECIBO" }, new[] { semRecibo["j8"], semRecibo["a25"], semRecibo["xml"] });
            // A receipt the service does not know: the rejection is recorded, no authorisation.
            Dictionary<string, string> desconhecido = Nota("4206");
            Assert.Equal(new[] { "Processada", "106", "Rejeicao: Recibo nao encontrado", "", "" },
                new[] { desconhecido["j8"], desconhecido["nfe4"], desconhecido["nfe5"], desconhecido["nfe6"], desconhecido["nfe7protocolo"] });
            // Across both windows exactly one box was shown.
            Assert.Single(caixas);
            Assert.False(File.Exists(AutorizadoXml("4206")));

            // A database that cannot be reached: the error is written and the window still ends.
            File.Delete("c:\\dordavio smartoffice\\assinaxml.txt");
            // An unknown DSN makes the database unreachable. The window must dispose itself and
            // write an "Error:" line to the status file.
            Form semBanco = Program.CriarJanela(new[] { "AtualizarDB", "GLOBALNAME=4206", "MODONFE=0", "DEFAULTDSN=DSN=NENHUM;" });
            Vigiar(caixas, 40, () => { semBanco.ShowDialog(); return 0; });
            Assert.True(semBanco.IsDisposed);
            Assert.StartsWith("Error:", File.ReadAllText("c:\\dordavio smartoffice\\assinaxml.txt"));
        }
    }
}
