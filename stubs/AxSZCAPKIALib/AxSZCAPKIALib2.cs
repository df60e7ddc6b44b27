// Stand-in for the other names under which the maker's builds import SZCA's "SZCAPKIA" ActiveX
// control (AxSZCAPKIALib2.AxSZCAPKIA and .PkiActiveXControl, AXSZCAPKIALib.AxSZCAPKIA): the same
// wrapper as AxSZCAPKIALib.AxSZCAPKIA (see there), with no control installed on this machine.
namespace AxSZCAPKIALib2
{
    public class AxSZCAPKIA : AxSZCAPKIALib.AxSZCAPKIA
    {
    }

    public class PkiActiveXControl : AxSZCAPKIALib.AxSZCAPKIA
    {
    }
}

namespace AXSZCAPKIALib
{
    public class AxSZCAPKIA : AxSZCAPKIALib.AxSZCAPKIA
    {
    }
}
