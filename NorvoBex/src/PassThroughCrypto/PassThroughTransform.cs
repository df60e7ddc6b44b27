using System;
using System.Security.Cryptography;

namespace PassThroughCrypto
{
    /// <summary>The transform for files stored without encryption: bytes go out as they came in.</summary>
    public class PassThroughTransform : ICryptoTransform
    {
        public int InputBlockSize
        {
            get { return 1; }
        }

        public int OutputBlockSize
        {
            get { return 1; }
        }

        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        public bool CanReuseTransform
        {
            get { return true; }
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);
            return inputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = new byte[inputCount];
            Buffer.BlockCopy(inputBuffer, inputOffset, output, 0, inputCount);
            return output;
        }

        public void Dispose()
        {
        }
    }
}
