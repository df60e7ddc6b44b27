/*
 * Implements a certificate provider for CA type 339 that gets its signing and encryption
 * certificates through a borderless modal QR-scan dialog. ProcessTBFileRequest tags the request
 * with qrapptype 339 and shows the dialog. If the dialog returns OK, it copies the returned
 * certificates, device number, app credentials and a formatted server URL into instance fields.
 * The getter overrides read those fields, so most of them expect a successful ProcessTBFileRequest
 * to have run first.
 */
using NorvoBex.ALVELIO;
using NorvoBex.TBFile;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.VELTENIA
{
    class VELTENIAImp : ALVELIOImp
    {
        private String[] ProgIDS = new String[] { "", "" };
        private String devicenum = "";
        private String AppCode = "";
        private String AppSecret = "";
        /// <summary>
        /// Composite format template whose {0} is filled with the request's mp_serverurl;
        /// ProcessTBFileRequest overwrites this field with the formatted result.
        /// </summary>
        private string Mp_serverurl = "{0}/rest/mcert/frame/signature/getSeSeal";
        private String unitOrgNum = "";
        private X509Certificate2 cert_sign;
        private X509Certificate2 cert_encry;

        public override int CAType()
        {
            return 339;
        }

        public override string GetCertSN()
        {
            // Lower-cases the serial number; reading it requires cert_sign to be loaded.
            return cert_sign.SerialNumber.ToLower();
        }

        public override string GetCertUnitName()
        {
            // Returns empty when no certificate has been loaded yet.
            if (cert_sign == null)
            {
                return "";
            }
            string str = "";
            string subject = cert_sign.Subject;
            // Takes the text after CN= up to the next comma, or to the end of the subject; for
            // example, "CN=Foo, O=Bar" gives start 0 and comma at 6, so Substring(3, 3) yields
            // "Foo".
            int start = subject.IndexOf("CN=");
            int numArray = subject.IndexOf(',', start);
            if (numArray == -1)
            {
                str = subject.Substring(start + 3, subject.Length - start - 3);
            }
            else
            {
                str = subject.Substring(start + 3, numArray - start - 3);
            }
            return str;
        }

        public override string GetCertValidDate()
        {
            return cert_sign.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public override string GetCertDN(string WhichDN)
        {
            // Returns the issuer name whatever WhichDN is passed.
            return cert_sign.Issuer;
        }

        public override string GetCertConext()
        {
            return Convert.ToBase64String(cert_sign.Export(X509ContentType.Cert));
        }

        public override string GetCertEncrypt()
        {
            return Convert.ToBase64String(cert_encry.Export(X509ContentType.Cert));
        }

        public override string ZhengShuType()
        {
            return "2";
        }


        public override RtnMsg ProcessTBFileRequest(TBFileCAContext request)
        {
            try
            {
                using (Form1 frm_ds = new Form1())
                {
                    frm_ds.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> ext = new Dictionary<string, string>();
                    ext.Add("qrapptype", "339");
                    // The ext dictionary is attached before ShowDialog so the form receives the
                    // app type through Request.
                    request.body.qrinfo.ext = ext;
                    frm_ds.StartPosition = FormStartPosition.CenterParent;
                    frm_ds.Request = request;
                    if (frm_ds.ShowDialog() == DialogResult.OK)
                    {
                        // An OK result without a certobject still returns Good and leaves the
                        // earlier field values as they were.
                        if (request.body != null && request.body.qrinfo != null && request.body.qrinfo.certobject != null)
                        {
                            this.cert_sign = new X509Certificate2(Encoding.UTF8.GetBytes(request.body.qrinfo.certobject.signcert));
                            this.cert_encry = new X509Certificate2(Encoding.UTF8.GetBytes(request.body.qrinfo.certobject.decryptcert));

                            this.devicenum = request.body.qrinfo.certobject.devicenum;
                            this.AppCode = request.AppId;
                            this.AppSecret = request.AppSecret;
                            this.Mp_serverurl = string.Format(Mp_serverurl, request.mp_serverurl);
                        }

                        return RtnMsg.Good; ;
                    }
                    // Any result other than OK is reported as the user cancelling the scan.
                    return RtnMsg.Error(EpCAErrorCode.MOBILE_CERT_CANCEL_EXCEPTION, "用户取消扫码，请重新操作！！"); ;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a certificate parsing failure, becomes an error with an
                // empty code and the exception message.
                return RtnMsg.Error("", ex.Message);
            }
        }

        public override string GetUnitOrgNum()
        {
            return unitOrgNum;
        }
    }
}
