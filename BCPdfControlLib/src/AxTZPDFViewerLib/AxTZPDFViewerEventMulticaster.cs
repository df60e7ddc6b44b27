/*
 * Relays callbacks from the viewer's COM event sink interface to the wrapper control that owns
 * this sink. Each interface method builds an empty EventArgs and calls the matching Raise method
 * on the parent, passing the parent as sender, so handlers see the wrapper control rather than
 * this sink. The only state is the parent reference, set once in the constructor.
 */
namespace AxTZPDFViewerLib {
        
        
        /// <summary>
        ///This class forwards calls from an event sink interface (_DTZPDFViewerEvents) to a delegate.</summary>
        [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
        public class AxTZPDFViewerEventMulticaster : TZPDFViewerLib._DTZPDFViewerEvents {
            
            /// <summary>
            /// Serves as both the target of every Raise call and the sender passed to it; the
            /// constructor does not check it, so a null parent makes every callback throw a
            /// NullReferenceException.
            /// </summary>
            private AxTZPDFViewer parent;
            
            public AxTZPDFViewerEventMulticaster(AxTZPDFViewer parent) {
                this.parent = parent;
            }
            
            /// <summary>
            /// The parent's Raise method name is Raise plus On plus the callback name, so callbacks
            /// already starting with On map to a doubled prefix, such as RaiseOnOnTZPdfViewerLoad.
            /// </summary>
            public virtual void OnTZPdfViewerLoad() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnOnTZPdfViewerLoad(parent, e);
            }
            
            public virtual void OnTZPdfOpened() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnOnTZPdfOpened(parent, e);
            }
            
            public virtual void OnTZPdfSignComplete() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnOnTZPdfSignComplete(parent, e);
            }
            
            /// <summary>
            /// Methods are virtual, so a subclass can override a single callback without
            /// reimplementing the whole interface.
            /// </summary>
            public virtual void AfterControlReady() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterControlReady(parent, e);
            }
            
            public virtual void AfterOpenFile() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterOpenFile(parent, e);
            }

            public virtual void AfterCloseFile()
            {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterCloseFile(parent, e);

            }
            
            public virtual void AfterSignPDF() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterSignPDF(parent, e);
            }
            
            public virtual void AfterDelSignature() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterDelSignature(parent, e);
            }
            
            public virtual void AfterAddComment() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterAddComment(parent, e);
            }
            
            public virtual void AfterDelComment() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterDelComment(parent, e);
            }
            
            /// <summary>
            /// No details about the updated comment reach handlers, because the EventArgs passed on
            /// is empty.
            /// </summary>
            public virtual void AfterUpdateCommentInfo() {
                System.EventArgs e = new System.EventArgs();
                this.parent.RaiseOnAfterUpdateCommentInfo(parent, e);
            }
        }
}
