using System.Text;
using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method rInfoEstendida_SAT_Daruma: reads extended information (1 last key, 2 CF-e count, 3 last total).
    /// It has the boxes of frm_rConsultarStatusEspecifico and makes its own call.
    /// </summary>
    public class frm_rInfoEstendida : frm_rConsultarStatusEspecifico
    {
        public frm_rInfoEstendida()
        {
            this.Name = "frm_rInfoEstendida";
            this.Text = "Método rInfoEstendida_SAT_Daruma";
        }

        protected override int Chamar(StringBuilder strRetorno)
        {
            return Declaracoes.rInfoEstendida_SAT_Daruma(txtIndice.Text, strRetorno);
        }
    }
}
