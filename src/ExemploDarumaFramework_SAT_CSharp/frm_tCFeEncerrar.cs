using DarumaFramework_SAT;

namespace ExemploDarumaFramework_SAT_CSharp
{
    /// <summary>
    /// Form of the method tCFeEncerrar_SAT_Daruma: closes the paid CF-e with a message.
    /// It has the boxes of frm_tCFEncerrar and makes its own call.
    /// </summary>
    public class frm_tCFeEncerrar : frm_tCFEncerrar
    {
        public frm_tCFeEncerrar()
        {
            this.Name = "frm_tCFeEncerrar";
            this.Text = "Método tCFeEncerrar_SAT_Daruma";
        }

        protected override int Chamar()
        {
            return Declaracoes.tCFeEncerrar_SAT_Daruma(txtMensagem.Text);
        }
    }
}
