using System;
using System.IO;

namespace ElnoLia.Base64Encoding.FilesEncoding
{
    /// <summary>
    /// The maker's file Base64 decoder (missing from the first commit), as 007's KzjOperate and 019's
    /// TBFileInfo call it: the Base64 text that a tender file's filecontent element held, written to a
    /// file by the caller, is decoded into the output file. Whitespace between the Base64 characters
    /// (the callers keep line breaks) is skipped; the text is read in blocks, so a large embedded
    /// package is never held in memory whole.
    /// </summary>
    public class FilesBase64Decoder
    {
        private readonly string inputFile;
        private readonly string outputFile;

        public FilesBase64Decoder(string inputFile, string outputFile)
        {
            this.inputFile = inputFile;
            this.outputFile = outputFile;
        }

        /// <summary>Decodes the input file into the output file; text that is not Base64 throws FormatException.</summary>
        public void Decode()
        {
            using (StreamReader reader = new StreamReader(inputFile))
            using (FileStream output = File.Create(outputFile))
            {
                char[] block = new char[4096];
                char[] quad = new char[4];
                int filled = 0;
                int read;
                while ((read = reader.Read(block, 0, block.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        if (char.IsWhiteSpace(block[i]))
                            continue;
                        quad[filled++] = block[i];
                        if (filled == 4)
                        {
                            byte[] bytes = Convert.FromBase64CharArray(quad, 0, 4);
                            output.Write(bytes, 0, bytes.Length);
                            filled = 0;
                        }
                    }
                }
                if (filled != 0)
                    throw new FormatException("The Base64 text of " + inputFile + " ends in an incomplete group.");
            }
        }
    }
}
