/*
 * Cancels one item of the open CF-e. The item number typed in the box is sent to the library as
 * text when the user clicks Enviar or presses Enter, and the return code is shown as a message.
 * Fechar or Esc closes the form.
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
    /// Form of the method aCFeCancelarItem_SAT_Daruma: cancels an item of the open CF-e by its number.
    /// </summary>
    public class frm_aCFeCancelarItem : Form
    {
        /// <summary>
        /// This stays null in this form, so Dispose skips it and only the base form's disposal
        /// runs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblNumeroItem;
        private System.Windows.Forms.TextBox txtNumeroItem;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_aCFeCancelarItem()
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
            this.lblNumeroItem = new System.Windows.Forms.Label();
            this.txtNumeroItem = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblNumeroItem
            this.lblNumeroItem.AutoSize = true;
            this.lblNumeroItem.Location = new System.Drawing.Point(12, 15);
            this.lblNumeroItem.Name = "lblNumeroItem";
            this.lblNumeroItem.Text = "Número do Item:";
            // txtNumeroItem
            this.txtNumeroItem.Location = new System.Drawing.Point(130, 12);
            this.txtNumeroItem.Name = "txtNumeroItem";
            this.txtNumeroItem.Size = new System.Drawing.Size(238, 20);
            this.txtNumeroItem.TabIndex = 0;
            this.txtNumeroItem.Text = "1";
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
            // frm_aCFeCancelarItem
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 88);
            this.Controls.Add(this.lblNumeroItem);
            this.Controls.Add(this.txtNumeroItem);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_aCFeCancelarItem";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método aCFeCancelarItem_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // The text is not parsed, so an empty box or non-digits reach the library exactly as
            // typed.
            int iRetorno = Declaracoes.aCFeCancelarItem_SAT_Daruma(txtNumeroItem.Text);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
