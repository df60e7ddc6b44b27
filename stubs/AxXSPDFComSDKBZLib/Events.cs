// Stand-in for the event argument classes of the AxXSPDFComSDKBZLib interop assembly (the
// XSPDFComSDKBZ ActiveX control, which can't be had here), named by the delegates in 001. No code
// reads them, so they carry no fields.
namespace AxXSPDFComSDKBZLib
{
    public class _DXSPDFComSDKBZEvents_AfterAddCommentEvent { }
    public class _DXSPDFComSDKBZEvents_AfterDeleteCommentEvent { }
    public class _DXSPDFComSDKBZEvents_AfterUpdateCommentInfoEvent { }
}
