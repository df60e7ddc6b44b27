/*
 * Declares two delegates for _DiWebPDFEditorEvents, each taking the sender and its event argument.
 */
namespace AxiWebPDFEditorLib {
    public delegate void _DiWebPDFEditorEvents_DeleteSignFinishEventHandler(object sender, _DiWebPDFEditorEvents_DeleteSignFinishEvent e);
    public delegate void _DiWebPDFEditorEvents_SignFinishEventHandler(object sender, _DiWebPDFEditorEvents_SignFinishEvent e);
}
