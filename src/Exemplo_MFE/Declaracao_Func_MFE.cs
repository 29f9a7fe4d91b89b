/*
 * Declares stdcall P/Invoke entry points into a native library at a fixed absolute path, for
 * sending sale data, cancelling the last sale, querying the device and associating a signature,
 * each taking a session number first.
 */
using System;
using System.Runtime.InteropServices;

namespace Exemplo_MFE
{
    class Declaracao_Func_MFE
    {
        
        /// <summary>
        /// Each of these returns a raw IntPtr rather than a string, so callers must marshal the
        /// native result themselves; the marshaller does not free that memory.
        /// </summary>
        [DllImport(@"C:\DordaVio SmartOffice\DLL\mfe.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr EnviarDadosVenda(int sessao, string cod, string dados);

        [DllImport(@"C:\DordaVio SmartOffice\DLL\mfe.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CancelarUltimaVenda(int sessao, string cod, string chave, string dadoscancel);

        [DllImport(@"C:\DordaVio SmartOffice\DLL\mfe.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr ConsultarSAT(int sessao);

        [DllImport(@"C:\DordaVio SmartOffice\DLL\mfe.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr AssociarAssinatura(int sessao, string cod, string cnpj, string sign_cnpj);




    }
}
