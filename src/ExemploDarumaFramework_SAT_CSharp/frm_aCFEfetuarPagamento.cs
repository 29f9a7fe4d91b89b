/*
 * Takes a payment form and amount as text, prefilled with "Dinheiro" and "10,00", and passes them
 * unchanged to the library on Enviar. The click handler goes through the virtual Chamar and shows
 * the translated code, so an override only swaps the call. Nothing is parsed here: the amount
 * keeps its comma decimal and the library judges it.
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
    /// Form of the method aCFEfetuarPagamento_SAT_Daruma: registers a payment of the totalled receipt.
    /// </summary>
    public class frm_aCFEfetuarPagamento : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblFormaPgto;
        /// <summary>
        /// Protected so that an overriding Chamar can read it.
        /// </summary>
        protected System.Windows.Forms.TextBox txtFormaPgto;
        private System.Windows.Forms.Label lblValor;
        protected System.Windows.Forms.TextBox txtValor;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_aCFEfetuarPagamento()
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
            this.lblFormaPgto = new System.Windows.Forms.Label();
            this.txtFormaPgto = new System.Windows.Forms.TextBox();
            this.lblValor = new System.Windows.Forms.Label();
            this.txtValor = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblFormaPgto
            this.lblFormaPgto.AutoSize = true;
            this.lblFormaPgto.Location = new System.Drawing.Point(12, 15);
            this.lblFormaPgto.Name = "lblFormaPgto";
            this.lblFormaPgto.Text = "Forma de Pagamento:";
            // txtFormaPgto
            this.txtFormaPgto.Location = new System.Drawing.Point(130, 12);
            this.txtFormaPgto.Name = "txtFormaPgto";
            this.txtFormaPgto.Size = new System.Drawing.Size(238, 20);
            this.txtFormaPgto.TabIndex = 0;
            this.txtFormaPgto.Text = "Dinheiro";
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
            this.txtValor.Text = "10,00";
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
            // frm_aCFEfetuarPagamento
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 118);
            this.Controls.Add(this.lblFormaPgto);
            this.Controls.Add(this.txtFormaPgto);
            this.Controls.Add(this.lblValor);
            this.Controls.Add(this.txtValor);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_aCFEfetuarPagamento";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método aCFEfetuarPagamento_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // Only the message is shown; the code is not kept, so the form holds no state between
            // clicks.
            int iRetorno = Chamar();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        /// <summary>
        /// Makes the library call with the values of the boxes; the forms derived from this one
        /// make their own call with the same values.
        /// </summary>
        protected virtual int Chamar()
        {
            return Declaracoes.aCFEfetuarPagamento_SAT_Daruma(txtFormaPgto.Text, txtValor.Text);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
