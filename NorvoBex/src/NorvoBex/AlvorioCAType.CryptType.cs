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

        /// <summary>
        /// Another older name of EpCreateTBFileSKCryptType, which JSSGXNCAImp compares intCryptType
        /// with: "Net" is the tenderee's certificate, "Local" the bidder's, in the order they encrypt
        /// the session key (as JSSGXNCAImp's log lines for each branch say). Each has the value of
        /// its newer twin.
        /// </summary>
        public enum CreateTBFile_EncryptOrder
        {
            NoEncrypt = EpCreateTBFileSKCryptType.NONE,
            OnlyLocal = EpCreateTBFileSKCryptType.TB,
            NetLocal = EpCreateTBFileSKCryptType.ZB_TB,
            LocalNet = EpCreateTBFileSKCryptType.TB_ZB,
            OnlyNet = EpCreateTBFileSKCryptType.ZB
        }
    }
}
