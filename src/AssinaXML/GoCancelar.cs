/*
 * Cancels one invoice in three possible ways and then closes itself. Load starts timer1. OnTimer1
 * chooses between a municipal service cancellation through WebServiceCaller (VAILA2), a signed
 * cancellation event sent over SOAP (VAILANOVO), and a form post to a remote API (CANCELARNUVEM).
 * All of them take their inputs from static fields on Program, the NF or NFS table and the current
 * user's registry. Every path that reaches its end enables timer2, whose handler notifies two
 * other windows and disposes the form. Progress goes to the on-screen text box through ADDLOG and
 * to an append-only log file through addlogs, while failures overwrite a separate error file.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;//para o dllimport
using System.IO;
using Microsoft.Win32;
using System.Data.Odbc;
using Jalmevia.WebServiceCaller;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using System.Net;
using System.Net.Security;
using System.Security.Permissions;
using System.Text;
using System.Net.Mail;
using RestSharp;


namespace AssinaXML
{
    public partial class GoCancelar : Form
    {
        /// <summary>
        /// Returns the handle as Int32, and OnTimer2 casts it to IntPtr. A result of zero means no
        /// top-level window with that class name was found.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern Int32 FindWindow(String lpClassName, String lpWindowName);
        [DllImport("User32.Dll")]
        public static extern int GetClassName(int hwnd, StringBuilder lpClassName, int nMaxCount);
        /// <summary>
        /// PostMessage queues the message and returns without waiting, so OnTimer2 can dispose the
        /// form right after posting.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// Unconditionally sets the shared mode to 2. This is the same value VAILANOVO falls back
        /// to when the mode is still 0.
        /// </summary>
        public void LOADTIPODENFE()
        {
            Program.MODONFE = 2;//AINDA NÃO IMPLEMENTA A NFCE por enquanto apenas NFe.
        }
        public GoCancelar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only arms timer1. The work starts on the first tick, 500 ms later, after the form has
        /// been shown, so the label is visible while the blocking calls run.
        /// </summary>
        private void GoCancelar_Load(System.Object sender, System.EventArgs e)
        {
            timer1.Enabled = true;
        }

        /// <summary>
        /// Runs one cancellation per form instance and decides which of the three paths to take.
        /// </summary>
        private void OnTimer1(System.Object sender, System.EventArgs e)
        {
            // Turned off first so the tick fires only once. Otherwise, with a 500 ms interval, a
            // long web call would not stop repeated ticks from queueing another cancellation
            // afterward.
            timer1.Enabled = false;
            // The remote API path takes priority. MODELONFS is checked only when NFCEWEB is not
            // "1".
            if (Program.NFCEWEB == "1")
            {
                CANCELARNUVEM();
            }
            else
            {
                // A value of 255 selects the municipal batch cancellation. Any other value uses
                // the state event flow in VAILANOVO.
                if (Program.MODELONFS == 255)
                {
                    VAILA2();
                    return;
                }
                VAILANOVO();
            }
        }
        public void VAILA()
        {
        }

        public void EXECODBC(string sqlstring)
        {
            EXECODBC(sqlstring, new object[0]);
        }

        /// <summary>
        /// Opens a new connection per call and runs a statement whose results are not read.
        /// Parameters are bound in the order given and are named p0, p1, and so on.
        /// </summary>
        private void EXECODBC(string sqlstring, params object[] parametros)
        {
            string connectionstring = Program.DEFAULTDSN;

            OdbcConnection connection = new OdbcConnection(connectionstring);
            try
            {
                connection.Open();
                OdbcCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqlstring;
                // ODBC binds "?" placeholders by position, so the generated names do not matter.
                // The argument order must match the placeholders. At 955, for example, st, erro,
                // nprotocolo and xReturn fill nfe4, nfe5, nfe7protocolo and xmlresposta.
                for (int i = 0; i < parametros.Length; i++)
                {
                    cmd.Parameters.AddWithValue("p" + i.ToString(), parametros[i]);
                }

                // ExecuteReader is used for UPDATE statements too. Closing the reader at once is
                // all that is needed for the statement to take effect.
                OdbcDataReader wdr = cmd.ExecuteReader();
                wdr.Close();

                cmd.Dispose();
                connection.Close();
            }
            catch (OdbcException ex)
            {
                connection.Close();
                string errorMessages = "Error:" +
                    ex.Errors[0].Message;
                StreamWriter sr;
                // Only OdbcException is caught here. The new StreamWriter truncates the error
                // file, so it holds only the latest message. Other exception types propagate to
                // the caller.
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(errorMessages);
                //Fecha o arquivo texto
                sr.Close();
            }
        }
        /// <summary>
        /// Final step of every completed path. It notifies the two window classes below, if they
        /// exist, with message 661, then stops the timer and disposes the form.
        /// </summary>
        private void OnTimer2(System.Object sender, System.EventArgs e)
        {
            IntPtr janela;
            // Each window is looked up by class name only. A missing window yields handle zero,
            // and that post is skipped.
            janela = (IntPtr)FindWindow("DoctorFood", null);
            if (janela != (IntPtr)0)
            {
                PostMessage(janela, 661, 0, 0);
            }
            janela = (IntPtr)FindWindow("DordavioFoodVendas", null);
            if (janela != (IntPtr)0)
            {
                PostMessage(janela, 661, 0, 0);
            }
            timer2.Enabled = false;
            // Disposing from inside the timer's own Tick handler works here because timer2 is
            // already disabled and is owned by the form's components container.
            this.Dispose();
        }
        /// <summary>
        /// Municipal cancellation flow. It reads the stored protocol, builds a CancelarLoteRpsEnvio
        /// batch, signs the LoteRps element, calls the service through WebServiceCaller, and
        /// records the outcome in NFS.
        /// </summary>
        public void VAILA2()
        {
            string protocolo = "";
            string connectionstring = Program.DEFAULTDSN;
            // The invoice number is concatenated directly into the query. Unlike the UPDATE at
            // 348, no a3 filter is applied here.
            string sqlstring = "SELECT * FROM NFS where a1=" + Program.GLOBALNUMBERNF;

            OdbcConnection connection = new OdbcConnection(connectionstring);
            try
            {
                connection.Open();
                OdbcCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqlstring;

                OdbcDataReader wdr = cmd.ExecuteReader();
                // Only the first matching row is used. If there is none, GetString throws and the
                // catch below logs it and closes the form.
                wdr.Read();

                protocolo = wdr.GetString(141);

                wdr.Close();

                cmd.Dispose();
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                string errorMessages = "Error:" +
                    ex.Message;
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(errorMessages);
                //Fecha o arquivo texto
                sr.Close();
                // A read failure ends the flow but still enables timer2, so the form closes and
                // the caller windows are notified.
                timer2.Enabled = true;
                return;
            }

            // CreateSubKey opens the key, or creates it if it is absent. When a value is missing,
            // GetValue returns null and the cast leaves that string null.
            RegistryKey PegaRegistro = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio DoctorFood");
            string cer1 = (string)PegaRegistro.GetValue("CER1");
            string cer2 = (string)PegaRegistro.GetValue("CER2");
            string cerpath = (string)PegaRegistro.GetValue("CERPATH");
            string cerpass = (string)PegaRegistro.GetValue("CERPASS");
            // The four values are passed by ref, so when this mode is 255 GETCERT can replace what
            // was read from the registry.
            if (Program.MODOOBROVOOBLADOR == 255)
            {
                Program.GETCERT(ref cer1, ref cer2, ref cerpath, ref cerpass);
            }
            X509Certificate2 oX509Cert;
            // A CER2 value of "1" loads the certificate from the file path and password, with its
            // key in the machine key store. Any other value, including null, takes the certificate
            // from Certificado.BuscaNome.
            if (cer2 == "1")
            {
                oX509Cert = new X509Certificate2(cerpath, cerpass, X509KeyStorageFlags.MachineKeySet);                
            }
            else
            {
                oX509Cert = new X509Certificate2();
                Certificado cert = new Certificado();
                oX509Cert = cert.BuscaNome("");
            }

            string XMLString = "<?xml version=\"1.0\"?>";

            int opcaodecertificado = 0;
            // The city decides both the root namespace of the request and the certificate option
            // passed to WebServiceCaller.Call: 0 for Curitiba and 255 for every other city.
            if (Program.MUNICIPIOGLOBAL == "Curitiba")
            {
                opcaodecertificado = 0;
                XMLString = XMLString + "<CancelarLoteRpsEnvio xmlns=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\">";
            }
            else
            {
                opcaodecertificado = 255;
                XMLString = XMLString + "<CancelarLoteRpsEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:ns1=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xsi:schemaLocation=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd nfse.xsd\">";
            }
            XMLString = XMLString + "<LoteRps Id=\"R1\">";
            XMLString = XMLString + "<Protocolo>" + protocolo + "</Protocolo>";
            XMLString = XMLString + "<Cnpj>" + Program.CNPJGLOBAL + "</Cnpj>";
            XMLString = XMLString + "<InscricaoMunicipal>" + Program.INSCRICAOMUNICIPALGLOBAL + "</InscricaoMunicipal>";
            XMLString = XMLString + "</LoteRps>";
            XMLString = XMLString + "</CancelarLoteRpsEnvio>";

            AssinaturaDigital Dig = new AssinaturaDigital();
            // A return of 0 means success, and XMLStringAssinado then holds the signed text. The
            // "LoteRps" argument names the element whose Id "R1" is signed.
            int fx = Dig.Assinar(XMLString, "LoteRps", oX509Cert);

            string XML_ASSINADO = "";
            if (fx == 0)
            {
                XML_ASSINADO = Dig.XMLStringAssinado;
            }
            else
            {
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine("Erro ao criar o XML de cancelamento!");
                //Fecha o arquivo texto
                sr.Close();
                // A signing failure returns without enabling timer2, so the form stays open and no
                // window is notified.
                return;
            }

            string EndPointURL = "";

            // An endpoint is set only for state code "41" with environment 2 or 1. For any other
            // combination EndPointURL stays empty when it is passed to the call.
            if (Program.AMBIENTENFE == 2 && Program.UFGLOBAL == "41")
            {
                EndPointURL = "https://200.189.192.82/pilotonota_webservice/nfsews.asmx";
            }
            if (Program.AMBIENTENFE == 1 && Program.UFGLOBAL == "41")
            {
                EndPointURL = "https://isscuritiba.curitiba.pr.gov.br/Iss.NfseWebService/Nfsews.asmx";
            }

            //WebServiceCaller.Call invoca um método de um webservice 
            //Passando a URL, as configurações referente aq seção Service e PORT no WSDL, o XML assinado e um certificado digital
            string xReturn = "";

            // Sends the signed XML to the CancelarLoteRps operation using the same certificate.
            // The raw reply text is kept and later stored in the xml column.
            xReturn = WebServiceCaller.Call(EndPointURL, "CancelarLoteRps", XML_ASSINADO, "", 0, false, "", "", "", oX509Cert, opcaodecertificado);

            string Situacao = "Processada";
            string Retorno = "";
            string ProtocoloProvisorio = "";
            // The reply is classified by searching its text. A Correcao element keeps the status
            // "Processada" with an error note. A Protocolo element marks the row "Cancelada" with
            // code "101". Any other reply leaves the status "Processada" with empty return fields.
            if (xReturn.IndexOf("<Correcao>") != -1)
            {
                // Carrega o retorno do Webservice
                XmlDocument XMLRetorno = new XmlDocument();
                XMLRetorno.LoadXml(xReturn);

                Retorno = "Erro visualize XML para conferencia";

                string Correcao = XMLRetorno.GetElementsByTagName("MensagemRetorno")[0]["Correcao"].InnerText;

                //Grava no sistema a situação da NFS-e na base de Smart Office FoodService
                Situacao = "Processada";

            }
            else if (xReturn.IndexOf("<Protocolo>") != -1)
            {
                // The Protocolo element is read from the first CancelarLoteRpsResult element, and
                // the chain throws if that element is absent.
                Situacao = "Cancelada";
                Retorno = "101";

                XmlDocument XMLRetorno = new XmlDocument();
                XMLRetorno.LoadXml(xReturn);
                ProtocoloProvisorio = XMLRetorno.GetElementsByTagName("CancelarLoteRpsResult")[0]["Protocolo"].InnerText;
            }

            // atualiza o recibo na base de dados!!!!!!
            connectionstring = Program.DEFAULTDSN;
            // The four "?" placeholders are filled by position from the AddWithValue calls at 363
            // to 366, so their order must stay nfe5, nfe4, xml, j8.
            sqlstring = "UPDATE NFS SET nfe5=?,nfe4=?,xml=?,j8=? WHERE a1=" + Program.GLOBALNUMBERNF;
            // TIPOTRATAMENTO 0 or 1 narrows the update to entry or exit rows. Any other value
            // updates every row with that a1.
            if (Program.TIPOTRATAMENTO == (0))
            {
                sqlstring += " and a3='Entrada'";
            }
            if (Program.TIPOTRATAMENTO == (1))
            {
                sqlstring += " and a3='Saida'";
            }
            connection = new OdbcConnection(connectionstring);
            try
            {
                connection.Open();
                OdbcCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqlstring;
                cmd.Parameters.AddWithValue("nfe5", ProtocoloProvisorio);
                cmd.Parameters.AddWithValue("nfe4", Retorno);
                cmd.Parameters.AddWithValue("xml", xReturn);
                cmd.Parameters.AddWithValue("j8", Situacao);
                cmd.ExecuteReader().Close();

                cmd.Dispose();
                connection.Close();
            }
            catch (OdbcException ex)
            {
                connection.Close();
                string errorMessages = "Error:" +
                    ex.Errors[0].Message;
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(errorMessages);
                //Fecha o arquivo texto
                sr.Close();
            }

            // Reached both after a successful update and after a logged update failure, so the
            // form closes in either case.
            timer2.Enabled = true;
        }
        /// <summary>
        /// Appends one line to the on-screen text box. Refresh repaints at once, because these
        /// methods run on the UI thread inside a timer tick and a queued paint would only show
        /// after the blocking calls finish.
        /// </summary>
        public void ADDLOG(string log)
        {
            string r = textBox1.Text;
            r += log + "\r\n";
            textBox1.Text = r;
            this.Refresh();
            this.Invalidate();
        }
        /// <summary>
        /// Appends to the log file, creating it if needed. Every exception is swallowed, so logging
        /// can never interrupt a cancellation.
        /// </summary>
        private static void addlogs(string ole)
        {
            try
            {
                using (StreamWriter w = File.AppendText("c:\\Dordavio Smartoffice\\0logs.txt"))
                {
                    w.WriteLine(ole);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// State cancellation flow. It finds the authorized XML file, reads the key and protocol
        /// from NF, builds and signs an envEvento for event 110111, and sends it over SOAP 1.2.
        /// Depending on the reply it then updates NF and writes a cancelled copy of the XML.
        /// </summary>
        public void VAILANOVO()
        {
            ADDLOG("iniciando...");
            addlogs("VAILANOVO()");
            int opcaodecertificado = 1;
            // A mode of 0 is treated as 2. Mode 3 changes the repository folder at 443 and the
            // endpoint choice at 720 and 793.
            if (Program.MODONFE == 0)
            {
                Program.MODONFE = 2;
            }

            opcaodecertificado = 1;

            ADDLOG("passo 2... nfe tipo:" + Program.MODONFE.ToString());
            addlogs("passo 2... nfe tipo:" + Program.MODONFE.ToString());

            string nfe4id = "";
            string protocolo = "";
            string connectionstring = Program.DEFAULTDSN;
            // Selects the NF row for the current invoice. The same a3 filter is reused by the
            // final UPDATE at 946.
            string sqlstring = "SELECT * FROM NF where a1=" + Program.GLOBALNUMBERNF + "";
            if (Program.TIPOTRATAMENTO == (0))
            {
                sqlstring += " and a3='Entrada'";
            }
            if (Program.TIPOTRATAMENTO == (1))
            {
                sqlstring += " and a3='Saida'";
            }

            DateTime dnow3 = DateTime.Now;
            string datap = dnow3.ToString("MM-yyyy").ToString();
            // The previous month's folder name is used as a fallback at 453. AddMonths crosses the
            // year boundary, so month 01 becomes 12 of the year before.
            dnow3 = dnow3.AddMonths(-1);
            string datapant = dnow3.ToString("MM-yyyy").ToString();
            if (Program.MODONFE == 3)
            {
                // Program.DEFAULTNEWPATH itself is changed, so the switch to the NFC-E repository
                // persists for anything that reads the path later in the process.
                Program.DEFAULTNEWPATH = Program.DEFAULTNEWPATH.Replace("Repositorio NFE", "Repositorio NFC-E");
            }
            addlogs(sqlstring);
            ADDLOG(sqlstring);
            // First candidate path: DATAFOLDER is expected to contain the current "MM-yyyy"
            // folder, which is why replacing datap at 453 can switch to the previous month.
            string path2 = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.DATAFOLDER + Program.GLOBALNUMBERNF + "_autorizado.xml";
            ADDLOG(path2);
            addlogs(path2);
            if (!System.IO.File.Exists(path2))
            {
                string pathaux = path2;
                // Second candidate: the same path with the current month replaced by the previous
                // one.
                path2 = path2.Replace(datap, datapant);
                pathaux = pathaux.Replace(datap + "\\", "");
                if (!System.IO.File.Exists(path2))
                {
                    path2 = pathaux;
                    // Third candidate: the Aceitas folder directly, with no date folder.
                    path2 = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.GLOBALNUMBERNF + "_autorizado.xml";
                    if (!System.IO.File.Exists(path2))
                    {
                        string ideerro = "O arquivo referente a nota autorizada nao foi encontrado no repositorio! Caminho:" + path2;

                        addlogs(ideerro);

                        ADDLOG(ideerro);
                        StreamWriter sr;
                        sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                        //escreve a linha
                        sr.WriteLine(ideerro);
                        //Fecha o arquivo texto
                        sr.Close();
                        // If all three candidates are missing, the error is written and the method
                        // returns without enabling timer2, so the form stays open with the message
                        // in the text box.
                        return;
                    }
                }
            }

            OdbcConnection connection = new OdbcConnection(connectionstring);
            try
            {
                connection.Open();
                OdbcCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqlstring;

                OdbcDataReader wdr = cmd.ExecuteReader();
                // Columns are read by ordinal position, so any change to the column order of NF
                // changes what is read here.
                wdr.Read();
                if (wdr.IsDBNull(141) == false)
                {
                    wdr.GetString(141);
                }
                else
                {
                    // A missing value only shows a message box and the flow continues. For 144 and
                    // 145 the corresponding string then stays empty and is sent that way.
                    System.Windows.Forms.MessageBox.Show("SEM NUMERO DE RECIBO, CLique OK para continuar");
                }

                // Column 144 supplies nfe4id, which is used both as chNFe and inside the infEvento
                // Id. Column 145 supplies the protocol placed in nProt.
                if (wdr.IsDBNull(144) == false)
                {
                    nfe4id = wdr.GetString(144);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("SEM ID de NOTA FISCAL, CLique OK para continuar");
                }

                if (wdr.IsDBNull(145) == false)
                {
                    protocolo = wdr.GetString(145);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("SEM NUMERO DE PROTOCOLO, CLique OK para continuar");
                }
                wdr.Close();


                cmd.Dispose();
                connection.Close();
            }
            catch (Exception ex)
            {
                connection.Close();
                string errorMessages = "Error:" +
                    ex.Message;
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(errorMessages);
                //Fecha o arquivo texto
                sr.Close();
                // Any failure while reading the row is logged to the error file, and the form is
                // then closed through timer2.
                timer2.Enabled = true;
                return;
            }
            RegistryKey PegaRegistro = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio DoctorFood");
            string cer1 = (string)PegaRegistro.GetValue("CER1");
            string cer2 = (string)PegaRegistro.GetValue("CER2");
            string cerpath = (string)PegaRegistro.GetValue("CERPATH");
            string cerpass = (string)PegaRegistro.GetValue("CERPASS");
            addlogs("certificado:"+cer2);
            X509Certificate2 oX509Cert;
            // Same certificate choice as in VAILA2, but without the GETCERT override. "1" loads
            // from file, and anything else uses BuscaNome.
            if (cer2 == "1")
            {
                ADDLOG("certificado A1");
                oX509Cert = new X509Certificate2(cerpath, cerpass, X509KeyStorageFlags.MachineKeySet);
            }
            else
            {
                ADDLOG("certificado A3");
                oX509Cert = new X509Certificate2();
                Certificado cert = new Certificado();
                oX509Cert = cert.BuscaNome("");
                ADDLOG("certificado A3 chamado");
                

            }
            // The certificate option, always 1 at this point, is reused as the idLote value.
            string retorno2 = opcaodecertificado.ToString();
            string retorno = "";

            // The CNPJ is reduced to digits, and Program.CNPJGLOBAL itself is overwritten. For
            // example, 12.345.678/0001-90 becomes 12345678000190.
            Program.CNPJGLOBAL = Program.CNPJGLOBAL.Replace("-", "");
            Program.CNPJGLOBAL = Program.CNPJGLOBAL.Replace(".", "");
            Program.CNPJGLOBAL = Program.CNPJGLOBAL.Replace("/", "");

            DateTime WDataNota = DateTime.Now;
            // Local time with no offset. The offset suffix is added by the daylight and state
            // rules below.
            string wdatanota = WDataNota.ToString("yyyy-MM-ddTHH:mm:ss").ToString();

            retorno = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            retorno += "<envEvento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">";
            retorno = retorno + "<idLote>" + retorno2 + "</idLote>";
            retorno += "<evento xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"1.00\">";
            // The Id is "ID", then the same 110111 used in tpEvento at 618, then the key, then
            // "01" next to nSeqEvento 1 at 619. These three parts have to stay consistent with
            // those elements.
            retorno = retorno + "<infEvento Id=\"ID110111"+nfe4id+"01\">";
            retorno = retorno + "<cOrgao>" + Program.UFGLOBAL + "</cOrgao>";            
            retorno = retorno + "<tpAmb>" + Program.AMBIENTENFE.ToString() + "</tpAmb>";
            retorno = retorno + "<CNPJ>" + Program.CNPJGLOBAL + "</CNPJ>";
            retorno = retorno + "<chNFe>" + nfe4id + "</chNFe>";

            string campoUF = Program.UFGLOBALSTRING;
            // The starting offset depends on whether the local machine is in daylight saving time.
            // Per-state replacements then adjust the whole string built so far.
            bool isDaylight = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now);
            if (isDaylight)
            {
                retorno = retorno + "<dhEvento>" + wdatanota + "-02:00</dhEvento>";

                 // Daylight case. For example, state BA starts at -02:00 and is changed to -03:00
                 // here. The later BA and MT replacements find nothing left to replace.
                 if (campoUF == "RO" || campoUF == "AM" || campoUF == "RR" || campoUF == "AP" || campoUF == "PA" || campoUF == "MA" || campoUF == "TO" || campoUF == "CE" || campoUF == "PI" || campoUF == "PE" || campoUF == "BA" || campoUF == "RN" || campoUF == "PB" || campoUF == "AL" || campoUF == "SE" || campoUF == "MT")
                        retorno = retorno.Replace("-02:00", "-03:00");

                    if (campoUF == "AC")
                        retorno = retorno.Replace("-02:00", "-05:00");

                    if (campoUF == "BA")
                        retorno = retorno.Replace("-02:00", "-03:00");

                    if (campoUF == "MS" || campoUF == "MT")
                        retorno = retorno.Replace("-02:00", "-03:00");

            }
            else
            {
                retorno = retorno + "<dhEvento>" + wdatanota + "-03:00</dhEvento>";


                    // Standard case. State RO goes from -03:00 to -04:00, and AC from -03:00 to
                    // -05:00.
                    if (campoUF == "RO" || campoUF == "AM" || campoUF == "RR" || campoUF == "MT")
                        retorno = retorno.Replace("-03:00", "-04:00");

                    if (campoUF == "AC")
                        retorno = retorno.Replace("-03:00", "-05:00");

                    if (campoUF == "MS" || campoUF == "MT")
                        retorno = retorno.Replace("-03:00", "-04:00");
            }
            // Applied after both branches: PE always ends at -03:00, whichever offset the earlier
            // rules produced.
            if (campoUF == "PE")
            {
                retorno = retorno.Replace("-04:00", "-03:00");
                retorno = retorno.Replace("-02:00", "-03:00");
            }
            if (campoUF == "BA")
            {
                retorno = retorno.Replace("-04:00", "-03:00");
            }


            // The event body has a fixed sequence of 1 and a fixed justification text. Only the
            // protocol from column 145 varies.
            retorno = retorno + "<tpEvento>110111</tpEvento>";
            retorno = retorno + "<nSeqEvento>1</nSeqEvento>";
            retorno = retorno + "<verEvento>1.00</verEvento>";
            retorno += "<detEvento versao=\"1.00\">";
            retorno = retorno + "<descEvento>Cancelamento</descEvento>";
            retorno = retorno + "<nProt>" + protocolo + "</nProt>";
            retorno = retorno + "<xJust>Cancelamento de NFE</xJust>";
            retorno = retorno + "</detEvento>";
            retorno = retorno + "</infEvento>";
            retorno = retorno + "</evento>";
            retorno = retorno + "</envEvento>";

            ADDLOG("Preparando para assinar...");
            AssinaturaDigital Dig = new AssinaturaDigital();
            // Signs the infEvento element, whose Id was built at 568, and 0 means success. On
            // failure, the error file is written and the unsigned XML is saved to the root of
            // drive C as key + "2.xml". The "1.xml" file gets the signed text, which is still
            // empty at that point.
            int fx = Dig.Assinar(retorno, "infEvento", oX509Cert);
            string XML_ASSINADO = "";
            if (fx == 0)
            {
                XML_ASSINADO = Dig.XMLStringAssinado;
                ADDLOG("Assinado");
            }
            else
            {
                ADDLOG("erro ao assinar");
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine("Erro ao criar o xml de cancelamento");
                //Fecha o arquivo texto
                sr.Close();
                addlogs("Erro ao criar o XML de cancelamento!");
                StreamWriter sr4;
                sr4 = new StreamWriter("c:\\" + nfe4id + "1.xml");
                //escreve a linha
                sr4.WriteLine(XML_ASSINADO);
                //Fecha o arquivo texto
                sr4.Close();

                StreamWriter sr3;
                sr3 = new StreamWriter("c:\\" + nfe4id + "2.xml");
                //escreve a linha
                sr3.WriteLine(retorno);
                //Fecha o arquivo texto
                sr3.Close();
                return;
            }

            // Removes both closing tags wherever they appear and appends them again at the end.
            // Anything the signer placed after them therefore ends up inside evento and envEvento.
            XML_ASSINADO = XML_ASSINADO.Replace("</evento>", "");
            XML_ASSINADO = XML_ASSINADO.Replace("</envEvento>", "");
            XML_ASSINADO = XML_ASSINADO + "</evento>";
            XML_ASSINADO = XML_ASSINADO + "</envEvento>";
            addlogs(XML_ASSINADO);

            ADDLOG("Preparando para enviar");
            XmlDocument doc = new XmlDocument();
            // Whitespace is preserved so that the parsed document matches the signed bytes,
            // because any change to signed content would invalidate the digest.
            doc.PreserveWhitespace = true;
            doc.LoadXml(XML_ASSINADO);
            XmlNode Node = doc.DocumentElement;

            ADDLOG(Program.UFGLOBAL);
            string srtEndpointURL = "";
            // Endpoint selection. Later matches override earlier ones: the mode 3 block replaces
            // the NFe address for its listed states, and state 29 is checked last. A state missing
            // from both lists leaves the URL empty, so the call at 837 fails into its catch.
            if (Program.AMBIENTENFE == 2)
            {
                if (Program.UFGLOBAL == "41")//PR
                {
                    srtEndpointURL = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4?wsdl";
                }
                if (Program.UFGLOBAL == "51")//MT
                {

                    srtEndpointURL = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4?wsdl";

                }
                if (Program.UFGLOBAL == "31")//MG
                {

                        srtEndpointURL = "https://hnfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento";
                    
                }
                if (Program.UFGLOBAL == "35")//SP
                {
                    
                        srtEndpointURL = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nferecepcaoevento4.asmx";
                    
                }
                if (Program.UFGLOBAL == "13")//AM
                {
                    srtEndpointURL = "https://homnfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4";
                }
                if (Program.UFGLOBAL == "42")//SC
                {
                    srtEndpointURL = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                }
                if (Program.UFGLOBAL == "43")//RS
                {
                    srtEndpointURL = "https://homologacao.nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                }
                if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")//RJ ES RO
                {
                    srtEndpointURL = "https://nfe-homologacao.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                }

                if (Program.MODONFE == 3)
                {
                    if (Program.UFGLOBAL == "51")//MT
                    {
                        srtEndpointURL = "https://homologacao.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4";
                    }
                    if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26")//SC RJ SE PE
                    {
                        srtEndpointURL = "https://nfce-homologacao.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    }
                    if (Program.UFGLOBAL == "41")//PR
                    {
                        srtEndpointURL = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4?wsdl";
                    }
                    if (Program.UFGLOBAL == "43")//RS
                    {
                        srtEndpointURL = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    }
                    if (Program.UFGLOBAL == "50")//MS
                    {
                        srtEndpointURL = "https://hom.nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4?wsdl";
                    }
                }
                if(Program.UFGLOBAL == "29")//BA
                {
                    srtEndpointURL = "https://hnfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx";

                }
            }
            // Environment 1 uses the same pattern as environment 2, with the addition of state 50
            // for NFe.
            if (Program.AMBIENTENFE == 1)
            {
                if (Program.UFGLOBAL == "41")//PR
                {
                    srtEndpointURL = "https://nfe.sefa.pr.gov.br/nfe/NFeRecepcaoEvento4?wsdl";
                }
                if (Program.UFGLOBAL == "51")//MT
                {

                    srtEndpointURL = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/RecepcaoEvento4?wsdl";

                }
                if (Program.UFGLOBAL == "31")//MG
                {

                    srtEndpointURL = "https://nfe.fazenda.mg.gov.br/nfe2/services/RecepcaoEvento";

                }
                if (Program.UFGLOBAL == "13")//AM
                {
                    srtEndpointURL = "https://nfe.sefaz.am.gov.br/services2/services/RecepcaoEvento4";
                }
                if (Program.UFGLOBAL == "35")//SP
                {

                    srtEndpointURL = "https://nfe.fazenda.sp.gov.br/ws/nferecepcaoevento4.asmx";

                }
                if (Program.UFGLOBAL == "42")//SC
                {
                    srtEndpointURL = "https://nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                }
                if (Program.UFGLOBAL == "43")//RS
                {
                    srtEndpointURL = "https://nfe.sefaz.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx";
                }
                if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")//RJ ES RO
                {
                    srtEndpointURL = "https://nfe.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                }
                if (Program.UFGLOBAL == "50")//MS
                {
                    srtEndpointURL = "https://nfe.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4?wsdl";
                }
                if (Program.MODONFE == 3)
                {
                    if (Program.UFGLOBAL == "51")//MT
                    {
                        srtEndpointURL = "https://nfce.sefaz.mt.gov.br/nfcews/services/RecepcaoEvento4";
                    }
                    if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26")//SC RJ SE PE
                    {
                        srtEndpointURL = "https://nfce.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    }
                    if (Program.UFGLOBAL == "41")//PR
                    {
                        srtEndpointURL = "https://nfce.sefa.pr.gov.br/nfce/NFeRecepcaoEvento4?wsdl";
                    }
                    if (Program.UFGLOBAL == "43")//RS
                    {
                        srtEndpointURL = "https://nfce.sefazrs.rs.gov.br/ws/recepcaoevento/recepcaoevento4.asmx";
                    }
                    if (Program.UFGLOBAL == "50")//MS
                    {
                        srtEndpointURL = "https://nfce.sefaz.ms.gov.br/ws/NFeRecepcaoEvento4?wsdl";
                    }
                }
                if (Program.UFGLOBAL == "29")//BA
                {
                    srtEndpointURL = "https://nfe.sefaz.ba.gov.br/webservices/NFeRecepcaoEvento4/NFeRecepcaoEvento4.asmx";

                }
            }

            // These ServicePointManager settings are process-wide. CANCELARNUVEM later narrows the
            // protocol set to TLS 1.2 only.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // With no callback, the default .NET server certificate validation applies to the
            // HTTPS call.
            ServicePointManager.ServerCertificateValidationCallback = null;
            NFeRecepcaoEvento4.NFeRecepcaoEvento4 ws = new NFeRecepcaoEvento4.NFeRecepcaoEvento4();
            ws.Url = srtEndpointURL;
            ws.ClientCertificates.Add(oX509Cert);
            // The client certificate attached here is the same certificate that signed the event.
            ws.SoapVersion = SoapProtocolVersion.Soap12;
            addlogs(srtEndpointURL);
            addlogs(Program.UFGLOBAL);
            addlogs(Program.MODONFE.ToString());
            ADDLOG(srtEndpointURL);
            string xReturn = "";
            try
            {
                // The root node of the signed document is sent. Any exception, including an empty
                // URL, shows a message, logs it and closes the form.
                xReturn = ws.nfeRecepcaoEventoNF(Node).OuterXml;
            }
            catch (Exception ex)
            {
                string erro2 = "ERRO AO USAR O WEBSERVICE: " + ex.Message + " url:" + srtEndpointURL;
                MessageBox.Show(erro2);
                addlogs(erro2);
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(erro2);
                //Fecha o arquivo texto
                sr.Close();
                timer2.Enabled = true;
                return;
            }
            ADDLOG("ENVIO COMPLETO");
            addlogs(xReturn);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xReturn); //carrega o resultado
            // Tags are matched by local name anywhere in the reply. The first cStat and xMotivo
            // come from the batch level, and the second ones, when present, come from the event
            // result.
            XmlNodeList nfs_cStat = xmlDoc.GetElementsByTagName("cStat"); //variavel que vai ler as tag <cStat>
            XmlNodeList nfs_xMotivo = xmlDoc.GetElementsByTagName("xMotivo"); //variavel que vai ler a tag <xMotivo>

            string st = "";
            if (nfs_cStat != null && nfs_cStat.Count > 0)
            {
                st = nfs_cStat[0].InnerText.ToString(); //carrega o numero de retorno do cstat igual a 100/101/135, caso for = 205 dps tem que modificar a chave
            }
            string mot = "";
            if (nfs_xMotivo != null && nfs_xMotivo.Count > 0)
            {
                mot = nfs_xMotivo[0].InnerText.ToString(); //carrega a msg de retorno alerta! nota emitida em homologação (nao confundir com documentos rejeitados)
            }
            string st2 = "";
            // A second status exists only when the reply contains an event result element in
            // addition to the batch result.
            if (nfs_cStat != null && nfs_cStat.Count > 1)
            {
                st2 = nfs_cStat[1].InnerText.ToString(); //carrega o numero de retorno do cstat igual a 100/101/135, caso for = 205 dps tem que modificar a chave
            }


            string mot2 = "";
            if (nfs_xMotivo != null && nfs_xMotivo.Count > 1)
            {
                mot2 = nfs_xMotivo[1].InnerText.ToString(); //carrega a msg de retorno alerta! nota emitida em homologação (nao confundir com documentos rejeitados)
            }

            // Builds a single message. For example, xMotivo[0] "A", cStat[1] "135" and xMotivo[1]
            // "B" give "A 135 B".
            if (st2 != "")
            {
                mot = mot + " " + st2 + " " + mot2;
            }

            string erro = mot;
            addlogs(erro);
            // The reply counts as successful only when its text contains this phrase. Otherwise
            // the combined message is shown and the form closes with no database change.
            if (xReturn.IndexOf("Evento registrado e vinculado") == -1)
            {
                System.Windows.Forms.MessageBox.Show("PROBLEMA NO CANCELAMENTO:" + erro );
                timer2.Enabled = true;
                return;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(erro);

            }
            // A reply containing a rejection is written verbatim to the error file, and the row is
            // left unchanged.
            if (xReturn.IndexOf("Rejeição:") != -1)
            {
                StreamWriter sr;
                sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                //escreve a linha
                sr.WriteLine(xReturn);
                //Fecha o arquivo texto
                sr.Close();
                timer2.Enabled = true;
                return;
            }
            // Only batch status 128 or 155 in the first cStat leads to the database update and the
            // cancelled XML. Any other value ends at 966.
            if (st == ("128") || st == ("155"))
            {
                addlogs("stat = 128 ou 155");
                XmlNodeList nfs_nProt = xmlDoc.GetElementsByTagName("nProt"); //variavel que vai ler a tag <nProt>
                string nprotocolo = "";
                if (nfs_nProt != null && nfs_nProt.Count > 0)
                {

                    nprotocolo = nfs_nProt[0].InnerText.ToString();


                }
                else
                {
                    // With no nProt in the reply, the method returns without enabling timer2. The
                    // form stays open, showing the raw reply.
                    this.label1.Text = "Não foi possivel cancelar. Motivo:";
                    textBox1.Visible = true;
                    textBox1.Text = xReturn;
                    return;
                }
                XmlNodeList nfs_dhRegEvento = xmlDoc.GetElementsByTagName("dhRegEvento"); //variavel que vai ler a tag <dhRegEvento>
                string dhRegEvento = "";
                if (nfs_dhRegEvento != null && nfs_dhRegEvento.Count > 0)
                {
                    dhRegEvento = nfs_dhRegEvento[0].InnerText.ToString();
                }

                //variavel que vai ler a tag <verAplic>
                XmlNodeList nfs_verAplic = xmlDoc.GetElementsByTagName("verAplic");
                string verAplic = "";
                if (nfs_verAplic != null && nfs_verAplic.Count > 0)
                {
                    verAplic = nfs_verAplic[0].InnerText.ToString();
                }

                // j8 is set literally to 'Cancelada'. The four placeholders are filled
                // positionally by the EXECODBC call at 955.
                sqlstring = "UPDATE NF SET nfe4=?,nfe5=?,j8='Cancelada',nfe7protocolo=?,xmlresposta=? where a1=" + Program.GLOBALNUMBERNF + "";
                if (Program.TIPOTRATAMENTO == (0))
                {
                    sqlstring += " and a3='Entrada'";
                }
                if (Program.TIPOTRATAMENTO == (1))
                {
                    sqlstring += " and a3='Saida'";
                }
                EXECODBC(sqlstring, st, erro, nprotocolo, xReturn);
                this.label1.Text = "Nota cancelada!";
                addlogs("nota cancelada");

                // Uses the authorized file found at the start and the values from the reply. An
                // exception here propagates before timer2 is enabled.
                gerarxmlcancelamento(path2, Program.AMBIENTENFE.ToString(), nfe4id, dhRegEvento, nprotocolo, "", st, erro, verAplic);

                addlogs("FIM DO CANCELAMENTO");
                timer2.Enabled = true;
                return;
            }

            // Reached when the event was registered but the batch status was neither 128 nor 155.
            // The combined message is written to the error file.
            this.label1.Text = "Operação cancelada!";
            addlogs("FIM CANCELAMENTO - COM PROBLEMA");
            StreamWriter sr2;
            sr2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
            //escreve a linha
            sr2.WriteLine(erro);
            //Fecha o arquivo texto
            sr2.Close();
            timer2.Enabled = true;
        }

        private void DELETARNOTA(string nfnumber)
        {
        }

        /// <summary>
        /// Builds a cancelled copy of an authorized file. It keeps everything up to and including
        /// &lt;/NFe&gt;, appends a protNFe block from the given values, and writes the result next
        /// to the original.
        /// </summary>
        public void gerarxmlcancelamento(string path, string tpAmb, string chNFe, string dhRecbto, string nProt, string digVal, string cStat, string xmotivo, string verAplic)
        {
            string xmlnota = "";
            using (var sr = new StreamReader(path))
            {
                xmlnota = sr.ReadToEnd();
            }
            string digest = xmlnota;
            // If the source has a signature, digVal is replaced by the text between the first
            // DigestValue tags. Otherwise the passed value is kept.
            int start = digest.IndexOf("</DigestValue>");
            if (start != (-1))
            {
                digest = digest.Substring(0, start);
                start = digest.IndexOf("<DigestValue>");
                digest = digest.Substring(start, digest.Length - start);
                digest = digest.Replace("<DigestValue>", "");
                digVal = digest;
            }

            // The source must contain </NFe>. Without it IndexOf returns -1 and Substring throws,
            // and nothing is written.
            int start1 = xmlnota.IndexOf("</NFe>");
            xmlnota = xmlnota.Substring(0, start1);

            xmlnota = xmlnota + "</NFe>";
            // The appended block ends with </nfeProc>, so the source file is expected to have
            // opened an nfeProc element before NFe.
            xmlnota = xmlnota + "<protNFe versao=\"4.00\"><infProt>";

            xmlnota = xmlnota + "<tpAmb>" + tpAmb + "</tpAmb>";
            xmlnota = xmlnota + "<verAplic>" + verAplic + "</verAplic>";
            xmlnota = xmlnota + "<chNFe>" + chNFe + "</chNFe>";
           xmlnota = xmlnota + "<dhRecbto>" + dhRecbto + "</dhRecbto>";
            xmlnota = xmlnota + "<nProt>" + nProt + "</nProt>";
           xmlnota = xmlnota + "<digVal>"+digVal+"</digVal>";
            xmlnota = xmlnota + "<cStat>" + cStat + "</cStat>";
            xmlnota = xmlnota + "<xMotivo>" + xmotivo + "</xMotivo>";



            xmlnota = xmlnota + "</infProt></protNFe></nfeProc>";

            // For example, 123_autorizado.xml becomes 123_cancelado.xml. A name with neither
            // spelling of the marker would overwrite the source file itself.
            path = path.Replace("_autorizado", "_cancelado");
            path = path.Replace("_AUTORIZADO", "_cancelado");

            StreamWriter sr2;
            sr2 = new StreamWriter(path);
            //escreve a linha
            sr2.WriteLine(xmlnota);
            //Fecha o arquivo texto
            sr2.Close();
        }


        /// <summary>
        /// Runs a query and returns the first column as a string. It returns "" when there are no
        /// rows or the value is null, and "ERRO:" plus the message on an ODBC error.
        /// </summary>
        public string LOADSQL1ITEM(string sqlstring)
        {
            string connectionstring = Program.DEFAULTDSN;

            OdbcConnection connection = new OdbcConnection(connectionstring);
            string aa = "";
            try
            {
                connection.Open();
                OdbcCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqlstring;
                OdbcDataReader wdr = cmd.ExecuteReader();
                // Every row is read and each non-null value overwrites the last, so the result
                // comes from the last row, not the first.
                while (wdr.Read())
                {
                    if (wdr.IsDBNull(0) == false)
                    {
                        aa = wdr.GetString(0).ToString();
                    }
                }
                wdr.Close();
                cmd.Dispose();
                connection.Close();
            }
            catch (OdbcException ex)
            {
                connection.Close();
                aa = "ERRO:" + ex.Errors[0].Message;
            }
            return aa;
        }

        /// <summary>
        /// Remote API path. It gathers the invoice's protocol, key, state, CNPJ and series and
        /// posts them as form fields with method "CANCELAR". The reply text is stored in the error
        /// file, and the form closes.
        /// </summary>
        public void CANCELARNUVEM()
        {
            addlogs("CANCELARNUVEM()");
            string uri;
            uri = "https://nfe-cloud.example/smartofficeapi/sendnfe41.aspx";
            ADDLOG(uri);
            // A missing SVWEB value makes BASE null.
            string BASE = (string)Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\\\Microsoft").GetValue("SVWEB");
            string nfnumber = Program.GLOBALNUMBERNF;

            // These lookups have no a3 filter. If a lookup fails, the "ERRO:" text is what gets
            // posted as the field value.
            string nprotocolo = this.LOADSQL1ITEM("select nfe7protocolo from nf where a1=" + nfnumber);
            string nchavenfe = this.LOADSQL1ITEM("select nfe6 from nf where a1=" + nfnumber);

            string ambiente = Program.AMBIENTENFE.ToString();
            string metodo = "CANCELAR";
            string UFGLOBAL = Program.UFGLOBAL;
            ADDLOG("iniciando cancelamento nuvem... "+nfnumber);
            // Converts the numeric state code to its two-letter abbreviation, for example 41 to
            // PR. An unlisted code is sent unchanged.
            if (UFGLOBAL == "31")
            {
                UFGLOBAL = "MG";
            }
            if (UFGLOBAL == "29")
            {
                UFGLOBAL = "BA";
            }
            if (UFGLOBAL == "28")
            {
                UFGLOBAL = "SE";
            }
            if (UFGLOBAL == "41")
            {
                UFGLOBAL = "PR";
            }
            if (UFGLOBAL == "42")
            {
                UFGLOBAL = "SC";
            }
            if (UFGLOBAL == "25")
            {
                UFGLOBAL = "PB";
            }
            if (UFGLOBAL == "26")
            {
                UFGLOBAL = "PE";
            }
            if (UFGLOBAL == "24")
            {
                UFGLOBAL = "RN";
            }
            if (UFGLOBAL == "22")
            {
                UFGLOBAL = "PI";
            }
            if (UFGLOBAL == "23")
            {
                UFGLOBAL = "CE";
            }
            if (UFGLOBAL == "27")
            {
                UFGLOBAL = "AL";
            }
            if (UFGLOBAL == "33")
            {
                UFGLOBAL = "RJ";
            }
            if (UFGLOBAL == "32")
            {
                UFGLOBAL = "ES";
            }
            if (UFGLOBAL == "53")
            {
                UFGLOBAL = "DF";
            }
            if (UFGLOBAL == "52")
            {
                UFGLOBAL = "GO";
            }
            if (UFGLOBAL == "17")
            {
                UFGLOBAL = "TO";
            }
            if (UFGLOBAL == "51")
            {
                UFGLOBAL = "MT";
            }
            if (UFGLOBAL == "50")
            {
                UFGLOBAL = "MS";
            }
            if (UFGLOBAL == "12")
            {
                UFGLOBAL = "AC";
            }
            if (UFGLOBAL == "11")
            {
                UFGLOBAL = "RO";
            }
            if (UFGLOBAL == "14")
            {
                UFGLOBAL = "RR";
            }
            if (UFGLOBAL == "16")
            {
                UFGLOBAL = "AP";
            }
            if (UFGLOBAL == "15")
            {
                UFGLOBAL = "PA";
            }
            if (UFGLOBAL == "13")
            {
                UFGLOBAL = "AM";
            }
            if (UFGLOBAL == "21")
            {
                UFGLOBAL = "MA";
            }
            if (UFGLOBAL == "43")
            {
                UFGLOBAL = "RS";
            }
            if (UFGLOBAL == "35")
            {
                UFGLOBAL = "SP";
            }
            // Removes the "NFe" prefix so that only the digits of the key are posted.
            nchavenfe = nchavenfe.Replace("NFe", "");


            System.Net.ServicePointManager.Expect100Continue = true;
            // This overwrites the process-wide protocol set chosen in VAILANOVO, leaving TLS 1.2
            // only.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            RestClient client = new RestClient(uri);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // The series is padded to three digits, so 1 becomes "001".
            string serie = Program.globalserienfce.ToString().PadLeft(3, '0');
            request.AddParameter("metodo", metodo);
            request.AddParameter("protocolo", nprotocolo);
            request.AddParameter("chavenfe", nchavenfe);
            request.AddParameter("ambiente", ambiente);
            request.AddParameter("ufglobal", UFGLOBAL);
            request.AddParameter("uf", UFGLOBAL);
            request.AddParameter("cnpj", Program.CNPJGLOBAL);
            request.AddParameter("BASE", BASE);
            request.AddParameter("nfnumber", nfnumber);
            request.AddParameter("serie", serie);
            // The response content is written to the error file and timer2 is enabled whatever the
            // status code. Success or failure can only be seen in that text.
            IRestResponse response = client.Execute(request);
            string erro2 = response.Content;
            StreamWriter sr;
            sr = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
            //escreve a linha
            sr.WriteLine(erro2);
            //Fecha o arquivo texto
            sr.Close();
            addlogs("FIM DO CANCELAMENTO");
            timer2.Enabled = true;
            return;
        }
    }
}
