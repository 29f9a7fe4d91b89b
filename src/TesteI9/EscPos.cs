/*
 * Sends ESC/POS command bytes and text to the Windows printer named in each call, each call as its
 * own RAW spooler job. Every call goes through SendBytes, which opens the printer, starts a
 * document and a page, writes, and closes everything again. No state is kept between calls, so
 * callers issue style, text, feed and cut calls in the order they should print.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TesteI9
{
    /// <summary>
    /// ESC/POS commands for thermal printers installed in Windows, sent raw to the printer
    /// named by each call through the spooler.
    /// </summary>
    public class EscPos
    {
        /// <summary>
        /// Laid out as the Win32 DOC_INFO_1 structure; with pDataType RAW the spooler passes the
        /// bytes on without driver rendering.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", CharSet = CharSet.Ansi)]
        public static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter")]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", CharSet = CharSet.Ansi)]
        public static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter")]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter")]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter")]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter")]
        public static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Sends the bytes to the printer as one raw document; false when the printer does
        /// not open or takes fewer bytes.
        /// </summary>
        public bool SendBytes(string printer, byte[] bytes)
        {
            IntPtr hPrinter;
            if (!OpenPrinter(printer, out hPrinter, IntPtr.Zero))
            {
                return false;
            }
            DOCINFOA di = new DOCINFOA();
            di.pDocName = "EscPos";
            di.pDataType = "RAW";
            // written stays 0 if the document or page does not start, which makes the result
            // false, except for an empty array, where 0 equals 0.
            int written = 0;
            if (StartDocPrinter(hPrinter, 1, di))
            {
                if (StartPagePrinter(hPrinter))
                {
                    WritePrinter(hPrinter, bytes, bytes.Length, out written);
                    // Each End call runs only after its Start succeeded, and the handle is closed
                    // on every path once the printer has opened.
                    EndPagePrinter(hPrinter);
                }
                EndDocPrinter(hPrinter);
            }
            ClosePrinter(hPrinter);
            // WritePrinter's own bool is not read; only the count of bytes it took decides the
            // result.
            return written == bytes.Length;
        }

        private bool Send(string printer, params byte[] command)
        {
            return SendBytes(printer, command);
        }

        public bool printText(string printer, string text)
        {
            // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core and
            // later, and no printer code page is selected here.
            return SendBytes(printer, Encoding.Default.GetBytes(text));
        }

        /// <summary>
        /// ESC a n: 0 left, 1 centre, 2 right.
        /// </summary>
        public bool SelectJustification(string printer, int justification)
        {
            // In the default unchecked context the cast keeps the low 8 bits, so 258 sends 2;
            // lineFeed casts the same way.
            return Send(printer, 0x1B, 0x61, (byte)justification);
        }

        public bool lineFeed(string printer, int lines)
        {
            return Send(printer, 0x1B, 0x64, (byte)lines);
        }

        public bool CutPaper(string printer)
        {
            return Send(printer, 0x1D, 0x56, 0x41, 0x00);
        }

        /// <summary>
        /// ESC p 0: pulse on pin 2 that opens the cash drawer.
        /// </summary>
        public bool drawerKick(string printer)
        {
            // Pulse times are in 2 ms units: 0x19 (25) gives 50 ms on and 0xFA (250) gives 500 ms
            // off.
            return Send(printer, 0x1B, 0x70, 0x00, 0x19, 0xFA);
        }

        public bool UnderlineModeText(string printer)
        {
            return Send(printer, 0x1B, 0x2D, 0x01);
        }

        public bool doubleHeightText(string printer)
        {
            // ESC ! sets every mode bit at once, so 0x10 gives double height and clears the other
            // ESC ! modes.
            return Send(printer, 0x1B, 0x21, 0x10);
        }

        public bool emphasizedModeText(string printer)
        {
            return Send(printer, 0x1B, 0x45, 0x01);
        }

        public bool normalModeText(string printer)
        {
            // Clears ESC ! modes, underline and emphasis in one job; justification is left as it
            // was.
            return Send(printer, 0x1B, 0x21, 0x00, 0x1B, 0x2D, 0x00, 0x1B, 0x45, 0x00);
        }

        /// <summary>
        /// GS ( k: model 2, module size 6, error correction M, stores the data, prints it.
        /// </summary>
        public bool printQrcode(string data, string printer)
        {
            // Unlike the other methods, the data comes before the printer name.
            byte[] dados = Encoding.Default.GetBytes(data);
            // The length in pL pH counts the data plus the three bytes 0x31 0x50 0x30; for 300
            // data bytes it is 303, sent as pL 47 and pH 1.
            int tamanho = dados.Length + 3;
            byte[] inicio = { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00,
                              0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x06,
                              0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x31 };
            byte[] guardar = { 0x1D, 0x28, 0x6B, (byte)(tamanho % 256), (byte)(tamanho / 256), 0x31, 0x50, 0x30 };
            byte[] imprimir = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 };
            byte[] tudo = new byte[inicio.Length + guardar.Length + dados.Length + imprimir.Length];
            Array.Copy(inicio, 0, tudo, 0, inicio.Length);
            Array.Copy(guardar, 0, tudo, inicio.Length, guardar.Length);
            Array.Copy(dados, 0, tudo, inicio.Length + guardar.Length, dados.Length);
            Array.Copy(imprimir, 0, tudo, inicio.Length + guardar.Length + dados.Length, imprimir.Length);
            return SendBytes(printer, tudo);
        }
    }
}
