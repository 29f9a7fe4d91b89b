/*
 * Runs the SAT window's jobs end to end through the real start code. Usar opens the window modally
 * and runs two timers inside its message loop: one answers every message box and the other plays
 * the test's steps. Clicar, Abrir and Enviar act on menus and forms during those steps and collect
 * the message box texts that each click produced. Sale tests call Livre first, because the device
 * library keeps one sale state for the whole process. Results are checked in the XML files and
 * print files that appear in the run folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using DarumaFramework_SAT;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// The SAT window's jobs, run as a user runs them: the window is made and shown by the start's
    /// own code, its menu items and method forms are clicked, and each message box is read and
    /// answered. DarumaFramework.dll is the C stand-in, whose state lives for the whole process,
    /// so each sale test first brings the device back to a free state.
    /// </summary>
    public class SatTests
    {
        /// <summary>
        /// The exact text of a success box; the tests compare whole lists of box texts against
        /// repeats of it.
        /// </summary>
        const string Ok = "[1] - Método executado com sucesso";
        const string ForaDeSequencia = "[-4] - Fora de sequência: o cupom não está na fase que o método exige";

        [Fact]
        public void VersionIsShownAtStart()
        {
            Usar(sat => Assert.Equal("DFW VERSÃO: 01.00.00", sat.Controls.Find("lblVersao", true).Single().Text));
        }

        [Fact]
        public void CFeSaleThroughTheEmissionForms()
        {
            // Livre must run before the window opens, since aCFeAbrir below is refused while an
            // earlier test still holds a sale open.
            Livre();
            // Only the bytes that this sale appends to the print file are compared below, so
            // receipts printed by earlier tests cannot match by accident.
            string cupom = Novo("sat_impressao.txt", () => Usar(sat =>
            {
                var textos = new List<string>();
                // Each Enviar returns the boxes from one form, so ten calls with one success box
                // each give the ten Ok texts asserted at the end.
                textos.AddRange(Enviar(sat, "aCFeAbrir", "txtCPF=12345678909", "txtNome=Maria da Silva", "txtEndereco=Rua A, 10"));
                textos.AddRange(Enviar(sat, "aCFeVender", "txtQuantidade=2,000", "txtPrecoUnitario=10,00", "txtValorDescAcresc=1,00", "txtCodigoItem=111", "txtDescricaoItem=Arroz"));
                textos.AddRange(Enviar(sat, "aCFeVender", "txtPrecoUnitario=5,50", "txtCodigoItem=222", "txtDescricaoItem=Feijão"));
                // Cancels item 2, the only one sold at 5,50, so it must be absent from the XML and
                // from the receipt.
                textos.AddRange(Enviar(sat, "aCFeCancelarItem", "txtNumeroItem=2"));
                textos.AddRange(Enviar(sat, "aCFeVender", "txtPrecoUnitario=3,00", "txtCodigoItem=333", "txtDescricaoItem=Café"));
                // The 2,00 given at totalizing becomes vDescSubtot: item 1 is 2 × 10,00 − 1,00 =
                // 19,00, item 3 is 3,00, so 22,00 − 2,00 gives vCFe 20,00.
                textos.AddRange(Enviar(sat, "aCFeTotalizar", "txtValorDescAcresc=2,00"));
                textos.AddRange(Enviar(sat, "aCFeEfetuarPagamento", "txtValor=50,00"));
                // Cancelling the 50,00 payment leaves 25,00 as the only payment, which is why
                // there is a single MP element and change of 25,00 − 20,00 = 5,00.
                textos.AddRange(Enviar(sat, "aCFeCancelarFormaPagamento", "txtValor=50,00"));
                textos.AddRange(Enviar(sat, "aCFeEfetuarPagamento", "txtValor=25,00"));
                textos.AddRange(Enviar(sat, "tCFeEncerrar", "txtMensagem=Volte sempre"));
                Assert.Equal(Enumerable.Repeat(Ok, 10), textos);
            }));

            XElement cfe = UltimoCFe();
            Assert.Equal("12345678909 Maria da Silva", (string)cfe.Descendants("CPF").Single() + " " + (string)cfe.Descendants("xNome").Single());
            // Item 3 has no discount, so Valores fills vDesc with "" and the joined text has two
            // spaces between 3.00 and 3.00; items keep their numbers 1 and 3 after item 2 is
            // cancelled.
            Assert.Equal(new[] { "1 Arroz 20.00 1.00 19.00", "3 Café 3.00  3.00" },
                cfe.Descendants("det").Select(d => d.Attribute("nItem").Value + " " + Valores(d.Element("prod"), "xProd", "vProd", "vDesc", "vItem")));
            Assert.Equal("2.00 20.00 Dinheiro 25.00 5.00 Volte sempre", Valores(cfe, "vDescSubtot", "vCFe", "cMP", "vMP", "vTroco", "infCpl"));
            Assert.Single(cfe.Descendants("MP"));
            // Every expected line ends in "\n", so a match must be a whole receipt line ending,
            // not just any text inside a longer line.
            foreach (string linha in new[] { "Endereco: Rua A, 10", "001 111 Arroz", "003 333 Café", "DESCONTO R$ -2,00", "TOTAL R$ 20,00", "Dinheiro R$ 25,00", "TROCO R$ 5,00", "Volte sempre", "CHAVE: " + cfe.Element("infCFe").Attribute("Id").Value })
            {
                Assert.Contains(linha + "\n", cupom);
            }
            Assert.DoesNotContain("Feijão", cupom);
        }

        [Fact]
        public void CFSaleThroughTheNonEFormsWithTheirDefaults()
        {
            Livre();
            string cupom = Novo("sat_impressao.txt", () => Usar(sat =>
                Assert.Equal(Enumerable.Repeat(Ok, 5), new[] { "aCFAbrir", "aCFVender", "aCFTotalizar", "aCFEfetuarPagamento", "tCFEncerrar" }.SelectMany(m => Enviar(sat, m)))));

            // With the form defaults, a 1,00 sale paid with 10,00 gives change of 9,00.
            Assert.Equal("Produto Teste 1.00 Dinheiro 10.00 9.00 Obrigado, volte sempre!", Valores(UltimoCFe(), "xProd", "vCFe", "cMP", "vMP", "vTroco", "infCpl"));
            Assert.Contains("TROCO R$ 9,00\n", cupom);
        }

        [Fact]
        public void CancelAndReprintTheLastCFe()
        {
            // Emitir issues a sale through the library alone, so the window below starts with a
            // finished CF-e to reprint and cancel.
            string chave = Emitir();
            Usar(sat =>
            {
                Assert.Contains("*** REIMPRESSAO ***\n", Novo("sat_impressao.txt", () => Assert.Equal(new[] { Ok }, Clicar(Menu(sat, "iReimprimirUltimoCFe")))));
                Assert.Contains("CHAVE DO CUPOM CANCELADO: " + chave, Novo("sat_impressao.txt", () => Assert.Equal(new[] { Ok }, Clicar(Menu(sat, "tCFeCancelar")))));
                // The cancel file is named by the same number Info("2") returns, and its chCanc
                // must be the key of the sale that was cancelled.
                Assert.Equal(chave, XDocument.Load("CFeCanc_" + Info("2") + ".xml").Root.Element("infCFe").Attribute("chCanc").Value);
                // A second cancel right after the first is refused with -7, because the last CF-e
                // is already cancelled.
                Assert.Equal(new[] { "[-7] - Nenhum CF-e emitido para esta operação" }, Clicar(Menu(sat, "tCFeCancelar")));

                chave = Emitir();
                // Swapping the character at index 46 for a different digit gives a key that
                // matches no issued CF-e, so the parametrized cancel must answer -5.
                Assert.Equal(new[] { "[-5] - Item ou forma de pagamento não encontrado" }, Enviar(sat, "tCFeCancelarParametrizado", "txtChaveAcesso=" + chave.Substring(0, 46) + (chave[46] == '0' ? "1" : "0")));
                Assert.Equal(new[] { Ok }, Enviar(sat, "tCFeCancelarParametrizado", "txtChaveAcesso=" + chave, "txtCPF=12345678909", "txtNome=João"));
                XElement canc = XDocument.Load("CFeCanc_" + Info("2") + ".xml").Root;
                Assert.Equal(chave + " 12345678909 João", canc.Element("infCFe").Attribute("chCanc").Value + " " + Valores(canc, "CPF", "xNome"));
            });
        }

        [Fact]
        public void ReturnsAndStatus()
        {
            Livre();
            Usar(sat =>
            {
                Assert.Equal(new[] { Ok }, Clicar(Menu(sat, "rVerificarComunicacao")));
                // The status box comes second, after the success box; its fields are separated by
                // '|', and the last field is either empty or "CFe" followed by 44 digits.
                List<string> status = Clicar(Menu(sat, "rConsultarStatus"));
                Assert.Equal(Ok, status[0]);
                Assert.Matches(@"^900000001\|ATIVO\|[^|]*\|LIVRE\|" + Info("2") + @"\|(CFe\d{44})?$", status[1]);
                Assert.Equal(new[] { Ok, "LIVRE" }, Enviar(sat, "rConsultaStatusEspecifico", "txtIndice=4"));
                Assert.Equal(new[] { Ok, Info("2") }, Enviar(sat, "rInfoEstendida", "txtIndice=2"));
                string copia = Path.Combine(Ambiente.Pasta, "sat_copia_seguranca.txt");
                // The file is deleted first so the later read sees only what this query wrote.
                File.Delete(copia);
                Assert.Equal(new[] { Ok, "Arquivo está no diretório: " + copia }, Clicar(Menu(sat, "rConsultarArqCopSeguranca")));
                Assert.StartsWith("COPIA DE SEGURANCA SAT 900000001\nCF-e emitidos: " + Info("2") + "\n", File.ReadAllText(copia));
            });
        }

        [Fact]
        public void ConfigurationDefaultsFormsAndDualPort()
        {
            Usar(sat =>
            {
                // A value is stored first so the test can see that answering No leaves it
                // unchanged while answering Yes overwrites it.
                Assert.Equal(new[] { Ok }, Enviar(sat, "regAlterarValor", "txtValor=99999999999999"));
                List<string> nao = Clicar(Menu(sat, "Usar valores default para teste"), DialogResult.No);
                Assert.StartsWith("A configuração atende os testes com emulador", nao[0]);
                Assert.Equal("Não vai configurar", nao[1]);
                Assert.Equal(new[] { Ok, "99999999999999" }, Enviar(sat, "regRetornarValor"));

                // With Yes, the second box is the success of the write, and afterwards the
                // defaults read back.
                Assert.Equal(Ok, Clicar(Menu(sat, "Usar valores default para teste"), DialogResult.Yes)[1]);
                Assert.Equal(new[] { Ok, "11111111111111" }, Enviar(sat, "regRetornarValor"));
                Assert.Equal(new[] { Ok, "12345678" }, Enviar(sat, "regRetornarValor", "txtChave=CONFIGURACAO\\codigoDeAtivacao"));
                string signAC = "11111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111111"
                    + "2222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111"
                    + "11122222222222222111111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111";
                Assert.Equal(new[] { Ok, signAC }, Enviar(sat, "regRetornarValor", "txtChave=IDENTIFICACAO_CFE\\signAC"));
                Assert.Equal(new[] { Ok }, Enviar(sat, "tCFeAssociarAssinatura"));

                // The dual-port query prints to its own file, and only the line appended by this
                // click is compared.
                Assert.Equal("PORTA: USB VELOCIDADE: 115200\n", Novo("dual_impressao.txt", () => Assert.Equal(new[] { Ok }, Clicar(Menu(sat, "eBuscarPortaVelocidade_DUAL")))));
            });
        }

        [Fact]
        public void ErrorsOutOfOrderUnknownKeyMissingItemShortPayment()
        {
            // Livre runs again in finally because this test leaves a sale open and underpaid,
            // which would otherwise block the next sale test.
            Livre();
            try
            {
                Usar(sat =>
                {
                    // With no sale open, selling is refused as out of sequence.
                    Assert.Equal(new[] { ForaDeSequencia }, Enviar(sat, "aCFeVender"));
                    // An unknown key still shows a second, empty box for the value that was read.
                    Assert.Equal(new[] { "[-3] - Chave não encontrada na configuração", "" }, Enviar(sat, "regRetornarValor", "txtChave=NAO\\EXISTE"));
                    Assert.Equal(new[] { Ok, Ok }, Enviar(sat, "aCFeAbrir").Concat(Enviar(sat, "aCFeVender")));
                    // The sale has one item, so item 5 is not found.
                    Assert.Equal(new[] { "[-5] - Item ou forma de pagamento não encontrado" }, Enviar(sat, "aCFeCancelarItem", "txtNumeroItem=5"));
                    Assert.Equal(new[] { Ok, Ok }, Enviar(sat, "aCFeTotalizar").Concat(Enviar(sat, "aCFeEfetuarPagamento", "txtValor=0,50")));
                    // After a payment, cancelling an item is refused because the sale is no longer
                    // in the selling phase.
                    Assert.Equal(new[] { ForaDeSequencia }, Enviar(sat, "aCFeCancelarItem"));
                    // The default sale total exceeds the 0,50 paid, so closing is refused with -6.
                    Assert.Equal(new[] { "[-6] - Pagamento não cobre o total do cupom" }, Enviar(sat, "tCFeEncerrar"));
                });
            }
            finally
            {
                Livre();
            }
        }

        [Fact]
        public void TestSaleFromTheTestsMenu()
        {
            Livre();
            Usar(sat =>
            {
                Form form = Abrir(sat, "Emissão Cupom Teste");
                // The test form reports in one box, and that box must repeat what the form writes
                // into txtResultado.
                List<string> textos = Clicar(form.Controls.Find("btnEnviar", true).Single());
                Assert.Equal(form.Controls.Find("txtResultado", true).Single().Text, textos.Single());
                // Six calls in the test run, each logged as "name: " followed by the success text.
                Assert.Equal(6, Regex.Matches(textos[0], ": " + Regex.Escape(Ok)).Count);
                Assert.Contains("tCFEncerrar_SAT_Daruma: " + Ok, textos[0]);
            });
            XElement cfe = UltimoCFe();
            Assert.Equal(new[] { "Produto Teste 1", "Produto Teste 2" }, cfe.Descendants("xProd").Select(x => x.Value));
            // Two test products totalling 21,00, paid with 50,00, give change of 29,00.
            Assert.Equal("21.00 50.00 29.00", Valores(cfe, "vCFe", "vMP", "vTroco"));
        }

        [Fact]
        public void CloseButtonEndsTheWindow()
        {
            Usar(sat =>
            {
                Form metodo = Abrir(sat, "aCFeAbrir");
                ((Button)sat.Controls.Find("btnFechar", true).Single()).PerformClick();
                Assert.True(sat.IsDisposed && metodo.IsDisposed);
                Assert.Empty(Application.OpenForms);
            });
            // Opening the window once more shows that a new window can still be made after one was
            // closed.
            VersionIsShownAtStart();
        }

        // ---------- helpers ----------

        static List<string> caixas;
        /// <summary>
        /// The answer given to Yes/No boxes; Clicar sets it before each click.
        /// </summary>
        static DialogResult resposta;

        /// <summary>
        /// Makes the SAT window through the start's code and shows it modally as the start does.
        /// While it runs, one timer answers every message box (into caixas) and another plays
        /// the user's steps once the window is up; then what is left open is closed. A box shown
        /// outside a click (such as a start-up error) fails the test.
        /// </summary>
        static void Usar(Action<Form> passos)
        {
            // The start code and the library read and write their files relative to the working
            // folder, so it is set to the run folder before the window is made.
            Directory.SetCurrentDirectory(Ambiente.Pasta);
            Form sat = AssinaXML.Program.CriarJanela(new[] { "DarumaFramework_Delphi_SAT" });
            var fora = new List<string>();
            // Until a Clicar replaces caixas, boxes land in fora, and a non-empty fora fails the
            // test at the end.
            caixas = fora;
            // Starts as an error so that, if the window closes before the steps timer fires, Usar
            // still fails; the steps timer clears it before running.
            Exception falha = new InvalidOperationException("A janela fechou antes dos passos.");
            // Sixty-second limit: after that, with no box showing, everything open is closed and
            // "tempo esgotado" is recorded as a failure.
            DateTime limite = DateTime.Now.AddSeconds(60);
            // The message box form's text and buttons are read through private instance fields by
            // reflection.
            const BindingFlags campo = BindingFlags.NonPublic | BindingFlags.Instance;
            using (Timer caixa = new Timer { Interval = 50 })
            using (Timer inicio = new Timer { Interval = 50 })
            {
                // ShowDialog runs a message loop, and so does every modal box opened inside a
                // click, so this timer keeps ticking while a box waits and can answer it.
                caixa.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box != null)
                    {
                        // The box text goes to whichever list caixas points to at that moment, so
                        // boxes are filed under the click that showed them.
                        caixas.Add((string)box.GetType().GetField("msgbox_text", campo).GetValue(box));
                        // The buttons array can hold nulls, so only real buttons are kept; the one
                        // whose text equals the enum name of resposta is clicked, otherwise the
                        // first one.
                        Button[] botoes = ((Button[])box.GetType().GetField("buttons", campo).GetValue(box)).Where(b => b != null).ToArray();
                        (botoes.FirstOrDefault(b => b.Text == resposta.ToString()) ?? botoes[0]).PerformClick();
                    }
                    else if (DateTime.Now > limite)
                    {
                        // Adding to fora makes the final Assert.Empty fail with this text.
                        fora.Add("tempo esgotado");
                        Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
                    }
                };
                inicio.Tick += delegate
                {
                    // Waits until the window is visible and no box is open, so a start-up box is
                    // answered into fora before any step runs.
                    if (!sat.Visible || Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm")) return;
                    // Stopped before the steps run, because the steps themselves pump messages and
                    // would otherwise run this handler a second time.
                    inicio.Stop();
                    falha = null;
                    try { passos(sat); }
                    catch (Exception erro) { falha = erro; }
                    // Closing every open form, including the SAT window, ends ShowDialog whether
                    // the steps passed or threw.
                    Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
                };
                caixa.Start();
                inicio.Start();
                sat.ShowDialog();
            }
            if (falha != null)
            {
                // Rethrows the step's own exception with its original stack trace once the window
                // is gone, so xUnit reports the real failing assert.
                ExceptionDispatchInfo.Capture(falha).Throw();
            }
            Assert.Empty(fora);
        }

        /// <summary>
        /// Clicks a menu item or button as the user does and returns the texts of the message
        /// boxes it showed, a Yes/No box answered with the given answer.
        /// </summary>
        static List<string> Clicar(object alvo, DialogResult resposta = DialogResult.Yes)
        {
            // Boxes from this click are collected in a fresh list, and the outer list is restored
            // in finally even if the click throws.
            List<string> fora = caixas, textos = new List<string>();
            caixas = textos;
            SatTests.resposta = resposta;
            try
            {
                // PerformClick runs the handler synchronously, including any modal boxes it opens,
                // so every box text is already in textos when it returns.
                if (alvo is ToolStripItem item) item.PerformClick(); else ((Button)alvo).PerformClick();
            }
            finally
            {
                caixas = fora;
            }
            return textos;
        }

        /// <summary>Finds a menu item by its text or by the method it names ("aCFeAbrir").</summary>
        static ToolStripMenuItem Menu(Form sat, string texto)
        {
            // Walks the menu tree depth first, listing each item before its drop-down items.
            IEnumerable<ToolStripMenuItem> Todos(ToolStripItemCollection itens) =>
                itens.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(Todos(i.DropDownItems)));
            // Single makes the test fail when the text matches no item or more than one item.
            return Todos(sat.MainMenuStrip.Items).Single(i => i.Text == texto || i.Text.StartsWith("Método " + texto + "_"));
        }

        /// <summary>Opens the form of a menu item (it shows no message box) and returns it.</summary>
        static Form Abrir(Form sat, string item)
        {
            // Taking a snapshot of the open forms lets the one new form be found after the click.
            List<Form> antes = Application.OpenForms.Cast<Form>().ToList();
            Assert.Empty(Clicar(Menu(sat, item)));
            // Exactly one form must have opened; none or several fails here.
            return Application.OpenForms.Cast<Form>().Single(f => !antes.Contains(f));
        }

        /// <summary>
        /// Opens a method form, types into its text boxes ("txtNome=valor"), clicks Enviar, closes
        /// it with Fechar, and returns the message box texts.
        /// </summary>
        static List<string> Enviar(Form sat, string item, params string[] campos)
        {
            Form form = Abrir(sat, item);
            foreach (string c in campos)
            {
                // The name is the text before the first '=' and the value is everything after it,
                // so values may contain '=' themselves; exactly one TextBox with that name must
                // exist.
                form.Controls.Find(c.Substring(0, c.IndexOf('=')), true).OfType<TextBox>().Single().Text = c.Substring(c.IndexOf('=') + 1);
            }
            List<string> textos = Clicar(form.Controls.Find("btnEnviar", true).Single());
            ((Button)form.Controls.Find("btnFechar", true).Single()).PerformClick();
            // Fechar must hide the form, so the next Abrir sees only the form it opens itself.
            Assert.False(form.Visible);
            return textos;
        }

        /// <summary>Runs acao and returns what it appended to the file in the run folder.</summary>
        static string Novo(string arquivo, Action acao)
        {
            string caminho = Path.Combine(Ambiente.Pasta, arquivo);
            // Length in bytes before the action; a file that does not exist yet counts as 0.
            long antes = File.Exists(caminho) ? new FileInfo(caminho).Length : 0;
            acao();
            byte[] bytes = File.ReadAllBytes(caminho);
            // Only the appended bytes are decoded as UTF-8, which keeps accented receipt text
            // intact.
            return Encoding.UTF8.GetString(bytes, (int)antes, bytes.Length - (int)antes);
        }

        /// <summary>The values of the first element of each name under raiz, joined by spaces.</summary>
        static string Valores(XElement raiz, params string[] nomes)
        {
            // A missing element gives "", so the joined text keeps one slot per name.
            return string.Join(" ", nomes.Select(n => (string)raiz.Descendants(n).FirstOrDefault() ?? ""));
        }

        static string Info(string indice)
        {
            // The library writes the answer into this buffer; a return code other than 1 fails the
            // test.
            var retorno = new StringBuilder(256);
            Assert.Equal(1, Declaracoes.rInfoEstendida_SAT_Daruma(indice, retorno));
            return retorno.ToString();
        }

        static XElement UltimoCFe()
        {
            // Info("2") is the number used in the CFe_ file name, so this loads the XML of the
            // most recent sale.
            return XDocument.Load(Path.Combine(Ambiente.Pasta, "CFe_" + Info("2") + ".xml")).Root;
        }

        /// <summary>
        /// Brings the stand-in back to no open sale, whatever phase an earlier test left it in:
        /// each call acts only in its own phase and is refused (-4) in the others.
        /// </summary>
        static void Livre()
        {
            Directory.SetCurrentDirectory(Ambiente.Pasta);
            // No aCFeAbrir here, so when no sale is open every call is refused and nothing is
            // issued; in any open phase the calls carry the sale through to closing.
            Declaracoes.aCFeVender_SAT_Daruma("F1", "1,000", "0,01", "", "", "0", "UN", "Livre");
            Declaracoes.aCFeTotalizar_SAT_Daruma("D$", "0,00");
            // The payment is large enough to cover any sale left open, so tCFeEncerrar is not
            // refused for a short payment.
            Declaracoes.aCFeEfetuarPagamento_SAT_Daruma("Dinheiro", "99999999,99");
            Declaracoes.tCFeEncerrar_SAT_Daruma("");
        }

        /// <summary>Issues one CF-e through the library calls and returns its access key.</summary>
        static string Emitir()
        {
            Livre();
            // All five calls must return 1, otherwise the key returned below would not belong to a
            // new CF-e.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[]
            {
                Declaracoes.aCFeAbrir_SAT_Daruma("", "", ""),
                Declaracoes.aCFeVender_SAT_Daruma("F1", "1,000", "7,00", "D$", "0,00", "9", "UN", "Pão"),
                Declaracoes.aCFeTotalizar_SAT_Daruma("D$", "0,00"),
                Declaracoes.aCFeEfetuarPagamento_SAT_Daruma("Dinheiro", "7,00"),
                Declaracoes.tCFeEncerrar_SAT_Daruma(""),
            });
            // Info("1") is the access key that the cancel tests pass in and compare with chCanc.
            return Info("1");
        }
    }
}
