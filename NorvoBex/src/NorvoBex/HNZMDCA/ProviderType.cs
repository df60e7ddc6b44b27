namespace NorvoBex.HNZMDCA
{
    /// <summary>
    /// The CA type code HNZMDCAImp reports (missing from the part): 116, HNZMDCA's number in
    /// AlvorioCAType.EpCATypes, which its renamed twin App.ClientScripts3.ClientScriptLayout returns.
    /// </summary>
    enum ProviderType
    {
        HN_ZMD = 116,
    }
}
