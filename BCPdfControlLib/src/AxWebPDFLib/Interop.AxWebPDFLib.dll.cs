/*
 * Declares five delegate types for events of the _IWebPDFCtrlEvents interface. Each handler gets
 * the sender and an argument object named after its event.
 */
namespace AxWebPDFLib {
    public delegate void _IWebPDFCtrlEvents_OnFileOpenedEventHandler(object sender, _IWebPDFCtrlEvents_OnFileOpenedEvent e);
    public delegate void _IWebPDFCtrlEvents_OnInsertResultEventHandler(object sender, _IWebPDFCtrlEvents_OnInsertResultEvent e);
    public delegate void _IWebPDFCtrlEvents_OnNetFileSavedEventHandler(object sender, _IWebPDFCtrlEvents_OnNetFileSavedEvent e);
    public delegate void _IWebPDFCtrlEvents_OnSaveNetFileErrorEventHandler(object sender, _IWebPDFCtrlEvents_OnSaveNetFileErrorEvent e);
    public delegate void _IWebPDFCtrlEvents_OnSealDeletedEventHandler(object sender, _IWebPDFCtrlEvents_OnSealDeletedEvent e);
}
