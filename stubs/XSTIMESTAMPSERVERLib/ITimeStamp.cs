// Stand-in for the COM interop library XSTIMESTAMPSERVERLib (XinShu's time-stamp merger, a vendor
// ActiveX that can't be had here): only the interfaces that 018's PDFSignCombiner calls. The COM
// class is created by CLSID; on a machine without it that creation fails, as it does here.
using System.Runtime.InteropServices;

namespace XSTIMESTAMPSERVERLib
{
    [ComImport, Guid("0B0B3C1E-5F0A-4F7B-9C6E-1A2D3E4F5A61"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IITimeStamp
    {
        [DispId(1)] void RemoveAll();
        [DispId(2)] void AddMergeData(string fileName);
        [DispId(3)] int OpenFile(string fileName, string password);
    }

    [ComImport, Guid("0B0B3C1E-5F0A-4F7B-9C6E-1A2D3E4F5A62"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITimeStamp
    {
    }
}
