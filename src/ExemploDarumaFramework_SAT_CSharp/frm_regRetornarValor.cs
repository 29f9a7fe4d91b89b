/*
 * Reads one configuration key. The key typed in the box and a 1000-character buffer go to the
 * library, then the return code and the buffer text are shown in two boxes. It reads the same
 * default key, EMIT\CNPJ, that the key-writing form writes.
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
    /// Form of the method regRetornarValor_SAT_Daruma: reads one configuration key.
    /// </summary>
    public class frm_regRetornarValor : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblChave;
        private System.Windows.Forms.TextBox txtChave;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_regRetornarValor()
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
            this.lblChave = new System.Windows.Forms.Label();
            this.txtChave = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblChave
            this.lblChave.AutoSize = true;
            this.lblChave.Location = new System.Drawing.Point(12, 15);
            this.lblChave.Name = "lblChave";
            this.lblChave.Text = "Chave:";
            // txtChave
            this.txtChave.Location = new System.Drawing.Point(130, 12);
            this.txtChave.Name = "txtChave";
            this.txtChave.Size = new System.Drawing.Size(238, 20);
            this.txtChave.TabIndex = 0;
            this.txtChave.Text = "EMIT\\CNPJ";
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(158, 48);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(100, 28);
            this.btnEnviar.TabIndex = 1;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(268, 48);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 2;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_regRetornarValor
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 88);
            this.Controls.Add(this.lblChave);
            this.Controls.Add(this.txtChave);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_regRetornarValor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método regRetornarValor_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The library writes its answer into the 1000-character buffer; the return code and the
        /// buffer are shown in two boxes, the buffer even when the code signals failure.
        /// </summary>
        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // A new buffer is made on each click, so an answer from an earlier key never carries
            // over into this one.
            StringBuilder strValor = new StringBuilder(1000);
            int iRetorno = Declaracoes.regRetornarValor_SAT_Daruma(txtChave.Text, strValor);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
            // This shows second, after the code message is dismissed; if the library writes
            // nothing, the box is empty.
            MessageBox.Show(strValor.ToString(), "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
