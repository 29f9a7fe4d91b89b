using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method aCFeTotalizar_SAT_Daruma: totals the CF-e with an optional discount or surcharge.
    /// It has the boxes of frm_aCFTotalizar and makes its own call.
    /// </summary>
    public class frm_aCFeTotalizar : frm_aCFTotalizar
    {
        public frm_aCFeTotalizar()
        {
            this.Name = "frm_aCFeTotalizar";
            this.Text = "Método aCFeTotalizar_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.aCFeTotalizar_SAT_Daruma(txtTipoDescAcresc.Text, txtValorDescAcresc.Text);
        }
    }
}
