/*
 * Builds the main window of a Windows Forms sample for a fiscal receipt library.
 * InitializeComponent creates a menu tree and wires each entry's Click to a handler. Most handlers
 * open a separate form for one library method. The rest call the Declaracoes wrapper directly and
 * show the translated return code in a message box. Load puts the library version in the footer
 * label, and the footer button ends the application. The only handler that makes several library
 * calls in a fixed order is the test-defaults one: it writes a series of configuration keys and
 * then associates the signature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Main window of the sample. It only opens per-method forms or makes single library calls, and
    /// it keeps no receipt state of its own between clicks.
    /// </summary>
    public class DarumaFramework_Delphi_SAT : Form
    {
        /// <summary>
        /// Disposed in Dispose when set, but InitializeComponent never assigns it, so it stays null
        /// and that branch is skipped.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Top-level strip with six drop-downs. It is set as the form's MainMenuStrip, and every
        /// method entry below hangs from one of its drop-downs.
        /// </summary>
        private System.Windows.Forms.MenuStrip MenuPrincipal;
        private System.Windows.Forms.ToolStripMenuItem métodosDeConfiguraçãoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosDeEmissãoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosDeRetornosEStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versãoToolStripMenuItem;
        /// <summary>
        /// Configuration entry whose handler runs the port and speed search directly, with no input
        /// form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem eBuscarPortaVelocidadeDUALToolStripMenuItem;
        /// <summary>
        /// Configuration entry whose handler writes the emulator test values only after a Yes/No
        /// prompt.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem usarValoresDefaultParaTesteToolStripMenuItem;
        /// <summary>
        /// Nested submenu captioned Configuração, distinct from the top-level configuration menu
        /// whose field lacks the 1 suffix; it holds the three configuration form entries.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem métodosDeConfiguraçãoToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem métodosAberturaCupomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosVendaItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosTotalizaçãoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosPagamentoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosEncerramentoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosCancelamentoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoTCFEnviarSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodosDeImpressãoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFAbrirSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFeAbrirSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFVenderSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFeVenderSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFeCancelarItemSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFTotalizarSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFeTotalizarSATDarumaToolStripMenuItem;
        /// <summary>
        /// Its caption names the aCFEfetuarPagamento method, and its handler opens
        /// frm_aCFEfetuarPagamento.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem métodoACFToolStripMenuItem;
        /// <summary>
        /// Its caption names aCFeEfetuarPagamento, and its handler opens frm_aCFeEfetuarPagamento.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem métodoACFeEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoTCFEncerrarSATDatumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoTCFeEncerrarSATDarumaToolStripMenuItem;
        /// <summary>
        /// Unlike the parametrized entry beside it in the cancellation submenu, this one calls the
        /// library directly instead of opening a form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tCFeCancelarSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem;
        /// <summary>
        /// Footer strip placed at y = 400 in a 433-pixel-high client area. It holds the version
        /// label on the left and the close button on the right.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Starts with placeholder text. Load replaces it with either the library version or a
        /// start-up error notice.
        /// </summary>
        private System.Windows.Forms.Label lblVersao;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.ToolStripMenuItem métodoRegAlterarValorSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoRegRetornarValorSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem;
        /// <summary>
        /// Shows a fixed caption that is set in the designer, separate from the library version
        /// read at load time.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem v10ToolStripMenuItem;
        /// <summary>
        /// Its caption is the rVerificarComunicacao method, and its handler calls that method
        /// directly.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoRConsultarStatusSATDarumaToolStripMenuItem;
        /// <summary>
        /// Its caption is rConsultaStatusEspecifico, and its handler opens
        /// frm_rConsultarStatusEspecifico.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        /// <summary>
        /// Only entry under the Testes menu; its handler opens frm_TesteVenda.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem emissãoCupomTesteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem métodoRInfoEstendidaSATDarumaToolStripMenuItem;

        /// <summary>
        /// The constructor only builds the controls. The library is first called from the Load
        /// handler.
        /// </summary>
        public DarumaFramework_Delphi_SAT()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer's component container only on explicit disposal. Finalizer-driven
        /// calls pass false and skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose runs on both paths, so the form's window and its child controls are
            // released even when components is null.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu tree and the footer panel. Layout is suspended while items are added so
        /// the menu and panel are measured once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.MenuPrincipal = new System.Windows.Forms.MenuStrip();
            this.métodosDeConfiguraçãoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usarValoresDefaultParaTesteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosDeConfiguraçãoToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosDeEmissãoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosAberturaCupomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFAbrirSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeAbrirSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosVendaItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFVenderSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeVenderSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosTotalizaçãoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFTotalizarSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosPagamentoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosEncerramentoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosCancelamentoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tCFeCancelarSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoTCFEnviarSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosDeImpressãoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodosDeRetornosEStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emissãoCupomTesteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versãoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.v10ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblVersao = new System.Windows.Forms.Label();
            this.btnFechar = new System.Windows.Forms.Button();
            this.MenuPrincipal.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuPrincipal
            // 
            this.MenuPrincipal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodosDeConfiguraçãoToolStripMenuItem,
            this.métodosDeEmissãoToolStripMenuItem,
            this.métodosDeImpressãoToolStripMenuItem,
            this.métodosDeRetornosEStatusToolStripMenuItem,
            this.testesToolStripMenuItem,
            this.versãoToolStripMenuItem});
            this.MenuPrincipal.Location = new System.Drawing.Point(0, 0);
            this.MenuPrincipal.Name = "MenuPrincipal";
            this.MenuPrincipal.Size = new System.Drawing.Size(718, 24);
            this.MenuPrincipal.TabIndex = 0;
            this.MenuPrincipal.Text = "MenuPrincipal";
            // 
            // métodosDeConfiguraçãoToolStripMenuItem
            // 
            this.métodosDeConfiguraçãoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem,
            this.usarValoresDefaultParaTesteToolStripMenuItem,
            this.métodosDeConfiguraçãoToolStripMenuItem1});
            this.métodosDeConfiguraçãoToolStripMenuItem.Name = "métodosDeConfiguraçãoToolStripMenuItem";
            this.métodosDeConfiguraçãoToolStripMenuItem.Size = new System.Drawing.Size(157, 20);
            this.métodosDeConfiguraçãoToolStripMenuItem.Text = "Métodos de Configuração";
            // 
            // eBuscarPortaVelocidadeDUALToolStripMenuItem
            // 
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem.Name = "eBuscarPortaVelocidadeDUALToolStripMenuItem";
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem.Text = "eBuscarPortaVelocidade_DUAL";
            this.eBuscarPortaVelocidadeDUALToolStripMenuItem.Click += new System.EventHandler(this.eBuscarPortaVelocidadeDUALToolStripMenuItem_Click);
            // 
            // usarValoresDefaultParaTesteToolStripMenuItem
            // 
            this.usarValoresDefaultParaTesteToolStripMenuItem.Name = "usarValoresDefaultParaTesteToolStripMenuItem";
            this.usarValoresDefaultParaTesteToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
            this.usarValoresDefaultParaTesteToolStripMenuItem.Text = "Usar valores default para teste";
            this.usarValoresDefaultParaTesteToolStripMenuItem.Click += new System.EventHandler(this.usarValoresDefaultParaTesteToolStripMenuItem_Click);
            // 
            // métodosDeConfiguraçãoToolStripMenuItem1
            // 
            this.métodosDeConfiguraçãoToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem,
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem,
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem});
            this.métodosDeConfiguraçãoToolStripMenuItem1.Name = "métodosDeConfiguraçãoToolStripMenuItem1";
            this.métodosDeConfiguraçãoToolStripMenuItem1.Size = new System.Drawing.Size(235, 22);
            this.métodosDeConfiguraçãoToolStripMenuItem1.Text = "Configuração";
            // 
            // métodoRegAlterarValorSATDarumaToolStripMenuItem
            // 
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem.Name = "métodoRegAlterarValorSATDarumaToolStripMenuItem";
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(314, 22);
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem.Text = "Método regAlterarValor_SAT_Daruma";
            this.métodoRegAlterarValorSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoRegAlterarValorSATDarumaToolStripMenuItem_Click);
            // 
            // métodoRegRetornarValorSATDarumaToolStripMenuItem
            // 
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem.Name = "métodoRegRetornarValorSATDarumaToolStripMenuItem";
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(314, 22);
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem.Text = "Método regRetornarValor_SAT_Daruma";
            this.métodoRegRetornarValorSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoRegRetornarValorSATDarumaToolStripMenuItem_Click);
            // 
            // métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem
            // 
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem.Name = "métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem";
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(314, 22);
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem.Text = "Método tCFeAssociarAssinatura_SAT_Daruma";
            this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem_Click);
            // 
            // métodosDeEmissãoToolStripMenuItem
            // 
            this.métodosDeEmissãoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodosAberturaCupomToolStripMenuItem,
            this.métodosVendaItemToolStripMenuItem,
            this.métodosTotalizaçãoToolStripMenuItem,
            this.métodosPagamentoToolStripMenuItem,
            this.métodosEncerramentoToolStripMenuItem,
            this.métodosCancelamentoToolStripMenuItem,
            this.métodoTCFEnviarSATDarumaToolStripMenuItem});
            this.métodosDeEmissãoToolStripMenuItem.Name = "métodosDeEmissãoToolStripMenuItem";
            this.métodosDeEmissãoToolStripMenuItem.Size = new System.Drawing.Size(128, 20);
            this.métodosDeEmissãoToolStripMenuItem.Text = "Métodos de Emissão";
            // 
            // métodosAberturaCupomToolStripMenuItem
            // 
            this.métodosAberturaCupomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoACFAbrirSATDarumaToolStripMenuItem,
            this.métodoACFeAbrirSATDarumaToolStripMenuItem});
            this.métodosAberturaCupomToolStripMenuItem.Name = "métodosAberturaCupomToolStripMenuItem";
            this.métodosAberturaCupomToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosAberturaCupomToolStripMenuItem.Text = "Métodos Abertura Cupom";
            // 
            // métodoACFAbrirSATDarumaToolStripMenuItem
            // 
            this.métodoACFAbrirSATDarumaToolStripMenuItem.Name = "métodoACFAbrirSATDarumaToolStripMenuItem";
            this.métodoACFAbrirSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
            this.métodoACFAbrirSATDarumaToolStripMenuItem.Text = "Método aCFAbrir_SAT_Daruma";
            this.métodoACFAbrirSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFAbrirSATDarumaToolStripMenuItem_Click);
            // 
            // métodoACFeAbrirSATDarumaToolStripMenuItem
            // 
            this.métodoACFeAbrirSATDarumaToolStripMenuItem.Name = "métodoACFeAbrirSATDarumaToolStripMenuItem";
            this.métodoACFeAbrirSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(243, 22);
            this.métodoACFeAbrirSATDarumaToolStripMenuItem.Text = "Método aCFeAbrir_SAT_Daruma";
            this.métodoACFeAbrirSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeAbrirSATDarumaToolStripMenuItem_Click);
            // 
            // métodosVendaItemToolStripMenuItem
            // 
            this.métodosVendaItemToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoACFVenderSATDarumaToolStripMenuItem,
            this.métodoACFeVenderSATDarumaToolStripMenuItem,
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem});
            this.métodosVendaItemToolStripMenuItem.Name = "métodosVendaItemToolStripMenuItem";
            this.métodosVendaItemToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosVendaItemToolStripMenuItem.Text = "Métodos Venda Item";
            // 
            // métodoACFVenderSATDarumaToolStripMenuItem
            // 
            this.métodoACFVenderSATDarumaToolStripMenuItem.Name = "métodoACFVenderSATDarumaToolStripMenuItem";
            this.métodoACFVenderSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.métodoACFVenderSATDarumaToolStripMenuItem.Text = "Método aCFVender_SAT_Daruma";
            this.métodoACFVenderSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFVenderSATDarumaToolStripMenuItem_Click);
            // 
            // métodoACFeVenderSATDarumaToolStripMenuItem
            // 
            this.métodoACFeVenderSATDarumaToolStripMenuItem.Name = "métodoACFeVenderSATDarumaToolStripMenuItem";
            this.métodoACFeVenderSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.métodoACFeVenderSATDarumaToolStripMenuItem.Text = "Método aCFeVender_SAT_Daruma";
            this.métodoACFeVenderSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeVenderSATDarumaToolStripMenuItem_Click);
            // 
            // métodoACFeCancelarItemSATDarumaToolStripMenuItem
            // 
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem.Name = "métodoACFeCancelarItemSATDarumaToolStripMenuItem";
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem.Text = "Método aCFeCancelarItem_SAT_Daruma";
            this.métodoACFeCancelarItemSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeCancelarItemSATDarumaToolStripMenuItem_Click);
            // 
            // métodosTotalizaçãoToolStripMenuItem
            // 
            this.métodosTotalizaçãoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoACFTotalizarSATDarumaToolStripMenuItem,
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem});
            this.métodosTotalizaçãoToolStripMenuItem.Name = "métodosTotalizaçãoToolStripMenuItem";
            this.métodosTotalizaçãoToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosTotalizaçãoToolStripMenuItem.Text = "Métodos Totalização";
            // 
            // métodoACFTotalizarSATDarumaToolStripMenuItem
            // 
            this.métodoACFTotalizarSATDarumaToolStripMenuItem.Name = "métodoACFTotalizarSATDarumaToolStripMenuItem";
            this.métodoACFTotalizarSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.métodoACFTotalizarSATDarumaToolStripMenuItem.Text = "Método aCFTotalizar_SAT_Daruma";
            this.métodoACFTotalizarSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFTotalizarSATDarumaToolStripMenuItem_Click);
            // 
            // métodoACFeTotalizarSATDarumaToolStripMenuItem
            // 
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem.Name = "métodoACFeTotalizarSATDarumaToolStripMenuItem";
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem.Text = "Método aCFeTotalizar_SAT_Daruma";
            this.métodoACFeTotalizarSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeTotalizarSATDarumaToolStripMenuItem_Click);
            // 
            // métodosPagamentoToolStripMenuItem
            // 
            this.métodosPagamentoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoACFToolStripMenuItem,
            this.métodoACFeEToolStripMenuItem,
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem});
            this.métodosPagamentoToolStripMenuItem.Name = "métodosPagamentoToolStripMenuItem";
            this.métodosPagamentoToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosPagamentoToolStripMenuItem.Text = "Métodos Pagamento";
            // 
            // métodoACFToolStripMenuItem
            // 
            this.métodoACFToolStripMenuItem.Name = "métodoACFToolStripMenuItem";
            this.métodoACFToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
            this.métodoACFToolStripMenuItem.Text = "Método aCFEfetuarPagamento_SAT_Daurma";
            this.métodoACFToolStripMenuItem.Click += new System.EventHandler(this.métodoACFToolStripMenuItem_Click);
            // 
            // métodoACFeEToolStripMenuItem
            // 
            this.métodoACFeEToolStripMenuItem.Name = "métodoACFeEToolStripMenuItem";
            this.métodoACFeEToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
            this.métodoACFeEToolStripMenuItem.Text = "Método aCFeEfetuarPagamento_SAT_Daruma";
            this.métodoACFeEToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeEToolStripMenuItem_Click);
            // 
            // métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem
            // 
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem.Name = "métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem";
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem.Text = "Método aCFeCancelarFormaPagamento_SAT_Daruma";
            this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem_Click);
            // 
            // métodosEncerramentoToolStripMenuItem
            // 
            this.métodosEncerramentoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem,
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem});
            this.métodosEncerramentoToolStripMenuItem.Name = "métodosEncerramentoToolStripMenuItem";
            this.métodosEncerramentoToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosEncerramentoToolStripMenuItem.Text = "Métodos Encerramento";
            // 
            // métodoTCFEncerrarSATDatumaToolStripMenuItem
            // 
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem.Name = "métodoTCFEncerrarSATDatumaToolStripMenuItem";
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem.Size = new System.Drawing.Size(258, 22);
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem.Text = "Método tCFEncerrar_SAT_Daruma";
            this.métodoTCFEncerrarSATDatumaToolStripMenuItem.Click += new System.EventHandler(this.métodoTCFEncerrarSATDatumaToolStripMenuItem_Click);
            // 
            // métodoTCFeEncerrarSATDarumaToolStripMenuItem
            // 
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem.Name = "métodoTCFeEncerrarSATDarumaToolStripMenuItem";
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(258, 22);
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem.Text = "Método tCFeEncerrar_SAT_Daruma";
            this.métodoTCFeEncerrarSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoTCFeEncerrarSATDarumaToolStripMenuItem_Click);
            // 
            // métodosCancelamentoToolStripMenuItem
            // 
            this.métodosCancelamentoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tCFeCancelarSATDarumaToolStripMenuItem,
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem});
            this.métodosCancelamentoToolStripMenuItem.Name = "métodosCancelamentoToolStripMenuItem";
            this.métodosCancelamentoToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodosCancelamentoToolStripMenuItem.Text = "Métodos Cancelamento";
            // 
            // tCFeCancelarSATDarumaToolStripMenuItem
            // 
            this.tCFeCancelarSATDarumaToolStripMenuItem.Name = "tCFeCancelarSATDarumaToolStripMenuItem";
            this.tCFeCancelarSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(337, 22);
            this.tCFeCancelarSATDarumaToolStripMenuItem.Text = "Método tCFeCancelar_SAT_Daruma";
            this.tCFeCancelarSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.tCFeCancelarSATDarumaToolStripMenuItem_Click);
            // 
            // métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem
            // 
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem.Name = "métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem";
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(337, 22);
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem.Text = "Método tCFeCancelarParametrizado_SAT_Daruma";
            this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem_Click);
            // 
            // métodoTCFEnviarSATDarumaToolStripMenuItem
            // 
            this.métodoTCFEnviarSATDarumaToolStripMenuItem.Name = "métodoTCFEnviarSATDarumaToolStripMenuItem";
            this.métodoTCFEnviarSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.métodoTCFEnviarSATDarumaToolStripMenuItem.Text = "Método tCFEnviar_SAT_Daruma";
            // 
            // métodosDeImpressãoToolStripMenuItem
            // 
            this.métodosDeImpressãoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem});
            this.métodosDeImpressãoToolStripMenuItem.Name = "métodosDeImpressãoToolStripMenuItem";
            this.métodosDeImpressãoToolStripMenuItem.Size = new System.Drawing.Size(139, 20);
            this.métodosDeImpressãoToolStripMenuItem.Text = "Métodos de Impressão";
            // 
            // métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem
            // 
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem.Name = "métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem";
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(309, 22);
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem.Text = "Método iReimprimirUltimoCFe_SAT_Daruma";
            this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem_Click);
            // 
            // métodosDeRetornosEStatusToolStripMenuItem
            // 
            this.métodosDeRetornosEStatusToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mToolStripMenuItem,
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem,
            this.toolStripMenuItem1,
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem,
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem});
            this.métodosDeRetornosEStatusToolStripMenuItem.Name = "métodosDeRetornosEStatusToolStripMenuItem";
            this.métodosDeRetornosEStatusToolStripMenuItem.Size = new System.Drawing.Size(176, 20);
            this.métodosDeRetornosEStatusToolStripMenuItem.Text = "Métodos de Retornos e Status";
            // 
            // mToolStripMenuItem
            // 
            this.mToolStripMenuItem.Name = "mToolStripMenuItem";
            this.mToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.mToolStripMenuItem.Text = "Método rVerificarComunicacao_SAT_Daruma";
            this.mToolStripMenuItem.Click += new System.EventHandler(this.mToolStripMenuItem_Click);
            // 
            // métodoRConsultarStatusSATDarumaToolStripMenuItem
            // 
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem.Name = "métodoRConsultarStatusSATDarumaToolStripMenuItem";
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem.Text = "Método rConsultarStatus_SAT_Daruma";
            this.métodoRConsultarStatusSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoRConsultarStatusSATDarumaToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(342, 22);
            this.toolStripMenuItem1.Text = "Método rConsultaStatusEspecifico_SAT_Daruma";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem
            // 
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem.Name = "métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem";
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem.Text = "Método rConsultarArqCopSeguranca_SAT_Daruma";
            this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem_Click);
            // 
            // métodoRInfoEstendidaSATDarumaToolStripMenuItem
            // 
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem.Name = "métodoRInfoEstendidaSATDarumaToolStripMenuItem";
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem.Size = new System.Drawing.Size(342, 22);
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem.Text = "Método rInfoEstendida_SAT_Daruma";
            this.métodoRInfoEstendidaSATDarumaToolStripMenuItem.Click += new System.EventHandler(this.métodoRInfoEstendidaSATDarumaToolStripMenuItem_Click);
            // 
            // testesToolStripMenuItem
            // 
            this.testesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emissãoCupomTesteToolStripMenuItem});
            this.testesToolStripMenuItem.Name = "testesToolStripMenuItem";
            this.testesToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.testesToolStripMenuItem.Text = "Testes";
            // 
            // emissãoCupomTesteToolStripMenuItem
            // 
            this.emissãoCupomTesteToolStripMenuItem.Name = "emissãoCupomTesteToolStripMenuItem";
            this.emissãoCupomTesteToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.emissãoCupomTesteToolStripMenuItem.Text = "Emissão Cupom Teste";
            this.emissãoCupomTesteToolStripMenuItem.Click += new System.EventHandler(this.emissãoCupomTesteToolStripMenuItem_Click);
            // 
            // versãoToolStripMenuItem
            // 
            this.versãoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.v10ToolStripMenuItem});
            this.versãoToolStripMenuItem.Name = "versãoToolStripMenuItem";
            this.versãoToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.versãoToolStripMenuItem.Text = "Versão";
            // 
            // v10ToolStripMenuItem
            // 
            this.v10ToolStripMenuItem.Name = "v10ToolStripMenuItem";
            this.v10ToolStripMenuItem.Size = new System.Drawing.Size(101, 22);
            this.v10ToolStripMenuItem.Text = "v. 1.0";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblVersao);
            this.panel1.Controls.Add(this.btnFechar);
            this.panel1.Location = new System.Drawing.Point(0, 400);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(718, 36);
            this.panel1.TabIndex = 1;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // lblVersao
            // 
            this.lblVersao.AutoSize = true;
            this.lblVersao.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersao.Location = new System.Drawing.Point(13, 8);
            this.lblVersao.Name = "lblVersao";
            this.lblVersao.Size = new System.Drawing.Size(45, 16);
            this.lblVersao.TabIndex = 1;
            this.lblVersao.Text = "label1";
            // 
            // btnFechar
            // 
            this.btnFechar.Location = new System.Drawing.Point(572, 3);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(134, 30);
            this.btnFechar.TabIndex = 0;
            this.btnFechar.Text = "FECHAR";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // DarumaFramework_Delphi_SAT
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::ExemploDarumaFramework_SAT_CSharp.Properties.Resources.b_sat;
            this.ClientSize = new System.Drawing.Size(718, 433);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.MenuPrincipal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.MenuPrincipal;
            this.Name = "DarumaFramework_Delphi_SAT";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DarumaFramework SAT     -     C#";
            this.Load += new System.EventHandler(this.DarumaFramework_Delphi_SAT_Load);
            this.MenuPrincipal.ResumeLayout(false);
            this.MenuPrincipal.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Each click creates a new form shown modelessly, so several copies can be open at once
        /// and the menu stays usable. The same pattern is used by every handler below that opens a
        /// form.
        /// </summary>
        private void métodoACFAbrirSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The local reference goes out of scope at once, but the shown form stays open until
            // the user closes it.
            frm_aCFAbrir objaCFAbrir = new frm_aCFAbrir();
            objaCFAbrir.Show();
        }

        /// <summary>
        /// Opens the item-sale form from the Métodos Venda Item submenu, using the same
        /// new-instance-per-click pattern.
        /// </summary>
        private void métodoACFVenderSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFVender objaCFVender = new frm_aCFVender();
            objaCFVender.Show();
        }

        /// <summary>
        /// Opens the totalization form for the aCF variant. The aCFe variant has its own handler
        /// and form further down.
        /// </summary>
        private void métodoACFTotalizarSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFTotalizar objaCFTotalizar = new frm_aCFTotalizar();
            objaCFTotalizar.Show();
        }

        /// <summary>
        /// Handler for the entry whose field name is shortened but whose caption is
        /// aCFEfetuarPagamento.
        /// </summary>
        private void métodoACFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFEfetuarPagamento objaCFEfetuarPagamento = new frm_aCFEfetuarPagamento();
            objaCFEfetuarPagamento.Show();
        }

        /// <summary>
        /// Closing form for the tCF variant, reached from Métodos Encerramento.
        /// </summary>
        private void métodoTCFEncerrarSATDatumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_tCFEncerrar objtCFEncerrar = new frm_tCFEncerrar();
            objtCFEncerrar.Show();
        }

        /// <summary>
        /// The parametrized cancel gets a form for its inputs, while the plain tCFeCancelar entry
        /// is a direct call.
        /// </summary>
        private void métodoTCFeCancelarParametrizadoSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_tCFeCancelarParametrizado objtCFeCancelarParam = new frm_tCFeCancelarParametrizado();
            objtCFeCancelarParam.Show();
        }

        /// <summary>
        /// Opens the key-writing form. The test-defaults handler below calls the same
        /// regAlterarValor method with hard-coded keys instead.
        /// </summary>
        private void métodoRegAlterarValorSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_regAlterarValor objRegAlterarValor = new frm_regAlterarValor();
            objRegAlterarValor.Show();
        }

        private void métodoRegRetornarValorSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_regRetornarValor objRegRetornarValor = new frm_regRetornarValor();
            objRegRetornarValor.Show();
        }

        /// <summary>
        /// Opens a form for the signature association that the test-defaults handler also performs,
        /// there with fixed values.
        /// </summary>
        private void métodoTCFeAssociarAssinaturaSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_tCFeAssociarAssinatura objtCFeAssociarAssinatura = new frm_tCFeAssociarAssinatura();
            objtCFeAssociarAssinatura.Show();
        }

        /// <summary>
        /// Reached through the entry named toolStripMenuItem1 in the Retornos e Status submenu.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frm_rConsultarStatusEspecifico objrConsultarStatusEspecifico = new frm_rConsultarStatusEspecifico();
            objrConsultarStatusEspecifico.Show();
        }

        /// <summary>
        /// Runs once, when the window is first loaded. Any exception thrown by the version call is
        /// caught, so the window still opens.
        /// </summary>
        private void DarumaFramework_Delphi_SAT_Load(object sender, EventArgs e)
        {
            // The version is written by the library into this caller-supplied buffer. The capacity
            // of 10 limits how much text the call is offered. Trim drops surrounding whitespace
            // before display.
            StringBuilder strVersao = new StringBuilder(10);
            try
            {
                Declaracoes.eVerificarVersaoDLL_Daruma(strVersao);
                lblVersao.Text = "DFW VERSÃO: " + strVersao.ToString().Trim();
            }
            catch (Exception erro)
            {
                // After this box is dismissed the window stays open with its menus usable; only
                // the label records that start-up failed.
                MessageBox.Show("Erro encontrado na execução do Exemplo! Erro = " + erro.Message, "Daruma DLL Framework");
                lblVersao.Text = "ERRO ENCONTRADO NO START-UP DO EXEMPLO";
            }
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            // Application.Exit closes every open form, including the modeless method forms opened
            // from the menus, not just this window.
            Application.Exit();
        }

        /// <summary>
        /// Cancels through a direct library call with no input form. The integer result is
        /// converted to text by TrataRetorno before display.
        /// </summary>
        private void tCFeCancelarSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int iRetorno = Declaracoes.tCFeCancelar_SAT_Daruma();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        /// <summary>
        /// Reprints directly with no parameters, reporting only the translated return code.
        /// </summary>
        private void métodoIReimprimirUltimoCFeSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int iRetorno = Declaracoes.iReimprimirUltimoCFe_SAT_Daruma();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void eBuscarPortaVelocidadeDUALToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The search result is passed straight to TrataRetorno, so no return value is kept.
            MessageBox.Show(Declaracoes.TrataRetorno(Declaracoes.eBuscarPortaVelocidade_DUAL_DarumaFramework()), "Daruma DLL Framework");
        }

        /// <summary>
        /// Asks for confirmation first, because the default values are for the emulator and are not
        /// meant for a real SAT device. On No, nothing is written to the configuration.
        /// </summary>
        private void usarValoresDefaultParaTesteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("A configuração atende os testes com emulador, caso esteja utilizando o equipamento SAT, NÃO REALIZE essa configuração pois poderá causar problemas em seu SAT. Confirma configuração?", "DarumaFramework_SAT", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Each call overwrites iResposta, so only the result of the final
                // tCFeAssociarAssinatura call reaches the message box. The results of the
                // regAlterarValor calls are not shown.
                int iResposta = Declaracoes.regAlterarValor_SAT_Daruma("CONFIGURACAO\\codigoDeAtivacao", "12345678");
                // In these key paths the doubled backslash in each literal yields one backslash,
                // giving a section\name form.
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("IDENTIFICACAO_CFE\\CNPJ", "22222222222222");
                // The signature text is built from three literals. The same string is stored under
                // IDENTIFICACAO_CFE\signAC and sent inside the signAC element below, so both
                // places must receive identical text.
                string strAssinaturaAC = "11111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111111";
                strAssinaturaAC += "2222222222222211111111111111222222222222221111111111111122222222222222111111111111112222222222222211111111111";
                strAssinaturaAC += "11122222222222222111111111111112222222222222211111111111111222222222222221111111111111122222222222222111111111";
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("IDENTIFICACAO_CFE\\signAC", strAssinaturaAC);
                // The cash register number is passed as the text 001, so its leading zeros are
                // part of the value sent.
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("IDENTIFICACAO_CFE\\numeroCaixa", "001");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("EMIT\\CNPJ", "11111111111111");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("EMIT\\IE", "111111111111");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("EMIT\\indRatISSQN", "N");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("EMIT\\cRegTribISSQN", "1");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("PROD\\indRegra", "A");
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("PROD\\CFOP", "5102");
                // This key path has three levels, so keys may nest deeper than section\name.
                iResposta = Declaracoes.regAlterarValor_SAT_Daruma("IMPOSTO\\ICMS\\ICMS00\\Orig", "0");
                // The cnpjEmit value is the same literal written to EMIT\CNPJ above, and cnpjIdent
                // the one written to IDENTIFICACAO_CFE\CNPJ. The whole
                // argument is a plain concatenated fragment of three elements, with no enclosing
                // root element.
                iResposta = Declaracoes.tCFeAssociarAssinatura_SAT_Daruma("<cnpjEmit>11111111111111</cnpjEmit><cnpjIdent>22222222222222</cnpjIdent><signAC>" + strAssinaturaAC + "</signAC>");
                // TrataRetorno turns the integer into display text, here and in every other
                // direct-call handler.
                MessageBox.Show(Declaracoes.TrataRetorno(iResposta), "Daruma DLL Framework");
            }
            else
            {
                MessageBox.Show("Não vai configurar", "Daruma DLL Framework");
            }
        }

        private void mToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Checks communication with no parameters, and only the translated result is
            // displayed.
            int iRetorno = Declaracoes.rVerificarComunicacao_SAT_Daruma();
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
        }

        private void métodoRConsultarStatusSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The 2000-character buffer receives the status text. The return code and the buffer
            // are shown in two separate boxes, and the buffer is shown even when the return code
            // signals failure.
            var strStatus = new StringBuilder(2000);
            int iRetorno = Declaracoes.rConsultarStatus_SAT_Daruma(strStatus);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
            // MessageBox.Show blocks, so the status text appears only after the first box is
            // dismissed.
            MessageBox.Show(strStatus.ToString(), "Daruma DLL Framework");
        }

        /// <summary>
        /// Opens the test sale form, the only window reachable from the Testes menu.
        /// </summary>
        private void emissãoCupomTesteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_TesteVenda objFrm_TesteVenda = new frm_TesteVenda();
            objFrm_TesteVenda.Show();
        }

        private void métodoRConsultarArqCopSegurancaSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The directory is written into this 700-character buffer. It is displayed only when
            // the call returns 1; any other code shows just the translated return message.
            StringBuilder strDiretorio = new StringBuilder(700);
            int iRetorno = Declaracoes.rConsultarArqCopSeguranca_SAT_Daruma(strDiretorio);
            MessageBox.Show(Declaracoes.TrataRetorno(iRetorno), "Daruma DLL Framework");
            // Only a return of 1 is treated as holding a usable path in strDiretorio.
            if (iRetorno == 1)
            {
                // The path is shown exactly as the buffer holds it, with no trimming.
                MessageBox.Show("Arquivo está no diretório: " + strDiretorio.ToString(), "Daruma DLL Framework");
            }
        }

        /// <summary>
        /// Opens the extended-information form from the Retornos e Status submenu.
        /// </summary>
        private void métodoRInfoEstendidaSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_rInfoEstendida objfrm_rInfoEstendida = new frm_rInfoEstendida();
            objfrm_rInfoEstendida.Show();
        }

        /// <summary>
        /// Opens the item-cancel form, which sits beside the two sale entries in Métodos Venda
        /// Item.
        /// </summary>
        private void métodoACFeCancelarItemSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeCancelarItem objfrm_aCFeCancelarItem = new frm_aCFeCancelarItem();
            objfrm_aCFeCancelarItem.Show();
        }

        /// <summary>
        /// The aCFe opening method has its own form, separate from frm_aCFAbrir, although both
        /// entries share the Métodos Abertura Cupom submenu.
        /// </summary>
        private void métodoACFeAbrirSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeAbrir objfrm_aCFeAbrir = new frm_aCFeAbrir();
            objfrm_aCFeAbrir.Show();
        }

        /// <summary>
        /// Opens the aCFe sale form, the counterpart of frm_aCFVender.
        /// </summary>
        private void métodoACFeVenderSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeVender objfrm_aCFeVender = new frm_aCFeVender();
            objfrm_aCFeVender.Show();
        }

        /// <summary>
        /// Opens the aCFe totalization form, the counterpart of frm_aCFTotalizar.
        /// </summary>
        private void métodoACFeTotalizarSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeTotalizar objfrm_aCFeTotalizar = new frm_aCFeTotalizar();
            objfrm_aCFeTotalizar.Show();
        }

        /// <summary>
        /// Handler for the entry whose short field name ends in E but whose caption is
        /// aCFeEfetuarPagamento.
        /// </summary>
        private void métodoACFeEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeEfetuarPagamento objfrm_aCFeEfetuarPagamento = new frm_aCFeEfetuarPagamento();
            objfrm_aCFeEfetuarPagamento.Show();
        }

        /// <summary>
        /// Opens the aCFe closing form, the counterpart of frm_tCFEncerrar.
        /// </summary>
        private void métodoTCFeEncerrarSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_tCFeEncerrar objfrm_tCFeEncerrar = new frm_tCFeEncerrar();
            objfrm_tCFeEncerrar.Show();
        }

        /// <summary>
        /// The field name says Estornar, but the form opened is frm_aCFeCancelarFormaPagamento,
        /// which matches the menu caption.
        /// </summary>
        private void métodoACFeEstornarFormaPagamentoSATDarumaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_aCFeCancelarFormaPagamento objfrm_aCFeCancelarFormaPagamento = new frm_aCFeCancelarFormaPagamento();
            objfrm_aCFeCancelarFormaPagamento.Show();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
