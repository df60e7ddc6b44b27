/*
 * Declares two Ep_ comment-event delegates for _IZJGGZYPDFPlugInCtrlEvents, each with the sender
 * and a matching argument.
 */
namespace AxZJGGZYPDFSignatureLib {
    public delegate void _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterAddCommentEventHandler(object sender, _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterAddCommentEvent e);
    public delegate void _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterDelCommentEventHandler(object sender, _IZJGGZYPDFPlugInCtrlEvents_Ep_AfterDelCommentEvent e);
}
