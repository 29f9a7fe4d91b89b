using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method aCFeVender_SAT_Daruma: sells one item in the open CF-e.
    /// It has the boxes of frm_aCFVender and makes its own call.
    /// </summary>
    public class frm_aCFeVender : frm_aCFVender
    {
        public frm_aCFeVender()
        {
            this.Name = "frm_aCFeVender";
            this.Text = "Método aCFeVender_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.aCFeVender_SAT_Daruma(txtAliquota.Text, txtQuantidade.Text, txtPrecoUnitario.Text, txtTipoDescAcresc.Text, txtValorDescAcresc.Text, txtCodigoItem.Text, txtUnidadeMedida.Text, txtDescricaoItem.Text);
        }
    }
}
