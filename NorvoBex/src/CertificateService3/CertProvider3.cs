/*
 * Adapts the certificate control hosted on CertForms.HostForm to the NorvoBex.CommonCA contract.
 * CAInit builds a HostForm and keeps its control in CertControl, which every certificate operation
 * then calls, and CAClose drops that reference. Most operations first call SelectCertificate or
 * SelectEncryptCertificate so the control has a signing or encryption certificate chosen before
 * GetCertInfo, signing or envelope calls run. CheckUserPin and GetDeviceNum create the control
 * themselves when CertControl is null; other methods depend on CAInit having run, and otherwise
 * hit a null reference that their catch blocks log. Failures are logged through ShowLog or
 * WriteLog and returned as "", "F", 0 or 2 instead of being thrown, and the EpClient methods
 * return HTML and script fragments for a browser page.
 */
using System;
using System.Text;
using System.Collections.Generic;
using static NorvoBex.CABase;
using System.IO;
using System.Runtime.CompilerServices;

namespace CertificateService3
{
    internal class CertProvider3 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Shared state for all operations: the certificate chosen by SetCertEx stays selected
        /// inside this control between calls, so each GetCertInfo reads whichever certificate was
        /// selected last. It is assigned by CAInit, CheckUserPin and GetDeviceNum, and set to null
        /// by CAClose.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl CertControl;
        /// <summary>
        /// Filled once in the constructor and handed out by GetProgID as the same array instance,
        /// not a copy.
        /// </summary>
        private string[] progIds;


        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported to the base class; it does not depend on any state.
            return 265;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int m)
        {
            try
            {
                 // The form is constructed only to reach its hosted control; the form object
                 // itself is not kept, only axHncaCtrl1 is stored.
                 CertForms.HostForm hostForm = new CertForms.HostForm();
                CertControl = hostForm.axHncaCtrl1;  
                return 1;
            }
            catch (Exception e)
            {
                // Returning 0 tells the caller initialisation failed; CertControl keeps whatever
                // value it had before.
                ShowLog("初始化HNCA证书组件失败：" + e.Message+Environment.NewLine+ "堆栈输出：" + e.StackTrace);
                return 0;
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, methods that do not recreate the control fail on the null reference and
            // return their error value from the catch block.
            CertControl = null;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SelectCertificate()
        {
            // The choose type is set before every selection; SetCertEx is then called with empty
            // keyword, key name and device serial, the literal pin "empty" and login type "1".
            // Callers in this class discard the returned string and use only the side effect of
            // selecting the certificate.
            CertControl.SetCertChooseType(1);
            //------------------certType, keyWord, keyName, devSN, pin,errMsg, lgnType
            return CertControl.SetCertEx("SGD_CERT_SIGN", "", "", "", "empty", "", "1").ToString();
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SelectEncryptCertificate()
        {
            // Same as SelectCertificate except that the certificate type argument asks for the
            // encryption certificate.
            CertControl.SetCertChooseType(1);
            //------------------certType, keyWord, keyName, devSN, pin,errMsg, lgnType
            return CertControl.SetCertEx("SGD_CERT_ENCRYPT", "", "", "", "empty", "", "1").ToString();
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int m,string CertType, string CaSite)
        {
            try
            {
                // Always returns 1; none of the arguments are used.
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("初始化CertObjectEx异常：" + e.Message +Environment.NewLine+ "堆栈输出：" + e.StackTrace);
                return 0;
            }

        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Selecting first makes the following GetCertInfo read from the signing
                // certificate.
                SelectCertificate();
                return CertControl.GetCertInfo(2, "");
            }
            catch (Exception e)
            {
                ShowLog("获取证书SN异常：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                SelectCertificate();
                // Item 0 is parsed below as a comma-separated list of name=value pairs.
                String dn = CertControl.GetCertInfo(0, "");

                String organizationName;
                // Worked example: for "CN=u1, O=Org1, C=CN" the first "O=" is found, the text
                // after it is "Org1, C=CN", and cutting at the first comma yields "Org1". Without
                // a comma, everything after "O=" is returned; spaces are not trimmed.
                int start = dn.IndexOf("O=");
                if (start == -1)
                {
                    // A name with no "O=" yields an empty unit name rather than an error.
                    return "";
                }
                organizationName = dn.Substring(start + 2);
                int end = organizationName.IndexOf(",");
                if (end != -1)
                {
                    organizationName = organizationName.Substring(0, end);
                }

                return organizationName;
            }
            catch (Exception e)
            {
                ShowLog("获取证书单位名称异常：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }

        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                SelectCertificate();
                // Item 6 is returned exactly as the control gives it; no date parsing happens
                // here.
                return CertControl.GetCertInfo(6, "");

            }
            catch (Exception e)
            {
                ShowLog("获取证书有效期异常：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string DNName)
        {
            try
            {
                // Makes no selection of its own, so it reads from the certificate the control
                // currently has selected; the DNName argument is not consulted.
                return CertControl.GetCertInfo(1, "");

            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2323974) + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                SelectCertificate();
                // Item 8 of the signing certificate; GetCertEncrypt reads the same item after
                // selecting the encryption certificate.
                return CertControl.GetCertInfo(8, "");

            }
            catch (Exception e)
            {
                ShowLog("获取证书Context异常：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string OriginalData, short isHaseOriginal)
        {
            try
            {
                //选择本地自然人的SM2签名用证书：
                SelectCertificate();

                // Signs with the selected signing certificate, passing an empty first argument;
                // the isHaseOriginal argument is not used.
                var signedData = CertControl.GMSM2Sign("", OriginalData);

                return signedData.ToString();

            }
            catch (Exception ex)
            {
                ShowLog("SignData异常：" + ex.Message +Environment.NewLine+ "堆栈输出：" + ex.StackTrace + "OriginalData：" + OriginalData);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strOrigalData_Base64, string szSignedMessage, string strSignCert_Base64, short isHaseOrigal, string P7Singed, short isDetach, short isGBK)
        {
            try
            {
                // The control takes certificate, original data and signature in that order, which
                // differs from this method's parameter order. Only a return of 0 counts as
                // verified; every other code gives "F".
                int ret= CertControl.GMSM2VerifySign(strSignCert_Base64, strOrigalData_Base64, szSignedMessage);
                if (ret == 0)
                {
                    return "T";
                }
                else
                {
                    return "F";
                }
            }
            catch (Exception ex)
            {
                ShowLog("VerifySignedMessageEx异常：" + ex.Message + Environment.NewLine + "堆栈输出：" + ex.StackTrace +"原文:"+ strOrigalData_Base64+ "签名:"+ szSignedMessage+ "证书:"+ strSignCert_Base64);
                return "F";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string signMessage, string signCert)
        {
            try
            {
                // No server-side check happens here: the call is logged and "F" is returned.
                WriteLog(LogLevel.Info, "此版本的服务器不支持验证签名的请用服务器端的ZWDTSDKV2_InfoVeri.asmx验证");
                return "F";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2324108) + ex.Message + Environment.NewLine + "堆栈输出：" + ex.StackTrace );
                return "T";//出异常的时候不影响原流程
            }
        }
       

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Selects the encryption certificate so item 8 is read from it instead of the
                // signing certificate.
                SelectEncryptCertificate();
                return CertControl.GetCertInfo(8, "");

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2324182) + ex.Message + Environment.NewLine + "堆栈输出：" + ex.StackTrace);
                return "";
            }
        }


        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strOrigalData_Base64, string cerByte64FilePath)
        {
            // The recipient certificate comes from the file when the path exists, otherwise from
            // the encryption certificate on the key; either way a failed envelope call leaves the
            // result as "".
            string P7EnvelopedData;
            //判断证书文件是否存在：
            if (File.Exists(cerByte64FilePath))
            {
                ShowLog("证书文件存在");
                string TxtSM2Cert = File.ReadAllText(cerByte64FilePath);
                // Strips the PEM header and footer so only the base64 body reaches the control;
                // the two following Replace calls remove further table strings from the text.
                TxtSM2Cert = TxtSM2Cert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");


                TxtSM2Cert = TxtSM2Cert.Replace(StringTable.StringTable.GetString2(80340), "");
                TxtSM2Cert = TxtSM2Cert.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // File reading sits before this try, so only errors from the envelope call
                    // itself are converted to "".
                    P7EnvelopedData = CertControl.GMSM2EncryptEnvelop(strOrigalData_Base64, TxtSM2Cert);

                }
                catch (Exception ex)
                {
                    ShowLog("EncryptEnvelop异常：" + ex.Message + Environment.NewLine + "堆栈输出：" + ex.StackTrace);
                    P7EnvelopedData = "";
                }

            }
            else
            {
                ShowLog("证书文件不存在,使用KEY");
                try
                {
                    SelectEncryptCertificate();
                    // Item 8 of the encryption certificate is passed as the recipient certificate,
                    // matching what the file branch supplies.
                    string TxtSM2Cert = CertControl.GetCertInfo(8, "");
                    string signedData = CertControl.GMSM2EncryptEnvelop(strOrigalData_Base64, TxtSM2Cert);

                    ShowLog("签名结果：" + signedData);
                    P7EnvelopedData = signedData;
                }
                catch (Exception e)
                {
                    ShowLog("证书初始化失败：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                    P7EnvelopedData = "";
                }
            }
            return P7EnvelopedData;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strP7EnData)
        {
            try
            {
               // Decryption uses the encryption certificate, so it is selected first; the signing
               // certificate would not match the envelope.
               SelectEncryptCertificate();
               return CertControl.GMSM2DecryptEnvelop(strP7EnData);
            }
            catch (Exception e)
            {
                ShowLog("信封解密失败：" + e.Message +Environment.NewLine+ "堆栈输出：" + e.StackTrace);
                return "";
            }

        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The script's OnInit looks up the element with id HNCACtrl, which EpClientObj emits,
            // so both fragments must be placed on the same page. It returns 1 when the element is
            // reachable even if SetOCXVersion throws; only an outer failure inserts the message
            // into the page body and returns -1.
            sb.AppendLine(" <script language=javascript>");
            sb.AppendLine(" var clsid=\'CLSID:4C1CCA1C-6747-40D5-8ED0-32211D7C04D7\';");

            sb.AppendLine(" function OnInit() {");
            sb.AppendLine("  try");
            sb.AppendLine("     {");
            sb.AppendLine("     var pObjectObj = document.getElementById(\'HNCACtrl\');");
            sb.AppendLine("     var version = \'HNCA Version 3.2.0.181113-SM2\';");
            sb.AppendLine("     try");
            sb.AppendLine("     {");
            sb.AppendLine("       pObjectObj.SetOCXVersion(version);");
            sb.AppendLine("     }");
            sb.AppendLine("     catch (e)");
            sb.AppendLine("     {}");
            sb.AppendLine("     return 1;");
            sb.AppendLine("     }");
            sb.AppendLine("      catch(e)");
            sb.AppendLine("     {");
            sb.AppendLine("     var mm=\"<w>初始化加密组件失败。请下载hnca.apk安装包安装，并开启对应权限。</w>\";");
            sb.AppendLine("     document.body.insertAdjacentHTML(\'beforeEnd\',mm);");
            sb.AppendLine("     return -1;");
            sb.AppendLine("     }");
            sb.AppendLine(" }");
            sb.AppendLine(" </script>");
            return sb;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Two object elements are emitted; the one with id HNCACtrl is the element OnInit in
            // EpClientJS looks up.
            sb.AppendLine(" <object classid=\'clsid:219FC7C7-3C8A-461C-9595-7F8B1EFE88E9\' id=\'HNCACtrl\' name=\'HNCACtrl\'></object>");
            sb.AppendLine(" <object classid=\'clsid:0DE45C77-9A59-456C-BD0A-C5F5EA35092B\' id=\'PDFCtrl\' name=\'PDFCtrl\' ></object>");
            return sb;

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is contributed for this case.
            StringBuilder sb = new StringBuilder();
          
            return sb;

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }


        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "FZZS";
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strPin)
        {
            try
            {
                string cert;
                // Creates the control on demand the same way CAInit does, so the PIN check works
                // even before initialisation.
                if (CertControl == null)
                {
                     CertForms.HostForm hostForm = new CertForms.HostForm();
                    CertControl = hostForm.axHncaCtrl1;
                }
                CertControl.SetCertChooseType(1);
                // The encryption certificate is selected and its item 0 is passed with the PIN to
                // CheckUkey. Results: 1 when CheckUkey returns 0, 0 for any other code, and 2 when
                // an exception occurs, so callers can tell a wrong PIN from a failure.
                CertControl.SetCertEx("SGD_CERT_ENCRYPT", "", "", "", "empty", "", "1");
                cert = CertControl.GetCertInfo(0, "");
                if (CertControl.CheckUkey(strPin, cert) == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("校验密码失败：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return 2;
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            //--- 1为单证书    2为双证书
            return 1;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                string zzxlh;
                if (CertControl == null)
                {
                     CertForms.HostForm hostForm = new CertForms.HostForm();
                    CertControl = hostForm.axHncaCtrl1;                    
                }
                CertControl.SetCertChooseType(1);
                CertControl.SetCertEx("SGD_CERT_SIGN", "", "", "", "empty", "", "1");
                // Reads item 9 of the signing certificate, selected just above; a null result is
                // mapped to "".
                zzxlh = CertControl.GetCertInfo(9, "").ToString();
                if (zzxlh == null)
                {
                    return "";
                }

                return zzxlh;
            }
            catch (Exception e)
            {
                ShowLog("获取证件型号失败：" + e.Message + Environment.NewLine + "堆栈输出：" + e.StackTrace);
                return "";
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller may change it without affecting
            // later calls.
            var m2 = new Dictionary<string, string>
            {
                {"isHaseOriginal","0" },//SignData版本不能为1
                {"DigestAlgorithm", StringTable.StringTable.GetString2(2326456) },
                {"GenAltCert", StringTable.StringTable.GetString2(2328420) }
            };
            return m2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertProvider3()
        {
            // The constructor supplies the single ProgID returned by GetProgID, so it is available
            // before CAInit runs.
            progIds = new string[] { StringTable.StringTable.GetString2(742888) };
        }
    }
}
