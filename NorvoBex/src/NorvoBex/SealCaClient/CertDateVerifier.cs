/*
 * Sends a certificate serial number to a CA server named in configuration as a small XML document
 * and returns the reply text. It also declares a data holder for seal details in which every field
 * is a string.
 */
using System;
using System.Text;
using log4net;
using System.Configuration;
using System.Net;

namespace NorvoBex.SealCaClient
{
    public class CertDateVerifier
    {
        public static string VerifyCerDate(string sn)
        {
            WebClient my = new WebClient();
            string url2 = ConfigurationManager.AppSettings["CAServerUrl"];
            string data;
            // The serial goes into the userCertSN element exactly as passed. The appId value is
            // read from appSettings on each call.
            data = "<ZJSN><appId>" + ConfigurationManager.AppSettings["CA_projectMark"] + "</appId>" +
                    "<userCertSN>" + sn + "</userCertSN></ZJSN>";
            Byte[] PostjsonBuytes= System.Text.UTF8Encoding.UTF8.GetBytes(data);
            // UploadData sends an HTTP POST by default. The reply is decoded as UTF-8 and returned
            // without parsing, and a network or HTTP failure surfaces as an exception.
            Byte[] bytes = my.UploadData(url2, PostjsonBuytes);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

    }

    public class SealInfo
    {
        public string index;
        public string sealname;
        public string sealimg;
        public string sealtype;
        public string sealdata;
        public string sealguid;
        public string encrypttype;
        public string signcert;
        public string dealimgtype;
        public string sealtime;
        public string certname;
        public string sealPicH;
        public string sealPicW;
    }
}
