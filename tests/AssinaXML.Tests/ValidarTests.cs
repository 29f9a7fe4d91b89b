/*
 * Checks the NF-e validation window and the text prompt through the real start code. Each Mostrar
 * run writes a fresh copy of the sample valid note, changed by text swaps, and starts the window
 * with GLOBALNAME pointing at it, plus any extra arguments. It clicks the close button once that
 * button shows, then hands the form back for its labels, text box and DialogResult to be checked.
 * It also reads the result file and the files newly queued for sync into fila. Static values set
 * by the start are reset after each run so the next test starts clean.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace AssinaXML.Tests
{
    /// <summary>
    /// Validar checks the note named by GLOBALNAME against the NF-e schema in the run folder;
    /// Prompt asks for a line of text.
    /// </summary>
    public class ValidarTests
    {
        /// <summary>
        /// The schema path that the validator loads; Mostrar copies it there from the repository
        /// when it is missing.
        /// </summary>
        const string Esquema = "c:\\dordavio smartoffice\\PL_009g\\nfe_v4.00.xsd";
        /// <summary>
        /// The validator writes its outcome to this file; it is deleted before each run.
        /// </summary>
        const string Resultado = "c:\\dordavio smartoffice\\assinaxml.txt";
        /// <summary>
        /// Queue files are listed by this prefix in the run folder.
        /// </summary>
        const string PrefixoFila = "C:\\dordavio smartoffice\\asyncinfo\\";

        /// <summary>What the last run queued in asyncinfo (the files are removed once read).</summary>
        static string[] fila;

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, and two levels up from
        /// tests/AssinaXML.Tests is the repository root.
        /// </summary>
        static string Repo([CallerFilePath] string aqui = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(aqui), "..", ".."));
        }

        /// <summary>The valid test note with each (old, new) text pair replaced once.</summary>
        static string Nota(params string[] trocas)
        {
            // Every note starts from the same valid sample file.
            string xml = File.ReadAllText(Path.Combine(Repo(), "tests", "AssinaXML.Tests", "dados", "nfce_valida.xml"));
            for (int i = 0; i < trocas.Length; i += 2)
            {
                // Only the first occurrence is replaced, and a swap whose old text is missing
                // fails the test with that text as its message.
                int onde = xml.IndexOf(trocas[i]);
                Assert.True(onde >= 0, trocas[i]);
                xml = xml.Substring(0, onde) + trocas[i + 1] + xml.Substring(onde + trocas[i].Length);
            }
            return xml;
        }

        /// <summary>
        /// Starts Validar as the start does for the note, shows it modally and, once it waits
        /// with its close button shown, clicks it. Returns the closed form.
        /// </summary>
        static Form Mostrar(string xml, params string[] campos)
        {
            string pasta = Ambiente.Pasta; // the run folder becomes the working folder
            if (!File.Exists(Esquema))
            {
                // Copied only once; later runs reuse the file already in place.
                File.Copy(Path.Combine(Repo(), "schemas", "PL_009g", "nfe_v4.00.xsd"), Esquema);
            }
            // Validar leaves the note open, so each run gets a file of its own.
            string nota = Path.Combine("notas-validar", Guid.NewGuid().ToString("N") + ".xml");
            // Relative path, resolved against the run folder, which is the working folder.
            Directory.CreateDirectory("notas-validar");
            File.WriteAllText(nota, xml);
            // Deleting the result first lets a run that skips validation be detected by the file's
            // absence.
            File.Delete(Resultado);
            AssinaXML.Validar.ERROS = 0;
            // Queue files present before the run are excluded, so fila holds only this run's
            // output.
            string[] antes = FilaAtual();
            Form form = Program.CriarJanela(new[] { "Validar", "GLOBALNAME=" + nota }.Concat(campos).ToArray());
            Button fechar = (Button)form.Controls["button1"];
            // The callback clicks the close button as soon as it is visible and returns false
            // every time.
            Ambiente.Mostrar(form, delegate
            {
                if (fechar.Visible)
                {
                    fechar.PerformClick();
                }
                return false;
            }, 15);
            string[] novos = FilaAtual().Except(antes).ToArray();
            // Reads the new files and deletes them, so the next run's snapshot starts without
            // them.
            fila = novos.Select(File.ReadAllText).ToArray();
            Array.ForEach(novos, File.Delete);
            // The start arguments set these statics; resetting them keeps one test's GLOBALNAME or
            // VALIDARSAT from leaking into the next.
            Program.GLOBALNAME = "";
            Program.VALIDARSAT = 0;
            AssinaXML.Validar.ERROS = 0;
            return form;
        }

        static string[] FilaAtual()
        {
            return Directory.GetFiles(Ambiente.Pasta, PrefixoFila + "*");
        }

        static string Base64(string linha, string inicio)
        {
            // Decodes the text between inicio and the next single quote; for the report, that is
            // what follows "VALUES('".
            int de = linha.IndexOf(inicio) + inicio.Length;
            return Encoding.UTF8.GetString(Convert.FromBase64String(linha.Substring(de, linha.IndexOf('\'', de) - de)));
        }

        [Fact]
        public void AValidNoteClosesWithOkAndWritesThatThereAreNoErrors()
        {
            Form form = Mostrar(Nota());
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("VALIDACAO COMPLETA SEM ERROS", File.ReadAllText(Resultado).Trim());
            Assert.Contains("Sem erros encontrados.", form.Controls["textBox1"].Text);
        }

        [Fact]
        public void ABrokenNoteListsLineColumnAndMessageAndQueuesTheErrorReport()
        {
            string xml = Nota("<CFOP>5102</CFOP>", "<CFOP>9999</CFOP>");
            Form form = Mostrar(xml);
            string log = form.Controls["textBox1"].Text;
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Equal("Erros foram encontrados, processo de emissão cancelado!", form.Controls["label1"].Text);
            Assert.Equal("", form.Controls["label2"].Text);
            // Line number of the bad CFOP: the newlines before it plus one, so two newlines before
            // it give 3.
            int linha = xml.Substring(0, xml.IndexOf("<CFOP>9999")).Split('\n').Length;
            Assert.Matches("Erro tecnico:\r\nLinha:" + linha + " Coluna:[0-9]+\r\nErro:The 'http://www.portalfiscal.inf.br/nfe:CFOP' element has an invalid value", log);
            Assert.Equal(log.Trim(), File.ReadAllText(Resultado).Trim());

            // A broken note queues two files: the error report, and a stored copy of the note
            // marked STOREXML:.
            Assert.Equal(2, fila.Length);
            string relatorio = fila.Single(s => !s.Contains("STOREXML:"));
            string guardado = fila.Single(s => s.Contains("STOREXML:"));
            string insert = Base64(relatorio, "SINCRONIZACAO (SQL,outrainfo) VALUES('");
            Assert.StartsWith("INSERT INTO LOGSERROS", insert);
            Assert.Contains("'TENTATIVA VALIDACAO XML'", insert);
            Assert.Contains("Erro tecnico:", insert);
            // The stored copy, base64 after the '|', must decode back to the exact note that was
            // validated.
            Assert.Equal(xml, Base64(guardado, "|"));
        }

        const string DicaNcm = "O NCM de seu produto é invalido. Abra o cadastro e altere.";
        const string DicaBairro = "Bairro do seu cliente ou da sua empresa invalido. Abra o cadastro e altere.";
        const string DicaNumero = "Número do endereço do seu cliente ou da sua empresa invalido. Abra o cadastro e altere.";

        [Theory]
        [InlineData(DicaNcm, "<NCM>22021000</NCM>", "<NCM>2202</NCM>")]
        [InlineData(DicaBairro, "<xBairro>CENTRO</xBairro>", "<xBairro>C</xBairro>")]
        [InlineData(DicaNumero, "<nro>S/N</nro>", "<nro></nro>")]
        [InlineData(DicaNumero, "<NCM>22021000</NCM>", "<NCM>2202</NCM>", "<nro>100</nro>", "<nro> 1</nro>")]
        public void AnErrorInTheFieldShowsItsHintAndTheNumberHintWinsOverTheOthers(string dica, params string[] trocas)
        {
            Form form = Mostrar(Nota(trocas));
            Assert.Equal(dica, form.Controls["label2"].Text);
        }

        [Fact]
        public void ValidarSat255SkipsTheValidation()
        {
            Form form = Mostrar(Nota("<CFOP>5102</CFOP>", "<CFOP>9999</CFOP>"), "VALIDARSAT=255");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // With VALIDARSAT=255, the broken note still closes with OK and no result file is
            // written.
            Assert.False(File.Exists(Resultado));
        }

        /// <summary>Shows the prompt; a timer types the answer and clicks Ok, or closes it when null.</summary>
        static string Responder(string resposta)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            // Polls every 200 ms for the window titled "Pergunta"; it stops at the first match so
            // it acts only once.
            timer.Tick += delegate
            {
                foreach (Form aberto in Application.OpenForms)
                {
                    if (aberto.Text == "Pergunta")
                    {
                        timer.Stop();
                        if (resposta == null)
                        {
                            aberto.Close();
                            return;
                        }
                        aberto.Controls.OfType<TextBox>().Single().Text = resposta;
                        aberto.Controls.OfType<Button>().Single().PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            string texto = Prompt.ShowDialog("Digite o valor:", "Pergunta");
            // Stopped again in case the prompt closed before the timer ever found it.
            timer.Stop();
            return texto;
        }

        [Fact]
        public void PromptReturnsTheTypedTextOnOkAndEmptyWhenClosed()
        {
            Assert.Equal("Loja 12", Responder("Loja 12"));
            // Closing the prompt without Ok gives an empty string, not null.
            Assert.Equal("", Responder(null));
        }
    }
}
