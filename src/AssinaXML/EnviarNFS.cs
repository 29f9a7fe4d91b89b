/*
 * Sends a service-invoice batch (NFS-e) to a municipal web service from a small progress window,
 * then records the outcome in a database row. Loading the form starts a one-shot timer whose tick
 * runs ENVIAAGORA on the UI thread, then starts a second timer whose tick closes the form.
 * ENVIAAGORA loads the batch XML from Program.GLOBALNAME, picks a client certificate from registry
 * settings, posts the batch, pulls the protocol number out of the reply, and writes status,
 * protocol and raw reply into the NFS table over ODBC. Finally it posts a message to another
 * top-level window found by its class name.
 */
#region using directives

using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Data.Odbc;
using AssinaXML.NFS;

#endregion

namespace AssinaXML
{
	public class EnviarNFS : System.Windows.Forms.Form
	{
		 /// <summary>
		 /// Owns both timers, so disposing it in Dispose also disposes them.
		 /// </summary>
		 private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer timer2;
		
		[DllImport("User32.Dll", EntryPoint="FindWindow")]
		
		public static extern int FindWindow(string lpClassName, string lpWindowName);
		
		[DllImport("User32.Dll", EntryPoint="GetClassName")]
		
		public static extern int GetClassName(int hwnd, StringBuilder lpClassName, int nMaxCount);
		
		[DllImport("User32.Dll", EntryPoint="PostMessage")]
		public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);
		
		public EnviarNFS()
		{
		    //
		    // The InitializeComponent() call is required for Windows Forms designer support.
		    //
		    InitializeComponent();
		}
		
		/// <summary>
		/// Reads and rewrites the whole Text on each call, adding a CRLF so each entry gets its own
		/// line.
		/// </summary>
		public void ADDLOG(String log)
		{
		    string old=textBox1.Text;
		    old=old+log+"\r\n";
		    textBox1.Text=old;
		}
		
		/// <summary>
		/// The ProgressBar keeps its default Maximum of 100, so the increments of 10, 50 and 100
		/// add up past it and leave the bar full.
		/// </summary>
		void EnviarNFSLoad(object sender, System.EventArgs e)
		{
		    progressBar1.Increment(10);
		    timer1.Enabled=true;
		    ADDLOG("Iniciando conexão...");
		}
		/// <summary>
		/// The timer is switched off first, so the send runs once rather than again every 300 ms
		/// after it returns.
		/// </summary>
		void Timer1Tick(object sender, System.EventArgs e)
		{
		    timer1.Enabled=false;
		    ENVIAAGORA();
		    ADDLOG("Fechando janela em 2 segundos...");
		    timer2.Enabled=true;
		}
		void Timer2Tick(object sender, System.EventArgs e)
		{
		    timer2.Enabled=false;
		    // When the form is shown modally, setting DialogResult closes it; the caller gets
		    // Cancel whether the send worked or not.
		    this.DialogResult=DialogResult.Cancel;
		}
		/// <summary>
		/// FindWindow returns 0 when no window has that class, and then nothing is posted.
		/// PostMessage queues message 6661 with zero arguments and returns without waiting for it
		/// to be handled.
		/// </summary>
		public void FINALIZARPROCESSO()
		{
		    int hwn = FindWindow("DoctorFood",null);
		    if (hwn!=0)
		    {
		        PostMessage((IntPtr)hwn, 6661, 0, 0);
		    }        
		}
         /// <summary>
         /// Reorders a "A-B-C D:E:F" timestamp into "C/B/A D:E:F". The input needs two hyphens,
         /// then a space, then two colons in that order. If any is missing, IndexOf gives -1 and
         /// Substring throws ArgumentOutOfRangeException.
         /// </summary>
         public String FAZDATA(String DATAENVIO)
         {
             int i = DATAENVIO.IndexOf("-");
             string j1 = DATAENVIO.Substring(0, i);
             DATAENVIO = DATAENVIO.Substring(i + 1, DATAENVIO.Length - i - 1);

             i = DATAENVIO.IndexOf("-");
             string j2 = DATAENVIO.Substring(0, i);
             DATAENVIO = DATAENVIO.Substring(i + 1, DATAENVIO.Length - i - 1);

             i = DATAENVIO.IndexOf(" ");
             string j3 = DATAENVIO.Substring(0, i);
             DATAENVIO = DATAENVIO.Substring(i + 1, DATAENVIO.Length - i - 1);

             i = DATAENVIO.IndexOf(":");
             string h1 = DATAENVIO.Substring(0, i);
             DATAENVIO = DATAENVIO.Substring(i + 1, DATAENVIO.Length - i - 1);

             i = DATAENVIO.IndexOf(":");
             string h2 = DATAENVIO.Substring(0, i);
             DATAENVIO = DATAENVIO.Substring(i + 1, DATAENVIO.Length - i - 1);

             string h3 = DATAENVIO;

             string DATAFORMATADA = j3 + "/" + j2 + "/" + j1 + " " + h1 + ":" + h2 + ":" + h3;

             return DATAFORMATADA;
         }
		public void ENVIAAGORA()
		{
            // When NOTADEENTRADA is 255, it only writes a status text file and returns. It sends
            // nothing, skips the table update and does not call FINALIZARPROCESSO.
            if (Program.NOTADEENTRADA == 255)
            {
                this.textBox1.Text = "";
                this.progressBar1.Increment(100);
                label1.Text = "NOTA FISCAL GERADA!";
                StreamWriter sw = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
                sw.WriteLine("Nota fiscal eletronica de entrada gerada!");
                sw.Close();
                return;
            }
		    if (Program.HIDEMODE!=255)
		    {
		        // The TopMost owner keeps the question above other windows. Answering No returns
		        // before any certificate, network or database work.
		        Form frmAlert = new Form { TopMost = true };
		         if(MessageBox.Show(frmAlert,"Nota fiscal de Serviços validada, deseja enviar ?", "Atenção", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
		         
            }
		    // SELECIONA O CERTIFICADO
		    RegistryKey chave = Registry.CurrentUser.CreateSubKey(@"Software\DordaVio\DordaVio DoctorFood");
		    string cert1 = (string)chave.GetValue("CER1");
		    string cert2 = (string)chave.GetValue("CER2");
		    string certpath = (string)chave.GetValue("CERPATH");
		    string certpass = (string)chave.GetValue("CERPASS");
		    chave.Close();
		    X509Certificate2 x509soft = new X509Certificate2();
            // When CER2 is "1", the certificate is loaded from the file at CERPATH with CERPASS
            // into the machine key set. Otherwise it comes from Certificado.BuscaNome with an
            // empty name.
            if (cert2 == "1")
            {
                x509soft = new X509Certificate2(certpath, certpass, X509KeyStorageFlags.MachineKeySet);
            }
            else{
                x509soft = new X509Certificate2();
                Certificado FuncCertificado = new Certificado();
                x509soft = FuncCertificado.BuscaNome("");
            }
              
            XmlDocument xmlgerado = new XmlDocument();
            xmlgerado.Load(Program.GLOBALNAME);
            NFS.ListaMensagemRetorno retorno = new NFS.ListaMensagemRetorno();
            NFS.WSNFSeV1001 serv = new NFS.WSNFSeV1001();
            this.progressBar1.Increment(50);
            string webnfs = "";

		     // An endpoint is set only when UFGLOBAL is "41" and AMBIENTENFE is 1 or 2; every
		     // other combination leaves webnfs empty.
		     if (Program.AMBIENTENFE == 2 && Program.UFGLOBAL == "41")
                {
                    webnfs = "https://200.189.192.82/pilotonota_webservice/nfsews.asmx";
                }
		    if (Program.AMBIENTENFE == 1 && Program.UFGLOBAL == "41")
        	{
        	    webnfs = "https://isscuritiba.curitiba.pr.gov.br/Iss.NfseWebService/Nfsews.asmx";
			}
            serv.ClientCertificates.Add(x509soft);
            string xmlretorno = "";
            // The last argument to the web-service call is 0 for the municipality "Curitiba" and
            // 255 for any other.
            int sVal = 0;
            if (Program.MUNICIPIOGLOBAL == "Curitiba")
            {
                sVal = 0;
            }
            else
            {
                sVal = 255;
            }
		    // On an exception, the message is written to an error log and also becomes the reply
		    // text. It has no <Protocolo>, so the row is stored as Recusada with that message in
		    // the xml column.
		    try {
                xmlretorno = Jalmevia.WebServiceCaller.WebServiceCaller.Call(webnfs, "RecepcionarLoteRps", xmlgerado.OuterXml, "", 0, false, "", "", "", x509soft, sVal);
		    } catch (Exception x) {
		        string falha = "ERRO AO USAR O WEBSERVICE NFS: " + x.Message + "\r\n";
		        StreamWriter newT = new StreamWriter("C:\\\\DordaVio Smartoffice\\\\ERRO_LOG.txt");
				newT.WriteLine(falha);
				newT.Close();  
		        xmlretorno = falha;
		    }
						
			// These defaults describe a rejected send; only a reply containing a protocol replaces
			// them.
			DateTime dt = DateTime.Now;		           
			string avlr_codigo = Program.ONUMERODANOTA;
			string situacao = "Processada";
			string nfe2 = dt.ToString("dd/MM/yyyy HH:mm:ss");
			string nfe4 = "Recusada";
			string nfe3 = "Erro visualize XML para conferencia";
			string nfe1 = "";
			string xml = xmlretorno;
           
			// A plain substring test decides success. The protocol is then read from the Protocolo
			// child of the first RecepcionarLoteRpsResult element.
			if (xmlretorno.IndexOf("<Protocolo>") != -1)
			{                
				// OBTEM DADOS
				XmlDocument retxml = new XmlDocument();
				retxml.LoadXml(xmlretorno);      
				nfe4 = "Aguardando Prefeitura";
				nfe3 = retxml.GetElementsByTagName("RecepcionarLoteRpsResult")[0]["Protocolo"].InnerText; //protocolo
				situacao = "Enviada";
			}
			this.progressBar1.Increment(100);
		    string DSN=Program.DEFAULTDSN;
			// ODBC binds "?" placeholders by position, so the AddWithValue calls below must stay
			// in this order; their names are not used for matching. A TIPOTRATAMENTO other than 0
			// or 1 adds no a3 filter.
			string sql= "UPDATE NFS SET nfe4=?,nfe3=?,nfe1=?,nfe2=?,xml=?,j8=? WHERE a1=?";
            if (Program.TIPOTRATAMENTO == 0)
            {
                sql = sql + " and a3='Entrada'";
            }
            if (Program.TIPOTRATAMENTO == 1)
            {
                sql = sql + " and a3='Saida'";
            }
            OdbcConnection myConn = new OdbcConnection(DSN);
			try
			{
			    myConn.Open();
			    
			    OdbcCommand myCmd = myConn.CreateCommand();    
                          
			    myCmd.CommandText = sql;            
			    myCmd.Parameters.AddWithValue("nfe4", nfe4);
			    myCmd.Parameters.AddWithValue("nfe3", nfe3);
			    myCmd.Parameters.AddWithValue("nfe1", nfe1);
			    myCmd.Parameters.AddWithValue("nfe2", nfe2);
			    myCmd.Parameters.AddWithValue("xml", xml);
			    myCmd.Parameters.AddWithValue("j8", situacao);
			    // A null invoice number is sent as DBNull, and "a1 = NULL" matches no row in SQL.
			    myCmd.Parameters.AddWithValue("a1", (object)avlr_codigo ?? DBNull.Value);
			    myCmd.ExecuteReader().Close();          
			    myCmd.Dispose();
			    myConn.Close();
			} 
			catch(OdbcException aE) 
			{
					// Only OdbcException is caught here, and only the first driver error is shown.
					myConn.Close();
					MessageBox.Show("Error:" + aE.Errors[0].Message); 
			}		
		    // Runs whether or not the send and the table update succeeded.
		    FINALIZARPROCESSO();
		}		
		 
		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		    if (disposing && components != null)
		    {
		        components.Dispose();
		    }
		    base.Dispose(disposing);
		}
		
		void InitializeComponent()
		{
		    components = new System.ComponentModel.Container();
		    this.textBox1 = new System.Windows.Forms.TextBox();
		    this.progressBar1 = new System.Windows.Forms.ProgressBar();
		    this.timer1 = new System.Windows.Forms.Timer(components);
		    this.label1 = new System.Windows.Forms.Label();
		    this.timer2 = new System.Windows.Forms.Timer(components);
		    this.SuspendLayout();
		    // 
		    // textBox1
		    // 
		    this.textBox1.Location = new System.Drawing.Point(12, 74);
		    this.textBox1.Multiline = true;
		    this.textBox1.Name = "textBox1";
		    this.textBox1.ReadOnly = true;
		    this.textBox1.Size = new System.Drawing.Size(559, 149);
		    this.textBox1.TabIndex = 5;
		    this.textBox1.TabStop = false;
		    // 
		    // progressBar1
		    // 
		    this.progressBar1.Location = new System.Drawing.Point(78, 24);
		    this.progressBar1.Name = "progressBar1";
		    this.progressBar1.Size = new System.Drawing.Size(426, 44);
		    this.progressBar1.TabIndex = 3;
		    // 
		    // timer1
		    // 
		    this.timer1.Interval = 300;
		    this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
		    // 
		    // label1
		    // 
		    this.label1.AutoSize = true;
		    this.label1.Location = new System.Drawing.Point(230, 3);
		    this.label1.Name = "label1";
		    this.label1.Size = new System.Drawing.Size(139, 13);
		    this.label1.TabIndex = 4;
		    this.label1.Text = "Aguarde, enviando NFS-e...";
		    // 
		    // timer2
		    // 
		    this.timer2.Tick += new System.EventHandler(this.Timer2Tick);
		    // 
		    // EnviarNFS
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.ClientSize = new System.Drawing.Size(575, 230);
		    this.Controls.Add(this.textBox1);
		    this.Controls.Add(this.progressBar1);
		    this.Controls.Add(this.label1);
		    this.Name = "EnviarNFS";
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.Text = "Envido de NFS-e";
		    this.Load += new System.EventHandler(this.EnviarNFSLoad);
		    this.ResumeLayout(false);
		    this.PerformLayout();
		}
	}
}
