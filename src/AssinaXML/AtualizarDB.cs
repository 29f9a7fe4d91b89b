using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ThoughtWorks.QRCode.Codec;
using DFW = DarumaFramework_SAT;



namespace AssinaXML
{
	public class AtualizarDB : Form
	{
		/// <summary>
		/// Column width of the text copy of the receipt: addlinesprinterc centers against half of
		/// it, the two-argument addlinesprinter pads to it, and the word "linha" becomes a dashed
		/// rule only while it equals 48.
		/// </summary>
		public static int impressoracolunastamanho = 48;

		/// <summary>
		/// Text copy of the receipt, grown one line at a time by the addlinesprinter helpers. It is
		/// static and only appended to, so CRIARQRCODE resets it before drawing. It carries tags
		/// such as &lt;b&gt;, &lt;e&gt;, &lt;qrcode&gt;, &lt;g&gt; and &lt;gav&gt; that
		/// IMPRIMIRAGORANEGA later turns into printer commands.
		/// </summary>
		public static string DANFETEXTOLIMPO = "";

		/// <summary>
		/// Holds desenhar's modo for printDocument1_PrintPage, which cannot take extra arguments: 0
		/// draws the consumer copy headings, 1 the establishment copy headings.
		/// </summary>
		public int RMODO;

		public int abrirgaveta;

		/// <summary>
		/// Company fields filled by loaddadosempresa from the empresa table. Being static, they are
		/// shared by every instance of the form and keep whatever the last row read held until the
		/// next load.
		/// </summary>
		public static string empresanomefantasia = "";

		public static string empresatelcomercial = "";

		public static string empresaendereco = "";

		public static string empresaendereconum = "";

		public static string empresabairro = "";

		public static string empresacnpj = "";

		public static string empresarazao = "";

		public static string empresaie = "";

		public static string empresauf = "";

		public static string empresacidade = "";

		public static string empresacep = "";

		/// <summary>
		/// Logo path from the empresa row; the production print path draws it only when the file
		/// exists, and drawing it moves the first text line down by 100 units.
		/// </summary>
		public static string LOGOTIPOPATH = "";

		/// <summary>
		/// Copied from the Contingencia column by createdanfe. The value "1" adds the contingency
		/// notice to the receipt, makes CRIARQRCODE use the longer QR payload and draws a second
		/// copy for the establishment.
		/// </summary>
		public static string contingencia = "";

		/// <summary>
		/// Invoice fields filled by createdanfe for the receipt. inumeronf and iserie are rewritten
		/// in place with zero padding during drawing, so each later draw re-parses the padded
		/// value; for example "123" becomes "000000123" and stays that way until createdanfe runs
		/// again.
		/// </summary>
		public static string iserie = "";

		public static string imod = "";

		public static string inumeronf = "";

		/// <summary>
		/// Access key read from column nfe6. Drawing inserts spaces into this static, so it only
		/// holds the plain key right after createdanfe.
		/// </summary>
		public static string inNF = "";

		public static string idhEmi = "";

		public static string icpfcliente = "";

		public static string inomecliente = "";

		public static string iendereco = "";

		public static string iendereconum = "";

		public static string ibairro = "";

		public static string icidade = "";

		public static string iestado = "";

		public static string icep = "";

		/// <summary>
		/// Authorization protocol from nfe7protocolo; when it is non-empty the protocol and
		/// authorization time lines are added below the QR code.
		/// </summary>
		public static string infeprotocolo = "";

		public static string infedataautorizacao = "";

		public static string ivalortotalprodutos = "";

		public static string ivalortotaldesconto = "";

		public static string iformapagamento = "";

		public static string itributos = "";

		public static string iqtdetotalitens = "";

		/// <summary>
		/// Parallel arrays filled by DESMEMBRARPAGAMENTOS: IFORMA[i] is a payment method and
		/// IVALOR[i] its amount, valid for i below totalformas.
		/// </summary>
		public static string[] IFORMA;

		public static string[] IVALOR;

		public static int totalformas = 0;

		/// <summary>
		/// Mail settings read by LOADSMTPSERVER from the first NF2 row. porta, seguro and
		/// autenticacao are later passed through int.Parse, so they must hold whole numbers when an
		/// e-mail is sent.
		/// </summary>
		public static string porta = "";

		public static string seguro = "";

		public static string autenticacao = "";

		public static string smtpserver = "";

		public static string smtpuser = "";

		public static string smtppass = "";

		private IContainer components;

		private TextBox textBox1;

		private System.Windows.Forms.Timer timer1;

		private System.Windows.Forms.Timer timer2;

		private Button button1;

		private RichTextBox richTextBox1;

		private PictureBox pb;

		private PictureBox pictureBox1;

		private Button button2;

		private PrintDialog printDialog1;

		private PrintDocument printDocument1;

		/// <summary>
		/// Win32 imports. FindWindow returns a window handle as an int, zero when no window has the
		/// given class name, and PostMessage queues a message to it without waiting for a reply.
		/// </summary>
		[DllImport("User32.Dll", EntryPoint = "FindWindow")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("User32.Dll", EntryPoint = "GetClassName")]
		public static extern int GetClassName(int hwnd, StringBuilder lpClassName, int nMaxCount);

		[DllImport("User32.Dll", EntryPoint = "PostMessage")]
		public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		public AtualizarDB()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Appends one line to the read-only log box. Refresh forces an immediate repaint, which
		/// matters because the callers run long, blocking database and network work on the UI
		/// thread and the box would otherwise stay stale until they return.
		/// </summary>
		public void ADDLOG(string log)
		{
			string text = textBox1.Text;
			text = text + log + "\r\n";
			textBox1.Text = text;
			Refresh();
			Invalidate();
		}

		/// <summary>
		/// Picks the NF rows to check and handles them in order. With a GLOBALNAME it selects that
		/// invoice by a1; with none it selects every row marked "Enviada" or whose nfe4 is "104".
		/// TIPOTRATAMENTO adds an a3 filter. A row with a receipt number is sent to GETINFO and the
		/// method returns after it; rows without one are marked and the loop moves on.
		/// </summary>
		public void GOICEMAN()
		{
			addlogs("GOICEMAN 2020");
			string dSN = Program.DEFAULTDSN;
			string sql = "";
			sql = "SELECT * FROM NF where a1=? and TipoNFE=3";
			if (Program.TIPOTRATAMENTO == 0)
			{
				sql += " and a3='Entrada'";
			}
			if (Program.TIPOTRATAMENTO == 1)
			{
				sql += " and a3='Saida'";
			}
			// With no GLOBALNAME the whole query is replaced, so the a1 placeholder disappears and
			// no parameter is added below; the a3 filter has to be appended again for the same
			// reason.
			if (Program.GLOBALNAME == "")
			{
				sql = "SELECT * FROM NF where (j8='Enviada' OR nfe4='104') and TipoNFE=3";
				if (Program.TIPOTRATAMENTO == 0)
				{
					sql += " and a3='Entrada'";
				}
				if (Program.TIPOTRATAMENTO == 1)
				{
					sql += " and a3='Saida'";
				}
			}
			// Example: MODONFE 0, GLOBALNAME "15" and TIPOTRATAMENTO 1 give "SELECT * FROM NF
			// where a1=? and TipoNFE=0 and a3='Saida'", with "15" bound to the placeholder.
			if (Program.MODONFE == 2 || Program.MODONFE == 0)
			{
				sql = sql.Replace("TipoNFE=3", "TipoNFE=0");
			}
			addlogs(sql);
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sql;
				if (Program.GLOBALNAME != "")
				{
					// ODBC parameters are positional: the name given here does not matter, only
					// the order of AddWithValue calls, which must match the order of the ? marks
					// in the text.
					odbcCommand.Parameters.AddWithValue("a1", Program.GLOBALNAME ?? "");
				}
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				if (odbcDataReader.HasRows)
				{
					addlogs("NOta existe 1!");
				}
				else
				{
					// An empty first result closes and reopens the connection and reruns the query
					// with "Saida" replaced by "Entrada". TIPOTRATAMENTO is set to 0 first, so
					// every UPDATE built later in this run also filters on "Entrada". When the
					// first query had no "Saida", the rerun is the same query.
					addlogs("NOta NAO EXISTE TENTANDO NOVAMENTE");
					odbcCommand.Dispose();
					odbcConnection.Close();
					Program.TIPOTRATAMENTO = 0;
					sql = sql.Replace("'Saida'", "'Entrada'");
					addlogs(sql);
					odbcConnection.Open();
					odbcCommand = odbcConnection.CreateCommand();
					odbcCommand.CommandText = sql;
					if (Program.GLOBALNAME != "")
					{
						odbcCommand.Parameters.AddWithValue("a1", Program.GLOBALNAME ?? "");
					}
					odbcDataReader = odbcCommand.ExecuteReader();
				}
				while (odbcDataReader.Read())
				{
					// Columns are read by position from SELECT *: index 1 is taken as the invoice
					// number and index 141 as the receipt number, so the NF table's column order
					// has to stay as it is.
					string numeroNota = odbcDataReader.GetString(1);
					string recibo = "";
					if (!odbcDataReader.IsDBNull(141))
					{
						recibo = odbcDataReader.GetString(141).ToString();
					}
					ADDLOG("Requisitando informação sobre nota [" + numeroNota + "] Recibo Número:[" + recibo + "]");
					addlogs("Requisitando informação sobre nota [" + numeroNota + "] Recibo Número:[" + recibo + "]");
					recibo = recibo.Trim();
					if (string.IsNullOrEmpty(recibo))
					{
						ADDLOG("NOTA [" + numeroNota + "] SEM RECIBO!!");
						addlogs("NOTA [" + numeroNota + "] SEM RECIBO!!");
						// Marks the row as sent with a25 "0" and a fixed xml text; the only bound
						// value is numeroNota, matched to the a1 placeholder.
						string sqlSemRecibo = "UPDATE NF SET a25='0',j8='Enviada',xml='NOTA SEM RECIBO' where a1=?";
						if (Program.TIPOTRATAMENTO == 0)
						{
							sqlSemRecibo += " and a3='Entrada'";
						}
						if (Program.TIPOTRATAMENTO == 1)
						{
							sqlSemRecibo += " and a3='Saida'";
						}
						sqlSemRecibo = sqlSemRecibo.Replace("TipoNFE=2", "TipoNFE=0");
						UPDATEXMLSYNC(sqlSemRecibo, numeroNota);
					}
					else
					{
						// GETINFO returns exactly "ERRO" only when the service call failed, or in
						// the relay path when the relay sent back an error page; status outcomes
						// come back as other texts.
						string resposta = GETINFO(recibo, numeroNota);
						addlogs("GETINFORESPOSTA:" + resposta);
						// An authorized reply loses its "ERRO:" prefix, so the text written to
						// assinaxml.txt reads as success for the caller.
						if (resposta.IndexOf("Autorizado o uso") != -1)
						{
							resposta = resposta.Replace("ERRO:", "");
						}
						// With no GLOBALNAME the reply is blanked: assinaxml.txt gets an empty
						// line and the print step below is skipped because "Autorizado" is no
						// longer in the text.
						if (Program.GLOBALNAME == "")
						{
							resposta = "";
						}
						// On "ERRO" both timers are stopped so OnTimer2 does not fire later, and
						// DialogResult Cancel tells the caller the status check did not finish.
						if (resposta == "ERRO")
						{
							odbcDataReader.Close();
							odbcCommand.Dispose();
							odbcConnection.Close();
							timer1.Enabled = false;
							timer2.Enabled = false;
							base.DialogResult = DialogResult.Cancel;
							Close();
							return;
						}
						StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
						streamWriter.WriteLine(resposta);
						streamWriter.Close();
						// For MODONFE 3 an authorized reply goes straight to printing the receipt.
						// Registry value PERGUNTAI "1" asks first; the TopMost owner form keeps
						// the question above other windows.
						if (Program.MODONFE == 3 && resposta.IndexOf("Autorizado") >= 0)
						{
							string perguntarImpressao = (string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("PERGUNTAI");
							timer1.Enabled = false;
							timer2.Enabled = false;
							if (perguntarImpressao == "1")
							{
								if (MessageBox.Show(new Form
								{
									TopMost = true
								}, "Deseja imprimir a Nota ?", "Atenção", MessageBoxButtons.YesNo) == DialogResult.Yes)
								{
									CRIARQRCODE();
								}
							}
							else
							{
								CRIARQRCODE();
							}
						}
						odbcDataReader.Close();
						odbcConnection.Close();
						// Returning here skips the window message and timer2 at the end of the
						// method; OnTimer1 disposes the form once this call returns.
						return;
					}
					// Reached only for a row without a receipt, after its first update: the status
					// file gets a validation message and the same update runs again before the
					// loop reads the next row.
					StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
					streamWriter2.WriteLine("VERIFIQUE VALIDACAO(1)");
					streamWriter2.Close();
					addlogs("VERIFIQUE VALIDACAO(2)");
					string sqlSemReciboNovamente = "UPDATE NF SET a25='0',j8='Enviada',xml='NOTA SEM RECIBO' where a1=?";
					if (Program.TIPOTRATAMENTO == 0)
					{
						sqlSemReciboNovamente += " and a3='Entrada'";
					}
					if (Program.TIPOTRATAMENTO == 1)
					{
						sqlSemReciboNovamente += " and a3='Saida'";
					}
					sqlSemReciboNovamente = sqlSemReciboNovamente.Replace("TipoNFE=2", "TipoNFE=0");
					UPDATEXMLSYNC(sqlSemReciboNovamente, numeroNota);
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				// Only OdbcException is handled here; the connection is closed and the driver's
				// first error message goes to both the log and the status file.
				odbcConnection.Close();
				string erro = "Error:" + ex.Errors[0].Message;
				addlogs(erro);
				StreamWriter streamWriter3 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter3.WriteLine(erro);
				streamWriter3.Close();
			}
			// Posts message 661 to the window of class "JalleNia", if one is open, after every
			// run.
			int janela = FindWindow("JalleNia", null);
			if (janela != 0)
			{
				PostMessage((IntPtr)janela, 661, 0, 0);
			}
			ADDLOG("Processo completo, aguarde...");
			// timer2 is enabled with its designer default interval, and its handler disposes the
			// form on the next tick.
			timer2.Enabled = true;
		}

		/// <summary>
		/// Appends one line to 0logs.txt, opening and closing the file on each call. Any failure,
		/// such as a missing folder or a file held by another process, is swallowed so logging
		/// cannot stop the caller.
		/// </summary>
		private static void addlogs(string ole)
		{
			try
			{
				using (StreamWriter streamWriter = File.AppendText("c:\\Dordavio Smartoffice\\0logs.txt"))
				{
					streamWriter.WriteLine(ole);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Chooses the form's job from Program flags, tested in this order: VESPA 255 prints the
		/// receipt at once, TESTARIMPRESSORA 255 sends a test page, 333 prints a production job or
		/// a text file, QRCODEMODE 255 builds and prints the receipt, and otherwise timer1 is
		/// started so the status run begins after its 5000 ms interval.
		/// </summary>
		private void AtualizarDB_Load(object sender, EventArgs e)
		{
			addlogs("\r\n");
			addlogs("------------------------------------------------------------");
			addlogs("AtualizarDB_LOAD 2019");
			addlogs("------------------------------------------------------------");
			addlogs("\r\n");
			if (Program.VESPA == 255)
			{
				// VESPA is reset first so this one-shot flag does not fire again if the form is
				// shown later; GLOBALNAME supplies the invoice number used for the receipt.
				Program.VESPA = 0;
				inumeronf = Program.GLOBALNAME;
				CRIARQRCODE();
				base.DialogResult = DialogResult.OK;
				Close();
				return;
			}
			addlogs("MODONFE:" + Program.MODONFE);
			if (Program.TESTARIMPRESSORA == 255)
			{
				addlogs("TESTAR IMPRESSORA 255");
				TESTARIMPRESSORA("", "", "", "", "");
				MessageBox.Show("IMPRESSORA TESTE ENVIADO.");
				base.DialogResult = DialogResult.OK;
				Close();
			}
			else if (Program.TESTARIMPRESSORA == 333)
			{
				addlogs("TESTAR IMPRESSORA 333");
				// MODOMIMPRESSAOPRODUCAO picks the production path: 255 prints through
				// DESENHAREIMPRIMIR, 2551 through DESENHAREIMPRIMIR2, and any other value sends
				// the text file named by GLOBALNAME straight to the configured printer driver.
				if (Program.MODOMIMPRESSAOPRODUCAO == 255)
				{
					addlogs("TESTAR IMPRESSORA 333 1");
					DESENHAREIMPRIMIR();
					addlogs("TESTAR IMPRESSORA 333 OFF");
					base.DialogResult = DialogResult.OK;
					Close();
				}
				else if (Program.MODOMIMPRESSAOPRODUCAO == 2551)
				{
					addlogs("TESTAR IMPRESSORA 333 1 BAR");
					DESENHAREIMPRIMIR2();
					addlogs("TESTAR IMPRESSORA 333 OFF BAR");
					base.DialogResult = DialogResult.OK;
					Close();
				}
				else
				{
					addlogs("TESTAR IMPRESSORA 333 2");
					addlogs(Program.GLOBALNAME);
					IMPRIMIRAGORA(Program.GLOBALNAME);
					base.DialogResult = DialogResult.OK;
					Close();
				}
			}
			else
			{
				if (Program.QRCODEMODE == 255)
				{
					timer1.Enabled = false;
					timer2.Enabled = false;
					addlogs("CRIARQRCODE()");
					CRIARQRCODE();
					return;
				}
				if (Program.MODONFS == 255)
				{
					ADDLOG("Iniciando verificação de status de NFS-E no site da prefeitura...");
				}
				else
				{
					ADDLOG("Iniciando verificação de status de NF-E no site da receita estadual 2020...");
					addlogs("Iniciando verificação de status de NF-E no site da receita estadual 2020...");
				}
				// A marker file entrada.txt switches this run to "Entrada" rows; deleting it
				// limits the switch to this run.
				if (File.Exists("C:\\Dordavio Smartoffice\\entrada.txt"))
				{
					ADDLOG("NOTA DE ENTRADA ATIVADO");
					addlogs("Nota de entrada Ativado");
					File.Delete("C:\\Dordavio Smartoffice\\entrada.txt");
					Program.TIPOTRATAMENTO = 0;
				}
				timer1.Enabled = true;
			}
		}

		/// <summary>
		/// Returns the last length characters of param; length must lie between 0 and param.Length,
		/// or Substring throws. Example: Right("ABCDEF", 2) gives "EF".
		/// </summary>
		public static string Right(string param, int length)
		{
			int startIndex = param.Length - length;
			return param.Substring(startIndex, length);
		}

		/// <summary>
		/// Asks the state return-authorization service for the outcome of one receipt and records
		/// it. It builds a consReciNFe request, picks the endpoint from AMBIENTENFE and the UF
		/// code, calls it with the client certificate, then reads the cStat and xMotivo pairs from
		/// the reply. The row is updated through UPDATEXMLSYNC and ATUALIZAR, and on authorization
		/// the signed XML and the reply are merged into an _autorizado file. The returned text is
		/// what GOICEMAN writes to the status file.
		/// </summary>
		public string GETINFO(string RECIBONUMERO, string NUMERONF)
		{
			// NFCEWEB "1" sends the query through the HTTP relay in GETINFO2019 instead of calling
			// the state service from here.
			if (Program.NFCEWEB == "1")
			{
				return GETINFO2019(RECIBONUMERO, NUMERONF);
			}
			addlogs("GETINFO:" + NUMERONF);
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio JalleNia");
			string cer1 = (string)registryKey.GetValue("CER1");
			string modoCertificado = (string)registryKey.GetValue("CER2");
			string caminhoCertificado = (string)registryKey.GetValue("CERPATH");
			string senhaCertificado = (string)registryKey.GetValue("CERPASS");
			// MODOOBROVOOBLADOR 255 lets Program.GETCERT overwrite the four registry values before
			// the certificate is loaded.
			if (Program.MODOOBROVOOBLADOR == 255)
			{
				Program.GETCERT(ref cer1, ref modoCertificado, ref caminhoCertificado, ref senhaCertificado);
			}
			addlogs("GET INFO CERTIFICADO MODO:" + modoCertificado);
			X509Certificate2 x509Certificate;
			// CER2 "1" loads a certificate file with its password into the machine key store; any
			// other value asks Certificado.BuscaNome, with an empty name, for one.
			if (modoCertificado == "1")
			{
				x509Certificate = new X509Certificate2(caminhoCertificado, senhaCertificado, X509KeyStorageFlags.MachineKeySet);
			}
			else
			{
				x509Certificate = new X509Certificate2();
				Certificado certificado = new Certificado();
				x509Certificate = certificado.BuscaNome("");
			}
			string consulta = "";
			// For AMBIENTENFE 2 and receipt 123 the request reads <consReciNFe ...
			// versao="4.00"><tpAmb>2</tpAmb><nRec>123</nRec></consReciNFe>. The receipt is
			// concatenated as is, so it must not contain XML markup characters or LoadXml below
			// throws.
			consulta += "<consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">";
			consulta = consulta + "<tpAmb>" + Program.AMBIENTENFE + "</tpAmb>";
			consulta = consulta + "<nRec>" + RECIBONUMERO + "</nRec>";
			consulta += "</consReciNFe>";
			XmlDocument xmlDocument = new XmlDocument
			{
				PreserveWhitespace = true
			};
			xmlDocument.LoadXml(consulta);
			XmlNode xmlNode = xmlDocument.DocumentElement;
			addlogs(consulta);
			// Two generated proxies are created; the second is used only when the UF code is "35",
			// and the first in every other case.
			AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4 nFeRetAutorizacao = new AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4();
			AssinaXML.NFERetAutorizacao4SP.NFeRetAutorizacao4 nFeRetAutorizacao2 = new AssinaXML.NFERetAutorizacao4SP.NFeRetAutorizacao4();
			// url stays empty when no branch matches the environment and UF code. Within each
			// environment later assignments win: the MODONFE 3 block runs after the general list
			// and replaces the URL for the codes it names, and the final test on "29" applies
			// whatever MODONFE is.
			string url = "";
			if (Program.AMBIENTENFE == 2)
			{
				if (Program.UFGLOBAL == "51")
				{
					url = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "41")
				{
					url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "31")
				{
					url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRetRecepcao2";
				}
				if (Program.UFGLOBAL == "35")
				{
					url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx";
				}
				if (Program.UFGLOBAL == "13")
				{
					url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
				}
				if (Program.UFGLOBAL == "42")
				{
					url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
				}
				if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
				{
					url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				}
				// This block only refines the choice made above for NFC-e (MODONFE 3); UF codes it
				// does not list keep the general URL.
				if (Program.MODONFE == 3)
				{
					if (Program.UFGLOBAL == "51")
					{
						url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4";
					}
					if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26" || Program.UFGLOBAL == "24")
					{
						url = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "41")
					{
						url = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4?wsdl";
					}
					if (Program.UFGLOBAL == "43")
					{
						url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "50")
					{
						url = "https://hom.nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4?wsdl";
					}
				}
				if (Program.UFGLOBAL == "29")
				{
					url = "https://hnfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				}
			}
			if (Program.AMBIENTENFE == 1)
			{
				if (Program.UFGLOBAL == "41")
				{
					url = "https://nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "51")
				{
					url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "31")
				{
					url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRetAutorizacao";
				}
				if (Program.UFGLOBAL == "35")
				{
					url = "https://nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx?wsdl";
				}
				if (Program.UFGLOBAL == "13")
				{
					url = "https://nfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
				}
				if (Program.UFGLOBAL == "42")
				{
					url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
				}
				if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
				{
					url = "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				}
				if (Program.UFGLOBAL == "50")
				{
					url = "https://nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4";
				}
				if (Program.MODONFE == 3)
				{
					if (Program.UFGLOBAL == "51")
					{
						url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4";
					}
					if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26" || Program.UFGLOBAL == "24")
					{
						url = "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "41")
					{
						url = "https://nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4?wsdl";
					}
					if (Program.UFGLOBAL == "43")
					{
						url = "https://nfce.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "50")
					{
						url = "https://nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4?wsdl";
					}
				}
				if (Program.UFGLOBAL == "29")
				{
					url = "https://nfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				}
			}
			addlogs("URL:" + url);
			addlogs("AMBIENTE:" + Program.AMBIENTENFE);
			// These ServicePointManager settings are process-wide: only TLS 1.2 is offered, and
			// the callback accepts a server certificate only when no SSL policy error was
			// reported. They stay in effect for every later request in the process.
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.DefaultConnectionLimit = 9999;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.ServerCertificateValidationCallback = ((object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
			nFeRetAutorizacao.Url = url;
			nFeRetAutorizacao.ClientCertificates.Add(x509Certificate);
			nFeRetAutorizacao.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
			if (Program.UFGLOBAL == "35")
			{
				nFeRetAutorizacao2.Url = url;
				nFeRetAutorizacao2.ClientCertificates.Add(x509Certificate);
				nFeRetAutorizacao2.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
			}
			string retorno;
			try
			{
				// The call runs synchronously on the UI thread. Any exception, such as a timeout
				// or a certificate error, is logged, shown, written to the status file, the form
				// is closed and disposed, and "ERRO" is returned.
				retorno = ((Program.UFGLOBAL != "35") ? nFeRetAutorizacao.nfeRetAutorizacaoLote(xmlNode).OuterXml : nFeRetAutorizacao2.nfeRetAutorizacaoLote(xmlNode).OuterXml);
			}
			catch (Exception ex)
			{
				string erro = "ERRO AO USAR O WEBSERVICE: " + ex.Message;
				addlogs(erro);
				MessageBox.Show(erro);
				StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter.WriteLine(erro);
				streamWriter.Close();
				Close();
				Dispose();
				return "ERRO";
			}
			// JAFOIAUTORIZADO 255 substitutes JAFOIAUTORIZADOXML for the service reply once and
			// resets the flag, so that stored XML is parsed as if the service had sent it.
			if (Program.JAFOIAUTORIZADO == 255)
			{
				addlogs("ATENCAO_OBROVO_INSTRUCAO_NOVA");
				Program.JAFOIAUTORIZADO = 0;
				retorno = Program.JAFOIAUTORIZADOXML;
			}
			addlogs("RETORNOUx1:");
			addlogs(retorno);
			string retornoXml = retorno;
			addlogs("tls contem algo00:" + retornoXml);
			string vazio = "";
			int num = 0;
			// retornoXml is the copy stored in xmlsync and used for the merge below; single quotes
			// are turned into "|" only in this copy, while retorno is what gets parsed.
			retornoXml = retornoXml.Replace("'", "|");
			string status = "";
			string motivo = "";
			try
			{
				// With XmlResolver null, no external DTD or entity is fetched while the reply is
				// loaded.
				XmlDocument xmlDocument2 = new XmlDocument
				{
					XmlResolver = null
				};
				xmlDocument2.LoadXml(retorno);
				XmlNodeList chNFe = xmlDocument2.GetElementsByTagName("chNFe");
				XmlNodeList cStat = xmlDocument2.GetElementsByTagName("cStat");
				XmlNodeList xMotivo = xmlDocument2.GetElementsByTagName("xMotivo");
				XmlNodeList nProt = xmlDocument2.GetElementsByTagName("nProt");
				// GetElementsByTagName returns an empty list rather than null when a tag is
				// absent, so the Count tests decide. Index 0 holds the first cStat and xMotivo,
				// index 1 the second pair, which the code calls statusNota and motivoNota.
				if (cStat != null && cStat.Count > 0)
				{
					status = cStat[0].InnerText;
				}
				if (xMotivo != null && xMotivo.Count > 0)
				{
					motivo = xMotivo[0].InnerText;
				}
				string statusNota = "";
				if (cStat != null && cStat.Count > 1)
				{
					statusNota = cStat[1].InnerText;
				}
				string motivoNota = "";
				if (xMotivo != null && xMotivo.Count > 1)
				{
					motivoNota = xMotivo[1].InnerText;
				}
				addlogs("stat2:" + statusNota);
				addlogs("xMotivo:" + motivoNota);
				// Example: first motivo "M1", second status "S2" and second motivo "M2" give
				// motivo "M1 S2 M2" while status keeps the first value. When M2 is "Autorizado o
				// uso da NF-e", motivo becomes just M2 and status becomes "100".
				if (statusNota != "")
				{
					motivo = motivo + " " + statusNota + " " + motivoNota;
					if (motivoNota == "Autorizado o uso da NF-e")
					{
						motivo = motivoNota;
						statusNota = "100";
						status = "100";
					}
				}
				addlogs("motivor12:" + motivo);
				// FORCARNFE55 255 adds a TipoNFE filter taken from MODONFE, and the Replace then
				// turns TipoNFE=2 into TipoNFE=0; for example MODONFE 2 gives "and TipoNFE=0",
				// MODONFE 3 keeps "and TipoNFE=3".
				string sql = "UPDATE NF SET contingencia='0',nfe4=?, nfe5=?, xmlsync=? where a1=?";
				if (Program.FORCARNFE55 == 255)
				{
					sql = sql + " and TipoNFE=" + Program.MODONFE + " ";
				}
				if (Program.TIPOTRATAMENTO == 0)
				{
					sql += " and a3='Entrada'";
				}
				if (Program.TIPOTRATAMENTO == 1)
				{
					sql += " and a3='Saida'";
				}
				sql = sql.Replace("TipoNFE=2", "TipoNFE=0");
				addlogs(sql);
				// The four values bind in order to nfe4, nfe5, xmlsync and a1, so the row keeps
				// the status, motivo and reply even if a later step returns early.
				UPDATEXMLSYNC(sql, status, motivo, retornoXml, NUMERONF);
				addlogs("Voltou UPDATETEXMLSYNC");
				// A reply that mentions authorization forces status "100" whatever cStat held.
				// Otherwise the listed texts are found by plain substring search, so "999"
				// anywhere in the reply matches; that ends the call with "ERRO 999 NAO
				// CATALOGADO3" after the row was already updated.
				if (retornoXml.Contains("Autorizado o uso da NF-e"))
				{
					addlogs("SIM CONTEM AUTORIZADO USO NFE");
					status = "100";
					retornoXml = retornoXml.Replace("ERRO:", "");
				}
				else
				{
					addlogs("tls contem algo:" + retornoXml);
					if (retornoXml.IndexOf("999") != -1 || retornoXml.IndexOf("Paralisado") != -1 || retornoXml.IndexOf("underlying connection was closed") != -1 || retornoXml.IndexOf("ERRO AO USAR O WEBSERVICE") != -1 || retornoXml.IndexOf("UndeclaredThrowableException") != -1 || retornoXml.IndexOf("Unable to connect to the remote server") != -1)
					{
						StreamWriter streamWriter2 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter2.WriteLine("ERRO 999 NAO CATALOGADO1");
						streamWriter2.Close();
						addlogs("ERRO 999 NAO CATALOGAD2");
						return "ERRO 999 NAO CATALOGADO3";
					}
				}
				addlogs("try obrovo");
				if (status != "")
				{
					addlogs("stat:[" + status + "]");
					// 103 and 105 end the call with "LOTE EM PROCESSAMENTO": the user sees the
					// code and motivo, and ATUALIZAR is not called, so the row keeps j8 as it was
					// and is selected again on a later run.
					if (status == "103" || status == "105")
					{
						addlogs("achou 105 bye bye");
						StreamWriter streamWriter3 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter3.WriteLine("LOTE EM PROCESSAMENTO");
						streamWriter3.Close();
						MessageBox.Show(status + " -> " + motivo);
						return "LOTE EM PROCESSAMENTO";
					}
					// From here cStat[1] is read without a count check; a reply with a single
					// cStat throws and lands in the catch below, which records the row through
					// ATUALIZAR2.
					addlogs("cStat[1].InnerText.ToString():" + cStat[1].InnerText.ToString());
					if (cStat[1].InnerText.ToString() == "999")
					{
						StreamWriter streamWriter4 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter4.WriteLine("ERRO 999 NAO CATALOGADO31");
						streamWriter4.Close();
						addlogs("ERRO 999 NAO CATALOGAD4");
						return "ERRO 999 NAO CATALOGADO5";
					}
					if (cStat[1].InnerText.ToString() == "108")
					{
						StreamWriter streamWriter5 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter5.WriteLine("SERVICO PARALISADO");
						streamWriter5.Close();
						addlogs("SERVICO PARALISADO");
						return "SERVICO PARALISADO";
					}
					if (cStat[1].InnerText.ToString() == "204")
					{
						StreamWriter streamWriter6 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter6.WriteLine("Duplicidade de NF-e  204");
						streamWriter6.Close();
						return "Duplicidade de NF-e  204";
					}
					string protocolo = "";
					// chNFe[0] must exist as well; nProt is read only for status "100", so other
					// statuses store an empty protocol.
					string chave = chNFe[0].InnerText.ToString();
					if (status == "100")
					{
						protocolo = nProt[0].InnerText.ToString();
					}
					addlogs("VE");
					// ATUALIZAR stores the outcome and sets j8 to "Processada" for every status
					// that gets this far, not only "100".
					ATUALIZAR(NUMERONF, status, motivo, protocolo, chave);
					if (status == "100")
					{
						addlogs("STATI=100");
						// The signed file is expected at DEFAULTNEWPATH plus number plus
						// "_assinado.xml". It is copied into Aceitas under DATAFOLDER, replacing
						// an earlier copy, and the merged result is written beside it as
						// "_autorizado.xml". Without the signed file nothing is written and
						// ENVIOUSUCESSO stays unchanged.
						string caminhoAceitas = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.DATAFOLDER + NUMERONF + "_assinado.xml";
						string caminhoAssinado = Program.DEFAULTNEWPATH + NUMERONF + "_assinado.xml";
						if (File.Exists(caminhoAssinado))
						{
							addlogs("Fileexists?=true");
							if (File.Exists(caminhoAceitas))
							{
								File.Delete(caminhoAceitas);
							}
							File.Copy(caminhoAssinado, caminhoAceitas);
							StreamReader streamReader = new StreamReader(caminhoAceitas);
							string conteudoXml = streamReader.ReadToEnd();
							streamReader.Close();
							// The declaration is replaced by one that opens nfeProc; the reply is
							// cut after "</cUF>", its namespace attribute removed, its closing tag
							// renamed to </nfeProc>, and cut again after "</dhRecbto>" when
							// present. Example: with "</cUF>" at index 40 in a 200-character
							// reply, Right keeps the last 154 characters.
							conteudoXml = conteudoXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\" ?><nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">");
							int posicaoCUF = retornoXml.IndexOf("</cUF>");
							retornoXml = Right(retornoXml, retornoXml.Length - posicaoCUF - 6);
							retornoXml = retornoXml.Replace("xmlns=\"http://www.portalfiscal.inf.br/nfe\"", "");
							retornoXml = retornoXml.Replace("</retConsReciNFe>", "</nfeProc>");
							int posicaoDhRecbto = retornoXml.IndexOf("</dhRecbto>");
							if (posicaoDhRecbto != -1)
							{
								retornoXml = Right(retornoXml, retornoXml.Length - posicaoDhRecbto - 11);
							}
							conteudoXml += retornoXml;
							// A "</retEnviNFe>" closing tag in the merged text is renamed too, so
							// the file is closed by </nfeProc>.
							conteudoXml = conteudoXml.Replace("</retEnviNFe>", "</nfeProc>");
							StreamWriter streamWriter2 = new StreamWriter(caminhoAceitas.Replace("_assinado", "_autorizado"));
							streamWriter2.WriteLine(conteudoXml);
							streamWriter2.Close();
							// ENVIOUSUCESSO 333 together with an empty status file is how success
							// is handed back to the caller.
							Program.ENVIOUSUCESSO = 333;
							StreamWriter streamWriter3 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
							streamWriter3.WriteLine(vazio);
							streamWriter3.Close();
							addlogs("ENVIOUSUCEO=333");
						}
					}
					else
					{
						// Any other status writes an empty status file and returns "ERRO:" plus
						// motivo; GOICEMAN then writes that returned text over the empty line.
						StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
						streamWriter2.WriteLine(vazio);
						streamWriter2.Close();
						addlogs(vazio);
						return "ERRO:" + motivo;
					}
				}
				// Reached with status "100", or with an empty status when the reply had no cStat
				// at all.
				addlogs("BYE:" + motivo);
				return motivo;
			}
			catch (Exception ex2)
			{
				// Any parse or lookup failure is shown, recorded on the row through ATUALIZAR2
				// with whatever status and motivo were read so far, and the raw reply is put in
				// the log box.
				addlogs(ex2.Message);
				MessageBox.Show(ex2.Message);
				ATUALIZAR2(NUMERONF, status, motivo);
				textBox1.Text = "ERRO!  TENTE NOVAMENTE 2\r\n";
				textBox1.Text += retorno;
				if (num == 255)
				{
					textBox1.Text = "Aguardando liberação da receita, tente sincronizar em 1 minuto...";
				}
				string erro = "ERRO: " + ex2.Message;
				StreamWriter streamWriter3 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter3.WriteLine(erro);
				streamWriter3.Close();
				return erro;
			}
		}

		/// <summary>
		/// Returns the first length characters of param; length above param.Length throws. Example:
		/// Left("ABCDEF", 2) gives "AB".
		/// </summary>
		public static string Left(string param, int length)
		{
			return param.Substring(0, length);
		}

		/// <summary>
		/// Marks a row as "Processada" with the given status and motivo after a failed parse. A
		/// motivo mentioning duplicate NF-e only goes to the status file and leaves the row
		/// untouched. The a3 filter follows TIPOTRATAMENTO, and the same window message as in
		/// GOICEMAN is posted at the end, also after a database error.
		/// </summary>
		public void ATUALIZAR2(string nfenumero, string status, string motivo)
		{
			string dSN = Program.DEFAULTDSN;
			if (motivo.IndexOf("Duplicidade de NF-e") != -1)
			{
				StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter.WriteLine(motivo);
				streamWriter.Close();
				return;
			}
			string sql = "UPDATE NF SET nfe4=?,nfe5=?,j8='Processada'  where a1=?";
			if (Program.TIPOTRATAMENTO == 0)
			{
				sql += " and a3='Entrada'";
			}
			if (Program.TIPOTRATAMENTO == 1)
			{
				sql += " and a3='Saida'";
			}
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sql;
				odbcCommand.Parameters.AddWithValue("nfe4", status ?? "");
				odbcCommand.Parameters.AddWithValue("nfe5", motivo ?? "");
				odbcCommand.Parameters.AddWithValue("a1", nfenumero ?? "");
				// The statement runs when ExecuteReader is called; the reader is closed at once
				// because an UPDATE returns no rows.
				odbcCommand.ExecuteReader().Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
			int janela = FindWindow("JalleNia", null);
			if (janela != 0)
			{
				PostMessage((IntPtr)janela, 661, 0, 0);
			}
		}

		/// <summary>
		/// Runs a statement that has no placeholders by forwarding an empty value list.
		/// </summary>
		public void UPDATEXMLSYNC(string sqlstring)
		{
			UPDATEXMLSYNC(sqlstring, new string[0]);
		}

		/// <summary>
		/// Opens a connection, binds each value in order to the ? marks, with null bound as an
		/// empty string, runs the statement and closes. An OdbcException is shown, written to the
		/// status file and logged, but the caller is not told, so later steps run either way.
		/// Example: four values bind to four marks left to right.
		/// </summary>
		public void UPDATEXMLSYNC(string sqlstring, params string[] valores)
		{
			string dSN = Program.DEFAULTDSN;
			addlogs("UPDATEXMLSYNC:" + dSN);
			addlogs("UPDATEXMLSYNC:" + sqlstring);
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sqlstring;
				foreach (string valor in valores)
				{
					odbcCommand.Parameters.AddWithValue("p", valor ?? "");
				}
				odbcCommand.ExecuteReader().Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "ERRO UPDATEXML SYNC:" + ex.Errors[0].Message;
				MessageBox.Show(erro);
				StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter.WriteLine(erro);
				streamWriter.Close();
				addlogs("UUPDATEXML:" + erro);
			}
		}

		/// <summary>
		/// Writes status, motivo, protocol and access key to the row and sets j8 to "Processada".
		/// The only filter is a1, with no a3 or TipoNFE condition, so every NF row with that number
		/// is changed.
		/// </summary>
		public void ATUALIZAR(string nfenumero, string status, string motivo, string nprot, string chave)
		{
			string dSN = Program.DEFAULTDSN;
			string sql = "UPDATE NF SET nfe4=?,nfe5=?,j8='Processada',nfe7protocolo=?,nfe6=? where a1=?";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sql;
				odbcCommand.Parameters.AddWithValue("nfe4", status ?? "");
				odbcCommand.Parameters.AddWithValue("nfe5", motivo ?? "");
				odbcCommand.Parameters.AddWithValue("nfe7protocolo", nprot ?? "");
				odbcCommand.Parameters.AddWithValue("nfe6", chave ?? "");
				odbcCommand.Parameters.AddWithValue("a1", nfenumero ?? "");
				odbcCommand.ExecuteReader().Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
		}

		/// <summary>
		/// timer1 is disabled first so it fires only once. The NFS-e path returns without disposing
		/// because GOICEMANNFS or GETINFONFS enable timer2 for that; the NF-e path disposes right
		/// after GOICEMAN returns.
		/// </summary>
		private void OnTimer1(object sender, EventArgs e)
		{
			timer1.Enabled = false;
			if (Program.MODONFS == 255)
			{
				GOICEMANNFS();
				return;
			}
			GOICEMAN();
			Dispose();
		}

		/// <summary>
		/// Disposes the form one tick after a run finished, whichever method enabled timer2.
		/// </summary>
		private void OnTimer2(object sender, EventArgs e)
		{
			timer2.Enabled = false;
			Dispose();
		}

		/// <summary>
		/// Service-invoice counterpart of GOICEMAN: reads every NFS row marked "Enviada" or whose
		/// nfe4 is "104", skips rows with an empty receipt and calls GETINFONFS for each other one.
		/// Unlike GOICEMAN it goes through all rows; a return of "ERRO" stops the loop and both
		/// timers without posting the window message.
		/// </summary>
		public void GOICEMANNFS()
		{
			string dSN = Program.DEFAULTDSN;
			string cmdText = "SELECT * FROM NFS where j8='Enviada' OR nfe4='104'";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = cmdText;
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					// Same positional columns as GOICEMAN: 1 is read as the invoice number and 141
					// as the receipt number.
					string numeroNota = odbcDataReader.GetString(1);
					string recibo = "";
					if (!odbcDataReader.IsDBNull(141))
					{
						recibo = odbcDataReader.GetString(141).ToString();
					}
					ADDLOG("Requisitando informação sobre nota [" + numeroNota + "] Recibo Número:{" + recibo + "}");
					if (recibo == "")
					{
						ADDLOG("NOTA [" + numeroNota + "] SEM RECIBO!!");
						addlogs("NOTA SEM RECIBO(2)");
					}
					else if (GETINFONFS(recibo, numeroNota) == "ERRO")
					{
						odbcDataReader.Close();
						odbcCommand.Dispose();
						odbcConnection.Close();
						timer1.Enabled = false;
						timer2.Enabled = false;
						return;
					}
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
			int janela = FindWindow("JalleNia", null);
			if (janela != 0)
			{
				PostMessage((IntPtr)janela, 661, 0, 0);
			}
			ADDLOG("Processo completo, aguarde...");
			timer2.Enabled = true;
		}

		/// <summary>
		/// Queries a municipal service for one RPS batch. It loads the certificate the same way as
		/// GETINFO, builds ConsultarLoteRpsEnvio with one of two namespace headers, calls
		/// WebServiceCaller, and treats a reply containing CodigoVerificacao as accepted: the reply
		/// is saved in two folders and the NFS row updated. Without a verification code it only
		/// schedules the form to close.
		/// </summary>
		public string GETINFONFS(string RECIBONUMERO, string NUMERONF)
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio JalleNia");
			string cer1 = (string)registryKey.GetValue("CER1");
			string modoCertificado = (string)registryKey.GetValue("CER2");
			string caminhoCertificado = (string)registryKey.GetValue("CERPATH");
			string senhaCertificado = (string)registryKey.GetValue("CERPASS");
			if (Program.MODOOBROVOOBLADOR == 255)
			{
				Program.GETCERT(ref cer1, ref modoCertificado, ref caminhoCertificado, ref senhaCertificado);
			}
			X509Certificate2 x509Certificate;
			if (modoCertificado == "1")
			{
				x509Certificate = new X509Certificate2(caminhoCertificado, senhaCertificado, X509KeyStorageFlags.MachineKeySet);
			}
			else
			{
				x509Certificate = new X509Certificate2();
				Certificado certificado = new Certificado();
				x509Certificate = certificado.BuscaNome("");
			}
			string consulta = "<?xml version=\"1.0\"?>";
			int modoTrabalhar = 0;
			// MUNICIPIOGLOBAL "Curitiba" uses that city's schema header with modoTrabalhar 0; any
			// other municipality gets the ABRASF header and modoTrabalhar 255, passed as the last
			// argument of the call.
			if (Program.MUNICIPIOGLOBAL == "Curitiba")
			{
				consulta += "<ConsultarLoteRpsEnvio xmlns=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd\">";
			}
			else
			{
				modoTrabalhar = 255;
				consulta += "<ConsultarLoteRpsEnvio xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:ns1=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xsi:schemaLocation=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd nfse.xsd\">";
			}
			consulta += "<Prestador>";
			consulta = consulta + "<Cnpj>" + Program.CNPJGLOBAL + "</Cnpj>";
			consulta = consulta + "<InscricaoMunicipal>" + Program.INSCRICAOMUNICIPALGLOBAL + "</InscricaoMunicipal>";
			consulta += "</Prestador>";
			consulta = consulta + "<Protocolo>" + RECIBONUMERO + "</Protocolo>";
			consulta += "</ConsultarLoteRpsEnvio>";
			string url = "";
			// An endpoint is set only for UF code "41", one per environment; with any other code
			// url stays empty.
			if (Program.AMBIENTENFE == 2 && Program.UFGLOBAL == "41")
			{
				url = "https://200.189.192.82/pilotonota_webservice/nfsews.asmx";
			}
			if (Program.AMBIENTENFE == 1 && Program.UFGLOBAL == "41")
			{
				url = "https://isscuritiba.curitiba.pr.gov.br/Iss.NfseWebService/Nfsews.asmx";
			}
			string retorno = "";
			retorno = Jalmevia.WebServiceCaller.WebServiceCaller.Call(url, "ConsultarLoteRps", consulta, "", 0, false, "", "", "", x509Certificate, modoTrabalhar);
			string situacao = "Processada";
			string status = "";
			// A <Correcao> element sets status to the rejection text; if the same reply also has a
			// verification code, the next block replaces status with "100".
			if (retorno.IndexOf("<Correcao>") != -1)
			{
				XmlDocument xmlDocument = new XmlDocument
				{
					XmlResolver = null
				};
				xmlDocument.LoadXml(retorno);
				status = "Erro visualize XML para conferencia";
				string innerText = xmlDocument.GetElementsByTagName("MensagemRetorno")[0]["Correcao"].InnerText;
				situacao = "Processada";
			}
			string codigoVerificacao = "";
			// A verification code counts as acceptance: status "100", and the raw reply is written
			// to two Aceitas folders as DATAFOLDER plus number plus ".xml". The lookup throws if
			// InfNfse or its CodigoVerificacao child is missing, and nothing in this method
			// catches that.
			if (retorno.IndexOf("<CodigoVerificacao>") != -1)
			{
				situacao = "Processada";
				status = "100";
				XmlDocument xmlDocument2 = new XmlDocument
				{
					XmlResolver = null
				};
				xmlDocument2.LoadXml(retorno);
				codigoVerificacao = xmlDocument2.GetElementsByTagName("InfNfse")[0]["CodigoVerificacao"].InnerText;
				StreamWriter streamWriter = File.CreateText("C:\\Repositorio NFSe\\Aceitas\\" + Program.DATAFOLDER + NUMERONF + ".xml");
				streamWriter.Write(retorno);
				streamWriter.Close();
				StreamWriter streamWriter2 = File.CreateText("C:\\inetpub\\wwwroot\\joox\\userimages2\\Aceitas\\" + Program.DATAFOLDER + NUMERONF + ".xml");
				streamWriter2.Write(retorno);
				streamWriter2.Close();
			}
			string dSN = Program.DEFAULTDSN;
			// Rows without a code are left unchanged in the table and keep being selected by
			// GOICEMANNFS.
			if (codigoVerificacao == "")
			{
				ADDLOG("Sem codigo de verificacao,Fechando janela em 2 segundos...");
				timer2.Enabled = true;
				return "";
			}
			// Bind order follows the placeholders: nfe5 gets the code, nfe4 the status, xml the
			// reply, j8 "Processada" and a1 the number.
			string sql = "UPDATE NFS SET nfe5=?,nfe4=?,xml=?,j8=? WHERE a1=?";
			if (Program.TIPOTRATAMENTO == 0)
			{
				sql += " and a3='Entrada'";
			}
			if (Program.TIPOTRATAMENTO == 1)
			{
				sql += " and a3='Saida'";
			}
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sql;
				odbcCommand.Parameters.AddWithValue("nfe5", codigoVerificacao ?? "");
				odbcCommand.Parameters.AddWithValue("nfe4", status ?? "");
				odbcCommand.Parameters.AddWithValue("xml", retorno ?? "");
				odbcCommand.Parameters.AddWithValue("j8", situacao ?? "");
				odbcCommand.Parameters.AddWithValue("a1", NUMERONF ?? "");
				odbcCommand.ExecuteReader().Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter3 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter3.WriteLine(erro);
				streamWriter3.Close();
			}
			ADDLOG("Fechando janela em 2 segundos...");
			timer2.Enabled = true;
			return "";
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Dispose();
		}

		/// <summary>
		/// Fills the QR inputs for one invoice from its NF row with TipoNFE 3: access key,
		/// recipient document, total, ICMS, emission time and digest value. The ref values keep
		/// what the caller passed when a column is NULL or no row matches. dhEmi and digVal are
		/// returned as lowercase hex of their characters.
		/// </summary>
		public void GetChaveAcesso(string numeronota, ref string chNFe, ref string cDest, ref string vNF, ref string vICMS, ref string dhEmi, ref string digVal)
		{
			string dSN = Program.DEFAULTDSN;
			string cmdText = "SELECT nfe6,a26,b12,b2,dhEmi,xmlsync FROM NF where  a1=? and TipoNFE=3";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			string xml = "";
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = cmdText;
				odbcCommand.Parameters.AddWithValue("a1", numeronota ?? "");
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					if (!odbcDataReader.IsDBNull(0))
					{
						chNFe = odbcDataReader.GetString(0);
					}
					if (!odbcDataReader.IsDBNull(1))
					{
						cDest = odbcDataReader.GetString(1);
					}
					if (!odbcDataReader.IsDBNull(2))
					{
						vNF = odbcDataReader.GetString(2);
					}
					if (!odbcDataReader.IsDBNull(3))
					{
						vICMS = odbcDataReader.GetString(3);
					}
					// Both "0" and "0,00" become "0.00"; other ICMS values pass through as read.
					if (vICMS == "0")
					{
						vICMS = "0.00";
					}
					if (vICMS == "0,00")
					{
						vICMS = "0.00";
					}
					if (!odbcDataReader.IsDBNull(4))
					{
						dhEmi = odbcDataReader.GetString(4);
					}
					if (!odbcDataReader.IsDBNull(5))
					{
						xml = odbcDataReader.GetString(5);
					}
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
				// Example: "1.234,56" first loses its dots, giving "1234,56", then the comma
				// becomes a dot: "1234.56".
				vNF = vNF.Replace(".", "");
				vNF = vNF.Replace(",", ".");
				string hex = "";
				// Each character becomes its code in hex without padding, then the whole is
				// lowercased: "2" (code 50) gives "32" and ":" (code 58) gives "3a".
				char[] array = dhEmi.ToCharArray();
				foreach (char c in array)
				{
					int num = Convert.ToInt32(c);
					string text3 = $"{num:X}";
					hex += text3;
				}
				hex = hex.ToLower();
				dhEmi = hex;
				// With no stored reply XML the digest comes from LOADGIVAL, which reads column j7
				// of the invoice named by GLOBALNAME rather than numeronota.
				if (string.IsNullOrEmpty(xml))
				{
					digVal = LOADGIVAL();
					hex = "";
					array = digVal.ToCharArray();
					foreach (char c2 in array)
					{
						int num2 = Convert.ToInt32(c2);
						string text4 = $"{num2:X}";
						hex += text4;
					}
					hex = hex.ToLower();
					digVal = hex;
				}
				else
				{
					// The digest value is read as the first digVal after protNFe. If the XML has
					// no protNFe, ReadToFollowing runs to the end and ReadElementContentAsString
					// throws. Only OdbcException is caught below, so that error propagates.
					using (XmlReader xmlReader = XmlReader.Create(new StringReader(xml)))
					{
						xmlReader.ReadToFollowing("protNFe");
						xmlReader.MoveToFirstAttribute();
						xmlReader.ReadToFollowing("digVal");
						digVal = xmlReader.ReadElementContentAsString();
						hex = "";
						char[] array2 = digVal.ToCharArray();
						foreach (char c3 in array2)
						{
							int num3 = Convert.ToInt32(c3);
							string text5 = $"{num3:X}";
							hex += text5;
						}
						hex = hex.ToLower();
						digVal = hex;
					}
				}
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
		}

		/// <summary>
		/// Returns the SHA-1 of the ASCII bytes of the text as 40 lowercase hex digits; characters
		/// outside ASCII are encoded as "?" before hashing. CRIARQRCODE upper-cases the result.
		/// </summary>
		public static string generateHasg(string strAssinatura)
		{
			SHA1 sha1 = SHA1.Create();
			byte[] bytes = new ASCIIEncoding().GetBytes(strAssinatura);
			bytes = sha1.ComputeHash(bytes);
			StringBuilder stringBuilder = new StringBuilder();
			foreach (byte b in bytes)
			{
				stringBuilder.Append(b.ToString("x2"));
			}
			return stringBuilder.ToString();
		}

		public void loadxmlinfo()
		{
		}

		/// <summary>
		/// Loads the receipt fields of the invoice named by GLOBALNAME, with TipoNFE 3, into the
		/// static i* fields and splits its payments. If several rows match, the last one read wins;
		/// if none does, the fields keep their previous values. The series comes from
		/// globalserienfce.
		/// </summary>
		public void createdanfe()
		{
			string dSN = Program.DEFAULTDSN;
			string cmdText = "SELECT * FROM NF where a1=? and TipoNFE=3";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = cmdText;
				odbcCommand.Parameters.AddWithValue("a1", Program.GLOBALNAME ?? "");
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					iserie = "1";
					iserie = Program.globalserienfce;
					imod = "65";
					inumeronf = odbcDataReader["a1"].ToString();
					inNF = odbcDataReader["nfe6"].ToString();
					idhEmi = odbcDataReader["dhEmi"].ToString();
					inomecliente = odbcDataReader["a11"].ToString();
					iendereco = odbcDataReader["a12"].ToString();
					iendereconum = odbcDataReader["a13"].ToString();
					ibairro = odbcDataReader["a14"].ToString();
					icidade = odbcDataReader["a17"].ToString();
					iestado = odbcDataReader["a18"].ToString();
					icep = odbcDataReader["a19"].ToString();
					icpfcliente = odbcDataReader["a26"].ToString();
					infeprotocolo = odbcDataReader["nfe7protocolo"].ToString();
					infedataautorizacao = odbcDataReader["nfe2"].ToString();
					// The authorization time is converted per row only when present; the emission
					// time is converted once after the loop.
					if (!string.IsNullOrEmpty(infedataautorizacao))
					{
						infedataautorizacao = converterdata(infedataautorizacao);
					}
					ivalortotalprodutos = odbcDataReader["b12"].ToString();
					ivalortotaldesconto = odbcDataReader["b10"].ToString();
					iformapagamento = odbcDataReader["FormasDePagamento"].ToString();
					itributos = odbcDataReader["TributosTotais"].ToString();
					iqtdetotalitens = odbcDataReader["QtdeTotalDeItens"].ToString();
					contingencia = odbcDataReader["Contingencia"].ToString();
					DESMEMBRARPAGAMENTOS();
				}
				// Skipped when no row was found, as DateTime.Parse throws on an empty idhEmi.
				if (!string.IsNullOrEmpty(idhEmi))
				{
					idhEmi = converterdata(idhEmi);
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
		}

		/// <summary>
		/// Parses the text with the current culture, converts it to UTC and then to the "Central
		/// Brazilian Standard Time" zone, and formats it as dd/MM/yyyy HH:mm:ss. One hour is
		/// subtracted when that zone is in daylight time at the current moment. Example: 10:00 at
		/// offset -03:00 is 13:00 UTC and 09:00 in a zone at -04:00.
		/// </summary>
		public string converterdata(string c)
		{
			DateTime dateTime = DateTime.Parse(c);
			DateTime dateTimeUTC = dateTime.ToUniversalTime();
			TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Central Brazilian Standard Time");
			DateTime dateTime2 = TimeZoneInfo.ConvertTimeFromUtc(dateTimeUTC, timeZoneInfo);
			if (timeZoneInfo.IsDaylightSavingTime(DateTime.UtcNow))
			{
				dateTime2 = dateTime2.AddHours(-1.0);
			}
			return dateTime2.ToString("dd/MM/yyyy HH:mm:ss").ToString();
		}

		/// <summary>
		/// Splits FormasDePagamento, a ";"-separated run of method and value, into IFORMA and
		/// IVALOR. Example: "Dinheiro;10,00;Cartao;5,00" gives two pairs and totalformas 2. A
		/// trailing ";" leaves an empty last piece stored as an uncounted method. The arrays hold
		/// 20 entries, so a 21st pair throws IndexOutOfRangeException.
		/// </summary>
		public void DESMEMBRARPAGAMENTOS()
		{
			string[] partes = iformapagamento.Split(';');
			IFORMA = new string[20];
			IVALOR = new string[20];
			totalformas = 0;
			int lerValor = 0;
			foreach (string parte in partes)
			{
				if (lerValor == 0)
				{
					IFORMA[totalformas] = parte;
					lerValor = 1;
				}
				else
				{
					lerValor = 0;
					IVALOR[totalformas] = parte;
					totalformas++;
				}
			}
		}

		/// <summary>
		/// Loads the empresa row into the static company fields; with several rows the last one
		/// read wins. An empty DEFAULTDSN falls back to a named DSN, and MODOSQLSERVER 255 replaces
		/// the connection string with one that adds a user and password.
		/// </summary>
		public void loaddadosempresa()
		{
			string dSN = Program.DEFAULTDSN;
			if (dSN == "")
			{
				dSN = "DSN=JALLENIA;";
			}
			if (Program.MODOSQLSERVER == 255)
			{
				string usuario = "sa";
				string senha = "<SQL_PASSWORD>";
				dSN = "DSN=JALLENIA;uid=" + usuario + ";pwd=" + senha + ";";
			}
			string sql = "SELECT * FROM empresa";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = sql;
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					empresanomefantasia = odbcDataReader["g2"].ToString();
					empresatelcomercial = odbcDataReader["telefone"].ToString();
					empresaendereco = odbcDataReader["Endereco"].ToString();
					empresaendereconum = odbcDataReader["c1"].ToString();
					empresabairro = odbcDataReader["Bairro"].ToString();
					empresacnpj = odbcDataReader["cgc"].ToString();
					empresarazao = odbcDataReader["nome"].ToString();
					empresaie = odbcDataReader["inscricao"].ToString();
					empresauf = odbcDataReader["estado"].ToString();
					empresacidade = odbcDataReader["Cidade"].ToString();
					empresacep = odbcDataReader["Cep"].ToString();
					LOGOTIPOPATH = odbcDataReader["logotipo"].ToString();
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
		}

		private ImageCodecInfo GetEncoder(ImageFormat format)
		{
			ImageCodecInfo[] imageDecoders = ImageCodecInfo.GetImageDecoders();
			for (int i = 0; i < imageDecoders.Length; i++)
			{
				if (imageDecoders[i].FormatID == format.Guid)
				{
					return imageDecoders[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Lays out one receipt copy, modo 0 for the consumer and 1 for the establishment. When
		/// registry PRINTER names the local default printer it prints through
		/// printDocument1_PrintPage, which does both the drawing and the text copy, and returns.
		/// Otherwise it draws onto pb's image while appending the same lines to DANFETEXTOLIMPO.
		/// Either way the text copy is saved under impressao and the form closes with Cancel.
		/// </summary>
		public void desenhar(int modo)
		{
			// Consultation address chosen by UF code; any other code leaves it empty, so the
			// receipt shows "Consulte pela Chave de Acesso em " with nothing after it.
			string url = "";
			if (Program.UFGLOBAL == "41")
			{
				url = "http://www.fazenda.pr.gov.br";
			}
			if (Program.UFGLOBAL == "51")
			{
				url = "http://www.sefaz.mt.gov.br/nfce/consultanfce";
			}
			if (Program.UFGLOBAL == "13")
			{
				url = "http://sistemas.sefaz.am.gov.br/nfceweb/formConsulta.do";
			}
			if (Program.UFGLOBAL == "42")
			{
				url = "https://www.sefaz.rs.gov.br/NFE/NFE-COM.aspx";
			}
			if (Program.UFGLOBAL == "43")
			{
				url = "https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx";
			}
			if (Program.UFGLOBAL == "50")
			{
				url = "http://www.dfe.ms.gov.br/nfce/qrcode?";
			}
			if (Program.UFGLOBAL == "26")
			{
				url = "http://nfce.sefaz.pe.gov.br/nfce-web/consultarNFCe";
			}
			if (Program.UFGLOBAL == "29")
			{
				url = "http://nfe.sefaz.ba.gov.br/servicos/nfce/qrcode.aspx";
			}
			if (Program.UFGLOBAL == "24")
			{
				url = "http://nfce.set.rn.gov.br/consultarNFCe.aspx";
			}
			if ((string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("PRINTER") == "Impressora Local Padrão")
			{
				RMODO = modo;
				PrintDocument printDocument = new PrintDocument();
				printDocument.PrintPage += printDocument1_PrintPage;
				// PaperSize takes hundredths of an inch, so 850 by 60000 is a narrow, very tall
				// page; the PrintPage handler never sets HasMorePages, so the whole receipt has to
				// fit on that one page.
				printDocument.DefaultPageSettings.PaperSize = new PaperSize("MyPaper", 850, 60000);
				PrintDialog printDialog = new PrintDialog();
				printDialog.Document = printDocument;
				PrinterSettings printerSettings = new PrinterSettings();
				printDialog.PrinterSettings.PrinterName = printerSettings.PrinterName;
				pb.Image = new Bitmap(pb.Width, pb.Height);
				printDocument.Print();
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\impressao\\" + inumeronf + ".txt");
				streamWriter2.WriteLine(DANFETEXTOLIMPO);
				streamWriter2.Close();
				// Any of the three spellings of "dinheiro" in the text copy opens the drawer
				// through ABRIRGAVETANOW before the form closes.
				if (DANFETEXTOLIMPO.Contains("DINHEIRO") || DANFETEXTOLIMPO.Contains("Dinheiro") || DANFETEXTOLIMPO.Contains("dinheiro"))
				{
					ABRIRGAVETANOW();
				}
				base.DialogResult = DialogResult.Cancel;
				Close();
				return;
			}
			pb.Image = new Bitmap(pb.Width, pb.Height);
			Pen pen = new Pen(Color.FromArgb(255, 0, 0, 0), 1f);
			Graphics graphics = Graphics.FromImage(pb.Image);
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			Font font = new Font("Terminal", 8f);
			Font font2 = new Font("Terminal", 8f, FontStyle.Bold);
			Font font3 = new Font("Terminal", 8f);
			// Coordinates are pixels on pb's image. Each DrawString is paired with an
			// addlinesprinter call so the bitmap and the text copy carry the same content in the
			// same order.
			graphics.DrawString(empresarazao, font, Brushes.Black, new RectangleF(50f, 10f, 222f, 30f));
			addlinesprinter(empresarazao);
			graphics.DrawString("CNPJ: " + empresacnpj + " IE:" + empresaie, font, Brushes.Black, new RectangleF(50f, 30f, 445f, 30f));
			addlinesprinter("CNPJ: " + empresacnpj + " IE:" + empresaie);
			graphics.DrawString(empresaendereco + "," + empresaendereconum + " " + empresabairro, font, Brushes.Black, new RectangleF(50f, 50f, 445f, 30f));
			addlinesprinter(empresaendereco + "," + empresaendereconum + " " + empresabairro);
			graphics.DrawString(empresacidade + "/" + empresauf, font, Brushes.Black, new RectangleF(50f, 70f, 445f, 30f));
			addlinesprinter(empresacidade + "/" + empresauf);
			graphics.DrawLine(pen, 0, 95, 270, 95);
			addlinesprinter("linha");
			graphics.DrawString("DANFE NFC-e-Doc. Aux da Nota Fiscal Eletronica", font2, Brushes.Black, new RectangleF(0f, 98f, 270f, 30f));
			addlinesprinterc("<b>DANFE NFC-e - Documento Auxiliar</b>");
			addlinesprinterc("<b>da Nota Fiscal Eletronica</b>");
			if (modo == 0)
			{
				graphics.DrawString("para Consumidor Final - Via Consumidor", font2, Brushes.Black, new RectangleF(30f, 113f, 445f, 30f));
				addlinesprinterc("<b>para Consumidor Final</b>");
			}
			if (modo == 1)
			{
				graphics.DrawString("para Consumidor Final - Via Estabelecimento", font2, Brushes.Black, new RectangleF(30f, 113f, 445f, 30f));
				addlinesprinterc("<b>para Estabelecimento</b>");
			}
			graphics.DrawString("Nao permite aproveitamento de credito de ICMS", font2, Brushes.Black, new RectangleF(0f, 128f, 270f, 30f));
			addlinesprinterc("<b>Não permite aproveitamento de credito de ICMS</b>");
			graphics.DrawLine(pen, 0, 147, 270, 147);
			addlinesprinter("linha");
			int num = 153;
			addlinesprinter("Codigo|Descricao     |Qtde|Un| Vl Unit| Vl Total");
			// LOADPRODUTOS draws the item rows starting at y 153 and returns the next free y,
			// which the totals below continue from.
			num = LOADPRODUTOS(graphics, num);
			addlinesprinter("linha");
			StringFormat stringFormat = new StringFormat(StringFormatFlags.DirectionRightToLeft);
			graphics.DrawString("QTD. TOTAL DE ITENS", font, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
			addlinesprinter("QTD. TOTAL DE ITENS", iqtdetotalitens);
			graphics.DrawString(iqtdetotalitens, font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
			// The discount line is skipped only for the exact text "0,00"; an empty value or "0"
			// still shows it.
			if (ivalortotaldesconto != "0,00")
			{
				num += 15;
				graphics.DrawString("VALOR DESCONTO R$", font, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
				addlinesprinter("VALOR DESCONTO R$", ivalortotaldesconto);
				graphics.DrawString(ivalortotaldesconto, font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
			}
			num += 15;
			graphics.DrawString("VALOR TOTAL R$", font, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
			addlinesprinter("VALOR TOTAL R$", ivalortotalprodutos);
			graphics.DrawString(ivalortotalprodutos, font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
			num += 15;
			graphics.DrawString("FORMA DE PAGAMENTO", font, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
			addlinesprinter("FORMA DE PAGAMENTO", "Valor Pago");
			graphics.DrawString("Valor Pago", font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
			// One row per payment pair, using totalformas from the last DESMEMBRARPAGAMENTOS call.
			for (int i = 0; i < totalformas; i++)
			{
				num += 15;
				graphics.DrawString(IFORMA[i], font, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
				graphics.DrawString(IVALOR[i], font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
				addlinesprinter(IFORMA[i], IVALOR[i]);
			}
			num += 18;
			graphics.DrawLine(pen, 0, num, 270, num);
			addlinesprinter("linha");
			num += 5;
			graphics.DrawString("Inf dos Trib. Totais(Lei Federal 12.741/2012)", font3, Brushes.Black, new RectangleF(0f, num, 445f, 30f));
			graphics.DrawString(itributos, font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat);
			addlinesprinter("Informacao dos Tributos Totais", itributos);
			addlinesprinter("Incidentes (Lei Federal 12.741/2012)", "");
			num += 18;
			graphics.DrawLine(pen, 0, num, 270, num);
			addlinesprinter("linha");
			StringFormat stringFormat2 = new StringFormat();
			stringFormat2.LineAlignment = StringAlignment.Center;
			stringFormat2.Alignment = StringAlignment.Center;
			if (Program.AMBIENTENFE == 2)
			{
				graphics.DrawString("EMITIDA EM AMBIENTE DE HOMOLOGACAO", font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				num += 15;
				addlinesprinterc("EMITIDA EM AMBIENTE DE HOMOLOGACAO");
				addlinesprinterc("SEM VALOR FISCAL");
			}
			if (contingencia == "1")
			{
				graphics.DrawString("EMITIDA EM CONTINGENCIA", font, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				num += 15;
				addlinesprinterc("EMITIDA EM CONTINGENCIA");
			}
			// Both values must parse as whole numbers; long.Parse throws on empty or non-numeric
			// text. Example: number "4521" and series "1" become "000004521" and "001", and the
			// statics keep the padded form.
			long num2 = long.Parse(inumeronf);
			inumeronf = $"{num2:000000000}";
			num2 = long.Parse(iserie);
			iserie = $"{num2:000}";
			num += 3;
			string text2 = "";
			text2 = "Numero:" + inumeronf + " Serie:" + iserie + " Emissao:" + idhEmi;
			addlinesprinterc("<b>Num:" + inumeronf + " Serie:" + iserie + "</b>");
			addlinesprinterc("<b>Emissao:" + idhEmi + "</b>");
			if (modo == 0)
			{
				addlinesprinterc("<b>Via Consumidor</b>");
			}
			if (modo == 1)
			{
				addlinesprinterc("<b>Via Estabelecimento</b>");
			}
			addlinesprinter("   ");
			graphics.DrawString(text2, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
			num += 25;
			text2 = "Consulte pela Chave de Acesso em " + url;
			graphics.DrawString(text2, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
			addlinesprinterc("Consulte pela Chave de Acesso em ");
			string text3 = url;
			text3 = text3.Replace("http://", "");
			addlinesprinterc(text3);
			addlinesprinterc(" ");
			num += 20;
			text2 = "CHAVE DE ACESSO";
			addlinesprinterc("<b>CHAVE DE ACESSO</b>");
			graphics.DrawString(text2, font2, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
			num += 20;
			// Spaces go in at 4, 9, 14 and so on up to 49; each insert shifts later text by one,
			// so a 44-digit key becomes eleven groups of four, 54 characters long. Every Insert
			// needs the string long enough, which holds for keys of at least 40 characters.
			if (inNF.Length > 0)
			{
				inNF = inNF.Insert(4, " ");
				inNF = inNF.Insert(9, " ");
				inNF = inNF.Insert(14, " ");
				inNF = inNF.Insert(19, " ");
				inNF = inNF.Insert(24, " ");
				inNF = inNF.Insert(29, " ");
				inNF = inNF.Insert(34, " ");
				inNF = inNF.Insert(39, " ");
				inNF = inNF.Insert(44, " ");
				inNF = inNF.Insert(49, " ");
			}
			graphics.DrawString(inNF, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
			if (inNF.Length > 0)
			{
				// The spaced key is split for the text copy into its first 30 characters and the
				// rest; 54 characters give lines of 30 and 24.
				addlinesprinterc(Left(inNF, 30));
				addlinesprinterc(Right(inNF, inNF.Length - 30));
			}
			num += 26;
			graphics.DrawLine(pen, 0, num, 270, num);
			addlinesprinter("linha");
			// A non-empty CPF or CNPJ prints the consumer block with name; the address line is
			// drawn on the bitmap only and not added to the text copy.
			if (!string.IsNullOrEmpty(icpfcliente))
			{
				num -= 3;
				graphics.DrawString("CONSUMIDOR", font2, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				addlinesprinterc("<b>CONSUMIDOR</b>");
				num += 15;
				text2 = "CPF/CNPJ: " + icpfcliente + " " + inomecliente;
				graphics.DrawString(text2, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				addlinesprinterc(text2);
				if (!string.IsNullOrEmpty(iendereco))
				{
					num += 15;
					text2 = iendereco + "," + iendereconum + " " + icidade + "/" + iestado + " " + ibairro;
					graphics.DrawString(text2, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				}
				num += 22;
				graphics.DrawLine(pen, 0, num, 270, num);
			}
			else
			{
				num -= 3;
				graphics.DrawString("CONSUMIDOR NAO IDENTIFICADO", font2, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
				addlinesprinterc("CONSUMIDOR NAO IDENTIFICADO");
				num += 22;
				graphics.DrawLine(pen, 0, num, 270, num);
			}
			addlinesprinter("linha");
			// The value shown as SENHA comes from the registry value SENHAATUAL read by GETNUMERO.
			string text6 = GETNUMERO("SENHA");
			graphics.DrawString("Consulta via leitor de QR Code", font, Brushes.Black, new RectangleF(0f, num, 270f, 20f), stringFormat2);
			num += 22;
			if (text6 != "")
			{
				graphics.DrawString("SENHA:" + text6, font, Brushes.Black, new RectangleF(0f, num, 270f, 20f), stringFormat2);
			}
			addlinesprinter(" ");
			// The QR payload goes into the text copy wrapped in <qrcode> tags, which each printer
			// path turns into a printed code; on the bitmap, 78 units are left for it before the
			// protocol line.
			addlinesprinter("<qrcode>" + Program.QRCODEURL + "</qrcode>");
			if (infeprotocolo.Length > 0)
			{
				num += 78;
				addlinesprinterc("SENHA:" + text6 + "\r\n");
				text2 = "Prot de Aut.:" + infeprotocolo + " " + infedataautorizacao + " SENHA:" + text6;
				addlinesprinter(" ");
				addlinesprinterc("Protocolo de Autorizacao:" + infeprotocolo);
				addlinesprinterc(infedataautorizacao + "\r\n");
				graphics.DrawString(text2, font3, Brushes.Black, new RectangleF(0f, num, 270f, 30f), stringFormat2);
			}
			button2.Visible = true;
			button1.Focus();
			Text = "DANFE - Cupom fiscal eletronico";
			addlinesprinter(" ");
			addlinesprinter(" ");
			addlinesprinter(" ");
			// <g> marks the cut after three blank lines, and <gav>, added when registry GAVETA is
			// "1", marks the drawer opening; IMPRIMIRAGORANEGA acts on both tags.
			addlinesprinter("<g>");
			if ((string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("GAVETA") == "1")
			{
				addlinesprinter("<gav>");
			}
			// The file name uses the zero-padded number, for example impressao\000004521.txt.
			StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\impressao\\" + inumeronf + ".txt");
			streamWriter.WriteLine(DANFETEXTOLIMPO);
			streamWriter.Close();
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Reads mail settings from the first NF2 row through Form1.pegaDataset; with no rows the
		/// static fields keep their earlier values. Only OdbcException is caught, and it is shown
		/// in a message box.
		/// </summary>
		private static void LOADSMTPSERVER()
		{
			string dSN = Program.DEFAULTDSN;
			string sqlstring = "SELECT * FROM NF2";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			DataSet dataSet = new DataSet();
			try
			{
				dataSet = Form1.pegaDataset("NF2", sqlstring);
				if (dataSet.Tables[0].Rows.Count > 0)
				{
					porta = dataSet.Tables[0].Rows[0]["z6"].ToString();
					autenticacao = dataSet.Tables[0].Rows[0]["z7"].ToString();
					seguro = dataSet.Tables[0].Rows[0]["z8"].ToString();
					smtpuser = dataSet.Tables[0].Rows[0]["EmailRemetente"].ToString();
					smtppass = dataSet.Tables[0].Rows[0]["senhaEmail"].ToString();
					smtpserver = dataSet.Tables[0].Rows[0]["SmtpEmail"].ToString();
				}
				odbcConnection.Close();
			}
			catch (OdbcException ex)
			{
				MessageBox.Show("Error:" + ex.Errors[0].Message);
			}
		}

		/// <summary>
		/// Saves the text copy as the number plus "_nfce.txt" and disposes the form; the number is
		/// whatever the last draw left in inumeronf.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			StreamWriter streamWriter = new StreamWriter("c:\\Dordavio Smartoffice\\impressao\\" + inumeronf + "_nfce.txt");
			streamWriter.WriteLine(DANFETEXTOLIMPO);
			streamWriter.Close();
			Dispose();
		}

		/// <summary>
		/// "linha" becomes 48 dashes only at width 48; at any other width the word itself is
		/// written.
		/// </summary>
		public void addlinesprinter(string t)
		{
			if (t == "linha" && impressoracolunastamanho == 48)
			{
				t = "------------------------------------------------";
			}
			DANFETEXTOLIMPO += t;
			DANFETEXTOLIMPO += "\r\n";
		}

		/// <summary>
		/// Centers by prefixing width/2 minus length/2 spaces, both with integer division. Example:
		/// width 48 and a 21-character text give 24 − 10 = 14 spaces. Text longer than the width
		/// gives a negative count, so nothing is prepended and the line is not cut.
		/// </summary>
		public void addlinesprinterc(string t)
		{
			int num = t.Length;
			int num2 = impressoracolunastamanho / 2;
			int num3 = num / 2;
			int num4 = num2 - num3;
			string text = "";
			for (int i = 0; i < num4; i++)
			{
				text += " ";
			}
			text += t;
			text += "\r\n";
			DANFETEXTOLIMPO += text;
		}

		/// <summary>
		/// Puts c on the left and d on the right of one line by filling the gap with spaces.
		/// Example: "VALOR TOTAL R$" (14) and "25,00" (5) at width 48 get 29 spaces between them.
		/// If together they exceed the width they are joined with no space.
		/// </summary>
		public void addlinesprinter(string c, string d)
		{
			int num = c.Length;
			int num2 = impressoracolunastamanho - num;
			int num3 = d.Length;
			num2 -= num3;
			for (int i = 0; i < num2; i++)
			{
				c += " ";
			}
			c += d;
			c += "\r\n";
			DANFETEXTOLIMPO += c;
		}

		/// <summary>
		/// Draws item rows from lasty down and returns the y below the last row. It selects six
		/// columns from clientes where cartao equals GLOBALNAME and reads them in order as code,
		/// description, unit, quantity, unit value and total; GetString expects each to come back
		/// as text.
		/// </summary>
		public int LOADPRODUTOS(Graphics G, int lasty)
		{
			string dSN = Program.DEFAULTDSN;
			Font font = new Font("Terminal", 8f);
			Pen pen = new Pen(Color.FromArgb(255, 0, 0, 0), 1f);
			string cmdText = "SELECT endereco,bairro,cep,telefone,fax,cpf FROM clientes where cartao=?";
			string text = "Codigo|Descricao     |Qtde|Un| Vl Unit| Vl Total";
			G.DrawString(text, font, Brushes.Black, new RectangleF(0f, lasty, 270f, 30f));
			G.DrawLine(pen, 0, 147, 270, 147);
			lasty += 15;
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = cmdText;
				odbcCommand.Parameters.AddWithValue("cartao", Program.GLOBALNAME ?? "");
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					string codigo = "";
					string descricao = "";
					string quantidade = "";
					string unidade = "";
					string valorUnitario = "";
					string valorTotal = "";
					if (!odbcDataReader.IsDBNull(0))
					{
						codigo = odbcDataReader.GetString(0).ToString();
					}
					if (!odbcDataReader.IsDBNull(1))
					{
						descricao = odbcDataReader.GetString(1).ToString();
					}
					if (!odbcDataReader.IsDBNull(2))
					{
						unidade = odbcDataReader.GetString(2).ToString();
					}
					if (!odbcDataReader.IsDBNull(3))
					{
						quantidade = odbcDataReader.GetString(3).ToString();
					}
					if (!odbcDataReader.IsDBNull(4))
					{
						valorUnitario = odbcDataReader.GetString(4);
					}
					if (!odbcDataReader.IsDBNull(5))
					{
						valorTotal = odbcDataReader.GetString(5);
					}
					// Fields are cut to fixed widths and then padded, so each row lines up under
					// the header: code 6, description 13 padded to 14, unit 2, quantity 4, unit
					// value 8, total 9. Example: quantity "2" becomes "   2" and description
					// "CAFE" gets ten trailing spaces.
					if (codigo.Length > 6)
					{
						codigo = Left(codigo, 6);
					}
					if (descricao.Length > 13)
					{
						descricao = Left(descricao, 13);
					}
					if (unidade.Length > 2)
					{
						unidade = Left(unidade, 2);
					}
					if (quantidade.Length > 4)
					{
						quantidade = Left(quantidade, 4);
					}
					if (valorUnitario.Length > 8)
					{
						valorUnitario = Left(valorUnitario, 8);
					}
					if (valorTotal.Length > 9)
					{
						valorTotal = Left(valorTotal, 9);
					}
					// "R$ " is removed after truncation: a value "R$ 1.234,56" is first cut to "R$
					// 1.234", eight characters, and then becomes "1.234".
					valorUnitario = valorUnitario.Replace("R$ ", "");
					valorTotal = valorTotal.Replace("R$ ", "");
					codigo = PREENCHER(codigo, 6, 0);
					descricao = PREENCHER(descricao, 14, 0);
					unidade = PREENCHER(unidade, 2, 0);
					quantidade = PREENCHER(quantidade, 4, 1);
					valorUnitario = PREENCHER(valorUnitario, 8, 1);
					valorTotal = PREENCHER(valorTotal, 9, 1);
					string linha = codigo + "|" + descricao + "|" + quantidade + "|" + unidade + "|" + valorUnitario + "|" + valorTotal;
					addlinesprinter(linha);
					G.DrawString(linha, font, Brushes.Black, new RectangleF(0f, lasty, 270f, 30f));
					G.DrawLine(pen, 0, 147, 270, 147);
					lasty += 15;
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
				// On success 15 more units are added below the last row; after an OdbcException
				// the y reached so far is returned without that gap.
				lasty += 15;
				return lasty;
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
			return lasty;
		}

		/// <summary>
		/// Pads param with spaces to length, on the right for modo 0 and on the left for any other
		/// modo. When param is already longer, spaces are still added, as many as the excess:
		/// length 4 and "123456" give "123456  ". LOADPRODUTOS truncates first, so that case does
		/// not arise from its calls.
		/// </summary>
		public string PREENCHER(string param, int length, int modo)
		{
			int tamanhoAtual = param.Length;
			int espacos = ((length <= tamanhoAtual) ? (tamanhoAtual - length) : (length - tamanhoAtual));
			if (modo == 0)
			{
				for (int i = 0; i < espacos; i++)
				{
					param += " ";
				}
			}
			else
			{
				string espacosEsquerda = "";
				for (int j = 0; j < espacos; j++)
				{
					espacosEsquerda += " ";
				}
				espacosEsquerda += param;
				param = espacosEsquerda;
			}
			return param;
		}

		/// <summary>
		/// Returns column j7 of the NF row with TipoNFE 3 named by GLOBALNAME, or an empty string
		/// when no row matches, the value is NULL or the query fails; the last row read wins when
		/// several match.
		/// </summary>
		public string LOADGIVAL()
		{
			string result = "";
			string dSN = Program.DEFAULTDSN;
			string cmdText = "SELECT j7 FROM NF where a1=? and TipoNFE=3";
			OdbcConnection odbcConnection = new OdbcConnection(dSN);
			try
			{
				odbcConnection.Open();
				OdbcCommand odbcCommand = odbcConnection.CreateCommand();
				odbcCommand.CommandText = cmdText;
				odbcCommand.Parameters.AddWithValue("a1", Program.GLOBALNAME ?? "");
				OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
				while (odbcDataReader.Read())
				{
					if (!odbcDataReader.IsDBNull(0))
					{
						result = odbcDataReader.GetString(0).ToString();
					}
				}
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
				return result;
			}
			catch (OdbcException ex)
			{
				string erro = "Error:" + ex.Errors[0].Message;
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
			}
			return "";
		}

		public string GETNUMERO(string tipo)
		{
			return (string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("SENHAATUAL");
		}

		/// <summary>
		/// Prints the text file at path on the printer configured in the registry by handing it to
		/// IMPRIMIRAGORANEGA.
		/// </summary>
		public void IMPRIMIRAGORA(string path)
		{
			addlogs("IMRPIMIR AGORA");
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
			IMPRIMIRAGORANEGA("", "", path, 0, "");
			addlogs("IMRPIMIR AGORA RETURN");
		}

		/// <summary>
		/// Sends a fixed test text to the printer named by registry PRINTER, using the driver that
		/// matches that name; the impressora, porta and fabricante arguments are overwritten from
		/// the registry. For the local default printer it writes teste.txt, points GLOBALNAME at it
		/// and sets MODOMIMPRESSAOPRODUCAO to 255, so printDocument1_PrintPage prints that file
		/// once the print dialog is confirmed.
		/// </summary>
		public void TESTARIMPRESSORA(string id, string impressora, string porta, string fabricante, string corte)
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
			fabricante = (string)registryKey.GetValue("PRINTER");
			porta = (string)registryKey.GetValue("PORTAIMPRESSORA");
			if (fabricante == "Bematech")
			{
				// The MP2032 port name is stored with a fixed prefix that is removed before
				// opening; a return of 0 or less from opening or sending closes the port, shows a
				// message and stops.
				porta = porta.Replace("Bematech_", "");
				if (Exemplo_MP2032_NãoFiscal.MP2032.IniciaPorta(porta) <= 0)
				{
					Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
					MessageBox.Show("Não foi possível conectar com a impressora!!!");
					return;
				}
				if (Exemplo_MP2032_NãoFiscal.MP2032.BematechTX("ESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n") <= 0)
				{
					Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
					MessageBox.Show("Não foi possível conectar com a impressora!!!");
					return;
				}
				int num = 27;
				int num2 = 109;
				char value = Convert.ToChar(num);
				char value2 = Convert.ToChar(num2);
				string text = value.ToString() + value2;
				Exemplo_MP2032_NãoFiscal.MP2032.ComandoTX(text, text.Length);
				Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
			}
			if (fabricante == "Daruma")
			{
				DFW.Declaracoes.iRetorno = DFW.Declaracoes.iImprimirTexto_DUAL_DarumaFramework("ESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n\r\n\r\n\r\n<gui></gui>", 0);
				if (DFW.Declaracoes.iRetorno == 1)
				{
					MessageBox.Show("Impressão realizada com sucesso.", "Daruma DLL Framework", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show("Erro ao Imprimir o texto, verifique a impressora! " + DFW.Declaracoes.iRetorno, "Daruma DLL Framework", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			if (fabricante == "Elgin")
			{
				TesteI9.EscPos escPos = new TesteI9.EscPos();
				impressora = fabricante;
				string text2 = "\r\nESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n\r\n\r\n\r\n";
				escPos.SelectJustification(impressora, 1);
				escPos.printText(impressora, text2);
				escPos.printQrcode("http://www.dordavio.example", impressora);
				escPos.lineFeed(impressora, 3);
				escPos.CutPaper(impressora);
			}
			// From this test on the checks form an if / else if / else chain, so any name not
			// handled by it ends in the final else, which returns unless the name is the local
			// default printer.
			if (fabricante == "Epson")
			{
				if (Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.IniciaPorta(porta) <= 0)
				{
					Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
					MessageBox.Show("Não foi possível conectar com a impressora!!!");
				}
				else if (Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FormataTX("ESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n", 0, 0, 0, 0, 0) <= 0)
				{
					Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
					MessageBox.Show("Não foi possível conectar com a impressora!!!");
				}
				else
				{
					Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.AcionaGuilhotina(1);
					Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
				}
			}
			else if (fabricante == "Diebold")
			{
				int num3 = 0;
				// SetCurrentDirectory affects the whole process and is not restored afterwards, so
				// later relative paths resolve against the DLL folder.
				Directory.SetCurrentDirectory("C:\\Dordavio Smartoffice\\DLL\\");
				num3 = Exemplo_DIEBOLD.Declaracao_Func_DIEBOLD.MEGENCOM32_AbrirDispositivo(porta, 0, 0, 0, 0, 0);
				if (num3 != 0)
				{
					MessageBox.Show("NAO CONSEGUI COMUNICAR COM DIEBOLD RETORNO:" + num3);
					return;
				}
				int num4 = 0;
				string msg = "\r\nESTE E UM TESTE\r\nDE IMPRESSRAO\r\nVINDA DO PRINTER ROUTER\r\n\r\n\r\n\r\n";
				num3 = Exemplo_DIEBOLD.Declaracao_Func_DIEBOLD.MEGENCOM32_EscrevernoDispositivo(porta, msg, msg.Length, ref num4);
				num3 = Exemplo_DIEBOLD.Declaracao_Func_DIEBOLD.MEGENCOM32_FecharDispositivo(porta);
			}
			else
			{
				if (fabricante != "Impressora Local Padrão")
				{
					return;
				}
				string text3 = "Este e um teste\r\nde impressao\r\n\r\n\r\n\r\n.";
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\impressao\\teste.txt");
				streamWriter2.WriteLine(text3);
				streamWriter2.Close();
				Program.GLOBALNAME = "c:\\dordavio smartoffice\\impressao\\teste.txt";
				Program.MODOMIMPRESSAOPRODUCAO = 255;
				PrintDocument printDocument = new PrintDocument();
				printDocument.PrintPage += printDocument1_PrintPage;
				PrintDialog printDialog = new PrintDialog();
				printDialog.Document = printDocument;
				if (printDialog.ShowDialog() == DialogResult.OK)
				{
					printDocument.Print();
				}
			}
		}

		/// <summary>
		/// Tries to open the file for exclusive read and write; an IOException counts as locked,
		/// and the stream is closed in finally when the open worked. Other exceptions, such as
		/// access denied, propagate to the caller.
		/// </summary>
		public static bool IsFileLocked(FileInfo file)
		{
			FileStream fileStream = null;
			try
			{
				fileStream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				return true;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the file as UTF-8 text, or one of the marker strings "NOTFOUND1", "LOCKED" or
		/// "NOTFOUND2", which callers have to compare against. The read itself opens the file
		/// without sharing.
		/// </summary>
		public static string ReadFile(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return "NOTFOUND1";
			}
			if (IsFileLocked(new FileInfo(filePath)))
			{
				return "LOCKED";
			}
			if (!File.Exists(filePath))
			{
				return "NOTFOUND2";
			}
			byte[] bytes = null;
			using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				int tamanho = (int)fileStream.Length;
				bytes = new byte[tamanho];
				int lidos;
				int total = 0;
				// Read can return fewer bytes than asked, so it repeats until the total reaches
				// the file length or a read returns 0.
				while ((lidos = fileStream.Read(bytes, total, tamanho - total)) > 0)
				{
					total += lidos;
				}
				fileStream.Close();
			}
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Prints a tagged text file on the printer named by registry PRINTER. The file is read
		/// with ReadFile, split into linhas, and each driver path walks the lines from index 1, so
		/// the first line, the "50;" header CRIARQRCODE writes, is not printed. Opening tags drive
		/// the output: &lt;b&gt;, &lt;e&gt; and &lt;eb&gt; set styles, &lt;qrcode&gt; prints a
		/// code, &lt;g&gt; cuts and &lt;gav&gt; opens the drawer.
		/// </summary>
		public void IMPRIMIRAGORANEGA(string id, string impressora, string path, int posicao, string corte)
		{
			addlogs("IMPRIMIRAGORANEGA 1");
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
			string fabricante = (string)registryKey.GetValue("PRINTER");
			string portaImpressora = (string)registryKey.GetValue("PORTAIMPRESSORA");
			addlogs("IMPRIMIRAGORANEGA 1:" + path);
			if (!File.Exists(path))
			{
				return;
			}
			addlogs("IMPRIMIRAGORANEGA :" + path);
			string conteudo = ReadFile(path);
			if (conteudo == "LOCKED")
			{
				MessageBox.Show("Erro arquivo TRAVADO");
				return;
			}
			// Splitting on "\r" leaves each "\n" at the start of the next piece, which the Replace
			// calls strip; a file ending in a line break adds one empty entry. linhas holds 300000
			// entries, padding included.
			string[] pedacos = conteudo.Split('\r');
			int totalLinhas = 0;
			string[] linhas = new string[300000];
			foreach (string pedaco in pedacos)
			{
				string linha = pedaco;
				linha = linha.Replace("\r", "");
				linha = linha.Replace("\n", "");
				linhas[totalLinhas] = linha;
				totalLinhas++;
			}
			addlogs("IMPRIMIRAGORANEGA 3");
			// Two blank entries are appended so the paper is fed past the last line. The loops
			// below run to totalLinhas, so these entries are printed.
			linhas[totalLinhas] = "\r\n";
			totalLinhas++;
			linhas[totalLinhas] = "\r\n";
			totalLinhas++;
			// Without a PRINTER value in the registry nothing is printed.
			if (string.IsNullOrEmpty(fabricante))
			{
				return;
			}
			addlogs("IMPRIMIRAGORANEGA 4");
			addlogs(fabricante);
			// The MP2032 path adds two more blank entries, opens the port once and sends each line
			// with FormataTX unless a tag produced a command instead; any return other than 1
			// closes the port, shows a message and stops the job.
			if (fabricante == "Bematech")
			{
				linhas[totalLinhas] = "\r\n";
				totalLinhas++;
				linhas[totalLinhas] = "\r\n";
				totalLinhas++;
				portaImpressora = portaImpressora.Replace("Bematech_", "");
				int retorno = Exemplo_MP2032_NãoFiscal.MP2032.IniciaPorta(portaImpressora);
				if (retorno <= 0)
				{
					MessageBox.Show("Erro ao abrir a porta, verifique impressora.");
					Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
					return;
				}
				int imprimiuQrCode = 0;
				for (int j = 1; j < totalLinhas; j++)
				{
					imprimiuQrCode = 0;
					Refresh();
					int italico = 0;
					int sublinhado = 0;
					int expandido = 0;
					int enfatizado = 0;
					int tipoLetra = 2;
					string linha = linhas[j];
					// Closing tags are removed first, so only the opening tags decide the style
					// flags for the line.
					linha = linha.Replace("</b>", "");
					linha = linha.Replace("</e>", "");
					linha = linha.Replace("</eb>", "");
					linha = linha.Replace("</qrcode>", "");
					if (linha.IndexOf("<e>") != -1)
					{
						expandido = 1;
						linha = linha.Replace("<e>", "");
						linha = linha.Replace("</e>", "");
					}
					if (linha.IndexOf("<b>") != -1)
					{
						enfatizado = 1;
						linha = linha.Replace("<b>", "");
						linha = linha.Replace("</b>", "");
					}
					if (linha.IndexOf("<eb>") != -1)
					{
						enfatizado = 1;
						expandido = 1;
						linha = linha.Replace("<eb>", "");
						linha = linha.Replace("</eb>", "");
					}
					if (linha.IndexOf("<qrcode>") != -1)
					{
						linha = linha.Replace("<qrcode>", "");
						linha = linha.Replace("</qrcode>", "");
						string dadosQrCode = linha;
						// The QR text is turned into bytes with the system code page and read back
						// as UTF-8 before it is sent.
						byte[] bytes = Encoding.Default.GetBytes(dadosQrCode);
						dadosQrCode = Encoding.UTF8.GetString(bytes);
						int esc = 27;
						int num10 = 97;
						int num11 = 1;
						int gs = 29;
						int num13 = 107;
						int num14 = 81;
						int num15 = 3;
						int num16 = 8;
						int num17 = 8;
						int num18 = 1;
						int tamanhoBaixo = 0;
						int tamanhoAlto = 0;
						// The data length is sent as two bytes, low then high: 300 characters give
						// 44 and 1, 120 characters give 120 and 0.
						if (dadosQrCode.Length > 255)
						{
							tamanhoBaixo = dadosQrCode.Length % 256;
							tamanhoAlto = dadosQrCode.Length / 256;
						}
						else
						{
							tamanhoBaixo = dadosQrCode.Length;
							tamanhoAlto = 0;
						}
						char value2 = Convert.ToChar(esc);
						char value3 = Convert.ToChar(num10);
						char value4 = Convert.ToChar(num11);
						char value5 = Convert.ToChar(gs);
						char value6 = Convert.ToChar(num13);
						char value7 = Convert.ToChar(num14);
						char value8 = Convert.ToChar(num15);
						char value9 = Convert.ToChar(num16);
						char value10 = Convert.ToChar(num17);
						char value11 = Convert.ToChar(num18);
						char value12 = Convert.ToChar(tamanhoBaixo);
						char value13 = Convert.ToChar(tamanhoAlto);
						string cmd = value2.ToString() + value3.ToString() + value4.ToString() + value5.ToString() + value6.ToString() + value7.ToString() + value8.ToString() + value9.ToString() + value10.ToString() + value11.ToString() + value12.ToString() + value13.ToString() + dadosQrCode;
						retorno = Exemplo_MP2032_NãoFiscal.MP2032.ComandoTX(cmd, cmd.Length);
						imprimiuQrCode = 255;
					}
					if (linha.IndexOf("<g>") != -1)
					{
						linha = linha.Replace("<g>", "");
						int esc = 27;
						int corteParcial = 109;
						char value14 = Convert.ToChar(esc);
						char value15 = Convert.ToChar(corteParcial);
						string cmd2 = value14.ToString() + value15.ToString();
						retorno = Exemplo_MP2032_NãoFiscal.MP2032.ComandoTX(cmd2, cmd2.Length);
					}
					else if (linha.IndexOf("<gav>") != -1)
					{
						// A <gav> line sends its command, closes the port and ends the whole job,
						// so lines after it are not printed.
						linha = linha.Replace("<gav>", "");
						char value16 = Convert.ToChar(27);
						char value17 = Convert.ToChar(118);
						char value18 = Convert.ToChar(140);
						string cmd3 = value16.ToString() + value17.ToString() + value18.ToString();
						retorno = Exemplo_MP2032_NãoFiscal.MP2032.ComandoTX(cmd3, cmd3.Length);
						Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
						return;
					}
					else if (imprimiuQrCode == 0)
					{
						// Plain lines print with font type 2 and the style flags; a line that
						// produced a QR code is not printed again as text.
						retorno = Exemplo_MP2032_NãoFiscal.MP2032.FormataTX(linha + "\r\n", tipoLetra, italico, sublinhado, expandido, enfatizado);
					}
					// retorno holds the result of the last command sent for this line, ComandoTX
					// for a QR or cut line and FormataTX otherwise.
					if (retorno != 1)
					{
						Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
						MessageBox.Show("Erro na impressão");
						return;
					}
				}
				Exemplo_MP2032_NãoFiscal.MP2032.FechaPorta();
			}
			// The DFW path rewrites the tags into the framework's own markup, closes each opening
			// tag at the end of its line, and sends the whole text in one call after a leading
			// <cespl> tag. Example: a "<g>" line becomes "<gui></gui>" and then
			// "<sl>01</sl><gui></gui>".
			if (fabricante == "Daruma")
			{
				string textoDaruma = "";
				for (int j = 1; j < totalLinhas; j++)
				{
					Refresh();
					string linha = linhas[j];
					linha = linha.Replace("<qrcode>", "<ce><qrcode><correcao>H</correcao><lmodulo>3</lmodulo>");
					linha = linha.Replace("</qrcode>", "</qrcode></ce>");
					linha = linha.Replace("\r", "");
					linha = linha.Replace("\n", "");
					if (linha.IndexOf("<e>") != -1)
					{
						linha += "</e>";
					}
					if (linha.IndexOf("<b>") != -1)
					{
						linha += "</b>";
					}
					if (linha.IndexOf("<eb>") != -1)
					{
						linha = linha.Replace("<eb>", "<b><e>");
						linha += "</b></e>";
					}
					if (linha.IndexOf("<g>") != -1)
					{
						linha = linha.Replace("<g>", "<gui>");
						linha += "</gui>";
						linha = linha.Replace("<gui></gui>", "<sl>01</sl><gui></gui>");
					}
					linha += "\r\n";
					textoDaruma += linha;
				}
				// <gav> is replaced by "<g></g>" only after the loop, so the per-line <g>
				// rewriting above does not touch it.
				textoDaruma = textoDaruma.Replace("<gav>", "<g></g>");
				string msg = "<cespl>50</cespl>" + textoDaruma;
				// Trimming textoDaruma after "</gui>" happens after msg has already been built, so
				// it does not change what is printed.
				int posicaoGui = textoDaruma.IndexOf("</gui>");
				if (posicaoGui != -1)
				{
					textoDaruma = Left(textoDaruma, posicaoGui + 6);
				}
				// One call prints everything; a return other than 1 is shown and ends the method.
				DFW.Declaracoes.iRetorno = DFW.Declaracoes.iImprimirTexto_DUAL_DarumaFramework(msg, 0);
				if (DFW.Declaracoes.iRetorno != 1)
				{
					MessageBox.Show("Erro na impressão ret:" + DFW.Declaracoes.iRetorno);
					return;
				}
			}
			// The TesteI9.EscPos path sets the style commands before each line and restores normal
			// mode after it, prints QR codes centered, and maps <g> and <gav> to CutPaper and
			// drawerKick.
			if (fabricante == "Elgin")
			{
				TesteI9.EscPos escPos = new TesteI9.EscPos();
				int imprimiuQrCode = 0;
				int imprimiuTexto = 0;
				for (int k = 1; k < totalLinhas; k++)
				{
					Refresh();
					int sublinhado = 0;
					int expandido = 0;
					int enfatizado = 0;
					string linha = linhas[k];
					linha = linha.Replace("</b>", "");
					linha = linha.Replace("</e>", "");
					linha = linha.Replace("</eb>", "");
					linha = linha.Replace("</qrcode>", "");
					if (linha.IndexOf("<e>") != -1)
					{
						expandido = 1;
						linha = linha.Replace("<e>", "");
					}
					if (linha.IndexOf("<b>") != -1)
					{
						enfatizado = 1;
						linha = linha.Replace("<b>", "");
					}
					if (linha.IndexOf("<eb>") != -1)
					{
						enfatizado = 1;
						expandido = 1;
						linha = linha.Replace("<eb>", "");
					}
					if (linha.IndexOf("<qrcode>") != -1)
					{
						linha = linha.Replace("<qrcode>", "");
						linha = linha.Replace("</qrcode>", "");
						// The fabricante text is passed as the printer name to every EscPos call
						// in this path.
						escPos.SelectJustification(fabricante, 1);
						escPos.printQrcode(linha, fabricante);
						imprimiuQrCode = 255;
					}
					if (linha.IndexOf("<g>") != -1)
					{
						linha = linha.Replace("<g>", "");
						escPos.CutPaper(fabricante);
					}
					else if (linha.IndexOf("<gav>") != -1)
					{
						linha = linha.Replace("<gav>", "");
						escPos.drawerKick(fabricante);
					}
					else if (imprimiuQrCode == 0)
					{
						if (sublinhado == 1)
						{
							escPos.UnderlineModeText(fabricante);
						}
						if (expandido == 1)
						{
							escPos.doubleHeightText(fabricante);
						}
						if (enfatizado == 1)
						{
							escPos.emphasizedModeText(fabricante);
						}
						escPos.printText(fabricante, linha + "\r\n");
						escPos.normalModeText(fabricante);
						imprimiuTexto = 1;
					}
					// The QR flag is cleared on every line. If no line has printed text,
					// imprimiuTexto is still 0, so the first line without printable text ends the
					// Elgin job early.
					imprimiuQrCode = 0;
					if (imprimiuTexto != 1)
					{
						return;
					}
				}
			}
			// Only the InterfaceEpsonNF path continues past this point; the paths above have
			// finished and return here.
			if (fabricante != "Epson")
			{
				return;
			}
			int imprimiuQrCodeEpson = 0;
			int retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.IniciaPorta(portaImpressora);
			if (retornoEpson <= 0)
			{
				MessageBox.Show("Erro ao abrir a porta, verifique impressora." + retornoEpson);
				Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
				return;
			}
			// The InterfaceEpsonNF path waits 50 ms per line and 2 s before a QR code, prints text
			// with font type 3, and stops at the first command that does not return 1, closing the
			// port.
			for (int l = 1; l < totalLinhas; l++)
			{
				Refresh();
				Thread.Sleep(50);
				int italico = 0;
				int sublinhado = 0;
				int expandido = 0;
				int enfatizado = 0;
				int tipoLetra = 3;
				string linha = linhas[l];
				linha = linha.Replace("</b>", "");
				linha = linha.Replace("</e>", "");
				linha = linha.Replace("</eb>", "");
				linha = linha.Replace("</qrcode>", "");
				if (linha.IndexOf("<e>") != -1)
				{
					expandido = 1;
					linha = linha.Replace("<e>", "");
				}
				if (linha.IndexOf("<b>") != -1)
				{
					enfatizado = 1;
					linha = linha.Replace("<b>", "");
				}
				if (linha.IndexOf("<eb>") != -1)
				{
					enfatizado = 1;
					expandido = 1;
					linha = linha.Replace("<eb>", "");
				}
				if (linha.IndexOf("<qrcode>") != -1)
				{
					linha = linha.Replace("<qrcode>", "");
					linha = linha.Replace("</qrcode>", "");
					Thread.Sleep(2000);
					retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.ConfiguraCodigoBarras(650, 650, 2, 1, 0);
					retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.ImprimeCodigoQRCODE(3, 3, 1, 1, 1, linha);
					imprimiuQrCodeEpson = 255;
				}
				if (linha.IndexOf("<g>") != -1)
				{
					linha = linha.Replace("<g>", "");
					retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.AcionaGuilhotina(1);
				}
				else if (linha.IndexOf("<gav>") != -1)
				{
					linha = linha.Replace("<gav>", "");
					char value19 = Convert.ToChar(27);
					char value20 = Convert.ToChar(112);
					char value21 = Convert.ToChar(0);
					char value22 = Convert.ToChar(50);
					char value23 = Convert.ToChar(200);
					string cmd4 = value19.ToString() + value20.ToString() + value21.ToString() + value22.ToString() + value23.ToString();
					retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.ComandoTX(cmd4, cmd4.Length);
				}
				else if (imprimiuQrCodeEpson == 0)
				{
					retornoEpson = Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FormataTX(linha + "\r\n", tipoLetra, italico, sublinhado, expandido, enfatizado);
				}
				// The QR flag is cleared on each line, so it only suppresses text output for the
				// line that printed the code.
				imprimiuQrCodeEpson = 0;
				if (retornoEpson != 1)
				{
					MessageBox.Show("Erro na impressão");
					Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
					return;
				}
			}
			Exemplo_Epson_NaoFiscal.InterfaceEpsonNF.FechaPorta();
		}

		/// <summary>
		/// PrintPage handler shared by every PrintDocument in this form; it never sets
		/// HasMorePages, so each job is one page. Production mode (MODOMIMPRESSAOPRODUCAO 255 or
		/// 2551) prints the text file named by GLOBALNAME line by line under the logo. Otherwise it
		/// lays out the receipt from the static fields as desenhar does, adds a QR image and, when
		/// EMAILMANDARPARA is set, mails a PDF and the authorized XML. loaddadosempresa runs first
		/// in both modes.
		/// </summary>
		private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
		{
			addlogs("printDocument1_PrintPage");
			int rMODO = RMODO;
			string text = "";
			Pen pen = new Pen(Color.FromArgb(255, 0, 0, 0), 1f);
			if (Program.UFGLOBAL == "41")
			{
				text = "http://www.fazenda.pr.gov.br";
			}
			if (Program.UFGLOBAL == "51")
			{
				text = "http://www.sefaz.mt.gov.br/nfce/consultanfce";
			}
			if (Program.UFGLOBAL == "13")
			{
				text = "http://sistemas.sefaz.am.gov.br/nfceweb/formConsulta.do";
			}
			if (Program.UFGLOBAL == "42")
			{
				text = "https://www.sefaz.rs.gov.br/NFE/NFE-COM.aspx";
			}
			if (Program.UFGLOBAL == "43")
			{
				text = "https://www.sefaz.rs.gov.br/NFCE/NFCE-COM.aspx";
			}
			if (Program.UFGLOBAL == "50")
			{
				text = "http://www.dfe.ms.gov.br/nfce/qrcode?";
			}
			if (Program.UFGLOBAL == "26")
			{
				text = "http://nfce.sefaz.pe.gov.br/nfce-web/consultarNFCe";
			}
			if (Program.UFGLOBAL == "24")
			{
				text = "http://nfce.set.rn.gov.br/consultarNFCe.aspx";
			}
			if (Program.UFGLOBAL == "29")
			{
				text = "http://nfe.sefaz.ba.gov.br/servicos/nfce/qrcode.aspx";
			}
			Font font = null;
			Font font2 = null;
			Font font3 = null;
			Font font4 = null;
			// FONTEGRANDE "1" selects the 12 and 13 point fonts with 25-unit spacing; a file
			// containing any of the listed words forces the small fonts and sets num to 255.
			string text2 = (string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("FONTEGRANDE");
			int num = 0;
			if (File.Exists(Program.GLOBALNAME))
			{
				string text3 = File.ReadAllText(Program.GLOBALNAME);
				if (text3.Contains("DANFE"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("SAT"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("NFC-e"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("FECHAMENTO DE CAIXA"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("RELATORIO DE VENDAS"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("RELATORIO DE VENDAS"))
				{
					text2 = "0";
					num = 255;
				}
				if (text3.Contains("VENDA"))
				{
					text2 = "0";
					num = 255;
				}
			}
			if (text2 == "1")
			{
				font = new Font("Terminal", 12f);
				font2 = new Font("Terminal", 13f);
				font3 = new Font("Terminal", 13f, FontStyle.Bold);
				font4 = new Font("Terminal", 13f);
			}
			else
			{
				font = new Font("Terminal", 7f);
				font2 = new Font("Terminal", 8f);
				font3 = new Font("Terminal", 8f, FontStyle.Bold);
				font4 = new Font("Terminal", 8f);
			}
			StringFormat stringFormat = new StringFormat(StringFormatFlags.DirectionRightToLeft);
			loaddadosempresa();
			if (Program.MODOMIMPRESSAOPRODUCAO == 255 || Program.MODOMIMPRESSAOPRODUCAO == 2551)
			{
				int num2 = 0;
				if (File.Exists(LOGOTIPOPATH))
				{
					Image image = Image.FromFile(LOGOTIPOPATH);
					e.Graphics.DrawImage(image, 70, num2, 100, 100);
					image.Dispose();
					num2 = 100;
				}
				int num3 = 0;
				if (!File.Exists(Program.GLOBALNAME))
				{
					return;
				}
				StreamReader streamReader = new StreamReader(Program.GLOBALNAME);
				string text4;
				while ((text4 = streamReader.ReadLine()) != null)
				{
					// Lines over 48 characters are cut by Split into 48-character pieces without
					// regard to words; a 100-character line gives pieces of 48, 48 and 4.
					if (text4.Length > 48)
					{
						foreach (string text5 in Split(text4, 48, false))
						{
							Console.WriteLine(">>" + text5 + "<<");
							int num4 = text5.Length;
							if (num == 255)
							{
								num4 = 3;
							}
							if (text5.Contains("Impressao") || text4.Contains("-----------------") || text5.Contains("MESA"))
							{
								num4 = 10;
							}
							if (text5.Contains("/") && text5.Contains(":"))
							{
								num4 = 10;
							}
							// The wrap length is the piece's length, forced to 3 when num is 255
							// and to 10 for lines with "Impressao", dashes, "MESA", or both "/"
							// and ":". Above 25 the piece is drawn as two rows: 24 characters,
							// then the rest, so a 40-character piece gives 24 and 16.
							if (num4 > 25)
							{
								string s = text5.Substring(0, 24);
								// The second row holds the rest of the piece.
								string text6 = text5.Substring(24, text5.Length - 24);
								e.Graphics.DrawString(s, font, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
								if (text2 == "1")
								{
									num2 += 25;
								}
								else
								{
									num2 += 15;
								}
								e.Graphics.DrawString(text6, font, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
							}
							else
							{
								e.Graphics.DrawString(text5, font, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
							}
							if (text2 == "1")
							{
								num2 += 25;
							}
							else
							{
								num2 += 15;
							}
							Console.WriteLine(text4);
							num3++;
						}
					}
					else
					{
						int num5 = text4.Length;
						if (num == 255)
						{
							num5 = 3;
						}
						if (text4.Contains("Impressao") || text4.Contains("-----------------") || text4.Contains("MESA"))
						{
							num5 = 10;
							text4 = text4.Trim();
						}
						if (text4.Contains("/") && text4.Contains(":"))
						{
							num5 = 10;
							text4 = text4.Trim();
						}
						// Shorter lines follow the same wrap rules, but the lines with those
						// markers are trimmed first, and the second row and unwrapped lines use
						// font2 instead of font.
						if (num5 > 25)
						{
							string s2 = text4.Substring(0, 24);
							string s3 = text4.Substring(24, text4.Length - 24);
							e.Graphics.DrawString(s2, font, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
							if (text2 == "1")
							{
								num2 += 25;
							}
							else
							{
								num2 += 15;
							}
							e.Graphics.DrawString(s3, font2, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
							if (text2 == "1")
							{
								num2 += 25;
							}
							else
							{
								num2 += 15;
							}
						}
						else
						{
							e.Graphics.DrawString(text4, font2, Brushes.Black, new RectangleF(0f, num2, 445f, 30f));
							if (text2 == "1")
							{
								num2 += 25;
							}
							else
							{
								num2 += 15;
							}
						}
						Console.WriteLine(text4);
						num3++;
					}
					if (text4.Contains("DINHEIRO") || text4.Contains("Dinheiro") || text4.Contains("dinheiro"))
					{
						abrirgaveta = 255;
					}
				}
				streamReader.Close();
				return;
			}
			// Receipt mode resets the fonts to the small set whatever FONTEGRANDE said.
			font = new Font("Terminal", 7f);
			font2 = new Font("Terminal", 8f);
			font3 = new Font("Terminal", 8f, FontStyle.Bold);
			font4 = new Font("Terminal", 8f);
			e.Graphics.DrawString(empresarazao, font2, Brushes.Black, new RectangleF(50f, 10f, 222f, 30f));
			addlinesprinter(empresarazao);
			e.Graphics.DrawString("CNPJ: " + empresacnpj + " IE:" + empresaie, font2, Brushes.Black, new RectangleF(50f, 30f, 445f, 30f));
			addlinesprinter("CNPJ: " + empresacnpj + " IE:" + empresaie);
			e.Graphics.DrawString(empresaendereco + "," + empresaendereconum + " " + empresabairro, font2, Brushes.Black, new RectangleF(50f, 50f, 445f, 30f));
			addlinesprinter(empresaendereco + "," + empresaendereconum + " " + empresabairro);
			e.Graphics.DrawString(empresacidade + "/" + empresauf, font2, Brushes.Black, new RectangleF(50f, 70f, 445f, 30f));
			addlinesprinter(empresacidade + "/" + empresauf);
			e.Graphics.DrawLine(pen, 0, 95, 270, 95);
			addlinesprinter("linha");
			e.Graphics.DrawString("DANFE NFC-e-Doc. Aux da Nota Fiscal Eletronica", font3, Brushes.Black, new RectangleF(0f, 98f, 270f, 30f));
			addlinesprinterc("<b>DANFE NFC-e - Documento Auxiliar</b>");
			addlinesprinterc("<b>da Nota Fiscal Eletronica</b>");
			if (rMODO == 0)
			{
				e.Graphics.DrawString("para Consumidor Final - Via Consumidor", font3, Brushes.Black, new RectangleF(30f, 113f, 445f, 30f));
				addlinesprinterc("<b>para Consumidor Final</b>");
			}
			if (rMODO == 1)
			{
				e.Graphics.DrawString("para Consumidor Final - Via Estabelecimento", font3, Brushes.Black, new RectangleF(30f, 113f, 445f, 30f));
				addlinesprinterc("<b>para Estabelecimento</b>");
			}
			e.Graphics.DrawString("Nao permite aproveitamento de credito de ICMS", font3, Brushes.Black, new RectangleF(0f, 128f, 270f, 30f));
			addlinesprinterc("<b>Não permite aproveitamento de credito de ICMS</b>");
			e.Graphics.DrawLine(pen, 0, 147, 270, 147);
			addlinesprinter("linha");
			int num6 = 153;
			addlinesprinter("Codigo|Descricao     |Qtde|Un| Vl Unit| Vl Total");
			num6 = LOADPRODUTOS(e.Graphics, num6);
			addlinesprinter("linha");
			e.Graphics.DrawString("QTD. TOTAL DE ITENS", font2, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
			addlinesprinter("QTD. TOTAL DE ITENS", iqtdetotalitens);
			e.Graphics.DrawString(iqtdetotalitens, font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
			if (ivalortotaldesconto != "0,00")
			{
				num6 += 15;
				e.Graphics.DrawString("VALOR DESCONTO R$", font2, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
				addlinesprinter("VALOR DESCONTO R$", ivalortotaldesconto);
				e.Graphics.DrawString(ivalortotaldesconto, font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
			}
			num6 += 15;
			e.Graphics.DrawString("VALOR TOTAL R$", font2, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
			addlinesprinter("VALOR TOTAL R$", ivalortotalprodutos);
			e.Graphics.DrawString(ivalortotalprodutos, font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
			num6 += 15;
			e.Graphics.DrawString("FORMA DE PAGAMENTO", font2, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
			addlinesprinter("FORMA DE PAGAMENTO", "Valor Pago");
			e.Graphics.DrawString("Valor Pago", font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
			for (int j = 0; j < totalformas; j++)
			{
				num6 += 15;
				e.Graphics.DrawString(IFORMA[j], font2, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
				e.Graphics.DrawString(IVALOR[j], font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
				addlinesprinter(IFORMA[j], IVALOR[j]);
			}
			num6 += 18;
			e.Graphics.DrawLine(pen, 0, num6, 270, num6);
			addlinesprinter("linha");
			num6 += 5;
			e.Graphics.DrawString("Inf dos Trib. Totais(Lei Federal 12.741/2012)", font4, Brushes.Black, new RectangleF(0f, num6, 445f, 30f));
			e.Graphics.DrawString(itributos, font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat);
			addlinesprinter("Informacao dos Tributos Totais", itributos);
			addlinesprinter("Incidentes (Lei Federal 12.741/2012)", "");
			num6 += 18;
			e.Graphics.DrawLine(pen, 0, num6, 270, num6);
			addlinesprinter("linha");
			StringFormat stringFormat2 = new StringFormat();
			stringFormat2.LineAlignment = StringAlignment.Center;
			stringFormat2.Alignment = StringAlignment.Center;
			if (Program.AMBIENTENFE == 2)
			{
				e.Graphics.DrawString("EMITIDA EM AMBIENTE DE HOMOLOGACAO", font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				num6 += 15;
				addlinesprinterc("EMITIDA EM AMBIENTE DE HOMOLOGACAO");
				addlinesprinterc("SEM VALOR FISCAL");
			}
			if (contingencia == "1")
			{
				e.Graphics.DrawString("EMITIDA EM CONTINGENCIA", font2, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				num6 += 15;
				addlinesprinterc("EMITIDA EM CONTINGENCIA");
			}
			// text7 and text10 keep the unpadded number and the unspaced key for the e-mail
			// subject, body and XML file name, since the statics are rewritten just below.
			string text7 = inumeronf;
			long num7 = long.Parse(inumeronf);
			inumeronf = $"{num7:000000000}";
			num7 = long.Parse(iserie);
			iserie = $"{num7:000}";
			num6 += 3;
			string text8 = "";
			text8 = "Numero:" + inumeronf + " Serie:" + iserie + " Emissao:" + idhEmi;
			addlinesprinterc("<b>Num:" + inumeronf + " Serie:" + iserie + "</b>");
			addlinesprinterc("<b>Emissao:" + idhEmi + "</b>");
			if (rMODO == 0)
			{
				addlinesprinterc("<b>Via Consumidor</b>");
			}
			if (rMODO == 1)
			{
				addlinesprinterc("<b>Via Estabelecimento</b>");
			}
			addlinesprinter("   ");
			e.Graphics.DrawString(text8, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
			num6 += 25;
			text8 = "Consulte pela Chave de Acesso em " + text;
			e.Graphics.DrawString(text8, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
			addlinesprinterc("Consulte pela Chave de Acesso em ");
			string text9 = text;
			text9 = text9.Replace("http://", "");
			addlinesprinterc(text9);
			addlinesprinterc(" ");
			num6 += 20;
			text8 = "CHAVE DE ACESSO";
			addlinesprinterc("<b>CHAVE DE ACESSO</b>");
			e.Graphics.DrawString(text8, font3, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
			num6 += 20;
			string text10 = inNF;
			if (inNF.Length > 0)
			{
				inNF = inNF.Insert(4, " ");
				inNF = inNF.Insert(9, " ");
				inNF = inNF.Insert(14, " ");
				inNF = inNF.Insert(19, " ");
				inNF = inNF.Insert(24, " ");
				inNF = inNF.Insert(29, " ");
				inNF = inNF.Insert(34, " ");
				inNF = inNF.Insert(39, " ");
				inNF = inNF.Insert(44, " ");
				inNF = inNF.Insert(49, " ");
			}
			e.Graphics.DrawString(inNF, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
			if (inNF.Length > 0)
			{
				addlinesprinterc(Left(inNF, 30));
				addlinesprinterc(Right(inNF, inNF.Length - 30));
			}
			num6 += 26;
			e.Graphics.DrawLine(pen, 0, num6, 270, num6);
			addlinesprinter("linha");
			if (!string.IsNullOrEmpty(icpfcliente))
			{
				num6 -= 3;
				e.Graphics.DrawString("CONSUMIDOR", font3, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				addlinesprinterc("<b>CONSUMIDOR</b>");
				num6 += 15;
				text8 = "CPF/CNPJ: " + icpfcliente + " " + inomecliente;
				e.Graphics.DrawString(text8, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				addlinesprinterc(text8);
				if (!string.IsNullOrEmpty(iendereco))
				{
					num6 += 15;
					text8 = iendereco + "," + iendereconum + " " + icidade + "/" + iestado + " " + ibairro;
					e.Graphics.DrawString(text8, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				}
				num6 += 22;
				e.Graphics.DrawLine(pen, 0, num6, 270, num6);
			}
			else
			{
				num6 -= 3;
				e.Graphics.DrawString("CONSUMIDOR NAO IDENTIFICADO", font3, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
				addlinesprinterc("CONSUMIDOR NAO IDENTIFICADO");
				num6 += 22;
				e.Graphics.DrawLine(pen, 0, num6, 270, num6);
			}
			addlinesprinter("linha");
			string text12 = GETNUMERO("SENHA");
			e.Graphics.DrawString("Consulta via leitor de QR Code", font2, Brushes.Black, new RectangleF(0f, num6, 270f, 20f), stringFormat2);
			num6 += 22;
			if (text12 != "")
			{
				e.Graphics.DrawString("SENHA CLIENTE:" + text12, font2, Brushes.Black, new RectangleF(0f, num6, 270f, 20f), stringFormat2);
			}
			addlinesprinter(" ");
			addlinesprinter("<qrcode>" + Program.QRCODEURL + "</qrcode>");
			// The QR image is encoded in byte mode at version 16 and scale 6, then drawn scaled
			// into a 150 by 150 area at x 70.
			QRCodeEncoder qRCodeEncoder = new QRCodeEncoder();
			qRCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
			qRCodeEncoder.QRCodeVersion = 16;
			qRCodeEncoder.QRCodeScale = 6;
			num6 += 22;
			Bitmap image2 = new Bitmap(2048, 2048);
			image2.SetResolution(2048f, 2048f);
			image2 = qRCodeEncoder.Encode(Program.QRCODEURL);
			e.Graphics.DrawImage(image2, 70, num6, 150, 150);
			num6 += 70;
			if (infeprotocolo.Length > 0)
			{
				num6 += 78;
				text8 = "Prot de Aut.:" + infeprotocolo + " " + infedataautorizacao + " SENHA:" + text12;
				addlinesprinter(" ");
				addlinesprinterc("Protocolo de Autorizacao:" + infeprotocolo);
				addlinesprinterc(infedataautorizacao + "\r\n");
				addlinesprinterc("SENHA:" + text12 + "\r\n");
				e.Graphics.DrawString(text8, font4, Brushes.Black, new RectangleF(0f, num6, 270f, 30f), stringFormat2);
			}
			button2.Visible = true;
			button1.Focus();
			Text = "DANFE - Cupom fiscal eletronico";
			addlinesprinter(" ");
			addlinesprinter(" ");
			addlinesprinter(" ");
			addlinesprinter("<g>");
			if ((string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("GAVETA") == "1")
			{
				addlinesprinter("<gav>");
			}
			if (!string.IsNullOrEmpty(Program.EMAILMANDARPARA))
			{
				// The PDF is built from the preview picture box image, not from the printed page.
				// On the Windows-printer path desenhar leaves that image blank.
				Bitmap bitmap = new Bitmap(pb.Image);
				PdfDocument pdfDocument = new PdfDocument();
				PdfPage pdfPage = pdfDocument.AddPage();
				// The PDF page is 350 points wide and as tall as pb is in pixels, and the PNG is
				// drawn at the page origin.
				pdfPage.Size = PdfSharp.PageSize.A5;
				pdfPage.Width = 350.0;
				pdfPage.Height = pb.Height;
				XGraphics xGraphics = XGraphics.FromPdfPage(pdfPage);
				MemoryStream imagem = new MemoryStream();
				bitmap.Save(imagem, System.Drawing.Imaging.ImageFormat.Png);
				xGraphics.DrawImage(XImage.FromStream(imagem), 0.0, 0.0);
				string text13 = Program.DEFAULTNEWPATH + inumeronf + ".pdf";
				// The attached XML is the _autorizado file written by GETINFO, found through the
				// unpadded number; each attachment is added only if its file exists.
				string text14 = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.DATAFOLDER + text7 + "_autorizado.xml";
				pdfDocument.Save(text13);
				LOADSMTPSERVER();
				string text15 = "";
				if (!string.IsNullOrEmpty(icpfcliente))
				{
					text15 += inomecliente;
					text15 += "\r\n";
				}
				else
				{
					text15 += "Prezado Cliente,\r\n";
				}
				text15 += "\r\n";
				text15 = text15 + "Segue em anexo arquivo XML e o DANFE referente a NFC-e:" + text7;
				text15 += "\r\n";
				text15 += "\r\n";
				text15 = text15 + "Empresa: " + empresarazao;
				text15 += "\r\n";
				text15 = text15 + "CNPJ: " + empresacnpj;
				text15 += "\r\n";
				text15 += "\r\n";
				text15 = text15 + "Chave de Acesso: " + text10;
				text15 += "\r\n";
				text15 = text15 + "Protocolo de Autorização: " + infeprotocolo;
				text15 += "\r\n";
				text15 += "\r\n";
				text15 += "\r\n";
				// porta, seguro and autenticacao must be whole numbers, as int.Parse throws on
				// empty text and that is not caught here. SSL is on when seguro is 1, and
				// credentials are set only when autenticacao is 1.
				SmtpClient smtpClient = new SmtpClient(smtpserver, int.Parse(porta));
				MailAddress from = new MailAddress(smtpuser, smtpuser);
				MailAddress to = new MailAddress(Program.EMAILMANDARPARA, Program.EMAILMANDARPARA);
				MailMessage mailMessage = new MailMessage(from, to);
				smtpClient.EnableSsl = int.Parse(seguro) == 1;
				if (int.Parse(autenticacao) == 1)
				{
					NetworkCredential credentials = new NetworkCredential(smtpuser, smtppass);
					smtpClient.UseDefaultCredentials = false;
					smtpClient.Credentials = credentials;
				}
				mailMessage.Subject = "Nota Fiscal NFC-E nº " + text7;
				mailMessage.Body = text15;
				if (File.Exists(text13))
				{
					Attachment item = new Attachment(text13);
					mailMessage.Attachments.Add(item);
				}
				if (File.Exists(text14))
				{
					Attachment item2 = new Attachment(text14);
					mailMessage.Attachments.Add(item2);
				}
				// Only Send is guarded; a failure is written to the status file and the message
				// and client are disposed either way.
				try
				{
					smtpClient.Send(mailMessage);
				}
				catch (Exception ex)
				{
					Console.Write(ex.ToString());
					StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
					streamWriter2.WriteLine(ex);
					streamWriter2.Close();
				}
				mailMessage.Dispose();
				smtpClient.Dispose();
			}
		}

		/// <summary>
		/// Splits text into chunks of chunkSize. With wholeWords it packs space-separated words
		/// greedily; the separating space is appended before the length test, so a chunk closed by
		/// the test ends in a space. Without it, a regex splits after every chunkSize characters,
		/// so 100 characters at 48 give 48, 48 and 4.
		/// </summary>
		private static IEnumerable<string> Split(string orgString, int chunkSize, bool wholeWords = true)
		{
			if (wholeWords)
			{
				List<string> list = new List<string>();
				StringBuilder stringBuilder = new StringBuilder();
				if (orgString.Length > chunkSize)
				{
					string[] array = orgString.Split(' ');
					foreach (string text in array)
					{
						if (stringBuilder.Length != 0)
						{
							stringBuilder.Append(" ");
						}
						if (stringBuilder.Length + text.Length > chunkSize)
						{
							list.Add(stringBuilder.ToString());
							stringBuilder.Clear();
						}
						stringBuilder.Append(text);
					}
					list.Add(stringBuilder.ToString());
				}
				else
				{
					list.Add(orgString);
				}
				return list;
			}
			return new List<string>(Regex.Split(orgString, "(?<=\\G.{" + chunkSize + "})", RegexOptions.Singleline));
		}

		/// <summary>
		/// Prints the production text file through printDocument1_PrintPage on registry
		/// PRINTERPRODUCAO, or on PRINTER when DIRECTPRINTER is 255. An empty or "Desativado"
		/// PRINTERPRODUCAO skips printing only when DIRECTPRINTER is not 255. "Não Imprimir" is
		/// mapped to the local default printer, which leaves PrinterName at the system default.
		/// </summary>
		public void DESENHAREIMPRIMIR()
		{
			addlogs("DESENHAR E IMPRIMIR PRODUCAO");
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft");
			string impressora = (string)registryKey.GetValue("PRINTERPRODUCAO");
			if (Program.DIRECTPRINTER == 255)
			{
				impressora = (string)registryKey.GetValue("PRINTER");
			}
			else if (impressora == "" || impressora == "Desativado")
			{
				return;
			}
			if (impressora == "Não Imprimir")
			{
				impressora = "Impressora Local Padrão";
			}
			PrintDocument printDocument = new PrintDocument();
			printDocument.DefaultPageSettings.PaperSize = new PaperSize("MyPaper", 50000, 500000);
			printDocument.DefaultPageSettings.PaperSize.RawKind = 119;
			printDocument.PrinterSettings.DefaultPageSettings.PaperSize.RawKind = 119;
			printDocument.DefaultPageSettings.Landscape = false;
			printDocument.PrintPage += printDocument1_PrintPage;
			printDocument.DefaultPageSettings.PaperSize = new PaperSize("MyPaper", 850, 60000);
			if (impressora != "Impressora Local Padrão")
			{
				printDocument.PrinterSettings.PrinterName = impressora;
			}
			printDocument.Print();
		}

		/// <summary>
		/// Same job for registry PRINTERPRODUCAO2. Setting printDialog.Document makes the dialog
		/// share the document's PrinterSettings, so the name set on the dialog reaches
		/// printDocument before Print, though the dialog is not shown.
		/// </summary>
		public void DESENHAREIMPRIMIR2()
		{
			addlogs("DESENHARIMPRIMIR2");
			string impressora = (string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("PRINTERPRODUCAO2");
			if (impressora == "" || impressora == "Desativado")
			{
				return;
			}
			PrintDocument printDocument = new PrintDocument();
			printDocument.PrintPage += printDocument1_PrintPage;
			printDocument.DefaultPageSettings.PaperSize = new PaperSize("MyPaper", 850, 60000);
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = printDocument;
			if (impressora != "Impressora Local Padrão")
			{
				printDialog.PrinterSettings.PrinterName = impressora;
			}
			printDocument.Print();
		}

		/// <summary>
		/// Builds the QR payload for the invoice in GLOBALNAME and prints the receipt. It reads key
		/// and digest via GetChaveAcesso, stops with a note in the status file when globaltoken is
		/// empty, loads invoice data, composes "p=" plus pipe-separated fields and a SHA-1 hash,
		/// and stores it in Program.QRCODEURL for the drawing code. Then it resets DANFETEXTOLIMPO
		/// and draws the consumer copy, plus the establishment copy in contingency.
		/// </summary>
		public void CRIARQRCODE()
		{
			string chNFe = "";
			string cDest = "";
			string vNF = "";
			string vICMS = "";
			string dhEmi = "";
			string digVal = "";
			GetChaveAcesso(Program.GLOBALNAME, ref chNFe, ref cDest, ref vNF, ref vICMS, ref dhEmi, ref digVal);
			string token = Program.globaltoken;
			if (Program.AMBIENTENFE == 2)
			{
				cDest = "99999999000191";
			}
			if (token == "")
			{
				StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter.WriteLine("Sem token de producao!");
				streamWriter.Close();
				return;
			}
			createdanfe();
			string conteudo = "";
			string dia = DateTime.Now.ToString("dd");
			string idToken = Program.globaltokenid;
			// Leading zeros are removed: "000001" becomes "1" and "000010" becomes "10". An id
			// made only of zeros becomes empty and falls back to "1".
			idToken = idToken.TrimStart('0');
			if (string.IsNullOrEmpty(idToken))
			{
				idToken = "1";
			}
			// Contingency payload: key|2|env|day|total|digest|id followed by the token; normal
			// payload: key|2|env|id followed by the token. The hash covers the text including the
			// token, then the token is removed and "|" plus the upper-case hash appended. Example,
			// normal, env 1, id "1", token T: hashing "K|2|1|1T" gives "p=K|2|1|1|HASH".
			if (contingencia == "1")
			{
				conteudo += chNFe;
				conteudo += "|";
				conteudo += "2|";
				if (Program.AMBIENTENFE == 2)
				{
					conteudo += "2|";
				}
				if (Program.AMBIENTENFE == 1)
				{
					conteudo += "1|";
				}
				// dia is the current day of the month as two digits, taken from the machine clock
				// at the moment the payload is built.
				conteudo += dia;
				conteudo += "|";
				conteudo += vNF;
				conteudo += "|";
				conteudo += digVal;
				conteudo += "|";
				conteudo += idToken;
				conteudo += token;
			}
			else
			{
				conteudo += chNFe;
				conteudo += "|";
				conteudo += "2|";
				if (Program.AMBIENTENFE == 2)
				{
					conteudo += "2|";
				}
				if (Program.AMBIENTENFE == 1)
				{
					conteudo += "1|";
				}
				conteudo += idToken;
				conteudo += token;
			}
			string hash = generateHasg(conteudo);
			hash = hash.ToUpper();
			conteudo = conteudo.Replace(token, "");
			conteudo += "|";
			conteudo += hash;
			string dadosQrCode = "p=";
			dadosQrCode += conteudo;
			Program.QRCODEURL = dadosQrCode;
			loaddadosempresa();
			// The text copy starts with a "50;" plus number header line; IMPRIMIRAGORANEGA starts
			// each printer path at index 1, so this line is not printed.
			DANFETEXTOLIMPO = "50;" + inumeronf + "\r\n";
			desenhar(0);
			// createdanfe and loaddadosempresa run again because the first draw rewrote inumeronf,
			// iserie and inNF in place, and the second copy needs their plain values.
			if (contingencia == "1")
			{
				createdanfe();
				loaddadosempresa();
				desenhar(1);
			}
		}

		/// <summary>
		/// Relay variant of GETINFO: it builds the same consReciNFe request, Base64-encodes it and
		/// posts it as a form to a fixed HTTPS relay together with CNPJ, invoice number,
		/// environment, receipt and further fields. A reply containing "de objeto" or "DOCTYPE"
		/// counts as an error; anything else is Base64-decoded and handled like GETINFO's reply,
		/// except that FORCARNFE55 and JAFOIAUTORIZADO are not consulted.
		/// </summary>
		public string GETINFO2019(string RECIBONUMERO, string NUMERONF)
		{
			addlogs("GETINFO2019:" + NUMERONF);
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\DordaVio\\DordaVio JalleNia");
			string modoCertificado = (string)registryKey.GetValue("CER2");
			string caminhoCertificado = (string)registryKey.GetValue("CERPATH");
			string senhaCertificado = (string)registryKey.GetValue("CERPASS");
			addlogs("GET INFO CERTIFICADO MODO:" + modoCertificado);
			X509Certificate2 x509Certificate;
			if (modoCertificado == "1")
			{
				x509Certificate = new X509Certificate2(caminhoCertificado, senhaCertificado, X509KeyStorageFlags.MachineKeySet);
			}
			else
			{
				x509Certificate = new X509Certificate2();
				Certificado certificado = new Certificado();
				x509Certificate = certificado.BuscaNome("");
			}
			string consulta = "";
			consulta += "<consReciNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">";
			consulta = consulta + "<tpAmb>" + Program.AMBIENTENFE + "</tpAmb>";
			consulta = consulta + "<nRec>" + RECIBONUMERO + "</nRec>";
			consulta += "</consReciNFe>";
			XmlDocument xmlDocument = new XmlDocument
			{
				PreserveWhitespace = true
			};
			xmlDocument.LoadXml(consulta);
			addlogs(consulta);
			AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4 nFeRetAutorizacao = new AssinaXML.NFeRetAutorizacao4.NFeRetAutorizacao4();
			AssinaXML.NFERetAutorizacao4SP.NFeRetAutorizacao4 nFeRetAutorizacao2 = new AssinaXML.NFERetAutorizacao4SP.NFeRetAutorizacao4();
			string url = "";
			if (Program.AMBIENTENFE == 2)
			{
				if (Program.UFGLOBAL == "51")
				{
					url = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "41")
				{
					url = "https://homologacao.nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "31")
				{
					url = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRetRecepcao2";
				}
				if (Program.UFGLOBAL == "35")
				{
					url = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx";
				}
				if (Program.UFGLOBAL == "13")
				{
					url = "https://homnfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
				}
				if (Program.UFGLOBAL == "42")
				{
					url = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
				}
				if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
				{
					url = "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				}
				if (Program.MODONFE == 3)
				{
					if (Program.UFGLOBAL == "51")
					{
						url = "https://homologacao.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4";
					}
					if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26" || Program.UFGLOBAL == "24")
					{
						url = "https://nfce-homologacao.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "41")
					{
						url = "https://homologacao.nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4?wsdl";
					}
					if (Program.UFGLOBAL == "43")
					{
						url = "https://nfce-homologacao.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "50")
					{
						url = "https://hom.nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4?wsdl";
					}
				}
				if (Program.UFGLOBAL == "29")
				{
					url = "https://hnfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				}
			}
			if (Program.AMBIENTENFE == 1)
			{
				if (Program.UFGLOBAL == "41")
				{
					url = "https://nfe.sefa.pr.gov.br/nfe/NFeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "51")
				{
					url = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeRetAutorizacao4?wsdl";
				}
				if (Program.UFGLOBAL == "31")
				{
					url = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRetAutorizacao";
				}
				if (Program.UFGLOBAL == "35")
				{
					url = "https://nfe.fazenda.sp.gov.br/ws/nferetautorizacao4.asmx?wsdl";
				}
				if (Program.UFGLOBAL == "13")
				{
					url = "https://nfe.sefaz.am.gov.br/services2/services/NfeRetAutorizacao4";
				}
				if (Program.UFGLOBAL == "42")
				{
					url = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx";
				}
				if (Program.UFGLOBAL == "33" || Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
				{
					url = "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
				}
				if (Program.UFGLOBAL == "50")
				{
					url = "https://nfe.sefaz.ms.gov.br/ws/NFeRetAutorizacao4";
				}
				if (Program.MODONFE == 3)
				{
					if (Program.UFGLOBAL == "51")
					{
						url = "https://nfce.sefaz.mt.gov.br/nfcews/services/NfeRetAutorizacao4";
					}
					if (Program.UFGLOBAL == "42" || Program.UFGLOBAL == "33" || Program.UFGLOBAL == "28" || Program.UFGLOBAL == "26" || Program.UFGLOBAL == "24")
					{
						url = "https://nfce.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "41")
					{
						url = "https://nfce.sefa.pr.gov.br/nfce/NFeRetAutorizacao4?wsdl";
					}
					if (Program.UFGLOBAL == "43")
					{
						url = "https://nfce.sefazrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao4.asmx";
					}
					if (Program.UFGLOBAL == "50")
					{
						url = "https://nfce.sefaz.ms.gov.br/ws/NFeRetAutorizacao4?wsdl";
					}
				}
				if (Program.UFGLOBAL == "29")
				{
					url = "https://nfe.sefaz.ba.gov.br/webservices/NFeRetAutorizacao4/NFeRetAutorizacao4.asmx";
				}
			}
			addlogs("URL:" + url);
			addlogs("AMBIENTE:" + Program.AMBIENTENFE);
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.DefaultConnectionLimit = 9999;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			nFeRetAutorizacao.Url = url;
			nFeRetAutorizacao.ClientCertificates.Add(x509Certificate);
			nFeRetAutorizacao.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
			if (Program.UFGLOBAL == "35")
			{
				nFeRetAutorizacao2.Url = url;
				nFeRetAutorizacao2.ClientCertificates.Add(x509Certificate);
				nFeRetAutorizacao2.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
			}
			string urlRelay = "https://www.raldara.example/smartofficeapi/sendnfe41.aspx";
			ADDLOG(urlRelay);
			string xmlBase64 = xmlDocument.OuterXml;
			xmlBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlBase64));
			addlogs(xmlBase64);
			string retorno = "";
			try
			{
				string formulario = "xml=" + xmlBase64;
				formulario = formulario + "&cnpj=" + Program.CNPJGLOBAL;
				formulario += "&metodo=CONSULTAR";
				formulario = formulario + "&nfnumber=" + NUMERONF;
				formulario = formulario + "&senhapfx2=" + senhaCertificado;
				formulario = formulario + "&ambiente=" + Program.AMBIENTENFE;
				formulario = formulario + "&recibo=" + RECIBONUMERO;
				addlogs(formulario.Replace("&senhapfx2=" + senhaCertificado, "&senhapfx2=***"));
				byte[] bytes = Encoding.UTF8.GetBytes(formulario);
				// ContentLength is set from the same byte array that is written to the request
				// stream, so the declared and sent lengths match; the reply is read to the end as
				// text.
				HttpWebRequest httpWebRequest = WebRequest.CreateHttp(urlRelay);
				httpWebRequest.Method = "POST";
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.ContentLength = bytes.Length;
				httpWebRequest.UserAgent = "RequisicaoWebDemo";
				using (Stream stream = httpWebRequest.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
					stream.Close();
				}
				using (WebResponse webResponse = httpWebRequest.GetResponse())
				{
					Stream responseStream = webResponse.GetResponseStream();
					retorno = new StreamReader(responseStream).ReadToEnd().ToString();
					responseStream.Close();
					webResponse.Close();
				}
			}
			catch (Exception ex2)
			{
				string erro = "ERRO AO USAR O WEBSERVICE: " + ex2.Message;
				addlogs(erro);
				MessageBox.Show(erro);
				StreamWriter streamWriter = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter.WriteLine(erro);
				streamWriter.Close();
				Close();
				Dispose();
				return "ERRO";
			}
			addlogs("RETORNOUx1:");
			addlogs(retorno);
			// These checks catch the relay's error pages before decoding, closing and disposing
			// the form and returning "ERRO" just like a failed request.
			if (retorno.IndexOf("de objeto") != -1)
			{
				string erro = "ERRO AO USAR O WEBSERVICE: " + retorno;
				addlogs(erro);
				MessageBox.Show(erro);
				StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter2.WriteLine(erro);
				streamWriter2.Close();
				Close();
				Dispose();
				return "ERRO";
			}
			if (retorno.IndexOf("DOCTYPE") != -1)
			{
				string erro = "ERRO AO USAR O WEBSERVICE2: " + retorno;
				addlogs(erro);
				MessageBox.Show(erro);
				StreamWriter streamWriter3 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter3.WriteLine(erro);
				streamWriter3.Close();
				Close();
				Dispose();
				return "ERRO";
			}
			// Decoding runs outside any try in this method, so a reply that is not valid Base64
			// throws a FormatException that reaches GOICEMAN, whose catch handles only
			// OdbcException.
			retorno = Encoding.UTF8.GetString(Convert.FromBase64String(retorno));
			string retornoXml = retorno;
			addlogs("tls contem algo00:" + retornoXml);
			string vazio = "";
			int num = 0;
			retornoXml = retornoXml.Replace("'", "|");
			string status = "";
			string motivo = "";
			try
			{
				XmlDocument xmlDocument2 = new XmlDocument
				{
					XmlResolver = null
				};
				xmlDocument2.LoadXml(retorno);
				XmlNodeList chNFe = xmlDocument2.GetElementsByTagName("chNFe");
				XmlNodeList cStat = xmlDocument2.GetElementsByTagName("cStat");
				XmlNodeList xMotivo = xmlDocument2.GetElementsByTagName("xMotivo");
				XmlNodeList nProt = xmlDocument2.GetElementsByTagName("nProt");
				if (cStat != null && cStat.Count > 0)
				{
					status = cStat[0].InnerText;
				}
				if (xMotivo != null && xMotivo.Count > 0)
				{
					motivo = xMotivo[0].InnerText;
				}
				string statusNota = "";
				if (cStat != null && cStat.Count > 1)
				{
					statusNota = cStat[1].InnerText;
				}
				string motivoNota = "";
				if (xMotivo != null && xMotivo.Count > 1)
				{
					motivoNota = xMotivo[1].InnerText;
				}
				if (statusNota != "")
				{
					motivo = motivo + " " + statusNota + " " + motivoNota;
					if (motivoNota == "Autorizado o uso da NF-e")
					{
						motivo = motivoNota;
						statusNota = "100";
						status = "100";
					}
				}
				addlogs("motivor12:" + motivo);
				string sql = "UPDATE NF SET contingencia='0',nfe4=?, nfe5=?, xmlsync=? where a1=?";
				if (Program.TIPOTRATAMENTO == 0)
				{
					sql += " and a3='Entrada'";
				}
				if (Program.TIPOTRATAMENTO == 1)
				{
					sql += " and a3='Saida'";
				}
				sql = sql.Replace("TipoNFE=2", "TipoNFE=0");
				addlogs(sql);
				UPDATEXMLSYNC(sql, status, motivo, retornoXml, NUMERONF);
				addlogs("Voltou UPDATETEXMLSYNC");
				if (retornoXml.Contains("Autorizado o uso da NF-e"))
				{
					addlogs("SIM CONTEM AUTORIZADO USO NFE");
					status = "100";
					retornoXml = retornoXml.Replace("ERRO:", "");
				}
				else
				{
					addlogs("tls contem algo:" + retornoXml);
					if (retornoXml.IndexOf("999") != -1 || retornoXml.IndexOf("Paralisado") != -1 || retornoXml.IndexOf("underlying connection was closed") != -1 || retornoXml.IndexOf("ERRO AO USAR O WEBSERVICE") != -1 || retornoXml.IndexOf("UndeclaredThrowableException") != -1 || retornoXml.IndexOf("Unable to connect to the remote server") != -1)
					{
						StreamWriter streamWriter4 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter4.WriteLine("ERRO 999 NAO CATALOGADO1");
						streamWriter4.Close();
						addlogs("ERRO 999 NAO CATALOGAD2");
						return "ERRO 999 NAO CATALOGADO3";
					}
				}
				addlogs("try obrovo");
				if (status != "")
				{
					addlogs("stat:[" + status + "]");
					if (status == "103" || status == "105")
					{
						addlogs("achou 105 bye bye");
						StreamWriter streamWriter5 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter5.WriteLine("LOTE EM PROCESSAMENTO");
						streamWriter5.Close();
						MessageBox.Show(status + " -> " + motivo);
						return "LOTE EM PROCESSAMENTO";
					}
					addlogs("cStat[1].InnerText.ToString():" + cStat[1].InnerText.ToString());
					if (cStat[1].InnerText.ToString() == "999")
					{
						StreamWriter streamWriter6 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter6.WriteLine("ERRO 999 NAO CATALOGADO31");
						streamWriter6.Close();
						addlogs("ERRO 999 NAO CATALOGAD4");
						return "ERRO 999 NAO CATALOGADO5";
					}
					if (cStat[1].InnerText.ToString() == "108")
					{
						StreamWriter streamWriter7 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter7.WriteLine("SERVICO PARALISADO");
						streamWriter7.Close();
						addlogs("SERVICO PARALISADO");
						return "SERVICO PARALISADO";
					}
					if (cStat[1].InnerText.ToString() == "204")
					{
						StreamWriter streamWriter8 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
						streamWriter8.WriteLine("Duplicidade de NF-e  204");
						streamWriter8.Close();
						return "Duplicidade de NF-e  204";
					}
					string protocolo = "";
					string chave = chNFe[0].InnerText.ToString();
					if (status == "100")
					{
						protocolo = nProt[0].InnerText.ToString();
					}
					addlogs("VE");
					ATUALIZAR(NUMERONF, status, motivo, protocolo, chave);
					if (status == "100")
					{
						addlogs("STATI=100");
						string caminhoAceitas = Program.DEFAULTNEWPATH + "Aceitas\\" + Program.DATAFOLDER + NUMERONF + "_assinado.xml";
						string caminhoAssinado = Program.DEFAULTNEWPATH + NUMERONF + "_assinado.xml";
						if (File.Exists(caminhoAssinado))
						{
							addlogs("Fileexists?=true");
							if (File.Exists(caminhoAceitas))
							{
								File.Delete(caminhoAceitas);
							}
							File.Copy(caminhoAssinado, caminhoAceitas);
							StreamReader streamReader = new StreamReader(caminhoAceitas);
							string conteudoXml = streamReader.ReadToEnd();
							streamReader.Close();
							conteudoXml = conteudoXml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "<?xml version=\"1.0\" encoding=\"utf-8\" ?><nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">");
							int posicaoCUF = retornoXml.IndexOf("</cUF>");
							retornoXml = Right(retornoXml, retornoXml.Length - posicaoCUF - 6);
							retornoXml = retornoXml.Replace("xmlns=\"http://www.portalfiscal.inf.br/nfe\"", "");
							retornoXml = retornoXml.Replace("</retConsReciNFe>", "</nfeProc>");
							int posicaoDhRecbto = retornoXml.IndexOf("</dhRecbto>");
							if (posicaoDhRecbto != -1)
							{
								retornoXml = Right(retornoXml, retornoXml.Length - posicaoDhRecbto - 11);
							}
							conteudoXml += retornoXml;
							conteudoXml = conteudoXml.Replace("</retEnviNFe>", "</nfeProc>");
							StreamWriter streamWriter2 = new StreamWriter(caminhoAceitas.Replace("_assinado", "_autorizado"));
							streamWriter2.WriteLine(conteudoXml);
							streamWriter2.Close();
							Program.ENVIOUSUCESSO = 333;
							StreamWriter streamWriter3 = new StreamWriter("c:\\Dordavio Smartoffice\\assinaxml.txt");
							streamWriter3.WriteLine(vazio);
							streamWriter3.Close();
							addlogs("ENVIOUSUCEO=333");
						}
					}
					else
					{
						StreamWriter streamWriter2 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
						streamWriter2.WriteLine(vazio);
						streamWriter2.Close();
						addlogs(vazio);
						return "ERRO:" + motivo;
					}
				}
				addlogs("BYE:" + motivo);
				return motivo;
			}
			catch (Exception ex3)
			{
				addlogs(ex3.Message);
				MessageBox.Show(ex3.Message);
				ATUALIZAR2(NUMERONF, status, motivo);
				textBox1.Text = "ERRO!  TENTE NOVAMENTE 2\r\n";
				textBox1.Text += retorno;
				if (num == 255)
				{
					textBox1.Text = "Aguardando liberação da receita, tente sincronizar em 1 minuto...";
				}
				string erro = "ERRO: " + ex3.Message;
				StreamWriter streamWriter4 = new StreamWriter("c:\\dordavio smartoffice\\assinaxml.txt");
				streamWriter4.WriteLine(erro);
				streamWriter4.Close();
				return erro;
			}
		}

		/// <summary>
		/// Sends a drawer kick through TesteI9.EscPos to the printer named in registry
		/// GAVETAPRINTER, unless it is empty or "Desativado". Any exception is swallowed, so a
		/// drawer failure does not reach desenhar.
		/// </summary>
		public void ABRIRGAVETANOW()
		{
			try
			{
				string impressora = (string)Registry.CurrentUser.CreateSubKey("Software\\Microsoft").GetValue("GAVETAPRINTER");
				if (impressora == "Desativado" || impressora == "")
				{
					return;
				}
				new TesteI9.EscPos().drawerKick(impressora);
			}
			catch (Exception)
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: timer1 waits 5000 ms before the status run, timer2 keeps the default
		/// interval, button2 starts hidden until a receipt is drawn, and printDocument1 uses the
		/// same PrintPage handler as the documents created in code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.button1 = new System.Windows.Forms.Button();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.pb = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.button2 = new System.Windows.Forms.Button();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			((System.ComponentModel.ISupportInitialize)(this.pb)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			this.textBox1.AcceptsReturn = true;
			this.textBox1.Location = new System.Drawing.Point(12, 12);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(702, 232);
			this.textBox1.TabIndex = 0;
			this.textBox1.TabStop = false;
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.OnTimer1);
			this.timer2.Tick += new System.EventHandler(this.OnTimer2);
			this.button1.Location = new System.Drawing.Point(12, 250);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 1;
			this.button1.Text = "Fechar";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			this.richTextBox1.Location = new System.Drawing.Point(12, 302);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(97, 23);
			this.richTextBox1.TabIndex = 2;
			this.richTextBox1.Text = "";
			this.richTextBox1.Visible = false;
			this.pictureBox1.Location = new System.Drawing.Point(12, 278);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(64, 59);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			this.button2.Location = new System.Drawing.Point(639, 250);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 5;
			this.button2.Text = "Imprimir";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Visible = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			this.printDialog1.UseEXDialog = true;
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			base.ClientSize = new System.Drawing.Size(721, 277);
			base.Controls.Add(this.button2);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.richTextBox1);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.textBox1);
			base.Controls.Add(this.pb);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AtualizarDB";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Aguarde... (2022)";
			base.Load += new System.EventHandler(AtualizarDB_Load);
			((System.ComponentModel.ISupportInitialize)(this.pb)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
