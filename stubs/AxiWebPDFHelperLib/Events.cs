// Stand-in for the event argument classes of the AxiWebPDFHelperLib interop assembly (the
// iWebPDFHelper ActiveX control, which can't be had here), named by the delegates in 001. No code
// reads them, so they carry no fields.
namespace AxiWebPDFHelperLib
{
    public class _IPDFReaderHelperEvents_OnAddSignatureEvent { }
    public class _IPDFReaderHelperEvents_OnDelSignatureEvent { }
    public class _IPDFReaderHelperEvents_OnKeyPressEvent { }
    public class _IPDFReaderHelperEvents_OnMenuClickEvent { }
    public class _IPDFReaderHelperEvents_OnModSignatureEvent { }
    public class _IPDFReaderHelperEvents_OnPageNoChangeEvent { }
    public class _IPDFReaderHelperEvents_OnStatusEvent { }
    public class _IPDFReaderHelperEvents_OnToolsClickEvent { }
}
