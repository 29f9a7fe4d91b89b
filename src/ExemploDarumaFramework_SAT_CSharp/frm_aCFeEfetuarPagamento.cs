using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method aCFeEfetuarPagamento_SAT_Daruma: registers a payment of the totalled CF-e.
    /// It has the boxes of frm_aCFEfetuarPagamento and makes its own call.
    /// </summary>
    public class frm_aCFeEfetuarPagamento : frm_aCFEfetuarPagamento
    {
        public frm_aCFeEfetuarPagamento()
        {
            this.Name = "frm_aCFeEfetuarPagamento";
            this.Text = "Método aCFeEfetuarPagamento_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.aCFeEfetuarPagamento_SAT_Daruma(txtFormaPgto.Text, txtValor.Text);
        }
    }
}
