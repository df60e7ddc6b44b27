/*
 * Wraps a certificate collection component and several ActiveX controls behind one CA provider
 * interface. CAInit creates the shared certificate collection, and the two Load methods
 * reconfigure that same collection with a key-usage filter and the configured issuer to pick a
 * signing certificate and an encryption certificate. The accessor, signing, verification and
 * key-wrapping methods load the certificate they need on demand and turn any exception into a
 * logged empty result. Symmetric keys are cut into 100-character pieces, each encrypted with the
 * encryption certificate and joined with a separator character, and GetDecryptSK reverses that.
 * The remaining members emit browser markup for the client control or read device serials through
 * separate controls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Management;
using System.IO;
using static NorvoBex.CABase;
using System.Security.Cryptography;
using System.Windows.Forms;
using CaContracts;
using CertificateLib;

namespace CertificateAuthorityClient3
{
    class CertificateAuthorityProvider2 : NorvoBex.CommonCA
    {
        #region 私有属性
        /// <summary>
        /// Signing certificate picked by LoadSignCertificate. It is null until a load succeeds, and
        /// null again after CAClose, which makes the accessors retry the load.
        /// </summary>
        private CertificateXClass m_certSign;
        /// <summary>
        /// Encryption certificate picked by LoadEncryptCertificate and used to wrap and unwrap
        /// symmetric keys.
        /// </summary>
        private CertificateXClass m_certKey;
        /// <summary>
        /// One collection shared by both loads and by certificate creation from Base64. Each Load
        /// call overwrites its filter properties, so its contents reflect only the last load.
        /// </summary>
        private CertificateCollectionXClass m_certs = null;
        /// <summary>
        /// Set by the constructor to two empty strings and handed out as-is by GetProgID.
        /// </summary>
        private string[] m_progIDs = null;
        #endregion

        #region 辅助方法~~
        /// <summary>
        /// CA类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 242;

        }


        /// <summary>
        /// 获取颁发者，如果没有获取到，则返回默认颁发者
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The value is used as the issuer substring filter when loading certificates and is
            // also written into the generated client script, so changing it affects both.
            string benfenghang = System.Configuration.ConfigurationManager.AppSettings["AlvorioCABenFenghang"];
            if (string.IsNullOrEmpty(benfenghang))
            {
                // Fallback used when the setting is missing or empty.
                benfenghang = "北京数字证书认证中心有限公司";
            }

            return benfenghang;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int gnType)
        {
            // CAInit must run before either Load method. Otherwise m_certs is null, the first
            // property assignment throws, and the load returns false.
            try
            {
                //初始化证书集合
                m_certs = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信CheckSig对象初始化失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取ProgID
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return m_progIDs;

        }


        /// <summary>
        /// 释放关闭
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, the Load methods fail on the null collection until CAInit runs again, so
            // the accessors return empty strings.
            m_certs = null;
            m_certKey = null;
            m_certSign = null;
        }

        /// <summary>
        /// 加载签名证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadSignCertificate()
        {
            try
            {

                //连接数字证书安全芯片
                m_certs.Quiet = 1;
                // Every filter property is set again on each load because LoadEncryptCertificate
                // reuses the same collection with a different key-usage value. Skipping this would
                // leave the previous load's filter in place.
                m_certs.CryptoInterface = 3;
                m_certs.ProviderModuleName = "hebca3000.dll";
                m_certs.CF_KeyUsage = 32;
                m_certs.CF_Issuer_Contains = GetIssuer();
                // The return value of Load is read as a count: 0 means none, 1 means exactly one,
                // and anything else means several, in which case the user picks one from a dialog.
                int resultValue = m_certs.Load();
                if (resultValue == 0)                //表示没有插入设备或者插入设备但是没有证书
                {
                    return false;
                }
                else if (resultValue == 1)            //只有一个证书
                {
                    m_certSign = (CertificateXClass)m_certs.GetAt(0);
                }
                else                                //有多个证书
                {
                    m_certSign = (CertificateXClass)m_certs.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信LoadSignCert:加载签字证书失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 加载加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEncryptCertificate()
        {
            try
            {
                //连接数字证书安全芯片
                m_certs.Quiet = 1;
                m_certs.CryptoInterface = 3;
                m_certs.ProviderModuleName = "hebca3000.dll";
                // Same sequence as LoadSignCertificate; only the key-usage filter value and the
                // field that receives the certificate differ.
                m_certs.CF_KeyUsage = 16;
                m_certs.CF_Issuer_Contains = GetIssuer();
                int resultValue = m_certs.Load();
                if (resultValue == 0)                //表示没有插入设备或者插入设备但是没有证书
                {
                    return false;
                }
                else if (resultValue == 1)            //只有一个证书
                {
                    m_certKey = (CertificateXClass)m_certs.GetAt(0);
                }
                else                                //有多个证书
                {
                    m_certKey = (CertificateXClass)m_certs.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信LoadKeyCert:加载加密证书失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int prompt, string predefine, string pin)
        {
            try
            {

                // Because && short-circuits, the encryption certificate is loaded only after the
                // signing load succeeds. Either failure yields 0, and each load may show a
                // selection dialog when several certificates match.
                if (LoadSignCertificate() && LoadEncryptCertificate())
                    return 1;

                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:CANew_COM_CheckSig对象CertInit失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The result of the load is not checked. If no certificate is found, m_certSign
                // stays null, the property access throws, and the catch logs and returns an empty
                // string. The accessors below follow the same pattern.
                if (null == m_certSign)
                    LoadSignCertificate();

                return m_certSign.SerialNumber;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取证书序列号失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (null == m_certSign)
                    LoadSignCertificate();

                // The FriendlyName of the signing certificate is what is returned as the unit
                // name.
                return m_certSign.FriendlyName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取证书的单位失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (null == m_certSign)
                    LoadSignCertificate();
                // Returns the expiry value NotAfterSystemTime of the signing certificate, as a
                // string.
                return m_certSign.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取证书有效期失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string type_InOrOut)
        {
            try
            {
                if (null == m_certSign)
                    LoadSignCertificate();
                // Returns the Issuer field of the signing certificate.
                return m_certSign.Issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取证书DN内容失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (null == m_certSign)
                    LoadSignCertificate();
                // Returns the Content property of the signing certificate.
                return m_certSign.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取证书公钥失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名原文
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string aplainOrHash, short plainFlag)
        {
            try
            {
                if (null == m_certSign)
                    LoadSignCertificate();
                // PKCS1String is applied to the input text as given. On failure, the input is
                // appended to the log message.
                return m_certSign.PKCS1String(aplainOrHash);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:签名原文失败!\n" + e.Message + Environment.NewLine + e.StackTrace + "参数：" + aplainOrHash);
                return "";
            }
        }

        /// <summary>
        /// 签名验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string plain_SignatureResult, string cert_PublicKeyContext, string plainOrHash, short plainFlag, string digestAlgorithm, short sigPaddingType, short pssCalType)
        {

            try
            {
                // Verification can run without CAInit; the collection is created here only so a
                // certificate can be built from Base64.
                if (null == m_certs)
                {
                    m_certs = new CertificateCollectionXClass();
                }

                CertificateXClass verifyCert;
                // A non-empty certificate argument is parsed as Base64 and used for verification.
                // Otherwise verification falls back to the local signing certificate, loading it
                // if needed.
                if (!string.IsNullOrEmpty(cert_PublicKeyContext))
                {
                    verifyCert = (CertificateXClass)m_certs.CreateCertificateBase64(cert_PublicKeyContext);
                }
                else
                {
                    if (null == m_certSign)
                        LoadSignCertificate();
                    verifyCert = m_certSign;
                }

                // The verifier result is compared by its string form. "1" maps to SEAL_RESULT_OK,
                // any other value returns the string "1", and an exception returns an empty
                // string, giving callers three distinguishable outcomes.
                if (verifyCert.PKCS1Verify(plainOrHash, plain_SignatureResult).ToString() == "1")
                    return Constant.SEAL_RESULT_OK;
                else
                    return "1";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:签名验证失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string plain_SignatureResult, string cert_Subject, string plain)
        {
            return "1";
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate on demand. If it stays null, the property
                // access below throws and an empty string is returned.
                if (null == m_certKey)
                    LoadEncryptCertificate();

                return m_certKey.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:获取加密证书失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }

        }

        #region 加解密

        /// <summary>
        /// 对称加密密钥
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sk_SymmKey, string cert_Path)
        {

            List<string> lstStr = new List<string>();
            // Cuts the key into 100-character pieces. For length 250, the loop takes [0,100) and
            // [100,200); then i is 2, and because 200 < 250 the last 50 characters are added. For
            // length 200 the remainder check fails and exactly two pieces result. Keys of 100
            // characters or fewer stay as one piece.
            if (sk_SymmKey.Length > 100)
            {
                string str = "";
                int i;
                for (i = 0; i < sk_SymmKey.Length / 100; i++)
                {
                    str = sk_SymmKey.Substring(i * 100, 100);
                    lstStr.Add(str);
                }
                if (i * 100 < sk_SymmKey.Length)
                {
                    str = sk_SymmKey.Substring(i * 100, sk_SymmKey.Length - i * 100);
                    lstStr.Add(str);
                }
            }
            else
            {
                lstStr.Add(sk_SymmKey);
            }

            string m_key = "";

            // When cert_Path names an existing file, the certificate in that file is used.
            // Otherwise the encryption certificate from the token is loaded.
            if (File.Exists(cert_Path))
            {
                try
                {
                    ShowLog("文件加密");
                    // Strips the PEM header, the footer and all line breaks so that only the
                    // Base64 body reaches CreateCertificateBase64. CRLF pairs are removed first,
                    // then any lone CR and LF.
                    string certValue = File.ReadAllText(cert_Path).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    certValue = certValue.Replace("\r", "");
                    certValue = certValue.Replace("\n", "");

                    // The shared collection serves only as a certificate factory here. If CAInit
                    // has not run, it is null and the catch returns an empty string.
                    CertificateXClass fileCert = (CertificateXClass)m_certs.CreateCertificateBase64(certValue);

                    foreach (string str in lstStr)
                    {
                        // Each piece is encrypted separately and followed by the separator, so
                        // three pieces become "c1ㄨc2ㄨc3" once the trailing separator is trimmed.
                        // GetDecryptSK splits on the same character, so both methods must change
                        // together.
                        m_key = m_key + fileCert.PublicEncrypt(str) + "ㄨ";
                    }

                    m_key = m_key.TrimEnd('ㄨ');

                    return m_key;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "华信:GetEncryptSK_FromCertFile对称加密密钥失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("自动加密");
                    // Reloads on every call, even when m_certKey is already set, so a token
                    // holding several certificates can prompt each time. The return value is
                    // ignored, so after a failed load m_certKey keeps whatever value it had
                    // before.
                    LoadEncryptCertificate();
                    foreach (string str in lstStr)
                    {
                        m_key = m_key + m_certKey.PublicEncrypt(str) + "ㄨ";
                    }

                    return m_key.TrimEnd('ㄨ');
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "华信:GetEncryptSK获取对称加密密钥失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 获取对称解密密钥
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sk_SymmKeyCiphertext)
        {
            string DecodeStr = "";
            string resultStr = "";
            Byte[] outputb = null;
            try
            {
                // Reloads the encryption certificate before decrypting, in the same way as
                // GetEncryptSK.
                LoadEncryptCertificate();
                // StringSplitOptions.None keeps empty segments, so every segment between
                // separators goes through PrivateDecrypt.
                string[] strArray = sk_SymmKeyCiphertext.Split(new string[] { "ㄨ" }, StringSplitOptions.None);
                foreach (string str in strArray)
                {
                    // The output of PrivateDecrypt is treated as Base64. An empty result aborts
                    // the whole key with "", discarding any pieces already decoded.
                    DecodeStr = m_certKey.PrivateDecrypt(str);
                    if (DecodeStr == "")
                    {
                        return "";
                    }
                    outputb = Convert.FromBase64String(DecodeStr);


                    if (outputb != null && outputb.Length > 0)
                    {
                        // The decoded bytes of each piece are read as UTF-8 and concatenated in
                        // order, rebuilding the text that GetEncryptSK split. A piece that decodes
                        // to zero bytes adds nothing.
                        resultStr += System.Text.Encoding.UTF8.GetString(outputb);
                    }
                }
                return resultStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:GetDecryptSK获取对称解密密钥失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }


        #endregion


        #endregion

        #region 客户端CA对象创建脚本管理方法

        /// <summary>
        /// 控件js
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds three script blocks as HTML text. The issuer and the prog ID are inserted
            // directly between double quotes inside the JavaScript.
            StringBuilder sbJs = new StringBuilder();
            string signProgId = System.Configuration.ConfigurationManager.AppSettings["AlvorioCASignProgId"];
            string benfenghang = GetIssuer();
            if (string.IsNullOrEmpty(signProgId))
            {
                signProgId = "iWebAuth2.iWebAuth";
            }
            //JS方式加载控件
            sbJs.AppendLine("<script for=\"hebsaca\"  event=\"OnIWebAuthNotAvailableEvent\">");
            sbJs.AppendLine("document.getElementById('iWebAuth2Client').type = 'application/x-iawout-plugin';");
            sbJs.AppendLine("iWebAuth2Client.SetIssuer(\"" + benfenghang + "\");");
            sbJs.AppendLine("window.location.reload(); ");
            sbJs.AppendLine("</script>");

            sbJs.AppendLine("<script for=\"hebsaca\"  event=\"onIWebAuthPropertyChange\">");
            sbJs.AppendLine("document.getElementById('iWebAuth2Client').ChangeProperty(\"" + benfenghang + "\");");
            sbJs.AppendLine("</script>");

            sbJs.AppendLine("<script>");
            // Looks up iWebAuth2Client as soon as the block runs, so the markup from EpClientObj
            // must already be in the page. The element is then renamed with the prog ID appended
            // to its id.
            sbJs.AppendLine("document.getElementById('iWebAuth2Client').id='iWebAuth2Client" + signProgId + "';");
            // Creates a zero-sized object element with the fixed classid and the id "<progId>_atl"
            // and appends it to the body. With the default prog ID, the id is
            // "iWebAuth2.iWebAuth_atl".
            sbJs.AppendLine("var EpClientAtl = document.createElement(\"object\");");
            sbJs.AppendLine("EpClientAtl.id = \"" + signProgId + "_atl" + "\";");
            sbJs.AppendLine("EpClientAtl.classid = \"clsid:bd086a89-a6dc-4e53-97a9-fda4998ed9ac\";");
            sbJs.AppendLine("EpClientAtl.style.left = 0;");
            sbJs.AppendLine("EpClientAtl.style.top = 0;");
            sbJs.AppendLine("EpClientAtl.style.width = 0;");
            sbJs.AppendLine("EpClientAtl.style.height = 0;");
            sbJs.AppendLine("document.body.appendChild(EpClientAtl);");
            sbJs.AppendLine("</script>");

            return sbJs;
        }


        /// <summary>
        /// 控件obj
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();

            // Emits the object element that EpClientJS looks up by the id iWebAuth2Client.
            sbObj.AppendLine("<object id=\"iWebAuth2Client\" type = \"application/ov-iawout-plugin\">");
            sbObj.AppendLine("<param name=\"onload\" value=\"setupPlugin\">");
            sbObj.AppendLine("</object>");

            return sbObj;
        }


        /// <summary>
        /// JS初始化插件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }


        #endregion

        #region 客户端CA服务器端安装文件引用

        /// <summary>
        /// 获取CA客户端组件文件名
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the fixed string "P10" as the certificate type.
            return "P10";
        }

        /// <summary>
        /// 获取硬件终端序列号！（设备号）
        /// 获取硬件的唯一编码
        /// 得到设备唯一编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {

            HSICCERTXLib.CertXClass m_certx = null;
            try
            {
                // Creates a new COM object on each call and returns the serial read with argument
                // 0, converted to a string.
                m_certx = new HSICCERTXLib.CertXClass();
                return m_certx.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:GetDevSN获取设备号失败!\n" + e.Message + Environment.NewLine + e.StackTrace);

                // Logs the error and rethrows it, unlike most members here, which return an empty
                // value on failure. Callers must handle the exception.
                throw e;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 得到设备唯一编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string licStr)
        {
            AxOCXTOCHENLib.AxOcxToChen tcWebOCX = null;
            try
            {
                // The ActiveX control is hosted by adding it to a new Form between BeginInit and
                // EndInit, so it is sited before any of its methods are called.
                tcWebOCX = new AxOCXTOCHENLib.AxOcxToChen();
                tcWebOCX.BeginInit();
                Form frmn = new Form();
                frmn.Controls.Add(tcWebOCX);

                tcWebOCX.EndInit();
                // The license string is registered before ReadSerial(4) is called. A null serial
                // is returned as "".
                tcWebOCX.XSAddAboutLicense(licStr);
                string m = tcWebOCX.ReadSerial(4);
                tcWebOCX.Dispose();
                if (null == m)
                    m = "";
                return m;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:GetDeviceNumWithLic获取设备号失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                throw e;
            }
            finally
            {
            }
        }



        /// <summary>
        /// 是否需要PC过root检查功能
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// 检查证书口令
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();

                // Uses the same Form-hosting pattern as GetDeviceNumWithLic before the control is
                // called.
                Form frm = new Form();
                axDocEdit.BeginInit();
                frm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Returns 1 when the control reports 1, 0 for any other result, and 2 when an
                // exception is thrown, so callers can tell a wrong PIN apart from a failure.
                if (1 == axDocEdit.CheckUserPin(28, pwd, ""))
                {

                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "华信:CheckUserPin检查证书口令失败!\n" + e.Message + Environment.NewLine + e.StackTrace);
                return 2;
            }
        }


        /// <summary>
        /// 证书类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取是否经过CRL证书验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Always returns SEAL_RESULT_OK.
            return Constant.SEAL_RESULT_OK;
        }


        /// <summary>
        /// T_SignInfo
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three entries: the signing algorithm names plus a value stored under
            // Constant.SE_DEV_PRODUCT_SN__MY. Dictionary.Add throws on a duplicate key, so any new
            // entry needs a distinct key.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Sign_AlgName", "RSA");
            dict.Add("Sign_SecManAlgName", "SHA1WITHRSA");
            dict.Add(Constant.SE_DEV_PRODUCT_SN__MY, "3.3.2");
            return dict;
        }


        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>	 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateAuthorityProvider2()
        {
            // Two empty strings. GetProgID returns this same array instance, so any change a
            // caller makes to it is seen by later callers.
            m_progIDs = new string[] { "", "" };
        }
        #endregion

    }
}
