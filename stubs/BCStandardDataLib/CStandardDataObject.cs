// Stand-in for the COM interop library BCStandardDataLib (Biceng's seal data object, a vendor
// ActiveX that can't be had here): only what 018's PDFSignCombiner calls. Its COM class is not
// registered on this machine, so making one fails as interop does then (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace BCStandardDataLib
{
    public interface IStandardDataObject3
    {
        void LoadFrom(string data);
        object ExtraData { get; }
    }

    public interface CStandardDataObject : IStandardDataObject3
    {
    }

    public class CStandardDataObjectClass : CStandardDataObject
    {
        public CStandardDataObjectClass()
        {
            throw new COMException("BCStandardDataLib.CStandardDataObject is not registered.", unchecked((int)0x80040154));
        }

        public void LoadFrom(string data) { }
        public object ExtraData { get { return null; } }
    }
}
