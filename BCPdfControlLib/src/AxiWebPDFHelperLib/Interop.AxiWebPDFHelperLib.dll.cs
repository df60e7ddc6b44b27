/*
 * Declares eight event-handler delegates for the _IPDFReaderHelperEvents interface. Each takes the
 * sender and an argument object whose type name matches the delegate's name minus the Handler
 * suffix. The event names parallel the IPDFReaderEvents set in AxiWebPDF. These are still separate
 * types, so a handler instance built for one set cannot be attached to the other.
 */
namespace AxiWebPDFHelperLib {
    public delegate void _IPDFReaderHelperEvents_OnAddSignatureEventHandler(object sender, _IPDFReaderHelperEvents_OnAddSignatureEvent e);
    public delegate void _IPDFReaderHelperEvents_OnDelSignatureEventHandler(object sender, _IPDFReaderHelperEvents_OnDelSignatureEvent e);
    public delegate void _IPDFReaderHelperEvents_OnKeyPressEventHandler(object sender, _IPDFReaderHelperEvents_OnKeyPressEvent e);
    public delegate void _IPDFReaderHelperEvents_OnMenuClickEventHandler(object sender, _IPDFReaderHelperEvents_OnMenuClickEvent e);
    public delegate void _IPDFReaderHelperEvents_OnModSignatureEventHandler(object sender, _IPDFReaderHelperEvents_OnModSignatureEvent e);
    public delegate void _IPDFReaderHelperEvents_OnPageNoChangeEventHandler(object sender, _IPDFReaderHelperEvents_OnPageNoChangeEvent e);
    public delegate void _IPDFReaderHelperEvents_OnStatusEventHandler(object sender, _IPDFReaderHelperEvents_OnStatusEvent e);
    public delegate void _IPDFReaderHelperEvents_OnToolsClickEventHandler(object sender, _IPDFReaderHelperEvents_OnToolsClickEvent e);
}
