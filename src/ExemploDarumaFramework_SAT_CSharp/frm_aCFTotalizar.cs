/*
 * Sends a discount or surcharge type and value to the library's totalling call, prefilled with
 * "D$" and "0,00". Enviar runs the virtual Chamar and shows its code through TrataRetorno; an
 * override keeps the boxes and the display but changes the call. The texts are passed as typed,
 * without checks.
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
    /// Form of the method aCFTotalizar_SAT_Daruma: totals the receipt with an optional discount or surcharge.
    /// </summary>
    public class frm_aCFTotalizar : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblTipoDescAcresc;
        /// <summary>
        /// Protected so that an overriding Chamar can read it.
        /// </summary>
        protected System.Windows.Forms.TextBox txtTipoDescAcresc;
        private System.Windows.Forms.Label lblValorDescAcresc;
        protected System.Windows.Forms.TextBox txtValorDescAcresc;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_aCFTotalizar()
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
            this.lblTipoDescAcresc = new System.Windows.Forms.Label();
            this.txtTipoDescAcresc = new System.Windows.Forms.TextBox();
            this.lblValorDescAcresc = new System.Windows.Forms.Label();
            this.txtValorDescAcresc = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblTipoDescAcresc
            this.lblTipoDescAcresc.AutoSize = true;
            this.lblTipoDescAcresc.Location = new System.Drawing.Point(12, 15);
            this.lblTipoDescAcresc.Name = "lblTipoDescAcresc";
            this.lblTipoDescAcresc.Text = "Tipo Desc/Acresc:";
            // txtTipoDescAcresc
            this.txtTipoDescAcresc.Location = new System.Drawing.Point(130, 12);
            this.txtTipoDescAcresc.Name = "txtTipoDescAcresc";
            this.txtTipoDescAcresc.Size = new System.Drawing.Size(238, 20);
            this.txtTipoDescAcresc.TabIndex = 0;
            this.txtTipoDescAcresc.Text = "D$";
            // lblValorDescAcresc
            this.lblValorDescAcresc.AutoSize = true;
            this.lblValorDescAcresc.Location = new System.Drawing.Point(12, 45);
            this.lblValorDescAcresc.Name = "lblValorDescAcresc";
            this.lblValorDescAcresc.Text = "Valor Desc/Acresc:";
            // txtValorDescAcresc
            this.txtValorDescAcresc.Location = new System.Drawing.Point(130, 42);
            this.txtValorDescAcresc.Name = "txtValorDescAcresc";
            this.txtValorDescAcresc.Size = new System.Drawing.Size(238, 20);
            this.txtValorDescAcresc.TabIndex = 1;
            this.txtValorDescAcresc.Text = "0,00";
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
            // frm_aCFTotalizar
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 118);
            this.Controls.Add(this.lblTipoDescAcresc);
            this.Controls.Add(this.txtTipoDescAcresc);
            this.Controls.Add(this.lblValorDescAcresc);
            this.Controls.Add(this.txtValorDescAcresc);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_aCFTotalizar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método aCFTotalizar_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // Each click is an independent call, so pressing Enviar twice sends the totalling
            // twice and shows each result.
            int iRetorno = Chamar();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        /// <summary>
        /// Makes the library call with the values of the boxes; the forms derived from this one
        /// make their own call with the same values.
        /// </summary>
        protected virtual int Chamar()
        {
            // Type first, value second, matching the parameter order of the declaration.
            return Declaracoes.aCFTotalizar_SAT_Daruma(txtTipoDescAcresc.Text, txtValorDescAcresc.Text);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
