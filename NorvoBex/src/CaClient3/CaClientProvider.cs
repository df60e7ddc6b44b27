/*
 * Implements the CommonCA contract for CA type 1001 from certificates held as embedded text.
 * CAInit records the unit type and parses the two certificates; the certificate getters then read
 * the serial number, subject, expiry, issuer and DER exports from them. Signing, verification,
 * encryption and PIN checks return fixed or prefix-based strings and never call a cryptographic
 * routine. The script builders produce page JavaScript, and the unit type is spliced into two of
 * its lines. CAInit must run before any certificate getter, and CAClose nulls both certificates,
 * so the getters throw until CAInit runs again.
 */
using System;
using NorvoBex;
using CaContracts;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace CaClient3
{
	// 以下是模拟加密机SDK的实现，根据项目情况，自行添加
    internal class CaClientProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, which the constructor fills with two empty
        /// strings.
        /// </summary>
        private string[] progIds;
        private X509Certificate2 signCert;
        private X509Certificate2 encryptCert;
        /// <summary>
        /// Set to 1001 by the constructor and overwritten by CAInit; EpClientJS writes its decimal
        /// text into the generated script.
        /// </summary>
        private int unitType;

        public override int CAType()
        {
            return 1001;
        }
        public override string[] GetProgID()
        {
            return this.progIds;
        }
        public override int CAInit(int type)
        {
            this.unitType = type;
            // Both fields are cleared before loading, so a parse exception in LoadCertificates can
            // never leave the previous pair in place.
            this.signCert = null;
            this.encryptCert = null;
            this.LoadCertificates();
            // Returns 1 whenever loading completes; a parse failure surfaces as an exception, not
            // as a status code.
            return 1;
        }
        public override void CAClose()
        {
            this.signCert = null;
            this.encryptCert = null;
        }

        public override int CertInit(int type, string certInfo, string password)
        {
            // Ignores all three arguments and reports 1.
            return 1;
        }

        private void LoadCertificates()
        {
            string signCertText = 模拟证书信息.用户签名证书;
            string encryptCertText = 模拟证书信息.用户签名证书;
            // The embedded text is turned into UTF-8 bytes for the byte-array constructor, so it
            // must be a textual certificate form that this constructor accepts.
            this.signCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(signCertText));
            this.encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(encryptCertText));
        }

        public override string GetCertSN()
        {
            return this.signCert.SerialNumber;
        }

        public override string GetCertUnitName()
        {
            return this.signCert.Subject;
        }

        public override string GetCertValidDate()
        {
            // Uses a 24-hour clock with zero padding, so a quarter past three in the afternoon on
            // the expiry day appears as 15:15:00.
            return this.signCert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public override string GetCertDN(string field)
        {
            // Returns the issuer name for every value of field.
            return this.signCert.Issuer;
        }
        public override string GetCertConext()
        {
            // X509ContentType.Cert exports the DER encoding, which is then Base64-encoded so it
            // can travel as a string.
            return System.Convert.ToBase64String(this.signCert.Export(X509ContentType.Cert));
        }
        public override string SignData(string data, short flag)
        {
            // The result is the literal prefix followed by the data unchanged; flag is not read.
            return "模拟签名结果:" + data;
        }
        public override string DataVerify(string source, string signature, string certificate, short mode, string extra, short flag1, short flag2)
        {
            // Returns "true" for any input, as does DataVerifyOnServer.
            return "true";
        }
        public override string DataVerifyOnServer(string source, string signature, string certificate)
        {
            return "true";
        }
        public override string GetCertEncrypt()
        {
            return System.Convert.ToBase64String(this.encryptCert.Export(X509ContentType.Cert));
        }


        public override string GetEncryptSK(string data, string certificate)
        {
            // Output is the same prefix that GetDecryptSK splits on, so the two methods
            // round-trip.
            return "模拟加密结果:" + data;
        }
        public override string GetDecryptSK(string data)
        {
            // Splitting "模拟加密结果:abc" on the prefix yields "" and "abc", and element 1 is returned;
            // input without the prefix yields one element and throws IndexOutOfRangeException, and
            // a second occurrence of the prefix cuts the result short.
            return data.Split(new string[] { "模拟加密结果:" }, System.StringSplitOptions.None)[1];
        }
        public override int CheckUserPin(string pin)
        {
            // Returns 2 for every PIN without examining it.
            return 2;
        }


        public override int GetCerType()
        {
            return 1;
        }
        public override AlvorioCAType.EpCertType CertType()
        {
            // The double-certificate type matches the separate signing and encryption certificates
            // this class loads.
            return AlvorioCAType.EpCertType.MPDoubleCert;
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Setting the base flag to false selects the second branch below and also leaves the
            // flag false on the base object after this call.
            base.IsIEBrowser = false;//云动态锁使用
            if (base.IsIEBrowser)
            {
                script.AppendLine(StringTable.StringTable.GetString2(2463308));
                script.AppendLine(StringTable.StringTable.GetString2(2464898));
                script.AppendLine(StringTable.StringTable.GetString2(2465964));
                script.AppendLine(StringTable.StringTable.GetString2(2467232));
                script.AppendLine(StringTable.StringTable.GetString2(2468182));
                script.AppendLine(StringTable.StringTable.GetString2(199042));
                script.AppendLine(StringTable.StringTable.GetString2(2468692));
                script.AppendLine(StringTable.StringTable.GetString2(2469160));
                script.AppendLine(StringTable.StringTable.GetString2(2469684));
                script.AppendLine(StringTable.StringTable.GetString2(2470186));
                script.AppendLine(StringTable.StringTable.GetString2(807970));
                script.AppendLine(StringTable.StringTable.GetString2(2470648));
                script.AppendLine(StringTable.StringTable.GetString2(628590));
                script.AppendLine(StringTable.StringTable.GetString2(2471988));
                script.AppendLine(StringTable.StringTable.GetString2(391392));
                script.AppendLine(StringTable.StringTable.GetString2(2472700));
                script.AppendLine(StringTable.StringTable.GetString2(2473778));
                script.AppendLine(StringTable.StringTable.GetString2(2474430));
                script.AppendLine(StringTable.StringTable.GetString2(2475500));
                script.AppendLine(StringTable.StringTable.GetString2(2476532));
                script.AppendLine(StringTable.StringTable.GetString2(118890));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(2842428));
                script.AppendLine(StringTable.StringTable.GetString2(2479688) + unitType.ToString() + StringTable.StringTable.GetString2(2479720));
                script.AppendLine(StringTable.StringTable.GetString2(2479730));
                script.AppendLine(StringTable.StringTable.GetString2(2480182));
                script.AppendLine(StringTable.StringTable.GetString2(2480612));
                script.AppendLine(StringTable.StringTable.GetString2(2480914));
                script.AppendLine(StringTable.StringTable.GetString2(2481204));
                script.AppendLine(StringTable.StringTable.GetString2(2481518));
                script.AppendLine(StringTable.StringTable.GetString2(2482876));
                script.AppendLine(StringTable.StringTable.GetString2(2847332) + unitType.ToString() + StringTable.StringTable.GetString2(2483844));
                script.AppendLine(StringTable.StringTable.GetString2(180634));
                script.AppendLine(StringTable.StringTable.GetString2(181168));
                script.AppendLine(StringTable.StringTable.GetString2(181698));
                script.AppendLine(StringTable.StringTable.GetString2(182224));
                script.AppendLine(StringTable.StringTable.GetString2(182754));
                script.AppendLine(StringTable.StringTable.GetString2(183298));
                script.AppendLine(StringTable.StringTable.GetString2(2484116));
                script.AppendLine(StringTable.StringTable.GetString2(184576));
                script.AppendLine(StringTable.StringTable.GetString2(185108));
                script.AppendLine(StringTable.StringTable.GetString2(185890));
                script.AppendLine(StringTable.StringTable.GetString2(2847568));
                script.AppendLine(StringTable.StringTable.GetString2(187332));
                script.AppendLine(StringTable.StringTable.GetString2(187970));
                script.AppendLine(StringTable.StringTable.GetString2(188394));
            }
            return script;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder();
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Trimming then appending one slash turns "/" into "/" and "/app" into "/app/", so the
            // script path never contains a double slash; HttpContext.Current must exist, which
            // holds only during a request.
            string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // Emits a document.write call that makes the browser load the gather-info script
            // relative to the application root.
            script.AppendLine("document.write('<script language=\"javascript\" src=\"" + appPath + "webservice/EpClient/EpClient8_15/EpClientGatherinfo.js\"></script>');");
            return script;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string GetDeviceNum()
        {
            return "ZB-视讯-123123";
        }

        public override string GetCertSKID()
        {
            return "E34ACCDB8D48B6959279A1E382C548654ED76D6F";
        }

        public CaClientProvider()
        {
            // Two empty entries make GetProgID return a two-element array before any
            // initialisation.
            this.progIds = new string[] { "", "" };
            this.unitType = 1001;
        }
    }
}
