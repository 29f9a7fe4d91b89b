/*
 * Reads one field of the SAT status. The index typed in the box and a buffer go to the library,
 * then the return code and the buffer text are shown one after the other. The call sits in the
 * virtual Chamar, so derived forms keep the buffer, the two messages and the layout and change
 * only which library function runs.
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
    /// Form of the method rConsultaStatusEspecifico_SAT_Daruma: reads one field of the SAT status.
    /// </summary>
    public class frm_rConsultarStatusEspecifico : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblIndice;
        /// <summary>
        /// This is protected so that overrides of Chamar in derived forms can read the same index.
        /// </summary>
        protected System.Windows.Forms.TextBox txtIndice;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_rConsultarStatusEspecifico()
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
            this.lblIndice = new System.Windows.Forms.Label();
            this.txtIndice = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblIndice
            this.lblIndice.AutoSize = true;
            this.lblIndice.Location = new System.Drawing.Point(12, 15);
            this.lblIndice.Name = "lblIndice";
            this.lblIndice.Text = "Índice:";
            // txtIndice
            this.txtIndice.Location = new System.Drawing.Point(130, 12);
            this.txtIndice.Name = "txtIndice";
            this.txtIndice.Size = new System.Drawing.Size(238, 20);
            this.txtIndice.TabIndex = 0;
            this.txtIndice.Text = "1";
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
            // frm_rConsultarStatusEspecifico
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 88);
            this.Controls.Add(this.lblIndice);
            this.Controls.Add(this.txtIndice);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_rConsultarStatusEspecifico";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método rConsultaStatusEspecifico_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The library writes its answer into the 256-character buffer; the return code and the
        /// buffer are shown in two boxes, the buffer even when the code signals failure.
        /// </summary>
        private void btnEnviar_Click(object sender, EventArgs e)
        {
            StringBuilder strRetorno = new StringBuilder(256);
            int iRetorno = Chamar(strRetorno);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
            // This shows after the code message, so the user dismisses the code first; a buffer
            // left untouched shows as an empty box.
            MessageBox.Show(strRetorno.ToString(), "Daruma DLL Framework");
        }

        /// <summary>
        /// Makes the library call with the values of the boxes; the forms derived from this one
        /// make their own call with the same values.
        /// </summary>
        protected virtual int Chamar(StringBuilder strRetorno)
        {
            // The index goes as text with no parsing, so an empty box reaches the library as it
            // is.
            return Declaracoes.rConsultaStatusEspecifico_SAT_Daruma(txtIndice.Text, strRetorno);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
