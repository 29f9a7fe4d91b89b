using System.Runtime.InteropServices;

namespace Exemplo_MP2032_NãoFiscal
{
    /// <summary>
    /// Functions of MP2032.DLL, the library of the Bematech non-fiscal printers. Each returns
    /// 1 on success and 0 or less on failure.
    /// </summary>
    class MP2032
    {
        [DllImport("MP2032.dll")]
        public static extern int IniciaPorta(string Porta);

        [DllImport("MP2032.dll")]
        public static extern int FechaPorta();

        [DllImport("MP2032.dll")]
        public static extern int BematechTX(string BufTrans);

        /// <summary>Sends TamBufTrans command bytes, one a character (NULs too: ComandoBytes).</summary>
        [DllImport("MP2032.dll")]
        public static extern int ComandoTX([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ComandoBytes))] string BufTrans, int TamBufTrans);

        /// <summary>
        /// Prints text with the attributes given: type of letter (1 small, 2 normal, 3 elite),
        /// italic, underlined, double height and bold, each 1 to turn on.
        /// </summary>
        [DllImport("MP2032.dll")]
        public static extern int FormataTX(string BufTras, int TipoLetra, int italic, int sublin, int expand, int enfat);
    }
}
