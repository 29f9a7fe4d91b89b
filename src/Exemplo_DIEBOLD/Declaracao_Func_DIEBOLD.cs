/*
 * Declares static P/Invoke entry points into a native library at a fixed absolute path: one opens
 * a port with serial settings, one closes it by port name, one writes a buffer to it.
 */
using System.Runtime.InteropServices;




namespace Exemplo_DIEBOLD

{
    class Declaracao_Func_DIEBOLD

    {

        [DllImport(@"C:\DordaVio Smartoffice\DLL\MEGENCOM32.dll")]

        public static extern int MEGENCOM32_AbrirDispositivo (string sPort, int lBaudrate, int bParidade, int lNumBits, int lNumStopbits, int lCtrlFluxo);



        [DllImport(@"C:\DordaVio Smartoffice\DLL\MEGENCOM32.dll")]

        public static extern int MEGENCOM32_FecharDispositivo(string sPort);



        /// <summary>
        /// lBytesEscritos is passed by reference so the native call can hand back the number of
        /// bytes it wrote.
        /// </summary>
        [DllImport(@"C:\DordaVio Smartoffice\DLL\MEGENCOM32.dll")]

        public static extern int MEGENCOM32_EscrevernoDispositivo(string sPort, string sBuffer, int lNumBytes, ref int lBytesEscritos);









    }

}
