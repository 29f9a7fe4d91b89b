/*
 * Runs a one-off NF-e status query against a state web service and shows the outcome in a small
 * dialog. When the form loads it shows a waiting message. Half a second later the timer fires
 * OnTimer1, which reads certificate settings from the current user's registry, loads the client
 * certificate, builds a consStatServ request from Program.AMBIENTENFE and Program.UFGLOBAL, picks
 * the endpoint and sends it over SOAP 1.2. A cStat of 107 is shown as success and recorded through
 * EXECODBC; any other reply or a failed call is written to the text box. Prompt is a separate
 * helper that asks for one line of text.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Net;
using Microsoft.Win32;
using System.Globalization;
using RestSharp;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace AssinaXML
{
	/// <summary>
	/// Dialog that runs the status check by itself once shown; the user only reads the result and
	/// closes it.
	/// </summary>
	public class GoStatus : Form
	{
		/// <summary>
		/// Owns the timer, so disposing the form also disposes timer1.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TextBox textBox1;
		private Button button1;
		/// <summary>
		/// Created enabled with a 500 ms interval, so the check starts shortly after the form
		/// appears without any call from outside.
		/// </summary>
		private Timer timer1;
		public GoStatus()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
        /// <summary>
        /// Sets only the initial waiting text; OnTimer1 later appends to it, except when the
        /// certificate has expired, which replaces it.
        /// </summary>
        private void GoStatus_Load(object sender, EventArgs e)
        {
            if ((Program.MODONFE == 3))//NFC 
            {
                textBox1.Text = "Aguarde, verificando status para Cupom Fiscal Eletrônico...";
            }
            else
            {
                textBox1.Text = "Aguarde, verificando status NF-E...";
            }
        }
        /// <summary>
        /// Returns Cancel whatever the caption says, including after a successful check has changed
        /// it to "OK".
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
		/// <summary>
		/// Executes one SQL statement on the connection string in Program.DEFAULTDSN and discards
		/// any rows. Only OdbcException is caught; other exceptions reach the caller.
		/// </summary>
		public void EXECODBC(string sqlstring)
		{
			string stringconn = Program.DEFAULTDSN;
            OdbcConnection MyConnection;

			MyConnection = new OdbcConnection(stringconn);
			try
			{
				MyConnection.Open();
				OdbcCommand myCommand = MyConnection.CreateCommand();
				myCommand.CommandText =sqlstring;
				// A reader is opened only to run the statement and is closed at once, since no
				// rows are read.
				OdbcDataReader myReader = myCommand.ExecuteReader();
				myReader.Close();
				myCommand.Dispose();
				MyConnection.Close();
			}
			catch(OdbcException e)
			{
				MyConnection.Close();
				// Takes only the first ODBC error from the collection.
				string message = "Error:" + e.Errors[0].Message;
				// Opening the StreamWriter on a path replaces the file, so the log holds only the
				// latest error.
				StreamWriter stringtowrite = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				stringtowrite.WriteLine(message);
				stringtowrite.Close();
			}
		}
        /// <summary>
        /// Performs the whole status check on the UI thread; every early return leaves the text box
        /// showing how far it got.
        /// </summary>
        void OnTimer1(object sender, EventArgs e)
        {
            // Turned off first so the 500 ms timer fires this handler only once.
            timer1.Enabled = false;
            RegistryKey myKey;
            // CreateSubKey opens the key or creates it empty; absent values come back as null.
            myKey = Registry.CurrentUser.CreateSubKey(@"Software\DordaVio\DordaVio DoctorFood");
            string flagcert1 = (string)myKey.GetValue("CER1");
            string flagcert2 = (string)myKey.GetValue("CER2");
            string certpath = (string)myKey.GetValue("CERPATH");
            string certpass = (string)myKey.GetValue("CERPASS");
            myKey.Close();
            // A null or missing path makes File.Exists false, so the check stops here with a
            // message box.
            if (!File.Exists(certpath))
            {
                MessageBox.Show("CERTIFICADO NAO ENCONTRADO  !" + certpath);
                return ;
            }
            if(Program.MODOOBROVOOBLADOR == 255)
            {
                // May replace all four values read above; the existence check has already been
                // applied to the registry path, not to any path returned here.
                Program.GETCERT(ref flagcert1, ref flagcert2, ref certpath, ref certpass);
            }
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.DefaultConnectionLimit = 9999;
            // These ServicePointManager settings are process-wide and limit HTTPS to TLS 1.2 for
            // every later request in the program.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


            ServicePointManager.Expect100Continue = true;

            System.Security.Cryptography.X509Certificates.X509Certificate2 cert;
            int validadepositivo = 0;
            // Flag "1" loads the certificate from the file and password; any other value,
            // including null, falls back to the Certificado lookup below.
            if(flagcert2=="1")
            {
                X509Certificate2Collection root = new X509Certificate2Collection();
                // Imports every certificate in the file; the loop only walks and counts them.
                root.Import(certpath, certpass, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                int icount = 0;
                foreach (X509Certificate2 x509 in root)
                {
                    string first = x509.Subject;
                    string last = x509.Issuer;
                    string nome = "";
                    if (!string.IsNullOrEmpty(x509.FriendlyName))
                        nome = x509.FriendlyName;
                    icount++;
                }
                cert = new X509Certificate2(certpath, certpass, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                // Shows the path and a masked line in place of the password.
                textBox1.Text += certpath;
                textBox1.Text += "\r\n";
                textBox1.Text += "********";
                textBox1.Text += "\r\n";
                string validade;
                validade = cert.GetExpirationDateString();
                DateTime dt;
                dt = DateTime.Parse(validade);
                DateTime clocal1;
                DateTime clocal2;
                // GetExpirationDateString formats with the current culture, which Parse above
                // reads back whatever its layout.
                clocal1 = dt;
                clocal2 = DateTime.Now;
                DateTime cdata;
                // Warning window of ten days: expiry on the 20th gives cdata on the 10th, so a
                // check on the 15th sets the warning flag, and one on or after the 20th stops as
                // expired.
                cdata = clocal1.AddDays(-10);
                if (clocal1 <= clocal2)
                {
                    // Replaces the whole text instead of appending, then stops before any request
                    // is made.
                    textBox1.Text = "CERTIFICADO VENCIDO";
                    return;
                }
                if (cdata <= clocal2)
                {
                    validadepositivo = 255;
                }

            }
            else
            {
                // This path has no expiry check, so validadepositivo stays 0.
                cert = new X509Certificate2();
                Certificado cad = new Certificado();
                cert = cad.BuscaNome("");
            }
            string xml;
            xml = "";
            // Both modes produce the same root element with version 4.00.
            if((Program.MODONFE )==3)
            {
                xml += "<consStatServ xmlns=" + (char)34 + "http://www.portalfiscal.inf.br/nfe" + (char)34 + " versao=" + (char)34 + "4.00" + (char)34 + ">";
            }
            else
            {
                xml += "<consStatServ xmlns=" + (char)34 + "http://www.portalfiscal.inf.br/nfe" + (char)34 + " versao=" + (char)34 + "4.00" + (char)34 + ">";
            }
            // Values are concatenated unescaped; AMBIENTENFE 2 and UFGLOBAL "35" give
            // <tpAmb>2</tpAmb><cUF>35</cUF>. LoadXml below throws if these break the markup, and
            // nothing here catches it.
            xml += "<tpAmb>" + Program.AMBIENTENFE.ToString() + "</tpAmb>";
            xml += "<cUF>" + Program.UFGLOBAL + "</cUF>";
            xml += "<xServ>STATUS</xServ>";
            xml += "</consStatServ>";
            XmlDocument docx = new XmlDocument();
            docx.PreserveWhitespace = true;
            docx.LoadXml(xml);
            XmlNode solicitacao = docx.DocumentElement;
            string url;
            url = "";
            if (Program.AMBIENTENFE == 2)
            {
                //homologacao
                if (Program.UFGLOBAL == "31")
                    url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeStatus2";
                if (Program.UFGLOBAL == "35")
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfestatusservico4.asmx";
                if (Program.UFGLOBAL == "41")
                    url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "51")
                    url = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "13")
                    url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeStatusServico4";
                if (Program.UFGLOBAL == "42")
                    url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
                    url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                if (Program.UFGLOBAL == "28")
                    url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";

                if (Program.UFGLOBAL == "23")
                    url = "https://nfeh.sefaz.ce.gov.br/nfe2/services/NfeStatusServico2?wsdl";
                if (Program.UFGLOBAL == "50")
                    url = "https://hom.nfce.sefaz.ms.gov.br/ws/NFeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "26")
                    url = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                    url = @"https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4";
                if ((Program.MODONFE == 3) && (Program.UFGLOBAL == "41"))//NFCe++
                    url = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "29")
                    url = "https://hnfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx";
            }
            // Any other AMBIENTENFE value, or a state not listed, leaves url empty. In production,
            // UF "26" gets an address only when MODONFE is 3 or 0.
            if (Program.AMBIENTENFE == 1)
            {
                //producao
                if (Program.UFGLOBAL == "31")
                    url = @"https://nfe.fazenda.mg.gov.br/nfe2/services/NfeStatus2";
                if (Program.UFGLOBAL == "35")
                    url = @"https://nfe.fazenda.sp.gov.br/ws/nfestatusservico4.asmx";
                if (Program.UFGLOBAL == "41")
                    url = @"https://nfe.sefa.pr.gov.br/nfe/NFeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "51")
                    url = @"https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeStatusServico4?wsdl";
                if (Program.UFGLOBAL == "13")
                    url = @"https://nfe.sefaz.am.gov.br/services2/services/NfeStatusServico4";
                if (Program.UFGLOBAL == "42")
                    url = @"https://nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";
                if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
                    url = @"https://nfe.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                if (Program.UFGLOBAL == "28")
                    url = @"https://nfe.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx";

                if (Program.UFGLOBAL == "23")
                    url = @"https://nfe.sefaz.ce.gov.br/nfe2/services/NfeStatusServico2?wsdl";
                if (Program.UFGLOBAL == "50")
                    url = @"https://nfce.sefaz.ms.gov.br/ws/NFeStatusServico4?wsdl";
                if (Program.MODONFE == 3)/// NFCE++
                {
                    if (Program.UFGLOBAL == "41")
                        url = @"https://nfce.sefa.pr.gov.br/nfce/NFeStatusServico4?wsdl";
                    if (Program.UFGLOBAL == "26")
                        url = @"https://nfce.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico4.asmx";
                }
                if ((Program.MODONFE == 0) && (Program.UFGLOBAL == "26"))
                    url = @"https://nfe.sefaz.pe.gov.br/nfe-service/services/NFeStatusServico4";
                if (Program.UFGLOBAL == "29")
                    url = "https://nfe.sefaz.ba.gov.br/webservices/NFeStatusServico4/NFeStatusServico4.asmx";
            }

            textBox1.Text += url;
            textBox1.Text += "\r\n";
            // Only warns; execution continues to the request below with the empty address.
            if (url == "")
                MessageBox.Show("SEM URL ESTADO:" + Program.UFGLOBAL);

            Servico2.nfeCabecMsg cabecalho = new Servico2.nfeCabecMsg();
            Servico2.NfeStatusServico2 consulta2 = new Servico2.NfeStatusServico2();

            Servico3PR.nfeCabecMsg cabecalho3 = new Servico3PR.nfeCabecMsg();
            Servico3PR.NfeStatusServico3 consulta3 = new Servico3PR.NfeStatusServico3();

            // Replaces the process-wide validation callback, accepting a server certificate only
            // when there are no SSL policy errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(
                        delegate (object s, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });

            string xmlret = "";
            NFeStatusServico4.NFeStatusServico4 consulta = new NFeStatusServico4.NFeStatusServico4();
            consulta.Url = url;
            // The certificate chosen above is sent as the TLS client certificate.
            consulta.ClientCertificates.Add(cert);
            consulta.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            try
            {
                xmlret = consulta.nfeStatusServicoNF(solicitacao).OuterXml;
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                Program.TEMCONEXAO = -1;
                StreamWriter stringtowrite2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                stringtowrite2.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA");
                stringtowrite2.Close();
                textBox1.Text += ex.ToString();
                return;
            }
            catch (Exception ex1)
            {
                Program.TEMCONEXAO = -1;
                StreamWriter stringtowrite1 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                stringtowrite1.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA");
                stringtowrite1.Close();
                textBox1.Text += ex1.ToString();
                return;
            }

            XmlDocument xmlmount;
            xmlmount = new XmlDocument();
            // A null resolver keeps LoadXml from fetching any external resource referenced by the
            // reply.
            xmlmount.XmlResolver = null;
            xmlmount.LoadXml(xmlret);
            XmlNodeList myxmllist;
            XmlNodeList myxmllist1;
            XmlNodeList myxmllist2;
            // Each lookup takes the first element with that tag anywhere in the reply, with no
            // namespace check; a missing tag leaves the string empty.
            myxmllist = xmlmount.GetElementsByTagName("cStat");
            myxmllist1 = xmlmount.GetElementsByTagName("xMotivo");
            myxmllist2 = xmlmount.GetElementsByTagName("cUF");
            string strretornoX;
            string strretornoX1;
            string strretornoX2;

            strretornoX = "";
            if ((myxmllist != null) && (myxmllist.Count > 0))
            {
                strretornoX = myxmllist[0].InnerText.ToString();
            }

            strretornoX1 = "";
            if ((myxmllist1 != null) && (myxmllist1.Count > 0))
            {
                strretornoX1 = myxmllist1[0].InnerText.ToString();
            }

            strretornoX2 = "";
            if ((myxmllist2 != null) && (myxmllist2.Count > 0))
            {
                strretornoX2 = myxmllist2[0].InnerText.ToString();
            }

            // 107 is the only cStat this code treats as success.
            if (strretornoX == "107")
            {
                // Turns the numeric state code in the reply into its abbreviation, so "35" is
                // shown as "SP"; an unlisted code is shown as the number.
                if (strretornoX2 == "31")
                    strretornoX2 = "MG";
                if (strretornoX2 == "29")
                    strretornoX2 = "BA";
                if (strretornoX2 == "28")
                    strretornoX2 = "SE";
                if (strretornoX2 == "41")
                    strretornoX2 = "PR";
                if (strretornoX2 == "42")
                    strretornoX2 = "SC";
                if (strretornoX2 == "25")
                    strretornoX2 = "PB";
                if (strretornoX2 == "26")
                    strretornoX2 = "PE";
                if (strretornoX2 == "24")
                    strretornoX2 = "RN";
                if (strretornoX2 == "22")
                    strretornoX2 = "PI";
                if (strretornoX2 == "23")
                    strretornoX2 = "CE";
                if (strretornoX2 == "27")
                    strretornoX2 = "AL";
                if (strretornoX2 == "33")
                    strretornoX2 = "RJ";
                if (strretornoX2 == "32")
                    strretornoX2 = "ES";
                if (strretornoX2 == "53")
                    strretornoX2 = "DF";
                if (strretornoX2 == "52")
                    strretornoX2 = "GO";
                if (strretornoX2 == "17")
                    strretornoX2 = "TO";
                if (strretornoX2 == "51")
                    strretornoX2 = "MT";
                if (strretornoX2 == "50")
                    strretornoX2 = "MS";
                if (strretornoX2 == "12")
                    strretornoX2 = "AC";
                if (strretornoX2 == "11")
                    strretornoX2 = "RO";
                if (strretornoX2 == "14")
                    strretornoX2 = "RR";
                if (strretornoX2 == "16")
                    strretornoX2 = "AP";
                if (strretornoX2 == "15")
                    strretornoX2 = "PA";
                if (strretornoX2 == "13")
                    strretornoX2 = "AM";
                if (strretornoX2 == "21")
                    strretornoX2 = "MA";
                if (strretornoX2 == "43")
                    strretornoX2 = "RS";
                if (strretornoX2 == "35")
                    strretornoX2 = "SP";



                // Only adjusts the service reason text for display.
                strretornoX1 = strretornoX1.Replace("Servico", "Serviço");

                // Larger bold font and aqua text mark the success message.
                Font fonteStatus = new Font("Times New Roman", 16, FontStyle.Bold);
                textBox1.ForeColor = Color.Aqua;
                textBox1.Font = fonteStatus;

                textBox1.Text += "STATUS:" + strretornoX1 + " no estado " + strretornoX2;
                button1.Text = "OK";
                if (validadepositivo == 255)
                {
                    // Set only by the file-certificate path when expiry is within ten days.
                    textBox1.Text += " CERTIFICADO VAI VENCER EM BREVE! ATENCAO !!!!!";

                }
                // Runs only on success; EXECODBC logs an ODBC failure and returns without telling
                // this method.
                this.EXECODBC("update empresa set g7='1'");

            }
            else
            {
                // Shows the raw reply so the returned code and reason can be read.
                textBox1.Text += "NAO FOI POSSIVEL CONFIRMAR O STATUS.\r\n" +
                    "ERRO TECNICO:\r\n"+xmlret;
                return;
            }
        }
		/// <summary>
		/// Disposes the designer container, which also releases timer1.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer-built layout; wires the button, the self-starting timer and the Load handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(12, 3);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(625, 181);
			this.textBox1.TabIndex = 0;
			this.textBox1.TabStop = false;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(282, 196);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "Fechar";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.OnTimer1);
			// 
			// GoStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(649, 231);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoStatus";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Receita Federal Status";
			this.Load += new System.EventHandler(this.GoStatus_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

/// <summary>
/// Standalone input box built in code, with no designer file.
/// </summary>
public static class Prompt
{
    /// <summary>
    /// Returns the typed text when OK is pressed or Enter is used through AcceptButton; closing the
    /// window any other way returns an empty string.
    /// </summary>
    public static string ShowDialog(string text, string caption)
    {
        Form prompt = new Form()
        {
            Width = 500,
            Height = 150,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            Text = caption,
            StartPosition = FormStartPosition.CenterScreen
        };
        Label textLabel = new Label() { Left = 50, Top = 20, Text = text };
        TextBox textBox = new TextBox() { Left = 50, Top = 50, Width = 400 };
        Button confirmation = new Button() { Text = "Ok", Left = 350, Width = 100, Top = 70, DialogResult = DialogResult.OK };
        // The button's DialogResult already ends the modal loop; this handler also closes the form
        // explicitly.
        confirmation.Click += (sender, e) => { prompt.Close(); };
        prompt.Controls.Add(textBox);
        prompt.Controls.Add(confirmation);
        prompt.Controls.Add(textLabel);
        prompt.AcceptButton = confirmation;

        return prompt.ShowDialog() == DialogResult.OK ? textBox.Text : "";
    }
}
}
