/*
 * Adapts an ActiveX control, taken from a newly built host form, to the CommonCA interface. CAInit
 * must run first to fill axHncaCtrl1, which the control-based methods share; CAClose clears it.
 * Many methods first choose a certificate on the control with SetCert, using "SC" for signing and
 * "EC" for encryption. They then read an attribute through GetCertInfo or run a sign, verify,
 * envelope or de-envelope call. Methods that skip SetCert depend on whichever certificate an
 * earlier call chose on the control. Errors are logged and returned as "", "0" or 0.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Web;
using AxHncaCtrlLib = AxHncaCtrlLibN;
using Form1 = CertForms.HostForm;
using System.IO;

namespace NorvoBex.HNCA
{
    /// <summary>
    /// The Obsolete attribute makes every reference to HNCAImp draw a warning carrying this
    /// message.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class HNCAImp : CommonCA
    {
        #region 成员变量
        /// <summary>
        /// Handed back unchanged by GetProgID as the shared array.
        /// </summary>
        private string[] ProgIDS = 
        {"HWPOSTIL.HWPostilCtrl.1",
         "HNCACTRL.HncaCtrlCtrl.1"};

        /// <summary>
        /// Public field set by CAInit from the host form. It is null before CAInit and after
        /// CAClose, when calls throw NullReferenceException into each method's catch.
        /// </summary>
        public AxHncaCtrlLib.AxHncaCtrl axHncaCtrl1;

        #endregion
                
        public override int CAType()
        {
            return 8;
        }

        //获取插件控件ID
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化CA控件组件
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {

                // Only the control field of the new form is kept; the form object itself is not
                // stored.
                Form1 from = new Form1();

                this.axHncaCtrl1 = from.axHncaCtrl1;
                   
                    return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }//End Sub

        /// <summary>
        /// 关闭CA控件
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            axHncaCtrl1 = null;
        }

        /// <summary>
        /// 证书初始化：选择签名证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Sets choose type 1 before selecting, then treats a SetCert result of 0 as
                // success (returns 1) and anything else as failure (returns 0).
                axHncaCtrl1.SetCertChooseType(1);

                if (axHncaCtrl1.SetCert("SC", "", "", "", "", "") == 0)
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
                WriteLog(LogLevel.Error, "HNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The SetCert result is not checked; the serial number is read straight after.
                axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                string certInfo = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_SERIAL_NO, "");

                return certInfo;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                string tempstr = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_ISSUE_TO, "");
                // Takes the text between "CN=" and ",O=". For "CN=Acme,O=Org" the start is 0+3=3
                // and the length is 7-3=4, giving "Acme". If ",O=" is missing or comes before the
                // start, the length is negative, Substring throws and an empty string is returned.
                string IssuedTo = tempstr.Substring(tempstr.IndexOf("CN=") + 3, tempstr.IndexOf(",O=") - (tempstr.IndexOf("CN=") + 3));

                return IssuedTo;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // No SetCert call comes first, so the date is read from the certificate chosen by
                // an earlier call on the control.
                string tempstr = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_NOTAFTER, "");
                return tempstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Fixed issuer text returned for every WhichDN, with no call to the control.
                return "CN = HNCA O = HNCA L = ZZ S = HN C = CN";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                axHncaCtrl1.SetCert("SC", "", "", "", "", "");
                // Returns the signing certificate's public key attribute, the same value
                // GetEncryptSK's key branch uses as its encryption target.
                string tempstr = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_PUBLIC_KEY, "");

                return tempstr;

            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// HNCA P1数字签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Only a negative SetCert result stops signing here, while CertInit treats any
                // non-zero result as failure.
                if (axHncaCtrl1.SetCert("SC", "", "", "", "", "") < 0)
                {
                    ShowLog("初始化证书失败！");
                    return "";
                }

                // DetachSign is given an empty first argument and strData; nDigest is not used.
                return axHncaCtrl1.DetachSign("", strData).ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA签名异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        /// <summary>
        /// HNCA验证数字签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
                                         string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // A result of 0 from VerifyDetachedSign yields "1" and any other value yields "0".
                // Only StrDs and strOrgData reach the control, and no SetCert call comes first.
                if (axHncaCtrl1.VerifyDetachedSign(StrDs, strOrgData) == 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA验签异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // "EC" chooses the encryption certificate before its public key attribute is read;
                // that choice stays on the control for later calls.
                axHncaCtrl1.SetCert("EC", "", "", "", "", "");
                string tempstrEncode = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_PUBLIC_KEY, "");
                return tempstrEncode;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// HNCA对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData,string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath) == true)
            {
                ShowLog("\tHNCA使用软证书加密");
                //通过证书文件加密
                //读取证书文件
                string strEncCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // ReadAllText above runs outside the try, so a read error goes to the caller. With
                // the markers and then CR and LF removed, "-----BEGIN
                // CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----" becomes
                // "AAAABBBB", the text passed to EncryptEnvelop.
                strEncCert = strEncCert.Replace("\r", "");
                strEncCert = strEncCert.Replace("\n", "");
                try
                {
                    return axHncaCtrl1.EncryptEnvelop(strData, strEncCert);

                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "HNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tHNCA使用CA锁加密");
                //通过选取证书加密
                try
                {
                    // Without a certificate file, the "SC" certificate is chosen and its public
                    // key attribute becomes the envelope target. A negative SetCert result returns
                    // an empty string without logging.
                    if (axHncaCtrl1.SetCert("SC", "", "", "", "", "") < 0)
                    {
                        return "";
                    }

                    string tempstr = axHncaCtrl1.GetCertInfo((int)CERT_ATTR_TYPE.CERT_INFO_PUBLIC_KEY, "");

                    return axHncaCtrl1.EncryptEnvelop(strData,tempstr);
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "HNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

        }


        /// <summary>
        /// HNCA对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No SetCert call comes first, so the result depends on which certificate an
                // earlier call chose on the control.
                return axHncaCtrl1.DecryptEnvelop(strData);
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Creates and returns an empty builder; nothing is appended.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsHtml = new StringBuilder();



            return jsHtml;
        }

        /// <summary>
        /// 检测证书是否被禁用
        /// </summary>
        /// <param name="strPwd">加密keystore密码</param>
        /// <returns>2 可用 0 不可用</returns>
        public override int CheckUserPin(string strPwd)
        {
            // 2 is returned for every strPwd; the password is never checked.
            return 2;
        }

        public override int GetCerType()
        {
            // Returns 1 with no call to the control.
            return 1;
        }
     
    }//End Class HNCA
}//End Namespace
