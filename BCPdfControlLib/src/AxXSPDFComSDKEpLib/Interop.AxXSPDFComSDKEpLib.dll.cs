/*
 * Declares five delegates for _DXSPDFComSDKEpEvents. Each takes the sender and an argument object
 * named after its event.
 */
namespace AxXSPDFComSDKEpLib {
    public delegate void _DXSPDFComSDKEpEvents_AfterAddCommentEventHandler(object sender, _DXSPDFComSDKEpEvents_AfterAddCommentEvent e);
    public delegate void _DXSPDFComSDKEpEvents_AfterDeleteCommentEventHandler(object sender, _DXSPDFComSDKEpEvents_AfterDeleteCommentEvent e);
    public delegate void _DXSPDFComSDKEpEvents_AfterUpdateCommentInfoEventHandler(object sender, _DXSPDFComSDKEpEvents_AfterUpdateCommentInfoEvent e);
    /// <summary>
    /// The Ep_-prefixed pair are separate delegate types from the unprefixed AfterAddComment and
    /// AfterDeleteComment ones, so an instance of one cannot be passed where the other is expected.
    /// </summary>
    public delegate void _DXSPDFComSDKEpEvents_Ep_AfterAddCommentEventHandler(object sender, _DXSPDFComSDKEpEvents_Ep_AfterAddCommentEvent e);
    public delegate void _DXSPDFComSDKEpEvents_Ep_AfterDelCommentEventHandler(object sender, _DXSPDFComSDKEpEvents_Ep_AfterDelCommentEvent e);
}
