/*
 * Holds the string from the DeleteSignFinish callback, stored unchanged for handlers.
 */
namespace AxiWebPDFEditorLib
{
    public class _DiWebPDFEditorEvents_DeleteSignFinishEvent
    {

        public string bSucceed;

        public _DiWebPDFEditorEvents_DeleteSignFinishEvent(string bSucceed)
        {
            this.bSucceed = bSucceed;
        }

    }
}
