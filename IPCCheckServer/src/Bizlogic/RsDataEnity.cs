/*
 * Plain property bags with no behaviour: RsDataEnity groups a list of control strings, a Custom
 * block of renewal certificate and key strings, and a Status code and text.
 */
using System.Collections.Generic;

namespace IPCCheckServer.Bizlogic
{
    public class Custom
    {
        /// <summary>
        /// A plain string, separate from the Status class that RsDataEnity holds.
        /// </summary>
        public string status { get; set; }
        public string renewalSignatureCert { get; set; }
        public string renewalEncryptionCert { get; set; }
        public string renewalEncryptionPrivateKey { get; set; }
    }
    public class Status
    {
        public string code { get; set; }
        public string text { get; set; }
    }
    public class RsDataEnity
    {
        public List<string> controls { get; set; }
        public Custom custom { get; set; }
        public Status status { get; set; }
    }
}
