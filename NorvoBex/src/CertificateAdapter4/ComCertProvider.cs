/*
 * Adapts a COM seal-and-certificate control to the NorvoBex.CommonCA contract. It creates the
 * control from a CLSID, reads a device name and signing certificate from it, and then answers
 * certificate queries, signing, verification and chunked encryption by calling the control's
 * members by name through reflection. CAInit must run first to create sealControl, and CertInit
 * next to fill deviceName and signCert. Members that call the control before then fail inside
 * their try blocks and, after logging, return an empty or failure value. Signing and decryption
 * first pass through CheckPinAuthenticate, which may show a PIN dialog. The remaining overrides
 * return fixed values or build HTML fragments that place ActiveX objects in a web page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using static NorvoBex.CABase;
using System.Web;
using System.Windows.Forms;
using System.IO;
namespace CertificateAdapter4
{
    internal class ComCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Device name from the control's GetDevName, set by CertInit. It is the first argument to
        /// the signing, auth, encryption and decryption calls, and it stays empty until CertInit
        /// gets a non-empty name.
        /// </summary>
        private string deviceName;
        /// <summary>
        /// Late-bound COM object created in CAInit and released in CAClose. Every call goes through
        /// InvokeMember by member name, so a wrong name or argument count only shows up at run
        /// time, as an exception.
        /// </summary>
        private object sealControl;
        /// <summary>
        /// Certificate text cached by CertInit and refetched by HasSignCert when empty. It is the
        /// first argument to ReadSealInfo and the value GetCertConext returns.
        /// </summary>
        private string signCert;
        // The certificate markers and the chunk separator, as the readable twin BDHCAImp writes them.
        private const string BEGIN = "-----BEGIN CERTIFICATE-----";
        private const string END = "-----END CERTIFICATE-----";
        /// <summary>
        /// GetEncryptSK joins encrypted chunks with this string and GetDecryptSK splits on it, so
        /// the two must use the same value.
        /// </summary>
        private const string Split_Str = "★";

        public ComCertProvider()
        {
            // Both strings start empty. Until CertInit fills signCert, HasSignCert treats the
            // empty value as missing and asks the control again.
            deviceName = "";
            signCert = "";
            // GetProgID hands back this same array, so a caller that writes into it changes what
            // later calls see.
            progIds = new string[] { "ProgId.Placeholder1", "ProgId.Placeholder2" };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 210;
        }

        private string[] progIds;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {


            return progIds;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int SvsURL)
        {
            try
            {

                // Resolves the COM class from its CLSID and creates an instance. If the class is
                // not registered, the creation throws, the catch logs it and the method returns 0.
                Type sealType = Type.GetTypeFromCLSID(new Guid("3BD1ECF8-D068-43E0-9341-09BF6F4E548D"));
                sealControl = Activator.CreateInstance(sealType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CAInit Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops the reference without calling any close member on the control. After this,
            // calls that use sealControl throw inside their try blocks until CAInit runs again.
            sealControl = null;
        }



        //证书初始化
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int iType, string iValue, string iErrMessage)
        {
            try
            {
                // A null result from GetDevName makes ToString throw, and the catch turns that
                // into 0. So a null device name and an empty one both end initialization with 0.
                deviceName = sealControl.GetType().InvokeMember("GetDevName", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, null).ToString();
                if (string.IsNullOrEmpty(deviceName))
                {
                    return 0;
                }

                // Caches the signing certificate for the device. An empty result still returns 1,
                // and HasSignCert tries the read again later.
                signCert = sealControl.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, 1 }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CertInit Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns true at once for non-empty text, without checking it against the device. For
        /// empty text it repeats CertInit's GetSignCert call and stores any non-empty result in
        /// signCert, so a caller that passes signCert and then reads signCert sees the refreshed
        /// value. Exceptions from the control reach the caller's catch.
        /// </summary>
        private bool HasSignCert(string sInContext)
        {
            if (string.IsNullOrEmpty(sInContext))
            {
                sInContext = sealControl.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, 1 }).ToString();
                if (!string.IsNullOrEmpty(sInContext))
                {
                    signCert = sInContext;
                    return true;
                }

                return false;

            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    // Reads from the cached certificate through ReadSealInfo. The second argument
                    // (2 here) is the only difference between this call and those in
                    // GetCertUnitName, GetCertValidDate and GetCertDN. A missing certificate and
                    // an exception both give an empty string.
                    return sealControl.GetType().InvokeMember("ReadSealInfo", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { signCert, 2 }).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertSN Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    return sealControl.GetType().InvokeMember("ReadSealInfo", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { signCert, 49 }).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertUnitName Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    return sealControl.GetType().InvokeMember("ReadSealInfo", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { signCert, 6 }).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertValidDate Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string type)
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    return sealControl.GetType().InvokeMember("ReadSealInfo", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { signCert, 33 }).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertDN Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (HasSignCert(signCert))
                {
                    // Returns the cached certificate text itself, which HasSignCert may just have
                    // fetched.
                    return signCert;
                }

                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertConext Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }

        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string sInData, short iZhengShuIndex)
        {
            try
            {

                // Signing needs an authenticated device. A failed PIN check returns an empty
                // string, the same result as an exception, so callers cannot tell the two apart.
                if (CheckPinAuthenticate())
                {
                    return sealControl.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, sInData }).ToString();
                }
                else
                {
                    return "";
                }


            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SignData Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace + "\r\nKey=" + sInData);
                return "";
            }


        }

        /// <summary>
        /// Skips the prompt when GetAuthState reports the device as already authenticated.
        /// Convert.ToBoolean turns a null state into false, which leads to the prompt. Otherwise a
        /// modal PIN dialog opens and the PIN is read whatever the dialog result, then used to log
        /// in; only the exact string "1" counts as success. A failed login shows a message box and
        /// returns false. Exceptions are not caught here and go to the caller's catch.
        /// </summary>
        private bool CheckPinAuthenticate()
        {
            if (Convert.ToBoolean(sealControl.GetType().InvokeMember("GetAuthState", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName })))
            {
                return true;
            }
            PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
            pinDialog.ShowDialog();

            string pin = pinDialog.GetPin();
            if (sealControl.GetType().InvokeMember("LoginSealUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, pin }).ToString() == "1")
            {
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("密码错误！");
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string sInData, string sInSource, string sInSignature, short iEncodeType, string sInCertContext, short iZhengShuIndex, short iSignMethod)
        {
            try
            {


                // Checks sInData against sInSignature on the device named by deviceName. A match
                // returns the Chinese pass text, while a mismatch and an exception both return
                // "1". Callers must therefore compare with the pass text rather than treat "1" as
                // success.
                if (sealControl.GetType().InvokeMember("VerifySignValue", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, sInData, sInSignature }).ToString() == "1")
                {
                    return "验证通过";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "DataVerify Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace + "\r\nKey=" + sInData + "\r\nsInSource=" + sInSource + "\r\nsInSignature=" + sInSignature);
                return "1";
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sInData, string sInSignature, string sGetSealData)
        {
            // Returns "1" without calling the control, the same value DataVerify gives for a
            // failed check.
            return "1";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Same GetSignCert call as CertInit but with 0 as the second argument. The result
                // is not cached and there is no HasSignCert check, so an empty string from the
                // control comes straight back.
                return sealControl.GetType().InvokeMember("GetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, 0 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetCertEncrypt Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts sInData chunk by chunk and returns the pieces joined by Split_Str. The branch
        /// depends on whether sInSource names an existing file. If it does, each chunk goes to the
        /// control's SignData with the file's text, stripped of certificate markers and line
        /// breaks. If not, each chunk goes to SealEncrypt with deviceName and 0, the form that
        /// GetDecryptSK undoes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sInData, string sInSource)
        {
            //进行转换最长200，转换成200字符一组
            List<string> dataList = new List<string>();
            // Splits the input into 200-character chunks, each encrypted on its own. Example: 450
            // characters gives chunks at 0–199 and 200–399, then a 50-character tail. When the
            // length is an exact multiple of 200 (say 400), no tail chunk is added. A null sInData
            // throws here, before the try blocks, so it is not logged.
            if (sInData.Length > 200)
            {
                string split = "";

                int i = 0;
                for (; i < (sInData.Length / 200); i++)
                {
                    split = sInData.Substring(i * 200, 200);
                    dataList.Add(split);
                }

                // After the loop, i equals Length / 200, so this takes whatever follows the last
                // full chunk, if anything does.
                if (i * 200 < sInData.Length)
                {
                    split = sInData.Substring(i * 200, (sInData.Length) - i * 200);
                    dataList.Add(split);
                }
            }
            else {
                dataList.Add(sInData);
            }

           

            string sRcByte2 = "";

            if (File.Exists(sInSource))
            {
                ShowLog("开始对称加密");

                // ReadAllText runs before the try. A read failure therefore reaches the caller
                // unlogged, and the finally that deletes pub.key does not run.
                string pubkeyinfo = File.ReadAllText(sInSource).Replace(BEGIN, "").Replace(END, "");
                // Carriage returns and line feeds are removed so the key text reaches the control
                // as one unbroken line.
                pubkeyinfo = pubkeyinfo.Replace("\r", "");
                pubkeyinfo = pubkeyinfo.Replace("\n", "");

                try
                {
                    foreach (string s in dataList)
                    {
                        sRcByte2 =  sRcByte2 + sealControl.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { s, pubkeyinfo }).ToString()+Split_Str;
                    }
                    // TrimEnd drops the trailing separator: chunks that encrypt to "A" and "B"
                    // give "A★B★", then "A★B". It removes every trailing ★, including any that end
                    // the last encrypted piece itself.
                    return sRcByte2.TrimEnd('★');

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                    return "";

                }
                finally
                {

                    // Deletes pub.key in the application's startup folder once this branch ends,
                    // on success or failure. The path is fixed and does not come from sInSource,
                    // and File.Delete does nothing when the file is absent.
                    File.Delete(Application.StartupPath + "\\pub.key");
                }
            }
            else
            {
                ShowLog("开始非对称加密");

                try
                {

                    foreach (string s in dataList)
                    {
                        // deviceName and the 0 argument match the SealDecrypt call in
                        // GetDecryptSK, which reverses this branch.
                        sRcByte2 = sRcByte2 + sealControl.GetType().InvokeMember("SealEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, s, 0 }).ToString()+Split_Str;
                    }
                    return sRcByte2.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                    return "";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sInData)
        {
            string sRcByte2 = "";

            string sRcByte3 = "";
            try
            {
                // Decryption needs the same PIN check as SignData, and a failed check returns an
                // empty string. A null sInData throws inside the try, so it is logged and also
                // returns an empty string.
                if (CheckPinAuthenticate())
                {
                    // StringSplitOptions.None keeps empty pieces. An empty piece from a
                    // doubled separator is still passed to
                    // SealDecrypt. The decrypted pieces are joined with no separator, giving back
                    // the original text in chunk order.
                    string[] dataarr = sInData.Split(new string[] { Split_Str }, StringSplitOptions.None);

                    foreach (string s in dataarr)
                    {
                        // Each piece's result is appended in order. A null result from the control
                        // makes ToString throw, and the whole call then returns an empty string,
                        // discarding pieces already decrypted.
                        sRcByte2 = sealControl.GetType().InvokeMember("SealDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, sealControl, new object[] { deviceName, s, 0 }).ToString();
                        sRcByte3 += sRcByte2;
                    }

                    return sRcByte3;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetDecryptSK Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";

            }


        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            string url = "";

            // AxVersion from the app settings becomes the codeBase of the EpSVS and EpDocPage
            // objects. When it is missing or empty, the built-in default is used.
            string axVersion = ConfigurationManager.AppSettings["AxVersion"];
            if (string.IsNullOrEmpty(axVersion))
            {
                axVersion = "v8.0.1";
            }

            // Outside an HTTP request url stays empty, so the last object gets an empty codeBase.
            // Inside one, url starts with the application path minus its trailing slash. The
            // millisecond part of the current time (0–999) is added as d, and version= is left
            // with no value.
            if (HttpContext.Current != null)
            {
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/axserver.do?methodname=downepsignjsazkey&d=" + DateTime.Now.Millisecond.ToString() + "&version=";
            }

            StringBuilder sb1 = new StringBuilder();
            // Each AppendLine adds one hidden element (width and height 0) with its id and class
            // id. The caller gets the StringBuilder to write into the page.
            sb1.AppendLine("<OBJECT "
         + "id='EpSignOcx' "
         + "classid='clsid:E41B674B-21FB-48C4-9AD4-08EDFFDBB29E' "
         + "height=0 "
         + "width=0 "
         + "viewastext> "
         + "<PARAM NAME='_Version' VALUE='1.0'> "
         + "<PARAM NAME='_ExtentX' VALUE='0'> "
         + "<PARAM NAME='_ExtentY' VALUE='0'> "
         + "<PARAM NAME='_StockProps' VALUE='0'> "
         + "</OBJECT>");

            sb1.AppendLine("<OBJECT "
         + "id='EpCertOcx' "
         + "classid='clsid:82CB7F4E-02D3-4DD4-B6A9-01BA90FFEB94' "
         + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
        + "id='EpVideo' "
        + "classid='clsid:D3A5DF7D-628B-4FC1-9541-F9BE8D92DBAD' "
        + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
          + "id='EpSealEntrust' "
          + "classid='clsid:9155086B-3543-4049-937F-65CDE51EA62C' "
          + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
         + "id='EpPageSetting' "
         + "classid='clsid:D52D1097-4F64-4860-AAAC-9C309A08F935' "
         + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
         + "id='EpTimeMarkSignOcx' "
         + "classid='clsid:FAA64829-1B22-4A7F-8173-61174A3BED58' "
         + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
        + "id='EpSVS' "
        + "classid='clsid:453B6AEF-244E-48A2-9794-675224ED3E68' "
        + "codeBase='" + axVersion + "' "
        + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
        + "id='EpDocOffice' "
        + "classid='clsid:74D1164A-435C-41E7-9354-F2117B16D752' "
        + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
       + "id='EpDocPage' "
       + "classid='clsid:54D65B63-DAA8-4CA0-A79A-7469D4BC8464' "
       + "codeBase='" + axVersion + "' "
       + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
     + "id='EpSVSHelper' "
     + "classid='clsid:954E9F5E-60B2-4912-886E-D0ED643C2844' "
     + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
         + "id='EpHelper' "
         + "classid='clsid:EDFEDBD5-911D-4CC0-8D5F-BD0B68BF3C80' "
         + "height=0 width=0 VIEWASTEXT></OBJECT>");

            sb1.AppendLine("<OBJECT "
         + "id='EpWord' "
         + "classid='clsid:28DE2F37-22E4-4001-B75E-59ECC6A4BA4E'>"
         + "<PARAM NAME='_Version' VALUE='3495579'> "
         + "<PARAM NAME='_ExtentX' VALUE='1852'> "
         + "<PARAM NAME='_ExtentY' VALUE='989'> "
         + "<PARAM NAME='_StockProps' VALUE='0'></OBJECT>");
            // These three tags use the element name OBJECT_cons, start with blank lines, and reuse
            // the class ids of EpDocPage, EpSignOcx and EpDocOffice above.
            sb1.AppendLine("\r\n\r\n"
         + "<OBJECT_cons id='xianbu' "
         + "classid='clsid:54D65B63-DAA8-4CA0-A79A-7469D4BC8464' "
         + "height=0   width=0 style='BORDER: 0px'></OBJECT>");
            sb1.AppendLine("\r\n"
         + "<OBJECT_cons id='signocx' "
         + "classid='clsid:E41B674B-21FB-48C4-9AD4-08EDFFDBB29E' "
         + "height=0   width=0 style='BORDER: 0px'></OBJECT>");
            sb1.AppendLine("\r\n"
               + "<OBJECT_cons id='signocxconver' "
               + "classid='clsid:74D1164A-435C-41E7-9354-F2117B16D752' "
               + "height=0   width=0 style='BORDER: 0px'></OBJECT>");
            sb1.AppendLine("\r\n"
               + "<OBJECT id='FineReader4' "
               + "classid='clsid:631E8B9F-AAC7-4006-A9A1-0215B1D26FF2' "
               + "height=0 width=0></OBJECT>");
            // The last object takes url as its codeBase and is followed by a div with the
            // imageShow_4264 id.
            sb1.AppendLine("\r\n"
                  + "<OBJECT 	id='carastudioWOW' "
                  + "classid='clsid:53C98C75-09D4-49D2-B34C-D4EC1233F3FD' "
                  + "codeBase='" + url + "'>"
                  + "<div id='imageShow_4264'></div>");


            return sb1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb1 = new StringBuilder();

            // Emits only the EpSignOcx object, with the same class id as in EpClientJS but with a
            // codebase that names a DLL and version, and with different extent parameters.
            sb1.AppendLine("<object ID='EpSignOcx'"
         + " CLASSID='CLSID:E41B674B-21FB-48C4-9AD4-08EDFFDBB29E'"
         + " codebase=\"epaacert.dll#version=8,0,0,8\">");
            sb1.AppendLine("<param name='_Version' value='65536'>"
         + "<param name='_ExtentX' value='2646'>"
         + "<param name='_ExtentY' value='1323'>"
         + "<param name='_StockProps' value='0'></object>");
            return sb1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Fixed label for the certificate type, naming the signing certificate.
            return "签名证书";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb1 = new StringBuilder();
            // HttpContext.Current is read without a null check, so this method must run during an
            // HTTP request.
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/js/EpSignOcxh5written.js";


            // defer makes the browser run the script only after the page has been parsed.
            sb1.AppendLine("<script defer='defer' src='" + url + "'></script>");


            return sb1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string code)
        {
            try
            {
                // Uses a fresh control instance and its own device-name lookup instead of
                // sealControl and deviceName. It works without CAInit or CertInit and leaves their
                // fields unchanged. It returns 1 only when LoginSealUSBKey returns "1"; an empty
                // device name, a failed login or any exception gives 0.
                object sealDevice = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3BD1ECF8-D068-43E0-9341-09BF6F4E548D")));

                string sDevName = sealDevice.GetType().InvokeMember("GetDevName", System.Reflection.BindingFlags.InvokeMethod, null, sealDevice, null).ToString();
                if (string.IsNullOrEmpty(sDevName))
                {
                    return 0;
                }

                if (sealDevice.GetType().InvokeMember("LoginSealUSBKey", System.Reflection.BindingFlags.InvokeMethod, null, sealDevice, new object[] { sDevName, code }).ToString().Equals("1"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CheckUserPin Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return 0;
            }


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string sUid)
        {
            // Declared outside the try so the finally can dispose the control whether the read
            // succeeds or throws.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;

            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();

                // Between BeginInit and EndInit the control is added to a new Form's Controls
                // collection, giving it a parent container before its members are called.
                axOcxToChen.BeginInit();
                Form form = new Form();
                form.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();

                // Registers the license with sUid before the serial is read.
                axOcxToChen.XSAddAboutLicense(sUid);

                // Null and empty results both come back as an empty string.
                string XTLicStr = axOcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(XTLicStr))
                {
                    return "";
                }
                else
                {
                    return XTLicStr;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetDeviceNumWithLic Failed:" + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                // Unlike the other members, this one logs and then rethrows, so callers receive
                // the exception.
                throw ex;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps fixed keys to DLL and class names. A new dictionary is built on each call, so a
            // caller's changes do not carry over to later calls.
            Dictionary<string, string> dic = new Dictionary<string, string>() {
             { "SealCert", "xsol_signocx32.dll" },
             { "ClassId", "xsol_signocx32.CCbl31Ex" },
             {"SignCert"  , "xsol_signerocx64.dll"}
            };

            return dic;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsCheckOverdue()
        {
            // Fixed flag: overdue checks are requested for this adapter.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed flag: no root check is requested for this adapter.
            return false;
        }
    }
}
