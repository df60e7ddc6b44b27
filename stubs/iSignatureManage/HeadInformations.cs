// Stand-in for the COM interop library iSignatureManage (KingGrid's iSignature seal manager, a
// vendor ActiveX that can't be had here): only the seal header that 018's seal controls read.
namespace iSignatureManage
{
    public interface HeadInformations
    {
        string SignName { get; }
        string ImgValue { get; }
        string SerialNumber { get; }
    }
}
