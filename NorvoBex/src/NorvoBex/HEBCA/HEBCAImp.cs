/*
 * Wraps a COM certificate component, created by class ID and driven only through late-bound
 * reflection calls, as one CommonCA provider. CAInit must run first: it creates the component,
 * stores it in g_clsHEBCA and sets its licence, and the component-based methods read that field.
 * Each certificate query, signature or verification asks the component for the signing certificate
 * again. Encryption and decryption ask it for the encryption certificate instead. The method then
 * calls one member on the returned object and turns the result into a string. Failures are caught
 * per method, written to the log, and reported as an empty string, "0" or 0.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using NorvoBex;

namespace NorvoBex.HEBCA
{
    /// <summary>
    /// HEBCA CA接口
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class HEBCAImp : CommonCA
    {
        #region 成员变量

        /// <summary>
        /// Returned as-is by GetProgID; the array is shared, so a caller that changes an element
        /// changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { 
                                        "iWebPDF.PDFReader",    //电子印章  
                                        "HebcaP11X.CertMgr.1"   //CA接口
                                       };

        /// <summary>
        /// Late-bound COM object set by CAInit and cleared by CAClose. The methods that call the
        /// component dereference it, so before CAInit or after CAClose their calls throw
        /// NullReferenceException, which their catch blocks log and turn into an empty or failure
        /// result.
        /// </summary>
        object g_clsHEBCA;  

        #endregion

        public override int CAType()
        {
            return 26; //湖北CA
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
                // Type.GetTypeFromCLSID looks up a registered COM class; if none can be created,
                // CreateInstance on the next line throws and the method returns 0.
                Type t = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9"));

                g_clsHEBCA = Activator.CreateInstance(t);

                // The licence property is set right after creation and before any other member is
                // used, since every later call goes through this same instance.
                t.InvokeMember("Licence",BindingFlags.SetProperty,null ,g_clsHEBCA,new object[] { "YOUR_HEBCA_LICENCE" });

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,  "HEBCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }//End Sub

        /// <summary>
        /// 关闭CA控件
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // Only the reference is dropped; a later call to any component-based method fails into
            // its catch until CAInit runs again.
            g_clsHEBCA = null;
        }

        /// <summary>
        /// 证书初始化-选择签名证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Returns 1 without touching the component; the certificate is instead chosen
                // inside each method through SelectSignCert or SelectEncryptCert.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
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
                // SelectSignCert returns a certificate object; if it returns null,
                // objHEBCA.GetType() throws and the catch returns an empty string.
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // The serial number comes back as an object and is turned into text with ToString.
                object ss = objHEBCA.GetType().InvokeMember("GetSerialNumberHex", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { });

                string ssstr = ss.ToString();

                return ssstr;

            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error,  "HEBCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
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
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // Reads the subject item named "CN" from the signing certificate, so the unit name
                // is the subject's common name.
                object ss = objHEBCA.GetType().InvokeMember("GetSubjectItem", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { "CN" });

                string ssstr = ss.ToString();

                return ssstr;



            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HEBCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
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
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // NotAfter is read as a property (GetProperty), not invoked as a method; its value
                // is returned in whatever form ToString gives for it.
                object ss = objHEBCA.GetType().InvokeMember("NotAfter", BindingFlags.GetProperty, null, objHEBCA, new object[] { });

                string ssstr = ss.ToString();

                return ssstr;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error,  "HEBCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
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
                // Returns this fixed issuer text for every WhichDN value without asking the
                // component, so the catch cannot be reached.
                return "CN = HBCA O = HuiBei Digital Certificate Authority Center CO.LTD  L = WUHAN S = HUBEI C = CN";
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error,  "HEBCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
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
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // GetCertB64 gives the signing certificate as Base64 text, the form other methods
                // here pass around as certificate text.
                object ss = objHEBCA.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { });

                string ssstr = ss.ToString();

                return ssstr;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error,  "HEBCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// HEBCA P1数字签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                // The nDigest argument is not used; SignText receives strData and the fixed value
                // 1.
                object ss = objHEBCA.GetType().InvokeMember("SignText", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { strData, 1 });

                string ssstr = ss.ToString();

                return ssstr;
                
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error,  "HEBCA签名异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        /// <summary>
        /// HEBCA验证数字签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification also goes through the selected signing certificate object, so a
                // signing certificate must be selectable even to check a signature.
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectSignCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                 // The return value of VerifySignatureText is not read; the method returns "1"
                 // whenever this call finishes and "0" only when something throws. strCer appears
                 // only in the log message, and nDigest, strAddress, intPort and intSerVerify are
                 // not used.
                 objHEBCA.GetType().InvokeMember("VerifySignatureText", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { strOrgData,StrDs,1 });                

                return "1";
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HEBCA验签异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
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
                // Same flow as GetCertConext but with SelectEncryptCert, so the encryption
                // certificate is returned.
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                object ss = objHEBCA.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { });

                string ssstr = ss.ToString();

                return ssstr;
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HEBCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// HEBCA对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData,string strCertPath)
        {
            // File.Exists returns false for a null, empty or missing path, so those cases go to
            // the branch that uses the certificate on the key.
            if (System.IO.File.Exists(strCertPath) == true)
            {
                ShowLog("\tHEBCA使用软证书加密");
                //通过证书文件加密
                //读取证书文件
                try
                {
                    // Reads the certificate file with the system's default ANSI encoding.
                    System.IO.StreamReader sr = new StreamReader(strCertPath, Encoding.Default);
                    string strSCert = "", currentLine;
                    // ReadLine strips line endings, so the lines are joined with nothing between
                    // them; a file holding the lines "AB" and "CD" becomes "ABCD", with any header
                    // and footer lines kept in the text.
                    while ((currentLine = sr.ReadLine()) != null)
                    {
                        strSCert = strSCert + currentLine;
                    }

                    object g_clsPKCS7;
                    // A new PKCS#7 object is created for each call, so recipients from earlier
                    // calls are not carried over.
                    g_clsPKCS7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });
                    g_clsPKCS7.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { strSCert });
                    object strOut;
                    // EnvelopB64 is given strData for the added recipient certificate and its
                    // result is returned as text; the second argument is passed as the fixed value
                    // 2.
                    strOut = g_clsPKCS7.GetType().InvokeMember("EnvelopB64", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { strData, 2 });
                    // Recipients are cleared after use; if EnvelopB64 throws, this step is skipped
                    // and the catch returns an empty string.
                    g_clsPKCS7.GetType().InvokeMember("RemoveAllRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { });
                    return strOut.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error,  "HEBCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tHEBCA使用CA锁加密");
                //通过选取证书加密
                try
                {
                    // Without a usable file, the encryption certificate is taken through
                    // SelectEncryptCert and exported as Base64 to serve as the recipient.
                    object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                    object ss = objHEBCA.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { });

                    string ssstr = ss.ToString();

                    object g_clsPKCS7;
                    g_clsPKCS7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });
                    g_clsPKCS7.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { ssstr });
                    object strOut;
                    strOut = g_clsPKCS7.GetType().InvokeMember("EnvelopB64", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { strData, 2 });
                    g_clsPKCS7.GetType().InvokeMember("RemoveAllRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { });
                    return strOut.ToString();

                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "HEBCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

        }


        /// <summary>
        /// HEBCA对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {

                // The encryption certificate is selected and added as recipient on a fresh PKCS#7
                // object before UnEnvelopB64 is called with strData, following the same steps as
                // the key branch of GetEncryptSK.
                object objHEBCA = g_clsHEBCA.GetType().InvokeMember("SelectEncryptCert", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });

                object ss = objHEBCA.GetType().InvokeMember("GetCertB64", BindingFlags.InvokeMethod, null, objHEBCA, new object[] { });

                string ssstr = ss.ToString();

                object g_clsPKCS7;
                g_clsPKCS7 = g_clsHEBCA.GetType().InvokeMember("CreatePkcs7", BindingFlags.InvokeMethod, null, g_clsHEBCA, new object[] { });
                g_clsPKCS7.GetType().InvokeMember("AddRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { ssstr });
                object strOut;
                strOut = g_clsPKCS7.GetType().InvokeMember("UnEnvelopB64", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { strData });
                g_clsPKCS7.GetType().InvokeMember("RemoveAllRecipientCert", BindingFlags.InvokeMethod, null, g_clsPKCS7, new object[] { });
                return strOut.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "HEBCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HEBCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty builder; EpClientJS4JS and EpClientObj below do the same, so this
        /// provider supplies no client script or object markup.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 2 for any strPwd without checking it.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Returns 1 with no call into the component.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
