// Stand-in for ThoughtWorks.QRCode (QRCodeEncoder), which is not served: it hands the encoding on
// to the served QRCoder package and draws the code as a System.Drawing bitmap.
using System;
using System.Drawing;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; } = 4;
        /// <summary>QR version 1-40; 0 picks the smallest that holds the text.</summary>
        public int QRCodeVersion { get; set; } = 7;

        public Bitmap Encode(string content)
        {
            QRCodeGenerator.ECCLevel level;
            switch (QRCodeErrorCorrect)
            {
                case ERROR_CORRECTION.L: level = QRCodeGenerator.ECCLevel.L; break;
                case ERROR_CORRECTION.Q: level = QRCodeGenerator.ECCLevel.Q; break;
                case ERROR_CORRECTION.H: level = QRCodeGenerator.ECCLevel.H; break;
                default: level = QRCodeGenerator.ECCLevel.M; break;
            }
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, level, QRCodeEncodeMode == ENCODE_MODE.BYTE, false,
                       QRCodeGenerator.EciMode.Default, QRCodeVersion <= 0 ? -1 : QRCodeVersion))
            using (QRCoder.QRCode code = new QRCoder.QRCode(data))
            {
                return code.GetGraphic(Math.Max(1, QRCodeScale), Color.Black, Color.White, false);
            }
        }
    }
}
