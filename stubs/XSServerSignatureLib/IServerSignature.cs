// Stand-in for the COM interop library XSServerSignatureLib (XinShu's server-side seal merger, a
// vendor ActiveX that can't be had here): only the interfaces that 018's PDFSignCombiner calls.
// The COM class behind them is created by CLSID; on a machine without it that creation fails,
// as it does here. Compiled by NorvoBex, in one assembly with 018's pieces of this library.
using System.Runtime.InteropServices;

namespace XSServerSignatureLib
{
    [ComImport, Guid("4C5E3D5B-77C4-4B5E-9D0B-2F6B0C7E51A1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IServerSignature
    {
        [DispId(1)] void RemoveAll();
        [DispId(2)] void AddMergeData(string data);
        [DispId(3)] void AddMergeDataFromFile(string fileName);
        [DispId(4)] int MergeFile(string fileName, string password);
        [DispId(5)] string XSCalcHash(string digest);
        [DispId(6)] void XSAddMergeDataFromFileEx(string fileName1, string fileName2);
        [DispId(7)] int XSMergeSignatureEx(string fileName, string password);
        [DispId(8)] string XSCalcHashEx(string fileName);
    }

    [ComImport, Guid("4C5E3D5B-77C4-4B5E-9D0B-2F6B0C7E51A2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ServerSignature : IServerSignature
    {
    }
}
