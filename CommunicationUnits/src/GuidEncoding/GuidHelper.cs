/*
 * Reduces a GUID to 8 bytes: XOR its 16 bytes with a seed, take every second byte counting from
 * the end, and clear each byte's top bit. ToBase64Guid instead Base64-encodes all 16 raw bytes.
 */
using System;
using System.Security.Cryptography;

using System.Runtime.InteropServices;

namespace GuidEncoding {
  class GuidHelper {
    private static int xorSeed = 255;
    public static byte[] EncodeGuid(Guid source, int seed = 255) {
      // The seed stays in the static field for later calls. Only its low 8 bits affect the result,
      // because the XOR is cast back to byte.
      GuidHelper.xorSeed = seed;
      return GuidHelper.FoldGuidBytes(source);
    }

    public static string ToBase64Guid(Guid source) {
      byte[] rawBytes = source.ToByteArray();
      return Convert.ToBase64String(rawBytes);
    }

    private static byte[] FoldGuidBytes(Guid g) {
      byte[] rawBytes = g.ToByteArray();
      byte[] sourceData = new byte[rawBytes.Length];
      byte[] targetByte = new byte[8];

      for (int i = 0; i < rawBytes.Length; i++)
      {
        sourceData[i] = (byte)(rawBytes[i] ^ GuidHelper.xorSeed);
      }

      for (int i = 0; i < targetByte.Length; i++)
      {
        // For i from 0 to 7 this reads indexes 15, 13, 11 and so on down to 1.
        targetByte[i] = sourceData[sourceData.Length - 1 - i * 2];
      }

      for (int i = 0; i < targetByte.Length; i++)
      {
        // Subtracting 128 clears the high bit, so every output byte is 0–127; for example, 200
        // becomes 72.
        if (targetByte[i] > 127)
          targetByte[i] = (byte)(targetByte[i] - 128);
      }
      return targetByte;
    }
  }
}
