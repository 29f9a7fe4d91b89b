using System.Runtime.InteropServices;

namespace Exemplo_Epson_NaoFiscal
{
    /// <summary>
    /// Functions of InterfaceEpsonNF.dll, the library of the Epson non-fiscal printers. Each
    /// returns 1 on success and 0 or less on failure.
    /// </summary>
    class InterfaceEpsonNF
    {
        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int IniciaPorta(string pszPorta);

        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int FechaPorta();

        /// <summary>Sends iTamanho command bytes, one a character (NULs too: ComandoBytes).</summary>
        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int ComandoTX([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(Exemplo_MP2032_NãoFiscal.ComandoBytes))] string pszComando, int iTamanho);

        /// <summary>
        /// Prints text with the attributes given: type of letter, italic, underlined, double
        /// height and bold, each 1 to turn on.
        /// </summary>
        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int FormataTX(string pszTexto, int iTipoLetra, int iItalico, int iSublinhado, int iExpandido, int iEnfatizado);

        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int AcionaGuilhotina(int iModo);

        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int ConfiguraCodigoBarras(int iAltura, int iLargura, int iPosicaoCaracteres, int iFonte, int iMargem);

        [DllImport("InterfaceEpsonNF.dll")]
        public static extern int ImprimeCodigoQRCODE(int iRestauracao, int iModulo, int iTipo, int iVersao, int iModo, string pszCodigo);
    }
}
