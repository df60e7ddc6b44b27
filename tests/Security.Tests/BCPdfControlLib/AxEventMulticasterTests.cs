using System;
using AxiWebPDFEditorLib;
using AxTZPDFViewerLib;
using Xunit;

namespace Security.Tests.BCPdfControlLibPart
{
    public class AxEventMulticasterTests
    {
        [Fact]
        public void TZPDFViewer_SignEvent_ReachesTheControlsHandler_WithTheControlAsSender()
        {
            using (var viewer = new AxTZPDFViewer())
            {
                object sender = null;
                int signed = 0, opened = 0;
                viewer.AfterSignPDF += (s, e) => { sender = s; signed++; };
                viewer.AfterOpenFile += (s, e) => opened++;
                TZPDFViewerLib._DTZPDFViewerEvents sink = new AxTZPDFViewerEventMulticaster(viewer);

                sink.AfterSignPDF();

                Assert.Same(viewer, sender);
                Assert.Equal(1, signed);
                Assert.Equal(0, opened);
            }
        }

        [Fact]
        public void iWebPDFEditor_SignFinish_PassesTheControlsValueUnchanged()
        {
            using (var editor = new AxiWebPDFEditor())
            {
                _DiWebPDFEditorEvents_SignFinishEvent got = null;
                editor.SignFinish += (s, e) => got = e;
                iWebPDFEditorLib._DiWebPDFEditorEvents sink = new AxiWebPDFEditorEventMulticaster(editor);

                sink.SignFinish("0");

                Assert.Equal("0", got.bSucceed);
            }
        }
    }
}
