// Stand-in for the COM interop library BCDataLib (Biceng's data persister, a vendor ActiveX that
// can't be had here): only the interface that 018's PDFSignCombiner casts to.
namespace BCDataLib
{
    public interface IDataPersister
    {
        object get_Value(string name);
    }
}
