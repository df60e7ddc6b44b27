using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace FlushableCrypto
{
    /// <summary>
    /// The SM4 transform that Sm4Crypto.AesCipher hands out for encrypting or decrypting. The bid-file
    /// writers encrypt many separate values with one transform, so it can be set back to its key
    /// and IV (Reset, ResetIV, Flush) before each value.
    /// </summary>
    public class EncryptionTransform : ICryptoTransform
    {
        private readonly bool forEncryption;
        private readonly byte[] key;
        private readonly byte[] iv;
        private readonly CipherMode mode;
        private readonly PaddingMode padding;
        private IBufferedCipher cipher;

        public EncryptionTransform(bool forEncryption, byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
        {
            this.forEncryption = forEncryption;
            this.key = (byte[])key.Clone();
            this.iv = iv == null ? new byte[16] : (byte[])iv.Clone();
            this.mode = mode;
            this.padding = padding;
            Reset();
        }

        public int InputBlockSize
        {
            get { return 16; }
        }

        public int OutputBlockSize
        {
            get { return 16; }
        }

        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        public bool CanReuseTransform
        {
            get { return true; }
        }

        /// <summary>Starts over from the key and IV, dropping any half-done block.</summary>
        public void Reset()
        {
            IBlockCipher engine = new SM4Engine();
            if (mode == CipherMode.CBC)
            {
                engine = new CbcBlockCipher(engine);
            }
            cipher = padding == PaddingMode.None
                ? new BufferedBlockCipher(engine)
                : new PaddedBufferedBlockCipher(engine, new Pkcs7Padding());
            ICipherParameters parameters = new KeyParameter(key);
            if (mode == CipherMode.CBC)
            {
                parameters = new ParametersWithIV(parameters, iv);
            }
            cipher.Init(forEncryption, parameters);
        }

        /// <summary>Same as Reset: the next value starts again from the first IV.</summary>
        public void ResetIV()
        {
            Reset();
        }

        /// <summary>Same as Reset: drops what is left of the last value before a new one.</summary>
        public void Flush()
        {
            Reset();
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = cipher.DoFinal(inputBuffer, inputOffset, inputCount);
            Reset();
            return output;
        }

        public void Dispose()
        {
        }
    }
}
