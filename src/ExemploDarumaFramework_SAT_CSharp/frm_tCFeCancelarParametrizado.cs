/*
 * A fixed-size dialog that reads an access key, a CPF/CNPJ and a name. On Enviar or the Enter key
 * it passes the three texts to Declaracoes.tCFeCancelarParametrizado_SAT_Daruma, then shows the
 * text that Declaracoes.TrataRetorno gives for the int result. Fechar or Escape closes it.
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
    /// Form of the method tCFeCancelarParametrizado_SAT_Daruma: cancels the last CF-e identified by its access key.
    /// </summary>
    public class frm_tCFeCancelarParametrizado : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblChaveAcesso;
        private System.Windows.Forms.TextBox txtChaveAcesso;
        private System.Windows.Forms.Label lblCPF;
        private System.Windows.Forms.TextBox txtCPF;
        private System.Windows.Forms.Label lblNome;
        private System.Windows.Forms.TextBox txtNome;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_tCFeCancelarParametrizado()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this form, so it stays null and only base.Dispose
            // runs, which also disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblChaveAcesso = new System.Windows.Forms.Label();
            this.txtChaveAcesso = new System.Windows.Forms.TextBox();
            this.lblCPF = new System.Windows.Forms.Label();
            this.txtCPF = new System.Windows.Forms.TextBox();
            this.lblNome = new System.Windows.Forms.Label();
            this.txtNome = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblChaveAcesso
            this.lblChaveAcesso.AutoSize = true;
            this.lblChaveAcesso.Location = new System.Drawing.Point(12, 15);
            this.lblChaveAcesso.Name = "lblChaveAcesso";
            this.lblChaveAcesso.Text = "Chave de Acesso:";
            // txtChaveAcesso
            this.txtChaveAcesso.Location = new System.Drawing.Point(130, 12);
            this.txtChaveAcesso.Name = "txtChaveAcesso";
            this.txtChaveAcesso.Size = new System.Drawing.Size(238, 20);
            this.txtChaveAcesso.TabIndex = 0;
            this.txtChaveAcesso.Text = "";
            // lblCPF
            this.lblCPF.AutoSize = true;
            this.lblCPF.Location = new System.Drawing.Point(12, 45);
            this.lblCPF.Name = "lblCPF";
            this.lblCPF.Text = "CPF/CNPJ:";
            // txtCPF
            this.txtCPF.Location = new System.Drawing.Point(130, 42);
            this.txtCPF.Name = "txtCPF";
            this.txtCPF.Size = new System.Drawing.Size(238, 20);
            this.txtCPF.TabIndex = 1;
            this.txtCPF.Text = "";
            // lblNome
            this.lblNome.AutoSize = true;
            this.lblNome.Location = new System.Drawing.Point(12, 75);
            this.lblNome.Name = "lblNome";
            this.lblNome.Text = "Nome:";
            // txtNome
            this.txtNome.Location = new System.Drawing.Point(130, 72);
            this.txtNome.Name = "txtNome";
            this.txtNome.Size = new System.Drawing.Size(238, 20);
            this.txtNome.TabIndex = 2;
            this.txtNome.Text = "";
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(158, 108);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(100, 28);
            this.btnEnviar.TabIndex = 3;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(268, 108);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 4;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_tCFeCancelarParametrizado
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 148);
            this.Controls.Add(this.lblChaveAcesso);
            this.Controls.Add(this.txtChaveAcesso);
            this.Controls.Add(this.lblCPF);
            this.Controls.Add(this.txtCPF);
            this.Controls.Add(this.lblNome);
            this.Controls.Add(this.txtNome);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_tCFeCancelarParametrizado";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método tCFeCancelarParametrizado_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // The fields go as typed; nothing here checks for empty or malformed values.
            int iRetorno = Declaracoes.tCFeCancelarParametrizado_SAT_Daruma(txtChaveAcesso.Text, txtCPF.Text, txtNome.Text);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
