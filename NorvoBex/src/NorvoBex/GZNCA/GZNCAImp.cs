/*
 * Wraps the NetONEX certificate component to fill the CommonCA contract for key-based signing,
 * verifying, encryption and decryption. It also emits the page markup and script that do the same
 * work in the browser. Server-side calls share three fields (the signing certificate, the
 * encryption certificate and a Base64 helper) plus a PIN that is cached after the first prompt.
 * CertInit fills both certificate fields and must run before the getters that read them; until it
 * does, or after CAClose, those getters catch the null access and return "". SignData and the key
 * path of GetEncryptSK reload their certificate themselves, and EpClientObj must emit every
 * element id that the EpClientJS script looks up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using log4net;
using System.Windows.Forms;
using NetONEX;
using System.Web.Services;
using SOFSDK;

namespace NorvoBex.GZNCA
{
    /// <summary>
    /// Most members catch their own exceptions, log them through WriteLog and return "" or 0
    /// instead of throwing, so callers have to test the returned value rather than rely on
    /// exceptions.
    /// </summary>
    class GZNCAImp: CommonCA
    {
        /// <summary>
        /// Set by SignCertInit and replaced again on every SignData call. It is read by the serial
        /// number, unit name, validity, issuer and content getters.
        /// </summary>
        NetONEX.CertificateX Signcrtx;
        /// <summary>
        /// Assigned by EncryCertInit, by the key path of GetEncryptSK and by GetDecryptSK, so it
        /// holds whichever certificate the latest of them chose, or null after CAClose.
        /// GetCertEncrypt reports that certificate.
        /// </summary>
        NetONEX.CertificateX Encrycrtx;
        /// <summary>
        /// Recreated before each use in DataVerify, GetEncryptSK and GetDecryptSK, so no state
        /// carries between calls through it.
        /// </summary>
        NetONEX.Base64XClass b64x;
        public override int CAType()
        {
            return 74;
        }
        #region 基本属性
        /// <summary>
        /// 获取插件信息
        /// ProgIDS[0]:COMCA
        /// ProgIDS[1]:CDEFX
        /// </summary>
        /// <returns></returns>
        string[] ProgIDS = {"",""};
        /// <summary>
        /// Returns the field array itself rather than a copy, so a caller that writes into it
        /// changes what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        #endregion
        #region 初始化
        /// <summary>
        /// Empty means the next SignData, or the key path of GetEncryptSK, opens the password form
        /// first. The value then stays cached, so one prompt serves both methods until SignData
        /// clears it after a failure.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Filters the collection with key-usage value 32 and crypto interface 3. When Load reports
        /// 1, the first entry is taken without asking; for any other result the user picks in the
        /// selection dialog.
        /// </summary>
        public void SignCertInit()
        {
            NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
            theColl.CF_KeyUsage = 32;
            theColl.CryptoInterface = 3;
            if (theColl.Load() == 1)
            {
                Signcrtx = theColl.GetAt(0);
            }
            else
            {
                Signcrtx = theColl.SelectCertificateDialog();
                // Quiet is set only on the dialog path; the certificate taken by GetAt(0) keeps
                // the component's default.
                Signcrtx.Quiet = 1;
            }
        }
        /// <summary>
        /// Works the same way as SignCertInit but filters with key-usage value 16 and stores the
        /// result into Encrycrtx.
        /// </summary>
        public void EncryCertInit()
        {
            NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
            theColl.CF_KeyUsage = 16;
            theColl.CryptoInterface = 3;
            if (theColl.Load() == 1)
            {
                Encrycrtx = theColl.GetAt(0);
            }
            else
            {
                Encrycrtx = theColl.SelectCertificateDialog();
                Encrycrtx.Quiet = 1;
            }
        }
        /// <summary>
        /// Touches no device and reports 1; certificates are read later by CertInit.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// After this, the certificate getters hit a null field and return "" until CertInit runs
        /// again, while SignData still works because it reloads the signing certificate itself. The
        /// cached pin is not cleared here, so a later signature does not prompt again.
        /// </summary>
        public override void CAClose()
        {
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
        }
        #endregion
        #region 证书操作

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书类型 -1:双证（CA锁）; 0:签名证书（CA锁）; 1:加密证书（CA锁）; 2:用户自定义证书(txt文件或u.are-U指纹证书)</param>
        /// <param name="szSignCert">签名证书（当证书类型为2时使用）</param>
        /// <param name="szEncCert">加密证书（当证书类型为2时使用）</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The signing certificate is chosen before the encryption one. If the second step
            // throws, Signcrtx keeps the certificate already chosen even though the result is 0.
            try
            {
                SignCertInit();
                EncryCertInit();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Returns "" when CertInit has not run or CAClose has cleared the field, because
                // the null access is caught below.
                return Signcrtx.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the last comma-separated part of the subject and returns the piece after
                // its first '='. Example: "C=CN, O=Org, CN=Name" ends in " CN=Name", giving
                // "Name". A last part with no '=' makes index 1 out of range, which is caught and
                // returned as "". A value that itself holds '=' is cut at that sign.
                string[] theDists = Signcrtx.Subject.Split(new Char[] { ',' });
                return theDists[theDists.Length - 1].Split(new Char[] { '=' })[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The text is passed through exactly as the component formats NotAfterSystemTime.
                return Signcrtx.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN">CABase.CA_CERT_ISSUER</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Reads the issuer from the signing certificate chosen by CertInit or the latest
                // SignData.
                return Signcrtx.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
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
                // This is the same Content value that the generated script's SignCert returns in
                // the browser.
                return Signcrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 签名验签

        /// <summary>
        /// Flow: reselect the signing certificate, take the cached PIN or prompt for one, hand it
        /// to the certificate, then call PKCS1String. Any failure clears the PIN and returns "", so
        /// the next call asks again.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Reloading on every call picks up a key that was swapped since CertInit. It also
                // means that whenever Load does not report 1, the selection dialog appears for
                // every signature.
                SignCertInit();
                if (pin == "")
                {
                    frmPassWord frm = new frmPassWord();
                    // ShowDialog blocks until the form closes; only then is passText read into the
                    // cache.
                    frm.ShowDialog();
                    pin = frm.passText;
                }
                Signcrtx.UserPIN = pin;
                // strData is passed as it is. DataVerify, by contrast, Base64-encodes the original
                // before verifying.
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (Exception ex)
            {
                // Clearing the cache makes the next call prompt again, so a mistyped PIN is not
                // reused. The log line below also records the original text.
                pin = "";
                WriteLog(LogLevel.Error, "GZNCA签名异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        /// <summary>
        /// Rebuilds a certificate object from the Base64 text in strCer and checks StrDs against
        /// the Base64 encoding of strOrgData. Returns "1" when PKCS1Verify yields 0, and "0" for
        /// any other result or any exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
                NetONEX.CertificateX verifyCrtx = theColl.CreateCertificateBase64(strCer);
                b64x = new NetONEX.Base64XClass();
                // A PKCS1Verify result of 0 counts as a match; the generated script's VerifyData
                // applies the same test.
                if (verifyCrtx.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                {
                    return "1";
                }
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA验签异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Reports "0" for every input and contacts no server.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        #endregion

        #region 加密解密
        /// <summary>
        /// 获取加密证书的公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns "" through the catch when no encryption certificate has been chosen yet.
                return Encrycrtx.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对称秘钥数据加密接口
        /// </summary>
        /// <param name="strData">要进行加密的数据</param>
        /// <param name="strCertPath">加密证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chooses the certificate source by strCertPath. If it names an existing file, that
            // file is read as a PEM certificate and no PIN is needed; otherwise the encryption
            // certificate on the key is loaded and the cached PIN is applied. Both paths
            // Base64-encode strData before EnvSeal and return "" on failure. GetDecryptSK reverses
            // this with EnvOpen followed by Base64 decoding.
            string  strRet;
            if (File.Exists(strCertPath))
            {
                ShowLog("\t" + "GZNCA使用软证书加密");
                // Removing the markers and line breaks leaves only the Base64 body that
                // CreateCertificateBase64 takes. Example: "-----BEGIN
                // CERTIFICATE-----\r\nAAAA\r\n-----END CERTIFICATE-----" becomes "AAAA".
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    b64x = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
                    NetONEX.CertificateX fileCrtx = theColl.CreateCertificateBase64(strCert);
                    // Sealing the Base64 form rather than the raw text lets GetDecryptSK decode
                    // back to the original string after EnvOpen.
                    strRet = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\t" + "GZNCA使用CA锁加密");
                try
                {
                    NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
                    b64x = new NetONEX.Base64XClass();
                    theColl.CF_KeyUsage = 16;
                    theColl.CryptoInterface = 3;
                    // In this method, a Load result of 0 takes the first entry, and any other
                    // result opens the selection dialog. The chosen certificate overwrites
                    // Encrycrtx, so GetCertEncrypt reports it afterwards.
                    if (theColl.Load() == 0)
                    {
                        Encrycrtx = theColl.GetAt(0);
                    }
                    else
                    {
                        Encrycrtx = theColl.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    // Shares the PIN cached by SignData. Unlike SignData, a failure here leaves
                    // the cached value in place.
                    if (pin == "")
                    {
                        frmPassWord frm = new frmPassWord();
                        frm.ShowDialog();
                        pin = frm.passText;
                    }
                    Encrycrtx.UserPIN = pin;
                    strRet = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GZNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return strRet;
        }

        /// <summary>
        /// 对称秘钥解密接口
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Always opens the selection dialog after Load, whatever Load returned. The chosen
            // certificate then opens strData with EnvOpen, and the result is Base64-decoded,
            // inverting GetEncryptSK. No PIN is set in this method.
            try
            {
                NetONEX.CertificateCollectionXClass theColl = new NetONEX.CertificateCollectionXClass();
                b64x = new NetONEX.Base64XClass();
                theColl.CF_KeyUsage = 16;
                theColl.CryptoInterface = 3;
                theColl.Load();
                Encrycrtx = theColl.SelectCertificateDialog();
                Encrycrtx.Quiet = 1;
                string dsJieMi = Encrycrtx.EnvOpen(strData);
                // Decoding undoes the Base64 step that GetEncryptSK applies before sealing;
                // without it the caller would get the encoded form.
                return b64x.DecodeString(dsJieMi);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GZNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "GZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 综合组件
        //兼容政务网
        public override StringBuilder EpClientJS4JS()
        {
            // Produces no script; the builder is returned empty.
            StringBuilder ScriptJS = new StringBuilder();

            return ScriptJS;
        }
        /// <summary>
        /// 此函数在显示政务网电子印章JS代码之后，显示组件的JS代码之前被调用。
        /// 用来负责输出设备的JS代码
        /// 如果要定制输出布局，首先应本函数的返回值=true；
        /// 然后输出的除了版面布局属性外其它方法江湖功能和通用版完全相同。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches emit the same globals, helpers and EpCaObj methods. In the
            // UseCustomLayOut branch the methods only return values. The other branch also writes
            // each value into a page field named '[PID]' plus a suffix such as SN, CN, PublicKey,
            // QZ, YXQ, OrgData or DS. Element ids used by the helpers must match the tags produced
            // by EpClientObj.
            StringBuilder ScriptJS = new StringBuilder();
            if (UseCustomLayOut)
            {
                //公共函数
                ScriptJS.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = '';");
                // Appending ' GMT' makes the Date constructor read the text as GMT before it is
                // formatted in the browser's locale.
                ScriptJS.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                ScriptJS.AppendLine(" function SealType (){");
                // SealType tries AlvorioPDFControl1_obj1 to obj6 in order. It hides each one and
                // shows only the first whose control reports ready, leaving that element in obj.
                // Because .style is read without a null check, all six ids must exist on the page.
                // If none is ready, obj keeps its earlier value.
                ScriptJS.AppendLine(" for (var i = 1; i < 7; i++){");
                ScriptJS.AppendLine(" id = \"AlvorioPDFControl1_obj\" + i;document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"none\";");
                ScriptJS.AppendLine(" if (getSealObject(\"AlvorioPDFControl1_obj\" + i)){");
                ScriptJS.AppendLine("document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"block\";");
                ScriptJS.AppendLine("obj=document.getElementById(\"AlvorioPDFControl1_obj\" + i); ");
                ScriptJS.AppendLine("break; }}}");
                ScriptJS.AppendLine(" function getSealObject(id){ var sealObj = '';");
                // Among the ids tried, only obj6 contains '6' after its first character, so its
                // readiness is checked through the TZKeyOcx element instead of its own.
                ScriptJS.AppendLine(" if (document.getElementById(id).id.indexOf('6') > 0) sealObj = document.getElementById('TZKeyOcx');");
                ScriptJS.AppendLine(" else sealObj = document.getElementById(id);");
                // A missing element, or a control whose USBKeyReady throws, counts as not ready.
                ScriptJS.AppendLine(" if (!sealObj) { return false; } try { if (sealObj.USBKeyReady()) return true; else return false;} catch (e) { return false; }}");
                ScriptJS.AppendLine("function SpecialSealComp (obj) {");
                // Maps the control's classid to a kind: the strings '1', '2' or '3' for the three
                // listed classids, and the number 4 for anything else. Callers compare against
                // strings, so kind 4 falls through to their default branch.
                ScriptJS.AppendLine("if (obj.classid == 'CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8') { return '1'; }");
                ScriptJS.AppendLine("else if (obj.classid == 'CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63') { return '2'; }");
                ScriptJS.AppendLine("else if (obj.classid == 'CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5') { return '3'; }");
                ScriptJS.AppendLine("else return 4; }");

                
                //方法区
                ScriptJS.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1; }");
                ScriptJS.AppendLine("EpCaObj.prototype.EncryCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }");
                // SignInit only prepares b64x and a loaded colx for VerifyData; it chooses no
                // certificate.
                ScriptJS.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
                ScriptJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                ScriptJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                // Returns everything after the first 'CN=' in the subject, up to any later 'CN='.
                // Example: "CN=Name, O=Org" yields "Name, O=Org" here, while the server's
                // GetCertUnitName yields "Org".
                ScriptJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = Signcrtx.Subject; return rtn.split('CN=')[1]; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{  return Signcrtx.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{  return Encrycrtx.Content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                ScriptJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return Signcrtx.SerialNumber;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                // Runs SealType and returns '' when obj is still ''. Kinds 1 and 2 retry
                // ReadSealInfoBase64 up to five times until it is non-empty, and kind 2 sends the
                // fixed license string before each read. Kind 3 reads from KG_HADR_FACE and
                // reassigns the global obj to that element. Any other kind reads once.
                ScriptJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ SealType(); if(obj=='') return '';if (SpecialSealComp(obj) == '1') {for (var i = 0; i < 5; i++) {info = obj.ReadSealInfoBase64();if (info != '')break;}} else if(SpecialSealComp(obj)=='2') { for (var i = 0; i < 5; i++) { obj.FX_SignPDF_AddAboutLicense(\"SEAL_LICENSE_KEY_PLACEHOLDER\"); info = obj.ReadSealInfoBase64();  if (info != '')  break; } }else if(SpecialSealComp(obj)=='3') { obj = document.getElementById(\"KG_HADR_FACE\");info = obj.ReadSealInfoBase64();} else{ info = obj.ReadSealInfoBase64();} ;var rtn =info;return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  return Signcrtx.NotAfterSystemTime; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                ScriptJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ return Signcrtx.PKCS1String(OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                // Yields true only when PKCS1Verify returns 0, with the original Base64-encoded
                // first, matching the server's DataVerify.
                ScriptJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                // Selects the encryption certificate, rebuilds a certificate object from its
                // Content, and seals the Base64 form of OrgData with that object. Encrycrtx is
                // left holding the rebuilt object.
                ScriptJS.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Opens JiaMiData with the certificate chosen by EncryCertInit and Base64-decodes
                // the result, inverting Encrypt. The error text appends ex.description.
                ScriptJS.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                ScriptJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Returns 1 for any pwd.
                ScriptJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            else
            {
                // Same globals and helpers as the custom branch; only the EpCaObj methods below
                // differ.
                ScriptJS.AppendLine("var Signcrtx = ''; var Encrycrtx='';var colx=''; var b64x ='';var obj ='';var id = '';var info = '';");
                ScriptJS.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
                ScriptJS.AppendLine(" function SealType (){");
                ScriptJS.AppendLine(" for (var i = 1; i < 7; i++){");
                ScriptJS.AppendLine(" id = \"AlvorioPDFControl1_obj\" + i;document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"none\";");
                ScriptJS.AppendLine(" if (getSealObject(\"AlvorioPDFControl1_obj\" + i)){");
                ScriptJS.AppendLine("document.getElementById(\"AlvorioPDFControl1_obj\" + i).style.display = \"block\";");
                ScriptJS.AppendLine("obj=document.getElementById(\"AlvorioPDFControl1_obj\" + i); ");
                ScriptJS.AppendLine("break; }}}");
                ScriptJS.AppendLine(" function getSealObject(id){ var sealObj = '';");
                ScriptJS.AppendLine(" if (document.getElementById(id).id.indexOf('6') > 0) sealObj = document.getElementById('TZKeyOcx');");
                ScriptJS.AppendLine(" else sealObj = document.getElementById(id);");
                ScriptJS.AppendLine(" if (!sealObj) { return false; } try { if (sealObj.USBKeyReady()) return true; else return false;} catch (e) { return false; }}");
                ScriptJS.AppendLine("function SpecialSealComp (obj) {");
                ScriptJS.AppendLine("if (obj.classid == 'CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8') { return '1'; }");
                ScriptJS.AppendLine("else if (obj.classid == 'CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63') { return '2'; }");
                ScriptJS.AppendLine("else if (obj.classid == 'CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5') { return '3'; }");
                ScriptJS.AppendLine("else return 4; }");
                

                ScriptJS.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet = 1; }");
                ScriptJS.AppendLine("EpCaObj.prototype.EncryCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); Encrycrtx = colx.SelectCertificateDialog(); Encrycrtx.Quiet = 1; }");
                ScriptJS.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
                ScriptJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ this.SignCertInit(); this.EncryCertInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // '[PID]' stays as literal text in the script this method returns; each non-custom
                // getter stores its result in that field before returning it.
                ScriptJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = Signcrtx.Subject; var rtn1 = rtn.split('CN=')[1]; $$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{  var rtn = Signcrtx.Content;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.EncCert = function () { try{  var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
                ScriptJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = Signcrtx.SerialNumber; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                // Differs from the custom variant by also writing '' into the QZ field when no
                // ready control was found, and by storing the read result there.
                ScriptJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ SealType();if(obj==''){$$('[PID]QZ').value ='';return '';} if (SpecialSealComp(obj) == '1') { for (var i = 0; i < 5; i++) { info = obj.ReadSealInfoBase64();if (info != '')break;}}else if(SpecialSealComp(obj)=='2') {for (var i = 0; i < 5; i++) {obj.FX_SignPDF_AddAboutLicense(\"SEAL_LICENSE_KEY_PLACEHOLDER\");info = obj.ReadSealInfoBase64();if (info != '') break; } }else if(SpecialSealComp(obj)=='3'){obj = document.getElementById(\"KG_HADR_FACE\");info = obj.ReadSealInfoBase64(); }else{ info = obj.ReadSealInfoBase64();}var rtn =info;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}  }");
                ScriptJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written before signing and DS only after PKCS1String succeeds, so a
                // failed signature leaves OrgData filled and DS unchanged.
                ScriptJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var verCrtx = colx.CreateCertificateBase64(SingCerInfo); return verCrtx.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
                ScriptJS.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                ScriptJS.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load(); var cipherData = Encrycrtx.EnvOpen(JiaMiData);  return b64x.DecodeString(cipherData); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                ScriptJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                ScriptJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            return ScriptJS;

        }
        /// <summary>
        /// 政务网电子印章javascript object代码,此函数为非定制情况下的输出
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits hidden zero-size tags that the script depends on. 'netonex' is reached through
            // $$('netonex'); AlvorioPDFControl1_obj1 to obj6 are scanned by SealType; KG_HADR_FACE
            // is read for kind 3; TZKeyOcx stands in for obj6 in the readiness check. The classids
            // on obj1 to obj3 are the ones SpecialSealComp tests.
            StringBuilder ScriptObj = new StringBuilder();
            ScriptObj.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:07EF1325-D04C-406A-9521-6556DF3E26D8' PDFType='4' id='AlvorioPDFControl1_obj1' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:358327D8-B2C5-402F-B1F5-DD89FAA68B63' PDFType='9'  id='AlvorioPDFControl1_obj2' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:39E08D82-C8AC-4934-BE07-F6E816FD47A5' PDFType='2'  id='AlvorioPDFControl1_obj3' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:101718EA-1CBC-41F4-9198-3E365FF77EA8' id='KG_HADR_FACE' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:6E5DE5B4-D52D-4B5D-ACA7-AF0BBAF85332' PDFType='13'  id='AlvorioPDFControl1_obj4' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:27DD22AC-F026-49FB-8733-AABB4DA82B8C' PDFType='16'  id='AlvorioPDFControl1_obj5' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:8537D1E8-73B4-4060-8AC5-8817E3344C8E' PDFType='27'  id='AlvorioPDFControl1_obj6' width='0' height='0'></object>");
            ScriptObj.AppendLine("<object classid='CLSID:748c3084-813e-4f3a-b6e1-335040958025' id='TZKeyOcx' width='0' height='0'  ></object>");
            return ScriptObj;
        }

        /// <summary>
        /// 返回电子印章的调用名称 - 智能雷“AlvoRioSealOcx”,金格“KG__SIGN_COM”,捷成世纪"CjcSignCtrl_DCY"
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns "" for the seal control name.
            return "";
        }

        #endregion
        /// <summary>
        /// 单证书或双证书情况下签名证书的类型  null或为"" （单证书） "1"（双证书）
        /// </summary>
        /// <returns>null或为""（单证书） "1"（双证书） "2"（单证书）</returns>
        public override string ZhengShuType()
        {
            // Returns "2" for the signing certificate type.
            return "2";
        }
        /// <summary>
        /// 校验USBKey密码
        /// </summary>
        /// <param name="strPwd">待校验密码</param>
        /// <returns>1：成功0：失败2：连续尝试错误3密码已锁死</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for any strPwd; no key is contacted.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1：单证书2：双证书</returns>
        public override int GetCerType()
        {
            // Returns 1 for the certificate type.
            return 1;
        }


      /// <summary>
        /// 测试证书数据提交JSON
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers may change it freely. It holds
            // three related test values: a Base64 original, a Base64 certificate and a Base64
            // signature, keyed by labels for original data, public key and signature value.
            return new Dictionary<string, string>() 
            {                        
                  {"数据原文","MQ=="},//数据原文Base64编码
                  {"数据公钥","MIIDOzCCAiOgAwIBAgIPBwAFIBYRMBEAAAAAEZEoMA0GCSqGSIb3DQEBBQUAME8xCzAJBgNVBAYTAkNOMTEwLwYDVQQKDChHVUlaSE9VIEVMRUNUUk9OSUMgQ0VSVElGSUNBVEVTIENPLixMVEQuMQ0wCwYDVQQDDARHWkNBMB4XDTE2MTEyOTE2MDAwMFoXDTE3MTEyOTE2MDAwMFowZTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCei0teW3nuecgTESMBAGA1UEBwwJ6LS16Ziz5biCMRYwFAYDVQQKDA3pgbXkuYnmtYvor5UxMRYwFAYDVQQDDA3pgbXkuYnmtYvor5UxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCZN9Rual95CZ0aZhRfZR78gD6AGZbbCxH7/wLOGlYcv+hdYuumrW+om1tk/bDXHGi1fGNRztLqXOVGMoZXNNQ/iy4bV6DEbdJxCgcQPZ/XG1x7bixtSGFwQhyjWGEwXbBMtYjqpMPw2GwpKmdT2zmA/mw5VURbews/UWwCiiNQqQIDAQABo4GBMH8wHwYDVR0jBBgwFoAUxVNxJTI/CgJzXtr0xlZted11RmEwHQYDVR0OBBYEFAgXf+FtZwYApfDnLODEP7p/XUyMMAsGA1UdDwQEAwIGwDARBggqgRzQFAQBBAQFEwMyNDIwHQYFKlYVAQMEFAwSMDM5MjAyMDE2MTEzMDM2MzkwMA0GCSqGSIb3DQEBBQUAA4IBAQBbvj6puarX8qj7ZDPtkTNIa/jgYAUXzY5xWhQb3xkzx05OrO3H/zZyAbh7+ORQ/MztXgb1AO/uJFFh6i08fbhnukLppYx7wNBbd9SElAV6B+5A2t7wFjMeRKcy/ucEAP6uZsEkZAKTkKrwWzaV/UfSG/h3tQFASMpnuePvHG8Y0YIJn/bRymfsUdHEhynDRwa5X1p9FL0/D41ZHS+G9Kc+VeW+TyPK9RK8878ewY9D1JZxti8bdGjJu23XxZcn1VItFEUDoIxFcp49OyFG/iHCon7r/TpbeYOVxjrT5SATmpdThIz+7TOuW92yyvEgOlOEkOq0ytl9NNrQW/FApeM3"},//数据公钥
                  {"数据签名值","Gvwts6IXA9/l+WCEEywQLd6XsLOCqnS/ifFx5kGY79MJn8lvycfAqO2iATZZ9ut4ge49DS2Q8aGBF7oX4UvnWQ3cpKhKGdnqIeCSuMug0BZCgmlqmBGvpspFCklkujQaFRPcGzftHPfL8cibn4VPYdm4onj2Qe3eTNBhWZl8qE0="} //数据签名值
            };
        }
    }
}
