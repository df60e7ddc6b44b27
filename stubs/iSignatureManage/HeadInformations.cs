// Stand-in for the COM interop library iSignatureManage (KingGrid's iSignature seal manager, a
// vendor ActiveX that can't be had here): only the seal header that 018's seal controls read, as
// the interop library gives it: the interface IHeadInformations and its coclass interface.
namespace iSignatureManage
{
    public interface IHeadInformations
    {
        string SignName { get; }
        string ImgValue { get; }
        string SerialNumber { get; }
    }

    public interface HeadInformations : IHeadInformations
    {
    }
}
