/*
 * Connects the program to certificates held on a Ukey through a COM certificate component. It
 * covers certificate lookup, signing and signature checks, encryption and decryption through
 * EnvSeal and EnvOpen, PIN checks and reading the device serial. CAInit creates the shared
 * CertificateCollectionX, which InitSignCer and InitEncCer reconfigure and reload to fill the
 * cached SignCer and EncCer. The getters fill those lazily, while SignData, GetDecryptSK and the
 * key branch of GetEncryptSK look them up again on every call. The pin field is shared state: it
 * may be preloaded from a per-device registry value, and GetPin verifies it or prompts for it
 * before each private-key operation. EpClientJS and EpClientObj emit browser script and object
 * tags that repeat the same steps on the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.ComponentModel;
using AxOCXTOCHENLib;
using Microsoft.Win32;


///<summary>
///新疆CA的驱动对接
///</summary>
namespace NorvoBex.XJJYCA
{
    /// <summary>
    /// 新疆数安CA
    /// </summary>
    class XJJYCAImp : CommonCA
    {
        /// <summary>
        /// 签名证书
        /// </summary>
        private CertificateXClass SignCer = null;
        /// <summary>
        /// 加密证书
        /// </summary>
        private CertificateXClass EncCer = null;
        /// <summary>
        /// 签名证书集合
        /// </summary>
        private CertificateCollectionXClass CertificateCollectionX = null;

        /// <summary>
        /// 定义pin，用于存储签名证书的密码
        /// </summary>
        private string pin = "";

        /// <summary>
        /// 定义常量数组，用于获取客户端插件节点
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };//用于获取客户端插件的节点

       
        /// <summary>
        /// 获取驱动编号
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 215;
        }

        /// <summary>
        /// 实例化驱动中间件接口对象
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Creates the collection object that every certificate lookup, PIN check and signing,
            // sealing or opening call in this class goes through. It returns 1 on success; if
            // creation throws, the error is logged and 0 is returned.
            try
            {
                //实例化签名证书集合对象
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取驱动注册节点名称
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 销毁驱动接口对象实例
        /// </summary>
        public override void CAClose()
        {
            // Dropping the collection means CAInit must run again before InitSignCer, InitEncCer,
            // GetPin or the file branch of GetEncryptSK, since those use it directly. Clearing pin
            // makes the next GetPin prompt instead of reusing the old value.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
            pin = "";
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            // The signing search filters on key usage 0x20 and first tries crypto interface 2,
            // falling back to interface 1 only when that load finds nothing. The count returned by
            // Load decides the result: 0 gives false and leaves SignCer unchanged, 1 takes the
            // only certificate, and more than 1 lets the user pick through the component's
            // selection dialog. A null collection throws, which is logged and gives false.
            try
            {
                //从Ukey读取证书
                CertificateCollectionX.CryptoInterface = 2;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CF_KeyUsage = 0x20;
                int Count = CertificateCollectionX.Load();
                if (Count == 0)
                {
                    // All four properties are set again before the second Load, so the fallback
                    // differs from the first attempt only in the crypto interface value.
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 0x20;
                    Count = CertificateCollectionX.Load();
                }

                //从证书列表里获取证书
                if (Count == 0)
                {
                    return false;
                }
                else if (Count == 1)
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            // Uses the same two-step load as InitSignCer but with key usage 0x10, storing the
            // result in EncCer. Both methods reconfigure and reload the shared
            // CertificateCollectionX, so its current contents reflect whichever of them ran last.
            try
            {
                //从Ukey读取证书
                CertificateCollectionX.CryptoInterface = 2;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CF_KeyUsage = 0x10;
                int Count = CertificateCollectionX.Load();
                if (Count == 0)
                {
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 0x10;
                    Count = CertificateCollectionX.Load();
                }

                //从证书列表里获取证书
                if (Count == 0)
                {
                    return false;
                }
                else if (Count == 1)
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA加密证书初始化异常：" + ex.Message + Environment.NewLine + "XJJYCA加密错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
               
                //选择证书列表
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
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
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                //证书序列号
                string SN = SignCer.SerialNumber;
                return SN;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                //证书主题
                string xzqhmc = SignCer.FriendlyName;

                // Group 1 takes everything before a parenthesised run of digits. For example,
                // "Unit A(12345)" gives "Unit A", and "Unit A(12345)_2" also gives "Unit A"
                // because only group 1 is kept.
                Regex r = new Regex(@"(.+)(\(\d+\))", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = r.Matches(xzqhmc);
                // With no match, such as a name without a "(digits)" part, the friendly name is
                // returned unchanged.
                if (mc.Count > 0)
                {
                    xzqhmc = mc[0].Groups[1].Value;
                }
                return xzqhmc;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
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
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                //证书有效期
                string CertValidDate = SignCer.NotAfterSystemTime;
                return CertValidDate;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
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
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                //证书颁发者
                string Issuser = SignCer.Issuer;
                return Issuser;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertSubject()
        {
            try
            {
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The value reported as the subject is the certificate's OrganizationCode
                // property, not its full subject name.
                string Subject = SignCer.OrganizationCode;
                return Subject;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA获取证书使用者异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                //判断签名证书是非为空，并赋值
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // This is the same Content value that the client script's SignCert writes into its
                // PublicKey element.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 密码弹窗输入方式
        /// </summary>
        /// <returns></returns>
        public string GetPinFromUser()
        {
            //按介质号读取已保存的密码
            string deviceNum = GetDeviceNum();
            string tmpPin = "";
            // The device serial is read without a license string. Only when the detection tool
            // executable exists in the startup folder is the PIN saved for that serial looked up
            // and cached in pin. Otherwise the method returns an empty string and leaves pin
            // untouched.
            if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
            {
                tmpPin = GetUserPin(deviceNum);
                pin = tmpPin;
            }
            return tmpPin;
        }
        /// <summary>
        /// 弹出密码框要求用户输入pin
        /// </summary>
        public void GetPin()
        {

            // The outcome is carried entirely in the pin field: a non-empty pin on return means
            // the key accepted it. A cached pin is verified first, and the password form appears
            // at most once per call, only when the pin is empty or rejected. There is no retry
            // loop.
            if (pin != "" && pin != null)
            {
                // VerifyUserPin is called by reflection on the COM object and its result is
                // compared as text. "0" means accepted, and any other code counts as a rejection.
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { pin }).ToString() != "0")
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    string strpwd = frm.passText;
                    // An exit value of "exit" marks a cancelled form. Clearing pin makes callers
                    // such as SignData and GetDecryptSK stop and return an empty string.
                    if (frm.exit == "exit")
                    {
                        pin = "";
                        return;
                    }
                    if (strpwd == "")
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return;
                    }
                    if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { strpwd }).ToString() == "0")
                    {
                        pin = strpwd;
                        return;
                    }
                    else
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // With no cached pin, the same prompt-and-verify steps as the branch above run
                // directly.
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                string strpwd = frm.passText;
                if (frm.exit == "exit")
                {
                    pin = "";
                    return;
                }
                if (strpwd == "")
                {
                    pin = "";
                    MessageBox.Show("Ukey密码不能为空！");
                    return;
                }
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { strpwd }).ToString() == "0")
                {
                    pin = strpwd;
                    return;
                }
                else
                {
                    pin = "";
                    MessageBox.Show("Ukey密码输入错误！");
                }
               
            }
        }

        /// <summary>
        /// 数据签名,返回Base64
        /// </summary>
        /// <param name="strData">要签名的数据</param>
        /// <param name="nDigest">默认为SHA1</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
              
                // When the detection tool exists, a PIN saved for the serial read with the license
                // string is loaded first, so GetPin can verify it without showing the form.
                string tmpPin = "";
                //如果存在检测工具，则从注册表读取已保存的密码
                if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    tmpPin = GetUserPin(GetDeviceNumWithLic("<XJJY_LICENSE_KEY>"));
                    pin = tmpPin;
                }
                //检测快捷输入框密码
                GetPin();
                // An empty pin at this point means the form was cancelled, left blank or given a
                // wrong password.
                if (pin =="")
                {
                    return "";
                }
                //重新初始化签名证书
                InitSignCer();
                // The signing certificate is looked up again on every call, so with several
                // certificates the selection dialog can appear each time. If none is found,
                // SignCer keeps its earlier value.
                SignCer.UserPIN = pin;
                // The returned text is what DataVerify and DataVerifyOnServer later check with
                // PKCS1Verify against the same original text.
                string type = SignCer.PKCS1String(strData);
                return type;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA签名异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace  + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The collection is created on demand because it is needed only to parse the
                // passed certificate, so verification works without CAInit. The method returns "1"
                // when PKCS1Verify gives 0, and "0" otherwise or on any exception.
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {

                ShowLog("XJJYCA验签异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 验证签名服务器端
        /// </summary>
        /// <param name="OrgDate">签名原文</param>
        /// <param name="Cer">签名证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>1失败 0成功</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //判断证书集合是否为空，并用传入的公钥生成签名证书
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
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
                WriteLog(CABase.LogLevel.Error, "XJJYCA服务器验签异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // This is a lazy lookup of the encryption certificate. When none is found, EncCer
                // stays null and the catch returns an empty string.
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密值SK。
        /// 数据加密使用集群秘钥加密内存数据；
        /// 数据解密服务器使用集群秘钥解密，并向客户端返回数据解密SK值。
        /// </summary>
        /// <param name="strData">数据</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            //常规的数字信封加密
            string returnvalue = "";
            // An existing file at strCertPath selects the file certificate; otherwise the
            // encryption certificate on the key is used. Both branches seal with EnvSeal and need
            // no PIN, because only the certificate is involved. Failures in either branch are
            // logged and give an empty string.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tXJJYCA使用软证书加密");
                    // The BEGIN and END lines and all line breaks are stripped. A file with a
                    // header line, three Base64 lines and a footer line becomes one continuous
                    // Base64 string. Removing single \r and \n characters as well handles files
                    // that do not use \r\n.
                    string Pkcs10Str = File.ReadAllText(strCertPath)
                        .Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "")
                        .Replace("\r\n", "");
                    Pkcs10Str = Pkcs10Str.Replace("\r", "");
                    Pkcs10Str = Pkcs10Str.Replace("\n", "");
                    // This path uses the collection created by CAInit; unlike the verify methods,
                    // it does not create one when it is missing.
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Pkcs10Str);
                    returnvalue = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("XJJYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tXJJYCA使用CA锁加密");
                    InitEncCer();
                    returnvalue = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("XJJYCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return returnvalue;
        }
        /// <summary>
        /// 获取解密值
        /// </summary>
        /// <param name="strData">密文</param> 
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                //检测快捷输入框密码
                GetPin();
                // Opening needs the private key, so unlike GetEncryptSK a verified pin is
                // required. An empty pin returns an empty string.
                if (pin == "")
                {
                    return "";
                }
                //重新初始化加密证书
                InitEncCer();
                EncCer.UserPIN = pin;
                string result = EncCer.EnvOpen(strData);
                // The EnvOpen result is treated as Base64 of UTF-8 bytes; for example, "aGk="
                // becomes the bytes 68 69 and then "hi". Invalid Base64 throws and ends in the
                // catch with an empty string.
                byte[] tmpBytes = Convert.FromBase64String(result);
                return Encoding.UTF8.GetString(tmpBytes);
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA数据解密异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生成CA客户端JS代码
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder sBuilder = new StringBuilder();
            // A configured XJJYLicenseKey setting wins over the built-in value. The chosen value
            // is embedded as a literal in several generated functions.
            string xjjyssignReg = System.Configuration.ConfigurationManager.AppSettings["XJJYLicenseKey"];
            if (string.IsNullOrEmpty(xjjyssignReg))
            {
                xjjyssignReg = "<XJJY_LICENSE_KEY>";
            }
            //控件的pin码弹窗
            string pwdUrl = "";
            // Without a current HTTP context, pwdUrl stays empty and is embedded in the generated
            // GetPin as it is.
            if (HttpContext.Current != null)
            {
                // TrimEnd yields an app-relative path: an ApplicationPath of "/" gives
                // "/pages/pwd.htm", and "/app" gives "/app/pages/pwd.htm". The id parameter is the
                // current millisecond, from 0 to 999.
                pwdUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=密码输入框&Info=密码:";
            }

            // These page-level globals hold the selected certificates, the cached PIN and the
            // device ID that PIN belongs to, and they last as long as the page.
            sBuilder.AppendLine(@"var SignCer=null; var EncCer=null;var Encrycrtx='';var pin = '';var id = '';");//签名变量    

            // decode64 returns '' when the input length is not a multiple of 4 or contains
            // characters outside the Base64 alphabet. Each group of 4 characters yields up to 3
            // character codes, and fewer when '=' (index 64) pads the end; for example, 'aGk='
            // gives 'hi'.
            sBuilder.AppendLine(@"function decode64(input){ var keyStr = ""ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/="";
     var output = '';
     var chr1, chr2, chr3 = '';
     var enc1, enc2, enc3, enc4 = '';
     var i = 0;
     if (input.length % 4 != 0) {return '';}
     var base64test = /[^A-Za-z0-9\+\/\=]/g; if (base64test.exec(input)) {return '';}
     do { 
         enc1 = keyStr.indexOf(input.charAt(i++)); 
         enc2 = keyStr.indexOf(input.charAt(i++)); 
         enc3 = keyStr.indexOf(input.charAt(i++)); 
         enc4 = keyStr.indexOf(input.charAt(i++)); 
         chr1 = (enc1 << 2) | (enc2 >> 4); 
         chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); 
         chr3 = ((enc3 & 3) << 6) | enc4;  
         output = output + String.fromCharCode(chr1);  
         if (enc3 != 64) { output += String.fromCharCode(chr2); } 
         if (enc4 != 64) { output += String.fromCharCode(chr3); } 
         chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; 
     } while (i < input.length);
     return output;}");
            // This mirrors the server's InitSignCer, except that any count other than 1, including
            // 0, goes to SelectCertificateDialog.
            sBuilder.AppendLine(@"function InitSignCer(){
             try{$$('CertificateCollectionX').CryptoInterface = '2';
                 $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20;
                 var rtn = $$('CertificateCollectionX').Load();
                if(rtn == 0){$$('CertificateCollectionX').CryptoInterface = '1';
                        $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; 
                        rtn = $$('CertificateCollectionX').Load();}
                if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);
                } else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}
            catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            // This is the encryption-certificate counterpart of the script's InitSignCer, using
            // key usage 0x10 and the same fallback from interface 2 to 1.
            sBuilder.AppendLine(@"function InitEncCer(){
                     try{
                         $$('CertificateCollectionX').CryptoInterface = '2';
                         $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10;                                             
                     var rtn = $$('CertificateCollectionX').Load(); 
                         if(rtn == 0){
                             $$('CertificateCollectionX').CryptoInterface = '1';
                             $$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10;
                                              rtn = $$('CertificateCollectionX').Load();}
                         if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);
                         } else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}
                    catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // It returns true after both lookups; failures surface only through ThrowEx inside
            // InitSignCer and InitEncCer.
            sBuilder.AppendLine(@"EpCaObj.prototype.InitClientCert = function () {
                                 InitSignCer(); InitEncCer();
                                 return true;
                    } ");
            // Each getter from here on writes its value into a page element whose id begins with
            // the literal [PID] token, and also returns it.
            sBuilder.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{
                        var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn;
                        }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Unlike the server-side regex, this also drops an optional "_digits" suffix: 'Unit
            // A(12345)_2' becomes 'Unit A'.
            sBuilder.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName;
                        rtn = rtn.replace(/(.+)(\(\d+\))(_\d+)?/g,'$1');$$('[PID]CN').value=rtn;
                        return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{
                        var rtn = SignCer.Content;
                        $$('[PID]PublicKey').value=rtn;
                        return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{
                        var rtn = EncCer.Content;
                        $$('[PID]EPublicKey').value=rtn;
                        return rtn;
                        }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // When the license value is neither 'null' nor empty, it is registered before
            // ReadSerial(4) is called. If either call throws, ReadSerial(4) is retried without
            // registering.
            sBuilder.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{
                        var rtn = '';var licensekey = '" + xjjyssignReg + @"';
                        try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + xjjyssignReg + @"');rtn = $$('JSAx').ReadSerial(4);}catch(ex){
                        rtn = $$('JSAx').ReadSerial(4);}                         
                        $$('[PID]DeviceNum').value=rtn;
                        return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{
                        var rtn = EncCer.CertSubjectKeyID;
                        $$('[PID]CK').value=rtn; return rtn;
                        }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sBuilder.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{
                        var rtn = SignCer.NotAfterSystemTime;
                        $$('[PID]YXQ').value=rtn;
                        return rtn;
                        }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The seal information is read with the same license-then-fallback pattern as
            // DeviceNum.
            sBuilder.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + xjjyssignReg + @"';
                        try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + xjjyssignReg + @"');rtn = $$('JSAx').ReadSealInfo();}catch(ex){
                        rtn = $$('JSAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn;
                        return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // On the first call the device ID is remembered. If a later ID differs, such as after
            // the key is swapped, the cached pin is cleared so GetPin asks for the new key's
            // password before signing.
            sBuilder.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData;var rtn =   '';if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}
                        if(GetPin()){SignCer.UserPIN = pin;rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn;return rtn;}return '';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            // An empty certificate or signature returns false without a call. A PKCS1Verify result
            // of 0 means the signature is valid.
            sBuilder.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{
                           if(SingCerInfo==''||SinInfo=='') return false;
                        if($$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0){return true;}else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Sealing needs only the certificate, so no PIN is asked for, but the encryption
            // certificate is looked up again on every call.
            sBuilder.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData);  
                            }
                     catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // It clears the pin on a device change as SignData does. The opened Base64 is decoded
            // to a byte string, and escape followed by decodeURIComponent turns those UTF-8 bytes
            // into text.
            sBuilder.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) { try{
            if(JiaMiData =='') return '';var rtn = '';InitEncCer();
            if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}
                        if(GetPin()){ EncCer.UserPIN = pin; rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decodeURIComponent(escape(decode64(rtn)));
                        return rtn;}}return '';}
                    catch(ex){ThrowEx('解密过程出现异常');}}");
            // The return codes are 2 for an empty password, 1 when VerifyUserPin accepts it (the
            // pin is cached), and 0 otherwise (the pin is cleared).
            sBuilder.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);
                      if(rtn==0){pin = pwd; return 1;}else{pin = '';  return 0;}}");
            sBuilder.AppendLine(@"EpCaObj.prototype.Bfjg = function () {  return SignCer.Issuer;}");

            // This only prompts when no pin is cached. A closed dialog returns undefined and gives
            // false, and a rejected password clears pin and alerts differently for empty and wrong
            // input.
            sBuilder.AppendLine(@"function GetPin() { if(pin == ''){var pwd=window.showModalDialog('" + pwdUrl + @"', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');
                      if(pwd==undefined){return false;}  var flag = $$('CertificateCollectionX').VerifyUserPin(pwd);if(flag==0){ 
                      pin = pwd; return true;}else{pin =''; if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}
                       return false;}}return true; }");
            // This reads the device serial the same way as DeviceNum but does not write it to the
            // page. SignData and Decrypt compare its result against id.
            sBuilder.AppendLine(@"function ID() {try{
                        var rtn = '';var licensekey = '" + xjjyssignReg + @"';
                        try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + xjjyssignReg + @"');rtn = $$('JSAx').ReadSerial(4);}catch(ex){
                        rtn = $$('JSAx').ReadSerial(4);}  return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            return sBuilder;
        }

        /// <summary>
        /// 生成证书信息的客户端控件
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            // Emits two zero-size object tags whose ids, CertificateCollectionX and JSAx, are the
            // names the EpClientJS script looks up with $$. The first class id is the one
            // CheckUserPin instantiates on the server.
            StringBuilder sBuilder = new StringBuilder();
            //生成证书签名验签及读取介质号的客户端控件
            sBuilder.AppendLine(@"<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sBuilder.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            
            return sBuilder;
        }

        /// <summary>
        /// 生成CA获取客户端JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {   
            return new StringBuilder();
        }
        /// <summary>
        /// 生成CA客户端节点名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取介质序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // The ActiveX control is added to a new Form between BeginInit and EndInit so it is
            // initialised before ReadSerial is called.
            AxOcxToChen Ocx = new AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(Ocx)).BeginInit();
            Form form = new Form();
            form.Controls.Add(Ocx);
            ((ISupportInitialize)(Ocx)).EndInit();
            try
            {
                string rtn = "";
                // Unlike GetDeviceNumWithLic, no license string is registered first. A null or
                // empty serial becomes an empty string, and exceptions are logged and also give an
                // empty string.
                rtn = Ocx.ReadSerial(4);
                Ocx.Dispose();
                if (!string.IsNullOrEmpty(rtn))
                {
                    return rtn;
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                Ocx = null;
            }
        }

        /// <summary>
        /// 用传入的授权码获取介质序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            // Unlike GetDeviceNum, the license string is registered before reading. Errors are
            // logged at error level and rethrown, so callers such as SignData handle them in their
            // own catch, and a null serial becomes an empty string.
            AxOcxToChen Ocx = null;
            try
            {
                Ocx = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(Ocx)).BeginInit();
                Form form = new Form();
                form.Controls.Add(Ocx);
                ((ISupportInitialize)(Ocx)).EndInit();
                Ocx.XSAddAboutLicense(lic);
                string result = Ocx.ReadSerial(4);
                Ocx.Dispose();
                if (result == null)
                {
                    result = "";
                }
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XJJYCA介质号读取异常：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
               
            }
        }
        /// <summary>
        /// 指定单证书情况下，校验当前锁中对应的证书密码是否是传入密码。
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // A fresh COM instance with the same class id as the page's CertificateCollectionX is
            // used instead of the field, so this works without CAInit. The result is 1 when
            // VerifyUserPin gives 0, 0 for any other code, and 2 when the call throws. Creation
            // happens before the try, so its exceptions reach the caller.
            Type TypeX = Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB55456F"));
            object myobj = Activator.CreateInstance(TypeX);
            try
            {
                if (myobj.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, myobj, new object[] { strPwd }).ToString() == "0")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("XJJYCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "XJJYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                myobj = null;
            }
        }

        /// <summary>
        /// 单证书ca是否进行根证书校验
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// CA的证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            // The try body cannot throw, so the result is always "1".
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary of fixed sample values under three keys: original
            // data, certificate and signature value.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ=="); dic.Add("数据公钥", "MIICpTCCAkmgAwIBAgIFEjYjRwkwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xOTA1MjAwNzQxMjBaFw0yNDA1MjAwNzQxMjBaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEOMAwGA1UECwwFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTE1MTAwMDAyMDE4NzIyODZNQOa1i+ivleWNleS9jeS6jEAwMDAwMDAwMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABPlv9/0ZF3BrnJztIDhGoP++44O/MSGhJKxzED6+L1C8fR1x3joNdpXUv0w+min4AQuG42rqJP3rEUBcnYw26QejggEEMIIBADAfBgNVHSMEGDAWgBRck1ggWiRzVhAbZFAQ7OmnygdBETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9TTTIvY3JsMzg5MC5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBSsIP2Z7WW31VBRXom91Lbz4eojyDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAaWZV8Pgvm7qhie5QxYd0kkXQI7DK9hzYQtxz6/8zifgIhAJNSP/vRLIesqmoIp7/Mepd4OUdncdW5xXyLf73HFAOB");
            dic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADiEjvNUtctoP6mi+DslsMF/fU2ZcRUpqGmELuZLjL67wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtMRTd3CC1ta8UNLGV8K16gJx6SrHi5DxTbuQZkhN3n4=");
            return dic;
        }
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The PIN is stored per device serial as a value name under REGSOFTKEYNAME in
                // HKEY_CURRENT_USER. The decryption key is the serial padded with '0' or cut to 8
                // characters: "12345" becomes "12345000", and "ABCDEFGHIJ" becomes "ABCDEFGH". A
                // missing value or any exception, including a null deviceNum, gives an empty
                // string.
                string pin = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (pin != "")
                {
                    return ComFunction.Decrypt3DES(pin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string registData = "";
            // The subkey is opened for writing. A missing subkey gives an empty string; a missing
            // value makes GetValue return null, the ToString call throws, and the empty catch
            // leaves the result empty.
            RegistryKey registry = root.OpenSubKey(subkey, true);
            if (registry != null)
            {
                try
                {
                    registData = registry.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registData;
        }

        /// <summary>
        /// This is the subkey path under HKEY_CURRENT_USER that GetUserPin reads saved PINs from.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
    }
}
