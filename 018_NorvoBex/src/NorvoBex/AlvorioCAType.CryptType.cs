namespace NorvoBex
{
    public partial class AlvorioCAType
    {
        /// <summary>
        /// The older names of EpCreateTBFileSKCryptType that CommonCA's bid-file code compares
        /// intCryptType with: whose certificate encrypts the session key (TB = bidder, ZB/Biao =
        /// tenderee). Each has the value of its newer twin.
        /// </summary>
        public enum EpCreateTBFileCryptType
        {
            UseNoEncrypt = EpCreateTBFileSKCryptType.NONE,
            UseTBCertEncrypt = EpCreateTBFileSKCryptType.TB,
            UseBiaoCertAndTbCertEncrypt = EpCreateTBFileSKCryptType.ZB_TB,
            UseTbCertAndBiaoCertEncrypt = EpCreateTBFileSKCryptType.TB_ZB,
            UseZBCertEncrypt = EpCreateTBFileSKCryptType.ZB
        }
    }
}
