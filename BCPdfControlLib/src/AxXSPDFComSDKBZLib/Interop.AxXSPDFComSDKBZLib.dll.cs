/*
 * Declares three delegates for the After…Comment events. Each takes the sender and the matching
 * event argument object.
 */
namespace AxXSPDFComSDKBZLib {
    public delegate void _DXSPDFComSDKBZEvents_AfterAddCommentEventHandler(object sender, _DXSPDFComSDKBZEvents_AfterAddCommentEvent e);
    public delegate void _DXSPDFComSDKBZEvents_AfterDeleteCommentEventHandler(object sender, _DXSPDFComSDKBZEvents_AfterDeleteCommentEvent e);
    public delegate void _DXSPDFComSDKBZEvents_AfterUpdateCommentInfoEventHandler(object sender, _DXSPDFComSDKBZEvents_AfterUpdateCommentInfoEvent e);
}
