using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AssinaXML
{
    /// <summary>
    /// Start of AssinaXML: AssinaXML.exe &lt;FormClassName&gt; [FIELD=value ...]. Each FIELD=value
    /// sets the static field of that name below (converted to its type), then the named window
    /// is shown modally. The fields carry the settings and the state shared by the windows.
    /// </summary>
    public static class Program
    {
        public static string DEFAULTDSN = "DSN=JALLENIA;";
        public static string DEFAULTNEWPATH = "C:\\Repositorio NFE\\";
        public static string DATAFOLDER = DateTime.Now.ToString("MM-yyyy") + "\\";
        public static string GLOBALNAME = "";
        public static string GLOBALNUMBERNF = "";
        public static string CHAVEDEACCESSO = "";
        public static string RECIBONUMERO = "";
        public static string ONUMERODANOTA = "";
        public static string UFGLOBAL = "35";
        public static string UFGLOBALSTRING = "SP";
        public static string MUNICIPIOGLOBAL = "";
        public static string CIDADEPADRAONFS = "";
        public static string CNPJGLOBAL = "";
        public static string INSCRICAOMUNICIPALGLOBAL = "";
        public static string EMAILMANDARPARA = "";
        public static string NFCEWEB = "";
        public static string QRCODEURL = "";
        public static string JAFOIAUTORIZADOXML = "";
        public static string globalserienfce = "1";
        public static string globaltoken = "";
        public static string globaltokenid = "";
        public static int AMBIENTENFE = 2;
        public static int MODONFE = 3;
        public static int TIPOTRATAMENTO = 1;
        public static int ENVIARMODE;
        public static int FORCARNFE55;
        public static int HIDEMODE;
        public static int JAFOIAUTORIZADO;
        public static int ENVIOUSUCESSO;
        public static int TEMCONEXAO;
        public static int MODELONFS;
        public static int MODONFS;
        public static int MODOCONSULTAR;
        public static int MODOSQLSERVER;
        public static int MODOOBROVOOBLADOR;
        public static int MODOMIMPRESSAOPRODUCAO;
        public static int NOTADEENTRADA;
        public static int QRCODEMODE;
        public static int QRCODEMODEPRINT;
        public static int TESTARIMPRESSORA;
        public static int DIRECTPRINTER;
        public static int VALIDARSAT;
        public static int VESPA;

        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form form = CriarJanela(args);
            if (form == null)
            {
                Console.Error.WriteLine("Uso: AssinaXML.exe <Janela> [CAMPO=valor ...]");
                return 1;
            }
            // A window that disposes itself from a worker thread leaves Mono's modal loop
            // waiting for the window to unmap; once it has been disposed for 3 s the run is over.
            bool aberta = true;
            int vezes = 0;
            System.Threading.Timer vigia = new System.Threading.Timer(delegate
            {
                vezes = form.IsDisposed ? vezes + 1 : 0;
                if (aberta && vezes >= 3)
                {
                    Environment.Exit(ENVIOUSUCESSO);
                }
            }, null, 1000, 1000);
            form.ShowDialog();
            aberta = false;
            vigia.Dispose();
            // Form1 leaves the authorisation reply for AtualizarDB.GETINFO, which is opened
            // for the same note, as TCHAU opens it for printing.
            if (JAFOIAUTORIZADO == 255 && form is Form1)
            {
                GLOBALNAME = ((Form1)form).NUMERONOTAOBROVO;
                new AtualizarDB().ShowDialog();
            }
            return ENVIOUSUCESSO;
        }

        /// <summary>
        /// Sets the fields named in args[1..] and creates the Form class named in args[0];
        /// null when no such window exists or an argument is not FIELD=value.
        /// </summary>
        public static Form CriarJanela(string[] args)
        {
            if (args.Length == 0)
            {
                return null;
            }
            Type janela = null;
            foreach (Type tipo in typeof(Program).Assembly.GetTypes())
            {
                if (tipo.Name == args[0] && typeof(Form).IsAssignableFrom(tipo))
                {
                    janela = tipo;
                }
            }
            if (janela == null)
            {
                return null;
            }
            for (int i = 1; i < args.Length; i++)
            {
                int igual = args[i].IndexOf('=');
                FieldInfo campo = igual > 0 ? typeof(Program).GetField(args[i].Substring(0, igual)) : null;
                if (campo == null)
                {
                    return null;
                }
                campo.SetValue(null, Convert.ChangeType(args[i].Substring(igual + 1), campo.FieldType));
            }
            return (Form)Activator.CreateInstance(janela);
        }

        /// <summary>
        /// Reads the certificate settings shared by the machine's programs.
        /// </summary>
        public static void GETCERT(ref string cer1, ref string cer2, ref string path, ref string pass)
        {
            RegistryKey chave = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
            cer1 = (string)chave.GetValue("CER1");
            cer2 = (string)chave.GetValue("CER2");
            path = (string)chave.GetValue("CERPATH");
            pass = (string)chave.GetValue("CERPASS");
        }
    }
}
