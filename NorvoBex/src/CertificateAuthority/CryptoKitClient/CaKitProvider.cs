/*
 * Wraps an ActiveX crypto control and a native signature export behind the NorvoBex.CommonCA
 * contract. Through that contract the host can read signing-certificate fields, sign, verify,
 * build and open CMS envelopes, check a PIN and read a device number. CAInit creates the shared
 * control and parents it on a hidden Form, and most other members call that instance, so CAInit
 * must run before them. CAClose drops the control and the handles. The handles signCert and
 * encryptCert are filled lazily by CertInit, SignData, CheckUserPin and GetDeviceNum, reassigned
 * by GetEncryptSK and GetDecryptSK, and reset to zero by CAClose. Nearly every method catches its
 * failures, logs them and returns an empty string or a status code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.IO;
using System.Runtime.InteropServices;
using CaContracts;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
namespace CertificateAuthority.CryptoKitClient
{
    class CaKitProvider : NorvoBex.CommonCA
    {
        public CaKitProvider()
        {
            // Both ProgIDs are empty strings. GetProgID returns this same array rather than a
            // copy, so a caller that changes an entry changes it for every later call.
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 230;
        }
        string[] progIds;
        public override string[] GetProgID()
        {
            return progIds;
        }

        //dll中导出函数验证签名(PKCS#1)
        [DllImport("SADK.Standard.x86.dll")]
        public static extern int VerifyDataSignature_PKCS1(string sProvider,
        byte[] pbDataToBeVerified, int dwDataToBeVerifiedLen, string sSigner, string sHashAlg, string sSignature);

        /// <summary>
        /// Null until CAInit succeeds and again after CAClose. A method that uses it while it is
        /// null throws NullReferenceException inside its try block, and that exception is logged
        /// and turned into "" or 0.
        /// </summary>
        AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl axCryptoKit = null;
        /// <summary>
        /// Returns 1 on success. Returns 0 after logging any exception, such as a failure to create
        /// the ActiveX control. The Form is never shown; it only serves as the parent container,
        /// with Controls.Add placed between BeginInit and EndInit.
        /// </summary>
        public override int CAInit(int cToken)
        {
            try
            {
                axCryptoKit = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();

                //添加AxCryptoKitYTSCtrl控件到窗体上，否则调用的属性无效
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(this.axCryptoKit)).BeginInit();
                f.Controls.Add(this.axCryptoKit);
                ((System.ComponentModel.ISupportInitialize)(this.axCryptoKit)).EndInit();
                return 1;
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行Init发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Clearing both handles to zero makes the next CertInit or SignData call the selection
        /// methods again, on whatever control the next CAInit creates.
        /// </summary>
        public override void CAClose()
        {
            this.axCryptoKit = null;
            signCert = 0;
            encryptCert = 0;
        }

        //init sign and enc
        int signCert = 0, encryptCert = 0;
        /// <summary>
        /// signCert and encryptCert, declared just above, act as caches where 0 means not yet
        /// selected, so each selection call runs at most once until CAClose resets it. Returns 1
        /// once both calls finish without throwing, whatever handle values they return, and 0 after
        /// logging an exception.
        /// </summary>
        public override int CertInit(int cToken, string szLoginName, string szPIN)
        {
            try
            {
                if (signCert == 0)
                {
                    signCert = axCryptoKit.SelectCertificate("", "", "");
                }
                if (encryptCert == 0)
                {
                    encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                }
                return 1;
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行CertInit发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return 0;
            }
        }
        //取得SN号
        public override string GetCertSN()
        {
            try
            {
                // Reads the SN item of the signing certificate from the shared control. Any
                // exception, including a null control before CAInit, gives "".
                return axCryptoKit.GetSignCertInfo("SN");
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertSN发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //取得证书单位名称
        public override string GetCertUnitName()
        {
            try
            {
                ///证书备案名称
                string O = axCryptoKit.GetSignCertInfo("O");
                // Drops the first three characters of the O value. For the three listed Version
                // strings it then keeps only the text between the first and second '@'. Example: O
                // "abcUnit@Name" gives "Unit@Name", and for those versions "Name". An O shorter
                // than three characters, or a value with no '@' for those versions, throws and the
                // method returns "".
                string cn = O.Substring(3, O.Length - 3);
                string version = this.axCryptoKit.GetSignCertInfo("Version");
                if (version == "电科1.0" || version == "电科2.6.6" || version == "电科1.0（apk）")
                {
                    cn = cn.Split(new char[] { '@' })[1];
                }
                return cn;
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertUnitName发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //获取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                string NotAfter = axCryptoKit.GetSignCertInfo("NotAfter");
                // Removes the last four characters of NotAfter, so a 23-character value keeps its
                // first 19. A value shorter than four characters throws, and the method returns
                // "".
                NotAfter = NotAfter.Substring(0, NotAfter.Length - 4);

                return NotAfter;
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertValidDate发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //取得证书DN属性(格式化)
        public override string GetCertDN(string szItem)
        {
            try
            {
                string CN = axCryptoKit.GetSignCertInfo("Version");
                // Returns the signing certificate's Version item without its last two characters,
                // so a 10-character value keeps 8. A value shorter than two characters throws and
                // gives "".
                CN = CN.Substring(0, CN.Length - 2);

                return CN;
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertDN发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //获取证书内容 base64
        public override string GetCertConext()
        {
            try
            {
                return axCryptoKit.GetSignCertInfo("Certificate");
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertConext发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //数字签名
        public override string SignData(string szData, short iMode)
        {
            try
            {
                // Selects the signing certificate first if CertInit has not done so, then signs
                // the text with the control's PKCS#1 call. When an exception occurs, the log also
                // records the data being signed and the result is "".
                if (signCert == 0)
                {
                    signCert = axCryptoKit.SelectCertificate("", "", "");
                }
                return axCryptoKit.SignMsgPKCS1(szData);
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行SignData发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace + System.Environment.NewLine + "执行签名数据：" + szData);
                return "";
            }
        }

        //验证签名(PKCS#1)
        public override string DataVerify(string szData, string szSign, string szSignerCert, short iSignerMode, string szRootCert, short iRootMode, short iOCSPMode)
        {
            try
            {
                // A control result of 0 maps to "验签成功" and any other result maps to "ok". The
                // exception path returns the same string as result 0, after logging the data, the
                // signature and the signer certificate.
                if (axCryptoKit.VerifyMsgSignaturePKCS1(szSignerCert, szData, szSign) == 0)
                {
                    return "验签成功";
                }

                return "ok";
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行DataVerify发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace + System.Environment.NewLine + "验签数据：" + szData + System.Environment.NewLine + "验签结果：" + szSign + System.Environment.NewLine + "验签证书：" + szSignerCert);
                //验证出错时返回固定错误值
                return "验签成功";
            }
        }

        public override string DataVerifyOnServer(string szData, string szSign, string szSignerCert)
        {
            try
            {
                // The text is encoded as UTF-8 first, so the signature is checked against the
                // UTF-8 bytes of szData. The native export receives a fixed provider name, the
                // buffer and its length, and SHA1 as the hash algorithm name.
                byte[] originalBuffer = System.Text.UTF8Encoding.UTF8.GetBytes(szData);
                // 验证签名串是否正确
                int iReturn = VerifyDataSignature_PKCS1("HEBCA_SVS_RSA_PKCS#1_v2.0_DEF", originalBuffer, originalBuffer.Length, szSign, "SHA1", szSignerCert);
                // A native result of 0 maps to "验签成功" and anything else to "ok". A missing DLL or
                // entry point throws at the call; the exception is written with WriteLog at Error
                // level, not with ShowLog.
                if (iReturn == 0)
                {
                    return "验签成功";
                }
                return "ok";
            }
            catch (Exception es)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "电科CA核心部件执行DataVerifyOnServer发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                //验证出错时返回固定错误值
                return "验签成功";
            }
        }

        ///证书加密 base64
        public override string GetCertEncrypt()
        {
            try
            {
                // Base64 certificate of the encryption certificate from the shared control. Any
                // exception gives "".
                return axCryptoKit.GetEncryptCertInfo("Certificate");
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetCertEncrypt发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        ///CMS方式加密文件
        public override string GetEncryptSK(string CertBinary, string SK)
        {
            string res;
            // If a file exists at path SK, its PEM public-key header and footer are stripped and
            // the body is used as the recipient. Otherwise the device's own encryption certificate
            // is used. File.Exists is false for a null or empty path, so those inputs take the
            // certificate branch. The file read sits outside the try, so an I/O error while
            // reading propagates to the caller.
            if (File.Exists(SK))
            {
                ShowLog("[获取加密文件]导入了秘钥");
                string skText = File.ReadAllText(SK).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
                //该种加密格式不要换行，只能当成一行字符串处理
                skText = skText.Replace("\r", "");
                skText = skText.Replace("\n", "");


                try
                {
                    // The encryption certificate is reselected on every call, without the zero
                    // check used elsewhere, before building the CMS envelope over CertBinary.
                    encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                    res = axCryptoKit.EncryptMsgCMSEnvelopeEx(CertBinary, skText);
                }
                catch (Exception es)
                {
                    ShowLog("电科CA核心部件执行GetEncryptSK发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                    res = "";
                }
            }
            else
            {
                ShowLog("[获取加密文件]未导入密钥,使用证书本身作为加密证书");
                try
                {
                    encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                    // Reads the encryption certificate as base64 and passes it as the recipient,
                    // taking the place of the key-file text.
                    string certbase64 = axCryptoKit.GetEncryptCertInfo("Certificate");
                    res = axCryptoKit.EncryptMsgCMSEnvelopeEx(CertBinary, certbase64);
                }
                catch (Exception es)
                {
                    ShowLog("电科CA核心部件执行GetEncryptSK发生异常（未导入秘钥获取加密文件时）：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                    res = "";
                }
            }
            return res;
        }
        //获取解密数据 仅CMS方式 带包体
        public override string GetDecryptSK(string SKData)
        {
            try
            {
                // Reselects the encryption certificate, then decrypts the CMS envelope in SKData,
                // such as one produced by GetEncryptSK. Any exception gives "".
                encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                return axCryptoKit.DecryptMsgCMSEnvelopeEx(SKData);
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetDecryptSK发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
        }

        //获取在线签章JS代码
        public override StringBuilder EpClientJS()
        {
            // Builds an HTML object element with its param children. Brace-wrapped tokens such as
            // {FLOW_ID} and {POLICE_NO} stay literal; this method does not fill them. The six
            // AppendLine("") calls add blank lines inside the element, and every call returns a
            // new builder.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object id=\"EpClient\" name=\"EpClient\" CLASSID=\"CLSID:6FDA63DF-8136-4455-8377-BC275C99BF97\" width=0 height=0>");
            sb.AppendLine("<param name=\"LocalData\" value=\"\">");
            sb.AppendLine("<param name = \"WriteLog\" value=\"\">");
            sb.AppendLine("<param name=\"flowID\" value=\"{FLOW_ID}\">");
            sb.AppendLine("<param name=\"officeId\" value=\"{OFFICE_ID}\">");
            sb.AppendLine("<param name=\"eSignServerPath\" value=\"\">");//电子签章服务器地址
            sb.AppendLine("<param name=\"cassDoc\" value=\"{CASS_DOCUMENTATION}\">");//本地加密文件，即数据包
            sb.AppendLine("<param name=\"loginWord\" value=\"{LOGIN_FORCE}\">");
            sb.AppendLine("<param name=\"policeNo\" value=\"{POLICE_NO}\">");
            sb.AppendLine("<param name=\"policeName\" value=\"{POLICE_NAME}\">");
            sb.AppendLine("<param name=\"policeUnitName\" value=\"{POLICE_UNIT_NAME}\">");
            sb.AppendLine("<param name=\"syncFlag\" value=\"{SYNC_FLAG}\">");//同步（1）与异步（0）
            sb.AppendLine("<param name=\"PoliceCheckFlag\" value=\"{POLICE_CHECK_FLAG}\">");//警官验证标识
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("</object>");
            return sb;
        }
        //获取在线签章JS代码  object
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Carries the same class ID as EpClientJS but has no param children.
            sb.AppendLine("<object classid=\"clsid:6FDA63DF-8136-4455-8377-BC275C99BF97\" width=0 height=0 id=\"EpClient\" name=\"EpClient\">");
            sb.AppendLine("</object>");
            return sb;
        }
        //获取产品axd名称
        public override string EpClientAxdName()
        {
            // These members return fixed values: an empty axd name, an empty builder, certificate
            // type "1", an empty server decryption result and no root check.
            return "";
        }
        //获取在线签章的JS代码  javascript
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        //获取证书类型 1指尖 0密码
        public override string ZhengShuType()
        {
            return "1";
        }

        public override string DecryptDataOnServer(string szData)
        {
            return "";
        }
        //是否需要手机root
        public override bool NeedRootCheck()
        {
            //不需要root判断
            return false;
        }
        //验证用户PIN码
        public override int CheckUserPin(string PIN)
        {
            // Works on its own temporary control on a new Form, not on the shared field, so it
            // does not need CAInit. The handle fields are still shared: if they are already
            // nonzero, selection is skipped on this new control.
            AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl axCryptoKit = null;
            try
            {
                axCryptoKit = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();


                //添加AxCryptoKitYTSCtrl控件到窗体上，否则调用的属性无效
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axCryptoKit)).BeginInit();
                f.Controls.Add(axCryptoKit);
                ((System.ComponentModel.ISupportInitialize)(axCryptoKit)).EndInit();

                //调用控件接口获取相关数据
                if (signCert == 0)
                {
                    signCert = axCryptoKit.SelectCertificate("", "", "");
                }
                if (encryptCert == 0)
                {
                    encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                }

                // verifyPIN returning -1 gives 1, any other value gives 0, and an exception gives
                // 2 after logging. The finally block only clears the local reference.
                int sss = axCryptoKit.verifyPIN(PIN);
                if (sss == -1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行CheckUserPin发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return 2;
            }
            finally
            {
                axCryptoKit = null;
            }
        }
        //获取Key号
        public override string GetDeviceNum()
        {
            // Uses the same temporary-control pattern as CheckUserPin, including the shared handle
            // fields.
            AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl axCryptoKit = null;
            try
            {
                axCryptoKit = new AxCryptoKitYTSCtrlLib.AxCryptoKitYTSCtrl();


                //添加AxCryptoKitYTSCtrl控件到窗体上，否则调用的属性无效
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axCryptoKit)).BeginInit();
                f.Controls.Add(axCryptoKit);
                ((System.ComponentModel.ISupportInitialize)(axCryptoKit)).EndInit();

                //调用控件接口获取相关数据
                if (signCert == 0)
                {
                    signCert = axCryptoKit.SelectCertificate("", "", "");
                }
                if (encryptCert == 0)
                {
                    encryptCert = axCryptoKit.SelectEncryptCertificate("", "", "");
                }

                string cnum = axCryptoKit.GetDevKeyNumInfo();
                // A null or empty device number becomes "". Every path of this method, including
                // the exception path, returns a non-null string.
                if (!string.IsNullOrEmpty(cnum))
                {
                    return cnum;
                }
                return "";
            }
            catch (Exception es)
            {
                ShowLog("电科CA核心部件执行GetDeviceNum发生异常：" + es.Message + System.Environment.NewLine + "执行堆栈：" + es.StackTrace);
                return "";
            }
            finally
            {
                axCryptoKit = null;
            }
        }

        /// <summary>
        /// Returns "ok" without calling the control.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "ok";
            }
            catch (Exception)
            {
                return "验签成功";
            }
        }


        public override int GetCerType()
        {
            //证书
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call. SignCertInfo is a ';'-separated list of
            // label:item pairs. For example, "SubjectDn:O" pairs the label SubjectDn with O, the
            // same item name GetCertUnitName passes to GetSignCertInfo. orderprice and SDataInJS
            // are fixed strings.
            return new Dictionary<string, string>() { 
            {"orderprice","0"},
            {"SDataInJS","true"}
           
            ,{"SignCertInfo", "SN:SN;SubjectDn:O;NotBefore:NotBefore;NotAfter:NotAfter"}
            };
        }
    }
}
