/*
 * Overrides the members of CaCertificateProvider3 to supply a fixed set of answers and script
 * text. It returns a constant type code. It builds a client script and a client object script line
 * by line from StringTable entries, and reads a certificate-type label from the same table. The
 * other hooks get fixed values. Each script method builds a new StringBuilder per call, so a
 * caller can append to one result without changing the next.
 */
using System.Text;

namespace App.ClientScripts
{
  using StringTable = global::ResourceStrings.StringTable;
  internal class ClientScriptRenderer : CertificateClient4.CaCertificateProvider3
  {
    
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override int CAType()
    {
      return 203;
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS()
    {
      // Twenty table entries are added in this fixed order, each ended by AppendLine with a line
      // terminator, so reordering these calls reorders the emitted script lines.
      StringBuilder epClientJs = new StringBuilder();
      epClientJs.AppendLine(StringTable.Get(161344));
      epClientJs.AppendLine(StringTable.Get(27642));
      epClientJs.AppendLine(StringTable.Get(243510));
      epClientJs.AppendLine(StringTable.Get(244706));
      epClientJs.AppendLine(StringTable.Get(164802));
      epClientJs.AppendLine(StringTable.Get(165988));
      epClientJs.AppendLine(StringTable.Get(245892));
      epClientJs.AppendLine(StringTable.Get(167276));
      epClientJs.AppendLine(StringTable.Get(167676));
      epClientJs.AppendLine(StringTable.Get(249056));
      epClientJs.AppendLine(StringTable.Get(168504));
      epClientJs.AppendLine(StringTable.Get(168944));
      epClientJs.AppendLine(StringTable.Get(249484));
      epClientJs.AppendLine(StringTable.Get(169708));
      epClientJs.AppendLine(StringTable.Get(170416));
      epClientJs.AppendLine(StringTable.Get(170744));
      epClientJs.AppendLine(StringTable.Get(247256));
      epClientJs.AppendLine(StringTable.Get(242234));
      epClientJs.AppendLine(StringTable.Get(248328));
      epClientJs.AppendLine(StringTable.Get(172954));
      return epClientJs;
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientObj()
    {
      StringBuilder jsObjJs = new StringBuilder();
      // A single table entry makes up the whole object script, followed by one line terminator.
      jsObjJs.AppendLine(StringTable.Get(173478));
      return jsObjJs;
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS4JS()
    {
      // Nothing is appended, so callers receive an empty builder rather than null and this
      // provider adds no text here.
      StringBuilder jsAXObjJs = new StringBuilder();
      return jsAXObjJs;
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override string EpClientAxdName()
    {
      return "";
    }
    /// <summary>
    /// Always reports that no root check is needed for this provider.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool NeedRootCheck()
    {
      return false;
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override string ZhengShuType()
    {
      return StringTable.Get(34224);
    }

    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ClientScriptRenderer()
    {
      // Runs once per instance, before any override can be called on it.
      Bootstrap.WarmupTrigger.Touch();
    }
    
    
  }
}
