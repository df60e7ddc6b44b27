/*
 * Holds the string from the SignFinish callback, stored unchanged for handlers.
 */
namespace AxiWebPDFEditorLib
{
    public class _DiWebPDFEditorEvents_SignFinishEvent
    {
        public string bSucceed;

        public _DiWebPDFEditorEvents_SignFinishEvent(string bSucceed)
        {
            this.bSucceed = bSucceed;
        }

    }
}
