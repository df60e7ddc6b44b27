/*
 * Wraps NetONEX certificate objects behind the CommonCA contract. It loads a signing certificate
 * (key usage 0x20) and an encryption certificate (key usage 0x10) through crypto interface 3. It
 * then reads their serial number, subject name, issuer, validity and content, makes and checks
 * PKCS#1 signatures, and seals or opens envelopes. CertInit fills the Signcrtx and Encrycrtx
 * fields that the getters read; SignData, GetEncryptSK and GetDecryptSK reload their certificate
 * themselves. A PIN typed into frmPassWord is cached in the pin field and shared by signing and
 * decryption until one of them fails. The Ep* methods emit HTML and JavaScript that repeat the
 * same certificate logic in the browser.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Security;
using System.Net.Sockets;
using System.Web;


namespace NorvoBex.JSSQCA
{
    /// <summary>
    /// One instance holds the loaded certificates and the cached PIN, so every call on the same
    /// instance shares that state.
    /// </summary>
    internal class JSSQCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by SignCertInit; GetCertSN, GetCertUnitName,
        /// GetCertValidDate, GetCertDN and GetCertConext all read it and return "" when it is still
        /// null.
        /// </summary>
        private NetONEX.CertificateX Signcrtx;
        /// <summary>
        /// Encryption certificate; EncryCertInit, GetEncryptSK (key branch) and GetDecryptSK each
        /// overwrite it with a freshly loaded one.
        /// </summary>
        private NetONEX.CertificateX Encrycrtx;
        /// <summary>
        /// Base64 helper; DataVerify, GetEncryptSK and GetDecryptSK create a new one on each call
        /// rather than reusing an earlier instance.
        /// </summary>
        private NetONEX.Base64XClass b64x;
        /// <summary>
        /// Returned as is by GetProgID: a two-element array whose entries are both empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// PIN cached after the first prompt. An empty value means "ask again", and the catch
        /// blocks of SignData and GetDecryptSK reset it to empty so a wrong PIN is not reused.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Fixed type code 120 that identifies this implementation to CommonCA callers.
        /// </summary>
        public override int CAType()
        {
            return 120;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Picks the signing certificate and stores it in Signcrtx. Load() returning 1 takes the
        /// single entry directly. Any other result opens the selection dialog, and only a
        /// certificate picked there gets Quiet set to 1. SignData calls this again before every
        /// signature.
        /// </summary>
        public void SignCertInit()//签名证书初始化函数
        {
            NetONEX.CertificateCollectionX colx1 = new NetONEX.CertificateCollectionX();//实例化证书集合对象
            // 访问签名证书
            colx1.CF_KeyUsage = 0x00000020;//0x00000020为签名证书对应值，0x00000010为加密证书对应值
            colx1.CryptoInterface = 3;//证书类型为CFCA lock
            // The same Load-then-dialog pattern is repeated in EncryCertInit, GetEncryptSK and
            // GetDecryptSK, so a change to the selection rule must be made in all four places.
            if ((colx1.Load() == 1)) //如果当前环境中已存在对应证书，则直接使用该证书
            {
                Signcrtx = colx1.GetAt(0); // 取证书结合中对应的证书 
            } else//当前编辑时未找到已存在的证书，故需要人工选择对应的证书
            { Signcrtx = colx1.SelectCertificateDialog(); Signcrtx.Quiet = 1; }
        }
        /// <summary>
        /// Same steps as SignCertInit with key usage 0x10, storing the result in Encrycrtx for
        /// GetCertEncrypt.
        /// </summary>
        public void EncryCertInit()//加密证书初始化函数
        {
            NetONEX.CertificateCollectionX colx1 = new NetONEX.CertificateCollectionX();//实例化证书集合对象
            // 访问加密证书
            colx1.CF_KeyUsage = 0x00000010;//0x00000020为签名证书对应值，0x00000010为加密证书对应值
            colx1.CryptoInterface = 3;//证书类型为CFCA lock
            if ((colx1.Load() == 1)) //如果当前环境中已存在对应证书，则直接使用该证书
            {
                Encrycrtx = colx1.GetAt(0);//获取证书
            }
            else//当前编辑时未找到已存在的证书，故需要人工选择对应的证书
            { Encrycrtx = colx1.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }
        }
        /// <summary>
        /// Returns 1 without opening anything; the certificates are loaded later by CertInit. The
        /// CAType argument is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {

                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops both certificates and the Base64 helper. Getters called after this return "" until
        /// CertInit runs again. The cached pin is left as it is.
        /// </summary>
        public override void CAClose()
        {
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
        }
        /// <summary>
        /// Ignores all three arguments and always loads from the device. The signing certificate is
        /// loaded first; if that throws, EncryCertInit never runs, the error is logged and 0 is
        /// returned.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                SignCertInit();
                EncryCertInit();
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书初始化异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Reads the serial number of the signing certificate. With Signcrtx still null, the access
        /// throws, the error is logged and "" is returned.
        /// </summary>
        public override string GetCertSN()
        {//证书序列号

            try
            {
                return Signcrtx.SerialNumber;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertUnitName()
        {//获取使用者信息
            try
            {
                // Spaces are stripped so that the comparison works on a contiguous hex string; the
                // browser version does the same with replace(/\s/g,'').
                string issuerKeyid = Signcrtx.GetExtensionString("2.5.29.35", 0).Replace(" ", "");
                string name = "";
                if (issuerKeyid == "KeyID=f08dedb341bbfbef081e5502c33137ef3c144ecd"
                || issuerKeyid == "KeyID=d1dbe98882e5dd1a8f4caa008cbe7cf2ab1bf6d9")//CFCA证书
                {
                    return getCFCAEnterpriseName(Signcrtx.Subject);
                }
                else if (issuerKeyid == "KeyID=56c0c811545536064a7ded2650e888bdb7a37a09")//JSCA证书
                {
                    string certType = getSubjectItemValue(Signcrtx.Subject, "2.5.4.45");
                    //1、entCert2 代表是企业数字证书
                    //2、userCert2 代表是个人数字证书
                    //3、teaCert2 代表是终端数字证书
                    if (certType == "entCert2")
                    {
                        name = getJSCAEnterpriseName(Signcrtx.Subject);
                    }
                    else if (certType == "userCert2")
                    {
                        name = getJSCAUserName(Signcrtx.Subject);
                    }
                    return name;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the text after the first occurrence of item + "=" up to the next comma. Example:
        /// subject "CN=x, O=Acme, C=Y" and item "O": the substring is "O=Acme, C=Y", the split
        /// gives "O=Acme", and Substring(2) gives "Acme". The match is plain text, so it can start
        /// inside a longer attribute name that ends in the item. When the text is absent, IndexOf
        /// gives -1 and Substring throws ArgumentOutOfRangeException, which the callers' catch
        /// blocks turn into "".
        /// </summary>
        public string getSubjectItemValue(string subject, string item)
        {
            string os = subject.Substring(subject.IndexOf(item + "="));
            string[] datas = os.Split(',');
            return datas[0].Substring(item.Length + 1);
        }
        /// <summary>
        /// Takes the first comma-separated part that contains "CN=" and returns its third
        /// '@'-separated field. Example: "C=X,CN=a@b@Name@c" gives "Name". A CN with fewer than
        /// three '@' fields, or no CN at all, gives an empty string.
        /// </summary>
        public string getCFCAEnterpriseName(string subject)
        {
            string name = string.Empty;
            string[] datas = subject.Split(',');
            foreach (string data in datas)
            {
                if (data.Contains("CN="))
                {
                    String[] newDatas = data.Split('@');
                    if (newDatas.Length > 2)
                    {
                        name = newDatas[2];
                    }
                    // Stops at the first CN part even when it has too few fields, so a later CN is
                    // never examined.
                    break;
                }
            }
            return name;
        }
        /// <summary>
        /// Thin wrappers that pick the O or G attribute; they throw through getSubjectItemValue
        /// when the attribute is missing.
        /// </summary>
        public string getJSCAEnterpriseName(string subject)
        {
            return getSubjectItemValue(subject, "O");
        }
        public string getJSCAUserName(string subject)
        {
            return getSubjectItemValue(subject, "G");
        }
        /// <summary>
        /// Returns NotAfterSystemTime of the signing certificate as the text the NetONEX object
        /// supplies; it is not parsed or reformatted here.
        /// </summary>
        public override string GetCertValidDate()
        {//有效期
            try
            {
                return Signcrtx.NotAfterSystemTime;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// WhichDN is not read; the issuer of the signing certificate is returned in every case.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {//获取证书颁发者
            try
            {
                return Signcrtx.Issuer;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns Signcrtx.Content, the same value the page script's SignCert function reads.
        /// </summary>
        public override string GetCertConext()
        {//获取签名证书公钥
            try
            {
                return Signcrtx.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reloads the signing certificate and, when no PIN is cached, shows frmPassWord modally
        /// and stores passText. It then signs strData with PKCS1String. Any failure (cancelled
        /// selection, wrong PIN, missing device) clears pin, logs the original text and returns "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {//签名,返回签名结果
            try
            {
                SignCertInit();
                // Only an empty cached PIN triggers the prompt, so an empty entry in the dialog
                // makes the next call prompt again.
                if (pin == "")
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    pin = frm.passText;

                }
                // The PIN is set on the certificate object before signing; the fresh object from
                // SignCertInit does not carry the earlier value.
                Signcrtx.UserPIN = pin;
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (System.Exception ex)
            {
                pin = "";
                WriteLog(LogLevel.Error, "JSSQCA签名异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }
        /// <summary>
        /// Checks a signature against the certificate supplied as base64 in strCer. The original
        /// text is base64-encoded before PKCS1Verify, the same encoding the page script applies. A
        /// result of 0 maps to "1" and anything else to "0". nDigest, strAddress, intPort and
        /// intSerVerify are not read. An exception also yields "0", so callers cannot tell a bad
        /// signature from a parse failure.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {//验签
            try
            {
                NetONEX.CertificateCollectionX colx1 = new NetONEX.CertificateCollectionX();
                NetONEX.CertificateX verifyCrtx = colx1.CreateCertificateBase64(strCer);
                b64x = new NetONEX.Base64XClass();
                if (verifyCrtx.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                    return "1";
                else
                    return "0";
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA验签异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Returns "0", the same value DataVerify uses for a failed check, without reading its
        /// arguments.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        /// <summary>
        /// Content of the encryption certificate loaded by CertInit; "" when Encrycrtx is still
        /// null.
        /// </summary>
        public override string GetCertEncrypt()
        {
            //获取加密证书
            try
            {
                return Encrycrtx.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "JSSQCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Seals strData for a recipient. If strCertPath names an existing file, the certificate
        /// comes from that file; otherwise the encryption certificate is loaded from the device. In
        /// both branches the plain text is base64-encoded before EnvSeal, which GetDecryptSK
        /// reverses after EnvOpen. A failure in either branch logs and returns "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strEnCert = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJSSQCA使用软证书加密");
                // Turns a PEM file into the bare base64 that CreateCertificateBase64 takes: the
                // BEGIN and END lines are removed, then every CR and LF, so a 64-column PEM body
                // becomes one continuous string.
                string data = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                data = data.Replace("\r", "");
                data = data.Replace("\n", "");
                try
                {
                    b64x = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionX crtcolx1 = new NetONEX.CertificateCollectionX();
                    NetONEX.CertificateX fileCrtx = crtcolx1.CreateCertificateBase64(data);
                    strEnCert = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSQCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                    return "";

                }
            }
            else
            {
                // The device branch sets no PIN, since it only uses the certificate to seal; it
                // still replaces Encrycrtx as a side effect.
                ShowLog("\tJSSQCA使用CA锁加密");
                try
                {
                    NetONEX.CertificateCollectionX colx1 = new NetONEX.CertificateCollectionX();//实例化证书集合对象
                    b64x = new NetONEX.Base64XClass();//实例化base64X对象
                    // 访问加密证书
                    colx1.CF_KeyUsage = 0x00000010;//0x00000020为签名证书对应值，0x00000010为加密证书对应值
                    colx1.CryptoInterface = 3;//证书类型为CFCA lock
                    if ((colx1.Load() == 1)) //如果当前环境中已存在对应证书，则直接使用该证书
                    {
                        Encrycrtx = colx1.GetAt(0);
                    }
                    else//当前编辑时未找到已存在的证书，故需要人工选择对应的证书
                    { Encrycrtx = colx1.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }
                    strEnCert = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "JSSQCA读Key加密异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            return strEnCert;
        }
        /// <summary>
        /// Reloads the encryption certificate, prompts for the PIN only when none is cached, opens
        /// the envelope and base64-decodes the result, reversing GetEncryptSK. On failure the PIN
        /// is cleared so the next call prompts again, and "" is returned.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {//解密

            try
            {
                NetONEX.CertificateCollectionX colx1 = new NetONEX.CertificateCollectionX();
                b64x = new NetONEX.Base64XClass();
                colx1.CF_KeyUsage = 0x00000010;//0x00000020为签名证书对应值，0x00000010为加密证书对应值
                colx1.CryptoInterface = 3;//证书类型为CFCA lock
                if ((colx1.Load() == 1))//如果当前环境中已存在对应证书，则直接使用该证书
                {
                    Encrycrtx = colx1.GetAt(0);
                }
                else//当前编辑时未找到已存在的证书，故需要人工选择对应的证书
                { Encrycrtx = colx1.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }
                // plain holds the base64 text from EnvOpen, not yet the original data.
                string plain;
                if (pin == "")
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    pin = frm.passText;

                }
                Encrycrtx.UserPIN = pin;//解密必须设置，否则系统将弹出窗口，需人工输入口令
                plain = Encrycrtx.EnvOpen(strData);
                return b64x.DecodeString(plain);
            }
            catch (System.Exception ex)
            {
                pin = "";
                WriteLog(LogLevel.Error, "JSSQCA数据解密异常：" + ex.Message + Environment.NewLine + "JSSQCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds script tags for six JavaScript files under the application's JavaScript folder.
        /// TrimEnd('/') plus "/" gives exactly one slash: root "/" becomes "/", and "/app" becomes
        /// "/app/". It needs HttpContext.Current, so it only works while serving an ASP.NET
        /// request.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            string path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/jquery.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/jquery.sprintf.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/objectclass.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/syan.activex.src.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netonex.base.src.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netonex.singleton.js\"></script>");
            return sb;
        }
        /// <summary>
        /// Emits browser-side methods on EpCaObj.prototype that mirror the C# members above. The
        /// script calls $$ and ThrowEx and extends EpCaObj, so these must exist before it runs.
        /// With UseCustomLayOut the functions only return values. Otherwise the same functions also
        /// write each value into the page element addressed by a '[PID]'-prefixed id. The
        /// verification, encryption and helper functions are identical in both branches, so a
        /// change to one branch must be copied to the other.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            StringBuilder sbJs = new StringBuilder();
            if (UseCustomLayOut)
            {
                // Page-wide variables shared by every emitted function. Signcrtx and Encrycrtx
                // must be filled by InitClientCert (or SignCertInit/EncryCertInit) before the read
                // functions are called.
                sbJs.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = '';");
                sbJs.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                // Key usage 32 and 16 in the script are the same values as 0x20 and 0x10 in the C#
                // code, so browser and server select the same certificates.
                sbJs.AppendLine("EpCaObj.prototype.SignCertInit = function (){ try{colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3;var i = colx.load(); if (i == 1){Signcrtx = colx.GetAt(0);} else{Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1;} }catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignInit = function (){ try{ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                // Same issuer-key dispatch as GetCertUnitName. When the third issuer's type is
                // neither entCert2 nor userCert2 this version returns '', and when no KeyID
                // matches it returns undefined.
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var issuerKeyid = Signcrtx.GetExtensionString('2.5.29.35',0).replace(/\\s/g,'');if((issuerKeyid=='KeyID=f08dedb341bbfbef081e5502c33137ef3c144ecd')||(issuerKeyid=='KeyID=d1dbe98882e5dd1a8f4caa008cbe7cf2ab1bf6d9')){return getCFCAEnterpriseName(Signcrtx.Subject);}else if(issuerKeyid=='KeyID=56c0c811545536064a7ded2650e888bdb7a37a09'){var certType = getSubjectItemValue(Signcrtx.Subject,'2.5.4.45');var name;if(certType=='entCert2'){name = getJSCAEnterpriseName(Signcrtx.Subject);}else if(certType=='userCert2'){name=getJSCAUserName(Signcrtx.Subject);}else{return '';}return name;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.EncCert = function () { try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('JSAx').ReadSerial(4); return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var keyid = Encrycrtx.GetExtensionString('2.5.29.14',0);var rtn =keyid.replace(/\\s/g,'');return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('JSAx').ReadSealInfo(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return Signcrtx.PKCS1String(OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                // Returns true when PKCS1Verify gives 0, the same rule as DataVerify's "1", and
                // encodes OrgData to base64 first in the same way.
                sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                // Rebuilds the encryption certificate from its own Content before sealing, and
                // base64-encodes OrgData first so the C# GetDecryptSK can decode the opened
                // envelope.
                sbJs.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Opens the envelope with the encryption certificate from EncryCertInit, then
                // base64-decodes the result. The collection created after it is not used for the
                // opening.
                sbJs.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Not wrapped in try, so a failure here reaches the caller as a raw script error
                // instead of a ThrowEx message.
                sbJs.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {var rtn ='';var issuerKeyid1 = Signcrtx.GetExtensionString('2.5.29.35',0).replace(/\\s/g,'');if((issuerKeyid1=='KeyID=f08dedb341bbfbef081e5502c33137ef3c144ecd')||(issuerKeyid1=='KeyID=d1dbe98882e5dd1a8f4caa008cbe7cf2ab1bf6d9')){rtn = getCFCAOrgCode(Signcrtx.Subject);}else if(issuerKeyid1=='KeyID=56c0c811545536064a7ded2650e888bdb7a37a09'){rtn = getJSCAOrgCode(Signcrtx.Subject).replace(/\\s/g,'');}return rtn;}");

                // Returns the second '@'-separated field of the subject without its first
                // character. Example: "CN=a@xORG@..." gives "ORG". It fails when the subject has
                // no '@'.
                sbJs.AppendLine(" function getCFCAOrgCode (subject){var datas = new Array();datas = subject.split('@');return datas[1].substring(1);}");
                // Maps Load()'s count to a result: 0 alerts and returns null, 1 takes the only
                // entry, and more opens the selection dialog.
                sbJs.AppendLine(" function loadCertificate (colx){var crtx = null;var crtxNumber = colx.Load();if (crtxNumber == 0) {alert('浏览器中没有发现数字证书！');} else if (crtxNumber == 1) {crtx = colx.GetAt(0);} else {crtx = colx.SelectCertificateDialog();}return crtx;}");
                // Splits on comma plus space and returns the text after '=' in the part containing
                // 'OID.2.5.4.1 ='. It returns undefined when no part matches, so the caller's
                // replace would then throw.
                sbJs.AppendLine(" function getJSCAOrgCode (subject){var datas = new Array();var items = new Array();datas = subject.split(', ');for(i=0;i<datas.length;i++){if(-1!=datas[i].indexOf('OID.2.5.4.1 =')){items = datas[i].split('=');return (items[1]);}}}");
                // Unlike the C# version this keeps the last CN part and takes the text after its
                // first '=', then returns its third '@' field.
                sbJs.AppendLine(" function getCFCAEnterpriseName(subject){var cn;var datas = new Array();var items = new Array();datas = subject.split(',');for(i=0;i<datas.length;i++){if(-1!=datas[i].indexOf('CN=')){items = datas[i].split('=');cn = (items[1]);}}datas = cn.split('@');return datas[2];}");
                sbJs.AppendLine(" function getJSCAEnterpriseName(subject){return getSubjectItemValue(subject,'O');}");
                sbJs.AppendLine(" function getJSCAUserName(subject){return getSubjectItemValue(subject,'G');}");
                sbJs.AppendLine(" function getSubjectItemValue(subject,item){var os = subject.substring(subject.indexOf(item+'='));var datas = new Array();datas = os.split(',');return (datas[0].substring(item.length+1));}");
            }
            else
            {
                sbJs.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = '';");
                sbJs.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                sbJs.AppendLine("EpCaObj.prototype.SignCertInit = function (){ try{colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3;var i = colx.load(); if (i == 1){Signcrtx = colx.GetAt(0);} else{Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1;} }catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.EncryCertInit = function (){try{ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var i = colx.Load();if (i == 1){Encrycrtx = colx.GetAt(0);}else{Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }}catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.SignInit = function (){ try{b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }catch(ex){ThrowEx('初始化证书出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // In this branch each reader also stores its result in a page field, such as
                // '[PID]SN' for the serial number. The element must exist or the assignment throws
                // and ThrowEx reports a device error.
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var name='';var issuerKeyid = Signcrtx.GetExtensionString('2.5.29.35',0).replace(/\\s/g,'');if((issuerKeyid=='KeyID=f08dedb341bbfbef081e5502c33137ef3c144ecd')||(issuerKeyid=='KeyID=d1dbe98882e5dd1a8f4caa008cbe7cf2ab1bf6d9')){return getCFCAEnterpriseName(Signcrtx.Subject);}else if(issuerKeyid=='KeyID=56c0c811545536064a7ded2650e888bdb7a37a09'){var certType = getSubjectItemValue(Signcrtx.Subject,'2.5.4.45');if(certType=='entCert2'){name = getJSCAEnterpriseName(Signcrtx.Subject);}else if(certType=='userCert2'){name=getJSCAUserName(Signcrtx.Subject);}else{name = '';}}$$('[PID]CN').value=name; return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.SignCert = function () { try{  var rtn = Signcrtx.Content;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.EncCert = function () { try{  var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('JSAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';var keyid = Encrycrtx.GetExtensionString('2.5.29.14',0);rtn =keyid.replace(/\\s/g,'');$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}  }");
                sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Writes both the original text and the signature into page fields, so a form post
                // carries the pair that DataVerify expects.
                sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                sbJs.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sbJs.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {var rtn ='';var issuerKeyid1 = Signcrtx.GetExtensionString('2.5.29.35',0).replace(/\\s/g,'');if((issuerKeyid1=='KeyID=f08dedb341bbfbef081e5502c33137ef3c144ecd')||(issuerKeyid1=='KeyID=d1dbe98882e5dd1a8f4caa008cbe7cf2ab1bf6d9')){rtn = getCFCAOrgCode(Signcrtx.Subject);}else if(issuerKeyid1=='KeyID=56c0c811545536064a7ded2650e888bdb7a37a09'){rtn = getJSCAOrgCode(Signcrtx.Subject).replace(/\\s/g,'');}return rtn;}");

                sbJs.AppendLine(" function getCFCAOrgCode (subject){var datas = new Array();datas = subject.split('@');return datas[1].substring(1);}");
                sbJs.AppendLine(" function loadCertificate (colx){var crtx = null;var crtxNumber = colx.Load();if (crtxNumber == 0) {alert('浏览器中没有发现数字证书！');} else if (crtxNumber == 1) {crtx = colx.GetAt(0);} else {crtx = colx.SelectCertificateDialog();}return crtx;}");
                sbJs.AppendLine(" function getJSCAOrgCode (subject){var datas = new Array();var items = new Array();datas = subject.split(', ');for(i=0;i<datas.length;i++){if(-1!=datas[i].indexOf('OID.2.5.4.1 =')){items = datas[i].split('=');return (items[1]);}}}");
                sbJs.AppendLine(" function getCFCAEnterpriseName(subject){var cn;var datas = new Array();var items = new Array();datas = subject.split(',');for(i=0;i<datas.length;i++){if(-1!=datas[i].indexOf('CN=')){items = datas[i].split('=');cn = (items[1]);}}datas = cn.split('@');return datas[2];}");
                sbJs.AppendLine(" function getJSCAEnterpriseName(subject){return getSubjectItemValue(subject,'O');}");
                sbJs.AppendLine(" function getJSCAUserName(subject){return getSubjectItemValue(subject,'G');}");
                sbJs.AppendLine(" function getSubjectItemValue(subject,item){var os = subject.substring(subject.indexOf(item+'='));var datas = new Array();datas = os.split(',');return (datas[0].substring(item.length+1));}");
            }
            return sbJs;
        }
        /// <summary>
        /// Emits three zero-sized ActiveX object tags with ids netonex, JSAx and ReadInfo. The
        /// emitted script reaches them through $$('netonex') and $$('JSAx').
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbMakeObj = new StringBuilder();
            sbMakeObj.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            sbMakeObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            sbMakeObj.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
            return sbMakeObj;
        }
        /// <summary>
        /// Fixed answers that do not depend on any state or argument. CheckUserPin returns 2
        /// whatever strPwd is.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns a fixed triple keyed '数据原文', '数据公钥' and '数据签名值': an original text, a base64
        /// certificate and a base64 signature value. Its shape matches the strOrgData, strCer and
        /// StrDs arguments of DataVerify. A new dictionary is built on every call, so callers may
        /// modify it.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                { "数据原文","MQ=="}
                , { "数据公钥","MIIDnDCCAoSgAwIBAgIFEIeCQIYwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzA0MjQwMjU2NDVaFw0xODA0MjQwMjU2NDVaMIGMMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTYwNAYDVQQDDC0wNDFAMDMyMDgxOTE5NzgwOTI3MTQxMkDkuKrkurrmtYvor5VAMDAwMDAwMDIwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALQDOlNtGdUWpULbh1jJ4xFOD2GGnb6Io4Ce7sKHs9pKC42AIviWa+S78LAx2e/upmCDbJ+WOf3Q3xsNGd/zHu6FtzLLjK38xsgnlAHSHg6twjV6gyslbFPgdFbL5w3WtAJfwLr0XxRIFbz3X7aHQ5BGCqCrufFbbDnugYb6hkLHAgMBAAGjgfIwge8wHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmw2OTA4LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFAJ0qHcquAA2MmM1bBe2YbEjn36XMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAhBmlxNFtZMuB+ftVfS2WBzklA/qEMAM4qx6OlHwVvRdkCGKTpZai9+HA7sm5Q7Og5dIz0zCtMVmVdJKqY2U+t7vc0Qgs8iLaBkEAvfV5E9sdAWd/vwtPASLcJhNWnKaI46ZK+YrS5hcmEJlxUB9o/YrqHYhgfmnC8mAZv4inmzebTQBLFFjXBaJtwtjyw8ogpqe7Ia9G+TvgXXXE4M0YUn806bXDZqFWxMXpFolp6am0I8HFgGrYbjd7Q5McW6Ewf5/JsyLYOxrpc2k8R0PJ96fzA7XzYcU/wj8rJ8izcjOBeR0Wt4DSVpOa/pCo4HN23mcZsIWjimmNWR74OIsUAg==" }
                , { "数据签名值","S+8VAyNysQJGM54AmlJ25OflXf/8HwyXzRc+e1hwtc9jx8eDEW0EPgQeIMYlFGPpHsVjABAeiH6dl7ni5RTgrl5FLVKSaGb0EDb+LN8zEvM1CBfD1uOgWxw9q5RzQOLLB0j3dtHTix8ggDSPlsXcWHPg7k9XWljM5r310fVna5I="}
            };
        }
    }
}
