using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method aCFeCancelarFormaPagamento_SAT_Daruma: removes a payment already registered in the CF-e.
    /// It has the boxes of frm_aCFEfetuarPagamento and makes its own call.
    /// </summary>
    public class frm_aCFeCancelarFormaPagamento : frm_aCFEfetuarPagamento
    {
        public frm_aCFeCancelarFormaPagamento()
        {
            this.Name = "frm_aCFeCancelarFormaPagamento";
            this.Text = "Método aCFeCancelarFormaPagamento_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.aCFeCancelarFormaPagamento_SAT_Daruma(txtFormaPgto.Text, txtValor.Text);
        }
    }
}
