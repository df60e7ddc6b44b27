/*
 * Derives key bytes from a password and salt PBKDF2-style, with HMAC over a caller-chosen digest.
 * DeriveKey sets the shared HMAC field, then fills each digest-sized block through ComputeBlock
 * and trims the result.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace KeyDerivation
{
    class Pbkdf2KeyDeriver
    {
        /// <summary>
        /// Set by DeriveKey; ComputeBlock relies on it being set first.
        /// </summary>
        private IMac mac;

        private void ComputeBlock(byte[] password, byte[] salt, int iterations, byte[] seed, byte[] output, int outOffset)
        {
            int i;
            int j;
            byte[] U1 = new byte[mac.GetMacSize()];
            KeyParameter Env_key = new KeyParameter(password);

            mac.Init(Env_key);

            // A null salt is skipped, so the first round covers only the block index.
            if (salt != null)
                mac.BlockUpdate(salt, 0, salt.Length);

            mac.BlockUpdate(seed, 0, seed.Length);

            mac.DoFinal(U1, 0);

            // The output slot starts as U1; later rounds XOR into it.
            Array.Copy(U1, 0, output, outOffset, U1.Length);

            for (i = 1; i != iterations; i++)
            {
                mac.Init(Env_key);

                mac.BlockUpdate(U1, 0, U1.Length);

                // DoFinal overwrites U1, so each round chains from the previous one.
                mac.DoFinal(U1, 0);

                for (j = 0; j != U1.Length; j++)
                {
                    output[outOffset + j] ^= U1[j];
                }
            }
        }
        /// <summary>
        /// Writes i as four big-endian bytes, e.g. 1 gives 00 00 00 01.
        /// </summary>
        private void IntToOctet(byte[] buf, int i)
        {
            buf[0] = (byte)((uint)i >> 24);
            buf[1] = (byte)((uint)i >> 16);
            buf[2] = (byte)((uint)i >> 8);
            buf[3] = (byte)i;
        }


        public byte[] DeriveKey(byte[] password, byte[] salt, int iterationCount, int numKeyBytes, IDigest digest)
        {
            mac = new HMac(digest);

            int hLen = mac.GetMacSize();
            // Ceiling division: 32 bytes with SHA-1 (20) gives (32+19)/20 = 2 blocks, 40 bytes,
            // trimmed to 32 below.
            int l = (numKeyBytes + hLen - 1) / hLen;
            byte[] iBuf = new byte[4];
            byte[] outBytes = new byte[l * hLen];

            for (int i = 1; i <= l; i++)
            {
                // Write the block index into 'iBuf'
                IntToOctet(iBuf, i);

                ComputeBlock(password, salt, iterationCount, iBuf, outBytes, (i - 1) * hLen);
            }

            byte[] result = new byte[numKeyBytes];

            Buffer.BlockCopy(outBytes, 0, result, 0, numKeyBytes);

            return result;
        }
    }
}
