/*
 * Validates an XML file against an XSD when the form loads and shows each step in a read-only text
 * box. Validar_Load picks the path: it either returns OK at once or runs validaXML on the file
 * named by Program.GLOBALNAME. A validating reader streams the file and calls
 * reader_ValidationEventHandler for each schema violation; that handler sets the static ERROS flag
 * and reports the message through GOADD, which appends it to both a log file and the text box.
 * After the read, validaXML writes a result file and sets DialogResult. On error it also shows a
 * hint and calls GOLOGERROR, which leaves queued SQL records as text files through DOASYNCFILE.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace AssinaXML
{
    public partial class Validar : Form
    {
        public Validar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Zero means no schema violation has been reported, and the validation handler sets it to
        /// 255. Being static, its value is shared by every Validar instance in the process.
        /// </summary>
        public static int ERROS = 0;

        public void LOADTIPODENFE()
        {

        }

        /// <summary>
        /// The two GOADD calls come first, so the log and the text box record the start and the
        /// file name even when validation is skipped.
        /// </summary>
        private void Validar_Load(object sender, EventArgs e)
        {
            GOADD("Iniciando validação...");
            GOADD(Program.GLOBALNAME);
            LOADTIPODENFE();
            // A VALIDARSAT value of 255 skips schema validation entirely and reports OK.
            if (Program.VALIDARSAT == 255)
            {

                DialogResult = System.Windows.Forms.DialogResult.OK;
                return;
            }

            // validaXML sets DialogResult itself. When MODONFE is 3, that result stands. Otherwise
            // the next lines replace it with Cancel and close the form, whatever the validation
            // found.
            validaXML(Program.GLOBALNAME, @"c:\dordavio smartoffice\PL_009g\nfe_v4.00.xsd");
            if(Program.MODONFE==3)
            {
                return;
            }

            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();

        }


        /// <summary>
        /// Adds the same schema file under one of three target namespaces, chosen by MODELONFS and
        /// then CIDADEPADRAONFS. Unlike validaXML, it writes no result file and sends no error log.
        /// </summary>
        public  int validaXML2(string _arquivo, string _schema) 
        {
            XmlValidatingReader myReader = new XmlValidatingReader(new XmlTextReader(new StreamReader(_arquivo)));
            XmlSchemaCollection myschema = new XmlSchemaCollection();
            if (Program.MODELONFS == 0)
            {
                GOADD("Validando NFSe 1.0");
                if (Program.CIDADEPADRAONFS == "4106902")
                {
                    myschema.Add("http://isscuritiba.curitiba.pr.gov.br/iss/nfse.xsd", _schema);
                }
                else
                {
                    myschema.Add("http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", _schema);
                }
            }
            else
            {
                GOADD("Validando NFSe 2.0");
                myschema.Add("http://www.abrasf.org.br/nfse.xsd", _schema);

            }
            myReader.Schemas.Add(myschema);

            Console.Write("Início da validação…\n");
            myReader.ValidationEventHandler +=
            new ValidationEventHandler(reader_ValidationEventHandler);
            while (myReader.Read()) ;
            myReader.Close();
            GOADD("Fim de validação");
            Console.ReadLine();
            if (ERROS == 0)
            {
                GOADD("Sem erros encontrados.");
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                GOADD("Erros encontrados.");
                button1.Visible = true;
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            return 0;
        }

        /// <summary>
        /// Validates against the given XSD under a single namespace. It reports the outcome through
        /// the text box, the result file and DialogResult rather than through its return value,
        /// which is always 0.
        /// </summary>
        public int validaXML(string _arquivo, string _schema)
        {
            XmlValidatingReader myReader = new XmlValidatingReader(new XmlTextReader(new StreamReader(_arquivo)));
            XmlSchemaCollection myschema = new XmlSchemaCollection();
            myschema.Add("http://www.portalfiscal.inf.br/nfe", _schema);
            myReader.Schemas.Add(myschema);

            Console.Write("Início da validação…\n");
            myReader.ValidationEventHandler +=
            new ValidationEventHandler(reader_ValidationEventHandler);
            while (myReader.Read()) ;
            myReader.Close();
            Console.ReadLine();
            if (ERROS == 0)
            {
                GOADD("Sem erros encontrados.");

                // StreamWriter with a path overwrites the file, so the file holds only the outcome
                // of the latest validation.
                System.IO.StreamWriter file3 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
                file3.WriteLine("VALIDACAO COMPLETA SEM ERROS");
                file3.Close();

                DialogResult = System.Windows.Forms.DialogResult.OK;

            }
            else
            {
                this.Text = "";
                label1.Text = "Erros foram encontrados, processo de emissão cancelado!";
                button1.Visible = true;

                System.IO.StreamWriter file3 = new System.IO.StreamWriter(@"c:\dordavio smartoffice\assinaxml.txt");
                // The file receives the whole text box, meaning every GOADD line, including each
                // formatted validation error.
                file3.WriteLine(textBox1.Text);
                file3.Close();

                string temp00 = textBox1.Text;
                string xmlteste = "";
                try
                {
                    // If the file can't be read, the exception is swallowed and an empty XML
                    // string is still passed to GOLOGERROR.
                    xmlteste = System.IO.File.ReadAllText(_arquivo);
                }
                catch (Exception ex) { }
                GOLOGERROR(xmlteste, temp00);
                // The text box always starts with "Iniciando validação...", so any real match has
                // an index above 0. The checks run in order and each overwrites label2, so the
                // last match wins. For example, errors naming both nfe:NCM and nfe:nro show the
                // address-number message.
                if (temp00.IndexOf("nfe:NCM") > 0)
                {
                    label2.Text = "O NCM de seu produto é invalido. Abra o cadastro e altere.";
                }
                if (temp00.IndexOf("nfe:xBairro") > 0)
                {
                    label2.Text = "Bairro do seu cliente ou da sua empresa invalido. Abra o cadastro e altere.";
                }
                if (temp00.IndexOf("nfe:nro") > 0)
                {
                    label2.Text = "Número do endereço do seu cliente ou da sua empresa invalido. Abra o cadastro e altere.";
                }
            }
            return 0;
        }
        public void reader_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            ERROS = 255;

            // Builds a line/column/message block for the text box, for example "Linha:12 Coluna:5"
            // followed by the exception text.
            string rotinatemp=String.Format("Erro tecnico:\r\nLinha:{0} Coluna:{1}\r\nErro:{2}", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message);
            GOADD(rotinatemp);
            Console.WriteLine("\rLinha:{0} Coluna:{1} Erro:{2}\r", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
        /// becomes O''Neil. A null input returns null.
        /// </summary>
        private static string ESCAPASQL(string valor)
        {
            if (valor == null)
            {
                return null;
            }
            return valor.Replace("'", "''");
        }

        /// <summary>
        /// Collects the machine name, sale GUID, matrix and cashier values from the registry, plus
        /// the series file, the log file and the error text. It builds a LOGSERROS insert from them
        /// and queues two SINCRONIZACAO records: the insert itself and the raw XML tagged with
        /// STOREXML and the uuid.
        /// </summary>
        public void GOLOGERROR(string xmlcupom, string outros2)
        {
            DateTime mydate = DateTime.Now;
            string datahoraprocessamento = mydate.ToString("yyyy-MM-dd HH:mm:ss").ToString();
            // CreateSubKey opens the key if it exists or creates it. Missing values come back as
            // null, which ESCAPASQL passes through unchanged.
            RegistryKey chave = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft");
            string computador = (string)chave.GetValue("COMPUTERNAME"); // nome do computador
            string uuid = (string)chave.GetValue("guiddavenda"); // uuid do computador
            string serie = "";
            string caminhotemp = "C:\\Dordavio smartoffice\\serie.txt";
            if (File.Exists(caminhotemp))
            {
                serie = File.ReadAllText(caminhotemp);
            }

            string tipo = "ERRO"; // SEFAZ ou ERRO
            string canalofvendas = "PDV WINDOWS BALCAO ASSINAXML";   // ficha verde ou nfce ou etc
            string funcao = "TENTATIVA VALIDACAO XML"; // EM QUAL FUNCAO O ERRO OCORREU

            string errotemp = "";
            caminhotemp = "C:\\Dordavio smartoffice\\0logs.txt";
            if (File.Exists(caminhotemp))
            {
                errotemp = File.ReadAllText(caminhotemp);
            }
            // Quotes, backslashes and NUL characters are removed from the log and error text
            // rather than escaped with ESCAPASQL.
            errotemp = errotemp.Replace("'", "");
            errotemp = errotemp.Replace("\"", "");
            errotemp = errotemp.Replace("\\", "");
            errotemp = errotemp.Replace("\0", "");
            outros2 = outros2.Replace("'", "");
            outros2 = outros2.Replace("\"", "");
            outros2 = outros2.Replace("\\", "");
            outros2 = outros2.Replace("\0", "");

            string matriznf = (string)chave.GetValue("SVWEB");
            string caixadavenda = (string)chave.GetValue("CAIXAUSER");
            chave.Close();
            string dadostecinicos = xmlcupom;
            // montar sql direto proibido, utilizar servidor
            string sql = "";
            sql = string.Format("INSERT INTO LOGSERROS (matriz,canal,funcao,dadostecnicos,uuid,outros2,datahoraprocessamento,caixa,serienota,tipo,usuario)  VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')",
                            ESCAPASQL(matriznf), canalofvendas, funcao, errotemp, ESCAPASQL(uuid), outros2, datahoraprocessamento, ESCAPASQL(computador), ESCAPASQL(serie), tipo, ESCAPASQL(caixadavenda));

            // Base64 output uses only letters, digits, '+', '/' and '=', so the encoded statement
            // fits inside the quoted literal with no escaping.
            string sqlenvio = Convert.ToBase64String(Encoding.UTF8.GetBytes(sql));
            string sqlexecutar = string.Format("INSERT INTO SINCRONIZACAO (SQL,outrainfo) VALUES('{0}','{1}')", sqlenvio, "");
            DOASYNCFILE(sqlexecutar);


            sqlenvio = Convert.ToBase64String(Encoding.UTF8.GetBytes(dadostecinicos));
            sqlexecutar = string.Format("INSERT INTO SINCRONIZACAO (SQL,outrainfo) VALUES('STOREXML:{0}|{1}','{2}')", ESCAPASQL(uuid), sqlenvio, "");
            DOASYNCFILE(sqlexecutar);

        }

        /// <summary>
        /// Writes one statement per file. The name combines a second-precision timestamp with a new
        /// GUID, so two calls in the same second still get distinct names. Any exception, such as a
        /// missing folder, is swallowed and that record is not written.
        /// </summary>
        private void DOASYNCFILE(string sql)
        {
            try
            {
                string pastaasync = "C:\\dordavio smartoffice\\asyncinfo\\";
                DateTime agora = DateTime.Now;
                string datahora = agora.ToString("yyyy-MM-dd HHmmss").ToString();
                File.WriteAllText(pastaasync + datahora + "_" + Guid.NewGuid().ToString() + "_URGENTE_" + ".txt", sql);
            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// This is the same log file that GOLOGERROR reads, so the error record includes every
        /// message added during this run. Write failures are ignored.
        /// </summary>
        private static void addlogs(string ole)
        {
            try
            {
                using (StreamWriter w = File.AppendText(@"c:\Dordavio Smartoffice\0logs.txt"))
                {
                    w.WriteLine(ole);
                }
            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// Writes to the log file before the text box, so the file keeps the message even though
        /// the box only shows it.
        /// </summary>
        public void GOADD(string ts)
        {

            addlogs(ts);
            string temp = textBox1.Text;
            string temp2 = ts + "\r\n";

            temp = temp + temp2;
            textBox1.Text = temp;

        }

        /// <summary>
        /// On a modal form, setting DialogResult closes it and returns Cancel to the caller.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }


        public int validaXMLSAT(string _arquivo, string _schema)
        {
            return 0;
        }
    }
}
