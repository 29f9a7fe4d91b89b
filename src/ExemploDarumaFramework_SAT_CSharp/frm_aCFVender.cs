/*
 * Gathers the eight fields of one sale line and sends them to the library when Enviar is clicked.
 * The defaults sell 1,000 UN at 1,00 under tax code F1 with a zero D$ discount. The handler calls
 * the virtual Chamar and shows the translated result, so a subclass can swap in another sale
 * function over the same boxes. The form keeps no state: each click sells another line with
 * whatever the boxes hold.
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
    /// Form of the method aCFVender_SAT_Daruma: sells one item in the open receipt.
    /// </summary>
    public class frm_aCFVender : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblAliquota;
        /// <summary>
        /// Protected so that an overriding Chamar can read it.
        /// </summary>
        protected System.Windows.Forms.TextBox txtAliquota;
        private System.Windows.Forms.Label lblQuantidade;
        protected System.Windows.Forms.TextBox txtQuantidade;
        private System.Windows.Forms.Label lblPrecoUnitario;
        protected System.Windows.Forms.TextBox txtPrecoUnitario;
        private System.Windows.Forms.Label lblTipoDescAcresc;
        protected System.Windows.Forms.TextBox txtTipoDescAcresc;
        private System.Windows.Forms.Label lblValorDescAcresc;
        protected System.Windows.Forms.TextBox txtValorDescAcresc;
        private System.Windows.Forms.Label lblCodigoItem;
        protected System.Windows.Forms.TextBox txtCodigoItem;
        private System.Windows.Forms.Label lblUnidadeMedida;
        protected System.Windows.Forms.TextBox txtUnidadeMedida;
        private System.Windows.Forms.Label lblDescricaoItem;
        protected System.Windows.Forms.TextBox txtDescricaoItem;
        private System.Windows.Forms.Button btnEnviar;
        private System.Windows.Forms.Button btnFechar;

        public frm_aCFVender()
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
            this.lblAliquota = new System.Windows.Forms.Label();
            this.txtAliquota = new System.Windows.Forms.TextBox();
            this.lblQuantidade = new System.Windows.Forms.Label();
            this.txtQuantidade = new System.Windows.Forms.TextBox();
            this.lblPrecoUnitario = new System.Windows.Forms.Label();
            this.txtPrecoUnitario = new System.Windows.Forms.TextBox();
            this.lblTipoDescAcresc = new System.Windows.Forms.Label();
            this.txtTipoDescAcresc = new System.Windows.Forms.TextBox();
            this.lblValorDescAcresc = new System.Windows.Forms.Label();
            this.txtValorDescAcresc = new System.Windows.Forms.TextBox();
            this.lblCodigoItem = new System.Windows.Forms.Label();
            this.txtCodigoItem = new System.Windows.Forms.TextBox();
            this.lblUnidadeMedida = new System.Windows.Forms.Label();
            this.txtUnidadeMedida = new System.Windows.Forms.TextBox();
            this.lblDescricaoItem = new System.Windows.Forms.Label();
            this.txtDescricaoItem = new System.Windows.Forms.TextBox();
            this.btnEnviar = new System.Windows.Forms.Button();
            this.btnFechar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // lblAliquota
            this.lblAliquota.AutoSize = true;
            this.lblAliquota.Location = new System.Drawing.Point(12, 15);
            this.lblAliquota.Name = "lblAliquota";
            this.lblAliquota.Text = "Alíquota:";
            // txtAliquota
            this.txtAliquota.Location = new System.Drawing.Point(130, 12);
            this.txtAliquota.Name = "txtAliquota";
            this.txtAliquota.Size = new System.Drawing.Size(238, 20);
            this.txtAliquota.TabIndex = 0;
            this.txtAliquota.Text = "F1";
            // lblQuantidade
            this.lblQuantidade.AutoSize = true;
            this.lblQuantidade.Location = new System.Drawing.Point(12, 45);
            this.lblQuantidade.Name = "lblQuantidade";
            this.lblQuantidade.Text = "Quantidade:";
            // txtQuantidade
            this.txtQuantidade.Location = new System.Drawing.Point(130, 42);
            this.txtQuantidade.Name = "txtQuantidade";
            this.txtQuantidade.Size = new System.Drawing.Size(238, 20);
            this.txtQuantidade.TabIndex = 1;
            this.txtQuantidade.Text = "1,000";
            // lblPrecoUnitario
            this.lblPrecoUnitario.AutoSize = true;
            this.lblPrecoUnitario.Location = new System.Drawing.Point(12, 75);
            this.lblPrecoUnitario.Name = "lblPrecoUnitario";
            this.lblPrecoUnitario.Text = "Preço Unitário:";
            // txtPrecoUnitario
            this.txtPrecoUnitario.Location = new System.Drawing.Point(130, 72);
            this.txtPrecoUnitario.Name = "txtPrecoUnitario";
            this.txtPrecoUnitario.Size = new System.Drawing.Size(238, 20);
            this.txtPrecoUnitario.TabIndex = 2;
            this.txtPrecoUnitario.Text = "1,00";
            // lblTipoDescAcresc
            this.lblTipoDescAcresc.AutoSize = true;
            this.lblTipoDescAcresc.Location = new System.Drawing.Point(12, 105);
            this.lblTipoDescAcresc.Name = "lblTipoDescAcresc";
            this.lblTipoDescAcresc.Text = "Tipo Desc/Acresc:";
            // txtTipoDescAcresc
            this.txtTipoDescAcresc.Location = new System.Drawing.Point(130, 102);
            this.txtTipoDescAcresc.Name = "txtTipoDescAcresc";
            this.txtTipoDescAcresc.Size = new System.Drawing.Size(238, 20);
            this.txtTipoDescAcresc.TabIndex = 3;
            this.txtTipoDescAcresc.Text = "D$";
            // lblValorDescAcresc
            this.lblValorDescAcresc.AutoSize = true;
            this.lblValorDescAcresc.Location = new System.Drawing.Point(12, 135);
            this.lblValorDescAcresc.Name = "lblValorDescAcresc";
            this.lblValorDescAcresc.Text = "Valor Desc/Acresc:";
            // txtValorDescAcresc
            this.txtValorDescAcresc.Location = new System.Drawing.Point(130, 132);
            this.txtValorDescAcresc.Name = "txtValorDescAcresc";
            this.txtValorDescAcresc.Size = new System.Drawing.Size(238, 20);
            this.txtValorDescAcresc.TabIndex = 4;
            this.txtValorDescAcresc.Text = "0,00";
            // lblCodigoItem
            this.lblCodigoItem.AutoSize = true;
            this.lblCodigoItem.Location = new System.Drawing.Point(12, 165);
            this.lblCodigoItem.Name = "lblCodigoItem";
            this.lblCodigoItem.Text = "Código do Item:";
            // txtCodigoItem
            this.txtCodigoItem.Location = new System.Drawing.Point(130, 162);
            this.txtCodigoItem.Name = "txtCodigoItem";
            this.txtCodigoItem.Size = new System.Drawing.Size(238, 20);
            this.txtCodigoItem.TabIndex = 5;
            this.txtCodigoItem.Text = "7891234567895";
            // lblUnidadeMedida
            this.lblUnidadeMedida.AutoSize = true;
            this.lblUnidadeMedida.Location = new System.Drawing.Point(12, 195);
            this.lblUnidadeMedida.Name = "lblUnidadeMedida";
            this.lblUnidadeMedida.Text = "Unidade de Medida:";
            // txtUnidadeMedida
            this.txtUnidadeMedida.Location = new System.Drawing.Point(130, 192);
            this.txtUnidadeMedida.Name = "txtUnidadeMedida";
            this.txtUnidadeMedida.Size = new System.Drawing.Size(238, 20);
            this.txtUnidadeMedida.TabIndex = 6;
            this.txtUnidadeMedida.Text = "UN";
            // lblDescricaoItem
            this.lblDescricaoItem.AutoSize = true;
            this.lblDescricaoItem.Location = new System.Drawing.Point(12, 225);
            this.lblDescricaoItem.Name = "lblDescricaoItem";
            this.lblDescricaoItem.Text = "Descrição do Item:";
            // txtDescricaoItem
            this.txtDescricaoItem.Location = new System.Drawing.Point(130, 222);
            this.txtDescricaoItem.Name = "txtDescricaoItem";
            this.txtDescricaoItem.Size = new System.Drawing.Size(238, 20);
            this.txtDescricaoItem.TabIndex = 7;
            this.txtDescricaoItem.Text = "Produto Teste";
            // btnEnviar
            this.btnEnviar.Location = new System.Drawing.Point(158, 258);
            this.btnEnviar.Name = "btnEnviar";
            this.btnEnviar.Size = new System.Drawing.Size(100, 28);
            this.btnEnviar.TabIndex = 8;
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.UseVisualStyleBackColor = true;
            this.btnEnviar.Click += new System.EventHandler(this.btnEnviar_Click);
            // btnFechar
            this.btnFechar.Location = new System.Drawing.Point(268, 258);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(100, 28);
            this.btnFechar.TabIndex = 9;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // frm_aCFVender
            this.AcceptButton = this.btnEnviar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnFechar;
            this.ClientSize = new System.Drawing.Size(380, 298);
            this.Controls.Add(this.lblAliquota);
            this.Controls.Add(this.txtAliquota);
            this.Controls.Add(this.lblQuantidade);
            this.Controls.Add(this.txtQuantidade);
            this.Controls.Add(this.lblPrecoUnitario);
            this.Controls.Add(this.txtPrecoUnitario);
            this.Controls.Add(this.lblTipoDescAcresc);
            this.Controls.Add(this.txtTipoDescAcresc);
            this.Controls.Add(this.lblValorDescAcresc);
            this.Controls.Add(this.txtValorDescAcresc);
            this.Controls.Add(this.lblCodigoItem);
            this.Controls.Add(this.txtCodigoItem);
            this.Controls.Add(this.lblUnidadeMedida);
            this.Controls.Add(this.txtUnidadeMedida);
            this.Controls.Add(this.lblDescricaoItem);
            this.Controls.Add(this.txtDescricaoItem);
            this.Controls.Add(this.btnEnviar);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_aCFVender";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Método aCFVender_SAT_Daruma";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnEnviar_Click(object sender, EventArgs e)
        {
            // The code returned by whichever Chamar runs is only displayed, not kept.
            int iRetorno = Chamar();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        /// <summary>
        /// Makes the library call with the values of the boxes; the forms derived from this one
        /// make their own call with the same values.
        /// </summary>
        protected virtual int Chamar()
        {
            // The argument order must match the declaration exactly, since all eight are strings
            // and a swap would still compile. With the defaults the line is 1,000 x 1,00 = 1,00.
            return Declaracoes.aCFVender_SAT_Daruma(txtAliquota.Text, txtQuantidade.Text, txtPrecoUnitario.Text, txtTipoDescAcresc.Text, txtValorDescAcresc.Text, txtCodigoItem.Text, txtUnidadeMedida.Text, txtDescricaoItem.Text);
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
