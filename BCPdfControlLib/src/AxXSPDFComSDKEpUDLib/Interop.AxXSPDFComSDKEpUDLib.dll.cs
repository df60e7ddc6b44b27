/*
 * Declares two Ep_ comment-event delegates. Each takes the sender and its own argument type.
 */
namespace AxXSPDFComSDKEpUDLib {
    public delegate void _DXSPDFComSDKEpUDEvents_Ep_AfterAddCommentEventHandler(object sender, _DXSPDFComSDKEpUDEvents_Ep_AfterAddCommentEvent e);
    public delegate void _DXSPDFComSDKEpUDEvents_Ep_AfterDelCommentEventHandler(object sender, _DXSPDFComSDKEpUDEvents_Ep_AfterDelCommentEvent e);
}
