// Stand-in for the ThoughtWorks.QRCode library (not served by NuGet): the QR code encoder that
// AtualizarDB calls, handing the encoding on to the QRCoder package.
using System.Drawing;
using System.IO;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE
        {
            ALPHA_NUMERIC,
            NUMERIC,
            BYTE
        }

        public ENCODE_MODE QRCodeEncodeMode = ENCODE_MODE.BYTE;

        public int QRCodeVersion = 7;

        public int QRCodeScale = 4;

        /// <summary>
        /// Encodes the text with error correction M in the version asked for (a larger one when
        /// the text does not fit) and draws it with QRCodeScale pixels a module.
        /// </summary>
        public Bitmap Encode(string content)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M, QRCodeEncodeMode == ENCODE_MODE.BYTE, false, QRCodeGenerator.EciMode.Default, QRCodeVersion))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(QRCodeScale);
                return new Bitmap(new MemoryStream(png));
            }
        }
    }
}
