/*
 * Adapts a COM certificate library to the NorvoBex CommonCA contract. It finds signing and
 * encryption certificates whose issuer contains the configured CA name, signs and verifies through
 * the library's PKCS1 methods, seals and opens key envelopes, and reads seal images through hosted
 * ActiveX controls. CAInit must run first, because it creates the shared certificate collection
 * that both certificate loaders reconfigure and load; CAClose drops it again. The signing and
 * encryption certificates are cached in fields, and most getters load them on first use, catch any
 * exception, log it and return an empty string. GetSealInfo ties the pieces together, combining
 * signing-certificate details with each seal read from a control into one JSON array.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Configuration;
using System.Web;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using NorvoBex;
using TELTAVO = NorvoBex.TELTAVO;
namespace SealCertificateAdapter
{
    /// <summary>
    /// 基于CertificateLib的CA证书实现
    /// </summary>
    internal class CertificateAuthorityAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// 数字证书
        /// </summary>
        private CertificateLib.CertificateXClass signCert;

        /// <summary>
        /// 签名证书
        /// </summary>
        private CertificateLib.CertificateXClass verifyCert;

        /// <summary>
        /// 加密证书
        /// </summary>
        private CertificateLib.CertificateXClass encryptCert;

        /// <summary>
        /// CertificateCollectionXClass：证书集合
        /// </summary>
        private CertificateLib.CertificateCollectionXClass certCollection;

        /// <summary>
        /// 盖章操作对象
        /// </summary>
        private Object sealVerifyObject;

        /// <summary>
        /// 验证OCX对象
        /// </summary>
        private Object ocxVerifyObject;

        /// <summary>
        /// GetProgID returns this array as-is. The constructor fills it with two empty strings, and
        /// nothing else in the class assigns it.
        /// </summary>
        private String[] progIds;

        public CertificateAuthorityAdapter()
        {
            progIds = new String[] { "", "" };
        }

        /// <summary>
        /// CA类型，CA类型不同产生的印章图片显示不同，代表含义如下：
        /// 1、表示CFCA， 
        /// 2、表示数安时代CA, 
        /// 3、表示文鼎创CA, 
        /// 4、表示天威CA,  
        /// 5、表示北京CA,   
        /// 6、表示网证安CA 
        /// 7、表示数字认证CA，
        /// −2 表示未定义，
        /// 若小于零则表示不支持。其他数值正在修改中，
        /// 目前的数值是统一为CA未定义数值-2，目前业务系统应用盖章时会自动从印章服务端读取印章，不需要再指定CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed value. Unlike most methods here, it does not consult the certificate, the
            // configuration or the string table.
            return 127;
        }

        /// <summary>
        /// 获取颁发证书的ca
        /// </summary>
        /// <returns></returns>
        public override String GetIssuer()
        {
            // The CA name is read from an appSettings key. Both certificate loaders use it as the
            // issuer substring filter, and EpClientJS Base64-encodes it into the generated script.
            String strCAName = ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(3423978)];
            // A missing key gives null and an empty value gives "". Both fall back to a fixed
            // string-table entry, so callers get that fallback instead of null.
            if (string.IsNullOrEmpty(strCAName))
            {
                strCAName = ResourceHost.StringTable.t6FpsLk51uC(3423998);
            }
            return strCAName;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="tm"></param>
        /// <returns>0：失败，1：成功，返回小于零表示不支持该方法</returns>
        public override Int32 CAInit(Int32 tm)
        {
            try
            {
                // Only the shared certificate collection is created here. Certificates are loaded
                // later, by CertInit or on demand by the getters, and all of them go through this
                // collection, so calling them before CAInit makes them throw on a null collection.
                certCollection = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                // Any failure while creating the collection is logged with its message and stack
                // trace and reported as 0.
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426082) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 指定CA驱动服务端，跨平台服务器专用
        /// </summary>
        /// <returns></returns>
        public override String[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls return.
            return progIds;
        }

        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
            // Drops the collection and the cached signing and encryption certificates; the
            // verification certificate and the two cached COM objects stay. Because the loaders
            // use certCollection, CAInit must run again before any certificate can be loaded.
            certCollection = null;
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// 读取默认证书
        /// </summary>
        /// <returns></returns>
        public bool LoadSignCertificate()
        {
            // Every filter property is set again on each load. The same collection object is
            // shared with LoadEncryptCertificate, which uses a different key-usage value, and
            // setting only some properties would keep the other loader's filter.
            certCollection.ProviderModuleName = ResourceHost.StringTable.t6FpsLk51uC(1555414);
            certCollection.CryptoInterface = 3;
            certCollection.Quiet = 1;
            // This loader filters with key-usage value 32. LoadEncryptCertificate is identical
            // apart from using 16 and filling encryptCert.
            certCollection.CF_KeyUsage = 32;
            certCollection.CF_Issuer_Contains = GetIssuer();
            // Load returns how many certificates passed the filters, and the branches choose by
            // that count. With 0, signCert keeps whatever it held before and the method returns
            // false. With 1, the only match at index 0 is taken. With 2 or more, the library's
            // selection dialog is shown.
            int iCount = certCollection.Load();
            if (iCount == 0)
            {
                return false;
            }
            else if (iCount == 1)
            {
                signCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                return true;
            }
            else
            {
                // With several matches the user picks one, and true is returned whatever the
                // dialog yields.
                signCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 读取加密证书
        /// </summary>
        /// <returns></returns>
        public bool LoadEncryptCertificate()
        {
            // Same steps as LoadSignCertificate with key-usage filter 16, filling encryptCert; the
            // count branches work the same way, including the dialog for several matches.
            certCollection.ProviderModuleName = ResourceHost.StringTable.t6FpsLk51uC(1555414);
            certCollection.CryptoInterface = 3;
            certCollection.Quiet = 1;
            certCollection.CF_KeyUsage = 16;
            certCollection.CF_Issuer_Contains = GetIssuer();
            int iCount = certCollection.Load();
            if (iCount == 0)
            {
                return false;
            }
            else if (iCount == 1)
            {
                encryptCert = (CertificateLib.CertificateXClass)certCollection.GetAt(0);
                return true;
            }
            else
            {
                encryptCert = (CertificateLib.CertificateXClass)certCollection.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="tm"></param>
        /// <param name="pin"></param>
        /// <param name="dbCert">数据库原生证书</param>
        /// <returns></returns>
        public override int CertInit(int tm, string pin, string dbCert)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is searched only after a
                // signing certificate was found. Either search finding nothing yields 0. Since
                // each load can open a selection dialog, this call may prompt the user twice.
                if (LoadSignCertificate() && LoadEncryptCertificate())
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426146) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书唯一ID
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                // Lazy load: the signing certificate is looked up once and then reused. If the
                // lookup finds nothing, signCert stays null, the property access below throws, and
                // the catch turns that into "" plus a log entry. The other signing-certificate
                // getters with a try/catch follow this same pattern.
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                string sn = signCert.SerialNumber;
                return sn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426178) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书用户的单位名称，如果是个人证书则获取个人名称
        /// </summary>
        /// <returns></returns>
        public override String GetCertUnitName()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                // The friendly name is narrowed by two patterns in turn. Each pattern, if it
                // matches, replaces the text with group 1 of its first match and otherwise leaves
                // the text unchanged. The second pattern therefore works on the output of the
                // first, and a name that matches neither is returned whole.
                string friendlyname = signCert.FriendlyName;
                Regex rg = new Regex(ResourceHost.StringTable.t6FpsLk51uC(1839478), RegexOptions.Compiled | RegexOptions.IgnoreCase);
                MatchCollection mc = rg.Matches(friendlyname);
                if (mc.Count > 0)
                {
                    friendlyname = mc[0].Groups[1].Value;
                }
                Regex rg2 = new Regex(ResourceHost.StringTable.t6FpsLk51uC(3426214), RegexOptions.Compiled | RegexOptions.IgnoreCase);
                mc = rg2.Matches(friendlyname);
                if (mc.Count > 0)
                {
                    friendlyname = mc[0].Groups[1].Value;
                }
                return friendlyname;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426244) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override String GetCertValidDate()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                // Returns the NotAfterSystemTime property as the library formats it. GetSealInfo
                // stores this value in each entry's sealtime field.
                string strTime = signCert.NotAfterSystemTime;
                return strTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426282) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书DN
        /// </summary>
        /// <param name="type">
        /// 0——颁发证书,1——证书持有者
        /// </param>
        /// <returns></returns>
        public override String GetCertDN(String type)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                // Only the exact string "1" selects the subject DN. Every other value, such as
                // "0", "2", "" or null, returns the issuer DN.
                return type == "1" ? signCert.Subject : signCert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426322) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取得证书持证者组织机构代码
        /// </summary>
        /// <returns></returns>
        public override String GetCertSubject()
        {
            // Unlike the other getters, this method has no try/catch. A null certCollection before
            // CAInit throws to the caller; a missing certificate gives "". The same is true of
            // GetUnitOrgNum; GetCerType throws in both cases.
            if (signCert == null)
            {
                LoadSignCertificate();
            }
            return signCert == null ? "" : signCert.OrganizationCode;
        }

        /// <summary>
        /// 取得签名证书公钥Base64
        /// </summary>
        /// <returns></returns>
        public override String GetCertConext()
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                // The signing certificate's Content property. GetSealInfo places it in the
                // signcert field of every JSON entry it builds.
                return signCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426362) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对原文摘要进行数字签名得到签名串Base64
        /// </summary>
        /// <param name="strDigestOri"></param>
        /// <param name="type">1表示原文，2表示摘要</param>
        /// <returns></returns>
        public override String SignData(String strDigestOri, Int16 type)
        {
            try
            {
                if (signCert == null)
                {
                    LoadSignCertificate();
                }
                // Signs with the cached signing certificate. If none can be loaded, the null
                // access lands in the catch, which logs the input together with the error and
                // returns "".
                return signCert.PKCS1String(strDigestOri);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426404) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266544) + strDigestOri);
                return "";
            }
        }

        /// <summary>
        /// 验证签名（使用原文摘要验证签名）
        /// </summary>
        /// <param name="strOriDigest">
        /// 原文摘要
        /// </param>
        /// <param name="strCertContent">
        /// 签名证书公钥信息（用于根据公钥找到印章图片数据）
        /// </param>
        /// <param name="strSignData">
        /// 签名串（来源可以是签章数据中的Signature或者SignatureValue或者从客户端OCX获取的原始签名结果即SignData）
        /// </param>
        /// <param name="intSealID">未使用，可置为0</param>
        /// <param name="strSealName">未使用，可置为0</param>
        /// <param name="intTimeFlag">数字时间戳标识：0表示未盖章，1表示已经盖数字时间戳</param>
        /// <param name="intType">未使用，可置为0</param>
        /// <returns>1为签名验证成功，0为签名验证失败</returns>
        public override String DataVerify(String strOriDigest, String strCertContent, String strSignData, Int16 intSealID, String strSealName, Int16 intTimeFlag, Int16 intType)
        {
            try
            {
                // Builds a certificate object from the caller's Base64 content through the shared
                // collection, so CAInit must have run. The result overwrites the verifyCert field
                // on every call.
                verifyCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(strCertContent);
                // PKCS1Verify's result is compared as text with string-table entry 70514. A match
                // returns entry 11968 and anything else returns 70514. This mapping is the reverse
                // of the first step in DataVerifyOnServer, which returns 70514 on the same match.
                if ((verifyCert.PKCS1Verify(strSignData, strOriDigest)).ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
                {
                    return ResourceHost.StringTable.t6FpsLk51uC(11968);
                }
                else
                {
                    return ResourceHost.StringTable.t6FpsLk51uC(70514);
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426430) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + strOriDigest + ResourceHost.StringTable.t6FpsLk51uC(266680) + strCertContent + ResourceHost.StringTable.t6FpsLk51uC(266702) + strSignData);
                // Any exception returns entry 70514, the same as a non-matching result. The log
                // records the digest, certificate content and signature alongside the error.
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
        }

        /// <summary>
        /// 数字验签<br></br><br></br>
        /// 先用证书验证，不通过时再使用OCX对象进行验证
        /// </summary>
        /// <param name="strOriDigest"></param>
        /// <param name="strCertContent"></param>
        /// <param name="strSignData"></param>
        /// <returns></returns>
        public override String DataVerifyOnServer(String strOriDigest, String strCertContent, String strSignData)
        {
            try
            {
                // sRet starts as entry 11968, the same value the outer catch returns.
                String sRet = ResourceHost.StringTable.t6FpsLk51uC(11968);
                // Unlike DataVerify, this method creates the collection itself when CAInit has not
                // run, so it also works on a freshly constructed adapter.
                if (certCollection == null)
                {
                    certCollection = new CertificateLib.CertificateCollectionXClass();
                }
                // This local variable hides the verifyCert field, so server-side verification
                // leaves the field as DataVerify last set it.
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(strCertContent);
                //先用证书验证签名
                if ((verifyCert.PKCS1Verify(strSignData, strOriDigest)).ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
                {
                    // A library result equal to entry 70514 ends the chain with that same entry.
                    // The COM fallbacks run only when it does not match.
                    sRet = ResourceHost.StringTable.t6FpsLk51uC(70514);
                }
                else//失败的话，使用CA提供方的OCX进行验证
                {
                    // Fallback order: the seal COM object first, then the OCX object, but only if
                    // the first returned entry 11968. Both helpers return only entry 70514 or
                    // 11968, and the catch returns 11968, so every path yields one of these two
                    // entries.
                    sRet = VerifyWithSealComObject(strOriDigest, strCertContent, strSignData);
                    if (sRet == ResourceHost.StringTable.t6FpsLk51uC(11968))
                    {
                        sRet = VerifyWithOcxObject(strOriDigest, strCertContent, strSignData);
                    }
                }
                return sRet;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426456) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return ResourceHost.StringTable.t6FpsLk51uC(11968);
            }
        }

        /// <summary>
        /// 盖章数据验证 1
        /// </summary>
        /// <param name="strOriginalData"></param>
        /// <param name="strCertContent"></param>
        /// <param name="strSignData"></param>
        /// <returns></returns>
        public string VerifyWithSealComObject(string strOriginalData, string strCertContent, string strSignData)
        {
            object objSignInfo = null;
            // The COM object is created from a CLSID held in the string table on first use and
            // cached in sealVerifyObject for later calls. CAClose does not clear it.
            if (sealVerifyObject == null)
            {
                System.Type activeType = System.Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.t6FpsLk51uC(450914)));
                sealVerifyObject = Activator.CreateInstance(activeType);
            }
            // Before every verification, a property named by a string-table entry is set to 0
            // through late binding. Then a method is invoked with the original data, the
            // certificate content, the signature and the integer 1.
            sealVerifyObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(451118), System.Reflection.BindingFlags.SetProperty, null, sealVerifyObject, new object[] { 0 });
            objSignInfo = sealVerifyObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(451594), System.Reflection.BindingFlags.InvokeMethod, null, sealVerifyObject, new object[] { strOriginalData, strCertContent, strSignData, 1 });
            // The null check covers a call that returns nothing. Only a result whose text equals
            // entry 70514 maps to 70514; every other result maps to 11968.
            if (objSignInfo != null && objSignInfo.ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
            {
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
            else
            {
                return ResourceHost.StringTable.t6FpsLk51uC(11968);
            }
        }

        /// <summary>
        /// 盖章数据验证 2
        /// </summary>
        /// <param name="strOriginalData"></param>
        /// <param name="strCertContent"></param>
        /// <param name="strSignData"></param>
        /// <returns></returns>
        public string VerifyWithOcxObject(string strOriginalData, string strCertContent, string strSignData)
        {
            object objSignInfo = null;
            if (ocxVerifyObject == null)
            {
                // Created once from its own CLSID and cached in ocxVerifyObject, in the same way
                // as the seal object.
                System.Type activeType = System.Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.t6FpsLk51uC(1049174)));
                ocxVerifyObject = Activator.CreateInstance(activeType);
            }
            // Seven arguments are passed late-bound. The (Int16) casts make those values 16-bit,
            // because an uncast 0 literal would be boxed as Int32. The result is converted to text
            // immediately.
            objSignInfo = ocxVerifyObject.GetType().InvokeMember(ResourceHost.StringTable.t6FpsLk51uC(277264), System.Reflection.BindingFlags.InvokeMethod, null, ocxVerifyObject, new object[] { strOriginalData, strCertContent, strSignData, (Int16)0, "", (Int16)0, (Int16)1 }).ToString();
            // This mapping is inverted compared with VerifyWithSealComObject: a result equal to
            // entry 11968 returns 70514, and anything else returns 11968.
            if (objSignInfo != null && Convert.ToString(objSignInfo) == ResourceHost.StringTable.t6FpsLk51uC(11968))
            {
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
            else
            {
                return ResourceHost.StringTable.t6FpsLk51uC(11968);
            }
        }

        /// <summary>
        /// 取得加密证书公钥Base64
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. A failed lookup leaves encryptCert
                // null, and the access below ends in the catch with "".
                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }
                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426488) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对称密钥进行数字信封处理
        /// </summary>
        /// <param name="strOriginalSecretKey">
        /// 原始SecretKey
        /// </param>
        /// <param name="strEncryptCertPath">
        /// 加密证书
        /// </param>
        /// <returns></returns>
        public override String GetEncryptSK(String strOriginalSecretKey, String strEncryptCertPath)
        {
            string sEnvelope = ResourceHost.StringTable.t6FpsLk51uC(11968);
            // An existing file path selects the file's certificate. Any other value, including a
            // folder path, an empty string or null (File.Exists returns false for these), falls
            // through to the certificate store.
            if (File.Exists(strEncryptCertPath))//如果是文件(非文件夹),则开始读取证书
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3426530));
                // Before parsing, five string-table entries in the file text are replaced one
                // after another with entry 11968. Only the resulting text is handed to
                // CreateCertificateBase64.
                string strCaCertContent = File.ReadAllText(strEncryptCertPath)
                    .Replace(ResourceHost.StringTable.t6FpsLk51uC(88944), ResourceHost.StringTable.t6FpsLk51uC(11968))
                    .Replace(ResourceHost.StringTable.t6FpsLk51uC(89002), ResourceHost.StringTable.t6FpsLk51uC(11968)).Replace(ResourceHost.StringTable.t6FpsLk51uC(81380), ResourceHost.StringTable.t6FpsLk51uC(11968));
                strCaCertContent = strCaCertContent.Replace(ResourceHost.StringTable.t6FpsLk51uC(85696), ResourceHost.StringTable.t6FpsLk51uC(11968));
                strCaCertContent = strCaCertContent.Replace(ResourceHost.StringTable.t6FpsLk51uC(85702), ResourceHost.StringTable.t6FpsLk51uC(11968));
                try
                {
                    // Uses the shared collection, so CAInit must have run. The envelope is made
                    // with the file's certificate, and the cached encryptCert is not involved.
                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)certCollection.CreateCertificateBase64(strCaCertContent);
                    sEnvelope = fileCert.EnvSeal(strOriginalSecretKey);
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426562) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                    return "";
                }
            }
            else//如果不是文件，则从证书库读取
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3426596));
                try
                {
                    // Reloads from the store on every call instead of using the cache, so with
                    // several matches the selection dialog appears each time. If nothing matches,
                    // encryptCert keeps its earlier value, or stays null and EnvSeal below throws
                    // into the catch.
                    LoadEncryptCertificate();
                    sEnvelope = encryptCert.EnvSeal(strOriginalSecretKey);
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426628) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                    return "";
                }
            }
            return sEnvelope;
        }

        /// <summary>
        /// 对数字信封进行解密获取对称密钥
        /// </summary>
        /// <param name="strEncryptSecretkey">
        /// 经过数字信封处理后的SecretKey
        /// </param>
        /// <returns></returns>
        public override String GetDecryptSK(String strEncryptSecretkey)
        {
            // Reloads the encryption certificate on every call, outside the try. An exception from
            // the collection itself, for example before CAInit, therefore reaches the caller
            // instead of being logged.
            LoadEncryptCertificate();
            try
            {
                // EnvOpen's output is treated as Base64, decoded to bytes and then read as UTF-8
                // text. Output that is not valid Base64 makes FromBase64String throw, and the
                // catch returns "".
                byte[] buffer = Convert.FromBase64String(encryptCert.EnvOpen(strEncryptSecretkey));
                return Encoding.UTF8.GetString(buffer);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3426662) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>  
        /// 工具JS加载内存根证书、中间、白名单(Javascript调用)
        /// </summary>  
        /// <returns>工具JS</returns> 
        public override StringBuilder EpClientJS()
        {
            StringBuilder outSb = new StringBuilder();
            // The issuer name is encoded with a code page named by a string-table entry and then
            // Base64-encoded. The Base64 text is what gets spliced into the script below.
            string ca = GetIssuer();
            byte[] bytes = Encoding.GetEncoding(ResourceHost.StringTable.t6FpsLk51uC(1367548)).GetBytes(ca);
            string ca64 = Convert.ToBase64String(bytes, 0, bytes.Length);
            // The port comes from appSettings, with a string-table fallback when it is missing or
            // empty. Unlike in ReadSealImageFromH5Tool, it is inserted as text and never parsed as
            // a number.
            string httpPort = ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(3450552)];
            if (string.IsNullOrEmpty(httpPort))
            {
                httpPort = ResourceHost.StringTable.t6FpsLk51uC(3450580);
            }
            // The script is assembled from string-table lines in a fixed order. The Base64 issuer
            // is spliced into two of the lines and the port into one, and each AppendLine adds
            // Environment.NewLine.
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1640610));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1026208));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2597804));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1640716) + ca64 + ResourceHost.StringTable.t6FpsLk51uC(1641308));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1641758) + ca64 + ResourceHost.StringTable.t6FpsLk51uC(1642350));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1642800));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1643144));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1643490));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1644024));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1644356));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1644690));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1645066));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1645428));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1916932) + httpPort + ResourceHost.StringTable.t6FpsLk51uC(1917078));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1646086));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1646500));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1646922));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3451144));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2514474));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2515118));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2515498));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1476778));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1647660));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2516332));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1422048));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(3443570));
            return outSb;
        }

        /// <summary> 
        /// 数字证书清单文件(同域客户端资源加载)
        /// </summary> 
        /// <returns>证书根</returns> 
        public override StringBuilder EpClientObj()
        {
            StringBuilder outSb = new StringBuilder();
            // A fixed sequence of seven string-table lines. Nothing here depends on configuration
            // or certificate state.
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1647892));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1478284));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(285668));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(314516));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(434154));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1155850));
            outSb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(2517252));
            return outSb;
        }

        /// <summary>
        /// 证书别外工具包引用，例关安承、蓝盾种印章兼容调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new, empty builder on every call.
            StringBuilder outSb = new StringBuilder();
            return outSb;
        }

        /// <summary>
        /// 安全证书扩展控件名（为了能生成中件件对象）
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型（不同类型证书生成的印章图片显示不同），对应印章后台Sealcacontext字段，返回值有：
        /// ca标识， CFCA、BJCA、Shuai、其他
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // A fixed string-table entry, independent of the loaded certificate and of CAType.
            return ResourceHost.StringTable.t6FpsLk51uC(70508);
        }

        /// <summary>
        /// 组织机构代码, 调用15 16 17时不能为空
        /// </summary>
        /// <returns></returns>
        public override string GetUnitOrgNum()
        {
            // Same lookup as GetCertSubject: the signing certificate's OrganizationCode, or ""
            // when no certificate could be loaded. There is no try/catch, so a null collection
            // throws to the caller.
            if (signCert == null)
            {
                LoadSignCertificate();
            }
            return signCert == null ? "" : signCert.OrganizationCode;
        }

        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // A new library object is created on every call, and its device-number method is
                // called with argument 0; the result is turned into a string.
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                // Unlike the certificate getters, a failure here is logged and then rethrown, so
                // callers see the exception rather than an empty string.
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1667782) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                throw ex;
            }
            finally
            { }
        }

        /// <summary>
        ///是否是有效pin码
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit DocEdit1 = null;
            try
            {
                // The ActiveX control is added to a new Form between BeginInit and EndInit, the
                // WinForms pattern for initializing a hosted ActiveX control, before CheckUserPin
                // is called on it.
                DocEdit1 = new AxIWEBOALib.AxDocEdit();
                Form myform = new Form();
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).BeginInit();
                myform.Controls.Add(DocEdit1);
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).EndInit();
                // Return codes: 1 when the control's check returns 1, 0 for any other value, and 2
                // when anything throws, so callers can tell a rejected PIN from a control that
                // failed.
                if (DocEdit1.CheckUserPin(28, pin, ResourceHost.StringTable.t6FpsLk51uC(11968)) == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3445376) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The control is disposed in finally, so it is released on every path, including
                // both early returns and the catch.
                if (DocEdit1 != null)
                {
                    DocEdit1.Dispose();
                }
                DocEdit1 = null;
            }
        }

        /// <summary>
        /// 当前证书类型（1：个人证书，2：机构证书）
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            if (signCert == null)
            {
                LoadSignCertificate();
            }
            // strsubject holds the issuer DN in upper case and strIssuer holds the subject DN in
            // lower case. The issuer picks the branch and the subject decides between 1 and 2.
            // Branches are tried in order, and a DN that matches none of them returns 1.
            string strsubject = signCert.Issuer.ToUpper();
            string strIssuer = signCert.Subject.ToLower();
            // First branch: if the subject contains entry 3253168 the result is 1, otherwise 2.
            if (strsubject.Contains(ResourceHost.StringTable.t6FpsLk51uC(3445410)) || strsubject.Contains(ResourceHost.StringTable.t6FpsLk51uC(3253156)))
            {
                if (strIssuer.Contains(ResourceHost.StringTable.t6FpsLk51uC(3253168)))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else if (strsubject.Contains(ResourceHost.StringTable.t6FpsLk51uC(84410)))
            {
                // Takes the first character after the first '@' in the lower-cased subject; if it
                // equals entry 70514 the result is 2, otherwise 1. A subject with no '@', or with
                // nothing after it, throws out of this method, since nothing here catches.
                if (strIssuer.Split('@')[1].Substring(0, 1) == ResourceHost.StringTable.t6FpsLk51uC(70514))
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else if (strsubject.Contains(ResourceHost.StringTable.t6FpsLk51uC(3253186)) && strIssuer.Contains(ResourceHost.StringTable.t6FpsLk51uC(3253194)))
            {
                if (strIssuer.Contains(ResourceHost.StringTable.t6FpsLk51uC(3253194)))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            return 1;
        }

        /// <summary>
        /// 外接证书检测 - 图章宝验证CA控件是否可用
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // The try body only returns the fixed entry 11968. No control or certificate is
            // touched.
            try
            { return ResourceHost.StringTable.t6FpsLk51uC(11968); }
            catch (Exception)
            { return ResourceHost.StringTable.t6FpsLk51uC(70514); }
        }

        /// <summary>
        /// 使用T盖章，保持与JS标识统一
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed string-table key/value pairs is built on every
            // call, so a caller may modify it without affecting later calls.
            Dictionary<string, string> dicTSignInfo = new Dictionary<string, string>();
            dicTSignInfo.Add(ResourceHost.StringTable.t6FpsLk51uC(294802), ResourceHost.StringTable.t6FpsLk51uC(294814));
            dicTSignInfo.Add(ResourceHost.StringTable.t6FpsLk51uC(294826), ResourceHost.StringTable.t6FpsLk51uC(979074));
            dicTSignInfo.Add(ResourceHost.StringTable.t6FpsLk51uC(297650), ResourceHost.StringTable.t6FpsLk51uC(982054));
            return dicTSignInfo;
        }

        /// <summary>
        /// 获取 主题密钥标识符
        /// </summary>
        /// <returns></returns>
        public override String GetCertSKID()
        {
            try
            {
                // Reads the subject key identifier from the encryption certificate, not the
                // signing one, loading it lazily. Any failure gives "".
                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }
                return encryptCert.CertSubjectKeyID;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3445588) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取盖章数据（使用OCX控件的印章读取方法）
        /// </summary>
        /// <returns></returns>
        public string ReadSealInfoFromOcx(string strKeyWord)
        {
            // A temporary host form is made visible but placed far off-screen, kept out of the
            // taskbar and given a fixed 500×500 size. The control below is docked to fill it at
            // (0, 0).
            Form frm = new Form();
            frm.Visible = true;
            frm.Location = new Point(-10000, -10000);
            frm.ShowInTaskbar = false;
            frm.Size = new Size(500, 500);
            try
            {
                AxOCXTOCHENLib.AxOcxToChen OtcObj = new AxOCXTOCHENLib.AxOcxToChen();
                OtcObj.Location = new Point(-22000, -22000);
                OtcObj.Dock = DockStyle.Fill;
                OtcObj.Location = new System.Drawing.Point(0, 0);
                OtcObj.Name = ResourceHost.StringTable.t6FpsLk51uC(477824);
                frm.Controls.Add(OtcObj);
                // The keyword is passed to XSAddAboutLicense only when it is non-empty.
                // ReadSealInfo is called in either case.
                if (!string.IsNullOrEmpty(strKeyWord))
                {
                    OtcObj.XSAddAboutLicense(strKeyWord);
                }
                string strSealInfo = OtcObj.ReadSealInfo();
                // A null result is normalized to "", so callers only need to test for an empty
                // string.
                if (string.IsNullOrEmpty(strSealInfo))
                {
                    return "";
                }
                else
                {
                    return strSealInfo;
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3445634) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
                return "";
            }
            finally
            {
                // Disposing the form also disposes the controls it contains, so the hosted control
                // is released on every path.
                if (frm != null)
                {
                    frm.Dispose();
                }
                frm = null;
            }
        }

        /// <summary>
        /// 获取盖章数据（使用H5工具控件的印章读取方法）
        /// </summary>
        /// <param name="strSignData"></param>
        /// <returns></returns>
        public string ReadSealImageFromH5Tool(string strSignData)
        {
            // The port setting falls back to a string-table entry when missing or empty. It is
            // parsed with Convert.ToInt32 inside the try, so a non-numeric value ends in the catch
            // and yields "".
            string HTTPPORT = ConfigurationManager.AppSettings[ResourceHost.StringTable.t6FpsLk51uC(3451642)];
            if (string.IsNullOrEmpty(HTTPPORT))
            {
                HTTPPORT = ResourceHost.StringTable.t6FpsLk51uC(764);
            }
            AxEpH5ToolLib.AxEpH5Tool EpTool = null;
            Form myform = null;
            try
            {
                // The same ActiveX hosting pattern as CheckUserPin: create the control, add it to
                // a form between BeginInit and EndInit, then call its read method with the port
                // and the sign data.
                EpTool = new AxEpH5ToolLib.AxEpH5Tool();
                myform = new Form();
                ((System.ComponentModel.ISupportInitialize)(EpTool)).BeginInit();
                myform.Controls.Add(EpTool);
                ((System.ComponentModel.ISupportInitialize)(EpTool)).EndInit();
                string strSealInfo = EpTool.ReadImgData(System.Convert.ToInt32(HTTPPORT), strSignData);
                if (string.IsNullOrEmpty(strSealInfo))
                {
                    return "";
                }
                else
                {
                    return strSealInfo;
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3450230) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(3450272) + ex.StackTrace);
                return "";
            }
            finally
            {
                if (myform != null)
                {
                    myform.Dispose();
                }
                myform = null;
            }
        }

        /// <summary>
        /// 获取盖章数据
        /// </summary>
        /// <returns></returns>
        public override String GetSignatureInfo(String signdata = "")
        {
            // An empty or null argument is replaced by a fixed default from the string table
            // before the seal source is chosen.
            if (string.IsNullOrEmpty(signdata))
            {
                signdata = ResourceHost.StringTable.t6FpsLk51uC(3445712);
            }
            string strSealInfo = ResourceHost.StringTable.t6FpsLk51uC(11968);
            // Input containing entry 90598 goes to the H5 tool with the full string. If that
            // yields "", the OCX is tried with only the text before the first '|': "key|data"
            // gives "key", and a string without '|' is passed whole. Any other input goes straight
            // to the OCX.
            if (signdata.Contains(ResourceHost.StringTable.t6FpsLk51uC(90598)))
            {
                strSealInfo = ReadSealImageFromH5Tool(signdata);
                if (string.IsNullOrEmpty(strSealInfo))
                {
                    strSealInfo = ReadSealInfoFromOcx(signdata.Split('|')[0]);
                }
            }
            else
            {
                strSealInfo = ReadSealInfoFromOcx(signdata);
            }
            return strSealInfo;
        }

        /// <summary>
        /// 获取盖章的JSON，JSON格式如下：
        /// [{"index":"印章文件打包时候的索引","sealtype":"印章类型","sealtime":"盖章时间","certname":"证书DN里面的顶级CN","signcert":"用于显示的签名证书","sealname":"印章名称","sealimg":"印章图片的BASE64字符串","sealPicH":"印章高度","sealPicW":"印章宽度"}]
        /// </summary>
        /// <param name="signdata"></param>
        /// <returns></returns>
        public override String GetSealInfo(String signdata)
        {
            try
            {
                WriteLog(NorvoBex.CABase.LogLevel.Info, ResourceHost.StringTable.t6FpsLk51uC(3450306));
                string strCaEncrypt = this.GetCertDN(ResourceHost.StringTable.t6FpsLk51uC(11968));
                string SerialNumber = GetCertSN();
                string signcert = GetCertConext();
                // sealtime receives the certificate's NotAfter value from GetCertValidDate, not
                // the current time.
                string sealtime = GetCertValidDate();
                string BelongName = GetCertUnitName();
                JArray signArr = new JArray();
                // One JSQZInfo object is reused for every seal. certname, signcert and sealtime
                // are set once here, while the per-seal fields are overwritten inside the loop.
                TELTAVO.JSQZInfo obj_sealInfo = new TELTAVO.JSQZInfo();
                obj_sealInfo.certname = BelongName;
                obj_sealInfo.signcert = signcert;
                obj_sealInfo.sealtime = sealtime;
                string _SealPicH = "";
                string _SealPicW = "";
                // The seal text from GetSignatureInfo is split into entries by a string-table
                // pattern. An empty seal text still gives one empty entry, whose parsing below
                // throws and ends in the catch, so the method returns "".
                string[] SfData = Regex.Split(this.GetSignatureInfo(signdata), ResourceHost.StringTable.t6FpsLk51uC(1564996));
                if (SfData.Count() == 0)
                {
                    return "";
                }
                int nIndex = 1;
                foreach (string sealEntry in SfData)
                {
                    // Each entry is split again into a header and the Base64 image. The header is
                    // cut at its first '-': for "2-Name-A", sealtype is "2" and sealname is
                    // "Name-A". A header without '-', or an entry with no second part, throws, and
                    // the whole result becomes "" instead of that one seal being skipped.
                    string[] tData = Regex.Split(sealEntry, ResourceHost.StringTable.t6FpsLk51uC(1565012));
                    int findpos = tData[0].IndexOf('-');
                    string sealtype = tData[0].Substring(0, findpos);
                    string sealname = tData[0].Substring(findpos + 1);
                    obj_sealInfo.sealimg = tData[1];
                    obj_sealInfo.sealname = sealname;
                    // The image is decoded only to read its pixel size. Its Base64 text goes into
                    // sealimg unchanged.
                    Image tImage = Image.FromStream(new MemoryStream(EpSignature.epsignature.utils.Base64Util.decode(obj_sealInfo.sealimg)));
                    float _Width = tImage.Width;
                    float _Height = tImage.Height;
                    float _TempWidth = _Width;
                    float _TempHeight = _Height;
                    // Images wider than 150 are scaled down to width 150 with the aspect ratio
                    // kept. For example, 300×200 gives factor 0.5 and a size of 150×100, while a
                    // 120×80 image keeps its size. Height alone is never limited.
                    if (_Width > 150f)
                    {
                        float _Num = 0;
                        _Num = (float)(150f / _Width);
                        _TempWidth = _Width * _Num;
                        _TempHeight = _Height * _Num;
                    }
                    // Sizes are stored as float text, so a scaled size may carry decimals: 400×90
                    // becomes width 150 and height 33.75.
                    _SealPicH = _TempHeight.ToString();
                    _SealPicW = _TempWidth.ToString();
                    // index counts from 1, in the order the entries were split.
                    obj_sealInfo.index = nIndex.ToString();
                    nIndex += 1;
                    obj_sealInfo.sealtype = sealtype;
                    obj_sealInfo.sealPicH = _SealPicH;
                    obj_sealInfo.sealPicW = _SealPicW;
                    // Serializing and then parsing again makes each array element a separate
                    // snapshot. Overwriting the shared obj_sealInfo in the next iteration
                    // therefore does not change entries already added.
                    signArr.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(obj_sealInfo)));
                }
                NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(3451664) + signArr.ToString());
                // The JSON array text is logged and then returned.
                return signArr.ToString();
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, such as an entry that cannot be parsed or an
                // image that cannot be decoded, is logged and falls through to return "".
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(3450342) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1667822) + ex.StackTrace);
            }
            return "";
        }
    }
}
