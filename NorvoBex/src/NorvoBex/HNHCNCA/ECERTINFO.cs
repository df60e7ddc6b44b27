namespace NorvoBex.HNHCNCA
{
    /// <summary>
    /// The item codes HNHCNCAImp passes to the HNCA control's GetCertInfo(int, string) (missing from
    /// the part; ints, as the driver passes them without a cast). The numbers are those its own
    /// client script uses for the same items ("0, 1, 2, 6, 8, 9 stand in for the ECERTINFO names").
    /// </summary>
    static class ECERTINFO
    {
        public const int INFO_DN = 0;
        public const int INFO_ISSUERDN = 1;
        public const int INFO_SN = 2;
        public const int INFO_NOTAFTERTIME = 6;
        public const int INFO_CONTEXT = 8;
        public const int INFO_SUBJECTKEYIDENTIFIER = 9;
    }
}
