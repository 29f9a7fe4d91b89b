using System;
using System.Runtime.InteropServices;

namespace Exemplo_MP2032_NãoFiscal
{
    /// <summary>
    /// Passes a command string to a printer library one byte a character (the low byte, Latin-1,
    /// as the Windows ANSI code page gives these command bytes), NUL characters included, in a
    /// buffer ended by one more 0: Mono would send UTF-8 and stop at the first NUL. Used by the
    /// ComandoTX declarations of MP2032 and InterfaceEpsonNF.
    /// </summary>
    class ComandoBytes : ICustomMarshaler
    {
        static readonly ComandoBytes instancia = new ComandoBytes();

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return instancia;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            string s = managedObj as string;
            if (s == null)
            {
                return IntPtr.Zero;
            }
            byte[] bytes = new byte[s.Length + 1];
            for (int i = 0; i < s.Length; i++)
            {
                bytes[i] = (byte)s[i];
            }
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            return p;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            if (pNativeData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pNativeData);
            }
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            throw new NotSupportedException();
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
