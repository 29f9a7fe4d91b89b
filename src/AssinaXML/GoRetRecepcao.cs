/*
 * Asks a state SOAP service for the result of a submitted invoice batch, identified by
 * Program.RECIBONUMERO, and shows that result. All work runs in the Load handler, before the form
 * appears. Loading picks a client certificate, builds a consReciNFe request and a cUF/versaoDados
 * header, and chooses the endpoint from Program.AMBIENTENFE, Program.UFGLOBAL and Program.MODONFE.
 * It then calls nfeRetRecepcao2 and writes selected fields of the reply into the read-only text
 * box. Fechar closes the form by setting DialogResult.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RestSharp;

namespace AssinaXML
{
    public partial class GoRetRecepcao : Form
    {
        public GoRetRecepcao()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs synchronously, so the window appears only after the web call returns; an exception
        /// from the call escapes this handler.
        /// </summary>
        private void GoRetRecepcao_Load(object sender, EventArgs e)
        {
            string recibogo = Program.RECIBONUMERO;
            Microsoft.Win32.RegistryKey key;
            // Creates the key if it does not exist; missing values then read as null.
            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio DoctorFood");

            String cert1 = (String)key.GetValue("CER1");
            String cert2 = (String)key.GetValue("CER2");
            String certpath = (String)key.GetValue("CERPATH");
            String certpass = (String)key.GetValue("CERPASS");
            key.Close();

            // When this mode is 255, Program.GETCERT may overwrite all four values through ref.
            if (Program.MODOOBROVOOBLADOR == 255)
            {
                Program.GETCERT(ref cert1, ref cert2, ref certpath, ref certpass);
            }

            X509Certificate2 output;
            // When CER2 is "1", the certificate is read from the CERPATH file with CERPASS into
            // the machine key set; otherwise Certificado.BuscaNome supplies it, replacing the
            // empty instance.
            if (cert2 == "1")
            {
                output = new X509Certificate2(certpath, certpass, X509KeyStorageFlags.MachineKeySet);

            }
            else
            {
                output = new X509Certificate2();
                Certificado certobj = new Certificado();

                output = certobj.BuscaNome("");
            }

            string xml = "";

            // The request carries version 2.00, the environment number and the receipt number; the
            // header sent with it also declares 2.00.
            xml = xml + "<consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"2.00\">";
            xml = xml + "<tpAmb>" + Program.AMBIENTENFE + "</tpAmb>";
            xml = xml + "<nRec>" + recibogo + "</nRec>";
            xml = xml + "</consReciNFe>";

            XmlDocument docX = new XmlDocument();
            docX.PreserveWhitespace = true;
            docX.LoadXml(xml);
            XmlNode solicitacao = docX.DocumentElement;

            AssinaXML.RetRecepcao2.nfeCabecMsg ca = new AssinaXML.RetRecepcao2.nfeCabecMsg();
            AssinaXML.RetRecepcao2.NfeRetRecepcao2 ws = new AssinaXML.RetRecepcao2.NfeRetRecepcao2();
            // The header's cUF is the same state code that selects the URL below.
            ca.cUF = Program.UFGLOBAL;

            ca.versaoDados = "2.00";

            // Stays unset when the environment or state is not listed.
            if (Program.AMBIENTENFE == 2)
            {
                if (Program.UFGLOBAL == "31")
                {
                    ws.Url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRetRecepcao2";
                }
                if (Program.UFGLOBAL == "35")
                {
                    ws.Url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx";
                }

                if (Program.UFGLOBAL == "41")
                {
                    ws.Url = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2?wsdl";
                }

                if (Program.UFGLOBAL == "51")
                {
                    ws.Url = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
                }

                if (Program.UFGLOBAL == "13")
                {
                    ws.Url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
                }

                if (Program.UFGLOBAL == "42")
                {
                    ws.Url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
                }

                // The single | is a logical OR on bool; both comparisons run, and either code
                // selects this host.
                if (Program.UFGLOBAL == "33" | Program.UFGLOBAL == "32")
                {
                    ws.Url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                }

                if (Program.UFGLOBAL == "26")
                {
                    ws.Url = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                }

                // Because this comes after the UF "26" branch, mode 0 replaces that URL with this
                // one. For example, with UF "26" and MODONFE 0, ws.Url is set twice, and the
                // second assignment wins.
                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                {
                    ws.Url = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4";
                }

            }

            if (Program.AMBIENTENFE == 1)
            {
                if (Program.UFGLOBAL == "31")
                {
                    ws.Url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRetRecepcao2";
                }
                if (Program.UFGLOBAL == "35")
                {
                    ws.Url = "https://nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx";
                }

                if (Program.UFGLOBAL == "41")
                {
                    ws.Url = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2?wsdl";
                }

                if (Program.UFGLOBAL == "51")
                {
                    ws.Url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
                }

                if (Program.UFGLOBAL == "13")
                {
                    ws.Url = "https://nfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
                }

                if (Program.UFGLOBAL == "42")
                {
                    ws.Url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
                }

                if (Program.UFGLOBAL == "33" | Program.UFGLOBAL == "32")
                {
                    ws.Url = "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                }

                if (Program.UFGLOBAL == "26")
                {
                    ws.Url = "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
                }

                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                {
                    ws.Url = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeRetAutorizacao4";
                }

            }

            // The header and certificate must be attached before the call, since the proxy sends
            // them with the request.
            ws.nfeCabecMsgValue = ca;
            ws.ClientCertificates.Add(output);

            // These process-wide settings stay in force for all later HTTP requests.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.DefaultConnectionLimit = 9999;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;

            string response;

            // The returned node is kept as XML text and parsed again below.
            response = ws.nfeRetRecepcao2(solicitacao).OuterXml;

                XmlDocument dt = new XmlDocument();

                dt.LoadXml(response);

                XmlNodeList chNFe;

                chNFe = dt.GetElementsByTagName("chNFe");


                XmlNodeList cStat;

                cStat = dt.GetElementsByTagName("cStat");

                XmlNodeList xMotivo;

                xMotivo = dt.GetElementsByTagName("xMotivo");

                XmlNodeList cUF;

                cUF = dt.GetElementsByTagName("cUF");

                XmlNodeList dhRecbto;

                dhRecbto = dt.GetElementsByTagName("dhRecbto");

                XmlNodeList digVal;

                digVal = dt.GetElementsByTagName("digVal");

                XmlNodeList nProt;

                nProt = dt.GetElementsByTagName("nProt");

                // The response repeats cStat and xMotivo: index 0 is the batch-level status and
                // index 1 is the invoice-level status inside the protocol, in document order. An
                // absent element (a batch still in process or rejected has no protocol) is shown
                // empty.
                String tresp;
                tresp = "Chave de Acesso:" + chNFe[0]?.InnerText + "\r\n";

                tresp = tresp + "Status:" + cStat[0]?.InnerText + "\r\n";

                tresp = tresp + "Resposta:" + xMotivo[0]?.InnerText + "\r\n";

                tresp = tresp + "UF:" + cUF[0]?.InnerText + "\r\n";

                tresp = tresp + "Data Recebimento:" + dhRecbto[0]?.InnerText + "\r\n";

                tresp = tresp + "Digest Value NF-E processada:" + digVal[0]?.InnerText + "\r\n";

                tresp = tresp + "Número do Protocolo:" + nProt[0]?.InnerText + "\r\n";

                tresp = tresp + "Status:" + cStat[1]?.InnerText + "\r\n";

                tresp = tresp + "Motivo:" + xMotivo[1]?.InnerText + "\r\n";

                // The "\r\n" separators put each field on its own line in the multiline box.
                textBox1.Text = tresp;
            
        }

        /// <summary>
        /// Setting DialogResult closes a form that was opened with ShowDialog and reports Cancel to
        /// the caller.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
