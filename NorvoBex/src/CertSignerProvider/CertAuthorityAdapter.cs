/*
 * Adapts the PkiActiveXControl ActiveX component to the NorvoBex.CommonCA contract, so callers can
 * read certificate fields, sign and verify data, and wrap or unwrap session keys. CAInit creates a
 * CertHostForm and borrows its control, and every later call goes through that control, so CAInit
 * must run first and CertInit should run before certificate work. Most readers follow one pattern:
 * set a certificate filter, select a key store, and read a value only if that selection succeeded.
 * Failures are caught, passed to ShowLog, and turned into an empty string or a failure code
 * instead of being thrown. The class also emits browser-side script that writes the object tags
 * for the client components.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using CertHostUi;
using System.Windows.Forms;
using System.IO;
using CaContracts;
using AxSZCAPKIALib2;

namespace CertSignerProvider
{
    class CertAuthorityAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// Created on the first DataVerifyOnServer call and reused by every later call on this
        /// instance.
        /// </summary>
        Object serverVerifier = null;

        /// <summary>
        /// Filter passed to AxSetCertFilterStr before each signing-certificate read; in the code
        /// shown it is assigned only in the constructor.
        /// </summary>
        string signCertFilter;
        /// <summary>
        /// Filter used by the encryption-certificate and session-key methods, both through
        /// AxSetCertFilterStr and AxSetCertFilterStrP1.
        /// </summary>
        string encryptCertFilter;
        /// <summary>
        /// Holds the control taken from hostForm; it is null until CAInit succeeds and again after
        /// CAClose, and while it is null each call that uses it throws inside its try block and
        /// returns its failure value.
        /// </summary>
        public PkiActiveXControl PkiControl;
        CertHostForm hostForm;
        string[] progIds;

        public CertAuthorityAdapter()
        {
            signCertFilter = "";
            encryptCertFilter = "";
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 57;
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so a caller that changes an element changes
        /// what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The control is created and configured inside the form's InitializeComponent, so
                // building the form is the step that produces a usable PkiControl.
                hostForm = new CertHostForm();
                PkiControl = hostForm.PkiControl;
                return 1;
            }
            catch (Exception exp)
            {
                // Any exception while building the form is reported and mapped to 0, so callers
                // must check for 1 before using the other methods.
                ShowLog("初始化错误描述:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only the reference is dropped; hostForm is kept and is not disposed here.
            PkiControl = null;
        }

        public override int CertInit(int ncerttype, string uKeyType, string notuseFulCertList)
        {
            try
            {
                // Convert.ToBoolean maps a numeric result to true when it is nonzero; a result
                // that cannot be converted throws and ends in the catch, which returns 0. The
                // three parameters are not used.
                if (Convert.ToBoolean(PkiControl.AxInit()))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                ShowLog("证书初始化异常" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                Object keyStoreOk = 0;
                // The filter has to be set before AxSetKeyStore so that the store selection
                // applies it; this set-then-select order is repeated in every signing-certificate
                // reader below.
                PkiControl.AxSetCertFilterStr(signCertFilter);
                keyStoreOk = PkiControl.AxSetKeyStore();
                // Starts as an empty string so a failed key-store selection returns "" rather than
                // a null that ToString would reject.
                Object result = "";
                if (Convert.ToBoolean(keyStoreOk))
                {
                    result = PkiControl.AxGetCertInfo("SERIALNUMBER");
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("读取证书信息时出现异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                Object keyStoreOk = 0;
                PkiControl.AxSetCertFilterStr(signCertFilter);
                keyStoreOk = PkiControl.AxSetKeyStore();
                Object result = "";
                if (Convert.ToBoolean(keyStoreOk))
                {//读取成功
                    // C_DN_DATA is read as one comma-separated distinguished-name string, the same
                    // value GetCertDN returns whole.
                    string dnData = PkiControl.AxGetCertInfo("C_DN_DATA").ToString();

                    string[] dnParts = dnData.Split(',');
                    // The loop does not stop at the first match, so when several parts contain
                    // "O=" the last one wins; if none matches the result stays "".
                    for (int i = 0; i < dnParts.Length; i++)
                    {
                        if (dnParts[i].IndexOf("O=") > -1)
                        {
                            // Keeps the text between the first and second '='. For example,
                            // "CN=User1, O=Org1, C=CN" splits into three parts, the part " O=Org1"
                            // matches, and "Org1" is returned; a value that itself contains a
                            // comma or '=' is cut short at that character.
                            result = dnParts[i].Split('=')[1];
                        }
                    }
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("读取证书信息异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取用户的有效截止日期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                Object keyStoreOk = 0;
                PkiControl.AxSetCertFilterStr(signCertFilter);
                keyStoreOk = PkiControl.AxSetKeyStore();
                Object result = "";
                if (Convert.ToBoolean(keyStoreOk))
                {

                    // Whatever the control returns for C_SUBJECT_VALIDITY_PERIOD is passed on as
                    // its string form, without parsing.
                    result = PkiControl.AxGetCertInfo("C_SUBJECT_VALIDITY_PERIOD");
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// idType is not used; the whole DN string is returned, or "" when no key store is
        /// selected.
        /// </summary>
        public override string GetCertDN(string idType)
        {
            try
            {
                Object result = "";
                PkiControl.AxSetCertFilterStr(signCertFilter);
                Object keyStoreOk = 0;
                keyStoreOk = PkiControl.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreOk))
                {
                    result = PkiControl.AxGetCertInfo("C_DN_DATA");
                }
                return result.ToString();

            }
            catch (Exception exp)
            {
                ShowLog("获取证书DN码时出错:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                Object result = "";
                PkiControl.AxSetCertFilterStr(signCertFilter);
                Object keyStoreOk = 0;
                keyStoreOk = PkiControl.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreOk))
                {
                    // Returns the certificate data of the store selected under signCertFilter.
                    result = PkiControl.AxGetCertData();
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("获取证书时报错:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// CA签名方法
        /// </summary>
        /// <param name="src">源文件字符串base64编码</param>
        public override string SignData(string src, short attr)
        {
            try
            {
                Object result = "";
                PkiControl.AxSetCertFilterStr(signCertFilter);
                Object keyStoreOk = 0;
                keyStoreOk = PkiControl.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreOk))
                {
                    // Detached mode is switched on before every signature, so the output holds the
                    // signature without the source data, and DataVerify checks it with
                    // AxVerifyDetach against the original text.
                    PkiControl.AxSetDetach(true);
                    result = PkiControl.AxSign(src);
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("在调用签名方法时异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace + "src=" + src);
                return "";
            }
        }
        /// <summary>
        /// Only originalStr and signedStr are used; the certificate, flag, op and store-type
        /// arguments do not affect the result.
        /// </summary>
        public override string DataVerify(string originalStr, string signedStr, string signCert, short flag, string op, short CertType, short certStoreType)
        {
            try
            {
                // Note the argument order: signed data first, original second.
                string strVerify = PkiControl.AxVerifyDetach(signedStr, originalStr).ToString();

                // Any non-empty result counts as verified and gives "1"; an empty string gives
                // "0", and a null result throws on ToString and also ends as "0" through the
                // catch.
                if (strVerify != "")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception exp)
            {
                ShowLog("DataVerify方法出错:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace + "src=" + originalStr + "signedStr=" + signedStr + "signCert=" + signCert);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string szCert, string szSrc, string szSigedData)
        {
            try
            {
                //判断是否实例化了服务器的类
                if (serverVerifier == null)
                {
                    // The server component is located by the class id in Constant.ServerComClsId
                    // and created through COM activation, so creation fails, and the method
                    // returns "1" through the catch, when that class is not registered.
                    Type ObjectClassType = Type.GetTypeFromCLSID(new Guid(Constant.ServerComClsId));
                    serverVerifier = Activator.CreateInstance(ObjectClassType);
                }
                //调用服务器的方法
                string message = "";
                // Late-bound call to the method named by Constant.ServerComFunName with the signed
                // data, the certificate and a message string, in that order; the message variable
                // is passed by value in the argument array and is not read afterwards.
                Object invokeResult = serverVerifier.GetType().InvokeMember(Constant.ServerComFunName, System.Reflection.BindingFlags.InvokeMethod, null, serverVerifier, new Object[] { szSigedData, szCert, message });
                // Both conditions must hold: the server call has to return a value that converts
                // to the integer 1, and IsSignedBy must accept the signed data for szSrc. When
                // they do the method returns "0", and in every other case, including exceptions,
                // it returns "1".
                if (invokeResult != null && Convert.ToInt32(invokeResult) == 1 && IsSignedBy(szSigedData, szSrc))
                {
                    return "0";
                }
                else
                    return "1";
            }
            catch (Exception ex)
            {
                ShowLog("调用远程函数提供服务器验证数字信封时异常:" + ex.Message + Environment.NewLine + "初始化错误堆栈:" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                Object result = "";
                // Same flow as GetCertCont.ext but with encryptCertFilter, so it returns the
                // encryption certificate instead of the signing one.
                PkiControl.AxSetCertFilterStr(encryptCertFilter);
                Object keyStoreOk = 0;
                keyStoreOk = PkiControl.AxSetKeyStore();
                if (Convert.ToBoolean(keyStoreOk))
                {
                    result = PkiControl.AxGetCertData();
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("packB64GetCertEncrypt读取加密证书信息异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string SzData, string szCertF)
        {
            // Chooses between two sources for the recipient certificate: a certificate file at
            // szCertF if one exists, otherwise the key store selected by encryptCertFilter.
            // File.Exists returns false for a null or empty path, so such input takes the second
            // branch.
            if (System.IO.File.Exists(szCertF)) // '指定证书
            {
                ShowLog("开始读取Session Key证书");
                // Removes the PEM header and footer lines and then all line breaks, leaving the
                // base64 body as one line for AxSetCert. This read happens before the try block,
                // so an I/O error here reaches the caller instead of being logged.
                string szCert = System.IO.File.ReadAllText(szCertF).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                szCert = szCert.Replace("\r", "");
                szCert = szCert.Replace("\n", "");

                try
                {
                    // AxSetCert returns a Boolean directly, so there is no key-store selection on
                    // this branch; the session key data is enveloped only if the certificate was
                    // accepted.
                    Boolean keyStoreOk = PkiControl.AxSetCert(szCert);
                    Object result = "";
                    if (Convert.ToBoolean(keyStoreOk))
                    {
                        result = PkiControl.AxEnvelopP1(SzData);
                    }
                    return result.ToString();
                }
                catch (Exception exp)
                {
                    ShowLog("设置证书时异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                    return "";
                }
            }
            else  // '自动读取证书
            {
                ShowLog("不存在Session Key文件，自动读取证书");
                try
                {
                    Object result = "";

                    // The P1 variants of the filter and key-store calls are used here, paired with
                    // AxEnvelopP1 in the same way GetDecryptSK pairs them with AxDecodeP1.
                    PkiControl.AxSetCertFilterStrP1(encryptCertFilter);
                    Object keyStoreOk = 0;
                    keyStoreOk = PkiControl.AxSetKeyStoreP1();
                    if (Convert.ToBoolean(keyStoreOk))
                    {
                        result = PkiControl.AxEnvelopP1(SzData);
                    }
                    return result.ToString();
                }
                catch (Exception exp)
                {
                    ShowLog("从RootCode获取证书信息时异常:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string SzData)
        {
            try
            {
                Object result = "";
                // Uses the same P1 filter and key-store selection as the automatic branch of
                // GetEncryptSK, so data enveloped there with the local encryption certificate can
                // be decoded here with its key.
                PkiControl.AxSetCertFilterStrP1(encryptCertFilter);
                Object keyStoreOk = 0;
                keyStoreOk = PkiControl.AxSetKeyStoreP1();
                if (Convert.ToBoolean(keyStoreOk))
                {
                    result = PkiControl.AxDecodeP1(SzData);
                }
                return result.ToString();
            }
            catch (Exception exp)
            {
                ShowLog("GetDecryptSK函数出错:" + exp.Message + Environment.NewLine + "初始化错误堆栈:" + exp.StackTrace);
                return "";
            }

        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // The two branches write the same three objects; they differ only in that this branch
            // adds a codebase attribute to the first two object tags.
            if (UseCustomLayOut)
            {
                // The markup is emitted as JavaScript document.writeln calls. Attribute values use
                // double quotes inside single-quoted JS strings.
                builder.AppendLine("document.writeln('<object classid=\"CLSID:75718C9A-F029-11d4-A1C6-00105A1000CA\" codebase=\"../../libs/sidCard/WebSignX_CaijinComp.cab#Version=2,0,0,1\" id=\"FoxSignX\" style=\"LEFT: 0px; TOP: 0px\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_Version\" value=\"65536\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_ExtentX\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_ExtentY\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_StockProps\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</object> ');");
                builder.AppendLine("document.writeln('<object ID=\"Cert\" align=center CLASSID=\"CLSID:38A3C3D0-E779-1A0F-322C-74566BDE62D8\" CODEBASE=\"../../libs/sidCard/WebSignX_CaijinComp.cab#Version=2,0,0,1\" VIEWASTEXT>');");
                builder.AppendLine("document.writeln('<PARAM NAME=\"Visible\" VALUE=\"0\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_Version\" value=\"65536\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_ExtentX\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_ExtentY\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_StockProps\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</object>');");
                builder.AppendLine("document.writeln('<OBJECT ID=\"objSelectCert\" classid=\"clsid:38A3C3D0-E779-1A0F-322C-74566BDE62D8\" viewastext>');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_Version\" VALUE=\"65536\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_ExtentX\" VALUE=\"2646\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_ExtentY\" VALUE=\"1323\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_StockProps\" VALUE=\"0\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"Visible\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"Enabled\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</OBJECT>');");
            }
            else
            {
                builder.AppendLine("document.writeln('<object classid=\"CLSID:75718C9A-F029-11d4-A1C6-00105A1000CA\" id=\"FoxSignX\" style=\"LEFT: 0px; TOP: 0px\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_Version\" value=\"65536\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_ExtentX\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_ExtentY\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"_StockProps\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</object> ');");
                builder.AppendLine("document.writeln('<object ID=\"Cert\" align=center CLASSID=\"CLSID:38A3C3D0-E779-1A0F-322C-74566BDE62D8\" VIEWASTEXT>');");
                builder.AppendLine("document.writeln('<PARAM NAME=\"Visible\" VALUE=\"0\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_Version\" value=\"65536\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_ExtentX\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_ExtentY\" value=\"4233\"> ');");
                builder.AppendLine("document.writeln('<param name=\"_StockProps\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</object>');");
                builder.AppendLine("document.writeln('<OBJECT ID=\"objSelectCert\" classid=\"clsid:38A3C3D0-E779-1A0F-322C-74566BDE62D8\" viewastext>');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_Version\" VALUE=\"65536\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_ExtentX\" VALUE=\"2646\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_ExtentY\" VALUE=\"1323\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"_StockProps\" VALUE=\"0\"> ');");
                builder.AppendLine("document.writeln('  <PARAM NAME=\"Visible\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('  <param name=\"Enabled\" value=\"0\"> ');");
                builder.AppendLine("document.writeln('</OBJECT>');");
            }
            return builder;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // The generated script statement spans two lines: this line ends with a '+' so the
            // JavaScript string continues on the next line, and only the next line closes the
            // writeln call.
            builder.AppendLine("document.writeln('		<embed  id=\"FoxSignX\" width=0  height=0 '+'type=\"application/x-fgca-plugin\" '+  ");
            builder.AppendLine("'clsid=\"#75718C9A-F029-11d4-A1C6-00105A1000CA\" lan=\"_Fox_CtlVersion\" '+'_StockProps=\"0\"> </embed>');");
            return builder;
        }

        public override string EpClientAxdName()
        {
            // No name is supplied for this adapter; the method always returns an empty string.
            return "";
        }

        /// <summary>
        /// Returns an empty builder, so no extra client-side script functions are emitted.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            //运行时要使用的Javascript函数
            StringBuilder builder = new StringBuilder();
            return builder;
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string UserPin)
        {
            // The PIN is not checked; every input gets the same value 2.
            return 2;
        }

        public override int GetCerType()
        {
            //证书类型
            return 1;
        }

        /// <summary>
        /// Maps the Constant.SignField keys to the form field names used for this adapter; each
        /// call builds a new dictionary, so callers may change it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            var signInfo = new Dictionary<string, string>();
            signInfo.Add(Constant.SignField.CERT_BASE64, "vcert");
            signInfo.Add(Constant.SignField.ORG_DATA, "originalData");
            signInfo.Add(Constant.SignField.SIGNED_DATA, "signData");
            return signInfo;
        }
    }
}
