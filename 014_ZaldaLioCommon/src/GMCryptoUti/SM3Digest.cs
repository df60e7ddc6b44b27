namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// SM3 digest (GB/T 32905), used as new SM3Digest(), BlockUpdate, GetDigestSize (32 bytes) and
    /// DoFinal by TBToolLevelUpTool's BiaoqHelper and MessageObject's FenlaRexHelper; the hashing is
    /// Portable.BouncyCastle's. Partial, so that further members of the class can stand in files of
    /// their own.
    /// </summary>
    public partial class SM3Digest : Org.BouncyCastle.Crypto.Digests.SM3Digest
    {
    }
}
