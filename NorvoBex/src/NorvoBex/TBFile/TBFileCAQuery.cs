namespace NorvoBex.TBFile
{
    /// <summary>
    /// A request to the sign page's helper or the QR-code server and the answer filled into it: the
    /// head of a TBFileCAContext and a CustomBean body (qrcodeid, qrstatus, qrinfo). The same bean
    /// as 016's DetectionTool2 MPCAhelper TBFileCAQuery; the QR-code forms fill body.qrcodeid,
    /// iWebNet's and TorveRex's HTTP handlers read body.qrinfo and set body.qrstatus.
    /// </summary>
    public class TBFileCAQuery
    {
        public HeadBean head;

        public CustomBean body;
    }
}
