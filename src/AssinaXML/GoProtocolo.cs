/*
 * Looks up the authorization status of one invoice access key at a state SOAP web service and
 * records the returned protocol number. Loading the form sets Program.MODONFE to 2 and starts a
 * one-shot timer. OnTimer1 then does the work: it picks a client certificate, builds a consSitNFe
 * request, chooses the endpoint from Program.AMBIENTENFE, Program.UFGLOBAL and MODONFE, and calls
 * nfeConsultaNF. The reply is either written to a file and shown in the text box, or its nProt is
 * stored through EXECODBC into the NF row whose nfe6 matches the key.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Xml;
using RestSharp;
using System.Security.Cryptography.X509Certificates;


namespace AssinaXML
{
    public partial class GoProtocolo : Form
    {
        public GoProtocolo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Resets the mode to 2 on every load, so a 3 left over from an earlier lookup does not
        /// carry over; OnTimer1 may raise it to 3 again.
        /// </summary>
        public void LOADTIPODENFE()
        {
            Program.MODONFE = 2;
        }

        /// <summary>
        /// The form does no network work here; it only arms the timer, so the web call starts after
        /// loading has finished and the "Aguarde..." label is already on screen.
        /// </summary>
        private void GoProtocolo_Load(object sender, EventArgs e)
        {
            LOADTIPODENFE();

            // With the designer's 500 ms interval, OnTimer1 first fires about half a second after
            // load.
            timer1.Enabled = true;
        }
        /// <summary>
        /// Runs a statement that takes no parameters by passing an empty array to the private
        /// overload.
        /// </summary>
        public void EXECODBC(string sqlstring)
        {
            EXECODBC(sqlstring, new string[0]);
        }
        /// <summary>
        /// Opens a fresh ODBC connection on Program.DEFAULTDSN for each call and runs one
        /// statement. An OdbcException is reported in a message box instead of being thrown, so
        /// callers go on as if the statement had run.
        /// </summary>
        private void EXECODBC(string sqlstring, params string[] parametros)
        {           
            string dsntogo = Program.DEFAULTDSN;

            System.Data.Odbc.OdbcConnection cnado = new System.Data.Odbc.OdbcConnection(dsntogo);
            try
            {
                cnado.Open();
                System.Data.Odbc.OdbcCommand cmd = cnado.CreateCommand();
                cmd.CommandText = sqlstring;
                foreach (string parametro in parametros)
                {
                    // ODBC markers are positional, so values bind to the "?" marks strictly in
                    // array order; the "?" name itself plays no part.
                    cmd.Parameters.AddWithValue("?", parametro);
                }
                // The reader is opened only to run the statement and is closed at once, since no
                // rows are read.
                cmd.ExecuteReader().Close();
                cmd.Dispose();
                cnado.Close();
            }
            catch (System.Data.Odbc.OdbcException ex)
            {
                cnado.Close();
                // Shows only the first entry of the ODBC error collection.
                MessageBox.Show("Error:" + ex.Errors[0].Message);

            }
        }
        /// <summary>
        /// Disposing the form closes it. This is the only way out of the MODOCONSULTAR view, which
        /// leaves the form open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            this.Dispose();
        }

        /// <summary>
        /// Runs the whole lookup on the UI thread, so the window does not respond until the web
        /// call returns.
        /// </summary>
        private void OnTimer1(object sender, EventArgs e)
        {
            // Turned off first so the tick handler runs only once, even though the call below
            // takes longer than the interval.
            timer1.Enabled = false;

            string chaveloc = Program.CHAVEDEACCESSO;

            // Reads two characters starting at zero-based offset 20 of the key, the 21st and 22nd
            // characters. If they are "65", MODONFE becomes 3, which selects the second set of
            // endpoints below. A key shorter than 22 characters makes Substring throw.
            if (chaveloc.Substring(20, 2) == "65")
            {
                Program.MODONFE = 3;
            }

            string chavetogo = Program.CHAVEDEACCESSO;
            Microsoft.Win32.RegistryKey key;
            // CreateSubKey opens the key and creates it if missing; any absent value then comes
            // back as null from GetValue.
            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio DoctorFood");

            String cert1 = (String)key.GetValue("CER1");
            String cert2 = (String)key.GetValue("CER2");
            String certpath = (String)key.GetValue("CERPATH");
            String certpass = (String)key.GetValue("CERPASS");
            // When this mode is 255, Program.GETCERT may replace all four registry values through
            // the ref parameters.
            if (Program.MODOOBROVOOBLADOR == 255)
            {
            Program.GETCERT(ref cert1, ref cert2, ref certpath, ref certpass);
            }

            X509Certificate2 output;
            // When CER2 is "1", the certificate is loaded from the file at CERPATH with the
            // CERPASS password into the machine key set; any other value, null included, uses
            // Certificado.BuscaNome instead.
            if (cert2 == "1")
            {
                output = new X509Certificate2(certpath, certpass, X509KeyStorageFlags.MachineKeySet);

            }
            else
            {
                output = new X509Certificate2();
                Certificado certobj = new Certificado();

                // Replaces the empty certificate made just above.
                output = certobj.BuscaNome("");
            }

            string xml = "";
        
            // Modes 2 and 3 send the same request body: the environment number, the CONSULTAR
            // service and the full access key.
            if (Program.MODONFE == 2)
            {
                xml = xml + "<consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">";
                xml = xml + "<tpAmb>" + Program.AMBIENTENFE.ToString() + "</tpAmb>";
                xml = xml + "<xServ>CONSULTAR</xServ>";
                xml = xml + "<chNFe>" + chaveloc + "</chNFe>";
                xml = xml + "</consSitNFe>";
            }

            if (Program.MODONFE == 3)
            {
                xml = xml + "<consSitNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">";
                xml = xml + "<tpAmb>" + Program.AMBIENTENFE.ToString() + "</tpAmb>";
                xml = xml + "<xServ>CONSULTAR</xServ>";
                xml = xml + "<chNFe>" + chaveloc + "</chNFe>";
                xml = xml + "</consSitNFe>";
            }
            // Shows the request text in a box that must be closed before anything is sent.
            MessageBox.Show(xml);
            XmlDocument docX = new XmlDocument();
            // The document element is sent as-is as the SOAP body, so whitespace is kept rather
            // than normalized.
            docX.PreserveWhitespace = true;
            docX.LoadXml(xml);
            XmlNode solicitacao = docX.DocumentElement;

            // Endpoint choice is a chain of independent ifs in which a later match overwrites an
            // earlier one. For example, with AMBIENTENFE 2, UF "41" and MODONFE 3, urlgo is first
            // set to NFeConsulta3 and then replaced by the NFeConsultaProtocolo4 host in the
            // mode-3 block. It stays empty when no branch matches.
            string urlgo = "";
            if (Program.AMBIENTENFE == 2)
            {
                if (Program.UFGLOBAL == "31")
                {
                    urlgo = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2";
                }
                if (Program.UFGLOBAL == "35")
                {
                    urlgo = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeconsultaprotocolo4.asmx";
                }

                if (Program.UFGLOBAL == "41")
                {
                    urlgo = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeConsulta3?wsdl";
                }

                if (Program.UFGLOBAL == "51")
                {
                    urlgo = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4?wsdl";
                }

                if (Program.UFGLOBAL == "13")
                {
                    urlgo = "https://homnfe.sefaz.am.gov.br/services2/services/NfeConsulta4";
                }

                if (Program.UFGLOBAL == "42")
                {
                    urlgo = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                if (Program.UFGLOBAL == "43")
                {
                    urlgo = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                if (Program.UFGLOBAL == "28")
                {
                    urlgo = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                // Runs after the general state list, so for the four states it covers, mode 3
                // replaces the URL chosen above.
                if (Program.MODONFE == 3)
                {
                    if (Program.UFGLOBAL == "51")
                    {
                        urlgo = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeConsulta4";
                    }

                    if (Program.UFGLOBAL == "41")
                    {
                        urlgo = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4?wsdl";
                    }

                    if (Program.UFGLOBAL == "50")
                    {
                        urlgo = "https://homologacao.nfce.fazenda.ms.gov.br/homologacao/services2/NfeConsulta2";
                    }

                    if (Program.UFGLOBAL == "26")
                    {
                        urlgo = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    }

                }

                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                {
                    urlgo = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4";
                }


                if (Program.UFGLOBAL == "29")
                {
                    urlgo = "https://hnfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx";
                }

            }
            if (Program.AMBIENTENFE == 1)
            {
                if (Program.UFGLOBAL == "31")
                {
                    urlgo = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeConsulta2";
                }
                if (Program.UFGLOBAL == "35")
                {
                    urlgo = "https://nfe.fazenda.sp.gov.br/ws/nfeconsultaprotocolo4.asmx";
                }

                if (Program.UFGLOBAL == "41")
                {
                    urlgo = "https://nfe.fazenda.pr.gov.br/nfe/NFeConsulta3?wsdl";
                }

                if (Program.UFGLOBAL == "51")
                {
                    urlgo = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeConsulta4?wsdl";
                }

                if (Program.UFGLOBAL == "13")
                {
                    urlgo = "https://nfe.sefaz.am.gov.br/services2/services/NfeConsulta4";
                }

                if (Program.UFGLOBAL == "42")
                {
                    urlgo = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                if (Program.UFGLOBAL == "43")
                {
                    urlgo = "https://nfe.sefaz.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                if (Program.UFGLOBAL == "28")
                {
                    urlgo = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx";
                }

                if (Program.MODONFE == 3)
                {
                    if (Program.UFGLOBAL == "51")
                    {
                        urlgo = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeConsulta4";
                    }

                    if (Program.UFGLOBAL == "41")
                    {
                        urlgo = "https://nfce.sefa.pr.gov.br/nfce/NFeConsultaProtocolo4?wsdl";
                    }

                    if (Program.UFGLOBAL == "50")
                    {
                        urlgo = "https://nfce.fazenda.ms.gov.br/producao/services2/NfeConsulta2";
                    }

                    if (Program.UFGLOBAL == "26")
                    {
                        urlgo = "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta4.asmx";
                    }


                }

                if (Program.UFGLOBAL == "29")
                {
                    urlgo = "https://nfe.sefaz.ba.gov.br/webservices/NFeConsultaProtocolo4/NFeConsultaProtocolo4.asmx";
                }

                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                {
                    urlgo = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeConsultaProtocolo4";
                }




            }
            // These ServicePointManager settings apply to the whole process and remain in effect
            // for every later HTTP request, not just this call.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.DefaultConnectionLimit = 9999;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;
            AssinaXML.NFeConsultaProtocolo4.NFeConsultaProtocolo4 ws2 = new AssinaXML.NFeConsultaProtocolo4.NFeConsultaProtocolo4();
            ws2.Url = urlgo;
            ws2.ClientCertificates.Add(output);
            // Sent as SOAP 1.2 instead of the proxy default.
            ws2.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            string response = "";
           
            // Only the XML of the returned node is kept. A transport or SOAP fault is not caught
            // here.
            response = ws2.nfeConsultaNF(solicitacao).OuterXml;
            XmlNodeList cStat;
            XmlNodeList nProt;
            
            // When this mode is 255, the raw reply is saved and displayed, and the method returns
            // without touching the database; the form stays open until Fechar.
            if (Program.MODOCONSULTAR == 255)
            {
                string saida = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.DATAFOLDER + Program.GLOBALNUMBERNF + "_consulta.xml";

                // File.CreateText overwrites any earlier reply saved for the same invoice number
                // in that folder.
                StreamWriter sw = File.CreateText(saida);
                sw.Write(response);
                sw.Close();
                button1.Visible = true;
                textBox1.Visible = true;
                label1.Text = "XML Resposta:";

                // Passing the reply through XDocument re-indents it for reading.
                textBox1.Text = System.Xml.Linq.XDocument.Parse(response).ToString();

                return;
            }
            XmlDocument dt = new XmlDocument();

            dt.LoadXml(response);

            cStat = dt.GetElementsByTagName("cStat");

            nProt = dt.GetElementsByTagName("nProt");

            // When the reply holds no nProt, the list indexer yields null and InnerText throws.
            // The catch turns that into the "not sent" message and an early return, which leaves
            // the form open.
            try
            {
                string pp = nProt[0].InnerText.ToString();
            }
            catch (Exception)
            {
                MessageBox.Show("Está nota nao foi enviada a receita estadual por conter erros.");
                return;
            }

            // A non-empty status is taken as success, whatever its code.
            if (cStat[0].InnerText.ToString() != "")
            {

                string protge = nProt[0].InnerText.ToString();
                // Binding order matters: protge fills the first "?" (nfe7protocolo) and chavetogo
                // fills the second (nfe6).
                string sqlgo = "UPDATE NF SET nfe7protocolo=? where nfe6=?";

                EXECODBC(sqlgo, protge, chavetogo);

                MessageBox.Show("Protocolo recuperado, pode prosseguir para o cancelamento da nota!");
                // Closes the form once the protocol has been stored.
                this.Dispose();

            }
            else
            {
                // Shows the whole raw reply as the reason.
                MessageBox.Show("ERRO - Clique OK para receber MOTIVO");
                MessageBox.Show(response);
                this.Dispose();
            }


        }
    }
}
