/*
 * Declares eight event-handler delegates for the IPDFReaderEvents interface. Each takes the sender
 * and an argument object whose type name is the delegate's name without Handler. The same eight
 * event names reappear under _IPDFReaderHelperEvents in AxiWebPDFHelperLib as distinct delegate
 * types, so instances are not interchangeable.
 */
namespace AxiWebPDF {
    public delegate void IPDFReaderEvents_OnAddSignatureEventHandler(object sender, IPDFReaderEvents_OnAddSignatureEvent e);
    public delegate void IPDFReaderEvents_OnDelSignatureEventHandler(object sender, IPDFReaderEvents_OnDelSignatureEvent e);
    public delegate void IPDFReaderEvents_OnKeyPressEventHandler(object sender, IPDFReaderEvents_OnKeyPressEvent e);
    public delegate void IPDFReaderEvents_OnMenuClickEventHandler(object sender, IPDFReaderEvents_OnMenuClickEvent e);
    public delegate void IPDFReaderEvents_OnModSignatureEventHandler(object sender, IPDFReaderEvents_OnModSignatureEvent e);
    public delegate void IPDFReaderEvents_OnPageNoChangeEventHandler(object sender, IPDFReaderEvents_OnPageNoChangeEvent e);
    public delegate void IPDFReaderEvents_OnStatusEventHandler(object sender, IPDFReaderEvents_OnStatusEvent e);
    public delegate void IPDFReaderEvents_OnToolsClickEventHandler(object sender, IPDFReaderEvents_OnToolsClickEvent e);
}
