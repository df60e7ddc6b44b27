namespace MessageObject.DateBean
{
    /// <summary>
    /// The record's head in a usage report (CommitDataEnity.Control): when it was made, what kind
    /// of record it is ("HEART", "SCANNED", "SUCCESS", "FAILURE") and a status text (empty, or the
    /// stack trace of a failed first send). Built by CommunicationUnits (028) together with
    /// CommitDataEnity, which 028's CommitData sends.
    /// </summary>
    public class Control
    {
        public string Date { get; set; }

        public string MsgType { get; set; }

        public string StatusCode { get; set; }
    }
}
