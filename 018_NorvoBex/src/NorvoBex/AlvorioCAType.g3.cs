namespace NorvoBex
{
    public partial class AlvorioCAType
    {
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
