// Stand-in for DelSole.DotZLibCompressor (a zlib wrapper library that is not served): only the call that 007
// makes, a whole-file zlib decompression, over System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace DelSole.DotZLibCompressor
{
    public static class DotZLib
    {
        /// <summary>
        /// Decompresses the zlib stream (RFC 1950: a two-byte header, then deflate data) in inFile into
        /// outFile, replacing it. The stream may follow a four-byte length, as in the files that 007's
        /// QBFileTypeHelper recognises as zlib files (header at offset 4).
        /// </summary>
        public static void Decompress(string inFile, string outFile)
        {
            using (FileStream input = File.OpenRead(inFile))
            {
                byte[] head = new byte[6];
                int n = input.Read(head, 0, 6);
                int start;
                if (n >= 2 && IsZlibHeader(head[0], head[1]))
                    start = 2;
                else if (n >= 6 && IsZlibHeader(head[4], head[5]))
                    start = 6;
                else
                    throw new InvalidDataException("not a zlib stream: " + inFile);
                input.Position = start;
                using (DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress))
                using (FileStream output = File.Create(outFile))
                {
                    inflater.CopyTo(output);
                }
            }
        }

        private static bool IsZlibHeader(byte cmf, byte flg)
        {
            return (cmf & 0x0F) == 8 && ((cmf << 8) + flg) % 31 == 0;
        }
    }
}
