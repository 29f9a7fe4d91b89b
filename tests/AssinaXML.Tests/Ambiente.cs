using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AssinaXML.Tests
{
    /// <summary>
    /// What the tests share: a run folder as the working directory (the program writes its
    /// Windows paths there as file names), certificates made with openssl at test time, and a
    /// watcher that answers the program's message boxes.
    /// </summary>
    public static class Ambiente
    {
        public static readonly string Pasta = CriarPasta();

        static string CriarPasta()
        {
            string pasta = Environment.GetEnvironmentVariable("ASSINAXML_RUN") ?? Path.Combine(Path.GetTempPath(), "assinaxml-testes");
            Directory.CreateDirectory(pasta);
            Directory.SetCurrentDirectory(pasta);
            return pasta;
        }

        /// <summary>
        /// Makes a self-signed RSA certificate valid for the given days from today (negative
        /// for an expired one) and returns the path of its PFX, protected by "1234".
        /// </summary>
        public static string CriarPfx(string nome, int dias)
        {
            string dir = Path.Combine(Pasta, "cert-" + nome + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ca.cnf"), "[ca]\ndefault_ca=d\n[d]\ndatabase=index.txt\nnew_certs_dir=.\nserial=serial\ndefault_md=sha256\npolicy=p\nunique_subject=no\n[p]\ncommonName=supplied\n");
            File.WriteAllText(Path.Combine(dir, "index.txt"), "");
            File.WriteAllText(Path.Combine(dir, "serial"), "01\n");
            string inicio = DateTime.UtcNow.AddDays(Math.Min(dias, 0) - 30).ToString("yyyyMMddHHmmss") + "Z";
            string fim = DateTime.UtcNow.AddDays(dias).ToString("yyyyMMddHHmmss") + "Z";
            Executar("openssl", "req -new -newkey rsa:2048 -nodes -keyout k.key -out r.csr -subj /CN=" + nome, dir);
            Executar("openssl", "ca -batch -config ca.cnf -selfsign -keyfile k.key -in r.csr -out c.crt -notext -startdate " + inicio + " -enddate " + fim, dir);
            Executar("openssl", "pkcs12 -export -legacy -in c.crt -inkey k.key -out c.pfx -passout pass:1234", dir);
            return Path.Combine(dir, "c.pfx");
        }

        public static X509Certificate2 Certificado(string nome, int dias)
        {
            return new X509Certificate2(CriarPfx(nome, dias), "1234", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }

        public static void Executar(string programa, string argumentos, string pasta)
        {
            ProcessStartInfo info = new ProcessStartInfo(programa, argumentos);
            info.WorkingDirectory = pasta;
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process processo = Process.Start(info))
            {
                string erro = processo.StandardError.ReadToEnd();
                processo.WaitForExit();
                if (processo.ExitCode != 0)
                {
                    throw new InvalidOperationException(programa + " " + argumentos + ": " + erro);
                }
            }
        }

        /// <summary>
        /// The lines (time, method, host and path, answer) that the stand-in server, started by
        /// setup.sh with its log in run/server.log, wrote while acao ran.
        /// </summary>
        public static string[] Pedidos(Action acao)
        {
            string log = Path.Combine(Pasta, "..", "server.log");
            long inicio = new FileInfo(log).Length;
            acao();
            using (FileStream arquivo = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                arquivo.Seek(inicio, SeekOrigin.Begin);
                return new StreamReader(arquivo).ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Shows the form modally as the start does, while a timer answers each message box
        /// with Enter and closes the form once fim says it is done (or after the time limit).
        /// </summary>
        public static void Mostrar(Form form, Func<bool> fim, int segundos)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form aberto in Application.OpenForms)
                {
                    if (aberto.GetType().Name == "MessageBoxForm")
                    {
                        aberto.Close();
                        return;
                    }
                }
                if ((fim != null && fim()) || DateTime.Now > limite)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            form.ShowDialog();
            timer.Stop();
        }
    }
}
