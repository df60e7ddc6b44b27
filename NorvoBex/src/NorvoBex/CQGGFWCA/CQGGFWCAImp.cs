/*
 * Wraps a COM signing component, created late-bound from a fixed CLSID, behind the CommonCA
 * overrides for reading certificates, signing, verifying, envelope encryption and decryption. It
 * also emits the script and object tags that drive the same component inside a page. Every
 * server-side call goes through reflection InvokeMember on the shared signx instance. CAInit must
 * run first to create that instance and push the issuer policy, license and module list; CertInit
 * then caches the signing certificate in SignInfo, which the item getters and SignData pass back.
 * Most methods catch exceptions, log them with ShowLog and return an empty string or a failure
 * code, while GetDeviceNum rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using AxIWEBOALib;
using System.Reflection;

namespace NorvoBex.CQGGFWCA
{
    class CQGGFWCAImp : CommonCA
    {
        #region 私有变量

        /// <summary>
        /// Signing certificate string returned by ESSSignCert in CertInit. It is empty until
        /// CertInit first stores a result, and it is handed back to the component by the item
        /// getters and SignData.
        /// </summary>
        private string SignInfo = "";
        /// <summary>
        /// Builds a new array of two empty strings on each read, and GetProgID returns it as is.
        /// </summary>
        string[] ProgIDS
        {
            get { return new string[] { "", "" }; }
        }


        #endregion

        #region 构造
        public CQGGFWCAImp()
        {

        }

        #endregion

        #region 属性

        /// <summary>
        /// Late-bound COM instance that is reached only through reflection. It is null before
        /// CAInit and after CAClose, so any reflection call on it throws and the surrounding catch
        /// returns that method's failure value; DataVerifyOnServer creates it on its own when it is
        /// null.
        /// </summary>
        object signx;
        #endregion

        #region 继承

        #region 设置环境
        /// <summary>
        /// 证书类型
        /// </summary>
        public override int CAType()
        {
            return 114;
        }

        /// <summary>
        /// 证书链设置
        /// </summary>
        public override string GetIssuer()
        {
            // The CQSCerDN app setting replaces the built-in list when it is present and
            // non-empty. Both are semicolon-separated issuer DNs, and SetCaParam and EpClientJS
            // turn each one into a single requirement.
            string setting = System.Configuration.ConfigurationManager.AppSettings["CQSCerDN"];
            if (string.IsNullOrEmpty(setting))
            {
                return "C=CN, S=Chongqing, O=East-Zhongxun Certificate Authority Center CO.LTD, CN=East-Zhongxun CA;C=CN, O=CFCA Operation CA2;C=CN, O=CQC, CN=CQC CA;C = CN, O= China Quality Certification Center; CN = CQCCA;C = CN, O= iTruschina Co., Ltd., OU = China Trust Network, OU = Terms of use at https://www.itrus.com.cn/ctnrpa (c)2007, CN = iTruschina CN Enterprise Individual Subscriber CA;C = CN, O = 北京天威诚信电子商务服务有限公司, OU = SM2证书系统, CN = 天威诚信数字认证中心CA;C=CN, O=CFCA SM2 OCA1;C=CN, O=CFCA OCA1;C=CN, O=MCSCA, CN=MCSCA;C=CN, O=JSGXCA, OU=JSGXCA, CN=JSGXCA_SM2;C=CN, O=江苏国密数字认证有限公司, CN=GMCA SM2 GM CA";
            }
            return setting;
        }

        //初始化
        public override int CAInit(int CAType)
        {
            try
            {
                // Because the instance is created from the CLSID and not from a referenced type, a
                // component that is not registered shows up here as an exception, and the catch
                // turns that into 0.
                Type t = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(t);

                // Returns 1 only when SetCaParam sees a non-empty module list. Any exception
                // inside it, including ToString on a null return, also ends in 0 through the
                // catch.
                return SetCaParam() ? 1 : 0; //设置证书环境
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA驱动初始化异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return 0; //失败
            }
        }

        /// <summary>
        /// 设置CA参数
        /// </summary>
        private bool SetCaParam()
        {
            // Each semicolon-separated DN becomes one requirement. A trailing semicolon makes
            // Split yield an empty last element, and that element still produces a requirement
            // with empty detail text.
            var CAinfo = GetIssuer().Split(';');
            // Example: for the list "A;B" the document has a requirements root holding two
            // requirement elements. Each has a detail of A or B and a type of 2.
            XmlDocument Xmldoc = new XmlDocument();
            XmlElement root = Xmldoc.CreateElement("requirements");
            Xmldoc.AppendChild(root);
            for (int i = 0; i < CAinfo.Length; i++)
            {
                XmlElement node = Xmldoc.CreateElement("requirement");
                root.AppendChild(node);//添加到根节点root里
                XmlElement detail = Xmldoc.CreateElement("detail");
                detail.InnerText = CAinfo[i];
                node.AppendChild(detail);
                XmlElement type = Xmldoc.CreateElement("type");
                type.InnerText = "2";
                node.AppendChild(type);
            }
            // The XML is encoded as GB2312 bytes and then as Base64, so non-ASCII DN parts such as
            // Chinese organisation names reach SetCertRequirement intact. EpClientJS repeats this
            // exact encoding for the browser, so changes here must be mirrored there.
            byte[] XmlByte = Encoding.GetEncoding("GB2312").GetBytes(Xmldoc.InnerXml.ToString());
            string PolicyB64 = Convert.ToBase64String(XmlByte, 0, XmlByte.Length);

            // The results of SetCertRequirement and AddLicense are converted with ToString and
            // then discarded. A null return from either one therefore throws, and CAInit returns
            // 0.
            signx.GetType().InvokeMember(
                                            "SetCertRequirement",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            signx,
                                            new object[] { PolicyB64, 0 }).ToString();

            signx.GetType().InvokeMember(
                                            "AddLicense",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            signx,
                                            new object[] { "YOUR_LICENSE_KEY" }
                                        ).ToString();

            // Only the string returned by GetCAModule decides whether setup succeeded.
            var re = signx.GetType().InvokeMember(
                                            "GetCAModule",
                                            BindingFlags.InvokeMethod,
                                            null,
                                            signx,
                                            new object[] { "http://203.0.113.10:9890/calist/CaList" }
                                        ).ToString();

            return string.IsNullOrEmpty(re) ? false : true;
        }

        /// <summary>
        /// ProgID
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; no release call is made. Methods that use signx then fail
            // into their catch blocks until CAInit runs again.
            signx = null;
        }
        #endregion

        #region 设置签名证书信息

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Caches the signing certificate that later item queries and SignData pass back.
                // An empty result returns 0; a null result throws in ToString and also returns 0,
                // and in that case the previous SignInfo is kept.
                SignInfo = signx.GetType().InvokeMember("ESSSignCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { }).ToString();
                if (string.IsNullOrEmpty(SignInfo))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书初始化异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Item code 5 of ESSGetCertItemInfo is read here as the serial number. Elsewhere
                // code 1 is read as the issuer and code 4 as the validity, the same codes the
                // browser script uses.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { SignInfo, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // The subject CN is an '@'-separated string, and which field holds the unit name
                // depends on the issuer. An empty CN returns "" before the issuer is read.
                string unit = signx.GetType().InvokeMember("ESSClientSignCertCN",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            signx,
                                                            new object[] { }).ToString();
                if (string.IsNullOrEmpty(unit))
                {
                    return "";
                }
                var dn = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { SignInfo, 1 }).ToString();
                // Example: CN "a@b@c" gives "c" when item 1 of SignInfo contains either marker in
                // any letter case, and "b" otherwise. A CN with too few '@' fields throws
                // IndexOutOfRangeException, and the catch returns "".
                if (dn.ToUpper().Contains("CFCA") || dn.ToUpper().Contains("GMCA"))
                {
                    return unit.Split('@')[2];
                }
                return unit.Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 组织机构代码证号或者身份证号
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                string signCertCN = signx.GetType().InvokeMember("ESSClientSignCertCN",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            signx,
                                                            new object[] { }).ToString();
                // Here the issuer comes from ESSGetCertIssuer, not from item 1 of SignInfo as in
                // GetCertUnitName. The field choice is also reversed: index 1 for the marked
                // issuers, index 2 for all others.
                var dn = signx.GetType().InvokeMember("ESSGetCertIssuer",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { }).ToString();
                if (dn.ToUpper().Contains("CFCA") || dn.ToUpper().Contains("GMCA"))
                {
                    signCertCN = signCertCN.Split('@')[1];
                }
                else
                {
                    signCertCN = signCertCN.Split('@')[2];
                }
                if (!string.IsNullOrEmpty(signCertCN))
                {
                    // Drops the first character of the chosen field. Example: "a@Xb@Y123" with an
                    // unmarked issuer selects "Y123" and returns "123". A one-character field
                    // becomes "", and an empty field is returned unchanged.
                    signCertCN = signCertCN.Substring(1, signCertCN.Length - 1);
                }
                return signCertCN;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书组织机构代码证号或者身份证号异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { SignInfo, 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns item 1, the issuer of the cached signing certificate, whatever WhichDN
                // holds.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { SignInfo, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 签名证书
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Makes no component call, so it returns whatever CertInit last stored: "" before
                // any successful CertInit, and also after one that returned 0 because the
                // component gave an empty certificate.
                return SignInfo; //直接返回SignInfo，因为这个在之前已经处理过，如果证书内容为空会直接返回
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signs strData with the cached SignInfo certificate, using the same fixed
                // trailing arguments 0 and 1 as the browser SignData. Before CertInit this passes
                // an empty certificate string.
                return signx.GetType().InvokeMember(
                                                        "ESSSignDataEx",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { strData, SignInfo, 0, 1 }
                                                    ).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA签名异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component takes its arguments in the order original data, signature,
                // certificate, 0, which differs from this method's own parameter order.
                // Convert.ToString turns a null result into "", and that maps to "0".
                var result = Convert.ToString(signx.GetType().InvokeMember(
                                                                                "ESSVerifyDataEx",
                                                                                BindingFlags.InvokeMethod,
                                                                                null,
                                                                                signx,
                                                                                new object[] { strOrgData, StrDs, strCer, 0 }
                                                                            ));

                // The component reports success as "0". This method maps that to "1", and any
                // other value, or an exception, to "0".
                if (result == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                ShowLog("CQGGFWCA验签异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component when CAInit never ran or CAClose has cleared it. It then
                // sets the license and module list itself but no certificate requirement policy.
                if (signx == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(t);
                }
                // The license comes from the CQSLicenseKey app setting, the same value EpClientJS
                // writes into the page. If the setting is missing, null is passed to AddLicense.
                string licencekey = System.Configuration.ConfigurationManager.AppSettings["CQSLicenseKey"];

                signx.GetType().InvokeMember(
                                                "AddLicense",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                signx,
                                                new object[] { licencekey }
                                            );
                signx.GetType().InvokeMember(
                                                "GetCAModule",
                                                BindingFlags.InvokeMethod,
                                                null,
                                                signx,
                                                new object[] { "http://203.0.113.10:9890/calist/CaList" }
                                            );
                var ret = signx.GetType().InvokeMember(
                                                        "ESSVerifyDataEx",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { OrgDate, Ds, Cer, 0 }
                                                    );
                // The return values are the reverse of DataVerify: a component result of "0" gives
                // "0", while any other value, an empty string, a null result or an exception gives
                // "1".
                if (!string.IsNullOrEmpty(ret.ToString()))
                {
                    if (ret.ToString() == "0")
                    {
                        return "0";
                    }
                    return "1";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ("CQGGFWCA服务器验签异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace));
                return "1";
            }
        }
        /// <summary>
        /// 加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate from the key on every call, and nothing is
                // cached.
                return signx.GetType().InvokeMember("ESSEncCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 加密
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Splits the input into 100-character pieces, and each piece is enveloped separately.
            // Example: 250 characters give pieces 0–99, 100–199 and a 50-character remainder;
            // exactly 200 give two pieces because the empty remainder is skipped; 100 or fewer,
            // including an empty string, stay one piece. A null strData throws here, outside both
            // try blocks.
            List<string> dataParts = new List<string>();
            if (strData.Length > 100)
            {
                string small = "";
                int i = 0;
                for (; i < strData.Length / 100; i++)
                {
                    small = strData.Substring(i * 100, 100);
                    dataParts.Add(small);
                }
                small = strData.Substring(i * 100, strData.Length - i * 100);
                if (!string.IsNullOrEmpty(small))
                {
                    dataParts.Add(small);
                }
            }
            else
            {
                dataParts.Add(strData);
            }

            // If a file exists at strCertPath, that file is used as a soft certificate; otherwise
            // the encryption certificate is read from the key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tCQGGFWCA使用软证书加密");
                    // Strips the PEM armor lines and every CR and LF, so only the Base64 body is
                    // passed as the recipient certificate.
                    string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                    string result = "";
                    foreach (string part in dataParts)
                    {
                        // Each piece becomes its own envelope, and the envelopes are joined by
                        // '★'. GetDecryptSK and the browser Decrypt both split on that character.
                        result = result + signx.GetType().InvokeMember(
                                                                "ESSEnvelopEncData",
                                                                BindingFlags.InvokeMethod,
                                                                null,
                                                                signx,
                                                                new object[] { part, cert, 0 }
                                                                ).ToString() + "★";
                    }
                    // TrimEnd removes the separator that was added after the last envelope.
                    return result.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("CQGGFWCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tCQGGFWCA使用CA锁加密");
                    // Fetched once and reused for every piece.
                    string encCert = signx.GetType().InvokeMember("ESSEncCert",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        signx,
                                                        new object[] { }).ToString();
                    string result = "";
                    foreach (string part in dataParts)
                    {
                        result = result + signx.GetType().InvokeMember(
                                                                "ESSEnvelopEncData",
                                                                BindingFlags.InvokeMethod,
                                                                null,
                                                                signx,
                                                                new object[] { part, encCert, 0 }
                                                                ).ToString() + "★";
                    }
                    return result.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    ShowLog("CQGGFWCA读Key加密异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string[] strTemp = null;
                // Splits on '★' when that character is present, and otherwise on '_', which is the
                // form the browser Decrypt converts '★' into. A single envelope with neither
                // separator stays one piece.
                if (strData.Contains("★"))
                {
                    strTemp = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                }
                else
                {
                    strTemp = strData.Split(new string[] { "_" }, StringSplitOptions.None);
                }
                string hexString = "";
                for (int i = 0; i < strTemp.Length; i++)
                {
                    var re = signx.GetType().InvokeMember(
                                                            "ESSEnvelopDecData",
                                                            BindingFlags.InvokeMethod,
                                                            null,
                                                            signx,
                                                            new object[] { strTemp[i], 0 }
                                                            ).ToString();

                    // One empty decryption fails the whole call: pieces already decrypted are
                    // dropped and "" is returned.
                    if (string.IsNullOrEmpty(re))
                    {
                        return "";
                    }
                    // Decrypted pieces are joined in order, which undoes the 100-character split
                    // made in GetEncryptSK.
                    hexString = hexString + re;
                }
                return hexString;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA数据解密异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 客户端控件html获取文档
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Produces the page-side counterpart as JavaScript text that adds methods to
            // EpCaObj.prototype. The $$ lookups and the [PID] prefix are left in the text for the
            // page to resolve.
            StringBuilder strTemp = new StringBuilder();
            string licencekey = System.Configuration.ConfigurationManager.AppSettings["CQSLicenseKey"];
            // Rebuilds the same GB2312/Base64 requirement policy as SetCaParam, so the browser
            // component filters certificates by the same issuer list.
            var CAinfo = GetIssuer().Split(';');
            XmlDocument Xmldoc = new XmlDocument();
            XmlElement root = Xmldoc.CreateElement("requirements");
            Xmldoc.AppendChild(root);
            for (int i = 0; i < CAinfo.Length; i++)
            {
                XmlElement node = Xmldoc.CreateElement("requirement");
                root.AppendChild(node);//添加到根节点root里
                XmlElement detail = Xmldoc.CreateElement("detail");
                detail.InnerText = CAinfo[i];
                node.AppendChild(detail);
                XmlElement type = Xmldoc.CreateElement("type");
                type.InnerText = "2";
                node.AppendChild(type);
            }
            byte[] XmlByte = Encoding.GetEncoding("GB2312").GetBytes(Xmldoc.InnerXml.ToString());
            string PolicyB64 = Convert.ToBase64String(XmlByte, 0, XmlByte.Length);

            // SignInfo is a script-level variable filled by InitClientCert. InitClientCert must
            // therefore run before the serial, subject, validity, signature-certificate and
            // SignData functions that read it.
            strTemp.AppendLine("var SignInfo = ''; ");
            // Does the work of CAInit and CertInit in a single step: license, module list, policy,
            // then the signing certificate. If any step throws, the user is told to use IE with
            // the driver installed.
            strTemp.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + licencekey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList');$$('CAx').SetCertRequirement('" + PolicyB64 + "',0);SignInfo = $$('CAx').ESSSignCert();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//初始化
            strTemp.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//证书序列号
            // Reads item 2 as the subject and item 1 as the issuer. It matches the markers with
            // lastIndexOf greater than 0 and then picks the '@' field the same way GetCertUnitName
            // does.
            strTemp.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,2);var dn = $$('CAx').ESSGetCertItemInfo(SignInfo,1); var rtn1 = ''; if((dn.toUpperCase().lastIndexOf('CFCA')>0)||(dn.toUpperCase().lastIndexOf('GMCA')>0)) rtn1 = rtn.split('@')[2];else rtn1 = rtn.split('@')[1]; $$('[PID]CN').value=rtn1; return rtn1; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//使用者信息 
            strTemp.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=SignInfo; return SignInfo;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//签名证书 
            strTemp.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//加密证书 
            // DeviceAx and JSAx are the other two objects emitted by EpClientObj. DeviceNum makes
            // the same device-serial call as GetDeviceNum.
            strTemp.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//设备唯一标识符
            strTemp.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{var EnInfo = $$('CAx').ESSEncCert(); var rtn = $$('CAx').ESSGetCertItemInfo(EnInfo,6);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//使用者密钥标识符
            strTemp.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(SignInfo,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//证书有效期
            strTemp.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{$$('JSAx').XSAddAboutLicense('" + licencekey + "'); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");//读取指定签章信息
            // Writes the original data and then the signature into page fields before returning
            // the signature.
            strTemp.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignDataEx(OrgData, SignInfo, 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
            // An empty certificate or signature returns false straight away. Otherwise the result
            // is true only when the component returns 0, the same rule DataVerify uses.
            strTemp.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0) == 0 ;}catch(ex){ThrowEx('数据验签出现异常!');}}");//验签
            // The loop bound length/100-1 leaves the last piece to the tail step. Example: 250
            // characters give 0–99, 100–199 and 200–249, and 200 characters give 0–99 and 100–199.
            // The encryption certificate is read from the key again for every piece.
            strTemp.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var SingLstSingLst = new Array(); if(OrgData.length>100){ var Small ='';var i = 0; for(i;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i * 100+100); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 =$$('CAx').ESSEnvelopEncData(SingLstSingLst[j], $$('CAx').ESSEncCert(), 0); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//加密
            // Replaces each '★' with '_' before splitting, which is why GetDecryptSK also accepts
            // '_' separators. An empty decrypted piece returns '' for the whole call.
            strTemp.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + licencekey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); var OrgstrData = new Array();OrgstrData = JiaMiData.replace(/★/g,'_').split('_');var rtn=''; for (var i=0;i<OrgstrData.length;i++) {var rtn1 = $$('CAx').ESSEnvelopDecData(OrgstrData[i], 0);  if(rtn1=='') return ''; if(rtn1!='') rtn = rtn +rtn1;} return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//解密
            strTemp.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            strTemp.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(SignInfo,1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//读取证书颁发者信息
            strTemp.AppendLine("EpCaObj.prototype.GetCN = function () { var rtn = $$('CAx').ESSClientSignCertCN(); return rtn;}");
            // Mirrors GetCertSubject: the issuer comes from ESSGetCertIssuer, field 1 is used for
            // the marked issuers and field 2 for others, and the first character is dropped. Any
            // error returns '' instead of an alert.
            strTemp.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {try{   var rtn = $$('CAx').ESSClientSignCertCN();var dn = $$('CAx').ESSGetCertIssuer();  var rtn1 = '';if((dn.toUpperCase().lastIndexOf('CFCA')>0)||(dn.toUpperCase().lastIndexOf('GMCA')>0)){rtn1 = rtn.split('@')[1];} else{rtn1 = rtn.split('@')[2];}rtn1=rtn1.substring(1,rtn1.length);return rtn1;}catch(ex){return '';}}");//读取使用者组织机构代码
            return strTemp;
        }
        /// <summary>
        /// 客户端控件
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder tempStr = new StringBuilder();
            // Zero-sized object tags whose ids CAx, DeviceAx and JSAx are the names the generated
            // script looks up. CAx uses the same CLSID as CAInit.
            tempStr.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            tempStr.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            tempStr.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return tempStr;
        }
        /// <summary>
        /// 客户端控件html获取文档
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder tempStr = new StringBuilder();
            return tempStr;
        }

        /// <summary>
        /// 客户端控件ID
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                // Uses a directly referenced interop class instead of signx, so it does not depend
                // on CAInit.
                HSICCERTXLib.CertXClass certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevSN(0).ToString();
            }

            catch (Exception ex)
            {
                ShowLog("CQGGFWCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other getters, a failure is rethrown after logging, so callers must
                // handle the exception.
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 密码校验
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The ActiveX control is added to a Form that is never shown, inside
                // BeginInit/EndInit. This gives it an initialised host before CheckUserPin is
                // called on it.
                AxIWEBOALib.AxDocEdit axweboal = new AxIWEBOALib.AxDocEdit();
                Form jsf = new Form();
                ((System.ComponentModel.ISupportInitialize)(axweboal)).BeginInit();
                jsf.Controls.Add(axweboal);
                ((System.ComponentModel.ISupportInitialize)(axweboal)).EndInit();
                var result = axweboal.CheckUserPin(28, strPwd, "");
                // There are three outcomes: 1 when the control returns 1, 0 for any other return
                // value, and 2 when an exception occurs.
                if (result == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CQGGFWCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "CQGGFWCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 证书介质类型
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// dependentservice获取签名信息
        /// </summary>
        /// <returns>
        /// 返回数据原文、数据公钥、数据签名值
        /// </returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample data with the original text, a certificate and a signature value as
            // literals. No component call is made.
            Dictionary<string, string> temp = new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                {"数据公钥","MIIECDCCA6ygAwIBAgIQLLFQdYeE2VamERdd5BQjtzAMBggqgRzPVQGDdQUAMHgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAlDaG9uZ3FpbmcxOjA4BgNVBAoMMUVhc3QtWmhvbmd4dW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5IENlbnRlciBDTy5MVEQxGTAXBgNVBAMMEEVhc3QtWmhvbmd4dW4gQ0EwHhcNMTcwMzIyMDEyNDMwWhcNMTgwMzIyMDEyNDMwWjBRMQswCQYDVQQGEwJDTjEPMA0GA1UECwwG5LyB5LiaMTEwLwYDVQQDDCjkuJzmlrnkuK3orq9A5paw54K55rWL6K+VMUAwMzE4MjkxMDEtMUAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEUpxiC9yTazaUJx77Mlw5106M/4k8mYSal2daHd2fDoytmTdyzXTd02zRt8XQElDMABmaxK6CcvD80F9lardPraOCAjswggI3MAwGA1UdEwEB/wQCMAAwYgYIKwYBBQUHAQEEVjBUMCsGCCsGAQUFBzAChh9odHRwOi8vd3d3LmV6Y2Eub3JnL2NhaXNzdWUuaHRtMCUGCCsGAQUFBzABhhlodHRwOi8vd3d3LmV6Y2Eub3JnOjIwNDQzMAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQUHw9NFpMdE6lB4OtPJCqdb+KEq9MwGAYIKoEc0BQEAQUEDBMKMzE4MjkxMDEtMTAYBggqgRzQFAQBBAQMEwozMTgyOTEwMS0xMBgGCCqBHNAUBAEDBAwTCjMxODI5MTAxLTEwHwYDVR0jBBgwFoAUKZ5Ldx+4Yao0E9SnubQh0envZfMwQAYDVR0gBDkwNzA1BgRVHSAAMC0wKwYIKwYBBQUHAgEWH2h0dHA6Ly93d3cuZXpjYS5vcmcvc20yL2Nwcy5odG0wgeUGA1UdHwSB3TCB2jA1oDOgMaQvMC0xCzAJBgNVBAYTAkNOMQ8wDQYDVQQLEwZFeHRDUkwxDTALBgNVBAMTBGNybDcwKqAooCaGJGh0dHA6Ly93d3cuZXpjYS5vcmcvc20yL2NybC9jcmw3LmNybDB1oHOgcYZvbGRhcDovL2xkYXAuZXpjYS5vcmc6Mzg5L0NOPWNybDcsT1U9RXh0Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MAwGCCqBHM9VAYN1BQADSAAwRQIgdw8Nkb12fOuWM7DXECPCotO0M2uztRk1qeGDqC8vIs0CIQDjCSnEoXmwnGfc2nEg80xug/uc6heV95YAAmIOM/8ULw=="},
                { "数据签名值","AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADj3bogKF3f/StjwZDgPMIniY5Q1OMVcDx7UCIUGzkPUwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAP5LKlwUUTKkAUvlNkzFN6L71pHJXFSBpoAueDMUK0UI=" }
            };
            return temp;
        }

        /// <summary>
        /// 检查pin密码长度
        /// </summary>
        public override int CheckPinLevel()
        {
            return 9;
        }

        /// <summary>
        /// 检查证书
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                // Returns "1" without inspecting any certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// 是否使用获取根证书获取算法
        /// true:使用系统根获取
        /// false:只用获取CQGGFWCA的证书链获取
        /// 主因是需要区分第一次获取与重新获取
        /// 第一次需要从重庆的信任文件根证书开始验证
        /// 重新获取是获取当前系统中根证书为依据获取
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }
        #endregion

        #endregion


    }
}
