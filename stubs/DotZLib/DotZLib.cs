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
        /// outFile, replacing it.
        /// </summary>
        public static void Decompress(string inFile, string outFile)
        {
            using (FileStream input = File.OpenRead(inFile))
            {
                int cmf = input.ReadByte();
                int flg = input.ReadByte();
                if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) + flg) % 31 != 0)
                    throw new InvalidDataException("not a zlib stream: " + inFile);
                using (DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress))
                using (FileStream output = File.Create(outFile))
                {
                    inflater.CopyTo(output);
                }
            }
        }
    }
}
