// Stand-in for iWebPDFEditorLib._DiWebPDFEditorEvents, the event (source) interface of the
// iWebPDFEditor ActiveX control's interop assembly. Its members are those
// AxiWebPDFEditorEventMulticaster (001) implements.
namespace iWebPDFEditorLib
{
    public interface _DiWebPDFEditorEvents
    {
        void SignFinish(string bSucceed);
        void DeleteSignFinish(string bSucceed);
    }
}
