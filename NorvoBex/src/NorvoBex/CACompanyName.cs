namespace NorvoBex
{
    /// <summary>
    /// The CA-type numbers under the CA companies' driver names, missing from the parts: XJNCAImp and
    /// XJKSCAImp return theirs from CAType(). The values are those of the same CAs in the maker's CA
    /// list (SoftAppLogin: XJNCA = 178, XJKSCA = 302).
    /// </summary>
    public enum CACompanyName
    {
        COMPANYNAME_XJNCAIMP = 178,
        COMPANYNAME_XJKSCAIMP = 302
    }
}
