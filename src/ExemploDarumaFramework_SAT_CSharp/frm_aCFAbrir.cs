/*
 * Collects a consumer CPF/CNPJ, name and address in three boxes and sends them to the library when
 * Enviar is clicked. The click handler calls the virtual Chamar, so a subclass that overrides it
 * changes which library function runs while reusing this layout, the boxes and the message
 * display. Empty boxes are passed on as empty strings.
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
    /// Form of the method aCFAbrir_SAT_Daruma: opens the receipt (cupom), optionally identifying the consumer.
    /// </summary>
    public class frm_aCFAbrir : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblCPF;
        /// <summary>
        /// Protected rather than private so that a subclass's Chamar can read the box.
        /// </summary>
        protected System.Windows.Forms.TextBox txtCPF;
        private System.Windows.Forms.Label lblNome;
        protected System.Windows.Forms.TextBox txtNome;
        private System.Windows.Forms.Label lblEndereco;
        protected System.Windows.Forms.TextBox txtEndereco;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_aCFAbrir()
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
            this.lblCPF = new System.Windows.Forms.Label();
            this.txtCPF = new System.Windows.Forms.TextBox();
            this.lblNome = new System.Windows.Forms.Label();
            this.txtNome = new System.Windows.Forms.TextBox();
            this.lblEndereco = new System.Windows.Forms.Label();
            this.txtEndereco = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblCPF
            this.lblCPF.AutoSize = true;
            this.lblCPF.Location = new System.Drawing.Point(12, 15);
            this.lblCPF.Name = "lblCPF";
            this.lblCPF.Text = "CPF/CNPJ:";
            // txtCPF
            this.txtCPF.Location = new System.Drawing.Point(130, 12);
            this.txtCPF.Name = "txtCPF";
            this.txtCPF.Size = new System.Drawing.Size(238, 20);
            this.txtCPF.TabIndex = 0;
            this.txtCPF.Text = "";
            // lblNome
            this.lblNome.AutoSize = true;
            this.lblNome.Location = new System.Drawing.Point(12, 45);
            this.lblNome.Name = "lblNome";
            this.lblNome.Text = "Nome:";
            // txtNome
            this.txtNome.Location = new System.Drawing.Point(130, 42);
            this.txtNome.Name = "txtNome";
            this.txtNome.Size = new System.Drawing.Size(238, 20);
            this.txtNome.TabIndex = 1;
            this.txtNome.Text = "";
            // lblEndereco
            this.lblEndereco.AutoSize = true;
            this.lblEndereco.Location = new System.Drawing.Point(12, 75);
            this.lblEndereco.Name = "lblEndereco";
            this.lblEndereco.Text = "Endereço:";
            // txtEndereco
            this.txtEndereco.Location = new System.Drawing.Point(130, 72);
            this.txtEndereco.Name = "txtEndereco";
            this.txtEndereco.Size = new System.Drawing.Size(238, 20);
            this.txtEndereco.TabIndex = 2;
            this.txtEndereco.Text = "";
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
            // frm_aCFAbrir
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 148);
            this.Controls.Add(this.lblCPF);
            this.Controls.Add(this.txtCPF);
            this.Controls.Add(this.lblNome);
            this.Controls.Add(this.txtNome);
            this.Controls.Add(this.lblEndereco);
            this.Controls.Add(this.txtEndereco);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_aCFAbrir";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método aCFAbrir_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // An override of Chamar runs here in place of the base call, and its code still goes
            // through TrataRetorno.
            int iRetorno = Chamar();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        /// <summary>
        /// Makes the library call with the values of the boxes; the forms derived from this one
        /// make their own call with the same values.
        /// </summary>
        protected virtual int Chamar()
        {
            return Declaracoes.aCFAbrir_SAT_Daruma(txtCPF.Text, txtNome.Text, txtEndereco.Text);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
