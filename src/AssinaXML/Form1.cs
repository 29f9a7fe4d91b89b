/*
 * Sends a fiscal note XML, whose path is in Program.GLOBALNAME, either to an HTTP gateway or to a
 * SOAP authorization web service, and records the outcome in the NF table over ODBC. Control runs
 * through timers: Form1_Load starts timer1 at once when Program.ENVIARMODE is 255, and otherwise
 * starts timer3, which reads the note's j8 status and starts timer1 only for "Em Digitação".
 * timer1 calls ENVIAAGORA, which goes to CUPOMFISCAL, and that picks the gateway path
 * (CUPOMFISCAL2019b2) or the SOAP path by Program.FORCARNFE55. Every outcome overwrites one status
 * line in assinaxml.txt, appends to 0logs.txt and sets static flags on Program. The form then
 * closes with DialogResult Cancel, closes through timer2 with OK, or ends the process through
 * TCHAU.
 */
#pragma warning disable IDE1006
namespace AssinaXML
{
using System.Text;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Data.Odbc;
using Microsoft.Win32;
using System.Threading;
using System.Net;
using System.Net.Security;

/// <summary>
/// Borderless progress window with no control box; it is closed only by the code paths below, never
/// by the user.
/// </summary>
public class Form1 : Form
{
   private IContainer components;
   /// <summary>
   /// Set to 255 only on the gateway path after the NF row is marked 'Processada'. TCHAU and
   /// timer2_Tick open AtualizarDB for printing only when it is 255, so the SOAP path closes
   /// without that step.
   /// </summary>
   public int SUCESSAO;
   /// <summary>
   /// Reset to 0 on load. The failure paths write the static Program.TEMCONEXAO, not this field.
   /// </summary>
   private int TEMCONEXAO;
   private ProgressBar progressBar1;
   private Label label1;
   /// <summary>
   /// Fires 10 ms after being enabled and starts the send; its handler disables it so the send runs
   /// once.
   /// </summary>
   private System.Windows.Forms.Timer timer1;
   private TextBox textBox1;
   /// <summary>
   /// Closing timer: 2000 ms by default, set to 300 ms by the SOAP success and "Duplicidade" paths.
   /// </summary>
   private System.Windows.Forms.Timer timer2;
   /// <summary>
   /// One-shot 1000 ms status check that runs before any send when ENVIARMODE is not 255.
   /// </summary>
   private System.Windows.Forms.Timer timer3;


   /// <summary>
   /// Win32 window-lookup and message-posting imports exposed as public statics on the form.
   /// </summary>
   [System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "FindWindow")]
   public static extern int FindWindow(string lpClassName, string lpWindowName);
   [System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "GetClassName")]
   public static extern int GetClassName(int hwnd, System.Text.StringBuilder lpClassName, int nMaxCount);
   [System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "PostMessage")]
   public static extern IntPtr PostMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);
   /// <summary>
   /// Holds the nNF value of the note being sent; copied into Program.GLOBALNAME just before
   /// AtualizarDB is shown.
   /// </summary>
   public string NUMERONOTAOBROVO = "";
   public Form1()
   {
      this.InitializeComponent();
   }
   public void LOADTIPODENFE()
   {
   }

   /// <summary>
   /// Chooses between sending at once and checking the database status first; either way the work
   /// starts on a timer tick, after the form has loaded.
   /// </summary>
   private void Form1_Load(object sender, EventArgs e)
   {
      addlogs("ESTOU EM FORM1");
      if (Program.MODONFE == 3) // NFC-E MODELO 65
      {
         label1.Text = "Aguarde, Enviando NFC-e...";
      }
      TEMCONEXAO = 0;
      progressBar1.Increment(10);
      addlogs("MODONFE:" + Program.MODONFE.ToString());
      // ENVIARMODE 255 skips the j8 status check in timer3_Tick, so a note already marked
      // 'Enviada' would be sent again on this path.
      if (Program.ENVIARMODE == 255)
      {
         Program.HIDEMODE = 255;
         this.timer1.Enabled = true;
      }
      else
      {
         this.timer3.Enabled = true;
      }
   }


   /// <summary>
   /// Appends one line to 0logs.txt and swallows every exception, so a locked or missing log file
   /// never stops a send. GOLOGERROR later reads this whole file as its technical detail.
   /// </summary>
   static void addlogs(string ole)
   {
      try
      {
         using (System.IO.StreamWriter file = System.IO.File.AppendText(@"c:\Dordavio Smartoffice\0logs.txt"))
         {
            file.WriteLine(ole);
         }
      }
      catch (Exception)
      {
      }
   }
   
   
   /// <summary>
   /// Rebuilds the whole TextBox text on each call, adding a CRLF after each entry, so on-screen
   /// lines accumulate for the form's lifetime.
   /// </summary>
   public void ADDLOG(string log)
   {
      string oldlog = this.textBox1.Text;
      oldlog = oldlog + log + "\r\n";
      this.textBox1.Text = oldlog;
   }

   public void FINALIZARPROCESSO()
   {
   }
   /// <summary>
   /// timer2 is stopped too, so a pending close tick cannot fire while the send is running.
   /// </summary>
   private void timer1_Tick(object sender, EventArgs e)
   {
      this.timer1.Enabled = false;
      this.timer2.Enabled = false;
      this.ENVIAAGORA();
   }
   /// <summary>
   /// Turns "yyyy-MM-dd HH:mm:ss…" into "dd/MM/yyyy HH:mm:ss" by cutting at each '-', ' ' and ':'
   /// in turn. Seconds keep only two characters, so a trailing offset such as "-03:00" is dropped.
   /// A missing separator makes IndexOf return -1, and the Substring then throws.
   /// </summary>
   public string FAZDATA(string DATAENVIO)
   {
      int posicao = DATAENVIO.IndexOf("-");
      string ano = DATAENVIO.Substring(0, posicao);
      DATAENVIO = DATAENVIO.Substring(posicao + 1, DATAENVIO.Length - posicao - 1);
      posicao = DATAENVIO.IndexOf("-");
      string mes = DATAENVIO.Substring(0, posicao);
      DATAENVIO = DATAENVIO.Substring(posicao + 1, DATAENVIO.Length - posicao - 1);
      posicao = DATAENVIO.IndexOf(" ");
      string dia = DATAENVIO.Substring(0, posicao);
      DATAENVIO = DATAENVIO.Substring(posicao + 1, DATAENVIO.Length - posicao - 1);
      posicao = DATAENVIO.IndexOf(":");
      string hora = DATAENVIO.Substring(0, posicao);
      DATAENVIO = DATAENVIO.Substring(posicao + 1, DATAENVIO.Length - posicao - 1);
      posicao = DATAENVIO.IndexOf(":");
      string min = DATAENVIO.Substring(0, posicao);
      DATAENVIO = DATAENVIO.Substring(posicao + 1, DATAENVIO.Length - posicao - 1);
      string seg = DATAENVIO.Substring(0, 2);
      return dia + "/" + mes + "/" + ano + " " + hora + ":" + min + ":" + seg;
   }
   /// <summary>
   /// Only MODONFE 3 leads to a send; any other mode only writes a log line and leaves the form
   /// open with no timer running.
   /// </summary>
   public void ENVIAAGORA()
   {
      addlogs("ENVIARAGORA()");
      if (Program.MODONFE == 3)// NFC-E 65
      {
         addlogs("CUPOM FISCAL form1");
         this.CUPOMFISCAL();
         return;
      }
      else // NF-E 55
      {
         addlogs("NFE");
      }
   }
   /// <summary>
   /// Terminal step of the gateway success path. It opens AtualizarDB modally when SUCESSAO is 255,
   /// then ends the whole process with exit code -1 whether or not printing happened.
   /// </summary>
   public void TCHAU()
   {
      this.FINALIZARPROCESSO();
      if (this.SUCESSAO == 255)
      {
         this.ADDLOG("Fechando janela, Imprimindo...");
         // These statics must be set before AtualizarDB is constructed, because they are the only
         // input handed to it here.
         Program.QRCODEMODE = 255;
         Program.QRCODEMODEPRINT = 255;
         Program.GLOBALNAME = this.NUMERONOTAOBROVO;
         Program.VESPA = 255;
         AtualizarDB impressao = new AtualizarDB();
         impressao.ShowDialog();
         this.ADDLOG("Fechando janela, Imprimindo (OK)...");
      }
      this.timer2.Enabled = false;
      Application.Exit();
      // Environment.Exit terminates at once, so no code after a TCHAU call runs and no
      // DialogResult reaches the caller.
      Environment.Exit(-1);
   }
   /// <summary>
   /// Closing path for timer2: it prints under the same SUCESSAO rule as TCHAU, then stops itself
   /// so it fires once. Setting DialogResult to OK closes a modally shown form.
   /// </summary>
   private void timer2_Tick(object sender, EventArgs e)
   {
      this.FINALIZARPROCESSO();
      if (this.SUCESSAO == 255)
      {
         Program.QRCODEMODE = 255;
         Program.QRCODEMODEPRINT = 255;
         Program.GLOBALNAME = this.NUMERONOTAOBROVO;
         Program.VESPA = 255;
         AtualizarDB impressao = new AtualizarDB();
         impressao.ShowDialog();
      }
      this.timer2.Enabled = false;
      this.DialogResult = DialogResult.OK;
   }
   /// <summary>
   /// Runs a literal SQL statement on Program.DEFAULTDSN. A failure is not rethrown: it overwrites
   /// assinaxml.txt with an "ERRO:(MSX2)-" line, because a new StreamWriter on a path truncates the
   /// file.
   /// </summary>
   public void UPDATEXMLSYNC(string sqlstring)
   {
      addlogs("execodb:" + sqlstring);

      System.Data.Odbc.OdbcConnection myConnection = null;
      try
      {
         using (myConnection = new System.Data.Odbc.OdbcConnection(Program.DEFAULTDSN))
         {
            myConnection.Open();
            using (System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(sqlstring, myConnection))
            {
               cmd.ExecuteNonQuery();
            }
            myConnection.Close();
            myConnection.Dispose();
         }
      }
      catch (Exception e)
      {
         string erro = "ERRO:(MSX2)-" + e.Message.ToString();
         System.IO.StreamWriter arquivo20 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
         arquivo20.WriteLine(erro);
         arquivo20.Close();
      }
      finally
      {
         if (myConnection != null)
         {
            myConnection.Close();
            myConnection.Dispose();
         }
      }
   }
   /// <summary>
   /// ODBC binds '?' markers by position, not by name, so the xml value must be added before the
   /// note number to match "xml=? where a1=?". Failures are reported the same way as the
   /// one-argument overload.
   /// </summary>
   private void UPDATEXMLSYNC(string sqlstring, string xml, string numero)
   {
      addlogs("execodb:" + sqlstring);
      try
      {
         using (OdbcConnection myConnection = new OdbcConnection(Program.DEFAULTDSN))
         {
            myConnection.Open();
            using (OdbcCommand cmd = new OdbcCommand(sqlstring, myConnection))
            {
               cmd.Parameters.AddWithValue("xml", xml);
               cmd.Parameters.AddWithValue("a1", numero);
               cmd.ExecuteNonQuery();
            }
         }
      }
      catch (Exception e)
      {
         string erro = "ERRO:(MSX2)-" + e.Message.ToString();
         System.IO.StreamWriter arquivo20 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
         arquivo20.WriteLine(erro);
         arquivo20.Close();
      }
   }
   /// <summary>
   /// Fill opens and closes the connection itself, so no explicit Open is needed. The rows land in
   /// a table named after tabela, which callers reach as Tables[0].
   /// </summary>
   public static System.Data.DataSet pegaDataset(string tabela, string sql)
   {
      System.Data.Odbc.OdbcConnection objConn;
      objConn = new System.Data.Odbc.OdbcConnection(Program.DEFAULTDSN);
      System.Data.Odbc.OdbcCommand objCommand = objConn.CreateCommand();
      objCommand.CommandText = sql;
      System.Data.Odbc.OdbcDataAdapter adaptador;
      adaptador = new System.Data.Odbc.OdbcDataAdapter();
      adaptador.SelectCommand = objCommand;
      System.Data.DataSet dataset = new System.Data.DataSet();
      adaptador.Fill(dataset, tabela);
      objCommand.Dispose();
      return dataset;
   }
   /// <summary>
   /// Decides from the NF row's j8 column whether this note may be sent; timer3 is disabled first
   /// so the check runs once.
   /// </summary>
   private void timer3_Tick(object sender, EventArgs e)
   {
      timer3.Enabled = false;

      string statusnota = "";

      string des1 = "";
      string des0 = Program.DEFAULTDSN;
      des1 = "SELECT j8 FROM NF where a1=" + Program.GLOBALNUMBERNF;
      // With FORCARNFE55 at 255 the lookup is narrowed to the current MODONFE, matching the filter
      // the UPDATE statements add later.
      if (Program.FORCARNFE55 == 255)
      {
         des1 += " and TipoNFE=" + Program.MODONFE.ToString() + " ";
      }
      System.Data.Odbc.OdbcConnection conection = new System.Data.Odbc.OdbcConnection(des0);
      System.Data.DataSet ds = new System.Data.DataSet();
      try
      {
         ds = pegaDataset("NF", des1);

         // If no row matches, statusnota stays "" and the note falls into the "(2)" branch below:
         // the window closes without sending.
         if (ds.Tables[0].Rows.Count > 0)
         {
            statusnota = ds.Tables[0].Rows[0]["j8"].ToString();
         }
         conection.Close();
      }
      catch (System.Data.Odbc.OdbcException es)
      {
         string errorMessages2 = "Error:" + es.Errors[0].Message;
         System.IO.StreamWriter arquivo4 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
         arquivo4.WriteLine(errorMessages2);
         arquivo4.Close();
         this.ADDLOG(errorMessages2);
         this.timer2.Enabled = true;
         return;
      }
      // "Em Digitação" is the only value that leads to a send; "Enviada", "Processada", any other
      // text and an empty result all close the window.
      if (statusnota == "Em Digitação")
      {
         this.timer1.Enabled = true;
      }
      else
      {
         if (statusnota == "Enviada" || statusnota == "Processada")
         {
            this.ADDLOG("Esta nota já foi enviada! Sincronize com a receita!(1)");
            this.ADDLOG("Fechando janela em 2 segundos, aguarde...");
            this.timer2.Enabled = true;
         }
         else
         {
            this.ADDLOG("Esta nota já foi enviada! Sincronize com a receita! (2)");
            this.ADDLOG("Fechando janela em 2 segundos, aguarde...");
            this.timer2.Enabled = true;
         }
      }
   }
   public void VERIFICARCONEXAOAGORA()
   {
   }
   /// <summary>
   /// Decodes base64 as ASCII, so any byte above 127 becomes '?' in the result.
   /// </summary>
   private string Base64ToString(string base64)
   {
      ASCIIEncoding encoder = new ASCIIEncoding();
      byte[] bytes = Convert.FromBase64String(base64);
      base64 = encoder.GetString(bytes);
      return base64;
   }

   /// <summary>
   /// Returns at once, so timer1_Tick finishes and the window can repaint the message before the
   /// send begins.
   /// </summary>
   public void CUPOMFISCAL2019()
   {
      this.ADDLOG("Aguarde enviando nota, este procedimento pode levar até 30 segundos...");
      // The send touches the window throughout, so the thread hands it to the window's thread.
      System.Threading.Thread newThread = new System.Threading.Thread(() => this.Invoke(new Action(this.CUPOMFISCAL2019b2)));
      // Invoke blocks this worker thread until CUPOMFISCAL2019b2 has finished on the window's
      // thread.
      newThread.Start();
   }


   /// <summary>
   /// Gateway path: it loads the signed XML, pulls the access key and digest from the QR code, and
   /// posts everything form-encoded through RestSharp. The reply text is then classified by
   /// substring checks; the first check that matches decides the outcome.
   /// </summary>
   public void CUPOMFISCAL2019b2()
   {
      addlogs("ESTOU EM FORM1 CUPOMFISCAL2019b2()");

      // CreateSubKey opens the key, or creates it when missing, so the reads return null rather
      // than throw on a fresh machine.
      RegistryKey restrickey = Registry.CurrentUser.CreateSubKey(@"Software\DordaVio\DordaVio DoctorFood");
      string serialv = (string)restrickey.GetValue("CER1");
      string passv = (string)restrickey.GetValue("CER2");
      string certv = (string)restrickey.GetValue("CERPATH");
      string passcertv = (string)restrickey.GetValue("CERPASS");
      string newpath = Program.DEFAULTNEWPATH;

      string caminhoxml = Program.GLOBALNAME;
      int contingenciaassistida = 0;
      XmlDocument xmlOriginal = new XmlDocument();
      xmlOriginal.Load(caminhoxml);
      // A file carrying the text "Sem comunicacao com a internet" is sent as it is and flagged as
      // assisted contingency. Otherwise "_assinado" is removed from the path: "x_assinado.xml"
      // becomes "x.xml", and that sibling file is sent.
      if (xmlOriginal.OuterXml.Contains("Sem comunicacao com a internet"))
      {
         ADDLOG("Emissao de nota em contingencia...");
         contingenciaassistida = 255;
      }
      else
      {
         caminhoxml = caminhoxml.Replace("_assinado", "");
      }

      XmlDocument xmlAssinado = new XmlDocument();
      xmlAssinado.Load(caminhoxml);

      // Uses the first nNF element; a document without one throws here, before any network call.
      XmlNodeList listaNfePosRetorno = xmlAssinado.GetElementsByTagName("nNF");
      string errorreturned = "";
      string numerodanota = listaNfePosRetorno[0].InnerText;
      errorreturned += "(1)Nota fiscal número " + listaNfePosRetorno[0].InnerText + " carregada.....";
      ADDLOG(errorreturned);
      addlogs(errorreturned);
      this.progressBar1.Increment(35);
      this.NUMERONOTAOBROVO = numerodanota;

      XmlDocument xmlQrCode = new XmlDocument();
      // The QR code and DigestValue always come from the GLOBALNAME file, even when a different
      // sibling file was loaded above as the body to send.
      xmlQrCode.Load(Program.GLOBALNAME);
      string qrcodestringassinada = xmlQrCode.GetElementsByTagName("qrCode")[0].InnerText;
      string digestvalue = xmlQrCode.GetElementsByTagName("DigestValue")[0].InnerText;
      string qrcodestring = qrcodestringassinada;
      // A QR string without '|' is treated as unusable and ends the send with a message box.
      int positionlocal = qrcodestring.IndexOf("|");
      string chaveacesso = "";
      if (positionlocal != -1)
      {
         chaveacesso = qrcodestring.Substring(0, positionlocal);
         // The value at 360 is overwritten here. Taking 46 characters from "p=" gives "p=" plus 44
         // key characters, and the Replace turns that into "NFe" plus 44. Missing "p=" or fewer
         // than 46 characters left makes Substring throw.
         positionlocal = qrcodestring.IndexOf("p=");
         chaveacesso = qrcodestring.Substring(positionlocal, 46);
         chaveacesso = chaveacesso.Replace("p=", "NFe");
      }
      else
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO: NAO CONSEGUI PEGAR A CHAVE NFE");
         arquivo.Close();
         addlogs("eRRO: NAO CONSEGUI PEGAR A CHAVE NFE");
         MessageBox.Show("eRRO: NAO CONSEGUI PEGAR A CHAVE NFE");
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      string text8 = "1";
      addlogs("ESTOU EM FORM1");
      string msgreturn = "";
      string servidor = "https://nfe-gateway.example/api/sendnfe41.aspx";
      ADDLOG(servidor);
      string mensagemcaixa = xmlAssinado.OuterXml;
      string xmlenviar2 = mensagemcaixa;
      // The whole signed XML travels base64-encoded from its UTF-8 bytes, which keeps accented
      // text intact inside the form-encoded body.
      mensagemcaixa = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mensagemcaixa));
      addlogs(mensagemcaixa);
      string filenamesvweb = (string)Registry.CurrentUser.CreateSubKey(@"Software\\Microsoft").GetValue("SVWEB");
      // Maps the numeric state code in UFGLOBAL to its two-letter abbreviation, for example "35"
      // to "SP". A code not listed is sent unchanged.
      string estadoid = Program.UFGLOBAL;
      if (estadoid == "31")
         estadoid = "MG";
      if (estadoid == "29")
         estadoid = "BA";
      if (estadoid == "28")
         estadoid = "SE";
      if (estadoid == "41")
         estadoid = "PR";
      if (estadoid == "42")
         estadoid = "SC";
      if (estadoid == "25")
         estadoid = "PB";
      if (estadoid == "26")
         estadoid = "PE";
      if (estadoid == "24")
         estadoid = "RN";
      if (estadoid == "22")
         estadoid = "PI";
      if (estadoid == "23")
         estadoid = "CE";
      if (estadoid == "27")
         estadoid = "AL";
      if (estadoid == "33")
         estadoid = "RJ";
      if (estadoid == "32")
         estadoid = "ES";
      if (estadoid == "53")
         estadoid = "DF";
      if (estadoid == "52")
         estadoid = "GO";
      if (estadoid == "17")
         estadoid = "TO";
      if (estadoid == "51")
         estadoid = "MT";
      if (estadoid == "50")
         estadoid = "MS";
      if (estadoid == "12")
         estadoid = "AC";
      if (estadoid == "11")
         estadoid = "RO";
      if (estadoid == "14")
         estadoid = "RR";
      if (estadoid == "16")
         estadoid = "AP";
      if (estadoid == "15")
         estadoid = "PA";
      if (estadoid == "13")
         estadoid = "AM";
      if (estadoid == "21")
         estadoid = "MA";
      if (estadoid == "43")
         estadoid = "RS";
      if (estadoid == "35")
         estadoid = "SP";
      // Series is zero-padded to three digits: a series of 1 is sent as "001".
      string serienotign = Program.globalserienfce.ToString().PadLeft(3, '0');

      ServicePointManager.Expect100Continue = true;
      // ServicePointManager is process-wide, so from here on every HTTPS call in the process uses
      // only TLS 1.2.
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

      addlogs("serie desta nota:" + serienotign);
      addlogs("AMBIENTENFE nota:" + Program.AMBIENTENFE.ToString());
      addlogs("uf:" + estadoid);
      addlogs("BASE:" + filenamesvweb);
      addlogs("contingenciaassistida:" + contingenciaassistida.ToString());
      addlogs("servidor:" + servidor);

      var client = new RestSharp.RestClient(servidor);
      // 15000 ms request timeout.
      client.Timeout = 15000;
      var request = new RestSharp.RestRequest(RestSharp.Method.POST);
      request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
      request.AddParameter("digest", digestvalue);
      request.AddParameter("cnpj", Program.CNPJGLOBAL);
      request.AddParameter("nfnumber", numerodanota);
      request.AddParameter("ambiente", Program.AMBIENTENFE.ToString());
      request.AddParameter("metodo", digestvalue);
      request.AddParameter("chavenfe", chaveacesso);
      request.AddParameter("protocolo", "");
      request.AddParameter("notainicio", "");
      request.AddParameter("notafim", "");
      request.AddParameter("recibo", "");
      request.AddParameter("serie", serienotign);
      request.AddParameter("BASE", filenamesvweb);
      // The same registry key also supplies "guiddavenda", which GOLOGERROR uses as the row key of
      // its error-log update.
      string filenamesvwebid = (string)Registry.CurrentUser.CreateSubKey(@"Software\Microsoft").GetValue("guiddavenda");
      request.AddParameter("guiddavenda", filenamesvwebid);
      request.AddParameter("uf", estadoid);
      request.AddParameter("qrcode", qrcodestringassinada);
      request.AddParameter("contingenciaassistida", contingenciaassistida.ToString());
      // Base64 text is pure ASCII, so this Default-to-UTF-8 round trip leaves it unchanged.
      string responseencoded = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Default.GetBytes(mensagemcaixa));

      request.AddParameter("xml", responseencoded);
      msgreturn = client.Execute(request).Content;

      addlogs(msgreturn);
      addlogs("RETORNO_WEB_SENDNFE41.aspx:" + msgreturn);

      // Any reply without "Autorizado" is queued to the error log first, then still goes through
      // the classification below.
      if (msgreturn.Contains("Autorizado") == false)
      {
         this.GOLOGERROR(xmlenviar2, msgreturn);
      }
      // Each of the following blocks writes one tagged line to assinaxml.txt and ends with
      // DialogResult Cancel followed by Dispose; they are tried in order and the first match wins.
      if (msgreturn.IndexOf("Erro nao catalogado") != -1)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z6-" + msgreturn);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z6-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      if (string.IsNullOrEmpty(msgreturn))
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z31e-" + msgreturn);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3c-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      if (msgreturn.IndexOf("de objeto") != -1)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z31e-" + msgreturn);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3c-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      // Unlike its neighbours, this branch leaves Program.TEMCONEXAO unchanged.
      if (msgreturn.IndexOf("DOCTYPE") != -1 || msgreturn.IndexOf("Paralisado") != -1 || msgreturn.IndexOf("paralisado") != -1 || msgreturn.IndexOf("ERRO_ENVIAR_CONEXAO_PROVEDOR_OU_NAOIDENTIFICADO") != -1 || msgreturn.IndexOf("RETORNO_ERRO:999;") != -1)
      {
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3a-" + msgreturn);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3b-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }

      string sefazwsdigest = msgreturn;
      if (sefazwsdigest.IndexOf("Paralisado") != -1 || sefazwsdigest.IndexOf("paralisado") != -1 || sefazwsdigest.IndexOf("underlying connection was closed") != -1 || sefazwsdigest.IndexOf("ERRO AO USAR O WEBSERVICE") != -1 || sefazwsdigest.IndexOf("UndeclaredThrowableException") != -1 || sefazwsdigest.IndexOf("Unable to connect to the remote server") != -1)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3d-" + msgreturn + " ");
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3e-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      // A reply with "ERRO:" always ends in Cancel. The branches differ only in whether the text
      // is also shown in the window; the duplicate-numbering and CNPJ cases only log it.
      if (msgreturn.IndexOf("ERRO:") != -1)
      {
         Program.TEMCONEXAO = -1;
         addlogs(msgreturn);
         if (msgreturn.Contains("Esta numeracao ja foi usada"))
         {
            System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo.WriteLine(msgreturn);
            arquivo.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
            return;
         }
         if (msgreturn.Contains("213;CNPJ-Base do Emitente difere "))
         {
            addlogs(msgreturn);
            System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo.WriteLine(msgreturn);
            arquivo.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
         }
         else
         {
            addlogs(msgreturn);
            ADDLOG(msgreturn);
            System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo.WriteLine(msgreturn);
            arquivo.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
            return;
         }
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      addlogs("CIPOM2019");
      // Single quotes in the reply are turned into '|' before it is stored in the xml column.
      sefazwsdigest = sefazwsdigest.Replace("'", "|");
      // Runs for every reply that passed the checks above, authorized or not, so j8 becomes
      // 'Enviada' and the raw reply is kept even when the outcome is still an error.
      string atualizag = "UPDATE NF SET j8='Enviada',xml=? where a1=?";
      if (Program.FORCARNFE55 == 255)
      {
         atualizag += (" and TipoNFE=" + Program.MODONFE.ToString() + " ");
      }
      if (Program.TIPOTRATAMENTO == 0)
      {
         atualizag += " and a3='Entrada'";
      }
      if (Program.TIPOTRATAMENTO == 1)
      {
         atualizag += " and a3='Saida'";
      }
      // The appended filter text is rewritten so that MODONFE 2 matches rows stored with TipoNFE
      // 0: " and TipoNFE=2 " becomes " and TipoNFE=0 ".
      atualizag = atualizag.Replace("TipoNFE=2", "TipoNFE=0");
      UPDATEXMLSYNC(atualizag, sefazwsdigest, numerodanota);
      addlogs(atualizag);
      this.progressBar1.Increment(50);
      addlogs("PASSOU");

      if (msgreturn.Contains("Autorizado"))
      {
         string statusreceita = "";
         string protocolo = "";
         string notareceita = "";
         string hoorareceita = "";
         string chavediferenciada = "";
         // The success payload is ';'-separated. "RETORNO_SUCESSO:A;B;C;D;E" gives note A, key B,
         // time C, status D and protocol E. Each column read is guarded, so a short reply leaves
         // the missing fields as "".
         if (msgreturn.Contains("RETORNO_SUCESSO:") == true)
         {
            msgreturn = msgreturn.Replace("RETORNO_SUCESSO:", "");
            string[] columns = msgreturn.Split(';');
            try
            {
               notareceita = columns[0];
            }
            catch (Exception)
            {
            }
            try
            {
               chavediferenciada = columns[1];
            }
            catch (Exception)
            {
            }
            try
            {
               hoorareceita = columns[2];
            }
            catch (Exception)
            {
            }
            try
            {
               statusreceita = columns[3];
            }
            catch (Exception)
            {
            }
            try
            {
               protocolo = columns[4];
            }
            catch (Exception)
            {
            }
         }
         ADDLOG("SUCESSO!");
         addlogs("SUCESSO");
         string dsn = Program.DEFAULTDSN;
         // The order of the AddWithValue calls must follow the placeholder order, because ODBC
         // binds '?' by position; nfe7protocolo gets the time column, not the protocol.
         string query = "UPDATE NF SET contingencia='0',nfe1=?,nfe2=?,nfe3=?,nfe4=?,nfe5=?,j8='Processada',nfe7protocolo=? WHERE a1=?";
         if (Program.FORCARNFE55 == 255)
         {
            query += (" and TipoNFE=" + Program.MODONFE.ToString() + " ");
         }
         if (Program.TIPOTRATAMENTO == 0)
         {
            query += " and a3='Entrada'";
         }
         if (Program.TIPOTRATAMENTO == 1)
         {
            query += " and a3='Saida'";
         }
         OdbcConnection conection2 = new OdbcConnection("" + dsn);
         query = query.Replace("TipoNFE=2", "TipoNFE=0");
         try
         {
            conection2.Open();
            OdbcCommand command2 = conection2.CreateCommand();
            command2.CommandText = query;
            command2.Parameters.AddWithValue("nfe1", text8);
            command2.Parameters.AddWithValue("nfe2", statusreceita);
            command2.Parameters.AddWithValue("nfe3", protocolo);
            command2.Parameters.AddWithValue("nfe4", notareceita);
            command2.Parameters.AddWithValue("nfe5", chavediferenciada);
            command2.Parameters.AddWithValue("nfe7protocolo", hoorareceita);
            command2.Parameters.AddWithValue("a1", numerodanota);
            // ExecuteReader runs the UPDATE; the empty reader is closed at once so the connection
            // can be closed.
            command2.ExecuteReader().Close();
            command2.Dispose();
            conection2.Close();
         }
         catch (OdbcException e)
         {
            conection2.Close();
            string errorMessages2 = "Error:" + e.Errors[0].Message;
            addlogs(errorMessages2);
            System.IO.StreamWriter arquivo4 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo4.WriteLine(errorMessages2);
            arquivo4.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
            return;
         }

         // Success flags are set before the status line is written, so anything reading Program
         // after this point sees success.
         Program.ENVIOUSUCESSO = 255;
         SUCESSAO = 255;
         this.ADDLOG("Fechando janela, aguardando...");
         // The status line ends with the access key, digest and signed QR code, each followed by
         // ';'.
         msgreturn += chaveacesso;
         msgreturn += ";";
         msgreturn += digestvalue;
         msgreturn += ";";
         msgreturn += qrcodestringassinada;
         msgreturn += ";";
         System.IO.StreamWriter arquivo9 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo9.WriteLine("ENVIOU SUCESSO:" + msgreturn);
         arquivo9.Close();
         addlogs("ENVIOU SUCESSO:" + msgreturn);
         this.ADDLOG("Fechando janela, aguardando(2)...");

         TCHAU();
         return;
      }
      // Reached only when the reply lacked "Autorizado" and matched none of the checks above. A
      // "999" anywhere cancels; otherwise the reply is only displayed, and the form stays open
      // with no timer enabled.
      ADDLOG("ERRO_FINAL");
      if (msgreturn.Contains("999"))
      {
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3ae-" + msgreturn);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3bs-" + msgreturn);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      ADDLOG(msgreturn);
   }
   /// <summary>
   /// Queues an error report for later synchronization instead of writing to the database directly.
   /// It builds an UPDATE of LOGSERROS keyed on the guiddavenda registry value, base64-encodes it
   /// and wraps it in an INSERT into SINCRONIZACAO. DOASYNCFILE then drops that INSERT as a file.
   /// </summary>
   public void GOLOGERROR(string xmlcupom, string outros2)
   {
      DateTime AMORA = System.DateTime.Now;
      string APUM = AMORA.ToString("yyyy-MM-dd HH:mm:ss").ToString();
      RegistryKey OBROVODECERT = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft");

      string CAIXAUSER = (string)OBROVODECERT.GetValue("COMPUTERNAME");
      string UUIDSOFTWARE = (string)OBROVODECERT.GetValue("guiddavenda");
      string serienota = "";
      string pathseriefcenf = "C:\\Dordavio smartoffice\\serie.txt";
      if (System.IO.File.Exists(pathseriefcenf))
      {
         serienota = System.IO.File.ReadAllText(pathseriefcenf);
      }

      string NUMEROTABELA = "ERRO";
      string CADAPLICACAO = "PDV WINDOWS BALCAO ASSINAXML";
      string CADSISTEMA = "EMISSAO DE NOTA FISCAL NFCE";
      string CACAMPO = "";

      // The whole local log file becomes the technical detail; quotes are removed from it so the
      // SQL literal stays intact.
      string pathdoerrolasterror = "C:\\Dordavio smartoffice\\0logs.txt";
      if (System.IO.File.Exists(pathdoerrolasterror))
      {
         CACAMPO = System.IO.File.ReadAllText(pathdoerrolasterror);
      }
      CACAMPO = CACAMPO.Replace("'", "");
      CACAMPO = CACAMPO.Replace("\"", "");
      // Single quotes in the gateway reply are doubled, the SQL way of escaping them inside a '…'
      // literal.
      if (outros2 != null)
      {
         outros2 = outros2.Replace("'", "''");
      }

      string matrizcampo = (string)OBROVODECERT.GetValue("SVWEB");

      string caixacampo = (string)OBROVODECERT.GetValue("CAIXAUSER");
      string SQL2CORRIGIR = "";
      SQL2CORRIGIR = string.Format("INSERT INTO LOGSERROS (matriz,canal,funcao,dadostecnicos,uuid,outros2,datahoraprocessamento,caixa,serienota,tipo,usuario)  VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')", matrizcampo, CADAPLICACAO, CADSISTEMA, CACAMPO, UUIDSOFTWARE, outros2, APUM, CAIXAUSER, serienota, NUMEROTABELA, caixacampo);
      SQL2CORRIGIR = string.Format("UPDATE LOGSERROS set matriz='{0}',canal='{1}',funcao='{2}',dadostecnicos='{3}',outros2='{4}',datahoraprocessamento='{5}',caixa='{6}',serienota='{7}',tipo='{8}',usuario='{9}' where uuid='{10}'", matrizcampo, CADAPLICACAO, CADSISTEMA, CACAMPO, outros2, APUM, CAIXAUSER, serienota, NUMEROTABELA, caixacampo, UUIDSOFTWARE);


      // Base64 holds only letters, digits, '+', '/' and '=', so the embedded statement cannot
      // break the quotes of the outer INSERT.
      var textencode = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(SQL2CORRIGIR));
      string sqlinserir = string.Format("INSERT INTO SINCRONIZACAO (SQL,outrainfo) VALUES('{0}','{1}')", textencode, "");
      DOASYNCFILE(sqlinserir);
   }
   /// <summary>
   /// Writes the statement to asyncinfo as "&lt;yyyy-MM-dd HHmmss&gt;_&lt;guid&gt;_URGENTE_.txt";
   /// the GUID keeps names unique within the same second. Any failure, such as a missing folder, is
   /// swallowed.
   /// </summary>
   private void DOASYNCFILE(string sql)
   {
      try
      {
         string caminho = @"C:\dordavio smartoffice\asyncinfo\";
         DateTime tempaux2x = System.DateTime.Now;
         string nometemp = tempaux2x.ToString("yyyy-MM-dd HHmmss").ToString();
         System.IO.File.WriteAllText(caminho + nometemp + "_" + System.Guid.NewGuid().ToString() + "_URGENTE_" + ".txt", sql);
      }
      catch (Exception)
      {
      }
   }

   /// <summary>
   /// Unless FORCARNFE55 is 255, this only forwards to the gateway path. Otherwise it builds an
   /// enviNFe batch, signs the TLS connection with a client certificate and calls the state's
   /// authorization service over SOAP 1.2.
   /// </summary>
   public void CUPOMFISCAL()
   {
      if (Program.FORCARNFE55 != 255)
      {
         CUPOMFISCAL2019();
         return;
      }
      RegistryKey restrickey = Registry.CurrentUser.CreateSubKey(@"Software\DordaVio\DordaVio DoctorFood");
      string serialv = (string)restrickey.GetValue("CER1");
      string passv = (string)restrickey.GetValue("CER2");
      string certv = (string)restrickey.GetValue("CERPATH");
      string passcertv = (string)restrickey.GetValue("CERPASS");
      string newpath = Program.DEFAULTNEWPATH;
      // In this mode Program.GETCERT may replace the four certificate values just read from the
      // registry.
      if (Program.MODOOBROVOOBLADOR == 255)
      {
         Program.GETCERT(ref serialv, ref passv, ref certv, ref passcertv);
      }
      XmlDocument xmlDoc25 = new XmlDocument();
      xmlDoc25.Load(Program.GLOBALNAME);
      string versao = "2.00";
      // The batch is always declared as version "4.00".
      versao = "4.00";
      int lote = 1;
      string arquivolote = newpath + "trynfelote2015.xml";
      if (System.IO.File.Exists(arquivolote))
      {
         System.IO.File.Delete(arquivolote);
      }
      lote = 1;

      // Keeps everything from the first "<NFe" to the end, dropping the XML declaration; a
      // document without "<NFe" makes IndexOf return -1 and the Substring throw.
      string xmlnota = xmlDoc25.OuterXml;
      int inicioNFe = xmlnota.IndexOf("<NFe");
      int tamanhoNFe = xmlnota.Length - inicioNFe;
      string nfe = xmlnota.Substring(inicioNFe, tamanhoNFe);

      string msg = "";
      msg += "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
      msg = msg + "<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"" + versao + "\">";
      // The batch id is the number 1 padded to 15 digits, "000000000000001", and the same text is
      // later stored in nfe1.
      msg = msg + "<idLote>" + lote.ToString("000000000000000") + "</idLote>";
      // indSinc 1 asks the service to process the batch synchronously and return the protocol in
      // the same reply.
      msg += "<indSinc>1</indSinc>";
      msg += nfe;
      msg += "</enviNFe>";
      string param1 = lote.ToString("000000000000000");
      addlogs(msg);
      X509Certificate2 x509Certificate2;
      // "1" in CER2 means the certificate is loaded from the file at CERPATH with CERPASS into the
      // machine key set; any other value takes the result of Certificado.BuscaNome("").
      if (passv == "1")
      {
         x509Certificate2 = new X509Certificate2(certv, passcertv, X509KeyStorageFlags.MachineKeySet);
      }
      else
      {   //busca no repositorio
         x509Certificate2 = new X509Certificate2();
         Certificado certificado = new Certificado();
         x509Certificate2 = certificado.BuscaNome("");
      }
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(msg);


      XmlNodeList listaNfePosRetorno = xmlDocument.GetElementsByTagName("nNF");
      string errorreturned = "";
      string numerodanota = listaNfePosRetorno[0].InnerText;
      errorreturned += "Nota fiscal número " + listaNfePosRetorno[0].InnerText + " carregada...";
      ADDLOG(errorreturned);
      this.progressBar1.Increment(35);
      this.NUMERONOTAOBROVO = numerodanota;

      // Whitespace is preserved so the signed NFe content is passed on byte-for-byte; reformatting
      // it would break the XML signature.
      XmlDocument xmlDoc23 = new XmlDocument() { PreserveWhitespace = true };
      xmlDoc23.LoadXml(msg);
      XmlNode docNode2 = xmlDoc23.DocumentElement;
      addlogs("ESTOU EM FORM1");
      string webservice = "";
      // AMBIENTENFE 2 selects the test endpoints and 1 the production ones, by UFGLOBAL. A state
      // or environment not listed leaves webservice empty, and the call then fails into the catch
      // below.
      if (Program.AMBIENTENFE == 2)
      {
         if (Program.UFGLOBAL == "31")
         {
            webservice = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeRecepcao2";
         }
         if (Program.UFGLOBAL == "35")
         {
            webservice = "https://homologacao.nfe.fazenda.sp.gov.br/ws/nfeautorizacao4.asmx";
         }
         if (Program.UFGLOBAL == "41")
         {
            webservice = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2?wsdl";
         }
         if (Program.UFGLOBAL == "51")
         {
            webservice = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4?wsdl";
         }
         if (Program.UFGLOBAL == "13")
         {
            webservice = "https://homnfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4";
         }
         if (Program.UFGLOBAL == "42")
         {
            webservice = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
         }

         if (Program.UFGLOBAL == "29")
         {
            webservice = "https://hnfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx";
         }
      }
      if (Program.AMBIENTENFE == 1)
      {
         if (Program.UFGLOBAL == "31")
         {
            webservice = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeRecepcao2";
         }
         if (Program.UFGLOBAL == "35")
         {
            webservice = "https://nfe.fazenda.sp.gov.br/ws/nfeautorizacao4.asmx";
         }
         if (Program.UFGLOBAL == "41")
         {
            webservice = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2?wsdl";
         }
         if (Program.UFGLOBAL == "32" || Program.UFGLOBAL == "11")
         {
            webservice = "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao4.asmx";
         }
         if (Program.UFGLOBAL == "51")
         {
            webservice = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeAutorizacao4?wsdl";
         }
         if (Program.UFGLOBAL == "13")
         {
            webservice = "https://nfe.sefaz.am.gov.br/services2/services/NfeAutorizacao4";
         }
         if (Program.UFGLOBAL == "42")
         {
            webservice = "https://nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx";
         }
         if (Program.UFGLOBAL == "50")
         {
            webservice = "https://nfce.sefaz.ms.gov.br/ws/NFeAutorizacao4?wsdl";
         }
         if (Program.UFGLOBAL == "29")
         {
            webservice = "https://nfe.sefaz.ba.gov.br/webservices/NFeAutorizacao4/NFeAutorizacao4.asmx";
         }
      }
      addlogs(webservice);
      System.Net.ServicePointManager.Expect100Continue = true;
      System.Net.ServicePointManager.SecurityProtocol = (SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

      // Replaces the process-wide server certificate check; a server certificate is accepted only
      // when the TLS policy reported no errors at all.
      System.Net.ServicePointManager.ServerCertificateValidationCallback =
       new RemoteCertificateValidationCallback
       (
          (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
       );
      AssinaXML.NFeAutorizacao4.NFeAutorizacao4 s = new AssinaXML.NFeAutorizacao4.NFeAutorizacao4();
      s.Url = webservice;
      // The client certificate chosen above authenticates this client during the TLS handshake.
      s.ClientCertificates.Add(x509Certificate2);
      s.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      string retornoreceita = "";
      addlogs("ENVIANDO:" + Program.UFGLOBAL);
      try
      {
         retornoreceita = s.nfeAutorizacaoLote(docNode2).OuterXml;
      }
      catch (System.Web.Services.Protocols.SoapException errornow)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine(errornow.Message + " " + webservice);
         arquivo.Close();
         addlogs(errornow.Message + " " + webservice);
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      catch (Exception errorconnection)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + errorconnection.Message + " " + s.Url);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + errorconnection.Message + " " + s.Url);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      addlogs("RECEBI DE RETORNO!_form1");
      addlogs(retornoreceita);
      if (retornoreceita.IndexOf("de objeto") != -1)
      {
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + retornoreceita + " " + s.Url);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + retornoreceita + " " + s.Url);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      addlogs("RECEBI DE RETORNO!2");

      string sefazwsdigest = retornoreceita;
      // Service-unavailable markers, including a literal cStat 999 element, are treated as
      // connection failures and cancel the send.
      if (sefazwsdigest.IndexOf("<cStat>999</cStat>") != -1 || sefazwsdigest.IndexOf("Paralisado") != -1 || sefazwsdigest.IndexOf("underlying connection was closed") != -1 || sefazwsdigest.IndexOf("ERRO AO USAR O WEBSERVICE") != -1 || sefazwsdigest.IndexOf("UndeclaredThrowableException") != -1 || sefazwsdigest.IndexOf("Unable to connect to the remote server") != -1)
      {
         addlogs("RECEBI DE RETORNO3!");
         Program.TEMCONEXAO = -1;
         System.IO.StreamWriter arquivo = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo.WriteLine("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + retornoreceita + " " + s.Url);
         addlogs("ERRO NA CONEXAO COM O PROVEDOR NA RECEITA:z3-" + retornoreceita + " " + s.Url);
         arquivo.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      addlogs("RECEBI DE RETORNO!4");
      sefazwsdigest = sefazwsdigest.Replace("'", "|");
      // As on the gateway path, j8 is set to 'Enviada' with the raw reply before the reply is
      // inspected.
      string atualizag = "UPDATE NF SET j8='Enviada',xml=? where a1=?";
      if (Program.FORCARNFE55 == 255)
      {
         atualizag += " and TipoNFE=" + Program.MODONFE.ToString() + " ";
      }
      if (Program.TIPOTRATAMENTO == 0)
      {
         atualizag += " and a3='Entrada'";
      }
      if (Program.TIPOTRATAMENTO == 1)
      {
         atualizag += " and a3='Saida'";
      }
      atualizag = atualizag.Replace("TipoNFE=2", "TipoNFE=0");

      UPDATEXMLSYNC(atualizag, sefazwsdigest, numerodanota);
      addlogs(atualizag);

      addlogs("PASSO X1");
      this.progressBar1.Increment(50);
      XmlDocument doc444 = new XmlDocument();
      // The reply is parsed again so the tags can be read by name; GetElementsByTagName searches
      // the whole tree, whatever the nesting.
      doc444.LoadXml(retornoreceita.ToString());
      addlogs("PASSO X2");
      XmlNodeList versionapp = doc444.GetElementsByTagName("verAplic");
      XmlNodeList uf = doc444.GetElementsByTagName("cUF");
      XmlNodeList dhrecebimento = doc444.GetElementsByTagName("dhRecbto");
      XmlNodeList recibo = doc444.GetElementsByTagName("nRec");
      XmlNodeList statusx = doc444.GetElementsByTagName("cStat"); //consRetSitNFe/protNFe/infProt/cStat taginfProtStatus
      XmlNodeList motivo = doc444.GetElementsByTagName("xMotivo"); //consRetSitNFe/protNFe/infProt/xMotivo taginfProtMotivo
      addlogs("PASSO X3");
      string statusreceita = "";
      if (statusx != null && statusx.Count > 0)
      {
         statusreceita = statusx[0].InnerText.ToString();
      }
      string airmensagemreceita = "";
      if (motivo != null && motivo.Count > 0)
      {
         airmensagemreceita = motivo[0].InnerText.ToString();
      }
      // When a reply holds two cStat or xMotivo elements, the second one wins, so the
      // protocol-level status replaces the batch-level one.
      string statusreceitanext = "";
      if (statusx != null && statusx.Count > 1)
      {
         statusreceitanext = statusx[1].InnerText.ToString();
      }
      string airmensagemreceitanext = "";
      if (motivo != null && motivo.Count > 1)
      {
         airmensagemreceitanext = motivo[1].InnerText.ToString();
      }

      if (statusreceitanext != "")
         statusreceita = statusreceitanext;
      if (airmensagemreceitanext != "")
         airmensagemreceita = airmensagemreceitanext;
      addlogs("PASSO X4");
      addlogs("PASSO X4 stat:" + statusreceita);
      addlogs("PASSO X4 motivo:" + airmensagemreceita);




      // Authorization is detected by the substring "Autorizado" anywhere in the reply, before the
      // cStat value is checked.
      if (retornoreceita.ToString().Contains("Autorizado"))
      {
         addlogs("SIM AUTORIZOU OBROVO");
         XmlNodeList nprot = doc444.GetElementsByTagName("nProt");

         // Receipt time and protocol come from the first dhRecbto and nProt; nfe1 gets the batch
         // id, nfe2 the raw time and nfe3 the protocol.
         string hoorareceita = dhrecebimento[0].InnerText;
         string protocolo22 = nprot[0].InnerText;
         string dsn = Program.DEFAULTDSN;
         string query = "UPDATE NF SET nfe1=?,nfe2=?,nfe3=?,j8='Enviada' WHERE a1=?";
         if (Program.FORCARNFE55 == 255)
         {
            query += (" and TipoNFE=" + Program.MODONFE.ToString() + " ");
         }
         if (Program.TIPOTRATAMENTO == 0)
         {
            query += " and a3='Entrada'";
         }
         if (Program.TIPOTRATAMENTO == 1)
         {
            query += " and a3='Saida'";
         }
         query = query.Replace("TipoNFE=2", "TipoNFE=0");

         OdbcConnection conection2 = new OdbcConnection("" + dsn);
         try
         {
            conection2.Open();
            OdbcCommand command2 = conection2.CreateCommand();
            command2.CommandText = query;
            command2.Parameters.AddWithValue("nfe1", param1);
            command2.Parameters.AddWithValue("nfe2", hoorareceita);
            command2.Parameters.AddWithValue("nfe3", protocolo22);
            command2.Parameters.AddWithValue("a1", numerodanota);
            command2.ExecuteReader().Close();
            command2.Dispose();
            conection2.Close();
         }
         catch (OdbcException e)
         {
            conection2.Close();
            string errorMessages2 = "Error:" + e.Errors[0].Message;
            addlogs(errorMessages2);
            System.IO.StreamWriter arquivo4 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo4.WriteLine(errorMessages2);
            arquivo4.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
            return;
         }
         Program.ENVIOUSUCESSO = 255;
         s.Dispose();
         this.ADDLOG("Fechando janela em 2 segundos, aguarde...");


         // The full authorization reply is kept on Program for code that runs after this form
         // closes.
         Program.JAFOIAUTORIZADO = 255;
         Program.JAFOIAUTORIZADOXML = retornoreceita.ToString();

         System.IO.StreamWriter arquivo9 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo9.WriteLine("ENVIOU SUCESSO");
         arquivo9.Close();
         addlogs("ENVIOU SUCESSO");

         // Closes through timer2 after 300 ms; SUCESSAO is not set on this path, so timer2_Tick
         // does not open AtualizarDB.
         this.timer2.Interval = 300;
         this.timer2.Enabled = true;
         return;
      }
      else
      {
         // A rejection shows xMotivo, sets ENVIOUSUCESSO to 6680 and returns Cancel without
         // disposing the form. A duplicate sets 668 and closes through timer2 with OK.
         if (retornoreceita.Contains("Rejeicao"))
         {
            Program.ENVIOUSUCESSO = 6680;
            MessageBox.Show(airmensagemreceita);
            this.DialogResult = DialogResult.Cancel;
            return;
         }
         else
         {
            if (retornoreceita.Contains("Duplicidade"))
            {
               Program.ENVIOUSUCESSO = 668;
               this.timer2.Interval = 300;
               this.timer2.Enabled = true;
               return;
            }
         }

      }
      errorreturned = "";

      // A missing tag throws while this summary is built, and the catch then treats the reply as a
      // failure; "Paralisado" in the reply replaces the message with a connection error.
      try
      {
         addlogs("PASSO X5");
         errorreturned = errorreturned + "Versão aplicação:" + versionapp[0].InnerText + "\r\n";
         errorreturned = errorreturned + "Status:" + statusx[0].InnerText + "\r\n";
         errorreturned = errorreturned + "Resposta:" + motivo[0].InnerText + "\r\n";
         errorreturned = errorreturned + "UF:" + uf[0].InnerText + "\r\n";
         errorreturned = errorreturned + "Data Recebimento:" + dhrecebimento[0].InnerText + "\r\n";
         errorreturned = errorreturned + "Recibo Número:" + recibo[0].InnerText + "\r\n";
      }
      catch (Exception)
      {
         addlogs("PASSO X6");
         this.textBox1.Text = "ERRO(2):" + airmensagemreceita + "\r\n";
         string testererro = airmensagemreceita;
         testererro += ("\r\n\r\n\r\n\r\nMENSAGEM TECNICA:\r\n\r\n");
         testererro += (retornoreceita.ToString());
         if (retornoreceita.ToString().IndexOf("Paralisado") != -1)
         {
            testererro = "ERRO NA CONEXAO COM O PROVEDOR NA RECEITA";

         }
         addlogs(testererro);
         System.IO.StreamWriter arquivo9 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo9.WriteLine(testererro);
         arquivo9.Close();
         this.DialogResult = DialogResult.Cancel;
         this.Dispose();
         return;
      }
      addlogs("PASSOU");
      this.textBox1.Text = errorreturned;
      // dhRecbto "yyyy-MM-ddThh:mm:ss-03:00" has its 'T' turned into a space, then FAZDATA gives
      // "dd/MM/yyyy hh:mm:ss" with the offset dropped.
      string hora = dhrecebimento[0].InnerText;
      string nota = recibo[0].InnerText;
      hora = hora.Replace("T", " ");
      hora = this.FAZDATA(hora);
      // With cStat "103" the row is updated like the authorized case, but nfe3 gets the receipt
      // number nRec instead of a protocol.
      if (statusx[0].InnerText == "103")
      {
         this.ADDLOG("SUCESSO!");
         addlogs("SUCESSO");
         string dsn = Program.DEFAULTDSN;
         string query = "UPDATE NF SET nfe1=?,nfe2=?,nfe3=?,j8='Enviada' WHERE a1=?";
         if (Program.FORCARNFE55 == 255)
         {
            query += (" and TipoNFE=" + Program.MODONFE.ToString() + " ");
         }
         if (Program.TIPOTRATAMENTO == 0)
         {
            query += " and a3='Entrada'";
         }
         if (Program.TIPOTRATAMENTO == 1)
         {
            query += " and a3='Saida'";
         }

         OdbcConnection conection3 = new OdbcConnection("" + dsn);
         query = query.Replace("TipoNFE=2", "TipoNFE=0");
         try
         {
            conection3.Open();
            OdbcCommand command3 = conection3.CreateCommand();
            command3.CommandText = query;
            command3.Parameters.AddWithValue("nfe1", param1);
            command3.Parameters.AddWithValue("nfe2", hora);
            command3.Parameters.AddWithValue("nfe3", nota);
            command3.Parameters.AddWithValue("a1", numerodanota);
            command3.ExecuteReader().Close();
            command3.Dispose();
            conection3.Close();
         }
         catch (OdbcException e)
         {
            conection3.Close();
            string errorMessages2 = "Error:" + e.Errors[0].Message;
            addlogs(errorMessages2);
            System.IO.StreamWriter arquivo4 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
            arquivo4.WriteLine(errorMessages2);
            arquivo4.Close();
            this.DialogResult = DialogResult.Cancel;
            this.Dispose();
            return;
         }
         Program.ENVIOUSUCESSO = 255;
         s.Dispose();


         this.ADDLOG("Fechando janela em 2 segundos, aguarde...");

         System.IO.StreamWriter arquivo9 = new System.IO.StreamWriter(@"c:\DordaVio Smartoffice\assinaxml.txt");
         arquivo9.WriteLine("ENVIOU SUCESSO");
         arquivo9.Close();
         addlogs("ENVIOU SUCESSO");
         this.timer2.Interval = 300;
         this.timer2.Enabled = true;

         return;
      }
      // Any other status is only displayed; no timer is started and no DialogResult is set.
      this.ADDLOG("ERRO");
      this.ADDLOG(retornoreceita.ToString());
   }
   /// <summary>
   /// Same execution as the one-argument UPDATEXMLSYNC, but it reports the outcome: false after
   /// writing an "ERRO:(MSXb)-" line to assinaxml.txt, true otherwise.
   /// </summary>
   public bool EXECODBC(string sqlstring)
   {
      addlogs("execodb:" + sqlstring);

      System.Data.Odbc.OdbcConnection myConnection = null;
      try
      {
         using (myConnection = new System.Data.Odbc.OdbcConnection(Program.DEFAULTDSN))
         {
            myConnection.Open();
            using (System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(sqlstring, myConnection))
            {
               cmd.ExecuteNonQuery();
            }
            myConnection.Close();
            myConnection.Dispose();
         }
      }
      catch (Exception e)
      {
         string erro = "ERRO:(MSXb)-" + e.Message.ToString();
         System.IO.StreamWriter arquivo6 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
         arquivo6.WriteLine(erro);
         arquivo6.Close();
         return false;
      }
      finally
      {
         if (myConnection != null)
         {
            myConnection.Close();
            myConnection.Dispose();
         }
      }

      return true;
   }
   /// <summary>
   /// Disposing components also disposes the three timers created on it, which stops any tick still
   /// pending.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      if (disposing && this.components != null)
      {
         this.components.Dispose();
      }
      base.Dispose(disposing);
   }

   /// <summary>
   /// Builds the layout and sets the timer intervals: timer1 10 ms, timer2 2000 ms, timer3 1000 ms.
   /// TopMost and ControlBox false keep the window in front, and the user cannot close it. Load is
   /// wired last, so Form1_Load runs only after every control exists.
   /// </summary>
   private void InitializeComponent()
   {
      this.components = new Container();
      this.progressBar1 = new ProgressBar();
      this.label1 = new Label();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.textBox1 = new TextBox();
      this.timer2 = new System.Windows.Forms.Timer(this.components);
      this.timer3 = new System.Windows.Forms.Timer(this.components);
      SuspendLayout();
      this.progressBar1.Location = new Point(117, 62);
      this.progressBar1.Margin = new Padding(4, 5, 4, 5);
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new Size(639, 68);
      this.progressBar1.TabIndex = 0;
      this.label1.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Bold, GraphicsUnit.Point, 0);
      this.label1.Location = new Point(117, 14);
      this.label1.Margin = new Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new Size(639, 43);
      this.label1.TabIndex = 1;
      this.label1.Text = "Aguarde, enviando NF-E...";
      this.label1.TextAlign = ContentAlignment.TopCenter;
      this.timer1.Interval = 10;
      this.timer1.Tick += new EventHandler(timer1_Tick);
      this.textBox1.Location = new Point(18, 138);
      this.textBox1.Margin = new Padding(4, 5, 4, 5);
      this.textBox1.Multiline = true;
      this.textBox1.Name = "textBox1";
      this.textBox1.ReadOnly = true;
      this.textBox1.Size = new Size(836, 227);
      this.textBox1.TabIndex = 2;
      this.textBox1.TabStop = false;
      this.timer2.Interval = 2000;
      this.timer2.Tick += new EventHandler(timer2_Tick);
      this.timer3.Interval = 1000;
      this.timer3.Tick += new EventHandler(timer3_Tick);
      base.AutoScaleDimensions = new SizeF(9f, 20f);
      base.AutoScaleMode = AutoScaleMode.Font;
      base.ClientSize = new Size(874, 386);
      base.ControlBox = false;
      base.Controls.Add(this.textBox1);
      base.Controls.Add(this.label1);
      base.Controls.Add(this.progressBar1);
      base.FormBorderStyle = FormBorderStyle.FixedSingle;
      base.Margin = new Padding(4, 5, 4, 5);
      base.MaximizeBox = false;
      base.MinimizeBox = false;
      base.Name = "Form1";
      base.SizeGripStyle = SizeGripStyle.Hide;
      base.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Envio de NF-E";
      base.TopMost = true;
      base.Load += new EventHandler(Form1_Load);

      ResumeLayout(false);
      PerformLayout();
   }
}
}
