// Stand-in for TZPDFViewerLib._DTZPDFViewerEvents, the event (source) interface of the TZPDFViewer
// ActiveX control's interop assembly. Its members are those AxTZPDFViewerEventMulticaster (001)
// implements; the control calls them when it raises its events.
namespace TZPDFViewerLib
{
    public interface _DTZPDFViewerEvents
    {
        void OnTZPdfViewerLoad();
        void OnTZPdfOpened();
        void OnTZPdfSignComplete();
        void AfterControlReady();
        void AfterOpenFile();
        void AfterCloseFile();
        void AfterSignPDF();
        void AfterDelSignature();
        void AfterAddComment();
        void AfterDelComment();
        void AfterUpdateCommentInfo();
    }
}
