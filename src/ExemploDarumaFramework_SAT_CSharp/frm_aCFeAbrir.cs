using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method aCFeAbrir_SAT_Daruma: opens the CF-e, optionally identifying the consumer.
    /// It has the boxes of frm_aCFAbrir and makes its own call.
    /// </summary>
    public class frm_aCFeAbrir : frm_aCFAbrir
    {
        public frm_aCFeAbrir()
        {
            this.Name = "frm_aCFeAbrir";
            this.Text = "Método aCFeAbrir_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.aCFeAbrir_SAT_Daruma(txtCPF.Text, txtNome.Text, txtEndereco.Text);
        }
    }
}
