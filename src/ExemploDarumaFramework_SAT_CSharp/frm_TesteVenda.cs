/*
 * Runs one scripted sale on the device by calling the emission functions in order and reporting
 * each result. Every call goes through RegistrarPasso, which logs the translated code and returns
 * true only for 1. The bOk flag then gates every later call, so a failure leaves the remaining
 * steps unrun and the receipt in whatever phase it reached. The full log is finally shown in a
 * message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Emits a whole test receipt: open, two items, total, payment and closing. Each step's result
    /// is listed in txtResultado and the sequence stops at the first step that does not return 1.
    /// </summary>
    public class frm_TesteVenda : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblResultado;
        private System.Windows.Forms.TextBox txtResultado;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_TesteVenda()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblResultado = new System.Windows.Forms.Label();
            this.txtResultado = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblResultado
            this.lblResultado.AutoSize = true;
            this.lblResultado.Location = new System.Drawing.Point(12, 12);
            this.lblResultado.Name = "lblResultado";
            this.lblResultado.Text = "Resultado:";
            // txtResultado
            this.txtResultado.Location = new System.Drawing.Point(12, 32);
            this.txtResultado.Multiline = true;
            this.txtResultado.Name = "txtResultado";
            this.txtResultado.ReadOnly = true;
            this.txtResultado.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResultado.Size = new System.Drawing.Size(456, 170);
            this.txtResultado.TabIndex = 2;
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(218, 214);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(140, 28);
            this.btnEnviar.TabIndex = 0;
            this.btnEnviar.Text = "Emitir Cupom Teste";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(368, 214);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 1;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_TesteVenda
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(480, 254);
            this.Controls.Add(this.lblResultado);
            this.Controls.Add(this.txtResultado);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_TesteVenda";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Emissão Cupom Teste";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Appends "step: message" to the report and tells whether the step succeeded (return 1).
        /// </summary>
        private bool RegistrarPasso(string strPasso, int iRetorno)
        {
            // TrataRetorno supplies the text, so the log shows both the code and its meaning, one
            // step per line.
            txtResultado.AppendText(strPasso + ": " + Declaracoes.TrataRetorno(iRetorno) + Environment.NewLine);
            return iRetorno == 1;
        }

        /// <summary>
        /// Items total 10,00 + 2 x 5,50 = 21,00; the payment of 50,00 covers it with change.
        /// </summary>
        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // Clearing first makes the report, and the message box at the end, cover this run
            // only.
            txtResultado.Clear();
            // All three consumer fields are sent as empty strings.
            bool bOk = RegistrarPasso("aCFAbrir_SAT_Daruma", Declaracoes.aCFAbrir_SAT_Daruma("", "", ""));
            if (bOk)
            {
                // 1,000 x 10,00 = 10,00, with a zero D$ discount.
                bOk = RegistrarPasso("aCFVender_SAT_Daruma (item 1)", Declaracoes.aCFVender_SAT_Daruma("F1", "1,000", "10,00", "D$", "0,00", "7891234567895", "UN", "Produto Teste 1"));
            }
            if (bOk)
            {
                // 2,000 x 5,50 = 11,00, which brings the items to 21,00.
                bOk = RegistrarPasso("aCFVender_SAT_Daruma (item 2)", Declaracoes.aCFVender_SAT_Daruma("F1", "2,000", "5,50", "D$", "0,00", "7891234567901", "UN", "Produto Teste 2"));
            }
            if (bOk)
            {
                bOk = RegistrarPasso("aCFTotalizar_SAT_Daruma", Declaracoes.aCFTotalizar_SAT_Daruma("D$", "0,00"));
            }
            if (bOk)
            {
                // 50,00 against the 21,00 total leaves 29,00 as change.
                bOk = RegistrarPasso("aCFEfetuarPagamento_SAT_Daruma", Declaracoes.aCFEfetuarPagamento_SAT_Daruma("Dinheiro", "50,00"));
            }
            if (bOk)
            {
                // The last step's result is logged but not stored, since nothing follows it.
                RegistrarPasso("tCFEncerrar_SAT_Daruma", Declaracoes.tCFEncerrar_SAT_Daruma("Obrigado, volte sempre! Cupom de teste."));
            }
            // Shown even when a step failed, so the log reveals where the sequence stopped.
            MessageBox.Show(txtResultado.Text, "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
