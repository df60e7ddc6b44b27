/*
 * Adapts one ActiveX signing component, created from its class ID and driven entirely by
 * late-bound reflection calls, to the CommonCA contract. It covers certificate fields, signing,
 * verification and envelope encryption in 100-character pieces. The same class also emits the
 * browser script and object tags that call that component from a page. CAInit must run first
 * because most server methods call into the signx instance it creates, and CertInit then adds the
 * license and loads the CA module list. The device number and PIN checks use separate hosted
 * controls instead. The signing certificate is read once on demand and cached in signCert until
 * CAClose clears it, and most failures are logged and returned as an empty string or 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AxOCXTOCHENLib;
using AxIWEBOALib;
using System.Windows.Forms;
using System.Configuration;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement.Kdf;
using System.Reflection;

namespace NorvoBex.IXLETEC
{
    class IXLETECImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands back this array itself, and both of its entries are empty strings.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Late-bound instance of the signing component, set by CAInit and cleared by CAClose.
        /// Every use goes through InvokeMember, so method names and argument counts are only
        /// checked at run time. While this field is null, each call throws NullReferenceException
        /// and the surrounding catch returns its fallback value.
        /// </summary>
        private object signx;
        /// <summary>
        /// Base64 signing certificate from ESSSignCert, filled by whichever reader or SignData runs
        /// first and reused until CAClose nulls it. Because it is never refreshed in between, a
        /// different key is only picked up after a close.
        /// </summary>
        string signCert;
        #region 基础接口实现
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type number this adapter reports; TORBEVELImp reports 206.
            return 177;
        }
        /// <summary>
        /// 驱动初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                //用于操作软证书的类
                Type asdt_ProgramType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(asdt_ProgramType);
                return 1;
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA驱动初始化异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // Clearing both fields means CAInit must run again before any other call, and the
            // signing certificate is read again on its next use.
            signx = null;
            signCert = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // AddLicense must be called before GetCAModule. CertType, szSignCert and szEncCert
                // are not passed to the component.
                string license = "YOUR_CA_LICENSE_KEY";
                
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { license }).ToString();
                string rtn = signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null, signx, new object[] { "http://203.0.113.10:9890/calist/sm2calist" }).ToString();
                // Any non-empty reply from GetCAModule counts as success and an empty reply gives
                // 0. A null reply throws in ToString and also ends as 0 through the catch.
                if(!string.IsNullOrEmpty(rtn))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
                
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书初始化异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return 0;
            }
        }


        public override string GetCertSN()
        {
            try
            {
                // Lazy fill of signCert. The same guard is repeated in each signing-certificate
                // reader and in SignData, so these can be called in any order after CertInit.
                if(string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                
                // Item code 5 of the cached certificate is returned as the serial number text.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] {signCert , 5 }).ToString();
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取序列号异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                // Item code 2 is an '@'-separated string, from which one field is taken below.
                string subject = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }).ToString();
                string issuer = signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
                // When the upper-cased issuer text from ESSGetCertIssuer contains the literal
                // checked here, the third '@' field is returned, otherwise the second. For a
                // subject "a@b@c" that is "c" or "b". A subject with too few fields throws
                // IndexOutOfRangeException and the catch returns an empty string. The browser
                // ClientSignCertCN script always takes the third field.
                if (issuer.ToUpper().Contains("CFCA"))
                    return subject.Split('@')[2];
                else
                    return subject.Split('@')[1];
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取单位名称异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                // Item code 4 of the cached certificate, returned in whatever format the component
                // produces.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }).ToString();
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取证书有效期异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                // WhichDN is not forwarded, so item code 1 is read whatever the caller asks for.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }).ToString();
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取证书颁发者异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                }
                // Returns the cached certificate itself, not an item extracted from it.
                return signCert;
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取签名证书公钥异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (string.IsNullOrEmpty(signCert))
                {
                    signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod,   null, signx, null).ToString();
                }
                // The arguments are the data, the certificate, then the flags 0 and 1, the same
                // values the browser SignData script passes. nDigest is not used.
                object[] param = new object[] { strData , signCert , 0, 1 };
                string rtn = signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, param).ToString();
                return rtn;
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA签名异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace+"签名原文："+strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature value, with flag 0, reach the
                // component; strCer and the server parameters are not passed. Convert.ToBoolean
                // maps a null result to false, so a null result and any exception both give "0".
                bool rtn = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData , StrDs , 0}));
                return rtn ? "1" : "0";
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA验签异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate on every call; unlike signCert, it is not
                // cached.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书获取加密证书公钥异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Splits strData into 100-character pieces, envelopes each piece, and joins the results
        /// with '★'. GetDecryptSK splits on the same character, so the separator must stay the same
        /// in both. For 250 characters the pieces are 100, 100 and 50. For exactly 200 the loop
        /// makes two pieces and no third one is added. A null strData throws here, outside
        /// either try block.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            List<String> listdata = new List<string>();
            // Inputs of at most 100 characters, including an empty string, are encrypted as a
            // single piece.
            if (strData.Length > 100)
            {
                string data = "";
                int count = 0;
                for (count = 0; count < strData.Length / 100; count++)
                {
                    data = strData.Substring(100 * count, 100);
                    listdata.Add(data);
                }
                if (count * 100 < strData.Length)
                {
                    data = strData.Substring(count * 100, strData.Length - (count * 100));
                    listdata.Add(data);
                }
            }
            else
            {
                listdata.Add(strData);
            }
            string ls_Data = "";
            // An existing file path selects a certificate from disk. Anything else, including a
            // null or empty path, falls back to the encryption certificate on the key.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tGSZYCA使用软证书加密");
                // Strips the PEM header, the footer and all line breaks so that only the base64
                // body reaches ESSEnvelopEncData. The separate \r and \n passes cover files with
                // lone CR or LF endings.
                string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    foreach (string i in listdata)
                    {
                        string rtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { i, cert, 0 }).ToString();
                        // Each envelope gets a trailing '★' and TrimEnd removes the last one, so
                        // three pieces give "e1★e2★e3".
                        ls_Data = ls_Data + rtn + "★";
                    }
                    return ls_Data.TrimEnd('★');
                }
                catch (Exception ae)
                {
                    this.WriteLog(CABase.LogLevel.Error, "GSZYCA证书公钥加密异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGSZYCA使用CA锁加密");
                try
                {
                    foreach (string i in listdata)
                    {
                        // The encryption certificate is read from the key again for every piece.
                        string cert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                        string rtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { i, cert, 0 }).ToString();
                        ls_Data = ls_Data + rtn + "★";
                    }
                    return ls_Data.TrimEnd('★');
                }
                catch (Exception ae)
                {
                    this.WriteLog(CABase.LogLevel.Error, "GSZYCA读Key加密异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                string allrtn = "";
                // Splits on the separator GetEncryptSK writes; input without any '★' is decrypted
                // as one piece.
                string[] arr = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                for (int i = 0; i < arr.Length; i++)
                {
                    string rtn = signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { arr[i], 0 }).ToString();
                    // An empty result for any piece discards everything decrypted so far and
                    // returns an empty string. Otherwise the pieces are appended in order, which
                    // rebuilds the plaintext because encryption cut it at fixed 100-character
                    // offsets.
                    if (rtn == "")
                    {
                        return "";
                    }
                    if (rtn != "")
                    {
                        allrtn += (rtn);
                    }
                }
                return allrtn;
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA数据解密异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
        }
        #endregion

        #region 浏览器端js代码
        /// <summary>
        /// 浏览器端js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The app setting ZYLicenseKey overrides the built-in license, and a missing or empty
            // value falls back to it. The chosen value is spliced into single-quoted script
            // literals below.
            string license = ConfigurationManager.AppSettings["ZYLicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                license = "YOUR_CA_LICENSE_KEY";
            }
            // With a custom layout the builder comes back empty and none of the script functions
            // are defined.
            if (UseCustomLayOut)
                return sb;

            // Page-level caches for the signing and encryption certificates, shared by the
            // generated functions. InitClientCert adds the license, loads the CA module list and
            // fills sign, mirroring CertInit. The other readers fill sign lazily, the way signCert
            // is filled on the server.
            sb.AppendLine("var sign = '';var enc = '';");
            //签名证书序列号 
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {$$('CAx').AddLicense('" + license + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist');sign = $$('CAx').ESSSignCert();return true;} ");
            // Each reader writes its result into the matching [PID]-prefixed element and returns
            // it. The item codes match the server readers: 5 here, 4 in CertYouXiaoQi and 1 in
            // Bfjg.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(sign=='') sign = $$('CAx').ESSSignCert(); var rtn = $$('CAx').ESSGetCertItemInfo(sign, 5);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //签名证书使用者名称 
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(sign=='') sign = $$('CAx').ESSSignCert();var rtn = $$('CAx').ESSGetCertItemInfo(sign,2).split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //获得外部红章签名证书 
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(sign=='') {var rtn = $$('CAx').ESSSignCert();sign = rtn ;$$('[PID]PublicKey').value=rtn; return rtn;}else{$$('[PID]PublicKey').value=sign; return sign;}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密公钥证书（不用印章切换证书这样读取） 
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ enc = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=enc;return enc; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum asks the CAx component, while the server GetDeviceNum reads from a
            // separate AxOcxToChen control.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('CAx').ESSDeviceNum();$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Uses enc and fills it only if EncCert hasn't run yet; EncCert itself always re-reads
            // and overwrites it.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{if(enc=='') enc = $$('CAx').ESSEncCert(); var rtn = $$('CAx').ESSGetCertItemInfo(enc, 6);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(sign=='') sign = $$('CAx').ESSSignCert(); var rtn =$$('CAx').ESSGetCertItemInfo(sign, 4);$$('[PID]YXQ').value=rtn;return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The two seal functions use the CFAx object, not CAx.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //数据签名 
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ if(sign == ''||sign == null) sign = $$('CAx').ESSSignCert();$$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, sign, 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数据验证 
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //数据加密 
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('CAx').AddLicense('" + license + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist');if(enc=='') {enc = $$('CAx').ESSEncCert();}var SingLstSingLst = new Array(); if(OrgData.length>100){ var Small ='';var i = 0; for(i;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i*100+100); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData;var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = $$('CAx').ESSEnvelopEncData(SingLstSingLst[j], enc, 0); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            //数据解密 
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('CAx').AddLicense('" + license + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist');var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★'); var rtn=''; var rtn1 = '';for (var i=0;i<OrgstrData.length;i++) { rtn1 = $$('CAx').ESSEnvelopDecData(OrgstrData[i], 0); if(rtn1=='') return '';else rtn = rtn+rtn1;} return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Same provider type 19 and provider name as the server CheckUserPin, but called
            // through the iWebOA object.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {var rtn = $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');return rtn;}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {if(sign=='') sign = $$('CAx').ESSSignCert();var bfz= $$('CAx').ESSGetCertItemInfo(sign,1); return bfz;}");
            // The Encrypt and Decrypt scripts above load the license and module list themselves,
            // so they don't need InitClientCert. They use GetEncryptSK's format: with a loop bound
            // of length/100 - 1, 250 characters give pieces of 100, 100 and 50, and 200 characters
            // give 100 and 100, joined with '★'. Decrypt returns '' as soon as one piece decrypts
            // to '', like GetDecryptSK.
            return sb;

        }
        /// <summary>
        /// 浏览器端OBJECT标签信息
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The ids CFAx and CAx are the names the EpClientJS script looks up with $$. CAx uses
            // the same class ID that CAInit instantiates on the server.
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");
            sb.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        #region 与实现方法对应的调用方法

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOcxToChen axOcxToChen = null;
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit so that the
                // control is set up before ReadSerial runs. The form is never shown.
                axOcxToChen = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axOcxToChen);
               
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                // Argument 4 is the same value the TORBEVELImp DeviceNum script passes to
                // ReadSerial.
                string rtn = axOcxToChen.ReadSerial(4);
                
                axOcxToChen.Dispose();
                // A null serial becomes an empty string, the same value the catch returns.
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA驱动获取硬件介质号异常：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return "";
            }
            finally
            {
              
            }
        }

        /// <summary>
        /// 物理 KEY密码校验通讯测试
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxDocEdit axDocEdit = new AxDocEdit();
                Form f = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                f.Controls.Add(axDocEdit);

                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // Uses provider type 19 with the SKF provider name. Only a return of 1 maps to 1
                // and every other value maps to 0. An exception maps to 2, which keeps a failure
                // to run the check apart from a rejected PIN.
                int rtn = axDocEdit.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider");
                if (rtn == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ae)
            {
                this.WriteLog(CABase.LogLevel.Error, "GSZYCA驱动密码校验失败：" + ae.Message + Environment.NewLine + "GSZYCA错误堆栈为：" + ae.StackTrace);
                return 2;
            }
        }
        #endregion
        public override int GetCerType()
        {
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed entries labelled original data, certificate and signature value,
            // returned exactly as embedded.
            Dictionary<string, string> t = new Dictionary<string, string>();
            t.Add("数据原文", "MQ==");
            t.Add("数据公钥", "MIICsTCCAlagAwIBAgIFESQ5OWUwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xNzEwMTgwNjI0MDNaFw0yMjEwMTgwNjI0MDNaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEbMBkGA1UECwwSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAMDUxMjUwMTE5NzIwMzAzNTE3MkDmtYvor5XkuKrkurrkuIlAMDAwMDAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATdU1QHJWOqhfonEhHnmi37TLWZI4zuaaQFpBhfiTqsHLccM9cenhxCMI8WX3lslYTghoGuz3v+KF8U9BIlXGYao4IBBDCCAQAwHwYDVR0jBBgwFoAUXJNYIFokc1YQG2RQEOzpp8oHQREwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vU00yL2NybDExNjAuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUhTLaWSFguqblOce7Hn4x2qnW6jgwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADRwAwRAIgJ/AkCcMEtn8v3DM2mdzcHS4AnJ5Oi8mLn6CdPArXk/wCIBDQDictr9OIEiOa+D1ZyK/9lZlv2diMLY8gh9fwLrkU");
            t.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABvsJOYDi43ZTT45NV5gGaqRb8KTG+pnOfNNHpSeHCa5wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAcHX/M6aQ8KhQVOjBgGwzF0eV8mUb7xLaCS3FRMa1x4E=");
            return t;
        }
    }
}
