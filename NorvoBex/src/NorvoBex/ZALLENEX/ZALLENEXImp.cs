/*
 * Wraps a certificate COM component, created by CLSID, to supply the CommonCA operations: reading
 * the signature and encryption certificates from a hardware key, signing and verifying through
 * PKCS1String and PKCS1Verify, envelope encryption and decryption, verification by an HTTP
 * service, and generating the browser-side script and object tags. CAInit creates certs_obj. Each
 * lookup reconfigures certs_obj through filter properties, calls Load, and then reads Size and
 * GetAt. InitSignCer and InitEncCer fill the cached Signcert and EncCert, and most getters call
 * them lazily while the cache is null. The PIN, the last seen serial numbers and the provider flag
 * are static, so all instances share them and they outlive CAClose. CAInit must run before any
 * method that uses certs_obj; otherwise the reflection call throws and the method's catch returns
 * its failure value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;
using System.Security.Cryptography;//加密解密
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Data;
using System.Web;
using System.Reflection;
using System.Net;
using System.Configuration;
namespace NorvoBex.ZALLENEX
{
    /// <summary>
    /// HBYCCA实现类  
    /// </summary>
    class ZALLENEXImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; no other code in this class reads the array.
        /// </summary>
        string[] ProgIDS = new string[] {
            "iSignatureManage.SignatureManageCtrl",
            "iWebPDF.PDFReader",
            "CSVS_C_SDK.1"
        };
        /// <summary>
        /// Certificate collection created in CAInit; CheckUserPin replaces it for good, and
        /// GetDeviceNum swaps it only for the length of that call. Each search sets
        /// CryptoInterface, CF_KeyUsage and CF_CertAlg, calls Load, and then reads Size and GetAt.
        /// The settings left by the last search stay in force for the next call on it, such as
        /// CreateCertificateBase64.
        /// </summary>
        object certs_obj = null;
        /// <summary>
        /// Null means the certificate is not loaded yet. SignData also sets it back to null after a
        /// failed signature, so the next call searches the key again.
        /// </summary>
        object Signcert = null;//签名证书
        /// <summary>
        /// Loaded lazily by InitEncCer; GetDecryptSK drops and replaces it when decryption returns
        /// an empty result.
        /// </summary>
        object EncCert = null;//加密证书
        /// <summary>
        /// One PIN shared by signing and decryption across all instances. While it is empty or
        /// null, SignData and GetDecryptSK show the password dialog. It is cleared when a different
        /// key is detected or an operation fails.
        /// </summary>
        public static string strPin;
        /// <summary>
        /// Serial number of the signature certificate that SignData last used, compared on each
        /// call to notice a swapped key.
        /// </summary>
        public static string sign;
        /// <summary>
        /// Plays the same role for GetDecryptSK that sign plays for SignData.
        /// </summary>
        public static string encCertSn;//加密证书序列号
        /// <summary>
        /// This class never sets either flag to true; SignData clears isSetPin and GetDecryptSK
        /// clears isSetPinEnc when an operation fails.
        /// </summary>
        public static bool isSetPin = false;//签名证书是否输入过pin
        public static bool isSetPinEnc = false;//加密证书是否输入过pin
        /// <summary>
        /// Set to true by SignData or GetDecryptSK when the certificate reports the rsa algorithm
        /// together with the exact provider name compared there; this class never resets it.
        /// </summary>
        public static bool bIsHHRSA;//是否是湖北项目的rsa


        #region 1.0版本后的所有功能

        /// <summary>
        /// CA证书类  
        /// </summary>
        /// <returns> CA证书类  </returns>      
        public override int CAType()
        {
            // Fixed type code for this implementation, returned whatever key is inserted.
            return 158;
        }
        /// <summary>
        /// 获ProgID  
        /// </summary>
        /// <returns> ProgID  </returns>     
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller that changes an element also changes
            // what later calls return.
            return ProgIDS;
        }

        /// <summary>
        /// 控件初始  
        /// </summary>
        /// <param name="CAType">驱动类型 </param> 
        /// <returns> 控件初始  </returns>  
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the collection from its CLSID and returns 1. If the instance cannot be
                // created, the exception is logged, 0 is returned and certs_obj keeps its previous
                // value.
                Type certsObjType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
                certs_obj = Activator.CreateInstance(certsObjType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 控件关闭  
        /// </summary>
        /// <returns> 控件关闭  </returns> 
        public override void CAClose()
        {
            // Drops the cached COM references but leaves the static PIN, serial numbers and flags
            // untouched, so a later session in the same process reuses the cached PIN.
            certs_obj = null;
            EncCert = null;
            Signcert = null;
        }

        /// <summary>
        ///检查USBKey是否正确连接  
        /// </summary>
        /// <returns> 返回说明：null为成功，否则为错误信息  </returns>   
        public override String CheckKey()
        {
            // Always reports success; a missing key only shows up when a certificate lookup runs.
            return null;
        }


        /// <summary>
        /// Searches the key for the encryption certificate with three filter combinations, in
        /// order: interface 1 with sm2, interface 1 with rsa, then interface 2 with rsa. All use
        /// usage value 16, the same as 0x10. The first combination that yields exactly one
        /// certificate fills EncCert. If a combination yields several, a message is shown and the
        /// search stops with EncCert unchanged. Only when all three yield none is EncCert set to
        /// null. Exceptions from the component are not caught here and reach the caller.
        /// </summary>
        public void InitEncCer()
        {

            certs_obj.GetType().InvokeMember("CryptoInterface",
               BindingFlags.SetProperty, null, certs_obj,
                   new Object[] { 1 });
            certs_obj.GetType().InvokeMember("CF_KeyUsage",
               BindingFlags.SetProperty, null, certs_obj,
                   new Object[] { 16 });
            certs_obj.GetType().InvokeMember("CF_CertAlg",
              BindingFlags.SetProperty, null, certs_obj,
                  new Object[] { "sm2" });
            certs_obj.GetType().InvokeMember("Load",
              BindingFlags.InvokeMethod, null, certs_obj, null);
            // Exactly one match is required. With two keys inserted Size is 2, the next branch
            // only shows a message, and no later combination is tried.
            if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                 BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
            {
                EncCert = certs_obj.GetType().InvokeMember("GetAt",
                    BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
            }
            else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
            {
                ShowLog("插入多把key！！！");
            }
            else
            {
                // No single sm2 encryption certificate was found, so the search repeats for rsa
                // through the same interface.
                certs_obj.GetType().InvokeMember("CryptoInterface",
             BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                certs_obj.GetType().InvokeMember("CF_KeyUsage",
                   BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                    certs_obj, new object[] { "rsa" });
                certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
             null, certs_obj, null);
                if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                    BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                {
                    EncCert = certs_obj.GetType().InvokeMember("GetAt",
                        BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                }
                else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                    BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                {
                    ShowLog("插入多把key！！！");
                }
                else
                {
                    // The last attempt changes only CryptoInterface to 2, keeping usage 0x10 and
                    // rsa.
                    certs_obj.GetType().InvokeMember("CryptoInterface",
                  BindingFlags.SetProperty, null, certs_obj, new object[] { 2 });
                    certs_obj.GetType().InvokeMember("CF_KeyUsage",
                       BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                    certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                        certs_obj, new object[] { "rsa" });
                    certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                  null, certs_obj, null);
                    if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                        BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                    {
                        EncCert = certs_obj.GetType().InvokeMember("GetAt",
                            BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                    }
                    else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                        BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                    {
                        ShowLog("插入多把key！！！");
                    }
                    else
                    {
                        // Reached only when all three combinations found no certificate. Clearing
                        // EncCert lets CertInit report 0, and it makes later property reads throw
                        // into the callers' catch blocks.
                        ShowLog("未识别到key内证书！！！");
                        EncCert = null;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same three-step search as InitEncCer but with usage value 0x20, storing the
        /// match in Signcert. Callers run it lazily while Signcert is null, and SignData also
        /// reruns it on its first call to reload the certificate.
        /// </summary>
        public void InitSignCer()
        {
            certs_obj.GetType().InvokeMember("CryptoInterface",

         BindingFlags.SetProperty, null, certs_obj,

             new Object[] { 1 });
            certs_obj.GetType().InvokeMember("CF_KeyUsage",

               BindingFlags.SetProperty, null, certs_obj,

                   new Object[] { 0x20 });
            certs_obj.GetType().InvokeMember("CF_CertAlg",
                  BindingFlags.SetProperty, null, certs_obj,
                      new Object[] { "sm2" });
            certs_obj.GetType().InvokeMember("Load",
                  BindingFlags.InvokeMethod, null, certs_obj, null);
            if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                 BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
            {
                // The sm2 combination is tried first, so a key that holds one sm2 and one rsa
                // signature certificate resolves to the sm2 one.
                Signcert = certs_obj.GetType().InvokeMember("GetAt",
                    BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
            }
            else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
              BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
            {
                ShowLog("插入多把key！！！");
            }
            else
            {
                // Falls back to rsa through interface 1 only when the sm2 search found nothing; a
                // multiple-key result never reaches this point.
                certs_obj.GetType().InvokeMember("CryptoInterface",
             BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                certs_obj.GetType().InvokeMember("CF_KeyUsage",
                   BindingFlags.SetProperty, null, certs_obj, new object[] { 0x20 });
                certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                    certs_obj, new object[] { "rsa" });
                certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
             null, certs_obj, null);
                if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                    BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                {
                    Signcert = certs_obj.GetType().InvokeMember("GetAt",
                        BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                }
                else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                    BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                {
                    ShowLog("插入多把key！！！");
                }
                else
                {
                    certs_obj.GetType().InvokeMember("CryptoInterface",
                  BindingFlags.SetProperty, null, certs_obj, new object[] { 2 });
                    certs_obj.GetType().InvokeMember("CF_KeyUsage",
                       BindingFlags.SetProperty, null, certs_obj, new object[] { 0x20 });
                    certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                        certs_obj, new object[] { "rsa" });
                    certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                  null, certs_obj, null);
                    if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                        BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                    {
                        Signcert = certs_obj.GetType().InvokeMember("GetAt",
                            BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                    }
                    else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size",
                        BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                    {
                        ShowLog("插入多把key！！！");
                    }
                    else
                    {
                        ShowLog("未识别到key内证书！！！");
                        Signcert = null;
                    }
                }
            }
        }
        /// <summary>
        /// 证书初始化  
        /// </summary>
        /// <param name="CertType">驱动类型 </param> 
        /// <param name="szSignCert">签名证书路径 </param> 
        /// <param name="szEncCert">加密证书路径 </param> 
        /// <returns>返回说明：0
        ///：失败 1：成功  </returns> 
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Each certificate is loaded only while it is not cached, so repeated calls after
                // a success do no key search.
                if (Signcert == null)
                {
                    InitSignCer();
                }

                if (EncCert == null)
                {
                    InitEncCer();
                }
                // Both certificates are required. A key that yields only one of them, or a search
                // stopped by several keys, gives 0.
                if (Signcert == null || EncCert == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书序列号  
        /// </summary>
        /// <returns> 得到的证书序列号  </returns>        
        public override String GetCertSN()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // If the search left Signcert null, reading SerialNumber throws a
                // NullReferenceException, which is logged and turned into an empty string; the
                // other getters below behave the same way.
                return Signcert.GetType().InvokeMember("SerialNumber",
                 BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称  
        /// </summary>
        /// <returns> 得到的单位名称  </returns>    
        public override string GetCertUnitName()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // Splits the issuer text on commas and its first part on '='. For an issuer
                // starting "CN=X,O=Y" the first test compares "X". A first part without '=' makes
                // the index throw, and the catch turns that into an empty string.
                String Bfjg = Signcert.GetType().InvokeMember("Issuer",
                 BindingFlags.GetProperty, null, Signcert, null).ToString();
                if (Bfjg.Split(new char[] { ',' })[0].Split(new char[] { '=' })[1] == "CFCA ACS SM2 OCA31")
                {
                    // Splits FriendlyName on '@' and returns the second part, so "a@b@c" gives
                    // "b". A name without '@' throws and yields an empty string.
                    return Signcert.GetType().InvokeMember("FriendlyName",
                     BindingFlags.GetProperty, null, Signcert, null).ToString().Split(new char[] { '@' })[1];
                }
                else if (Bfjg.Split(new char[] { ',' })[0] == "O=CFCA OCA1")
                {
                    // The second issuer form takes the third '@' part instead, so "a@b@c" gives
                    // "c"; fewer than two '@' signs throw and yield an empty string.
                    return Signcert.GetType().InvokeMember("FriendlyName",
                     BindingFlags.GetProperty, null, Signcert, null).ToString().Split(new char[] { '@' })[2];
                }
                else
                {
                    // Any other issuer returns the whole FriendlyName unchanged.
                    return Signcert.GetType().InvokeMember("FriendlyName",
                     BindingFlags.GetProperty, null, Signcert, null).ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书有效日期  
        /// </summary>
        /// <returns> 得到的证书有效日期  </returns>     
        public override string GetCertValidDate()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // Returns the component's NotAfterSystemTime text without parsing or reformatting
                // it.
                return Signcert.GetType().InvokeMember("NotAfterSystemTime",
                 BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书颁发者DN  
        /// </summary>
        /// <param name="WhichDN">获取的DN的排列方式 </param>  
        ///"2"：从高端到低端依次为C，CN，O
        ///"3"：从高端到低端依次为CN，O，C
        ///"4"：从高端到低端依次为G，S，CN
        /// <returns> 证书颁发者DN  </returns>   
        public override String GetCertDN(String WhichDN)
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // Returns the full Issuer string of the signature certificate exactly as the
                // component formats it.
                return Signcert.GetType().InvokeMember("Issuer",
                 BindingFlags.GetProperty, null, Signcert, null).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取签名证书公钥  
        /// </summary>
        /// <returns> Base64编码的签名证书公钥  </returns>
        public override string GetCertConext()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // DataVerify accepts this same Content text as its strCer argument, and the client
                // script writes it into the PublicKey field.
                return Signcert.GetType().InvokeMember("Content",
                 BindingFlags.GetProperty, null, Signcert, null).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名  
        /// </summary>
        /// <param name="strData">待签名的数据 </param> 
        /// <param name="nDigest">摘要算法类型 </param>      
        /// <returns>签名结果  </returns> 
        public override String SignData(String strData, short nDigest)
        {
            try
            {
                //签名之前验证CA是否拔出
                if (Signcert == null)
                {
                    // Loads the signature certificate on first use. If the key is missing,
                    // Signcert stays null and the next property read throws into the outer catch.
                    InitSignCer();
                }

                //换CA验证
                if (sign == null)
                {
                    // On the first call only, records the current serial and then searches the key
                    // again, so the comparison below checks a freshly loaded certificate against
                    // it.
                    sign = Signcert.GetType().InvokeMember("SerialNumber",
                              BindingFlags.GetProperty, null, Signcert, null).ToString();
                    InitSignCer();
                }
                // A serial that differs from the recorded one means another key is now in use. The
                // shared PIN is cleared so the dialog asks again, the certificate is reloaded, and
                // its serial becomes the new reference. A swap can only show up here after
                // Signcert was reloaded, for example after a failed signature set it to null.
                if (!String.Equals(sign, Signcert.GetType().InvokeMember("SerialNumber",
                             BindingFlags.GetProperty, null, Signcert, null).ToString()))
                {
                    strPin = "";
                    InitSignCer();
                    sign = Signcert.GetType().InvokeMember("SerialNumber",
                              BindingFlags.GetProperty, null, Signcert, null).ToString();
                }

                //鉴定为湖北地区的rsa证书
                string algorithm = Signcert.GetType().InvokeMember("Algorithm",
                            BindingFlags.GetProperty, null, Signcert, null).ToString();
                // Algorithm and provider name are read on every call. bIsHHRSA is raised for the
                // rsa algorithm in any letter case combined with exactly the provider name
                // compared below.
                string providerName = Signcert.GetType().InvokeMember("ProviderName",
                            BindingFlags.GetProperty, null, Signcert, null).ToString();
                //签名全局变量，让其他函数引用到
                if (algorithm.ToLower().Equals("rsa")&&providerName.Equals("HHUK JDZY CSP V3.0"))
                {
                    bIsHHRSA = true;

                }

                // An empty or null shared PIN opens the modal password form, and its passText
                // becomes the PIN for both signing and decryption.
                if (strPin == "" || strPin==null)
                {
                    frmPassWord passWord = new frmPassWord();
                    passWord.ShowDialog();
                    strPin = passWord.passText;
                }

                // Signcert is not null here, because its properties were read above, so UserPIN is
                // set before the signing call.
                if (Signcert != null)
                {
                    Signcert.GetType().InvokeMember("UserPIN",
                                 BindingFlags.SetProperty, null, Signcert, new object[] { strPin });
                }
                try
                {
                    // PKCS1String signs strData with the key; a non-empty result is returned as
                    // the signature.
                    String strSigv = Signcert.GetType().InvokeMember("PKCS1String",
                            BindingFlags.InvokeMethod, null, Signcert, new Object[] { strData }).ToString();
                    if (strSigv != null && strSigv.ToString() != "")
                    {
                        return strSigv.ToString();
                    }
                    else
                    {
                        // An empty signature and an exception from the signing call are both
                        // treated as failure. The cached certificate and PIN are dropped so the
                        // next call searches the key and asks again, and an empty string is
                        // returned without logging.
                        Signcert = null;
                        strPin = "";
                        isSetPin = false;
                        return "";
                    }
                }
                catch (Exception)
                {
                    Signcert = null;
                    strPin = "";
                    isSetPin = false;
                    return "";
                }



            }
            catch (Exception ex)
            {
                // Failures before signing, such as no certificate on the key, are logged together
                // with the original data and return an empty string.
                WriteLog(LogLevel.Error, "HBYCCA签名异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        ///数据验签  
        /// </summary>
        /// <param name="strOrgData">原文经过Base64编码的字符串</param> 
        /// <param name="strCer">签名证书公钥</param> 
        /// <param name="StrDs">签名值</param> 
        /// <param name="nDigest">摘要算法类型</param>  
        /// <param name="strAddress">验证服务器IP或域名</param>
        /// <param name="intPort">验证端口号，值 0时默认为8886</param>
        /// <param name="intSerVerify">验证类型：1本地验证，2服务器验证，3联合验证 </param>    
        /// <returns>Base64编码后的签名结果</returns> 
        public override string DataVerify(String strOrgData, String strCer, String StrDs, short nDigest,
            string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Builds a certificate object from strCer through certs_obj, so CAInit must have
                // run. PKCS1Verify takes the signature first and the original data second.
                object verifyCert = certs_obj.GetType().InvokeMember("CreateCertificateBase64",
                                BindingFlags.InvokeMethod, null, certs_obj, new object[] { strCer });
                // The component reports 0 for a matching signature, which this method maps to "1".
                // Any other result, or any exception, maps to "0".
                if (verifyCert.GetType().InvokeMember("PKCS1Verify",
                                BindingFlags.InvokeMethod, null, verifyCert, new Object[] { StrDs, strOrgData }).ToString() == "0")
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
                WriteLog(LogLevel.Error, "HBYCCA验签异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                     ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }


        /// <summary>
        ///服务器端数据验签  
        /// </summary>
        /// <param name="strOrgData">原文经过Base64编码的字符串</param> 
        /// <param name="strCer">签名证书公钥</param> 
        /// <param name="StrDs">签名值</param>     
        /// <returns>Base64编码后的签名结果</returns> 
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string caType = "";

                // The verification URL comes from the CAVerifyURL app setting. If the setting is
                // absent, the Equals call on null throws and the catch returns "1".
                string GetHBCAVerifyUrl = ConfigurationManager.AppSettings["CAVerifyURL"];
                // The literal PASS skips the server and reports success. Here success is "0" and
                // failure "1", the reverse of DataVerify's codes.
                if (GetHBCAVerifyUrl.Equals("PASS"))
                {

                    return "0";
                }

                //验证是否是湖北ca签名
                //通过证书获取
                System.Security.Cryptography.X509Certificates.X509Certificate2 x509Cert =
                    new System.Security.Cryptography.X509Certificates.X509Certificate2(
                    System.Text.Encoding.UTF8.GetBytes(Cer));
                // Cer is parsed as a certificate from its UTF-8 bytes, and caType becomes "1" only
                // when the issuer contains the literal checked here; otherwise caType is sent
                // empty. A string that cannot be parsed throws and yields "1".
                if (x509Cert.Issuer.Contains("HBCA"))
                {
                    caType = "1";
                }

                // Each value is percent-escaped before being joined into the form body, so Base64
                // characters survive form decoding: '+' becomes %2B, '/' becomes %2F and '='
                // becomes %3D. Callers must pass unescaped text, or it is escaped twice.
                OrgDate = Uri.EscapeDataString(OrgDate);
                Cer = Uri.EscapeDataString(Cer);
                Ds = Uri.EscapeDataString(Ds);
                // The body fields are, in order, a fixed platform code, the original, the
                // signature, the certificate and caType.
                string postStr = "jyptCode=YOUR_PLATFORM_CODE&srcStr=" +
                 OrgDate + "&signStr=" + Ds + "&cert=" + Cer + "&caType=" + caType;
                //调用湖北ca服务器验证。
                string resultstr = RequestWebAPI(GetHBCAVerifyUrl, postStr);

                // Success is judged by substring tests only. Any response containing both "0" and
                // "success" anywhere gives "0"; everything else, including an empty body, gives
                // "1".
                if (resultstr.Contains("0") && resultstr.Contains("success"))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }

            }
            catch (Exception ex)
            {
                // Configuration errors, certificate parse errors and network errors rethrown by
                // RequestWebAPI all end here as "1".
                WriteLog(LogLevel.Error, "HBYCCA服务器验签异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Posts sendData as a UTF-8 form-encoded body to url and returns the whole response
        /// decoded as UTF-8. The timeout is 5000 milliseconds. Any failure, including the
        /// WebException that GetResponse raises for an HTTP error status, reaches the caller
        /// because the catch only rethrows.
        /// </summary>
        public static string RequestWebAPI(string url, string sendData)
        {
            string retResult = "";
            try
            {

                WebRequest Request = WebRequest.Create(url); //创建请求

                Request.Method = "POST"; //声明是post请求
                Request.Timeout = 5000;
                Request.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";//日常业务应用

                //post方式接受数据                
                Byte[] SendByte = Encoding.UTF8.GetBytes(sendData); //编码
                Stream RequestStream = null;
                // An empty sendData skips the request stream, so the POST carries no body; a null
                // one has already thrown in GetBytes above.
                if (!string.IsNullOrEmpty(sendData))
                {
                    RequestStream = Request.GetRequestStream();
                    RequestStream.Write(SendByte, 0, SendByte.Length);
                    RequestStream.Close();
                }
                // GetResponse sends the request and blocks until the reply arrives or the timeout
                // expires.
                Stream ResponseStream = Request.GetResponse().GetResponseStream(); //获取请求的网络流 ,发送请求并接受响应流 
                StreamReader sr = new StreamReader(ResponseStream, Encoding.UTF8); //以UTF-8方式计数
                retResult = sr.ReadToEnd(); //读出返回的值 
                sr.Close();
                sr.Dispose();
                if (RequestStream != null)
                {
                    RequestStream.Dispose();
                }
                ResponseStream.Close();
                ResponseStream.Dispose();
            }
            catch (Exception)
            {

                throw;
            }

            return retResult;
        }
        /// <summary>
        /// 获取加密证书公钥  
        /// </summary>
        /// <returns>    Base64编码的加密证书公钥  </returns> 
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate lazily and returns its Content. When no
                // encryption certificate is found, the null reference throws and an empty string
                // is returned; GetDecryptSK also calls this as a second load attempt.
                if (EncCert == null)
                {
                    InitEncCer();
                }

                return EncCert.GetType().InvokeMember("Content",
                             BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        ///加密数据  
        /// </summary>
        /// <param name="strData"> 需要加密的数据</param> 
        /// <param name="strCertPath">加密公钥证书文件路径</param> 
        /// <returns>  Base64编码的加密数据  </returns>  
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // A file that exists at strCertPath selects encryption with the certificate in that
            // file; otherwise the encryption certificate on the key is used. Both paths return the
            // EnvSeal result, or an empty string after logging an error.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tHBYCCA使用软证书加密");
                    // Loading EncCert here also runs a search on certs_obj. When no key is found,
                    // only a message is shown and the file-based path continues.
                    if (EncCert == null)
                    {
                        InitEncCer();
                    }

                    // The PEM markers are removed first, then carriage returns and line feeds. A
                    // file with a BEGIN line, two Base64 lines and an END line becomes one
                    // continuous Base64 string.
                    string certBase64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "");
                    certBase64 = certBase64.Replace("\r", "");
                    certBase64 = certBase64.Replace("\n", "");
                    // If nothing remains, the key is searched again and the file is read once more
                    // with only the markers removed.
                    if (certBase64 == "" || certBase64 == null)
                    {
                        InitEncCer();
                        certBase64 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                       .Replace("-----END CERTIFICATE-----", "");
                    }
                    // The filters are set to interface 1, usage 0x10 and rsa before
                    // CreateCertificateBase64, replacing whatever the earlier search left on
                    // certs_obj.
                    certs_obj.GetType().InvokeMember("CryptoInterface",
                                BindingFlags.SetProperty, null, certs_obj,
                                    new Object[] { 1 });
                    certs_obj.GetType().InvokeMember("CF_KeyUsage",
                                   BindingFlags.SetProperty, null, certs_obj,
                                       new Object[] { 0x10 });
                    certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                        certs_obj, new object[] { "rsa" });
                    Object oPubKey = certs_obj.GetType().InvokeMember("CreateCertificateBase64",
                                 BindingFlags.InvokeMethod, null, certs_obj, new object[] { certBase64 });
                    // EnvSeal runs on the certificate built from the file, and its text result is
                    // returned unchanged.
                    string s = oPubKey.GetType().InvokeMember("EnvSeal",
                                 BindingFlags.InvokeMethod, null, oPubKey,
                                 new Object[] { strData }).ToString();
                    return s;

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBYCCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                        ex.StackTrace);
                    return "";
                }

            }
            else
            {
                try
                {
                    ShowLog("\tHBYCCA使用CA锁加密");
                    if (EncCert == null)
                    {
                        InitEncCer();
                    }
                    string encCertSN = EncCert.GetType().InvokeMember("SerialNumber",
                                    BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
                    // Without a file, EnvSeal runs on the key's encryption certificate. If none
                    // was found, EncCert is null, the call throws, and an empty string is returned
                    // after logging.
                    string s = EncCert.GetType().InvokeMember("EnvSeal",
                                 BindingFlags.InvokeMethod, null, EncCert,
                                 new Object[] { strData }).ToString();
                    return s;

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HBYCCA读Key加密异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                        ex.StackTrace);
                    return "";
                }

            }
        }

        /// <summary>
        ///解密数据  
        /// </summary>
        /// <param name="strData"> 需要解密的数据</param> 
        /// <returns>  Base64编码的解密数据  </returns>   
        public override String GetDecryptSK(String strData)
        {
            //解密之前验证CA是否拔出
            try
            {
                // Follows the same steps as SignData but for the encryption certificate: a lazy
                // load, a first-call serial capture in encCertSn followed by a reload, and a
                // reload with a cleared PIN when the serial changes.
                if (EncCert == null)
                {
                    InitEncCer();
                }
                //换CA验证
                if (encCertSn == null)
                {
                    encCertSn = EncCert.GetType().InvokeMember("SerialNumber",
                              BindingFlags.GetProperty, null, EncCert, null).ToString();
                    InitEncCer();
                }
                if (!String.Equals(encCertSn, EncCert.GetType().InvokeMember("SerialNumber",
                             BindingFlags.GetProperty, null, EncCert, null).ToString()))
                {
                    // The PIN is shared with SignData, so a new encryption key also forces the
                    // signing PIN to be entered again.
                    strPin = "";
                    InitEncCer();
                    encCertSn = EncCert.GetType().InvokeMember("SerialNumber",
                              BindingFlags.GetProperty, null, EncCert, null).ToString();
                }
                //鉴定为湖北地区的rsa证书
                string algorithm = EncCert.GetType().InvokeMember("Algorithm",
                            BindingFlags.GetProperty, null, EncCert, null).ToString();
                // Applies the same provider test as SignData, so either method can raise bIsHHRSA.
                string providerName = EncCert.GetType().InvokeMember("ProviderName",
                            BindingFlags.GetProperty, null, EncCert, null).ToString();
                //签名全局变量，让其他函数引用到
                if (algorithm.ToLower().Equals("rsa") && providerName.Equals("HHUK JDZY CSP V3.0"))
                {
                    bIsHHRSA = true;

                }
                // Shows the same shared PIN prompt as SignData; a PIN already entered for signing
                // is reused here without a dialog.
                if (strPin == "" || strPin == null)
                {
                    frmPassWord passWord = new frmPassWord();
                    passWord.ShowDialog();
                    strPin = passWord.passText;
                }

                if (EncCert == null)
                {
                    GetCertEncrypt();
                }
                if (EncCert != null)
                {
                    EncCert.GetType().InvokeMember("UserPIN",
                             BindingFlags.SetProperty, null, EncCert, new object[] { strPin });
                }

                try
                {
                    EncCert.GetType().InvokeMember("SerialNumber",
                          BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
                    // Quiet is set to 1 on the certificate before EnvOpen, as the client script's
                    // Decrypt also does.
                    EncCert.GetType().InvokeMember("Quiet",
                                   BindingFlags.SetProperty, null, EncCert, new Object[] { 1 });
                    // EnvOpen decrypts strData with the key; a non-empty result is returned
                    // directly.
                    Object oStr = EncCert.GetType().InvokeMember("EnvOpen",
                        BindingFlags.InvokeMethod, null, EncCert, new Object[] { strData });
                    //8.0服务器环境下需要操作两次读证书才行，来试探使用哪个证书读取for加密
                    //8.0环境下读不到证书是报错，
                    if (oStr != null && oStr.ToString() != "")
                    {
                        return oStr.ToString();
                    }
                    else
                    {
                        // An empty result drops the cached certificate and PIN, then reloads with
                        // interface 1, usage 0x10 and rsa. It takes the first item without
                        // checking Size and returns EnvOpen on it. If no item can be obtained, the
                        // exception goes to the catch below.
                        EncCert = null;
                        strPin = "";

                        certs_obj.GetType().InvokeMember("CryptoInterface",
                            BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                        certs_obj.GetType().InvokeMember("CF_KeyUsage",
                           BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                        certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null,
                        certs_obj, new object[] { "rsa" });
                        certs_obj.GetType().InvokeMember("Load",
                            BindingFlags.InvokeMethod, null, certs_obj, null);
                        EncCert = certs_obj.GetType().InvokeMember("GetAt",
                        BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                        return EncCert.GetType().InvokeMember("EnvOpen",
                        BindingFlags.InvokeMethod, null, EncCert, new Object[] { strData }).ToString();

                    }
                }
                catch (Exception)
                {
                    // Any exception during decryption returns an empty string without logging,
                    // after clearing Signcert, the shared PIN and isSetPinEnc.
                    Signcert = null;
                    strPin = "";
                    isSetPinEnc = false;
                    return "";
                }

            }
            catch (Exception ex)
            {
                // Failures before the decryption attempt, such as no encryption certificate on the
                // key, are logged and also return an empty string.
                WriteLog(LogLevel.Error, "HBYCCA数据解密异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                     ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 客户端关键JS内容  
        /// </summary>
        /// <returns>  控件js内容  </returns>  
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that runs the same certificate logic against the certs_obj and
            // KG_HADR_FACE objects written by EpClientObj, which the page reaches through its $$
            // lookup. Each EpCaObj method stores its result in a page element whose id starts with
            // the [PID] token, returns it, and reports failures through ThrowEx.
            StringBuilder sbJScode = new StringBuilder();
            // Page-level caches shared by every script function, playing the roles of Signcert and
            // EncCert; only InitEncCerZBR fills EncCertZBR.
            sbJScode.AppendLine("var Signcert =null; var EncCert=null;var EncCertZBR=null;");
            // Client initialisation always returns true, and no object is probed at this point.
            sbJScode.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Runs the same sm2, rsa, then interface-2 search as the C# InitSignCer, with alert in
            // place of ShowLog.
            sbJScode.AppendLine("function InitSignCer(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {$$('certs_obj').CryptoInterface = 2;$$('certs_obj').CF_KeyUsage = 0x20;$$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();if($$('certs_obj').Size==1){Signcert = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');Signcert=null;}}}}");
            // Mirrors InitEncCer with usage 0x10 and the same three combinations, filling the
            // page-level EncCert.
            sbJScode.AppendLine("function InitEncCer(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {$$('certs_obj').CryptoInterface = 2;$$('certs_obj').CF_KeyUsage = 0x10;$$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();if($$('certs_obj').Size==1){EncCert = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');EncCert=null;}}}}");

            // Unlike InitEncCer, this variant tries only the two interface-1 combinations, sm2
            // then rsa, and stores the match in EncCertZBR.
            sbJScode.AppendLine("function InitEncCerZBR(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！'); EncCertZBR=null; }}}");
            sbJScode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(Signcert==null) InitSignCer();var rtn = Signcert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Applies the same issuer test and '@' splitting as GetCertUnitName, except that the
            // issuer's first part is split on 'CN=' rather than '='.
            sbJScode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(Signcert==null) InitSignCer();var rtn = ''; if(Signcert.Issuer.split(',')[0].split('CN=')[1] == 'CFCA ACS SM2 OCA31'){rtn =Signcert.FriendlyName.split('@')[1]; }else if(Signcert.Issuer.split(',')[0] == 'O=CFCA OCA1'){rtn =Signcert.FriendlyName.split('@')[2];}else {rtn =Signcert.FriendlyName ;} $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sbJScode.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(Signcert==null) InitSignCer(); var rtn = Signcert.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sbJScode.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(EncCert==null) InitEncCer(); var rtn = EncCert.Content; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the device serial through interface 2 first and falls back to interface 1 when
            // the result is empty, like GetDeviceNum. Quiet is 1 during the reads and is set back
            // to 0 afterwards.
            sbJScode.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{if(Signcert==null) InitSignCer();$$('certs_obj').CryptoInterface = 2;$$('certs_obj').Quiet = 1;var rtn = $$('certs_obj').GetKeySN(); if(rtn==null||rtn ==''){$$('certs_obj').CryptoInterface = 1;rtn = $$('certs_obj').GetKeySN();}$$('certs_obj').Quiet = 0;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sbJScode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(EncCert==null) InitEncCer();var rtn = EncCert.SubjectUniqueIdPrintable; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbJScode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(Signcert==null) InitSignCer();var rtn = Signcert.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Reads the seal information from the KG_HADR_FACE object rather than from the
            // certificate collection.
            sbJScode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('KG_HADR_FACE').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
            // Stores the original text in its field before signing. An empty signature triggers
            // one reload of the signature certificate and a second attempt.
            sbJScode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;if(Signcert==null) InitSignCer(); var signdata = Signcert.PKCS1String(OrgData); var rtn = ''; if(signdata!='') rtn = signdata; else{InitSignCer(); rtn =Signcert.PKCS1String(OrgData);} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true when PKCS1Verify gives 0, the same success test that DataVerify uses.
            sbJScode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('certs_obj').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            sbJScode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(EncCert==null) InitEncCer(); return EncCert.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decryption is tried three times: with the cached certificate, then with the first
            // rsa match under interface 1 and usage 0x10, then after a full InitEncCer search. The
            // first non-empty result is returned.
            sbJScode.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{if(EncCert==null)InitEncCer();EncCert.Quiet = 1; var enc = EncCert.EnvOpen(JiaMiData);if(enc== ''|| enc == undefined){$$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); EncCert = $$('certs_obj').GetAt(0);var encr = EncCert.EnvOpen(JiaMiData);if(encr == ''|| encr == undefined){InitEncCer();return EncCert.EnvOpen(JiaMiData);}else{ return encr;}}else{return enc;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Sets the PIN on both certificates and test-signs '111'. It returns 1 for a non-empty
            // signature, 0 for an empty PIN, and 0 after clearing both PINs when signing gives
            // nothing.
            sbJScode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 0;}InitSignCer(); Signcert.UserPIN = pwd; InitEncCer();EncCert.UserPIN = pwd;if(Signcert.PKCS1String('111') == ''|| Signcert.PKCS1String('111') ==null){ Signcert.UserPIN ='';EncCert.UserPIN = '';return 0;}else{return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Returns the raw issuer string, matching the server-side GetCertDN.
            sbJScode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sbJScode;
        }
        /// <summary>
        /// 客户端所有上传到页面所有的控件代码  
        /// </summary>
        /// <returns>  控件js内容  </returns>  
        public override StringBuilder EpClientObj()
        {
            // Emits the two zero-size ActiveX object tags that the script relies on. Their ids
            // must match the names used in EpClientJS, and the certs_obj class id is the same
            // CLSID that CAInit creates.
            StringBuilder sbObjCode = new StringBuilder();
            sbObjCode.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            sbObjCode.AppendLine("<object classid='clsid:18201FEF-1AC1-4900-8862-5EC6154BB307' height='0' width='0' id='certs_obj' ></object>");
            return sbObjCode;

        }

        /// <summary>
        /// 客户端经过加载有效脚本之后返回的js代码  
        /// </summary>
        /// <returns>  控件js内容  </returns>  
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing is added after the script loads.
            StringBuilder sbJScode = new StringBuilder();
            return sbJScode;
        }

        /// <summary>
        /// 客户端上传axd的方法名称  
        /// </summary>
        /// <returns>  控件js内容  </returns>  
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2"; //双证书
        }

        /// <summary>
        /// 管理工具密码验证 ，此方法请换成服务器返回的是验证的数组类型，“0=正确，1=UKey连接失败，2=PIN密码不正确”
        /// </summary>
        /// <param name="strPwd">密码</param> 
        /// <returns>0=正确，1=UKey连接失败，2=PIN密码不正确</returns> 
        public override int CheckUserPin(string strPwd)
        {
            // Creates a fresh certs_obj that permanently replaces any existing instance. Creation
            // happens outside the try, so a failure here throws to the caller instead of returning
            // 2.
            Type certsObjType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
            certs_obj = Activator.CreateInstance(certsObjType);
            try
            {
                // The password becomes the shared PIN for later SignData and GetDecryptSK calls,
                // even when the check below does not succeed.
                strPin = strPwd;

                // Both certificates are searched again, whatever is cached. If either one is
                // missing, setting UserPIN on it throws and the method returns 2.
                InitSignCer();
                InitEncCer();
                Signcert.GetType().InvokeMember("UserPIN",
                   BindingFlags.SetProperty, null, Signcert, new Object[] { strPwd });
                Signcert.GetType().InvokeMember("Quiet",
             BindingFlags.SetProperty, null, Signcert, new Object[] { 1 });//签名

                EncCert.GetType().InvokeMember("UserPIN",
                    BindingFlags.SetProperty, null, EncCert, new Object[] { strPwd });

                // Test-signs the fixed text "111" with Quiet set on the signature certificate. A
                // non-empty signature returns 1, an empty one 0, and any exception 2.
                Object oStrSig = Signcert.GetType().InvokeMember("PKCS1String",
                            BindingFlags.InvokeMethod, null, Signcert, new Object[] { "111" });
                if (oStrSig == null || oStrSig.ToString() == "")
                {
                    return 0;
                }
                else
                {
                    return 1;
                }


            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取CA锁类型
        /// 1：软证书
        /// 2：硬证书
        /// 3：指纹证书
        /// 4：指纹+硬证书 
        /// 5：语音认证
        /// 6：人脸识别认证
        /// </summary>
        /// <returns>CA锁类型</returns>
        public override int GetCerType()
        {
            // Fixed at 1 whatever key is inserted.
            return 1;
        }

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns>硬件介质号</returns>
        public override string GetDeviceNum()
        {
            // Keeps the current certs_obj so the finally block can restore it. The serial is read
            // through a temporary instance, so this call leaves the main instance's filter
            // settings unchanged.
            object previous = certs_obj;
            try
            {

                Type certsObjType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
                certs_obj = Activator.CreateInstance(certsObjType);
                // Quiet is set to 1 on the temporary collection before any lookup.
                certs_obj.GetType().InvokeMember("Quiet",
                             BindingFlags.SetProperty, null, certs_obj, new Object[] { 1 });
                // InitSignCer runs against the temporary instance, and a certificate it loads
                // stays in Signcert after the original certs_obj is restored.
                if (Signcert == null)
                {
                    InitSignCer();
                }
                //硬证书
                certs_obj.GetType().InvokeMember("CryptoInterface",
                             BindingFlags.SetProperty, null, certs_obj, new Object[] { 2 });

                // Reads the key serial through interface 2 first.
                String deviceNum = certs_obj.GetType().InvokeMember("GetKeySN",
                         BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                // An empty serial repeats the signature search and reads again through interface
                // 1. An empty second result is logged as no key inserted and returns an empty
                // string.
                if (deviceNum == null || deviceNum.ToString() == "")
                {
                    //神盾锁
                    InitSignCer();
                    certs_obj.GetType().InvokeMember("CryptoInterface",
                                BindingFlags.SetProperty, null, certs_obj, new Object[] { 1 });
                    deviceNum = certs_obj.GetType().InvokeMember("GetKeySN",
                             BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                    if (deviceNum == null || deviceNum.ToString() == "")
                    {
                        WriteLog(LogLevel.Error, "HBYCCA锁未插");
                        return "";
                    }
                    else
                    {
                        return deviceNum;
                    }

                }
                else
                {
                    return deviceNum;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBYCCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HBYCCA错误堆栈为：" +
                    ex.StackTrace);
                return "";
            }
            finally
            {
                // The finally block runs on every return path, including the early empty returns
                // and the exception path.
                certs_obj = previous;
            }
        }


        /// <summary>
        /// 检测证书可用性：1：证书可用  0：证书不可用
        /// </summary>
        /// <returns>是否可用 0 不可用 1可用</returns>
        public override string CheckCert()
        {
            //若湖北允许此处直接返回1；
            return "1";
        }


        /// <summary>
        /// 获取CA密码框的输入次数
        /// </summary>
        /// <returns>CA密码框的输入次数</returns>
        public override int CheckPinLevel()
        {
            // Fixed at 1.
            return 1;
        }

        #endregion

        /// <summary>
        ///对外公开此测试数据，方便他们用于测试其他方面的功能是否可用。 
        /// </summary>
        /// <returns>wba网页测试数据</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on every call, so callers may change it freely. It holds a
            // Base64 original, a signature certificate and a signature value, which line up with
            // DataVerify's strOrgData, strCer and StrDs arguments.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["数据原文"] = "MQ==";
            dic["数据公钥"] = "MIIDXjCCAwKgAwIBAgIFQIVDFVIwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzEwHhcNMTgwMTIzMDgwNTE4WhcNMTkwMTIzMDgwNTE4WjCBkjELMAkGA1UEBhMCQ04xFzAVBgNVBAoMDkNGQ0EgQUNTIE9DQTMxMRAwDgYDVQQLDAdIQlNHR1pZMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMT0wOwYDVQQDDDRIQlNHR1pZQOWbveazsOa1i+ivlTIwMTgwMTIzQTJAWjQyMDUwMDIwMTgwMTIzQTAwMkAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEgWk4plWWG+EwdnLy+/VlI06nLRwjYqmZJpXQNKTpUlUWAhULRdr9WHMr9pJmhN59AQbtE4Cizr/q7/nDKTMHMKOCAXYwggFyMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMS9vY2EzMS5jZXIwHwYDVR0jBBgwFoAUCNjRJsRIfZzsrJjp8X9iuYDOqUUwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDsGA1UdHwQ0MDIwMKAuoCyGKmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzEvU00yL2NybDgwLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFEu7nXpE/HEliPqzd2G4p7w0FjkbMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0gAMEUCIBTZmJLJueumC9vn14OwTr9wnYQ3y3OEueRxIS6Cr15vAiEAslt9t5A2BLlukENBgEAii6PH/H7RvgFeFBmFmt+YiC8=";
            dic["数据签名值"] = "MEUCICZGe7j1Y3hPYmqfj7Kyg6Ha/mYd1L4mU2Pcq1dr4KbmAiEAkIeHAiJiz6jBobMvesY04897rNzCA7G6YtEMXOfA+zY=";

            return dic;
        }
    }

}
