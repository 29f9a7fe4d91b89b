/*
 * Binds the native DarumaFramework.dll entry points as static extern methods and turns their
 * integer return codes into display text. Callers pass strings straight through in the device's
 * own formats and get an int back. For query functions the library also fills a StringBuilder that
 * the caller allocated. The forms call one of these methods, hand the int to TrataRetorno and show
 * the resulting message. The emission calls follow receipt order (open, sell, total, pay, close),
 * and code -4 reports a call made out of that order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DarumaFramework_SAT
{
    /// <summary>
    /// Declarations of the DarumaFramework.dll functions used by the SAT window, its method forms
    /// and the DUAL printer printing of AssinaXML. Every function returns the library's code,
    /// which TrataRetorno turns into text; texts read from the device are written into the
    /// StringBuilder the caller supplies.
    /// </summary>
    public class Declaracoes
    {
        /// <summary>
        /// TrataRetorno's parameter of the same name hides this field, so the switch there always
        /// reads the argument passed in, never this static value.
        /// </summary>
        public static int iRetorno;

        // Configuration
        [DllImport("DarumaFramework.dll")]
        public static extern int eVerificarVersaoDLL_Daruma(StringBuilder pszVersao);

        /// <summary>
        /// Writes pszValor under the key pszChave; both reach the library as plain strings.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int regAlterarValor_SAT_Daruma(string pszChave, string pszValor);

        /// <summary>
        /// The library writes the value into pszValor, so the caller must create the StringBuilder
        /// with enough capacity first, since P/Invoke hands over a buffer of that size.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int regRetornarValor_SAT_Daruma(string pszChave, StringBuilder pszValor);

        [DllImport("DarumaFramework.dll")]
        public static extern int tCFeAssociarAssinatura_SAT_Daruma(string pszDados);

        // Emission
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFAbrir_SAT_Daruma(string pszCPF, string pszNome, string pszEndereco);

        /// <summary>
        /// Takes the same three parameters as aCFAbrir_SAT_Daruma above; the two are separate
        /// native entry points, and the shown forms call only the aCF variants.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeAbrir_SAT_Daruma(string pszCPF, string pszNome, string pszEndereco);

        /// <summary>
        /// Eight strings in a fixed order: tax code, quantity, unit price, discount/surcharge type
        /// and value, item code, unit and description. frm_aCFVender passes its boxes in exactly
        /// this order, with comma decimals such as "1,000" and "10,00".
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFVender_SAT_Daruma(string pszAliquota, string pszQuantidade, string pszPrecoUnitario, string pszTipoDescAcresc, string pszValorDescAcresc, string pszCodigoItem, string pszUnidadeMedida, string pszDescricaoItem);

        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeVender_SAT_Daruma(string pszAliquota, string pszQuantidade, string pszPrecoUnitario, string pszTipoDescAcresc, string pszValorDescAcresc, string pszCodigoItem, string pszUnidadeMedida, string pszDescricaoItem);

        /// <summary>
        /// The item number is passed as text, not as an int.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeCancelarItem_SAT_Daruma(string pszNumeroItem);

        [DllImport("DarumaFramework.dll")]
        public static extern int aCFTotalizar_SAT_Daruma(string pszTipoDescAcresc, string pszValorDescAcresc);

        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeTotalizar_SAT_Daruma(string pszTipoDescAcresc, string pszValorDescAcresc);

        /// <summary>
        /// Payment form and amount are both text, e.g. "Dinheiro" and "50,00" in the test sale.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFEfetuarPagamento_SAT_Daruma(string pszFormaPgto, string pszValor);

        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeEfetuarPagamento_SAT_Daruma(string pszFormaPgto, string pszValor);

        /// <summary>
        /// Takes the same form/amount pair as the payment call.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int aCFeCancelarFormaPagamento_SAT_Daruma(string pszFormaPgto, string pszValor);

        [DllImport("DarumaFramework.dll")]
        public static extern int tCFEncerrar_SAT_Daruma(string pszMensagem);

        [DllImport("DarumaFramework.dll")]
        public static extern int tCFeEncerrar_SAT_Daruma(string pszMensagem);

        /// <summary>
        /// Takes no arguments; the parameterized variant below instead receives an access key, a
        /// CPF and a name.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int tCFeCancelar_SAT_Daruma();

        [DllImport("DarumaFramework.dll")]
        public static extern int tCFeCancelarParametrizado_SAT_Daruma(string pszChaveAcesso, string pszCPF, string pszNome);

        // Printing
        [DllImport("DarumaFramework.dll")]
        public static extern int iReimprimirUltimoCFe_SAT_Daruma();

        // Returns and status
        [DllImport("DarumaFramework.dll")]
        public static extern int rVerificarComunicacao_SAT_Daruma();

        /// <summary>
        /// The status text is written into pszStatus; like every StringBuilder parameter here, the
        /// caller must reserve its capacity.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int rConsultarStatus_SAT_Daruma(StringBuilder pszStatus);

        /// <summary>
        /// pszIndice selects what to read, and the answer comes back in pszRetorno.
        /// </summary>
        [DllImport("DarumaFramework.dll")]
        public static extern int rConsultaStatusEspecifico_SAT_Daruma(string pszIndice, StringBuilder pszRetorno);

        [DllImport("DarumaFramework.dll")]
        public static extern int rConsultarArqCopSeguranca_SAT_Daruma(StringBuilder pszDiretorio);

        [DllImport("DarumaFramework.dll")]
        public static extern int rInfoEstendida_SAT_Daruma(string pszIndice, StringBuilder pszRetorno);

        // DUAL printer
        [DllImport("DarumaFramework.dll")]
        public static extern int iImprimirTexto_DUAL_DarumaFramework(string stTexto, int iTam);

        [DllImport("DarumaFramework.dll")]
        public static extern int eBuscarPortaVelocidade_DUAL_DarumaFramework();

        /// <summary>
        /// Turns a library return code into the message shown to the user.
        /// </summary>
        public static string TrataRetorno(int iRetorno)
        {
            // Codes 1 through -8 map to fixed texts; any other value falls to default, so 3 yields
            // "[3] - Retorno não documentado". Every message starts with the code in brackets, and
            // only 1 means success.
            switch (iRetorno)
            {
                case 1: return "[1] - Método executado com sucesso";
                case 0: return "[0] - Erro de comunicação com o SAT ou a impressora";
                case -1: return "[-1] - Erro do método";
                case -2: return "[-2] - Parâmetro inválido";
                case -3: return "[-3] - Chave não encontrada na configuração";
                case -4: return "[-4] - Fora de sequência: o cupom não está na fase que o método exige";
                case -5: return "[-5] - Item ou forma de pagamento não encontrado";
                case -6: return "[-6] - Pagamento não cobre o total do cupom";
                case -7: return "[-7] - Nenhum CF-e emitido para esta operação";
                case -8: return "[-8] - Assinatura ou CNPJ não confere com a configuração";
                default: return "[" + iRetorno + "] - Retorno não documentado";
            }
        }
    }
}
