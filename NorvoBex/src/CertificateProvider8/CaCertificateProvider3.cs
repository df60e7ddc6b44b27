/*
 * Implements the NorvoBex.CommonCA operations over two X509Certificate2 objects built from
 * string-table text, and answers most other calls with fixed values or simple string rewriting.
 * CAInit must run before any certificate getter: it clears signCert and encryptCert and refills
 * them through LoadCertificates, while CAClose nulls them again. The serial, subject, issuer,
 * validity and base64 getters all read signCert, and GetCertEncrypt reads encryptCert. SignData
 * and GetEncryptSK prepend fixed table strings to their input, and GetDecryptSK undoes
 * GetEncryptSK by splitting on the same string. EpClientJS and EpClientJS4JS build script text
 * line by line from the string table, the configured CA path and the request's application path.
 */
using System;

namespace CertificateProvider8
{
    /// <summary>
    /// 测试证书数据
    /// </summary>
    internal class CaCertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// COM控件ProgID列表
        /// </summary>
        private string[] progIds;

        #region 成员变量
        /// <summary>
        /// 签名证书
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 signCert;

        /// <summary>
        /// 加验密证书
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 encryptCert;

        /// <summary>
        /// 当前CA类型
        /// </summary>
        private int caType;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public CaCertificateProvider3()
        {
            // GetProgID hands out this same array instance, so a caller that writes into it
            // changes what every later call sees.
            progIds = new string[]
            {
                "",
                "",
            };

            // Starts out equal to the constant that CAType returns, but CAType never reads this
            // field, so later CAInit values do not change what CAType reports.
            caType = 999;
        }
        #endregion

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // The same value is returned whatever CAInit stored in caType.
            return 999;
        }

        /// <summary>
        /// 获取COM控件ProgID
        /// </summary>
        /// <returns>ProgID列表</returns>
        public override string[] GetProgID()
        {
            return progIds;
        }

        #region 初始化证书

        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="d">选择的CA设备类型</param>
        /// <returns>0：失败，1：成功</returns>
        public override int CAInit(int d)
        {
            // Returns 1 whenever LoadCertificates completes; a parse failure there surfaces as an
            // exception rather than as the documented 0.
            caType = d;

            // 释放旧的证书资源
            if (signCert != null)
            {
                signCert = null;
            }

            if (encryptCert != null)
            {
                encryptCert = null;
            }

            // Both fields are already null here, so a throw on the first certificate leaves both
            // null, and a throw on the second leaves only signCert set.
            LoadCertificates();

            return 1;
        }

        /// <summary>
        /// 释放CA资源
        /// </summary>
        public override void CAClose()
        {
            // After this call every getter that reads signCert or encryptCert throws
            // NullReferenceException until CAInit runs again.
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// 初始化数字证书
        /// </summary>
        /// <param name="d">当前CA类型</param>
        /// <param name="e">厂商ID</param>
        /// <param name="i">设备标识</param>
        /// <returns>0：失败，1：成功</returns>
        public override int CertInit(int d, string e, string i)
        {
            // Reports success without touching signCert or encryptCert, so it cannot stand in for
            // CAInit before the certificate getters.
            return 1;
        }

        /// <summary>
        /// 读取测试证书
        /// </summary>
        private void LoadCertificates()
        {
            // Both certificates are read from the same table id, so signCert and encryptCert are
            // built from identical text.
            string b64SignCert = StringTable.StringTable.GetString2(2460520);

            string b64EncCert = StringTable.StringTable.GetString2(2460520);

            // The text's UTF-8 bytes go to the X509Certificate2 byte-array constructor, which
            // parses them and throws CryptographicException if they do not form a certificate.
            signCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(b64SignCert));
            encryptCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(b64EncCert));
        }
        #endregion

        /// <summary>
        /// 获取当前证书的序列号信息
        /// </summary>
        /// <returns>当前证书的证书序列号</returns>
        public override string GetCertSN()
        {
            // X509Certificate2.SerialNumber yields the serial as a hexadecimal string.
            return signCert.SerialNumber;
        }

        /// <summary>
        /// 获取当前证书的扩展信息
        /// </summary>
        /// <returns>当前证书的扩展信息</returns>
        public override string GetCertUnitName()
        {
            // Subject is the full distinguished name of the signing certificate, not a single
            // attribute.
            return signCert.Subject;
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>当前签名证书有效期</returns>
        public override string GetCertValidDate()
        {
            // The expiry moment is formatted with a format string taken from the string table,
            // using the current culture.
            return signCert.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="d">证书属性</param>
        /// <returns>属性信息</returns>
        public override string GetCertDN(string d)
        {
            // Whatever attribute name d carries, the issuer distinguished name of the signing
            // certificate is returned.
            return signCert.Issuer;
        }

        /// <summary>
        /// 获取当前证书的BASE64编码
        /// </summary>
        /// <returns>当前证书的Base64编码</returns>
        public override string GetCertConext()
        {
            // Exporting as X509ContentType.Cert yields the DER bytes, so the result is one base64
            // line with no PEM header or footer.
            return Convert.ToBase64String(signCert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
        }

        /// <summary>
        /// 生成p7签名（旧方法，保持兼容性）
        /// </summary>
        /// <param name="d">签名信息</param>
        /// <param name="e">签名类型，当前版本不使用，直接传空值</param>
        /// <returns>生成的签名</returns>
        public override string SignData(string d, short e)
        {
            // No cryptography takes place: the result is a fixed table prefix followed by d
            // unchanged, and a null d just yields the prefix.
            return StringTable.StringTable.GetString2(2463196) +  d;
        }

        /// <summary>
        /// P7验签
        /// </summary>
        /// <param name="d">编码后的签名信息</param>
        /// <param name="e">当前原文信息，指明时以该参数为准进行校验</param>
        /// <param name="i">证书ID</param>
        /// <param name="o">证书链，保留参数，为空即可</param>
        /// <param name="p">默认为1</param>
        /// <param name="t">hash算法，默认为3（SHA1UT算法）或者2（SHA1国密算法）</param>
        /// <param name="@as">原文类型0：MD5值（16进制串小写） 1：原始数据（Base64编码获取）</param>
        /// <returns>验签信息</returns>
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            // A fixed table string is returned regardless of the signature, original text or hash
            // settings passed in.
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="d">签名信息</param>
        /// <param name="e">原文是否有hash值，0代表没有(客户端插件和服务端插件都要求原文没有hash值) </param>
        /// <param name="i">原文信息</param>
        /// <returns>验签信息</returns>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            // Returns the same table string as DataVerify, independent of all three arguments.
            return StringTable.StringTable.GetString2(11324);
        }

        /// <summary>
        /// 获取加解密证书
        /// </summary>
        /// <returns>加解密证书的Base64编码</returns>
        public override string GetCertEncrypt()
        {
            // Same DER-to-base64 export as GetCertConext, applied to encryptCert.
            return Convert.ToBase64String(encryptCert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
        }

        /// <summary>
        /// 加密对象多签章服务端使用的加密方法 parter服务使用
        /// </summary>
        /// <param name="d">加密前的字节流，将String类型转为byte类型</param>
        /// <param name="e">当前证书的公钥信息</param>
        /// <returns></returns>
        public override string GetEncryptSK(string d, string e)
        {
            // The key e plays no part; GetDecryptSK reverses this by splitting on the same prefix.
            return StringTable.StringTable.GetString2(2463220) + d;
        }

        /// <summary>
        /// 解密对象多签章服务端使用的解密方法 parter服务使用
        /// </summary>
        /// <param name="d">当前加密字符串使用时要将String类型转为byte类型</param>
        /// <returns>使用公钥解密的加密字符串(byte类型),使用时要将byte类型转为string类型</returns>
        public override string GetDecryptSK(string d)
        {
            // Element [1] is the text between the first and second occurrence of the marker, so
            // for "M" + "abc" the split gives ["", "abc"] and returns "abc", while for "M" + "aMb"
            // it gives ["", "a", "b"] and returns only "a"; input without the marker throws
            // IndexOutOfRangeException, and a null d throws NullReferenceException.
            return d.Split(new string[] { StringTable.StringTable.GetString2(2463220) }, System.StringSplitOptions.None)[1];
        }

        /// <summary>
        /// 检查用户输入密码的合法性
        /// </summary>
        /// <param name="d">用户输入的密码</param>
        /// <returns>密码强度，建议视为0，2、3强度</returns>
        public override int CheckUserPin(string d)
        {
            // Every PIN, including an empty or null one, is rated 2.
            return 2;
        }

        /// <summary>
        /// 获取当前加验密证书的证书类型
        /// </summary>
        /// <returns>返回当前证书类型</returns>
        public override int GetCerType()
        {
            // Fixed value; unrelated to the certificate actually loaded.
            return 1;
        }

        /// <summary>
        /// 获取当前证书的类型
        /// </summary>
        /// <returns>证书类型</returns>
        public override NorvoBex.AlvorioCAType.EpCertType CertType()
        {
            // Fixed value; unrelated to the certificate actually loaded.
            return NorvoBex.AlvorioCAType.EpCertType.MPDoubleCert;
        }

        /// <summary>
        /// 复制JS，分为java和c#两个处理方式
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder builder;
            builder = new System.Text.StringBuilder();

            // The AppSettings key comes from the string table; a missing key yields null, which,
            // like an empty value, falls back to the table default below.
            string CAPath = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2463248)];
            if (string.IsNullOrEmpty(CAPath))
            {
                CAPath = StringTable.StringTable.GetString2(2463272);
            }

            // Because this is set just before the test, only the else branch below builds output.
            IsIEBrowser = false; // 暂时先默认这个环境

            if (IsIEBrowser)
            {
                builder.AppendLine(StringTable.StringTable.GetString2(2463308));
                builder.AppendLine(StringTable.StringTable.GetString2(2464898));
                builder.AppendLine(StringTable.StringTable.GetString2(2465964));

                builder.AppendLine(StringTable.StringTable.GetString2(2467232));
                builder.AppendLine(StringTable.StringTable.GetString2(2468182));
                builder.AppendLine(StringTable.StringTable.GetString2(199042));

                builder.AppendLine(StringTable.StringTable.GetString2(2468692));
                builder.AppendLine(StringTable.StringTable.GetString2(2469160));
                builder.AppendLine(StringTable.StringTable.GetString2(2469684));
                builder.AppendLine(StringTable.StringTable.GetString2(2470186));

                builder.AppendLine(StringTable.StringTable.GetString2(807970));
                builder.AppendLine(StringTable.StringTable.GetString2(2470648));
                builder.AppendLine(StringTable.StringTable.GetString2(628590));

                builder.AppendLine(StringTable.StringTable.GetString2(2471988));
                builder.AppendLine(StringTable.StringTable.GetString2(391392));
                builder.AppendLine(StringTable.StringTable.GetString2(2472700));
                builder.AppendLine(StringTable.StringTable.GetString2(2473778));

                builder.AppendLine(StringTable.StringTable.GetString2(2474430));
                builder.AppendLine(StringTable.StringTable.GetString2(2475500));
                builder.AppendLine(StringTable.StringTable.GetString2(2476532));
                builder.AppendLine(StringTable.StringTable.GetString2(118890));
            }
            else
            {
                // The first two lines wrap CAPath between table fragments, so the configured or
                // default path ends up embedded in the script text.
                builder.AppendLine(StringTable.StringTable.GetString2(2476998) + CAPath + StringTable.StringTable.GetString2(2477030));
                builder.AppendLine(StringTable.StringTable.GetString2(2477038) + CAPath + StringTable.StringTable.GetString2(2477102));
                // IWebCA is rendered through ToString and spliced between fixed fragments here and
                // again on the last line of this group.
                builder.AppendLine(StringTable.StringTable.GetString2(2479688) + IWebCA.ToString() + StringTable.StringTable.GetString2(2479720));
                builder.AppendLine(StringTable.StringTable.GetString2(2479730));
                builder.AppendLine(StringTable.StringTable.GetString2(2480182));
                builder.AppendLine(StringTable.StringTable.GetString2(2480612));
                builder.AppendLine(StringTable.StringTable.GetString2(2480914));
                builder.AppendLine(StringTable.StringTable.GetString2(2481204));
                builder.AppendLine(StringTable.StringTable.GetString2(2481518));
                builder.AppendLine(StringTable.StringTable.GetString2(2481820));
                builder.AppendLine(StringTable.StringTable.GetString2(2482122));
                builder.AppendLine(StringTable.StringTable.GetString2(2482526));
                builder.AppendLine(StringTable.StringTable.GetString2(2482876));
                builder.AppendLine(StringTable.StringTable.GetString2(2483382) + IWebCA.ToString() + StringTable.StringTable.GetString2(2483642) + IWebCA.ToString() + StringTable.StringTable.GetString2(2483844));

                builder.AppendLine(StringTable.StringTable.GetString2(180634));
                builder.AppendLine(StringTable.StringTable.GetString2(181168));
                builder.AppendLine(StringTable.StringTable.GetString2(181698));

                builder.AppendLine(StringTable.StringTable.GetString2(182224));
                builder.AppendLine(StringTable.StringTable.GetString2(182754));
                builder.AppendLine(StringTable.StringTable.GetString2(183298));
                builder.AppendLine(StringTable.StringTable.GetString2(2484116));

                builder.AppendLine(StringTable.StringTable.GetString2(184576));
                builder.AppendLine(StringTable.StringTable.GetString2(185108));
                builder.AppendLine(StringTable.StringTable.GetString2(185890));
                builder.AppendLine(StringTable.StringTable.GetString2(2484392));

                builder.AppendLine(StringTable.StringTable.GetString2(187332));
                builder.AppendLine(StringTable.StringTable.GetString2(187970));
                builder.AppendLine(StringTable.StringTable.GetString2(188394));
                builder.AppendLine(StringTable.StringTable.GetString2(2485054));
                builder.AppendLine(StringTable.StringTable.GetString2(2485648));
            }

            // Lines are joined with AppendLine, so each table string ends with Environment.NewLine
            // in the result.
            return builder;
        }

        /// <summary>
        /// 复制JS相关的对象实例，有特殊需求的可以进行实现，没有需求的可以不进行实现
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder builder;
            builder = new System.Text.StringBuilder();

            // Returns an empty builder, so callers append no extra object markup for this
            // provider.
            return builder;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder builder;
            builder = new System.Text.StringBuilder();

            // Request.ApplicationPath is "/" at a site root or "/app" for a virtual directory;
            // HttpContext.Current is null outside a request, and then this line throws
            // NullReferenceException.
            string JSPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);

            // The script reference is one line, with the computed JSPath between two table
            // fragments.
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + JSPath + StringTable.StringTable.GetString2(1647892));

            return builder;
        }

        /// <summary>
        /// Ep控件的名字
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty name is returned, matching the empty entries in progIds.
            return "";
        }

        /// <summary>
        /// 获取当前证书的设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // A fixed table string, not read from any certificate or device.
            return StringTable.StringTable.GetString2(2486140);
        }

        /// <summary>
        /// 获取当前证书在BASE64编码的证书SKID
        /// </summary>
        /// <returns>返回Base64编码的SKID</returns>
        public override string GetCertSKID()
        {
            // A fixed table string, not derived from signCert's key identifier extension.
            return StringTable.StringTable.GetString2(2486162);
        }
    }
}
