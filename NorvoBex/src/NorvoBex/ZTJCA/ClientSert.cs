/*
 * Plain data holder with a settable CertType number, CommonName and CRLUrl, and no behaviour.
 */
using System;

namespace NorvoBex.ZTJCA
{
    class ClientSert
    {
        public Int32 CertType { get; set; }
        public string CommonName { get; set; }
        public string CRLUrl { get; set; }
    }
}
