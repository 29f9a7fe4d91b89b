/*
 * Writes one configuration key. The key and value typed in the two boxes go to the library as text
 * on Enviar or Enter. Only the return code is shown, so the form gives no readback of the stored
 * value.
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
    /// Form of the method regAlterarValor_SAT_Daruma: writes one configuration key.
    /// </summary>
    public class frm_regAlterarValor : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblChave;
        private System.Windows.Forms.TextBox txtChave;
        private System.Windows.Forms.Label lblValor;
        private System.Windows.Forms.TextBox txtValor;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_regAlterarValor()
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
            this.lblValor = new System.Windows.Forms.Label();
            this.txtValor = new System.Windows.Forms.TextBox();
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
            // lblValor
            this.lblValor.AutoSize = true;
            this.lblValor.Location = new System.Drawing.Point(12, 45);
            this.lblValor.Name = "lblValor";
            this.lblValor.Text = "Valor:";
            // txtValor
            this.txtValor.Location = new System.Drawing.Point(130, 42);
            this.txtValor.Name = "txtValor";
            this.txtValor.Size = new System.Drawing.Size(238, 20);
            this.txtValor.TabIndex = 1;
            this.txtValor.Text = "11111111111111";
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(158, 78);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(100, 28);
            this.btnEnviar.TabIndex = 2;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(268, 78);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 3;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_regAlterarValor
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 118);
            this.Controls.Add(this.lblChave);
            this.Controls.Add(this.txtChave);
            this.Controls.Add(this.lblValor);
            this.Controls.Add(this.txtValor);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_regAlterarValor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método regAlterarValor_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // Neither box is checked, so an empty key or value reaches the library as it is; the
            // escaped backslash in the default key gives the text EMIT\CNPJ.
            int iRetorno = Declaracoes.regAlterarValor_SAT_Daruma(txtChave.Text, txtValor.Text);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
