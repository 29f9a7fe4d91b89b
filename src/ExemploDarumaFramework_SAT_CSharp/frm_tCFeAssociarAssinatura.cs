/*
 * Associates the AC signature. The XML fragment typed in the multiline box goes to the library as
 * one string on Enviar, and the return code is shown. Fechar or Esc closes the form.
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
    /// Form of the method tCFeAssociarAssinatura_SAT_Daruma: associates the AC signature (cnpjEmit, cnpjIdent and signAC elements).
    /// </summary>
    public class frm_tCFeAssociarAssinatura : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblDados;
        /// <summary>
        /// The box is multiline without AcceptsReturn, so Enter still triggers Enviar instead of
        /// adding a line break; the text is sent as typed, with no XML check.
        /// </summary>
        private System.Windows.Forms.TextBox txtDados;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_tCFeAssociarAssinatura()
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
            this.lblDados = new System.Windows.Forms.Label();
            this.txtDados = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblDados
            this.lblDados.AutoSize = true;
            this.lblDados.Location = new System.Drawing.Point(12, 15);
            this.lblDados.Name = "lblDados";
            this.lblDados.Text = "Dados (XML):";
            // txtDados
            this.txtDados.Location = new System.Drawing.Point(130, 12);
            this.txtDados.Multiline = true;
            this.txtDados.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDados.Name = "txtDados";
            this.txtDados.Size = new System.Drawing.Size(328, 80);
            this.txtDados.TabIndex = 0;
            this.txtDados.Text = "<cnpjEmit>11111111111111</cnpjEmit><cnpjIdent>11111111111111</cnpjIdent><signAC>"
                + "11111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111111"
                + "2222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111"
                + "11122222222222222111111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111"
                + "</signAC>";
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(248, 108);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(100, 28);
            this.btnEnviar.TabIndex = 1;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(358, 108);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 2;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_tCFeAssociarAssinatura
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(470, 148);
            this.Controls.Add(this.lblDados);
            this.Controls.Add(this.txtDados);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_tCFeAssociarAssinatura";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método tCFeAssociarAssinatura_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // The whole box text goes as one argument, including any line breaks pasted into it.
            int iRetorno = Declaracoes.tCFeAssociarAssinatura_SAT_Daruma(txtDados.Text);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
