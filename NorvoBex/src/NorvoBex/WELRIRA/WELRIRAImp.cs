/*
 * Calls SOF_* methods on the inherited g_clsGALNEVO object for signing, verification, enveloping
 * and decryption, using late-bound reflection (InvokeMember) so no type library is referenced at
 * compile time. Signing sets detached mode and signs with ClientID. Verification checks a detached
 * P7 signature and then compares the certificate taken from that signature with the caller's
 * certificate. Encryption builds an enveloped P7 either from a certificate file on disk or from
 * the key's exchange certificate, and decryption opens the envelope using ClientID. Every override
 * catches all exceptions, writes them through ShowLog, and returns "" or "0" instead of throwing.
 */
using System;
using System.Text;
using System.IO;

namespace NorvoBex.WELRIRA
{
    //WELRIRA
    class WELRIRAImp : NorvoBex.GALNEVO.GALNEVOImp
    {
        /// <summary>
        /// Fixed type code for this implementation, overriding the inherited one.
        /// </summary>
        public override int CAType()
        {
            return 41;
        }

        /// <summary>
        /// 返回ProgID
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };
        /// <summary>
        /// Returns the array field itself, so a caller that changes an element changes what later
        /// calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CA明文签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Detached mode is set on the shared object right before each signature, so the
                // signing call does not depend on what an earlier call left set.
                g_clsGALNEVO.GetType().InvokeMember("SOF_SetDetachedMode",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, g_clsGALNEVO, new object[] {1 });
                // ClientID is passed as the first argument to choose the signing certificate on
                // the key; nDigest plays no part in the call.
                object signData = g_clsGALNEVO.GetType().InvokeMember("SOF_SignDataByP7", //黑盒子，调用其方法,省略引用Dll的麻烦
                                System.Reflection.BindingFlags.InvokeMethod,
                                null, g_clsGALNEVO, new object[] { ClientID, strData });

                // A null result from the COM call throws here, falls into the catch, and the
                // method returns "".
                return signData.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRA签名异常：" + ex.Message + Environment.NewLine
                                                  + "WELRIRA错误堆栈为：" + ex.StackTrace + "签名原文："+strData);
                return "";
            }
        }

        /// <summary>
        /// CA明文验签
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Encoding mode 2 is set before verifying; GetDecryptSK sets the same mode before
                // decrypting.
                g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncodingMode",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    null, g_clsGALNEVO, new object[] { 2 });

                object objVerify = g_clsGALNEVO.GetType().InvokeMember("SOF_VerifyDetachedSignedDataByP7",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsGALNEVO, new object[] { StrDs, strOrgData });//黑盒子，调用其方法,省略引用Dll的麻烦

                // "1" needs two checks to pass. First, the detached signature must verify against
                // strOrgData. Second, the certificate read back from the signature (info type 2)
                // must equal strCer exactly as a string. For example, a valid signature made with
                // a different certificate still returns "0".
                if ((bool)objVerify)
                {
                    object objStrCer = g_clsGALNEVO.GetType().InvokeMember("SOF_GetP7SignDataInfo",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsGALNEVO, new object[] { StrDs, 2 });//黑盒子，调用其方法,省略引用Dll的麻烦

                    if (objStrCer.ToString().Equals(strCer))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("WELRIRA验签异常：" + ex.Message + Environment.NewLine
                                                    + "WELRIRA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string retEnvelopData;

            // If the file exists it wins over the key. Its lines are read with the system default
            // encoding and joined without separators, so a certificate split over several lines
            // becomes one string, which is used as the recipient.
            if (File.Exists(strCertPath))//软证书存在则使用软证书加密
            {
                ShowLog("\tSDJSCGCA使用软证书加密");
                string getsd = "";
                StreamReader sr = new StreamReader(strCertPath, Encoding.Default);//存放路径
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    getsd = getsd + line;//一行一行读取
                }
                sr.Close();
                try
                {
                    //本地证书加密
                    object objLocalEnvelop = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, g_clsGALNEVO, new object[] { getsd, strData });//黑盒子，调用其方法,省略引用Dll的麻烦
                    retEnvelopData = objLocalEnvelop.ToString();
                    return retEnvelopData;
                }
                catch (Exception ex)
                {
                    ShowLog("WELRIRA证书公钥加密异常：" + ex.Message + Environment.NewLine
                                                      + "WELRIRA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // With no file at strCertPath, the exchange certificate is exported from the key
                // named by ClientID and used as the recipient instead.
                ShowLog("\tSDJSCGCA使用CA锁加密");
                try
                {
                    //远程证书加密
                    object objRemoteCert = g_clsGALNEVO.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, g_clsGALNEVO, new object[] { ClientID });
                    //黑盒子，调用其方法,省略引用Dll的麻烦

                    object objRemoteCertEnvelop = g_clsGALNEVO.GetType().InvokeMember("SOF_EncodeP7EnvelopedData",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, g_clsGALNEVO, new object[] { objRemoteCert.ToString(), strData });//黑盒子，调用其方法,省略引用Dll的麻烦

                    retEnvelopData = objRemoteCertEnvelop.ToString();
                    return retEnvelopData;
                }
                catch (Exception ex)
                {
                    ShowLog("WELRIRA读Key加密异常：" + ex.Message + Environment.NewLine
                                                 + "WELRIRA错误堆栈为：" + ex.StackTrace);
                    // Both branches return "" on failure, the same value a caller sees for any
                    // failed envelope.
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Sets the same encoding mode as DataVerify, then opens the envelope with the
                // key's ClientID.
                g_clsGALNEVO.GetType().InvokeMember("SOF_SetEncodingMode",
                                   System.Reflection.BindingFlags.InvokeMethod,
                                   null, g_clsGALNEVO, new object[] { 2 });

                //CA锁解密
                object objDecrypt = g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData", //黑盒子，调用其方法,省略引用Dll的麻烦
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, g_clsGALNEVO, new object[] { ClientID, strData });
                return objDecrypt.ToString();

            }
            catch (Exception ex)
            {
                ShowLog("WELRIRA数据解密异常：" + ex.Message + Environment.NewLine
                                                  + "WELRIRA错误堆栈为：" + ex.StackTrace);//保存错误信息文本
                return "";
            }
        }

        /// <summary>
        /// 获取JS获取数据加控件
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // No JS4JS script is produced for this implementation; callers get an empty builder.
            StringBuilder js = new StringBuilder();

            return js;
        }

        /// <summary>
        /// 驱动检测接口
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 without touching the key or the PIN.
            return 2;
        }
    }

}
