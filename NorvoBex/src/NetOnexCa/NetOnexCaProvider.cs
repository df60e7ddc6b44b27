/*
 * Wraps a NetONEX certificate component as a NorvoBex.CommonCA provider. It loads certificate
 * collections filtered by key usage, signs and verifies PKCS1 data, seals and opens digital
 * envelopes, and emits the HTML and script that embed the client controls. CertInit loads both
 * certificates into the m_cert and mEncrypt fields. The certificate-information getters then read
 * m_cert, so they return empty strings until a load has succeeded. SignData and the store branch
 * of GetEncryptSK share a PIN cached in UserPinNumber and ask the user for it only while the cache
 * is empty. The certificate and crypto methods catch exceptions, write them through WriteLog and
 * return "", "False" or 0 instead of throwing.
 */
using CaProviderBase = NorvoBex.CommonCA;
using PinDialogs;
using NetONEX;
using static NorvoBex.CABase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NetOnexCa
{
    /// <summary>
    /// The certificate fields and the cached PIN are shared by all calls on one instance, and no
    /// member here locks or synchronizes access to them.
    /// </summary>
    internal class NetOnexCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// ProgID
        /// </summary>
        string[] ProgID = { "", "" };

        #region 全局变量

        /// <summary>
        /// Holds the signing certificate chosen by LoadSigningCertificate and is null until that
        /// runs. Until then GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and
        /// GetCertConext fall into their catch blocks and return "".
        /// </summary>
        ICertificateX m_cert = null;
        /// <summary>
        /// Holds the encryption certificate. LoadEncryptionCertificate sets it, and GetEncryptSK's
        /// store branch and GetDecryptSK overwrite it, so GetCertEncrypt returns whichever of these
        /// ran last.
        /// </summary>
        ICertificateX mEncrypt = null;

        /// <summary>
        /// Each method that needs Base64 work creates a fresh instance just before using it, so no
        /// method depends on an earlier one having set this field.
        /// </summary>
        Base64XClass objBase64 = null;
        /// <summary>
        /// 证书密码
        /// </summary>
        string UserPinNumber = "";
        #endregion

        #region 加载证书
        /// <summary>
        /// Fills m_cert from a collection filtered to signing key usage. When Load reports exactly
        /// one certificate, that certificate is taken with no prompt. With zero or several, the
        /// selection dialog decides, so an empty collection still opens the dialog rather than
        /// failing here.
        /// </summary>
        public void LoadSigningCertificate()
        {
            CertificateCollectionXClass mCertCollection = new CertificateCollectionXClass();

            mCertCollection.CF_KeyUsage = 32;//创建的集合是签名证书集合
            mCertCollection.CryptoInterface = 3;//主动式
            // The count returned by Load is the only thing used to choose between the silent pick
            // and the dialog.
            int certCount = mCertCollection.Load();//加载签名证书

            if (certCount == 1)
            {
                m_cert = mCertCollection.GetAt(0);
            }
            else
            {
                m_cert = mCertCollection.SelectCertificateDialog();//让用户选择签名证书
                // Quiet is set only on a certificate chosen through the dialog; one taken through
                // GetAt(0) keeps whatever Quiet value it came with.
                m_cert.Quiet = 1;//不显示文件头信息
            }
        }

        /// <summary>
        /// Same flow as LoadSigningCertificate, but it uses the encryption key-usage filter and
        /// stores the result in mEncrypt. GetEncryptSK repeats this logic inline instead of calling
        /// this method.
        /// </summary>
        public void LoadEncryptionCertificate()
        {
            CertificateCollectionXClass mCertCollection = new CertificateCollectionXClass();

            mCertCollection.CF_KeyUsage = 16;//创建的集合是加密证书集合
            mCertCollection.CryptoInterface = 3;//主动式
            int certCount = mCertCollection.Load();//加载加密证书

            if (certCount == 1)
            {
                mEncrypt = mCertCollection.GetAt(0);
            }
            else
            {
                mEncrypt = mCertCollection.SelectCertificateDialog();//让用户选择加密证书
                mEncrypt.Quiet = 1;//不显示文件头信息
            }
        }
        #endregion

        #region 证书入口
        /// <summary>
        /// 获取CA TYPE
        /// </summary>
        public override int CAType()
        {
            // Returns the same constant on every call; nothing in this class reads it.
            return 74;
        }

        /// <summary>
        /// 获取ProgID
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see; both entries start as empty strings.
            return ProgID;
        }

        /// <summary>
        /// 初始化CA环境
        /// </summary>
        public override int CAInit(int cryptFlag)
        {
            // Nothing is set up and cryptFlag is not read, so success (1) is reported
            // unconditionally; certificates are only loaded later by CertInit.
            try
            {
                return 1;//成功：1；失败：0
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "环境初始化异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA环境
        /// </summary>
        public override void CAClose()
        {
            // After these fields are nulled, the certificate getters fall into their catch blocks
            // and return "". UserPinNumber is not reset here, so a PIN entered before closing is
            // still reused after the next CertInit.
            m_cert = null;
            mEncrypt = null;
            objBase64 = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="cryptoFlag">密码学标识</param>
        /// <param name="Attribute">附加信息</param>
        /// <param name="CertType">证书类型</param>
        /// <returns>1:成功 0：失败</returns>
        public override int CertInit(int cryptoFlag, string Attribute, string CertType)
        {
            // cryptoFlag, Attribute and CertType are not read. The signing certificate is loaded
            // before the encryption one, so if the encryption load throws, m_cert is already set
            // while the method still returns 0.
            try
            {
                LoadSigningCertificate();//加载签名证书
                LoadEncryptionCertificate();
                return 1;//成功返回1 失败返回0
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "证书初始化异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 证书信息
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // With m_cert null this access throws and the catch returns "".
                return m_cert.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书序列号异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书所在单位的名称</returns>
        public override string GetCertUnitName()
        {
            // Takes the last comma-separated part of the subject and returns the text after its
            // first '='. Example: "CN=Test,O=Unit" splits into "CN=Test" and "O=Unit"; the last
            // part splits on '=' into "O" and "Unit", so "Unit" is returned. Only index 1 is kept,
            // so a value containing '=' is cut at that sign, and a last part with no '=' throws
            // and yields "".
            string k = "";
            try
            {
                k = m_cert.Subject;
                string[] strAttr = k.Split(',');
                k = strAttr[strAttr.Length - 1];
                k = k.Split('=')[1].ToString();
                return k;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书单位名称异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书过期时间，日期格式：2021-08-01</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The component's string is returned unchanged, without parsing or reformatting.
                return m_cert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书有效期异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的DN
        /// </summary>
        /// <param name="DnType">Dn类型</param>
        /// <returns>证书的DN</returns>
        public override string GetCertDN(string DnType)
        {
            try
            {
                // DnType is not read; the issuer name of the signing certificate is returned for
                // every DnType value.
                return m_cert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书DN异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns>证书内容Base64编码</returns>
        public override string GetCertConext()
        {
            try
            {
                // Content of the signing certificate; GetCertEncrypt returns the same property for
                // the encryption certificate.
                return m_cert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书内容异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region PKCS1
        /// <summary>
        /// Produces a PKCS1 signature of InData with the signing certificate. The PIN dialog
        /// appears only while UserPinNumber is empty, and after that the cached PIN is applied on
        /// each call. Any exception clears the cache, so the next call asks again, and "" is
        /// returned. signatureFlag is not read.
        /// </summary>
        public override string SignData(string InData, short signatureFlag)
        {
            try
            {
                // The signing certificate is reloaded on every call.
                LoadSigningCertificate();
                if (UserPinNumber == "")
                {
                    PinEntryDialog frm = new PinEntryDialog();
                    frm.ShowDialog();
                    UserPinNumber = frm.ReturnPassWord();
                }
                // The PIN is assigned after the reload above, because that reload may hand back a
                // different certificate object than the previous call used.
                m_cert.UserPIN = UserPinNumber;
                return m_cert.PKCS1String(InData).ToString();
            }
            catch (Exception ex)
            {
                // Clearing the cache here means the next SignData shows the PIN dialog again.
                UserPinNumber = "";

                WriteLog(LogLevel.Error, "签名异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + "参数：" + InData);
                return "";
            }
        }

        /// <summary>
        /// PKCS1验证
        /// </summary>
        /// <param name="SignData">the digital signature bytes</param>
        /// <param name="Cert">用于验签的证书</param>
        /// <param name="SourceData">签名值对应的原文</param>
        /// <param name="cryptFlag">密钥算法</param>
        /// <param name="interFlag">证书类型,</param>
        /// <param name="signatureFlag">签名的数据摘要算法</param>
        /// <param name="encode">编码方式</param>
        /// <returns>返回验证结果,包括:True:验证通过,False:验证不通过; 验证错误:错误号:错误原因:字符串</returns>
        public override string DataVerify(string SignData, string Cert, string SourceData, short cryptFlag, string interFlag, short signatureFlag, short encode)
        {
            // Builds a certificate from the Base64 text in Cert and checks the signature over
            // SourceData. A PKCS1Verify result of 0 gives "True" and any other value gives
            // "False". A certificate that cannot be parsed, or any other exception, also gives
            // "False", so callers cannot tell a bad signature from bad input. cryptFlag,
            // interFlag, signatureFlag and encode are not read.
            try { 
            CertificateCollectionXClass oObjectCol;
            oObjectCol = new CertificateCollectionXClass();
            ICertificateX verifyCert = oObjectCol.CreateCertificateBase64(Cert);//将公钥生成证书对象
            objBase64 = new Base64XClass();
            // SignData goes through EncodeString before verification, while SourceData is passed
            // as given.
            int result = verifyCert.PKCS1Verify(SourceData, objBase64.EncodeString(SignData));//验证签名
            if (result == 0)
            {
                return "True";
            }
            else
            {
                return "False";
            }
            }
            catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "验签异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + "参数：" + SignData +"," + Cert + "," + SourceData);
                return "False";
            }
        }
        #endregion

        #region PKCS7验证

        /// <summary>
        /// 对数据进行PKCS7证书签名(服务器验签)
        /// </summary>
        /// <param name="cert">用于验签的证书</param>
        /// <param name="signData">需要验证的签名值</param>
        /// <param name="sourceData">签名值对应的原文</param>
        /// <returns>返回验证结果,包括:True:验证通过,False:验证不通过; 验证错误:错误号:错误原因:字符串</returns>
        public override string DataVerifyOnServer(string cert, string signData, string sourceData)
        {
            // Returns "False" for every input without looking at the certificate or data.
            return "False";
        }

        #endregion

        #region 加解密

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>证书数据Base64编码</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // mEncrypt is null until CertInit, GetEncryptSK or GetDecryptSK sets it; a null
                // access lands in the catch and returns "".
                return mEncrypt.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取加密证书异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 导出证书加密的消息数字信封
        /// </summary>
        /// <param name="InData">需要加密的数据</param>
        /// <param name="encryptKeyPath">加密的密钥</param>
        /// <returns>加密后的消息数字信封信息</returns>
        public override string GetEncryptSK(string InData, string encryptKeyPath)
        {
            // Seals InData in a digital envelope for one of two recipients. When encryptKeyPath
            // names an existing file, the certificate text in that file is used; otherwise an
            // encryption certificate is chosen from the loaded collection. Both paths run InData
            // through EncodeString before EnvSeal, and GetDecryptSK mirrors this with DecodeString
            // after EnvOpen.
            string EnvString = "";

            // A null, empty or missing path makes File.Exists return false, which selects the
            // store branch instead of throwing.
            if (File.Exists(encryptKeyPath))
            {
                ///使用encryptKeyPath加密
                ShowLog("使用encryptKeyPath加密");
                // This read sits outside the try below, so an unreadable file throws to the caller
                // instead of returning "". Stripping CR and LF leaves the Base64 body on one line.
                string encrypt = System.IO.File.ReadAllText(encryptKeyPath).Replace("\n", "").Replace("\r", "");//去掉证书中的换行符
                // Removing the two armor lines leaves only the certificate body for
                // CreateCertificateBase64; any other text in the file is kept.
                encrypt = encrypt.Replace("-----BEGIN ALVORIO SEAL-----", "");//字符串替换
                encrypt = encrypt.Replace("-----END ALVORIO SEAL-----", "");
                try
                {
                    objBase64 = new Base64XClass();
                    CertificateCollectionXClass oObjectCol = new CertificateCollectionXClass();
                    // This certificate comes from the file and is not stored in mEncrypt, so
                    // GetCertEncrypt keeps returning the previously selected one; no PIN is set on
                    // this path.
                    ICertificateX fileCert = oObjectCol.CreateCertificateBase64(encrypt);
                    EnvString = fileCert.EnvSeal(objBase64.EncodeString(InData));//用公钥i检查证书加密
                    return EnvString;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "使用encryptKeyPath加密异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ///使用加密方证书加密
                ShowLog("使用加密方证书加密");
                // Repeats LoadEncryptionCertificate's selection inline, then applies the cached
                // PIN the same way SignData does. Unlike SignData, a failure here leaves
                // UserPinNumber unchanged.
                try
                {
                    CertificateCollectionXClass oObjectCol = new CertificateCollectionXClass();
                    objBase64 = new Base64XClass();
                    oObjectCol.CF_KeyUsage = 16;//创建的集合是加密证书集合
                    oObjectCol.CryptoInterface = 3;//主动式
                    int certCount;
                    certCount = oObjectCol.Load();//加载加密证书
                    if (certCount == 1)//集合中只有一张证书
                    {
                        mEncrypt = oObjectCol.GetAt(0);
                    }
                    else
                    {
                        mEncrypt = oObjectCol.SelectCertificateDialog();//让用户选择加密证书
                        mEncrypt.Quiet = 1;//不显示文件头信息
                    }
                    if (UserPinNumber == "")
                    {
                        PinEntryDialog frm = new PinEntryDialog();
                        frm.ShowDialog();
                        UserPinNumber = frm.ReturnPassWord();
                    }
                    mEncrypt.UserPIN = UserPinNumber;
                    EnvString = mEncrypt.EnvSeal(objBase64.EncodeString(InData));//用公钥i检查证书加密
                    return EnvString;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "使用加密方证书加密异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 导入解密私钥，对加密的消息数字信封进行解密
        /// </summary>
        /// <param name="inData">已经加密的数据</param>
        /// <returns>解密后的非加密数据</returns>
        public override string GetDecryptSK(string inData)
        {
            // Opens an envelope produced by EnvSeal. The selection dialog is shown on every call,
            // even when the collection holds one certificate, because the count from Load is not
            // checked. The chosen certificate replaces mEncrypt, and no PIN is assigned before
            // EnvOpen. The opened text goes through DecodeString, reversing the EncodeString
            // applied in GetEncryptSK.
            try
            {
                CertificateCollectionXClass signCerts = new CertificateCollectionXClass();
                objBase64 = new Base64XClass();
                signCerts.CF_KeyUsage = 16;
                signCerts.CryptoInterface = 3;
                signCerts.Load();
                mEncrypt = signCerts.SelectCertificateDialog();//让用户选择加密证书
                mEncrypt.Quiet = 1;//不显示文件头信息

                string outResult = mEncrypt.EnvOpen(inData);//用私钥解密加密数据

                return objBase64.DecodeString(outResult);//返回明文
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "解密异常 \n" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 客户端
        /// <summary>
        /// Returns an empty builder; this provider adds no script for this entry point.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder stb = new StringBuilder();
            return stb;
        }

        /// <summary>
        /// 返回Javascript主要方法组
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches start with the same iEditor object tag and onCertSelChage handler.
            // Only when UseCustomLayOut is false are the password, signature-check, second-control
            // and keyword-area scripts appended after it.
            StringBuilder stb = new StringBuilder();
            if (UseCustomLayOut)
            {
                stb.AppendLine("<object id=\"iEditor\" name=\"SignSeal\" align=\"baseline\" border=\"0\" classid=\"CLSID:E818569D-218D-43A3-90B8-9150AA279353\">");
                stb.AppendLine("<param name=\"_Version\" value=\"65536\">");
                stb.AppendLine("<param name=\"_ExtentX\" value=\"10372\">");
                stb.AppendLine("<param name=\"_ExtentY\" value=\"873\">");
                stb.AppendLine("<param name=\"_StockProps\" value=\"0\">");
                stb.AppendLine("<param name=\"Enabled\" value=\"-1\">");
                stb.AppendLine("<param name=\"BorderColor\" value=\"4160749568\">");
                stb.AppendLine("<param name=\"BackColor\" value=\"4160749568\">");
                stb.AppendLine("<param name=\"ForeColor\" value=\"4160749568\">");
                stb.AppendLine("<PARAM NAME=\"Encode\" VALUE=\"GB2312\">");
                stb.AppendLine("<PARAM NAME=\"_cx\" VALUE=\"10372\">");
                stb.AppendLine("<PARAM NAME=\"_cy\" VALUE=\"873\">");
                stb.AppendLine("<PARAM NAME=\"UserPassword\" value=\"123\">");
                stb.AppendLine("</object>");
                stb.AppendLine("<script event=\"onCertSelChage(a)\" for =\"iEditor\">");
                stb.AppendLine("{");
                stb.AppendLine("    return a");
                stb.AppendLine("}");
                stb.AppendLine("</script>");
            }
            else
            {
                stb.AppendLine("<object id=\"iEditor\" name=\"SignSeal\" align=\"baseline\" border=\"0\" classid=\"CLSID:E818569D-218D-43A3-90B8-9150AA279353\">");
                stb.AppendLine("<param name=\"_Version\" value=\"65536\">");
                stb.AppendLine("<param name=\"_ExtentX\" value=\"10372\">");
                stb.AppendLine("<param name=\"_ExtentY\" value=\"873\">");
                stb.AppendLine("<param name=\"_StockProps\" value=\"0\">");
                stb.AppendLine("<param name=\"Enabled\" value=\"-1\">");
                stb.AppendLine("<param name=\"BorderColor\" value=\"4160749568\">");
                stb.AppendLine("<param name=\"BackColor\" value=\"4160749568\">");
                stb.AppendLine("<param name=\"ForeColor\" value=\"4160749568\">");
                stb.AppendLine("<PARAM NAME=\"Encode\" VALUE=\"GB2312\">");
                stb.AppendLine("<PARAM NAME=\"_cx\" VALUE=\"10372\">");
                stb.AppendLine("<PARAM NAME=\"_cy\" VALUE=\"873\">");
                stb.AppendLine("<PARAM NAME=\"UserPassword\" value=\"123\">");
                stb.AppendLine("</object>");
                stb.AppendLine("<script event=\"onCertSelChage(a)\" for =\"iEditor\">");
                stb.AppendLine("{");
                stb.AppendLine("    return a");
                stb.AppendLine("}");
                stb.AppendLine("</script>");
                // Zero-size helper object; the script below reads its CAGetPassword property and
                // calls its SignatureExist method.
                stb.AppendLine("<object classid='clsid:96723AA0-76F6-4AF0-95AA-EA45718150A3' id='GetWord' width='0px' height='0px'></object>");
                stb.AppendLine("<script type=\"text/javascript\">");
                stb.AppendLine("var pass=GetWord.CAGetPassword;");
                // The password is forwarded to iEditor only when it is longer than one character,
                // so an empty or one-character result leaves the token password unset.
                stb.AppendLine("if(pass.length>1){");
                stb.AppendLine("document.getElementById('iEditor').SetTokenPassword(pass);}");
                stb.AppendLine("var isSigned=GetWord.SignatureExist('map_seal',0)");
                stb.AppendLine("if(isSigned>0){");
                // When SignatureExist returns a positive value, openold is called on iEditor after
                // a 500 ms timeout; LoadFile makes the same call without a delay.
                stb.AppendLine("setTimeout('document.getElementById(\"iEditor\").openold(window.src)',500);");
                stb.AppendLine("}");
                stb.AppendLine("function LoadFile(){");
                stb.AppendLine("document.getElementById(\"iEditor\").openold(window.src);};");
                stb.AppendLine("function setSeal(){");
                stb.AppendLine("alert('')");
                stb.AppendLine("};");
                // Assigns a mouse-over handler to iEditor that sets event.returnValue to false.
                stb.AppendLine("document.iEditor.onmouseover=MouseOver;");
                stb.AppendLine("function MouseOver(){");
                stb.AppendLine("event.returnValue=false;");
                stb.AppendLine("}");
                // Declares page-level variables as empty strings; nothing emitted by this method
                // assigns them afterwards.
                stb.AppendLine("var electronic_material_seq=\"\";");
                stb.AppendLine("var electronic_material_md5=\"\";");
                stb.AppendLine("var electronic_material_verifystr=\"\";");
                stb.AppendLine("var loginUID = \"\";");
                stb.AppendLine("</script>");
                stb.AppendLine("<script type=\"text/javascript\">");
                // The second control, iSeal1, is written through document.write while the page
                // loads rather than emitted as static markup. Its onCertSelChage handler reveals
                // the keywordsArea div before returning its argument.
                stb.AppendLine("document.write(\"<object id='iSeal1' name='SignSeal' classid='clsid:E9BEADCF-56FC-4214-B37B-074DCEE610BE'>\");");
                stb.AppendLine("document.write(\"<param name='_Version' value='65536'>\");");
                stb.AppendLine("document.write(\"<param name='_ExtentX' value='10372'>\");");
                stb.AppendLine("document.write(\"<param name='_ExtentY' value='873'>\");");
                stb.AppendLine("document.write(\"<param name='_StockProps' value='0'>\");");
                stb.AppendLine("document.write(\"<param name='Enabled' value='-1'>\");");
                stb.AppendLine("document.write(\"<param name='BorderColor' value='4160749568'>\");");
                stb.AppendLine("document.write(\"<param name='BackColor' value='4160749568'>\");");
                stb.AppendLine("document.write(\"<param name='ForeColor' value='4160749568'>\");");
                stb.AppendLine("document.write(\"<param name='Encode' value='GB2312'>\");");
                stb.AppendLine("document.write(\"<param name='_cx' value='10372'>\");");
                stb.AppendLine("document.write(\"<param name='_cy' value='873'>\");");
                stb.AppendLine("document.write(\"<param name='UserPassword' value='123'>\");");
                stb.AppendLine("document.write(\"<param name='Seal' value='Cfca_Cert.es'>\");");
                stb.AppendLine("document.write(\"</object>\");");
                stb.AppendLine("document.write(\"<script event='onCertSelChage(a)' for ='iSeal1'>\");");
                stb.AppendLine("document.write(\"{document.getElementById('keywordsArea').style.display='';return a;}\");");
                stb.AppendLine("document.write(\"</script>\");");
                // The div starts hidden and is shown only by the iSeal1 handler above.
                stb.AppendLine("document.write(\"<div align='center' id='keywordsArea' style='display:none;'>AA</div>\");");
            }
            return stb;
        }

        /// <summary>
        /// 客户端对象
        /// </summary>
        /// <returns>客户端Object标签</returns>
        public override StringBuilder EpClientObj()
        {
            // Emits a script that picks the control size when the page loads. A screen wider than
            // it is tall gets the landscape extents; otherwise the smaller portrait values are
            // written. Both variants carry the same class id, the same remaining parameters and
            // the same onCertSelChage handler.
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("<script type=\"text/javascript\">");
            stb.AppendLine("  var width=screen.width;");
            stb.AppendLine(" var height=screen.height;");
            // parseInt on both values keeps the comparison numeric; equal width and height fall
            // into the else branch.
            stb.AppendLine("if(parseInt(width)>parseInt(height)){");
            stb.AppendLine("document.write(\"<object id='iEditor' name='SignSeal' align='baseline' border='0' classid='CLSID:E818569D-218D-43A3-90B8-9150AA279353'>\");");
            stb.AppendLine("document.write(\"<param name='_Version' value='65536'>\");");
            stb.AppendLine("document.write(\"<param name='_ExtentX' value='10372'>\");");
            stb.AppendLine("document.write(\"<param name='_ExtentY' value='600'>\");");
            stb.AppendLine("document.write(\"<param name='_StockProps' value='0'>\");");
            stb.AppendLine("document.write(\"<param name='Enabled' value='-1'>\");");
            stb.AppendLine("document.write(\"<param name='BorderColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<param name='BackColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<param name='ForeColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='Encode' VALUE='GB2312'</PARAM>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='_cx' VALUE='73075'</PARAM>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='_cy' VALUE='600'</PARAM>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='UserPassword' value='123'</PARAM>\");");
            stb.AppendLine("document.write(\"</OBJECT>\");");
            stb.AppendLine("document.write(\"<script event='onCertSelChage(a)' for ='iEditor'>\");");
            stb.AppendLine("document.write(\"{return a}\");");
            stb.AppendLine("document.write(\"</script>\");");
            stb.AppendLine("}else{");
            stb.AppendLine("document.write(\"<object id='iEditor' name='SignSeal' align='baseline' border='0' classid='CLSID:E818569D-218D-43A3-90B8-9150AA279353'>\");");
            stb.AppendLine("document.write(\"<param name='_Version' value='65536'>\");");
            stb.AppendLine("document.write(\"<param name='_ExtentX' value='100'>\");");
            stb.AppendLine("document.write(\"<param name='_ExtentY' value='6'>\");");
            stb.AppendLine("document.write(\"<param name='_StockProps' value='0'>\");");
            stb.AppendLine("document.write(\"<param name='Enabled' value='-1'>\");");
            stb.AppendLine("document.write(\"<param name='BorderColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<param name='BackColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<param name='ForeColor' value='4160749568'>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='Encode' VALUE='GB2312'>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='_cx' VALUE='863'>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='_cy' VALUE='140'>\");");
            stb.AppendLine("document.write(\"<PARAM NAME='UserPassword' value='123'>\");");
            stb.AppendLine("document.write(\"</OBJECT>\");");
            stb.AppendLine("document.write(\"<script event='onCertSelChage(a)' for ='iEditor'>\");");
            stb.AppendLine("document.write(\"{return a}\");");
            stb.AppendLine("document.write(\"</script>\");");
            stb.AppendLine("}");
            stb.AppendLine("</script>");
            return stb;
        }


        /// <summary>
        /// 客户端对象AXD名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty string on every call.
            return "";
        }


        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed type key, returned unchanged on every call.
            return "jxsca_e0698";
        }
        #endregion

        #region CheckUserPassword 口令验证


        /// <summary>
        /// 检查保护口令
        /// </summary>
        /// <param name="UserPinNumber">证书保护口令</param>
        /// <returns>返回1，保护口令验证通过</returns>
        public override int CheckUserPin(string UserPinNumber)
        {
            // Returns 2 for every input without checking anything. The parameter shadows the
            // UserPinNumber field, which is left untouched.
            return 2;
        }
        #endregion

        #region 获取证书类型


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>返回证书类型</returns>
        public override int GetCerType()
        {
            // Returns the constant 1 on every call.
            return 1;
        }
        #endregion

        #region 获取签名信息

        /// <summary>
        /// Maps display names from EpSignSPBase to client control file names, one entry per product
        /// id listed. Dictionary.Add throws on a duplicate key, so two ids yielding the same name
        /// would make this method throw. A new dictionary is built on each call, so callers can
        /// modify the result freely.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(EpSignSPBase.GetEPSignSPName((int)EpSignSPBase.SPProductId.iSignature_PDF_API), "Alvorio.ca.plugs.pdfseal.ocx");
            dic.Add(EpSignSPBase.GetEPSignSPName((int)EpSignSPBase.SPProductId.玉行), "Alvorio.ca.plugs.seal.ocx");
            dic.Add(EpSignSPBase.GetEPSignSPName((int)EpSignSPBase.SPProductId.天威诚信个人私有桌面), "Alvorio.ca.plugs.tws.v2.desktop.ocx");
            return dic;
        }

        #endregion
    }
}
