/*
 * A hidden COM sink object whose public cookie field holds the registration that is later used for
 * unadvising.
 */
namespace evneNia
{
  using System.Runtime.InteropServices;
  [TypeLibType(TypeLibTypeFlags.FHidden)]
  [ClassInterface(ClassInterfaceType.None)]
  public sealed class _DfjcaControlEvents_SinkHelper : _DfjcaControlEvents
  {
    public int m_dwCookie;
    internal _DfjcaControlEvents_SinkHelper()
    {
    }
  }
}
